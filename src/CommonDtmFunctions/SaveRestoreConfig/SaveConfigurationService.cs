/*
 * Saves the device configuration to a configuration file through a modal screen, but only when
 * factory settings are switched off. The constructor resolves the user-functions manager and the
 * system device, and from the system device the Synchronized attribute that IsOnline reads.
 * ExecuteFunction localises resources, reads the factory-settings mode from the device when online
 * or from the configuration file when offline, and refuses with an info box unless the mode is
 * off. It then shows the save screen, asks the system device to update its signature flag when
 * online, and returns true only for a validated save.
 */
using System;
using System.Globalization;
using ArchitectureLayer.Architecture;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Attributes;
using CommonDtmShared;
using CommonDtmFunctions.Properties;
using CommonDtmShared.CommonEnums;
using CommonDtmShared.FactorySettings;
using ParametersManager.Services;

namespace CommonDtmFunctions.SaveRestoreConfig
{
    /// <summary>
    /// Function to save configuration into .cgty
    /// </summary>
    public class SaveConfigurationService : FunctionService
    {
        #region Variables
        public const string FUNCTION_MODEL_ID = "SaveConfigurationService";
        public const string SERVICE_ID = "SaveConfigurationService";
        /// <summary>
        /// Null when the system device is missing, which makes IsOnline false.
        /// </summary>
        private IAttribute isSynchroMode;

        private const string SaveConfigScreenId = "SaveConfigurationScreen";
        private const string CFunctionManagerBrickPath = "#FunctionModule#FunctionModule.DD.UserFunctions";
        private const string SystemDeviceBrickPath = "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";
        private readonly DeviceBrick deviceBrick;
        private readonly FunctionsManagerBrick functionManager;
        private IDeviceBrick systemDevice;
        private DriveFunctionsUtility utilityClass = new DriveFunctionsUtility();

        #endregion Variables

        #region Concrete Constructors
        /// <summary>
        /// constructs a/an <see cref="SaveConfigurationService"/> object
        /// </summary>
        /// <param name="serviceOwner">owner context</param>
        public SaveConfigurationService(IArchitectureElement serviceOwner)
            : base(SERVICE_ID, FUNCTION_MODEL_ID, serviceOwner)
        {
            // Throws if the owner is not a DeviceBrick.
            deviceBrick = (DeviceBrick)serviceOwner;

            string cDomainId = deviceBrick.Kernel.DomainId;
            functionManager = deviceBrick.Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(cDomainId + CFunctionManagerBrickPath);
            // Null when no system device is registered at this path; the signature step later
            // checks for that.
            systemDevice = deviceBrick.Kernel.ElementsProvider.GetElement<DeviceBrick>(cDomainId + SystemDeviceBrickPath);
            if (systemDevice != null)
            {
                isSynchroMode = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value");
            }
        }
        #endregion Concrete Constructors


        #region Concrete Methods

        /// <summary>
        /// executes the function.
        /// </summary>
        protected override bool ExecuteFunction()
        {
            bool retVal = false;
            bool factorySettingsOff = false;
            if (functionManager != null)
            {
                // Applied before the factory-settings check, so the refusal box also follows the
                // user's language.
                CultureInfo userUICulture = kernel.ServicesManager.GetUICulture();
                if (userUICulture != null)
                {
                    CommonDtmFunctions.Properties.Resource.Culture = userUICulture;
                }

                // Online, the mode comes from the connected device; offline, from the
                // configuration file.
                if (IsOnline)
                {
                    if (utilityClass.GetFactorySettingsModeOnline(deviceBrick) == FactorySettingsOptions.FactorySettingsMode.FACTORY_SETTINGS_OFF)
                        factorySettingsOff = true;
                }//offline function
                else
                {
                    if (utilityClass.GetFactorySettingsModeFromCgty(deviceBrick) == FactorySettingsOptions.FactorySettingsMode.FACTORY_SETTINGS_OFF)
                        factorySettingsOff = true;
                }

                // Any mode other than FACTORY_SETTINGS_OFF shows an info box and returns false
                // before the save screen opens.
                if (!factorySettingsOff)
                {
                    functionManager.DisplayComplexDialogBoxNoBorder("ConfigurationConfirmationBox", Resource.LBL_SAVE_CONFIG, Resource.LBL_SAVE_CONFIG_FAIL_CURRENT_ST, "info", "ok");
                    return false;
                }
                // The screen's result is inspected only after the signature step below.
                object[] results = functionManager.DisplayComplexDialogBox(SaveConfigScreenId, new object());
                // IsOnline is re-read here, so it reflects the attribute after the screen closes;
                // in online mode the signature flag update runs whatever the screen returned,
                // including a cancel or a failed save.
                if (IsOnline)
                {
                    if ((systemDevice != null) && systemDevice.SynchronousServiceExists("ParametersManagerServices"))
                    {
                        // Arguments in the order the service is called with: service type,
                        // operation name, then the flag value true.
                        object[] updateSignatureFlagArguments = { PMServicesType.PMServices, "UpdateSignatureFlag", true };
                        systemDevice.ExecuteSynchronousDeviceService("ParametersManagerServices", updateSignatureFlagArguments);
                    }
                }
                // Needs at least two elements, ModalResult.Success first and a bool second; for
                // example {Success, false} shows the alert box, and a null result returns false
                // silently.
                if (results != null && results.Length > 1 && ((ModalResult)results[0] == ModalResult.Success) && (results[1] is bool))
                {
                    if ((bool)results[1])
                    {
                        retVal = true;
                    }
                    else
                    {
                        functionManager.DisplayComplexDialogBoxNoBorder("ConfigurationConfirmationBox", Resource.LBL_SAVE_CONFIG, Resource.LBL_SAVE_CONFIG_FAIL, "alert", "ok");                        
                    }
                }
            }

            // Also false when the user-functions manager could not be found, in which case nothing
            // is shown or updated.
            return retVal;
        }
        #endregion Concrete Methods

        #region Properties

        public bool IsOnline
        {
            // Exact, case-sensitive match on "YES"; any other value or a missing attribute means
            // offline. Read afresh on each access.
            get { return (isSynchroMode != null && isSynchroMode.AsString() == "YES"); }
        }
        #endregion Properties
    }
}
