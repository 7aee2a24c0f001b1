/*
 * Enables or disables fifteen scope function ids together as modification is allowed or not;
 * synchronization has no effect.
 */
using ParametersManager.Architecture;

namespace Ats48PlusParameterManager.FunctionHandlers
{
    public class ScopeFunctionsHandler : DeviceFunctionsHandler
    {

        public ScopeFunctionsHandler(ParametersManagerBrick pmBrick) : base(pmBrick) { }

        public override void InitializeHandler()
        {
            base.InitializeHandler();
            // Assigned after base.InitializeHandler has subscribed, so a change raised before this
            // line finds no list and does nothing. The ids are used exactly as written.
            ListOfFunctions = new[] { "ScopeSlowService", "ScopeFastService",
                                      "ScopeImportService", "Oscilloscope", "ScopeExportService",
                                      "ScopeChannelService", "ScopeTriggerService",
                                      "ScopeParameterSettingsService", "ScopeCaptureDataService",
                                      "ScopeSaveConfigurationService", "ScopeOpenConfigurationService",
                                      "ScopeAddTraceCommentService", "ScopeCopyTraceImageService",
                                      "ScopeFFTConfigurationService", "DialogBoxFunction_FftConfiguratio" };
        }

        public override void ReleaseHandler()
        {
            // After release the list is null, so any later Enable/DisableFunctions call without
            // arguments does nothing.
            base.ReleaseHandler();
            ListOfFunctions = null;
        }

        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            if (isAllowModification)
            {
                EnableFunctions();
            }
            else
            {
                DisableFunctions();
            }
        }
    }
}
