/*
 * Polls the drive on a 1000 ms wait to decide whether the stored project configuration still
 * matches the drive, and publishes the outcome as a SYNC/NOSYNC string plus an opposite boolean
 * data-set state. The constructor captures the owning device, its parent and the device parameter
 * model. BeforeRun resolves the configuration and attribute references by path, and DoOneStep runs
 * CheckDeviceConfigState on each loop step. Each check reads two objects over the protocol
 * manager: three 16-bit counters from the first and a hex signature from the second. It compares
 * them with the stored DeviceConfigStateParameters, picks one of three branches, and may update
 * the stored saved counter or signature.
 */
using System;
using ArchitectureLayer.Services;
using ATS48PlusServicesCommon.Utilities;
using CommonDtmShared;
using CommonParameterTemplates;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Architecture;
using ParametersManager.Tools;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;

namespace Ats48PlusDtmServices.DeviceConfigurationStateService
{
    /// <summary>
    /// Device configuration state management service declaration
    /// </summary>
    public class DeviceConfigurationStateService : AsynchronousServiceLoop
    {
        #region private consts

        /// <summary>
        /// Must equal the identifier DeviceConfigStateServiceLauncher passes to
        /// AsynchronousServiceExists and ExecuteAsynchronousDeviceService, or the launcher never
        /// starts or stops this loop.
        /// </summary>
        private const string ServiceId = "DeviceConfigurationStateService";

        #endregion

        #region Private Attributes
        private readonly IDeviceBrick _systemDevice;
        private readonly IDeviceBrick _parentDeviceBrick;
        private readonly IModel _deviceModel;
        /// <summary>
        /// Written into the parent's DtmSynchronized attribute; every branch pairs SYNC with false
        /// and NOSYNC with true on the data-set state attribute.
        /// </summary>
        private string _sync = "SYNC";
        private string _nonSync = "NOSYNC";

        private ParametersManagerBrick _environmentPm;
        private IConfiguration _deviceStatesConfig;
        private IConfiguration _deviceStateConfiguration;
        private IAttribute _isEthSignatureDifferentAttribute;
        private IAttribute _dtmSynchronizeAttribute;
        /// <summary>
        /// Unlike the other references, this one is looked up again on every check in
        /// CheckDeviceConfigState instead of once in BeforeRun.
        /// </summary>
        private IAttribute _dataSetConfigStateAttribute;
        private IAttribute _isSecurityParameterStatePrm;

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceConfigurationStateService"/> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public DeviceConfigurationStateService(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            _systemDevice = serviceOwner;
            // The parent supplies ExtraDataParametersManager, through which BeforeRun finds the
            // DtmSynchronized and IsEthSignatureDifferent attributes.
            _parentDeviceBrick = _systemDevice.ParentDevice;

            IParametersManagerPort parametersManagerPort = _systemDevice.ParametersManager;

            // Without a parameters manager _deviceModel stays null, so _deviceStateConfiguration
            // also stays null and every check stops before publishing anything.
            if (parametersManagerPort != null)
            {
                _deviceModel = parametersManagerPort.GetModel("DeviceParameters");
            }
        }

        #endregion

        #region Interface Implementation

        /// <summary>
        /// Method to be overriden by derived classes in order to handle the actions before the Run loop
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <returns>
        /// a boolean flag indicating if the Run loop may be launched
        /// </returns>
        public override bool BeforeRun(params object[] arguments)
        {
            // set the asynchronous chronogram time
            base.ChangeWaitTime(1000);

            string deviceStateConfigName = "DeviceConfigStateManagement";
            string environmentDeviceStateConfigPath = "MDL#Environment|CFG#DeviceStates";
            string dtmSynchronizedPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DtmSynchronized|ATB#value";
            string isEthSignatureDifferentPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#IsEthSignatureDifferent";

            // The environment parameter model is fetched from the kernel's element provider under
            // a domain-scoped identifier, not from the owning device.
            _environmentPm = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
            _deviceStateConfiguration = _deviceModel?.GetConfiguration(deviceStateConfigName);
            _deviceStatesConfig = _environmentPm?.GetElement(environmentDeviceStateConfigPath) as IConfiguration;
            _dtmSynchronizeAttribute = _parentDeviceBrick?.ExtraDataParametersManager?.GetElement(dtmSynchronizedPath) as IAttribute;
            _isEthSignatureDifferentAttribute = _parentDeviceBrick?.ExtraDataParametersManager?.GetElement(isEthSignatureDifferentPath) as IAttribute;
            _isSecurityParameterStatePrm = _deviceStateConfiguration?.GetParameter("SecurityParameterStatePrm")?.GetAttribute("Value");

            // Returns true even when lookups fail; an unresolved reference stays null, and the
            // null-conditional calls below skip it.
            return true;
        }

        /// <summary>
        /// Method to be overriden by derived classes in order to handle the actions after the Run loop
        /// </summary>
        /// <param name="interupted">if set to <c>true</c> if the method ends because of an external action.</param>
        /// <param name="arguments">The arguments.</param>
        /// <returns>
        /// the result of the asynchronous service execution
        /// </returns>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            // The loop hands no result back to the launcher.
            return new object[] { };
        }

        /// <summary>
        /// Method to perform a single step of the current asynchronous
        /// service, to be defined
        /// </summary>
        protected override void DoOneStep()
        {
            //Check device Configuration signature 
            CheckDeviceConfigState();
        }
        #endregion



        #region Private methods

        private void CheckDeviceConfigState()
        {
            object[] communicationResult = null;
            // Results come back in argument order: index 0 carries the counter bytes and index 1
            // the signature bytes.
            object[] commArgs = { (ushort)2465, (ushort)2466 };

            // While device is being reset, next commands on device will fail  and also will be timeout
            // when communication is in timeout, we should not request any communication
            if (_systemDevice.ProtocolsManager != null && !_systemDevice.ProtocolsManager.IsInTimeout())
            {
                // While the protocol manager reports a timeout, no read is attempted;
                // communicationResult stays null and the published state is left as it was for
                // this step.
                communicationResult = _systemDevice.ProtocolsManager.ExecuteCommunicationService("ReadObjects", commArgs);
            }

            // Element 0 is a success flag and element 1 the ReadObjectResult array; any other
            // outcome skips the step.
            if (communicationResult != null && communicationResult.Length > 0 && (bool)communicationResult[0])
            {
                ReadObjectResult[] readObjectResult = (ReadObjectResult[])communicationResult[1];

                if (readObjectResult != null)
                {
                    byte[] configActualCounters = readObjectResult[0].value;
                    DeviceConfigStateParameters deviceConfigStateParam = _deviceStateConfiguration?.GetParameter("DeviceConfigStatePrm") as DeviceConfigStateParameters;

                    // Fewer than nine counter bytes skips the step, although only the first six
                    // are used below.
                    if (deviceConfigStateParam != null && configActualCounters != null && configActualCounters.Length >= 9)
                    {
                        byte[] configCounterValues = new byte[6];
                        Array.Copy(configActualCounters, 0, configCounterValues, 0, 6);
                        // After the swap, the six bytes are read as three ushorts with
                        // BitConverter: reset at offset 0, load at 2 and saved at 4.
                        configCounterValues = DriveFunctionsUtility.SwapAlternateBytes(configCounterValues);  

                        _dataSetConfigStateAttribute = _deviceStatesConfig?.GetParameter("DeviceDataSetConfigurationState")?.GetAttribute("value");

                        // BitConverter.ToString yields dash-separated uppercase hex, e.g. bytes
                        // 0x1A,0x2B become "1A-2B"; the stored ConfigSignature is kept in this
                        // same form.
                        string driveSignatureValue = BitConverter.ToString(readObjectResult[1].value);

                        // Branch order matters. A drive that looks freshly defaulted is handled
                        // first, then a matching signature with both flags false, and otherwise
                        // the counter comparison.
                        if (IsDriveCounterAtDefaultValue(configCounterValues, deviceConfigStateParam) &&
                            deviceConfigStateParam.ConfigSignature != null)
                        {
                            ExecuteForDriveAtDefaultCounter(deviceConfigStateParam, driveSignatureValue);
                        }
                        else if (!string.IsNullOrEmpty(deviceConfigStateParam.ConfigSignature) && deviceConfigStateParam.ConfigSignature.Equals(driveSignatureValue, StringComparison.InvariantCultureIgnoreCase)
                            && _isEthSignatureDifferentAttribute?.AsBoolean() == false && _isSecurityParameterStatePrm?.AsBoolean() == false)
                        {
                            // A null flag attribute gives null, and null == false is false, so
                            // unresolved flags route to the final branch instead of this one.
                            ushort deviceConfigSavedCycleCounter = BitConverter.ToUInt16(configCounterValues, 4);

                            //Update config saved counter
                            if (deviceConfigSavedCycleCounter > deviceConfigStateParam.ConfigSavedCounter)
                            {
                                deviceConfigStateParam.SetAttributeValue("ConfigSavedCounter", deviceConfigSavedCycleCounter.ToString(), true);
                            }
                            // device Synchronized Parameter.
                            _dataSetConfigStateAttribute?.ChangeFrom(this, false);
                            _dtmSynchronizeAttribute?.ChangeFromString(this, _sync);
                        }
                        else
                        {
                            ExecuteForDriveNotAtDefaultCounter(configCounterValues, deviceConfigStateParam, driveSignatureValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles a drive whose counters are back at their default values.
        /// </summary>
        /// <param name="param">The device configuration state parameter.</param>
        /// <param name="driveSignatureValue">The drive signature value.</param>
        private void ExecuteForDriveAtDefaultCounter(DeviceConfigStateParameters param, string driveSignatureValue)
        {
            // Uses ordinal, case-sensitive string.Equals. SYNC also requires the Ethernet flag to
            // be exactly false, so a null flag gives NOSYNC.
            if (driveSignatureValue.Equals(param.ConfigSignature) ||
                IsProjectAtDriveDefault(param))
            {
                if (_isEthSignatureDifferentAttribute?.AsBoolean() == false)
                {
                    // device Synchronized Parameter.
                    _dataSetConfigStateAttribute?.ChangeFrom(this, false);
                    _dtmSynchronizeAttribute?.ChangeFromString(this, _sync);

                    // The stored signature adopts the drive's, so the next check can match it
                    // through the signature branch.
                    param.SetAttributeValue("ConfigSignature", driveSignatureValue, true);
                    return;
                }
            }
            // device Synchronized Parameter.
            _dataSetConfigStateAttribute?.ChangeFrom(this, true);
            _dtmSynchronizeAttribute?.ChangeFromString(this, _nonSync);
        }

        /// <summary>
        /// Reports NOSYNC when any of the three drive counters differs from its stored value, or
        /// when either flag is true. Stored counters are not updated here.
        /// </summary>
        private void ExecuteForDriveNotAtDefaultCounter(byte[] configCounterValues, DeviceConfigStateParameters deviceConfigStateParam, string driveSignatureValue)
        {
            ushort deviceResetCycleCounter = BitConverter.ToUInt16(configCounterValues, 0);
            ushort deviceLoadCycleCounter = BitConverter.ToUInt16(configCounterValues, 2);
            ushort deviceConfigSavedCycleCounter = BitConverter.ToUInt16(configCounterValues, 4);

            bool updateNeeded = false;

            if (deviceResetCycleCounter != deviceConfigStateParam.ConfigResetCounter)
                updateNeeded = true;
            else if (deviceLoadCycleCounter != deviceConfigStateParam.ConfigLoadedCounter)
                updateNeeded = true;
            else if (deviceConfigSavedCycleCounter != deviceConfigStateParam.ConfigSavedCounter)
                updateNeeded = true;

            // Example: stored counters 2,3,4 and drive 2,3,5 make updateNeeded true and publish
            // NOSYNC. Null flags count as not true here.
            if (updateNeeded ||
                _isEthSignatureDifferentAttribute?.AsBoolean() == true ||
                _isSecurityParameterStatePrm?.AsBoolean() == true)
            {
                // Configuration is not synchronized
                _dataSetConfigStateAttribute?.ChangeFrom(this, true);
                _dtmSynchronizeAttribute?.ChangeFromString(this, _nonSync);
            }
            else
            {
                // Configuration is synchronized 
                // device Synchronized Parameter.
                _dataSetConfigStateAttribute?.ChangeFrom(this, false);
                _dtmSynchronizeAttribute?.ChangeFromString(this, _sync);

                // An empty signature is never written, so the previously stored one survives.
                if (!string.IsNullOrEmpty(driveSignatureValue))
                {
                    deviceConfigStateParam.SetAttributeValue("ConfigSignature", driveSignatureValue, true);
                }
            }
        }

        /// <summary>
        /// True only for the stored triple saved 0, loaded 1, reset 0.
        /// </summary>
        private bool IsProjectAtDriveDefault(DeviceConfigStateParameters deviceConfigStateParameters)
        {
            return deviceConfigStateParameters.ConfigSavedCounter == 0 &&
                   deviceConfigStateParameters.ConfigLoadedCounter == 1 &&
                   deviceConfigStateParameters.ConfigResetCounter == 0;
        }

        /// <summary>
        /// True when the drive counters read exactly reset 0, load 1, saved 0 and at least one
        /// stored counter is greater than or equal to its drive counterpart. Example: stored 3,5,2
        /// against drive 0,1,0 gives true.
        /// </summary>
        private bool IsDriveCounterAtDefaultValue(byte[] configCounterValues, DeviceConfigStateParameters param)
        {
            // When the parameter reports its own counters at default, the drive is never treated
            // as freshly defaulted.
            if (param.AreCountersAtDefaultValue())
                return false;

            bool result = false;
            ushort deviceResetCycleCounter = BitConverter.ToUInt16(configCounterValues, 0);
            ushort deviceLoadCycleCounter = BitConverter.ToUInt16(configCounterValues, 2);
            ushort deviceConfigSavedCycleCounter = BitConverter.ToUInt16(configCounterValues, 4);

            if (param.ConfigResetCounter >= deviceResetCycleCounter ||
                param.ConfigLoadedCounter >= deviceLoadCycleCounter ||
                param.ConfigSavedCounter >= deviceConfigSavedCycleCounter)
            {
                if (deviceResetCycleCounter == 0 && deviceLoadCycleCounter == 1 &&
                    deviceConfigSavedCycleCounter == 0)
                {
                    result = true;
                }
            }

            return result;
        }
        #endregion
    }
}
