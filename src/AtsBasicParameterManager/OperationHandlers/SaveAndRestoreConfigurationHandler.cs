/*
 * Backs up and restores the device's active parameter configuration. It does this by copying
 * values between the "Value" attribute and a named attribute inside the same configuration. Each
 * copy disables GP consistency first, and the public methods re-enable it on both success and
 * failure. A restore also rebuilds the device name from the PAN0 to PAN7 parameters and writes it
 * into the environment model's project information.
 */
using System;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Tools;
using RENLAVO.SysDev.Architecture;

namespace AtsBasicParameterManager.OperationHandlers
{
    /// <summary>
    /// Handler class for configuration back up and configuration restoration
    /// </summary>
    public class SaveAndRestoreConfigurationHandler
    {
        /// <summary>
        /// private member to hold modelCopier object
        /// </summary>
        private readonly ParametersManagerElementCopier modelCopier = new ParametersManagerElementCopier();
        private readonly GpHandler gpHandlerObj;
        private readonly UnitConversionHelper unitConversionObj;
        private readonly ParametersManagerBrick pmBrickObj;
        /// <summary>
        /// One ushort per PAN parameter, PAN0 through PAN7.
        /// </summary>
        private const int NameArraySize = 8;

        /// <summary>
        /// A parameterized constructor
        /// </summary>
        /// <param name="gpHandler">instance of GpHandler</param>
        public SaveAndRestoreConfigurationHandler(GpHandler gpHandler)
        {
            // A null GpHandler fails immediately, so the other members can assume it is set.
            gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
            pmBrickObj = gpHandlerObj.GetParametersManagerBrick();
            unitConversionObj = new UnitConversionHelper(); ;
        }

        /// <summary>
        /// This method saves the configuration
        /// </summary>
        public void SaveConfiguration(string targetConfName)
        {
            try
            {
                // On any failure consistency is enabled again and the exception passed on.
                if (!(modelCopier is null))
                {
                    // The current "Value" of every parameter is copied into the attribute named by
                    // targetConfName.
                    CopyConfiguration("Value", targetConfName);
                    gpHandlerObj.GpConsistencyHandler.EnableConsistency();
                }
            }
            catch (Exception)
            {
                gpHandlerObj.GpConsistencyHandler.EnableConsistency();
                throw;
            }
        }

        /// <summary>
        /// This method restores the configuration
        /// </summary>
        public void RestoreConfiguration(string sourceConfName)
        {
            try
            {
                // The reverse of the save: the named attribute is copied back into "Value". The
                // device name is refreshed before consistency is re-enabled.
                CopyConfiguration(sourceConfName, "Value");

                UpdateDeviceNameToEnvModel();
                gpHandlerObj.GpConsistencyHandler.EnableConsistency();
            }
            catch (Exception)
            {
                gpHandlerObj.GpConsistencyHandler.EnableConsistency();
                throw;
            }
        }

        private void UpdateDeviceNameToEnvModel()
        {
            // Skipped when the kernel is a control interface; a null kernel still updates the
            // name.
            if (gpHandlerObj.Kernel is null || !gpHandlerObj.Kernel.IsControlInterface)
            {
                IConfiguration configuration = gpHandlerObj.GetCurrentConfiguration();
                ushort[] nameArray = new ushort[NameArraySize];
                if (configuration != null)
                {
                    for (int i = 0; i < nameArray.Length; i++)
                    {
                        var attributeNameTable = configuration.GetParameter("PAN" + i)?.GetAttribute("Value");
                        if (attributeNameTable != null)
                        {
                            // The value is unboxed directly to ushort, so any other boxed type
                            // throws InvalidCastException. That exception leaves
                            // RestoreConfiguration after consistency has been re-enabled. A
                            // missing parameter leaves its slot at 0.
                            nameArray[i] = (ushort)attributeNameTable.AsObject();
                        }
                    }
                }
                // Each ushort contributes its high byte, then its low byte, and zero bytes are
                // dropped. For example, 0x4100 adds one byte and a slot left at 0 adds none. The
                // bytes are then read as ASCII.
                string deviceName = unitConversionObj.GetUintToString(nameArray);
                IParametersManagerPort extraDataParameterManagerPort = (gpHandlerObj.GetSystemDevice() as IDeviceBrick)?.ExtraDataParametersManager;
                extraDataParameterManagerPort?.GetAttribute("MDL#Environment|CFG#ProjectInformation" + "|ATB#DeviceName")?.ChangeFrom(this, deviceName, true);
            }
        }
        /// <summary>
        /// Leaves consistency disabled; every caller must re-enable it. Reset clears the attribute
        /// pair from an earlier call because the copier instance is reused. The active
        /// configuration is both source and target, so only values move between the two named
        /// attributes.
        /// </summary>
        private void CopyConfiguration(string attributeName, string targetAttributeName)
        {
            var model = pmBrickObj?.GetModel("DeviceParameters");
            var activeConfiguration = gpHandlerObj.GetCurrentConfiguration();

            gpHandlerObj.GpConsistencyHandler.DisableConsistency();
            modelCopier?.Reset();
            modelCopier?.AddAttributeToCopy(attributeName, targetAttributeName);
            modelCopier?.CopyConfiguration(activeConfiguration, activeConfiguration, true);
        }
    }
}
