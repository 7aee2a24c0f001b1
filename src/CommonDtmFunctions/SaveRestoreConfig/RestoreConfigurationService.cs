/*
 * Restores a device configuration through a modal screen, but only when factory settings are
 * switched off. The constructor resolves the user-functions manager and the system device, and
 * from the system device the Synchronized attribute that IsOnline reads. ExecuteFunction localises
 * resources, reads the factory-settings mode from the device when online or from the configuration
 * file when offline, and refuses with an info box unless the mode is off. It then shows the
 * restore screen and returns true only for a validated restore, showing an alert on a failed one.
 */
using System;
using System.Globalization;
using ArchitectureLayer.Architecture;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using CommonDtmFunctions.Properties;
using CommonDtmShared;
using CommonDtmShared.FactorySettings;
using ArchitectureLayer;
using ParametersManager.Services;
using ParametersManager.Valorizations.Model;
using CommonDtmShared.CommonEnums;
using System.Windows.Forms;


namespace CommonDtmFunctions.SaveRestoreConfig
{
    /// <summary>
    /// function to restore configuration from .CGTY from the drive
    /// </summary>
    public class RestoreConfigurationService : FunctionService
    {
        #region Variables
        public const string FUNCTION_MODEL_ID = "RestoreConfigurationService";
        public const string SERVICE_ID = "RestoreConfigurationService";

        private const string SystemDeviceBrickPath = "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";
        private const string restoreConfigScreenId = "RestoreConfigurationScreen";
        private const string cFunctionManagerBrickPath = "#FunctionModule#FunctionModule.DD.UserFunctions";
        /// <summary>
        /// Path of the Synchronized attribute in the system device's extra-data parameters; its
        /// value decides online versus offline mode.
        /// </summary>
        private const string SYNC_ATTR_PATH = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
        private IAttribute isSynchroMode;
        private IDeviceBrick systemDevice;
        private readonly DeviceBrick deviceBrick;
        private readonly FunctionsManagerBrick functionManager;
        private DriveFunctionsUtility utilityClass = new DriveFunctionsUtility();
        #endregion
        #region Constructor
        /// <summary>
        /// constructs a/an <see cref="RestoreConfigurationService"/> object
        /// </summary>
        /// <param name="serviceOwner">owner context</param>
        public RestoreConfigurationService(IArchitectureElement serviceOwner)
            : base(SERVICE_ID, FUNCTION_MODEL_ID, serviceOwner)
        {
            // Throws if the owner is not a DeviceBrick.
            deviceBrick = (DeviceBrick)serviceOwner;

            string domainId = deviceBrick.Kernel.DomainId;
            functionManager = deviceBrick.Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(domainId + cFunctionManagerBrickPath);
            // Null when no system device is registered at this path.
            systemDevice = deviceBrick.Kernel.ElementsProvider.GetElement<DeviceBrick>(domainId + SystemDeviceBrickPath);
            if (systemDevice != null)
            {
                // Left null when the system device is missing, which makes IsOnline report false.
                isSynchroMode = systemDevice.ExtraDataParametersManager.GetAttribute(SYNC_ATTR_PATH);
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// executes the function.
        /// </summary>
        protected override bool ExecuteFunction()
        {
            bool retVal = false;
            if (functionManager != null)
            {
                // The culture is applied first so that even the early refusal box below uses the
                // user's language.
                CultureInfo userUICulture = kernel.ServicesManager.GetUICulture();
                if (userUICulture != null)
                {
                    CommonDtmFunctions.Properties.Resource.Culture = userUICulture;
                }
                bool factorySettingsOff = false;
                // Online, the factory-settings mode is read from the connected device; offline, it
                // is read from the configuration file through the same utility.
                if (IsOnline)
                {
                    if (utilityClass.GetFactorySettingsModeOnline(deviceBrick) == FactorySettingsOptions.FactorySettingsMode.FACTORY_SETTINGS_OFF)
                        factorySettingsOff = true;
                }//offline Function           
                else
                {
                    if (utilityClass.GetFactorySettingsModeFromCgty(deviceBrick) == FactorySettingsOptions.FactorySettingsMode.FACTORY_SETTINGS_OFF)
                        factorySettingsOff = true;
                }
                // Any mode other than FACTORY_SETTINGS_OFF shows an info box and returns false
                // before the restore screen is opened.
                if (!factorySettingsOff)
                {
                    functionManager.DisplayComplexDialogBoxNoBorder("ConfigurationConfirmationBox", Resource.LBL_RESTORE_CONFIG, Resource.LBL_RESTORE_CONFIG_FAIL, "info", "ok");
                    return false;
                }
                object[] results = functionManager.DisplayComplexDialogBox(restoreConfigScreenId, new object());
                // The screen must return at least two elements, ModalResult.Success first and a
                // bool second; a null result or any other outcome returns false with no message.
                if (results != null && results.Length > 1 && ((ModalResult)results[0] == ModalResult.Success) && (results[1] is bool))
                {
                    // A validated restore returns true with no further message; a failed one shows
                    // an alert box and returns false.
                    if ((bool)results[1])//validation is success        
                        retVal = true;
                    else
                    {
                        functionManager.DisplayComplexDialogBoxNoBorder("ConfigurationConfirmationBox",Resource.LBL_RESTORE_CONFIG, Resource.RESTORE_CONFIG_NOT_DONE, "alert", "ok");
                    }

                }

            }
            // Also false when the user-functions manager could not be found, in which case nothing
            // is shown.
            return retVal;
        }
        #endregion
        #region Properties

        public bool IsOnline
        {
            // Exact, case-sensitive match on "YES"; any other value or a missing attribute means
            // offline. The attribute is read again on every access.
            get { return (isSynchroMode != null && isSynchroMode.AsString() == "YES"); }
        }
        #endregion
    }
}
