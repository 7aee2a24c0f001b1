/*
 * Import, export and DTM import/export menu functions are enabled only when modification is
 * allowed and the device is not synchronized online. Each of the two update methods decides from
 * its own flag and reads the other state from the base class attribute. InitializeHandler sets the
 * three function names that the later enable and disable calls refer to.
 */
using CommonDtmInterfaces;
using ParametersManager.Valorizations.Attributes;

namespace CommonDtmComponent.DeviceFunctionHandlers
{
    /// <summary>
    /// Import/Export functions handler.
    /// </summary>
    public class ImportExportFunctionHandler : BaseDeviceFunctionsHandler
    {
        /// <summary>
        ///     Import/export functions constructor.
        /// </summary>
        /// <param name="baseFunctionHandlerManager">Function handler manager.</param>
        public ImportExportFunctionHandler(IBaseFunctionHandlerManager baseFunctionHandlerManager)
            : base(baseFunctionHandlerManager)
        {
        }

        /// <summary>
        /// Initialize the handler of the Import/Export functions.
        /// </summary>
        public override void InitializeHandler()
        {
            base.InitializeHandler();
            SetFunctionList(new System.Collections.Generic.List<string>
                                {
                                    "ImportService", "ExportService", "DtmImportExport"
                                });
        }

        /// <summary>
        /// Update Import/Export menu function.
        /// </summary>
        /// <param name="isAllowModification">device is in allow modification mode or not.</param>
        public override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            try
            {
                base.UpdateFunctionsOnAllowModification(isAllowModification);
                if (isAllowModification)
                {
                    // A null synchronization attribute counts as not synchronized, so the
                    // functions are enabled. Only the exact string "YES" disables them here.
                    if ((SynchronizationAttribute != null) && (SynchronizationAttribute.AsString() == "YES"))
                    {
                        DisableFunctions();
                    }
                    else
                    {
                        EnableFunctions();
                    }
                }
                else
                {
                    // Without modification permission, the synchronization state is not consulted.
                    DisableFunctions();
                }
            }
#pragma warning disable 168
            catch (System.Exception ex)
#pragma warning restore 168
            {
                // Any exception is only logged. The functions keep whatever state the calls before
                // the failure left.
                System.Diagnostics.Debug.WriteLine("ImportExportFunctionHandler.UpdateFunctionsOnAllowModification exception : " + ex.Message);
            }
        }

        /// <summary>
        /// Update Import/export menu function.
        /// </summary>
        /// <param name="isOnline">true if device is connected and synchronization mode is ON else false.</param>
        public override void UpdateFunctionsOnSynchronization(bool isOnline)
        {
            try
            {
                base.UpdateFunctionsOnSynchronization(isOnline);
                // Online synchronization disables the functions whatever the modification mode.
                if (isOnline)
                {
                    DisableFunctions();
                }
                else
                {
                    // Offline, a missing AllowModification attribute disables the functions. The
                    // null synchronization case in the other method does the opposite and enables
                    // them.
                    if ((AllowModificationAttribute != null) && AllowModificationAttribute.AsBoolean())
                    {
                        EnableFunctions();
                    }
                    else
                    {
                        DisableFunctions();
                    }
                }
            }
#pragma warning disable 168
            catch (System.Exception ex)
#pragma warning restore 168
            {
                System.Diagnostics.Debug.WriteLine("ImportExportFunctionHandler.UpdateFunctionsOnSynchronization exception : " + ex.Message);
            }
        }
    }
}
