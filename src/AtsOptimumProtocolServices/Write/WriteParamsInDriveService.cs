/*
 * Writes parameter values to the drive in one WriteParamsNonCons request, but only while the
 * environment's Synchronized state reads YES. DoExecute hands the arguments to DownloadStatus,
 * which turns parameters or attributes into parameter lists and calls WriteParameters through
 * ResultStatus or DownloadAttributesStatus. WriteParameters maps each parameter's mbAddress to a
 * type and value, adds an entry at 0x2138 unless only 0x5DC is written, sends the request and lets
 * SaveCounter match the returned statuses to addresses. Results merge into a two-slot array: slot
 * 0 ANDs the completion flags and slot 1 accumulates what failed.
 */
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using AtsOptimumBaseProtocolService;
using AtsOptimumServicesCommon;
using CommonDtmShared.Common;
using CommonDtmShared.DeviceConfigurationCountersImpl;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using WriteParamHelpers = AtsBasicProtocolServices.Write.WriteParamHelpers;
using DeviceConfigStateCounterUtility =
    CommonDtmShared.DeviceConfigurationCountersImpl.DeviceConfigStateCounterUtility;

namespace AtsOptimumProtocolServices.Write
{
    [DefaultService(true)]
    public class WriteParamsInDriveService : SynchronousService
    {
        #region Private Data Members

        private const string ServiceId = "WriteSynchronizedParameters";

        private readonly IDeviceBrick _deviceBrick;

        /// <summary>
        /// Root device, whose environment attributes hold the Synchronized state checked by
        /// DoExecute.
        /// </summary>
        private readonly IDeviceBrick _systemDeviceBrick;

        /// <summary>
        /// Resolves attributes to their parameters and converts attribute values for the write
        /// request.
        /// </summary>
        private readonly WriteParamHelpers _writeParamHelpers;

        #endregion

        #region Constructors

        public WriteParamsInDriveService(IDeviceBrick deviceBrick) : base(ServiceId, deviceBrick)
        {
            _deviceBrick = deviceBrick;
            _systemDeviceBrick = _deviceBrick.GetRootDevice();
            _writeParamHelpers = new WriteParamHelpers();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Returns two nulls when not synchronized or when anything throws, including a missing or
        /// differently typed Synchronized attribute.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            var result = new object[2];
            try
            {
                // The string form of the enum attribute must equal YES exactly.
                if (((EnumAttribute<uint>)_systemDeviceBrick?.ExtraDataParametersManager.GetAttribute(
                        "MDL#Environment|CFG#ApplicativeStates|PRM#Synchronized|ATB#value")).AsString() == "YES")
                {
                    result = DownloadStatus(arguments);
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Each argument is written separately, and the status and failures of every argument are
        /// combined in the same result slots. Arguments of any other type are ignored.
        /// </summary>
        private object[] DownloadStatus(params object[] arguments)
        {
            var result = new object[2];
            for (var i = 0; i < arguments.Length; i++)
            {
                // Checks run in this order: single parameter, parameter list, single attribute,
                // attribute list. Only List<IParameter> and List<IAttribute> instances match the
                // list checks.
                var paramInstance = arguments[i] as IParameter;
                if (paramInstance != null)
                {
                    ResultStatus(new List<IParameter> { paramInstance }, ref result);
                    continue;
                }

                var parametersCollection = arguments[i] as List<IParameter>;
                if (parametersCollection != null)
                {
                    ResultStatus(parametersCollection, ref result);
                    continue;
                }

                var attributeInstance = arguments[i] as IAttribute;
                if (attributeInstance != null)
                {
                    var parameterFromAttribute = _writeParamHelpers.GetParameter(attributeInstance);
                    // Attributes that resolve to no parameter are skipped and leave the result
                    // untouched.
                    if (parameterFromAttribute == null) continue;

                    ResultStatus(new List<IParameter>() { parameterFromAttribute }, ref result);
                    continue;
                }

                var attributesCollection = arguments[i] as List<IAttribute>;
                if (attributesCollection != null)
                    DownloadAttributesStatus(attributesCollection, ref result);
            }

            return result;
        }

        /// <summary>
        /// Resolves every attribute to its parameter, writes them in one request and reports the
        /// Value attributes of the parameters that failed, placed after earlier results.
        /// </summary>
        private void DownloadAttributesStatus(List<IAttribute> attributes, ref object[] result)
        {
            const int statusIndex = 0, parameterResultsIndex = 1;
            var parametersCompleted = new List<IParameter>();

            // A null list returns before writing and leaves result unchanged.
            if (attributes == null) return;

            foreach (var attribute in attributes)
            {
                var parameter = _writeParamHelpers.GetParameter(attribute);
                if (parameter != null)
                {
                    parametersCompleted.Add(parameter);
                }
            }

            var isCompleted = true;

            List<IParameter> failedWriteParameter;
            // WriteParameters returns false when nothing is writable, so a list whose attributes
            // resolve to no parameters sets the status to false.
            isCompleted &= WriteParameters(parametersCompleted, out failedWriteParameter);

            var writeCompletedAttributes = new List<IAttribute>();
            for (var i = 0; i < failedWriteParameter.Count; i++)
            {
                // Failures are reported as each parameter's Value attribute; failed parameters
                // without one are dropped.
                var writeCompletedAttribute = failedWriteParameter[i]?.GetAttribute("Value");
                if (writeCompletedAttribute != null)
                    writeCompletedAttributes.Add(writeCompletedAttribute);
            }

            // Status is ANDed across calls, so one earlier false keeps slot 0 false. Earlier
            // failures go first, but only if the slot already holds an attribute list; a parameter
            // list left by ResultStatus is replaced.
            if (result[statusIndex] is bool previousAttributeStatus) isCompleted &= previousAttributeStatus;
            if (result[parameterResultsIndex] is List<IAttribute> previousAttributes) writeCompletedAttributes.InsertRange(0, previousAttributes);
            result[statusIndex] = isCompleted;
            result[parameterResultsIndex] = writeCompletedAttributes;
        }

        /// <summary>
        /// Merges the same way as DownloadAttributesStatus, but slot 1 holds failed parameters, and
        /// an attribute list left there is replaced. For example, true then false gives slot 0
        /// false, and failures [P1] then [P2] give [P1, P2].
        /// </summary>
        private void ResultStatus(List<IParameter> parametersCollection, ref object[] result)
        {
            var isCompleted = true;
            const int statusIndex = 0, parameterResultsIndex = 1;

            List<IParameter> failedWriteParameter;
            isCompleted &= WriteParameters(parametersCollection, out failedWriteParameter);
            if (result[statusIndex] is bool previousStatus) isCompleted &= previousStatus;
            if (result[parameterResultsIndex] is List<IParameter> previousFailed) failedWriteParameter.InsertRange(0, previousFailed);
            result[statusIndex] = isCompleted;
            result[parameterResultsIndex] = failedWriteParameter;
        }

        /// <summary>
        /// Writing Parameters Information on the Device
        /// </summary>
        /// <param name="parameters">List of parameter Information to be written.</param>
        /// <param name="parametersFailedToWrite">Returns list of parameters whose written Failed</param>
        private bool WriteParameters(List<IParameter> parameters, out List<IParameter> parametersFailedToWrite)
        {
            // Starts false so each early return reports not completed with an empty failure list.
            var isCompleted = false;
            var parameterAndTheirAddress = new Dictionary<ushort, IParameter>();
            var parameterAddress = new List<ushort>();
            parametersFailedToWrite = new List<IParameter>();

            // While the protocol manager is in timeout, nothing is sent.
            if (_deviceBrick.ProtocolsManager.IsInTimeout()) return isCompleted;

            var writeParams = new Dictionary<ushort, WriteParamArgs>();

            // Fills the request, the address-to-parameter map and the ordered address list that
            // SaveCounter uses to name failures.
            GetParameterType(parameters, ref writeParams, ref parameterAndTheirAddress, ref parameterAddress);

            if (writeParams.Count <= 0) return isCompleted;

            var incrementCounter = true;
            const ushort invalidParamAddress = 0x5DC;
            if (writeParams.Count == 1 && writeParams.ContainsKey(invalidParamAddress))
            {
                // A request holding only address 0x5DC neither gets the extra 0x2138 entry nor
                // updates the modified counter.
                incrementCounter = false;
            }
            else
            {
                // To handle the case where shadow value is updated along with the last modified parameter and
                // run the device in config or auto config mode.
                writeParams.Add(0x2138, new WriteParamArgs { type = eType.bits_IN_32, value = 2 });
            }

            // The 0x2138 entry is not in parameterAddress, so its status can fail the result
            // without naming a parameter.
            var res = _deviceBrick.ProtocolsManager.ExecuteCommunicationService("WriteParamsNonCons",
                writeParams);

            SaveCounter(res, ref parameterAndTheirAddress, ref parameterAddress, parametersFailedToWrite,
                ref isCompleted, incrementCounter);

            return isCompleted;
        }

        /// <summary>
        /// Expects res as [bool completed, eReadWriteParam[] statuses]; any other shape leaves
        /// result false. Status i is paired with the i-th address in parameterAddress, and zero
        /// means success. For example, addresses [A, B] with statuses [0, -1] add B's parameter to
        /// the failures and make result false.
        /// </summary>
        private void SaveCounter(object[] res, ref Dictionary<ushort, IParameter> parameterAndTheirAddress,
            ref List<ushort> parameterAddress, List<IParameter> parametersFailedToWrite, ref bool result,
            bool incrementCounter)
        {
            if (res?.Length >= 2)
            {
                if (res[0] is bool opCompleted)
                {
                    var parametersSuccesfullyWritten = res[1] as eReadWriteParam[];
                    if (parametersSuccesfullyWritten != null)
                    {
                        result = opCompleted;

                        // Sample result [0, -1, - 1, -1,- 1, -1]
                        // verify the status of each operation. If not succeed, find the name of the corresponding parameter
                        // at that particular index.
                        for (var address = 0; address < parametersSuccesfullyWritten.Length &&
                                              address < parameterAddress.Count; address++)
                        {
                            var isWriteSuccess = parametersSuccesfullyWritten[address] == 0;
                            result = result & isWriteSuccess;
                            if (!isWriteSuccess && parameterAndTheirAddress.TryGetValue(parameterAddress[address],
                                    out var parameterAttribute))
                            {
                                parametersFailedToWrite.Add(parameterAttribute);
                            }
                        }

                        // This second pass also covers statuses with no mapped address, which the
                        // first loop stops short of.
                        foreach (var isWriteSuccess in parametersSuccesfullyWritten)
                        {
                            result = result & (isWriteSuccess == 0);
                        }

                        // The modified counter is updated only when every write succeeded and the
                        // request was not the lone 0x5DC write.
                        if (result & incrementCounter)
                            _deviceBrick.UpdateDeviceConfigCounters(DeviceConfigStateCounterUtility.StateOperation.Modified);
                    }
                }
            }
        }

        /// <summary>
        /// Parameters without a UInt16 mbAddress, with address zero, or with a null or
        /// unconvertible value are skipped. When two parameters share an address, the first one's
        /// value is sent and only that parameter is reported on failure.
        /// </summary>
        private void GetParameterType(List<IParameter> parameters, ref Dictionary<ushort, WriteParamArgs> writeParams,
            ref Dictionary<ushort, IParameter> parameterAndTheirAddress, ref List<ushort> parameterAddress)
        {
            foreach (var parameter in parameters)
            {
                var iAttribute = parameter.GetAttribute("mbAddress") as UInt16Attribute;
                if (iAttribute == null) continue;

                var parameterAddressValue = iAttribute.Value;
                if (parameterAddressValue == 0) continue;

                var currentValueAttribute = parameter.GetAttribute("Value");
                object readValue;
                if (((readValue = currentValueAttribute?.AsObject()) == null) ||
                    !_writeParamHelpers.ValueFromAttribute(readValue, currentValueAttribute, out var value))
                    continue;

                // Defaults to 8 bits when the value attribute is none of the 16-bit or 32-bit
                // kinds.
                var paramType = eType.bits_8;
                GetCurrentValueAttribute(currentValueAttribute, ref paramType);

                // add parameter address and value to sent on write
                if (!writeParams.ContainsKey(parameterAddressValue))
                    writeParams.Add(parameterAddressValue, new WriteParamArgs { type = paramType, value = value });

                // required to map the parameter with failed write status
                // as we can return additional parameters say combined timestamp
                if (!parameterAndTheirAddress.ContainsKey(parameterAddressValue))
                {
                    parameterAndTheirAddress.Add(parameterAddressValue, parameter);

                    // addition the parameterNames to evaluate the status in case of failure
                    parameterAddress.Add(parameterAddressValue);
                }
            }
        }

        /// <summary>
        /// Leaves paramType untouched for attribute types not listed, so the caller's default
        /// stands.
        /// </summary>
        private void GetCurrentValueAttribute(IAttribute currentValueAttribute, ref eType paramType)
        {
            if (currentValueAttribute is UInt16Attribute || currentValueAttribute is Int16Attribute ||
                currentValueAttribute is RegisterUInt16Attribute || currentValueAttribute is UInt16MixedAttribute ||
                currentValueAttribute is Int16MixedAttribute)
            {
                paramType = eType.bits_16;
            }
            else if (currentValueAttribute is UInt32Attribute || currentValueAttribute is Int32Attribute ||
                     currentValueAttribute is UInt32MixedAttribute || currentValueAttribute is Int32MixedAttribute ||
                     currentValueAttribute is RegisterUInt32Attribute)
            {
                paramType = eType.bits_32;
            }
        }

        #endregion
    }
}
