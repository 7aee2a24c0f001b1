/*
 * Fifteen oscilloscope-related menu functions are registered once in InitializeHandler. They are
 * then enabled or disabled as one block when the modification mode changes. This class overrides
 * only the modification-mode update and reads no synchronization attribute of its own.
 */
using CommonDtmInterfaces;

namespace CommonDtmComponent.DeviceFunctionHandlers
{
    /// <summary>
    /// Scope functions handler.
    /// </summary>
    public class ScopeFunctionsHandler : BaseDeviceFunctionsHandler
    {
        /// <summary>
        ///     Scope functions constructor.
        /// </summary>
        /// <param name="baseFunctionHandlerManager">Function handler manager.</param>
        public ScopeFunctionsHandler(IBaseFunctionHandlerManager baseFunctionHandlerManager)
            : base(baseFunctionHandlerManager)
        {
        }

        /// <summary>Update the display of the functions as function of the AllowModification mode.</summary>
        /// <param name="isAllowModification"> true if the allow modification mode is set </param>
        public override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            try
            {
                // The flag alone decides: true enables every listed function and false disables
                // them. No synchronization state is checked, so this handler enables the scope
                // functions whenever modification is allowed.
                if (isAllowModification)
                {
                    EnableFunctions();
                }
                else
                {
                    DisableFunctions();
                }
            }
#pragma warning disable 168
            catch (System.Exception ex)
#pragma warning restore 168
            {
                // Failures are logged only and are not rethrown to the caller.
                System.Diagnostics.Debug.WriteLine("ScopeFunctionsHandler.UpdateFunctionsOnAllowModification Exception : " + ex.Message);
            }
        }

        /// <summary>
        /// Initialize the handler of the scope functions.
        /// </summary>
        public override void InitializeHandler()
        {
            try
            {
                base.InitializeHandler();
                // Base initialization runs before the list is set. If it throws, SetFunctionList
                // is skipped and the exception is only logged.
                SetFunctionList(new System.Collections.Generic.List<string>
                                    {
                                        "ScopeSlowService", "ScopeFastService", "ScopeImportService", "Oscilloscope", "ScopeExportService",
                                        "ScopeChannelService", "ScopeTriggerService", "ScopeParameterSettingsService", "ScopeCaptureDataService",
                                        "ScopeSaveConfigurationService", "ScopeOpenConfigurationService", "ScopeAddTraceCommentService",
                                        "ScopeCopyTraceImageService", "ScopeFFTConfigurationService", "DialogBoxFunction_FftConfiguratio"
                                    });
            }
#pragma warning disable 168
            catch (System.Exception ex)
#pragma warning restore 168
            {
                System.Diagnostics.Debug.WriteLine("ScopeFunctionsHandler.InitializeHandler Exception : " + ex.Message);
            }
        }
    }
}
