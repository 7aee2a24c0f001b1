/*
 * Polls the drive on a fixed wait and decides whether the project's stored configuration still
 * matches the drive's. Each step reads two objects in one ReadObjects call, decodes reset, loaded
 * and saved counters from the first and a hyphenated hex signature from the second, and compares
 * them with the DeviceConfigStatePrm parameter. The result goes to the
 * DeviceDataSetConfigurationState value (true with "NOSYNC", false with "SYNC") and to the
 * DtmSynchronized attribute, and some sync paths update the stored signature or saved counter.
 * BeforeRun resolves the configurations, so it must run before the first step. A set
 * IsEthSignatureDifferent flag forces NOSYNC on every path.
 */
using System;
using ArchitectureLayer.Services;
using CommonDtmShared;
using CommonParameterTemplates;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;
using FortisParametersManager;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;


namespace ValriZo.DeviceConfigurationStateService
{
    public class DeviceConfigurationStateService : AsynchronousServiceLoop
    {
        private const string ServiceID = "DeviceConfigurationStateService";
        /// <summary>
        /// Both attribute paths are resolved in the constructor on the parent brick's
        /// ExtraDataParametersManager, not on this device's own parameters manager.
        /// </summary>
        protected const string DtmSynchronized = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DtmSynchronized|ATB#value";
        protected const string IsEthSignatureDifferentPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#IsEthSignatureDifferent";

        protected const string Synchronized = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";

        private const string DeviceStateManagementConfiguration = "DeviceConfigStateManagement";


        protected const string DEVICE_DATASET_CONFIG_STATE = "DeviceDataSetConfigurationState";
        /// <summary>
        /// Element path of the ParametersManagerBrick that BeforeRun fetches from the kernel;
        /// DEVICE_STATES_CONFIG is then looked up inside that brick.
        /// </summary>
        private const string EXTRADATA_PARAMETERMODEL_PATH = "FORTIS#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private readonly IDeviceBrick _systemDevice;
        
        private IDeviceBrick parentDeviceBrick;

        private const string DEVICE_STATES_CONFIG = "MDL#Environment|CFG#DeviceStates";

        private IParametersManagerPort devicePm;
        private readonly IModel deviceModel;
        private ParametersManagerBrick _environmentPm;

        private IAttribute dtmSynchonized;

        //device state config
        private IConfiguration deviceStatesConfig;
        private IConfiguration deviceStateConfiguration;
        private const string ReadObjectsActionID = "ReadObjects";

        private IAttribute isEthSignatureDifferentAttribute;

        
        public DeviceConfigurationStateService(IDeviceBrick serviceOwner) 
            :base(ServiceID, serviceOwner)
        {
            _systemDevice = serviceOwner;
            parentDeviceBrick = _systemDevice.ParentDevice;
            devicePm = _systemDevice.ParametersManager;
            if (devicePm != null)
            {
                deviceModel = devicePm.GetModel("DeviceParameters");
            }
            // Both lookups use `as`, so a path that resolves to something other than an IAttribute
            // leaves the field null; these attributes are written on every step that reaches a
            // decision.
            dtmSynchonized = parentDeviceBrick.ExtraDataParametersManager.GetElement(DtmSynchronized) as IAttribute;
            isEthSignatureDifferentAttribute = parentDeviceBrick.ExtraDataParametersManager.GetElement(IsEthSignatureDifferentPath) as IAttribute;
        }

        public override bool BeforeRun(params object[] arguments)
        {
            // Resolves the environment model and the DeviceConfigStateManagement configuration;
            // CheckDeviceConfigState reads both fields, so this must complete before the loop's
            // first step.
            _environmentPm = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(EXTRADATA_PARAMETERMODEL_PATH);
            deviceStateConfiguration = deviceModel.GetConfiguration(DeviceStateManagementConfiguration);
            deviceStatesConfig = _environmentPm.GetElement(DEVICE_STATES_CONFIG) as IConfiguration;
            // Sets, through the base loop, the wait of 1000 between successive DoOneStep calls.
            ChangeWaitTime(1000);
            return true;
        }

        protected override void DoOneStep()
        {
            CheckDeviceConfigState();
        }

        /// <summary>
        /// Check the Device config state based on the DataSetConfigState counters value.
        /// </summary>
        private void CheckDeviceConfigState()
        {
            object[] transportArguments = null;


            // The two object identifiers are read in one call; in the result array, index 0
            // carries the counter bytes and index 1 the signature bytes, as the code below uses
            // them.
            object[] readObjectParameters = {
                                                            (ushort)2465, (ushort)2466
                                                        };

            //WARNING!!!: Must only be done when the DataSetConfigurationState has been Uploaded

            if (_systemDevice.ProtocolsManager != null && !_systemDevice.ProtocolsManager.IsInTimeout())
            {
                // Skipped while the protocols manager reports a timeout, leaving
                // transportArguments null so the step ends without changing any state.
                transportArguments = _systemDevice.ProtocolsManager.ExecuteCommunicationService(ReadObjectsActionID, readObjectParameters);
            }

            // Slot 0 of the transport result is the success flag and slot 1 the ReadObjectResult
            // array; a failed read leaves every flag as it was.
            if (transportArguments != null && transportArguments.Length != 0 && (bool)transportArguments[0])
            {
                ReadObjectResult[] readObjectResults = (ReadObjectResult[])transportArguments[1];
                if (readObjectResults is null) { return; }
                byte[] areaAData = readObjectResults[0].value;
                CommonParameterTemplates.DeviceConfigStateParameters devConfigStateParam = deviceStateConfiguration.GetParameter("DeviceConfigStatePrm") as CommonParameterTemplates.DeviceConfigStateParameters;
                // The first object must hold at least 9 bytes, though only its first 6 are decoded
                // below.
                if (deviceStateConfiguration != null && devConfigStateParam != null && areaAData != null && areaAData.Length >= 9)
                {
                    // Three 16-bit counters occupy bytes 0 to 5. After SwapAlternateBytes, each
                    // pair is read with BitConverter in the platform byte order; on a
                    // little-endian machine, swapped bytes 05 00 02 00 09 00 give reset 5, loaded
                    // 2 and saved 9.
                    var counterValues = new byte[6];
                    Array.Copy(areaAData, 0, counterValues, 0, 6);
                    counterValues = DriveFunctionsUtility.SwapAlternateBytes(counterValues);
                    ushort driveConfigResetCounter = BitConverter.ToUInt16(counterValues, 0);
                    ushort driveConfigLoadedCounter = BitConverter.ToUInt16(counterValues, 2);
                    ushort driveConfigSavedCounter = BitConverter.ToUInt16(counterValues, 4);

                    var deviceDtmConfigState = deviceStatesConfig.GetParameter(DEVICE_DATASET_CONFIG_STATE).GetAttribute("value");
                    //Device config signature calculated from DPAC
                    var configPackgeFileContent = readObjectResults[1].value;

                    // BitConverter.ToString renders bytes as uppercase hex pairs joined by
                    // hyphens, so bytes 0xAB 0x01 give "AB-01". The stored ConfigSignature is
                    // compared in this same form, and an empty object gives an empty string.
                    var configSignature = BitConverter.ToString(configPackgeFileContent);
                    if (devConfigStateParam != null)
                    {
                        // First case: the drive's counters all decode as zero while the project's
                        // are not at default, and a signature is stored (see
                        // IsDriveCounterAtDefaultValue).
                        if (IsDriveCounterAtDefaultValue(counterValues, devConfigStateParam) && devConfigStateParam.ConfigSignature != null)
                        {
                            // Synchronized only when the drive's signature equals the stored one
                            // or the stored counters are all zero, and no Ethernet difference is
                            // flagged; the signature is then stored and the step ends.
                            if (configSignature.Equals(devConfigStateParam.ConfigSignature) || IsProjectAtDriveDefault(devConfigStateParam))
                            {
                                if (!isEthSignatureDifferentAttribute.AsBoolean())
                                {
                                    deviceDtmConfigState.ChangeFrom(this, false, true);
                                    dtmSynchonized.ChangeFromString(this, "SYNC", true);
                                    devConfigStateParam.SetAttributeValue("ConfigSignature", configSignature, true);
                                    return;
                                }
                            }
                            //Config signature different
                            {
                                // Every other outcome of the first case, including a flagged
                                // Ethernet difference, is reported as not synchronized, and the
                                // stored values are left unchanged.
                                deviceDtmConfigState.ChangeFrom(this, true, true);
                                dtmSynchonized.ChangeFromString(this, "NOSYNC", true);
                            }
                        }
                        else
                        {
                            // Second case, for every other counter state: a matching non-empty
                            // stored signature with no Ethernet difference means synchronized,
                            // whatever the counters say.
                            if (!string.IsNullOrEmpty(devConfigStateParam.ConfigSignature) && devConfigStateParam.ConfigSignature.Equals(configSignature)
                                && !isEthSignatureDifferentAttribute.AsBoolean())
                            {
                                // Only ever raises the stored saved counter, so a lower drive
                                // value never moves it back; stored 4 and drive 6 store "6".
                                if (driveConfigSavedCounter > devConfigStateParam.ConfigSavedCounter)
                                {
                                    devConfigStateParam.SetAttributeValue("ConfigSavedCounter", driveConfigSavedCounter.ToString(), true);
                                }
                                deviceDtmConfigState.ChangeFrom(this, false, true);
                                dtmSynchonized.ChangeFromString(this, "SYNC", true);
                            }
                            else
                            {
                                // Counters are checked in the order reset, loaded, saved, and the
                                // first one that differs decides. The signature is consulted only
                                // when reset and loaded match and the drive's saved counter is
                                // ahead.
                                bool configChanged = false;

                                if (driveConfigResetCounter != devConfigStateParam.ConfigResetCounter)
                                {
                                    configChanged = true;
                                }
                                else if (driveConfigLoadedCounter != devConfigStateParam.ConfigLoadedCounter)
                                {
                                    configChanged = true;
                                }
                                else if (driveConfigSavedCounter != devConfigStateParam.ConfigSavedCounter)
                                {
                                    configChanged = true;
                                    // A drive that saved again (stored 5, drive 7) with an
                                    // unchanged signature does not count as a change; a lower
                                    // drive saved counter always counts.
                                    if (driveConfigSavedCounter > devConfigStateParam.ConfigSavedCounter)
                                    {
                                        if (devConfigStateParam.ConfigSignature != configSignature)
                                        {
                                            configChanged = true;
                                        }
                                        else
                                        {
                                            configChanged = false;
                                        }
                                    }
                                }

                                // Example: stored and drive counters both 3/4/5 with no Ethernet
                                // difference give SYNC and store the new signature; drive counters
                                // 3/5/5 give NOSYNC.
                                if (configChanged || isEthSignatureDifferentAttribute.AsBoolean())
                                {
                                    deviceDtmConfigState.ChangeFrom(this, true, true);
                                    dtmSynchonized.ChangeFromString(this, "NOSYNC", true);
                                }
                                else
                                {
                                    deviceDtmConfigState.ChangeFrom(this, false, true);
                                    dtmSynchonized.ChangeFromString(this, "SYNC", true);

                                    // An empty signature, which comes from an empty second object,
                                    // is never stored, so the existing stored signature is kept.
                                    if (!string.IsNullOrEmpty(configSignature))
                                    {
                                        //Device config signature calculated from DPAC
                                        string configPackgeFileContent1 = BitConverter.ToString(configPackgeFileContent);
                                        devConfigStateParam.SetAttributeValue("ConfigSignature", configPackgeFileContent1, true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when all three counters stored in the project are zero; the drive's counters play
        /// no part.
        /// </summary>
        private bool IsProjectAtDriveDefault(DeviceConfigStateParameters deviceConfigStateParameters)
        {
            return deviceConfigStateParameters.ConfigSavedCounter == 0 &&
                deviceConfigStateParameters.ConfigLoadedCounter == 0 && deviceConfigStateParameters.ConfigResetCounter == 0;
        }

        /// <summary>
        /// Returns false at once when AreCountersAtDefaultValue reports that the project's counters
        /// are already at default; otherwise the result depends only on the drive's counters.
        /// </summary>
        private bool IsDriveCounterAtDefaultValue(byte[] ConfigCounterValues, DeviceConfigStateParameters param)
        {
            // If already default then no need to update device config state
            if (param.AreCountersAtDefaultValue()) { return false; }
            // Decodes the same layout as CheckDeviceConfigState: reset at offset 0, loaded at 2
            // and saved at 4.
            ushort driveResetCounter = BitConverter.ToUInt16(ConfigCounterValues, 0);
            ushort driveLoadedCounter = BitConverter.ToUInt16(ConfigCounterValues, 2);
            ushort driveSavedCounter = BitConverter.ToUInt16(ConfigCounterValues, 4);
            // With drive counters all zero this condition holds for any non-negative stored
            // counters, so the zero test decides. Stored 2/1/4 against drive 0/0/0 returns true;
            // stored 2/1/4 against drive 0/0/1 returns false.
            if (param.ConfigResetCounter >= driveResetCounter || param.ConfigLoadedCounter >= driveLoadedCounter || param.ConfigSavedCounter >= driveSavedCounter)
            {
                if (driveResetCounter == 0 && driveLoadedCounter == 0 && driveSavedCounter == 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns an empty result array; nothing is released when the loop ends.
        /// </summary>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            return new object[]{};
        }
    }
}
