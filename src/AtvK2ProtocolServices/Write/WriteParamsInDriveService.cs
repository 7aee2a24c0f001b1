/*
 * Writes device parameters to the drive in one batched communication call, but only while the root
 * device's Synchronized applicative state reads YES. DownloadStatus sorts each argument into
 * parameters. WriteParameters builds an address-keyed WriteParamArgs map through GetParameterType,
 * sends it via WriteParamsNonCons, and lets SaveCounter read the response. The result is a
 * two-slot array: slot 0 holds the overall success flag and slot 1 the failed items. Fully
 * successful writes, except a lone write to address 1500, update the device configuration download
 * counters.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using CommonDtmShared.Common;
using CommonDtmShared.DeviceConfigurationCountersImpl;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations.Parameters;
using WriteParamHelpers = AtsBasicProtocolServices.Write.WriteParamHelpers;

namespace AtvK2ProtocolServices.Write
{
    [DefaultService(true)]
    public class WriteParamsInDriveService: SynchronousService
    {
        #region Private variables

        private readonly IDeviceBrick _deviceBrick;
        /// <summary>
        /// The root device is used only to read the Synchronized flag. All writes and protocol
        /// calls go through _deviceBrick.
        /// </summary>
        private readonly IDeviceBrick _systemDeviceBrick;
        private readonly WriteParamHelpers _writeParamHelpers;

        #endregion

        #region Constructor

        public WriteParamsInDriveService(IDeviceBrick deviceBrick): base("WriteSynchronizedParameters", deviceBrick)
        {
            _deviceBrick = deviceBrick;
            _systemDeviceBrick = _deviceBrick.GetRootDevice();
            _writeParamHelpers = new WriteParamHelpers();
        }

        #endregion

        #region Service Implementation

        /// <summary>
        /// Returns a two-element array of nulls when the flag is not YES or when any exception is
        /// thrown. This happens because result is replaced only after DownloadStatus returns.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            object[] result = new object[2];
            try
            {
                if (_systemDeviceBrick.ExtraDataParametersManager
                .GetAttribute("MDL#Environment|CFG#ApplicativeStates|PRM#Synchronized|ATB#value")
                .AsString().Equals("YES", StringComparison.InvariantCultureIgnoreCase))
                {
                    result = DownloadStatus(arguments);
                }
            }
            catch (Exception){}

            return result;
            
        }
        
        #endregion 

        #region Private Methods

        /// <summary>
        /// Every handled argument overwrites both result slots, so with several arguments only the
        /// last one handled decides the returned flag and list. Arguments of other types, an
        /// attribute with no matching parameter, or an empty argument list leave both slots null.
        /// </summary>
        private object[] DownloadStatus(object[] arguments)
        {
            object[] result = new object[2];
            for (int i = 0; i < arguments.Length; i++)
            {
                var parameter = arguments[i] as IParameter;
                if (parameter is not null)
                {
                    ResultStatus(new List<IParameter>() { parameter }, ref result);
                    continue;
                }
                
                
                // The cast needs exactly List<IParameter>. Other collection types fall through and
                // are ignored.
                var parameterCollection = arguments[i] as List<IParameter>;
                if (parameterCollection is not null)
                {
                    ResultStatus(parameterCollection, ref result);
                    continue;
                }

                var attribute = arguments[i] as IAttribute;
                if (attribute is not null)
                {
                    IParameter? parameterFromAttribute = _writeParamHelpers.GetParameter(attribute);
                    if (parameterFromAttribute is not null)
                    {
                        ResultStatus(new List<IParameter>() { parameterFromAttribute }, ref result);   
                    }
                    continue;
                }
                
                var attributeCollection = arguments[i] as List<IAttribute>;
                if (attributeCollection is not null)
                {
                    DownloadAttributesStatus(attributeCollection, ref result);
                    continue;
                }
            }

            return result;
        }

        /// <summary>
        /// Unlike ResultStatus, this reports failures as each failed parameter's Value attribute
        /// rather than the parameter itself. Attributes that map to no parameter are dropped before
        /// writing. A null list leaves result untouched.
        /// </summary>
        private void DownloadAttributesStatus(List<IAttribute> attributes, ref object[] result)
        {
            const int resultFlagPos = 0;
            const int resultMessagePos = 1;
            
            var parameters = new List<IParameter>();

            if (attributes is not null)
            {
                foreach (var attribute in attributes)
                {
                    IParameter? parameter = _writeParamHelpers.GetParameter(attribute);
                    if (parameter is not null)
                    {
                        parameters.Add(parameter);
                    }
                }

                bool finalResult = true;
                List<IParameter> failedParameters;
                // finalResult starts true, so this just takes WriteParameters' result.
                finalResult &= WriteParameters(parameters, out failedParameters);

                List<IAttribute> faildeParamValues = new List<IAttribute>();

                // A failed parameter without a Value attribute is left out of the reported list.
                for (int i = 0; i < failedParameters.Count; i++)
                {
                    IExtendedAttribute? failedParamValue = failedParameters[i]?.GetAttribute("Value");

                    if (failedParamValue is not null)
                    {
                        faildeParamValues.Add(failedParamValue);
                    }
                }

                result[resultFlagPos] = finalResult;
                result[resultMessagePos] = faildeParamValues;
            }
        }

        /// <summary>
        /// Slot 1 receives the failed IParameter list itself. It is empty when the write was
        /// skipped or fully succeeded.
        /// </summary>
        private void ResultStatus(List<IParameter> parametersCollection, ref object[] result)
        {
            const int resultFlagPos = 0;
            const int resultMessagePos = 1;

            bool finalResult = true;

            List<IParameter> failedParams;
            finalResult &= WriteParameters(parametersCollection, out failedParams);
            result[resultFlagPos] = finalResult;
            result[resultMessagePos] = failedParams;
        }

        /// <summary>
        /// Returns false without contacting the drive when the protocol is in timeout or when no
        /// parameter yields a usable address and value. In those cases the failed list stays empty.
        /// </summary>
        private bool WriteParameters(List<IParameter> parameters, out List<IParameter> parametersFailedToWrite)
        {
            bool writeResult = false;
            Dictionary<ushort, IParameter> parameterAndTheirAddress = new Dictionary<ushort, IParameter>();
            List<ushort> parameterAddress = new List<ushort>();
            parametersFailedToWrite = new List<IParameter>();
            if (_deviceBrick.ProtocolsManager.IsInTimeout())
                return writeResult;
            
            Dictionary<ushort, WriteParamArgs> writeParamArgs = new Dictionary<ushort, WriteParamArgs>();
            GetParameterType(parameters, ref writeParamArgs, ref parameterAndTheirAddress, ref parameterAddress);

            if (writeParamArgs.Count > 0)
            {
                var reserveReferenceSync = true;
                const ushort syncAddress = 1500;
                // A batch holding only address 1500 is sent as is and cannot update the counters.
                // Any other batch gets an extra INT32 entry at 8504 with value 2, and a successful
                // write of it updates them.
                if (writeParamArgs.Count == 1 && writeParamArgs.ContainsKey(syncAddress))
                {
                    reserveReferenceSync = false; 
                }
                else
                {
                    writeParamArgs.Add(8504, new WriteParamArgs { type = eType.INT32, value = 2 });
                }
                // The response is decoded by SaveCounter, which pairs it with the address order
                // built by GetParameterType.
                object[] response = _deviceBrick.ProtocolsManager.ExecuteCommunicationService("WriteParamsNonCons", new object[] { writeParamArgs });
                SaveCounter(response, ref parameterAndTheirAddress, ref parameterAddress, parametersFailedToWrite, ref writeResult, reserveReferenceSync);    
            }
            
            return writeResult;
        }
        
        /// <summary>
        /// Sets result only when the response has a bool at index 0 and an eReadWriteParam array at
        /// index 1. Otherwise result keeps the false set by WriteParameters and no failures are
        /// listed. Status entry i is attributed to parameterAddress[i], the i-th distinct address.
        /// </summary>
        private void SaveCounter(object[] res, ref Dictionary<ushort, IParameter> parameterAndTheirAddress, ref List<ushort> parameterAddress, List<IParameter> parametersFailedToWrite, ref bool result, bool incrementCounter)
        {
            if (res is null || res.Length < 2)
                return ;

            var obj = res[0];
            if (!(obj is bool)) 
                return;

            var returnedDict = res[1] as eReadWriteParam[];
            if (returnedDict is null) 
                return;
	        
            // Starts from the drive's overall flag and then ANDs in each status. For example, true
            // with OK, OK, error gives false and lists the parameter at parameterAddress[2].
            result = (bool)obj;
         
            for (int i = 0; i < returnedDict.Length && i < parameterAddress.Count; i++)
            {
                bool isWriteSuccesful = returnedDict[i] == eReadWriteParam.OK;
                result &= isWriteSuccesful;
                if (!isWriteSuccesful && parameterAndTheirAddress.TryGetValue(parameterAddress[i], out var value))
                {
                    parametersFailedToWrite.Add(value);
                }
            }
                    
            // ANDs every entry again, including entries past parameterAddress's count, which
            // affect only the flag.
            foreach (eReadWriteParam paramResult in returnedDict)
            {
                bool isWriteSuccesful = paramResult == eReadWriteParam.OK;
                result &= isWriteSuccesful;
            }

            // The counters update only on full success of a batch that was not the lone 1500
            // write.
            if (result && incrementCounter)
            {
                DeviceConfigStateCounterUtility.UpdateDeviceConfigCounters(_deviceBrick, DeviceConfigStateCounterUtility.StateOperation.Download);
            }
        }

        /// <summary>
        /// Skips parameters with no UInt16 "mbAddress", with address 0, or with a value that cannot
        /// be converted. For a duplicate address the first parameter's value is written, and the
        /// address is listed once.
        /// </summary>
        private void GetParameterType(List<IParameter> parameters, ref Dictionary<ushort, WriteParamArgs> writeParams, ref Dictionary<ushort, IParameter> parameterAndTheirAddress, ref List<ushort> parameterAddress)
        {
            
            foreach (var parameter in parameters)
            {
                if (parameter.GetAttribute("mbAddress") is not UInt16Attribute mbAddressAttribute) continue;
                ushort registerAddress = mbAddressAttribute.Value;
                if (registerAddress == 0) continue;

                IAttribute currentValueAttribute = parameter.GetAttribute("Value");
                object value = currentValueAttribute?.AsObject();

                if (value is null || !_writeParamHelpers.ValueFromAttribute(value, currentValueAttribute, out uint writeValue))
                    continue;
                
                // If GetCurrentValueAttribute matches neither type group, paramType stays
                // default(eType) and is sent with that type.
                eType paramType = default;
                GetCurrentValueAttribute(currentValueAttribute, ref paramType);

                if (!writeParams.ContainsKey(registerAddress))
                {
                    writeParams.Add(registerAddress, new WriteParamArgs { type = paramType, value = writeValue });
                }

                if (!parameterAndTheirAddress.ContainsKey(registerAddress))
                {
                    parameterAndTheirAddress.Add(registerAddress, parameter);
                    parameterAddress.Add(registerAddress);
                }
            }
        }

        /// <summary>
        /// Signed and unsigned 16-bit attribute kinds map to UINT16, and 32-bit kinds map to
        /// UINT32. Any other kind leaves paramType unchanged.
        /// </summary>
        private void GetCurrentValueAttribute(IAttribute currentValueAttribute, ref eType paramType)
        {
            if (currentValueAttribute is UInt16Attribute or Int16Attribute or RegisterUInt16Attribute or UInt16MixedAttribute or Int16MixedAttribute)
            {
                paramType = eType.UINT16;
                return;
            }

            if (currentValueAttribute is UInt32Attribute or Int32Attribute or UInt32MixedAttribute or Int32MixedAttribute or RegisterUInt32Attribute)
            {
                paramType = eType.UINT32;
            }
        }

        #endregion
    }
}
