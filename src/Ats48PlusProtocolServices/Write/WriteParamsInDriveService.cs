/*
 * Writes parameters to the drive in one synchronous pass, with no asynchronous retry queue and no
 * warning message. DoExecute checks the environment's synchronized flag, turns each argument into
 * a parameter list and calls WriteParameters once per argument. WriteParameters sends the values
 * through WriteParamsNonCons keyed by mbAddress and returns the parameters whose registers failed.
 * Failures are returned to the caller and their values are left as they are. A batch containing
 * only register 1500 is sent without the extra register 8504 entry and without updating the device
 * configuration counters.
 */
namespace Ats48PlusProtocolServices.Write
{
    using ArchitectureLayer.Architecture.Attributes;
    using ArchitectureLayer.Services;
    using CommonDtmShared.Common;
    using CommonDtmShared.DeviceConfigurationCountersImpl;
    using DriveTransportServices.DriveTransportTypes;
    using RENLAVO.SysDev.Architecture;
    using ParametersManager.Valorizations;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Attributes.Enum;
    using ParametersManager.Valorizations.Parameters;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The service to write All parameters to the drive in parallel.
    /// </summary>
    [DefaultService(true)]
    public class WriteParamsInDriveService : SynchronousService
    {
        /// <summary>
        /// Passed to the base constructor as this service's identifier.
        /// </summary>
        private const string
            ServiceId = "WriteSynchronizedParameters";

        /// <summary>
        /// The device brick this service is offered from.
        /// </summary>
        private readonly IDeviceBrick _deviceBrick = null;

        /// <summary>
        /// Root device whose ExtraDataParametersManager holds the synchronized flag read by
        /// DoExecute. A null root makes that lookup throw inside the try, and DoExecute then
        /// returns {null, null}.
        /// </summary>
        private readonly IDeviceBrick _systemDeviceBrick = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="WriteParamsInDriveService"/> class. 
        /// </summary>
        /// <param name="deviceBrick">The device root to offer this service from.</param>
        public WriteParamsInDriveService(IDeviceBrick deviceBrick)
            : base(ServiceId, deviceBrick)
        {
            _deviceBrick = deviceBrick;
            _systemDeviceBrick = _deviceBrick.GetRootDevice();
        }

        /// <summary>
        /// Executes this service in parallel of other services.
        /// </summary>
        /// <param name="arguments">Additional parameters for the service execution, to be used if necessary.</param>
        /// <returns>
        /// Additional results of the service execution, to be used if necessary.
        /// </returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Writes directly, only when the environment reports the device as synchronized.
            // Outcomes are ANDed into one flag, and the failures of every argument are gathered in
            // oResult[1].
            bool isWriteSuccessful = true;
            object[] oResult = new object[2];

            try
            {
                // A hard cast. A missing or differently typed attribute throws, and the catch
                // returns the array as filled so far.
                var attr = (EnumAttribute<uint>)_systemDeviceBrick.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ApplicativeStates|PRM#Synchronized|ATB#value");
                string isSynchronized = attr.AsString();
                if (isSynchronized == "YES")
                {
                    for (int i = 0; i < arguments.Length; i++)
                    {
                        // Each WriteParameters call creates a new failure list, so the earlier
                        // failures held in oResult[1] are put in front of it before it replaces
                        // them.
                        List<IParameter> parametersFailedToWrite;
                        if (arguments[i] is IParameter)
                        {
                            isWriteSuccessful &= WriteParameters(new List<IParameter>() { arguments[i] as IParameter }, out parametersFailedToWrite);
                            oResult[0] = isWriteSuccessful;
                            // Example: failures [A] from the first argument and [B] from the
                            // second leave oResult[1] as [A, B]. The pattern matches only a
                            // List<IParameter>, so earlier entries held as a List<IAttribute> from
                            // an attribute-list argument are dropped here.
                            if (oResult[1] is List<IParameter> failedBefore) parametersFailedToWrite.InsertRange(0, failedBefore);
                            oResult[1] = parametersFailedToWrite;
                        }
                        else if (arguments[i] is List<IParameter>)
                        {
                            isWriteSuccessful &= WriteParameters((List<IParameter>)arguments[i], out parametersFailedToWrite);
                            oResult[0] = isWriteSuccessful;
                            if (oResult[1] is List<IParameter> failedBefore) parametersFailedToWrite.InsertRange(0, failedBefore);
                            oResult[1] = parametersFailedToWrite;
                        }
                        else
                        {
                            IAttribute attribute = arguments[i] as IAttribute;
                            if (attribute != null)
                            {
                                IParameter param = GetParameter(attribute);
                                if (param != null)
                                {
                                    isWriteSuccessful &= WriteParameters(new List<IParameter>() { param }, out parametersFailedToWrite);
                                    oResult[0] = isWriteSuccessful;
                                    if (oResult[1] is List<IParameter> failedBefore) parametersFailedToWrite.InsertRange(0, failedBefore);
                                    oResult[1] = parametersFailedToWrite;
                                }
                            }
                            else
                            {
                                // For a List<IAttribute>, each attribute is mapped to its
                                // parameter ancestor and all of them are written in one batch.
                                // Attributes with no ancestor are skipped. The returned failures
                                // are the failed parameters' Value attributes, not the parameters
                                // themselves.
                                List<IAttribute> attributeList = arguments[i] as List<IAttribute>;
                                if (attributeList != null)
                                {
                                    List<IParameter> parameters = new List<IParameter>();
                                    foreach (IAttribute iattr in attributeList)
                                    {
                                        IParameter param = GetParameter(iattr);
                                        if (param != null)
                                        {
                                            parameters.Add(param);
                                        }
                                    }

                                    isWriteSuccessful &= WriteParameters(parameters, out parametersFailedToWrite);
                                    List<IAttribute> attrs = new List<IAttribute>();
                                    for( int iIndex = 0;iIndex < parametersFailedToWrite.Count; iIndex ++)
                                    {
                                        var attrVal = parametersFailedToWrite[iIndex]?.GetAttribute("Value");
                                        if( attrVal != null)
                                        {
                                            attrs.Add(attrVal);
                                        }
                                    }
                                    oResult[0] = isWriteSuccessful;
                                    // Earlier failures are kept only when oResult[1] already holds
                                    // a List<IAttribute>; a preceding List<IParameter> is
                                    // replaced. With mixed arguments, the type of oResult[1]
                                    // therefore follows the last argument written.
                                    if (oResult[1] is List<IAttribute> failedAttributesBefore) attrs.InsertRange(0, failedAttributesBefore);
                                    oResult[1] = attrs;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return oResult;

        }

        /// <summary>
        /// Walks up the Parent chain, starting with the attribute itself, and returns the first
        /// IParameter found, or null if none is found.
        /// </summary>
        private IParameter GetParameter(IAttribute attr)
        {
            IParameter param = null;
            IElement element = attr;
            while (element != null)
            {
                param = element as IParameter;
                if (param != null)
                {
                    break;
                }

                element = element.Parent;
            }

            return param;
        }

        /// <summary>
        /// Returns true only if the reply's flag and every status in the reply are SUCCESS. It
        /// returns false with an empty failure list when the link is in timeout, when nothing is
        /// writable or when the reply has an unexpected shape.
        /// </summary>
        private bool WriteParameters(List<IParameter> parameters, out List<IParameter> parametersFailedToWrite)
        {
            bool result = false;

            Dictionary<ushort, IParameter> dParamAddresses = new Dictionary<ushort, IParameter>();
            List<ushort> orderedAddress = new List<ushort>();
            parametersFailedToWrite = new List<IParameter>();

            if (!_deviceBrick.ProtocolsManager.IsInTimeout())
            {
                Dictionary<ushort, WriteParamArgs> writeParamCommands = new Dictionary<ushort, WriteParamArgs>();

                foreach (IParameter parameter in parameters)
                {
                    // A parameter is skipped without being reported when it lacks a UInt16
                    // mbAddress, has address 0, has a null Value, or has a value that cannot be
                    // converted.
                    UInt16Attribute attribute = parameter.GetAttribute("mbAddress") as UInt16Attribute;
                    if (attribute != null)
                    {
                        ushort address = attribute.Value;

                        if (address != 0)
                        {
                            IAttribute attrVal = parameter.GetAttribute("Value");
                            object persistedValue = attrVal?.AsObject();
                            uint writeValue;
                            if (persistedValue != null && ValueFromAttribute(persistedValue, attrVal, out writeValue))
                            {
                                eType ett = eType.BOOLEAN;
                                // attrVal is non-null here because persistedValue came from it.
                                // Types other than those listed keep the BOOLEAN default.
                                if (attrVal != null)
                                {
                                    if (attrVal is UInt16Attribute || attrVal is Int16Attribute || attrVal is RegisterUInt16Attribute || attrVal is ParametersManager.Valorizations.Attributes.Mixed.UInt16MixedAttribute || attrVal is ParametersManager.Valorizations.Attributes.Mixed.Int16MixedAttribute)
                                    {
                                        ett = eType.UINT16;
                                    }
                                    else if (attrVal is UInt32Attribute || attrVal is Int32Attribute || attrVal is ParametersManager.Valorizations.Attributes.Mixed.UInt32MixedAttribute || attrVal is ParametersManager.Valorizations.Attributes.Mixed.Int32MixedAttribute || attrVal is RegisterUInt32Attribute)
                                    {
                                        ett = eType.UINT32;
                                    }
                                }
                                if (!writeParamCommands.ContainsKey(address))
                                {
                                    writeParamCommands.Add(address, new WriteParamArgs() { type = ett, value = writeValue });
                                }

                                if (!dParamAddresses.ContainsKey(address))
                                {
                                    dParamAddresses.Add(address, parameter);
                                }

                                // Unlike the address map, orderedAddress gets one entry per
                                // written parameter, duplicates included. For example, parameters
                                // P and Q both at address 100 give one command but orderedAddress
                                // [100, 100]. Status i is matched to orderedAddress[i], and a
                                // failure at that address names P.
                                orderedAddress.Add(address);
                            }
                        }
                    }
                }

                if (writeParamCommands.Count > 0)
                {
                    bool updateDeviceConfigCounters = true;
                    // Neither commit nor update the counters when only register 1500 is written.
                    if (writeParamCommands.Count == 1 && writeParamCommands.ContainsKey((ushort)1500))
                    {
                        updateDeviceConfigCounters = false;
                    }
                    else
                    {
                        // Commit the values to the drive.
                        writeParamCommands.Add((ushort)8504, new WriteParamArgs() { type = eType.INT16, value = 2u });
                    }
                    object[] oResult = _deviceBrick.ProtocolsManager.ExecuteCommunicationService("WriteParamsNonCons", writeParamCommands);

                    if (oResult != null && oResult.Length == 2 && oResult[0] is bool && oResult[1] is eReadWriteParam[])
                    {
                        eReadWriteParam[] eResult = (eReadWriteParam[])oResult[1];
                        result = (bool)oResult[0];

                        for (int resultIndex = 0; resultIndex < eResult.Length && resultIndex < orderedAddress.Count; resultIndex++)
                        {
                            bool opResult = eResult[resultIndex] == eReadWriteParam.SUCCESS;
                            result &= opResult;
                            IParameter parameter;
                            if (opResult == false && dParamAddresses.TryGetValue(orderedAddress[resultIndex], out parameter))
                            {
                                parametersFailedToWrite.Add(parameter);
                            }
                        }

                        // This second pass ANDs every status in the reply, including any beyond
                        // orderedAddress.Count, so result also reflects statuses that are not
                        // matched to a parameter.
                        foreach (var p in eResult)
                        {
                            bool opResult = p == eReadWriteParam.SUCCESS;
                            result &= opResult;
                        }

                        if (result)
                        {
                            if (updateDeviceConfigCounters)
                            {
                                DeviceConfigStateCounterUtility.UpdateDeviceConfigCounters(_deviceBrick, DeviceConfigStateCounterUtility.StateOperation.ADD);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Converts the Value into the raw register value. Int16 -1 gives 65535 and Int32 -1 gives
        /// 4294967295. Any other type is parsed as a uint from its string form, and a failed parse
        /// returns false so the parameter is skipped. The initial false is overwritten on every
        /// branch.
        /// </summary>
        private bool ValueFromAttribute(object persistedValue, IAttribute attribute, out uint writeValue)
        {
            bool result = false;
            if (attribute is Int16Attribute)
            {
                writeValue = (ushort)(Int16)persistedValue;
                result = true;
            }
            else if (attribute is Int32Attribute)
            {
                writeValue = (uint)(Int32)persistedValue;
                result = true;
            }
            else if (attribute is ParametersManager.Valorizations.Attributes.Mixed.Int16MixedAttribute)
            {
                writeValue = (ushort)(Int16)persistedValue;
                result = true;
            }
            else if (attribute is ParametersManager.Valorizations.Attributes.Mixed.Int32MixedAttribute)
            {
                writeValue = (uint)(Int32)persistedValue;
                result = true;
            }
            else
                result = uint.TryParse(persistedValue.ToString(), out writeValue);

            return result;
        }
    }
}
