/*
 * Writes device parameters to the drive synchronously through "WriteParamsNonCons" and returns an
 * overall status together with the items that failed. DoExecute proceeds only while the root
 * device's Synchronized state is "YES". DownloadStatus then sends single parameters, parameter
 * lists and attributes through ResultStatus, and writes each attribute list as one batch.
 * WriteParameters maps parameters to addresses with GetParameterType and sends them in one
 * request, after which SaveCounter matches the returned statuses to those addresses and collects
 * the failures. Unlike WriteParamDriveService, this service keeps no queue, resets no values and
 * raises no error notification.
 */
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using CommonDtmShared.DeviceConfigurationCountersImpl;
using CommonDtmShared.Common;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using RENLAVO.SysDev.Architecture;

namespace AtsBasicProtocolServices.Write 
{
    [DefaultService(true)]
    public class WriteParamsInDriveService : SynchronousService
    {
        private const string ServiceId = "WriteSynchronizedParameters";
        private readonly IDeviceBrick _deviceBrick;
        private readonly IDeviceBrick _systemDeviceBrick;
        private readonly WriteParamHelpers _writeParamHelpers;

        /// <summary>
        /// Nothing is caught here, so a null deviceBrick makes the constructor throw.
        /// </summary>
        public WriteParamsInDriveService(IDeviceBrick deviceBrick) : base(ServiceId, deviceBrick)
        {
            _deviceBrick = deviceBrick;
            _systemDeviceBrick = _deviceBrick.GetRootDevice();
            _writeParamHelpers = new WriteParamHelpers();
        }

        /// <summary>
        /// Returns [null, null] when Synchronized is not exactly "YES". If DownloadStatus throws,
        /// the initial empty array is returned and any partial results are lost, because
        /// DownloadStatus fills an array of its own.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            var result = new object[2];
            try
            {
                var isSynchronized = _systemDeviceBrick
                    .ExtraDataParametersManager
                    .GetAttribute("MDL#Environment|CFG#ApplicativeStates|PRM#Synchronized|ATB#value")
                    .AsString();
                if (isSynchronized == "YES")
                {
                    result = DownloadStatus(arguments);
                }
            }
            catch (Exception)
            {
                // ignored
            }
            return result;
        }

        /// <summary>
        /// The status and failures of every argument are combined in result. A
        /// List&lt;IAttribute&gt; is written as one batch, and its failures come back as the failed
        /// parameters' "Value" attributes instead of the parameters themselves.
        /// </summary>
        private object[] DownloadStatus(object[] arguments)
        {
            var result = new object[2];
            for (var i = 0; i < arguments.Length; i++)
            {
                const int boolIndex = 0;
                const int arrayIndex = 1;
                var parameter = arguments[i] as IParameter;
                if (parameter != null)
                {
                    ResultStatus(new List<IParameter> { parameter }, ref result);
                }
                else
                {
                    var parameterList = arguments[i] as List<IParameter>;
                    if (parameterList != null)
                    {
                        ResultStatus(parameterList, ref result);
                    }
                    else
                    {
                        var attribute = arguments[i] as IAttribute;
                        if (attribute != null)
                        {
                            var iParam = _writeParamHelpers.GetParameter(attribute);
                            if (iParam != null)
                            {
                                ResultStatus(new List<IParameter> { iParam }, ref result);
                            }
                        }
                        else
                        {
                            // Other argument types are ignored.
                            var attributeList = arguments[i] as List<IAttribute>;
                            if (attributeList != null)
                            {
                                var complexParameters = new List<IParameter>();
                                foreach (var attribute1 in attributeList)
                                {
                                    var iParam = _writeParamHelpers.GetParameter(attribute1);
                                    if (iParam != null)
                                    {
                                        complexParameters.Add(iParam);
                                    }
                                }
                                var  overallStatus = true;
                                // Attributes that resolve to no parameter are dropped before the
                                // batch is written.
                                overallStatus &= WriteParameters(complexParameters, out var parametersFailedToWrite);
                                var parameterList1 = new List<IAttribute>();
                                for (var j = 0; j < parametersFailedToWrite.Count; j++)
                                {
                                    var extendedAttribute = parametersFailedToWrite[j]?.GetAttribute("Value");
                                    if (extendedAttribute != null)
                                    {
                                        parameterList1.Add(extendedAttribute);
                                    }
                                }
                                if (result[boolIndex] is bool previousAttributeStatus) overallStatus &= previousAttributeStatus;
                                // A previous failure slot is carried over only when it holds a
                                // List<IAttribute>. A List<IParameter> left there by ResultStatus
                                // is replaced, and ResultStatus likewise replaces a
                                // List<IAttribute>.
                                if (result[arrayIndex] is List<IAttribute> previousAttributes) parameterList1.InsertRange(0, previousAttributes);
                                result[boolIndex] = overallStatus;
                                result[arrayIndex] = parameterList1;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Earlier failures are inserted ahead of the new ones. For example, a previous slot [A]
        /// and a new failure [B] give [A, B], and the status is ANDed with the previous one.
        /// </summary>
        private void ResultStatus(List<IParameter> parametersCollection, ref object[] result)
        {
            bool overallStatus = true;
            const int boolIndex = 0;
            const int arrayIndex = 1;
            overallStatus &= WriteParameters(parametersCollection, out List<IParameter> parametersFailedToWrite);
            if (result[boolIndex] is bool previousStatus) overallStatus &= previousStatus;
            if (result[arrayIndex] is List<IParameter> previousFailed) parametersFailedToWrite.InsertRange(0, previousFailed);
            result[boolIndex] = overallStatus;
            result[arrayIndex] = parametersFailedToWrite;
        }

        /// <summary>
        /// The out list is always a new list, which stays empty on timeout or when no parameter has
        /// a usable address.
        /// </summary>
        private bool WriteParameters(List<IParameter> parameters, out List<IParameter> parametersFailedToWrite)
        {
            var result = false;
            var parameterAndTheirAddress = new Dictionary<ushort, IParameter>();
            var parameterAddress = new List<ushort>();
            parametersFailedToWrite = new List<IParameter>();
            if (!_deviceBrick.ProtocolsManager.IsInTimeout())
            {
                var writeParams = new Dictionary<ushort, WriteParamArgs>();
                GetParameterType(parameters, ref writeParams, ref parameterAndTheirAddress, ref parameterAddress);
                if (writeParams.Count > 0)
                {
                    bool incrementCounter = true;
                    const ushort deviceProtocolAddress = 1500;
                    // A request whose only entry is address 1500 is sent without the extra 8504
                    // entry and does not move the counter. For example, addresses {1500, 200} have
                    // Count 2, so 8504 is added and a full success increments the counter.
                    if (writeParams.Count == 1 && writeParams.ContainsKey(deviceProtocolAddress))
                    {
                        incrementCounter = false;
                    }
                    else
                    {
                        writeParams.Add((ushort) 8504, new WriteParamArgs {type = eType.writeDwordSwapped, value = 2});
                    }
                    var res = (object[])_deviceBrick.ProtocolsManager.ExecuteCommunicationService("WriteParamsNonCons",
                        writeParams);
                    SaveCounter(res, ref parameterAndTheirAddress, ref parameterAddress, parametersFailedToWrite,
                        ref result, incrementCounter);
                }
            }
            return result;
        }

        /// <summary>
        ///     Saving Counter if Successfully written
        /// </summary>
        private void SaveCounter(object[] res, ref Dictionary<ushort, IParameter> parameterAndTheirAddress,
            ref List<ushort> parameterAddress, List<IParameter> parametersFailedToWrite, ref bool result, bool incrementCounter)
        {
            // When the response is not a bool followed by an eReadWriteParam[], result stays
            // false.
            if (res != null && res.Length >= 2)
            {
                object firstValue = res[0];
                if (firstValue is bool)
                {
                    var overallStatus = (bool) firstValue;
                    var parameterResult = res[1] as eReadWriteParam[];
                    if (parameterResult != null)
                    {
                        result = overallStatus;
                        // Maps failures to parameters by position and stops at the shorter of the
                        // statuses and the addresses.
                        for (var i = 0; i < parameterResult.Length && i < parameterAddress.Count; i++)
                        {
                            var status = parameterResult[i] == eReadWriteParam.NoError;
                            result &= status;
                            if (status)
                            {
                                continue;
                            }
                            if (parameterAndTheirAddress.TryGetValue(parameterAddress[i], out var iParam))
                            {
                                parametersFailedToWrite.Add(iParam);
                            }
                        }

                        // Also checks status entries beyond the address count. For example,
                        // addresses [10, 20] with statuses [NoError, NoError, an error] make
                        // result false, even though no parameter is listed as failed.
                        foreach (var data in parameterResult)
                        {
                            var status = data == eReadWriteParam.NoError;
                            result &= status;
                        }
                        if (result && incrementCounter)
                        {
                            DeviceConfigStateCounterUtility.UpdateDeviceConfigCounters(
                                _deviceBrick, DeviceConfigStateCounterUtility.StateOperation.PARAMETER_WRITE);
                        }
                    }
                }
            }
        }

        private void GetParameterType(List<IParameter> parameters, ref Dictionary<ushort, WriteParamArgs> writeParams,
            ref Dictionary<ushort, IParameter> parameterAndTheirAddress, ref List<ushort> parameterAddress)
        {
            // A parameter is skipped when it has no UInt16Attribute "mbAddress", when its address
            // is 0, when its Value is null, or when the helper cannot convert the value. For a
            // repeated address, the first parameter and value are kept.
            foreach (var iParam in parameters)
            {
                var bind = iParam.GetAttribute("mbAddress") as UInt16Attribute;
                if (bind == null) continue;
                var adress = bind.Value;
                if (adress == 0) continue;
                var currentValueAttribute = iParam.GetAttribute("Value");
                var value = currentValueAttribute?.AsObject();
                if (value == null || !_writeParamHelpers.ValueFromAttribute(value, currentValueAttribute, out var longvalue)) continue;
                var paramType = default(eType);
                GetCurrentValueAttribute(currentValueAttribute, ref paramType);
                if (!writeParams.ContainsKey(adress))
                {
                    // ReSharper disable once EventExceptionNotDocumented
                    writeParams.Add(adress, new WriteParamArgs {type = paramType, value = longvalue});
                }
                if (!parameterAndTheirAddress.ContainsKey(adress))
                {
                    // ReSharper disable once EventExceptionNotDocumented
                    parameterAndTheirAddress.Add(adress, iParam);
                    // ReSharper disable once EventExceptionNotDocumented
                    parameterAddress.Add(adress);
                }
            }
        }

        /// <summary>
        /// Leaves paramType unchanged for any other attribute type, so the caller's default(eType)
        /// is sent.
        /// </summary>
        private void GetCurrentValueAttribute(IAttribute currentValueAttribute, ref eType paramType)
        {
            if (currentValueAttribute is UInt16Attribute || currentValueAttribute is Int16Attribute ||
                currentValueAttribute is RegisterUInt16Attribute ||
                currentValueAttribute is UInt16MixedAttribute || currentValueAttribute is Int16MixedAttribute)
            {
                paramType = eType.writeWord;
            }
            else if (currentValueAttribute is UInt32Attribute || currentValueAttribute is Int32Attribute ||
                     currentValueAttribute is UInt32MixedAttribute || currentValueAttribute is Int32MixedAttribute ||
                     currentValueAttribute is RegisterUInt32Attribute)
            {
                paramType = eType.writeDword;
            }
        }
    }
}
