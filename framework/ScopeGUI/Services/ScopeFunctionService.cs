using System;
using System.Collections.Generic;
using ArchitectureLayer.Services;
using ScopeCommon;
using ScopeGUI.Architecture;
using ScopeGUI.Controller;

namespace ScopeGUI.Services
{
    /// <summary>
    /// The service of a scope function of the frame's menu (its id is the function's name): it runs
    /// the function's call on the controller of the scope's open faceplate and answers whether it
    /// went through; false while no faceplate is open.
    /// </summary>
    public class ScopeFunctionService : SynchronousService
    {
        /// <summary>The controller call of each scope function.</summary>
        public static readonly Dictionary<string, Func<ScopeController, bool>> Calls = new Dictionary<string, Func<ScopeController, bool>>
        {
            { ScopeFunctionServiceConstants.ScopeSlowService, c => { c.SelectSlowScope(); return true; } },
            { ScopeFunctionServiceConstants.ScopeFastService, c => { c.SelectFastScope(); return true; } },
            { ScopeFunctionServiceConstants.ScopeImportService, c => { bool imported = c.ImportScopeTraces(); c.ReloadScopeHmi(); return imported; } },
            { ScopeFunctionServiceConstants.ScopeExportService, c => c.ExportScopeTraces() },
            { ScopeFunctionServiceConstants.ScopeSaveConfigurationService, c => c.SaveScopeConfiguration() },
            { ScopeFunctionServiceConstants.ScopeOpenConfigurationService, c => c.OpenScopeConfiguration() },
            { ScopeFunctionServiceConstants.ScopeAddTraceCommentService, c => { c.AddTraceComment(); return true; } },
            { ScopeFunctionServiceConstants.ScopeCopyTraceImageService, c => c.CopyTraceImageToClipboard() },
            { ScopeFunctionServiceConstants.ScopeFFTConfigurationService, c => c.GetFftConfiguration() }
        };

        public ScopeFunctionService(string functionId, ScopeGUIBrick serviceOwner)
            : base(functionId, serviceOwner)
        {
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            ScopeController controller = ((ScopeGUIBrick)ServiceOwner).Controller;
            return new object[] { controller != null && Calls[Id](controller) };
        }
    }
}
