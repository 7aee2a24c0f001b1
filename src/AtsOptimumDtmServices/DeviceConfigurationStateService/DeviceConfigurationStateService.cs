/*
 * Polls the drive's configuration status and signature objects and decides whether the project's
 * stored configuration state matches the drive. It publishes the answer as
 * DeviceDataSetConfigurationState (false when matched, true when not) and DtmSynchronized ("SYNC"
 * or "NOSYNC"). BeforeRun resolves the attributes and configurations once. Each DoOneStep reads
 * both objects through the protocols manager, decodes three 16-bit counters from the status bytes,
 * and hands them with the signature text to CheckForTheCounters. That method picks one of three
 * paths, and the matched outcomes may write the drive's signature or saved counter back into the
 * stored DeviceConfigStatePrm parameter.
 */
using System;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using CommonDtmShared;
using CommonParameterTemplates;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;

namespace AtsOptimumDtmServices.DeviceConfigurationStateService
{
    public class DeviceConfigurationStateService : AsynchronousServiceLoop
    {
        /// <summary>
        /// The service owner: its protocols manager performs the reads and its parameters manager
        /// supplies the device model.
        /// </summary>
        private readonly IDeviceBrick _systemDevice;
        /// <summary>
        /// Parent of the owner; its extra-data parameters manager holds the DtmSynchronized and
        /// IsEthSignatureDifferent attributes.
        /// </summary>
        private readonly IDeviceBrick _parentDeviceBrick;
        private readonly ParametersManager.Valorizations.Model.IModel _deviceModel;
        /// <summary>
        /// Environment DeviceStates configuration, searched on every step for the
        /// DeviceDataSetConfigurationState attribute.
        /// </summary>
        private IConfiguration _deviceStatesConfig;
        /// <summary>
        /// The device model's DeviceConfigStateManagement configuration, holding the stored
        /// counters, the signature and the security parameter state.
        /// </summary>
        private IConfiguration _deviceStateConfiguration;
        private IAttribute _dtmSynchronizeAttribute;
        private IAttribute _dataSetConfigStateAttribute;
        private IAttribute _isSecurityParameterStatePrm;
        private IAttribute _isEthSignatureDifferentAttribute;
        private ParametersManagerBrick _environmentPm;

        /// <summary>
        /// Sent together in one ReadObjects request; the code takes the status from reply entry 0
        /// and the signature from entry 1.
        /// </summary>
        private const ushort ConfigStatus = 0x09A1;
        private const ushort ConfigSignature = 0x09A2;
        private const ushort StatusIndex = 0;
        private const ushort resultIndex = 1;
        private const ushort ConfigStatusSignatureIndex = 1;
        /// <summary>
        /// Values written to DtmSynchronized: _sync when the project and the drive agree, _nonSync
        /// otherwise.
        /// </summary>
        private string _sync = "SYNC";
        private string _nonSync = "NOSYNC";

        /// <summary>
        /// Construction failures are swallowed, leaving the parent or the device model null. Later
        /// lookups use ?. on these, so a missing model only means no state is published.
        /// </summary>
        public DeviceConfigurationStateService(IDeviceBrick serviceOwner)
            : base("DeviceConfigurationStateService", serviceOwner)
        {
            try
            {
                _systemDevice = serviceOwner;
                _parentDeviceBrick = _systemDevice?.ParentDevice;
                var parametersManager = _systemDevice?.ParametersManager;
                if (parametersManager != null)
                {
                    _deviceModel = parametersManager.GetModel("DeviceParameters");
                }
            }
            catch (Exception)
            {
                //Ignored
            }
        }

        public override bool BeforeRun(params object[] arguments)
        {
            bool assignParameter = false;
            try
            {
                // Sets the loop wait to 1000 and resolves every attribute once. Returns true only
                // if no exception occurs, even when some lookups yield null.
                ChangeWaitTime(1000);
                // The environment parameter model is found by an element id that starts with the
                // kernel's DomainId followed by '#'.
                _environmentPm = kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>($"{kernel.DomainId}#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
                _deviceStateConfiguration = _deviceModel?.GetConfiguration("DeviceConfigStateManagement");
                _deviceStatesConfig = _environmentPm?.GetElement("MDL#Environment|CFG#DeviceStates") as IConfiguration;
                _dtmSynchronizeAttribute = _parentDeviceBrick?.ExtraDataParametersManager?.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DtmSynchronized|ATB#value") as IAttribute;
                _isEthSignatureDifferentAttribute = _parentDeviceBrick?.ExtraDataParametersManager?.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#IsEthSignatureDifferent") as IAttribute;
                // Security state flag: a true value forces NOSYNC in the counter-comparison path,
                // and it must read false for the signature shortcut.
                _isSecurityParameterStatePrm = _deviceStateConfiguration?.GetParameter("SecurityParameterStatePrm")?.GetAttribute("Value");
                assignParameter = true;
            }
            catch (Exception)
            {
                // ignored
            }

            return assignParameter;
        }

        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            return new object[0];
        }

        protected override void DoOneStep()
        {
            CheckDeviceConfigState();
        }

        private void CheckDeviceConfigState()
        {
            object[] result = null;
            // Both objects are requested in a single call, so the counters and the signature come
            // from the same read.
            var parameters = new object[] { ConfigStatus, ConfigSignature };
            // No read is attempted while the protocols manager is absent or in timeout; result
            // stays null and the step changes no state.
            if (_systemDevice.ProtocolsManager != null && !_systemDevice.ProtocolsManager.IsInTimeout())
            {
                result = _systemDevice.ProtocolsManager.ExecuteCommunicationService("ReadObjects", parameters);
            }
            // Slot 0 of the reply must be a true bool before the ReadObjectResult array in slot 1
            // is used; any other shape is ignored.
            if (result != null && result.Length > 0 && (result[0] is bool ? (bool)result[0] : false))
            {
                if (result[resultIndex] is ReadObjectResult[] readObjects)
                {
                    byte[] status = readObjects[StatusIndex].value;
                    int configStatusSignature = 9;
                    var deviceConfigStateParam = _deviceStateConfiguration?.GetParameter("DeviceConfigStatePrm") as DeviceConfigStateParameters;
                    // The status must hold at least 9 bytes, of which only the first 6 (three
                    // counters) are copied. A missing stored parameter also skips the step.
                    if (deviceConfigStateParam != null && status != null && status.Length >= configStatusSignature)
                    {
                        int initialLength = 6;
                        int offset = 0;
                        int destinationIndex = 0;
                        int newLength = 6;

                        var byteArray = new byte[initialLength];

                        Array.Copy(status, offset, byteArray, destinationIndex, newLength);
                        // The counters are read from this reordered copy at offsets 0, 2 and 4, as
                        // reset, loaded and saved.
                        byteArray = byteArray.SwapAlternateBytes();

                        // Looked up again on every step rather than once in BeforeRun.
                        _dataSetConfigStateAttribute = _deviceStatesConfig?.GetParameter("DeviceDataSetConfigurationState")?.GetAttribute("value");
                        // BitConverter.ToString renders the signature as uppercase hex pairs
                        // joined by hyphens, for example bytes 0x1A 0x2B become "1A-2B". This is
                        // the form stored in ConfigSignature.
                        var signatureValue = BitConverter.ToString(readObjects[ConfigStatusSignatureIndex].value);
                        CheckForTheCounters(byteArray, deviceConfigStateParam, signatureValue);
                    }
                }
            }
        }

        /// <summary>
        /// Order matters: the drive-at-default test runs first, then the signature shortcut, and
        /// everything else falls through to the full counter comparison.
        /// </summary>
        private void CheckForTheCounters(byte[] configCounterValues, DeviceConfigStateParameters deviceConfigStateParam, string driveSignatureValue)
        {
            if (IsDriveCounterAtDefaultValue(configCounterValues, deviceConfigStateParam) && deviceConfigStateParam.ConfigSignature != null)
            {
                ExecuteForDriveAtDefaultCounter(deviceConfigStateParam, driveSignatureValue);
                return;
            }

            // The signature match is case-insensitive here. The IsEthSignatureDifferent and
            // security attributes must both exist and read false, because a null attribute makes
            // == false fail and drops to the counter comparison.
            if (!string.IsNullOrEmpty(deviceConfigStateParam.ConfigSignature) && deviceConfigStateParam.ConfigSignature.Equals(driveSignatureValue, StringComparison.InvariantCultureIgnoreCase))
            {
                if (_isEthSignatureDifferentAttribute?.AsBoolean() == false)
                {
                    if (_isSecurityParameterStatePrm?.AsBoolean() == false)
                    {
                        int configSavedCounterIndex = 4;
                        ushort configSavedCounterValue = BitConverter.ToUInt16(configCounterValues, configSavedCounterIndex);

                        // The stored saved counter only moves upward, and a lower drive value
                        // still reports SYNC. Example: stored 3 and drive 5 makes the stored value
                        // "5".
                        if (configSavedCounterValue > deviceConfigStateParam.ConfigSavedCounter)
                        {
                            deviceConfigStateParam.SetAttributeValue("ConfigSavedCounter", configSavedCounterValue.ToString());
                        }

                        _dataSetConfigStateAttribute?.ChangeFrom(this, false);
                        _dtmSynchronizeAttribute?.ChangeFromString(this, _sync);
                        return;
                    }
                }
            }

            ExecuteForDriveNotAtDefaultCounter(configCounterValues, deviceConfigStateParam, driveSignatureValue);
        }

        private void ExecuteForDriveAtDefaultCounter(DeviceConfigStateParameters param, string driveSignatureValue)
        {
            // Sync holds when the drive signature equals the stored one (ordinal, case-sensitive)
            // or when the project's counters are not at 0/1/0. In both cases
            // IsEthSignatureDifferent must read false, and the drive signature then overwrites the
            // stored one.
            if (driveSignatureValue.Equals(param.ConfigSignature) || !IsProjectAtDriveDefault(param))
            {
                if (_isEthSignatureDifferentAttribute?.AsBoolean() == false)
                {
                    _dataSetConfigStateAttribute?.ChangeFrom(this, false);
                    _dtmSynchronizeAttribute?.ChangeFromString(this, _sync);
                    param.SetAttributeValue("ConfigSignature", driveSignatureValue);
                    return;
                }
            }

            // Reached when the signatures differ while the project is also at 0/1/0, or when the
            // Ethernet signature attribute is missing or true.
            _dataSetConfigStateAttribute?.ChangeFrom(this, true);
            _dtmSynchronizeAttribute?.ChangeFromString(this, _nonSync);
        }

        private void ExecuteForDriveNotAtDefaultCounter(byte[] configCounterValues, DeviceConfigStateParameters deviceConfigStateParam, string driveSignatureValue)
        {
            ushort configResetCounterValue = BitConverter.ToUInt16(configCounterValues, 0);
            ushort configLoadedCounterValue = BitConverter.ToUInt16(configCounterValues, 2);
            ushort configSavedCounterValue = BitConverter.ToUInt16(configCounterValues, 4);
            bool configCounterValueNotcoherenceWithRam = false;

            // Counters are compared in reset, loaded, saved order, and the first mismatch is
            // enough to mark the state incoherent.
            if (configResetCounterValue != deviceConfigStateParam.ConfigResetCounter)
            {
                configCounterValueNotcoherenceWithRam = true;
            }
            else if (configLoadedCounterValue != deviceConfigStateParam.ConfigLoadedCounter)
            {
                configCounterValueNotcoherenceWithRam = true;
            }
            else if (configSavedCounterValue != deviceConfigStateParam.ConfigSavedCounter)
            {
                configCounterValueNotcoherenceWithRam = true;
            }

            // Here a missing Ethernet or security attribute counts as false, unlike the signature
            // path, where a missing one blocks SYNC.
            if (configCounterValueNotcoherenceWithRam || (_isEthSignatureDifferentAttribute?.AsBoolean() ?? false) || (_isSecurityParameterStatePrm?.AsBoolean() ?? false))
            {
                _dataSetConfigStateAttribute?.ChangeFrom(this, true);
                _dtmSynchronizeAttribute?.ChangeFromString(this, _nonSync);
            }
            else
            {
                _dataSetConfigStateAttribute?.ChangeFrom(this, false);
                _dtmSynchronizeAttribute?.ChangeFromString(this, _sync);
                // An empty signature is not stored, so the previous ConfigSignature survives.
                if (!string.IsNullOrEmpty(driveSignatureValue))
                {
                    deviceConfigStateParam.SetAttributeValue("ConfigSignature", driveSignatureValue);
                }
            }
        }

        /// <summary>
        /// True when the project's stored counters are reset 0, loaded 1, saved 0.
        /// </summary>
        private bool IsProjectAtDriveDefault(DeviceConfigStateParameters deviceConfigStateParameters) =>
            deviceConfigStateParameters.ConfigSavedCounter == 0 &&
            deviceConfigStateParameters.ConfigLoadedCounter == 1 &&
            deviceConfigStateParameters.ConfigResetCounter == 0;

        /// <summary>
        /// True only when the project is not at its default, at least one stored counter is greater
        /// than or equal to the drive's, and the drive reads exactly reset 0, loaded 1, saved 0.
        /// Example: stored 2/4/3 against drive 0/1/0 gives true, while drive 0/1/2 gives false.
        /// </summary>
        private bool IsDriveCounterAtDefaultValue(byte[] configCounterValues, DeviceConfigStateParameters param)
        {
            bool isDriveCounterDefaultValue = false;

            if (!param.AreCountersAtDefaultValue())
            {
                ushort configResetCounterValue = BitConverter.ToUInt16(configCounterValues, 0);
                ushort configLoadedCounterValue = BitConverter.ToUInt16(configCounterValues, 2);
                ushort configSavedCounterValue = BitConverter.ToUInt16(configCounterValues, 4);

                if (param.ConfigResetCounter >= configResetCounterValue || param.ConfigLoadedCounter >= configLoadedCounterValue || param.ConfigSavedCounter >= configSavedCounterValue)
                {
                    if (configResetCounterValue == 0 && configLoadedCounterValue == 1)
                    {
                        isDriveCounterDefaultValue = configSavedCounterValue == 0;
                    }
                    else
                    {
                        isDriveCounterDefaultValue = false;
                    }
                }
            }
            return isDriveCounterDefaultValue;
        }

    }
}
