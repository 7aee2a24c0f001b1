/*
 * Runs as a looping asynchronous service that, on each step, reads a configuration status object
 * and a configuration signature object from the drive and decides whether the project and the
 * drive are synchronized. The status bytes carry three 16-bit counters (reset, load, restore),
 * which are compared with the counters and signature stored in the project's DeviceConfigStatePrm
 * parameter. The verdict is written to two attributes: DeviceDataSetConfigurationState (true when
 * not synchronized) and DtmSynchronized ("SYNC" or "NOSYNC"). On a sync verdict, the project's
 * stored signature or saved counter may also be updated from the drive. Steps depend on the
 * configurations and attributes that BeforeRun resolves.
 */
using ArchitectureLayer.Services;
using CommonDtmShared;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using CommonParameterTemplates;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using System;

namespace AtsBasicDtmServices.DeviceConfigurationStateService
{
    /// <summary>
    /// Manages the Device config state in which non-synchronized is triggered 
    /// when the project parameter changes or counters value changes in drive
    /// </summary>
    public class DeviceConfigurationStateService : AsynchronousServiceLoop
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceConfigurationStateService" /> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public DeviceConfigurationStateService(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            // Any failure while resolving the owner's references is swallowed, leaving the
            // unresolved fields null.
            try
            {
                _systemDevice = serviceOwner;
                _parentDeviceBrick = _systemDevice?.ParentDevice;
                // The device model is looked up only when the owner exposes a parameters manager;
                // otherwise _deviceModel stays null and BeforeRun cannot resolve
                // DeviceConfigStateManagement, so no step reaches a verdict.
                var parameterManagerPort = _systemDevice?.ParametersManager;
                if (parameterManagerPort != null)
                {
                    _deviceModel = parameterManagerPort.GetModel("DeviceParameters");
                }
            }
            catch
            {
                // ignored
            }
        }
        #endregion

        #region Override Service Methods

        /// <summary>
        /// Resolves, once per run, every configuration and attribute the steps use; returns true as
        /// long as no exception is thrown, even when some lookups come back null.
        /// </summary>
        public override bool BeforeRun(params object[] arguments)
        {
            bool result = false;
            try
            {
                // Sets the loop's wait between steps to 1000, in the units the base loop uses.
                ChangeWaitTime(1000);
                string deviceStateConfigurationId = "DeviceConfigStateManagement";
                string deviceStatesPath = "MDL#Environment|CFG#DeviceStates";
                string dtmSynchronizedPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DtmSynchronized|ATB#value";
                // The environment parameters manager is found by an element id built from the
                // kernel's domain id.
                _environmentPm = kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
                _deviceStateConfiguration = _deviceModel?.GetConfiguration(deviceStateConfigurationId);
                _deviceStatesConfig = _environmentPm?.GetElement(deviceStatesPath) as IConfiguration;
                // DtmSynchronized is taken from the parent device's extra-data parameters, not
                // from this device's model.
                _dtmSynchronizeAttribute = _parentDeviceBrick?.ExtraDataParametersManager?.GetElement(dtmSynchronizedPath) as IAttribute;
                // This value is read at each verdict: true forces NOSYNC in the counter
                // comparison, and only an explicit false allows the signature-match path.
                _isSecurityParameterStatePrm = _deviceStateConfiguration?.GetParameter("SecurityParameterStatePrm")?.GetAttribute("Value");
                result = true;
            }
            catch
            {
                // ignored
            }
            return result;
        }

        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            // Nothing is released at the end of the run; an empty result is returned.
            return new object[0];
        }
        #endregion

        #region Methods

        /// <summary>
        /// Define the processing to be done
        /// </summary>
        protected override void DoOneStep()
        {
            CheckDeviceConfigState();
        }

        private void CheckDeviceConfigState()
        {
            // result stays null when the protocols manager is null or in timeout, so the step ends
            // without touching any attribute.
            object[] result = null;
            var parameters = new object[]
            {
                ConfigStatus,
                ConfigSignature
            };
            // ReadObjects receives the two object ids in this order, so readResult[0] is the
            // status and readResult[1] the signature, matching StatusIndex and
            // ConfigStatusSignatureIndex.
            if (_systemDevice.ProtocolsManager != null && !_systemDevice.ProtocolsManager.IsInTimeout())
            {
                result = _systemDevice.ProtocolsManager.ExecuteCommunicationService("ReadObjects", parameters);
            }

            // result[0] is the success flag; result[1] holds the per-object read results.
            if (result is { Length: > 0 } && (result[0] as bool?) == true)
            {
                var readResult = result[1] as DriveTransportServices.DriveTransportTypes.ReadObjectResult[];

                if (readResult != null)
                {
                    var data = readResult[StatusIndex].value;
                    const int resetLength = 9;
                    var deviceConfigStateParam = _deviceStateConfiguration?.GetParameter("DeviceConfigStatePrm") as DeviceConfigStateParameters;
                    // Status data shorter than 9 bytes is ignored; only its first 6 bytes are
                    // decoded.
                    if ((deviceConfigStateParam != null) && (data != null) && (data.Length >= resetLength))
                    {
                        const int length = 6;
                        const int sourceIndex = 0;
                        const int destinationIndex = 0;
                        const int countOfBytes = 6;
                        var counterValues = new byte[length];
                        Array.Copy(data, sourceIndex, counterValues, destinationIndex, countOfBytes);
                        // The six bytes go through SwapAlternateBytes before being read as three
                        // UInt16 values at offsets 0, 2 and 4 (reset, load and restore counters).
                        counterValues = DriveFunctionsUtility.SwapAlternateBytes(counterValues);
                        var attributeableName = "DeviceDataSetConfigurationState";
                        // The data-set state attribute is looked up again on every step that gets
                        // a valid read.
                        _dataSetConfigStateAttribute = _deviceStatesConfig?.GetParameter(attributeableName)?.GetAttribute("value");

                        // BitConverter.ToString gives hyphen-separated hex pairs, for example
                        // bytes 0x0A, 0xFF become "0A-FF"; the stored ConfigSignature is compared
                        // with this text.
                        var signatureValue = BitConverter.ToString(readResult[ConfigStatusSignatureIndex].value);
                        CheckForTheCounters(counterValues, deviceConfigStateParam, signatureValue);
                    }
                }
            }
        }

        /// <summary>
        /// Picks one of three verdict paths, in order: drive counters back at default, stored
        /// signature matching the drive, and otherwise a counter-by-counter comparison.
        /// </summary>
        private void CheckForTheCounters(byte[] configCounterValues, DeviceConfigStateParameters deviceConfigStateParam, string driveSignatureValue)
        {

            // The first path needs the drive counters back at default and a stored signature that
            // is not null; an empty stored signature still qualifies.
            if (IsDriveCounterAtDefaultValue(configCounterValues, deviceConfigStateParam) && (deviceConfigStateParam.ConfigSignature != null))
            {
                ExecuteForDriveAtDefaultCounter(deviceConfigStateParam, driveSignatureValue);
            }
            else if (!string.IsNullOrEmpty(deviceConfigStateParam.ConfigSignature) && deviceConfigStateParam.ConfigSignature.Equals(driveSignatureValue, StringComparison.InvariantCultureIgnoreCase) && (_isSecurityParameterStatePrm?.AsBoolean() == false))
            {
                // The second path's signature match ignores case and needs the security attribute
                // to read exactly false; a null attribute falls through to the counter comparison.
                const int startIndex = 4;
                // Only the restore counter is carried forward: stored ConfigSavedCounter 3 and
                // drive restore count 5 store "5", and a lower drive value leaves it unchanged;
                // the state becomes SYNC whatever the reset and load counters are.
                var restoreCount = BitConverter.ToUInt16(configCounterValues, startIndex);
                if (restoreCount > deviceConfigStateParam.ConfigSavedCounter)
                {
                    deviceConfigStateParam.SetAttributeValue("ConfigSavedCounter", restoreCount.ToString(), true);
                }

                _dataSetConfigStateAttribute?.ChangeFrom(this, false, true);
                _dtmSynchronizeAttribute?.ChangeFromString(this, _sync, true);
            }
            else
            {
                ExecuteForDriveNotAtDefaultCounter(configCounterValues, deviceConfigStateParam, driveSignatureValue);
            }
        }

        /// <summary>
        /// Treats the drive as in sync, and adopts its signature, when the signature equals the
        /// stored one (case-sensitive here) or the project's counters are not 0/1/0; only a project
        /// also at 0/1/0 with a different signature gives NOSYNC.
        /// </summary>
        private void ExecuteForDriveAtDefaultCounter(DeviceConfigStateParameters param, string driveSignatureValue)
        {
            if (driveSignatureValue.Equals(param.ConfigSignature) || !IsProjectAtDriveDefault(param))
            {
                _dataSetConfigStateAttribute?.ChangeFrom(this, false, true);
                _dtmSynchronizeAttribute?.ChangeFromString(this, _sync, true);
                param.SetAttributeValue("ConfigSignature", driveSignatureValue, true);
            }
            else
            {
                _dataSetConfigStateAttribute?.ChangeFrom(this, true, true);
                _dtmSynchronizeAttribute?.ChangeFromString(this, _nonSync, true);

            }
        }

        /// <summary>
        /// Any of the three counters differing from its stored value gives NOSYNC; stored reset 2,
        /// load 3, saved 1 against drive 2, 4, 1 differs on load.
        /// </summary>
        private void ExecuteForDriveNotAtDefaultCounter(byte[] configCounterValues, DeviceConfigStateParameters deviceConfigStateParam, string driveSignatureValue)
        {

            var resetCount = BitConverter.ToUInt16(configCounterValues, 0);
            var loadCount = BitConverter.ToUInt16(configCounterValues, 2);
            var restoreCount = BitConverter.ToUInt16(configCounterValues, 4);
            var isDifferent = false;
            if (resetCount != deviceConfigStateParam.ConfigResetCounter)
            {
                isDifferent = true;
            }
            else if (loadCount != deviceConfigStateParam.ConfigLoadedCounter)
            {
                isDifferent = true;
            }
            else if (restoreCount != deviceConfigStateParam.ConfigSavedCounter)
            {
                isDifferent = true;
            }

            // A security parameter state of true forces NOSYNC even when every counter matches; a
            // null attribute counts as false.
            if (isDifferent || (_isSecurityParameterStatePrm?.AsBoolean() ?? false))
            {
                _dataSetConfigStateAttribute?.ChangeFrom(this, true, true);
                _dtmSynchronizeAttribute?.ChangeFromString(this, _nonSync, true);
            }
            else
            {
                _dataSetConfigStateAttribute?.ChangeFrom(this, false, true);
                _dtmSynchronizeAttribute?.ChangeFromString(this, _sync, true);
                // On a sync verdict the drive signature replaces the stored one, so later steps
                // can take the signature-match path.
                if (!string.IsNullOrEmpty(driveSignatureValue))
                {
                    deviceConfigStateParam.SetAttributeValue("ConfigSignature", driveSignatureValue, true);
                }

            }
        }

        /// <summary>
        /// Determines whether [is project at drive default] .
        /// </summary>
        /// <param name="deviceConfigStateParameters">The device configuration parameters.</param>
        private bool IsProjectAtDriveDefault(DeviceConfigStateParameters deviceConfigStateParameters)
        {
            // Project counters of saved 0, loaded 1 and reset 0 are the pattern this check treats
            // as the drive default.
            return ((deviceConfigStateParameters.ConfigSavedCounter == 0) &&
                    (deviceConfigStateParameters.ConfigLoadedCounter == 1) &&
                    (deviceConfigStateParameters.ConfigResetCounter == 0));
        }

        /// <summary>
        /// Returns true only when the stored counters are not at default per
        /// AreCountersAtDefaultValue, at least one stored counter is greater than or equal to the
        /// drive's, and the drive reads reset 0, load 1, restore 0. Stored 2/5/1 against drive
        /// 0/1/0 gives true; drive 0/1/2 gives false.
        /// </summary>
        private bool IsDriveCounterAtDefaultValue(byte[] configCounterValues, DeviceConfigStateParameters param)
        {
            var isDriveCounterAtDefaultValue = false;

            if (!param.AreCountersAtDefaultValue())
            {

                var resetCount = BitConverter.ToUInt16(configCounterValues, 0);
                var loadCount = BitConverter.ToUInt16(configCounterValues, 2);
                var restoreCount = BitConverter.ToUInt16(configCounterValues, 4);

                // The check is an OR, so one stored counter at or above the drive's is enough.
                if (param.ConfigResetCounter >= resetCount ||
                    param.ConfigLoadedCounter >= loadCount ||
                    param.ConfigSavedCounter >= restoreCount)
                {
                    if (resetCount == 0 && loadCount == 1)
                    {
                        if (restoreCount == 0)
                        {
                            isDriveCounterAtDefaultValue = true;
                        }
                    }
                    else
                    {
                        isDriveCounterAtDefaultValue = false;
                    }
                }
            }
            return isDriveCounterAtDefaultValue;
        }

        #endregion

        #region Variables

        private readonly IDeviceBrick _systemDevice;
        private readonly IDeviceBrick _parentDeviceBrick;
        /// <summary>
        /// Environment configuration that holds the DeviceDataSetConfigurationState parameter.
        /// </summary>
        private IConfiguration _deviceStatesConfig;
        private readonly IModel _deviceModel;
        private IConfiguration _deviceStateConfiguration;
        private IAttribute _dtmSynchronizeAttribute;
        /// <summary>
        /// Set true when the data set is not synchronized, false when it is.
        /// </summary>
        private IAttribute _dataSetConfigStateAttribute;
        private IAttribute _isSecurityParameterStatePrm;
        private ParametersManagerBrick _environmentPm;
        private const string ServiceId = "DeviceConfigurationStateService";
        /// <summary>
        /// Object ids passed to ReadObjects; their order fixes the result indexes below.
        /// </summary>
        private const ushort ConfigStatus = 2465;
        private const ushort ConfigSignature = 2466;
        private const ushort StatusIndex = 0;
        private const ushort ResultIndex = 1;
        private const ushort ConfigStatusSignatureIndex = 1;
        /// <summary>
        /// Texts written to the DtmSynchronized attribute for each verdict.
        /// </summary>
        private string _sync = "SYNC";
        private string _nonSync = "NOSYNC";

        #endregion
    }
}
