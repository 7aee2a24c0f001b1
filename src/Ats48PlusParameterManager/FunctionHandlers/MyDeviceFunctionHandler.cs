/*
 * Controls the topology edit dialog: it is enabled only while modification is allowed and the
 * device is offline, and a data-visualization state attribute is kept in step with
 * synchronization.
 */
using System;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace Ats48PlusParameterManager.FunctionHandlers
{
    public class MyDeviceFunctionHandler : DeviceFunctionsHandler
    {

        IAttribute _deviceVisualizationStateAtb;

        public MyDeviceFunctionHandler(ParametersManagerBrick pmBrick) : base(pmBrick) { }

        public override void InitializeHandler()
        {
            base.InitializeHandler();
            ListOfFunctions = new[]
            {
                 "EditTopologyDialog"
            };
            // Looked up after the base subscriptions. It is null when the port or path is missing;
            // the synchronization path then skips the write but still updates the menu.
            _deviceVisualizationStateAtb = GetExtraDataParameterManagerPort()?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DataVisualization|ATB#enabled");
        }

        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            // This requires the exact value "NO", so a null synchronization attribute keeps the
            // dialog disabled when allow-modification changes.
            if (isAllowModification && SynchronizationAttribute?.AsString() == "NO")
            {
                EnableFunctions();
            }
            else
            {
                DisableFunctions();
            }
        }

        protected override void UpdateFunctionsOnSynchronization(bool isOnline)
        {
            base.UpdateFunctionsOnSynchronization(isOnline);
            // Mirrors the online state into the data-visualization flag before the menus change.
            // Going online disables topology editing even when modification is not allowed. Going
            // offline enables it only when modification is allowed.
            _deviceVisualizationStateAtb?.ChangeFrom(this, isOnline, true);
            // Because the check is == false, a null allow-modification attribute does not block:
            // going offline with no attribute enables the dialog.
            if (isOnline || AllowModificationAttribute?.AsBoolean() == false)
            {
                DisableFunctions();
            }
            else
            {
                EnableFunctions();
            }
        }
    }
}
