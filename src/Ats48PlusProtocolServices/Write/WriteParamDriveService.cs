/*
 * Writes parameter values to the drive through the device's protocol manager, either directly or
 * through an asynchronous writer that holds pending writes. DoExecute writes directly only while
 * the writer has no pending messages; otherwise it collects the parameters and hands them to the
 * writer. The direct path checks the environment's synchronized flag, resolves each argument to
 * parameters, and sends their values in one WriteParamsNonCons command keyed by each parameter's
 * mbAddress. Parameters that fail have their Value reset to the persisted value, are named in a
 * warning and are queued on the asynchronous writer, whose four callbacks are methods of this
 * class. A connection status change to DISCONNECTING makes the writer either flush its pending
 * messages or close and report them.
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
    using ParametersManager.Valorizations.Attributes.Mixed;
    using ParametersManager.Valorizations.Parameters;
    using Ats48PlusProtocolServices.Properties;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// The service to write parameters to the drive.
    /// </summary>
    [DefaultService(true)]
    public class WriteParamDriveService : SynchronousService
    {
        /// <summary>
        /// Passed to the base constructor as this service's identifier.
        /// </summary>
        private const string
            ServiceId = "WriteSynchronizedParameter";

        /// <summary>
        /// The device brick this service is offered from.
        /// </summary>
        private readonly IDeviceBrick _deviceBrick = null;

        /// <summary>
        /// Root device of _deviceBrick. Its ExtraDataParametersManager holds the environment
        /// attributes used here (warning label, connection status, synchronized flag), and its
        /// ProtocolsManager is used by the drive availability check.
        /// </summary>
        private readonly IDeviceBrick _systemDeviceBrick = null;

        /// <summary>
        /// The asynchronous parameter writer.
        /// </summary>
        private readonly IAysncWriter<object[],List<IParameter>> _asyncWriter = null;

        /// <summary>
        /// The warning msg attribute
        /// </summary>
        private readonly IAttribute _warningMsgAttribute;

        /// <summary>
        /// The connection status attribute.
        /// </summary>
        private readonly IAttribute _connectionStatus;

        /// <summary>
        /// Initializes a new instance of the <see cref="WriteParamDriveService"/> class. 
        /// </summary>
        /// <param name="deviceBrick">The device root to offer this service from.</param>
        public WriteParamDriveService(IDeviceBrick deviceBrick)
            : base(ServiceId, deviceBrick)
        {
            _deviceBrick = deviceBrick;
            _systemDeviceBrick = _deviceBrick.GetRootDevice();

            // With no root device both environment attributes stay null, and
            // UpdateDtmWarningMessage and ConnectionStatusValueChanged then do nothing.
            if (_systemDeviceBrick != null)
            {
                // Lookup keys in the root device's extra-data parameters: the status bar warning
                // label text and the applicative connection status value.
                string wAreaId = "MDL#Environment|CFG#DTMStatusBar|PRM#WarningMessage_Area|ATB#label.Text";
                string connectStatusId = "MDL#Environment|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value";
                _warningMsgAttribute = _systemDeviceBrick.ExtraDataParametersManager.GetAttribute(wAreaId);
                _connectionStatus = _systemDeviceBrick.ExtraDataParametersManager.GetAttribute(connectStatusId);
            }

            if ( _asyncWriter == null)
            {
                // The writer receives four callbacks: WriteParameters to send a batch,
                // CanWriteParameterToDrive to test the drive, UpdateDtmWarningMessage to show or
                // clear the progress text, and ConnectionStatusValueChanged to subscribe to or
                // unsubscribe from connection status changes.
                _asyncWriter = new AsyncWriter<object[],List<IParameter>>(WriteParameters, CanWriteParameterToDrive, UpdateDtmWarningMessage, ConnectionStatusValueChanged);
            }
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
            object[] result;
            // With no pending asynchronous messages the values are written at once and the result
            // array comes from WriteParametersToDrive. Otherwise the flattened parameters go to
            // the async writer, and its return value is passed back unchanged.
            if ( _asyncWriter.PendingWriteMessageCount == 0)
            {
                result = WriteParametersToDrive(arguments);
            }
            else
            {
                List<IParameter> parameters = GetParametersToWrite(arguments);
                result = _asyncWriter.WriteParametersToDrive(parameters);
            }

            return result;
        }

        /// <summary>
        /// Flattens the arguments into one list. An IParameter is added as is, a
        /// List&lt;IParameter&gt; is appended, and an IAttribute is replaced by its nearest
        /// parameter ancestor. Other argument types, nulls and attributes with no parameter
        /// ancestor are skipped, so such input yields an empty list.
        /// </summary>
        private List<IParameter> GetParametersToWrite(object[] arguments)
        {
            List<IParameter> parameters = new List<IParameter>();

            for (int i = 0; i < arguments.Length; i++)
            {
                IParameter param = arguments[i] as IParameter;
                if (param != null)
                {
                    parameters.Add(param);
                }
                else
                {
                    List<IParameter> paramList = arguments[i] as List<IParameter>;
                    if (paramList != null)
                    {
                        parameters.AddRange(paramList);                        
                    }
                    else
                    {
                        IAttribute attr = arguments[i] as IAttribute;
                        if (attr != null)
                        {
                            IParameter iParam = GetParameter(attr);
                            if (iParam != null)
                            {
                                parameters.Add(iParam);
                            }
                        }
                    }
                }
            }

            return parameters;
        }

        /// <summary>
        /// Returns {success flag, failed parameters}. Both entries stay null in three cases: the
        /// synchronized flag is not "YES", no argument resolves to a parameter, or an exception is
        /// thrown. In the last case the catch discards the exception and the array is returned as
        /// filled so far.
        /// </summary>
        private object[] WriteParametersToDrive(object[] arguments)
        {
            string YES = "YES";
            bool isWriteSuccessful = true;
            object[] oResult = new object[2];

            List<IParameter> parametersFailedToWrite = new List<IParameter>();

            try
            {
                // A hard cast. If the attribute is missing or is not an EnumAttribute<uint>, the
                // resulting exception lands in the catch below.
                var attr = (EnumAttribute<uint>)_systemDeviceBrick.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ApplicativeStates|PRM#Synchronized|ATB#value");
                string isSynchronized = attr.AsString();
                if (isSynchronized == YES)
                {
                    // Each argument is written in its own WriteParameters call. Success is ANDed
                    // across the calls, and all failures gather in the single
                    // parametersFailedToWrite list, so oResult[1] ends with the failures of every
                    // argument.
                    for (int i = 0; i < arguments.Length; i++)
                    {
                        if (arguments[i] is IParameter)
                        {
                            isWriteSuccessful &= WriteParameters(new List<IParameter>() { arguments[i] as IParameter }, parametersFailedToWrite);
                            oResult[0] = isWriteSuccessful;
                            oResult[1] = parametersFailedToWrite;
                        }
                        else if (arguments[i] is List<IParameter>)
                        {
                            isWriteSuccessful &= WriteParameters((List<IParameter>)arguments[i], parametersFailedToWrite);
                            oResult[0] = isWriteSuccessful;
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
                                    isWriteSuccessful &= WriteParameters(new List<IParameter>() { param }, parametersFailedToWrite);
                                    oResult[0] = isWriteSuccessful;
                                    oResult[1] = parametersFailedToWrite;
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
        /// element that is an IParameter. It returns null when the chain ends without one.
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
        /// Sends one batch and returns true only if the service reports success and every tracked
        /// per-address status is SUCCESS. It returns false without any communication when the
        /// protocol manager is in timeout or no parameter yields a writable value. Failures are
        /// appended to the caller's list and are also queued on the async writer.
        /// </summary>
        private bool WriteParameters(List<IParameter> parameters, List<IParameter> parametersFailedToWrite)
        {
            bool result = false;

            Dictionary<ushort,IParameter> dParamAddresses = new Dictionary<ushort, IParameter>();
            List<ushort> orderedAddress = new List<ushort>();
            List<IParameter> failedInThisWrite = new List<IParameter>();

            if (!_deviceBrick.ProtocolsManager.IsInTimeout())
            {
                Dictionary<ushort, WriteParamArgs> writeParamCommands = new Dictionary<ushort, WriteParamArgs>();

                foreach (IParameter parameter in parameters)
                {
                    // A parameter is left out of the command silently, and is not reported as
                    // failed, when it lacks a UInt16 mbAddress attribute, has address 0, has a
                    // null Value, or has a value ValueFromAttribute cannot convert.
                    UInt16Attribute attribute = parameter.GetAttribute("mbAddress") as UInt16Attribute;
                    if (attribute != null)
                    {
                        ushort address = attribute.Value;

                        if ( address != 0)
                        {
                            IAttribute attrVal = parameter.GetAttribute("Value");
                            object persistedValue = attrVal?.AsObject();
                            uint writeValue;
                            if (persistedValue != null && ValueFromAttribute(persistedValue, attrVal, out writeValue))
                            {
                                // The type defaults to BOOLEAN for any Value attribute that is not
                                // one of the 16-bit or 32-bit kinds tested below.
                                eType ett = eType.BOOLEAN;
                                if (attrVal is UInt16Attribute || attrVal is Int16Attribute || attrVal is RegisterUInt16Attribute || attrVal is Int16MixedAttribute || attrVal is UInt16MixedAttribute)
                                {
                                    ett = eType.UINT16;
                                }
                                else if (attrVal is UInt32Attribute || attrVal is Int32Attribute || attrVal is RegisterUInt32Attribute || attrVal is Int32MixedAttribute || attrVal is UInt32MixedAttribute)
                                {
                                    ett = eType.UINT32;
                                }

                                // When two parameters share an address, only the first value is
                                // sent, and the address is added to orderedAddress once.
                                if (!writeParamCommands.ContainsKey(address))
                                {
                                    writeParamCommands.Add(address, new WriteParamArgs() { type = ett, value = writeValue });
                                }

                                if (!dParamAddresses.ContainsKey(address))
                                {
                                    dParamAddresses.Add(address, parameter);

                                    // orderedAddress records each distinct address in the order
                                    // first seen, and status i of the reply is matched to
                                    // orderedAddress[i]. The extra register added below is not in
                                    // this list, so the loop never reads more statuses than there
                                    // are distinct parameter addresses.
                                    orderedAddress.Add(address);
                                }
                            }
                        }
                    }
                }

                if (writeParamCommands.Count > 0)
                {
                    // Commit the values to the drive.
                    writeParamCommands.Add((ushort)8504, new WriteParamArgs() { type = eType.INT16, value = 2u });

                    // The reply is expected as {bool overall, eReadWriteParam[] per register}. Any
                    // other shape leaves result false, marks no parameter as failed and queues
                    // nothing.
                    object[] oResult = _deviceBrick.ProtocolsManager.ExecuteCommunicationService("WriteParamsNonCons", writeParamCommands);

                    StringBuilder strBuilder = new StringBuilder();
                    if (oResult != null && oResult.Length == 2 && oResult[0] is bool && oResult[1] is eReadWriteParam[])
                    {
                        eReadWriteParam[] eResult = (eReadWriteParam[])oResult[1];
                        result = (bool)oResult[0];

                        for (int resultIndex = 0; resultIndex < eResult.Length && resultIndex < orderedAddress.Count; resultIndex++)
                        {
                            bool opResult = eResult[resultIndex] == eReadWriteParam.SUCCESS;
                            result &= opResult;
                            IParameter parameter;
                            // For a failed address, the first parameter mapped to it is named in
                            // the warning text and added to both failure lists. Its Value
                            // attribute is then changed back to its persisted value.
                            if (opResult == false && dParamAddresses.TryGetValue(orderedAddress[resultIndex], out parameter))
                            {
                                strBuilder.Append(parameter.Id + ", ");
                                parametersFailedToWrite.Add(parameter);
                                failedInThisWrite.Add(parameter);
                                var val = parameter.GetAttribute("Value");
                                if (val != null)
                                {
                                    val.ChangeFrom(this, val.PersistedValueAsObject(), true);
                                }
                            }
                        }

                        // failedInThisWrite holds only this batch's failures, whereas the caller's
                        // list may already hold failures from earlier calls, so only the new ones
                        // are queued.
                        if (failedInThisWrite.Count > 0)
                        {
                            // Failed parameters are queued on the async writer for a retry, and the
                            // warning below names them.
                            _asyncWriter.WriteParametersToDrive(failedInThisWrite);
                        }

                        // The device configuration counters are updated only when the whole batch
                        // succeeded.
                        if (result)
                        {
                            DeviceConfigStateCounterUtility.UpdateDeviceConfigCounters(_deviceBrick, DeviceConfigStateCounterUtility.StateOperation.ADD);
                        }
                    }

                    // The warning is raised only when the write failed, the link is not in timeout
                    // and the kernel runs in NORMAL mode. If the reply could not be parsed, the
                    // list of names in it is empty.
                    if (_systemDeviceBrick?.Kernel != null && !result && !_deviceBrick.ProtocolsManager.IsInTimeout() && _systemDeviceBrick.Kernel.DtmMode == KernelInterfaces.Architecture.DtmMode.NORMAL)
                    {
                        string failedParam = strBuilder.ToString();
                        if (!failedParam.Equals(String.Empty))
                        {
                            // Example: "P1, P2, " becomes "P1, P2," after Trim and "P1, P2" after
                            // TrimEnd.
                            failedParam = failedParam.Trim();
                            failedParam = failedParam.TrimEnd(new[] { ',' });
                        }

                        this.kernel.ServicesManager.NotifyError(ErrorLevel.WARNING, Resource.CouldNotWriteParameter + " " + failedParam + " " + Resource.ToDevice);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Converts the Value into the raw register value. Signed 16-bit and 32-bit values are
        /// reinterpreted as unsigned: Int16 -1 becomes 65535 and Int32 -1 becomes 4294967295. Any
        /// other type is parsed from its string form as a uint, so "42" gives 42, while "-5" or
        /// "True" fail and the parameter is skipped. The casts throw if the boxed value is not
        /// exactly Int16 or Int32.
        /// </summary>
        private bool ValueFromAttribute(object persistedValue, IAttribute attribute, out uint writeValue)
        {
            bool result;
            if(attribute is Int16Attribute)
            {
                writeValue = (ushort)(Int16)persistedValue;
                result = true;
            }
            else if(attribute is Int32Attribute)
            {
                writeValue = (uint)(Int32)persistedValue;
                result = true;
            }
            else if(attribute is Int16MixedAttribute)
            {
                writeValue = (ushort)(Int16)persistedValue;
                result = true;
            }
            else if (attribute is Int32MixedAttribute)
            {
                writeValue = (uint)(Int32)persistedValue;
                result = true;
            }
            else
                result = uint.TryParse(persistedValue.ToString(), out writeValue);

            return result;
        }

        /// <summary>
        /// Determines whether parameters can currently be written to the drive.
        /// </summary>
        /// <returns><c>true</c> if the drive answers and the checked status bit is clear.</returns>
        private bool CanWriteParameterToDrive()
        {
            bool isConnected = false;
            if (_systemDeviceBrick?.ProtocolsManager != null && !_systemDeviceBrick.ProtocolsManager.IsInTimeout())
            {
                // Reads register 3206 through ReadParamsNonCons. Writing is allowed only if the
                // read reports success and bit 0 of the first returned value is clear. A timeout
                // or a missing protocol manager returns false without reading.
                object[] oResult = _systemDeviceBrick.ProtocolsManager.ExecuteCommunicationService("ReadParamsNonCons", (ushort)3206);
                if (oResult != null && oResult.Length == 2 && oResult[0] is bool && (bool)oResult[0])
                {
                    ReadParamResult[] eResult = (ReadParamResult[])oResult[1];
                    if (eResult != null && eResult.Length != 0 && ((eResult[0].value & 1) == 0))
                    {
                        isConnected = true;
                    }
                }
            }
            return isConnected;
        }

        private void UpdateDtmWarningMessage(bool isWriteMessage)
        {
            if (_warningMsgAttribute != null)
            {
                var attr = _warningMsgAttribute as IAttribute;
                // true shows the WriteProgress resource text in the status bar warning area; false
                // clears it by writing an empty string.
                string warningMsg = isWriteMessage ? Ats48PlusProtocolServices.Properties.Resource.WriteProgress : string.Empty;
                attr.ChangeFrom(this, warningMsg, true);
            }
        }

        /// <summary>
        /// Registers or Unregisters ConnectionStatus value
        /// </summary>
        /// <param name="subscribeEvent">if set to <c>true</c> [subscribe event].</param>
        private void ConnectionStatusValueChanged(bool subscribeEvent)
        {
            if (_connectionStatus != null)
            {
                if (subscribeEvent)
                {
                    _connectionStatus.ValueChanged += ConnectionStatusChanged;
                }
                else
                {
                    _connectionStatus.ValueChanged -= ConnectionStatusChanged;
                }
            }
        }

        /// <summary>
        /// Acts only while the writer holds pending messages and the new status string is exactly
        /// "DISCONNECTING". If the link is not in timeout, the pending parameters are written. In
        /// timeout they are taken from the writer, the writer is closed, and their ids are reported
        /// in one warning.
        /// </summary>
        private void ConnectionStatusChanged(object sender, IAttribute attribute)
        {
            if (_asyncWriter.PendingWriteMessageCount > 0)
            {
                if (attribute.AsString().Equals("DISCONNECTING"))
                {
                    if (!_deviceBrick.ProtocolsManager.IsInTimeout())
                    {
                        _asyncWriter.WritePendingParameters();
                    }
                    else
                    {
                        // The pending list is taken before Close is called, and the warning is
                        // built from that list.
                        List<List<IParameter>> pendingWriteMessages = _asyncWriter.GetPendingMessages();
                        _asyncWriter.Close();
                        NotifyError(pendingWriteMessages);
                    }
                }
            }
        }

        /// <summary>
        /// Flattens the lists into "id, " text. For example, [[A, B], [C]] gives "A, B, C, ", which
        /// is trimmed to "A, B, C". Null or empty input, or text that trims to empty, raises no
        /// warning.
        /// </summary>
        private void NotifyError(List<List<IParameter>> paramsFailedToWrite)
        {
            string failedParam = string.Empty;
            if (paramsFailedToWrite != null )
            {
                if( paramsFailedToWrite.Count > 0)
                {
                    failedParam = paramsFailedToWrite.Aggregate(failedParam, (current1, paramList) => paramList.Aggregate(current1, (current, iParam) => current + (iParam.Id + ", ")));
                    if (!failedParam.Equals(String.Empty))
                    {
                        failedParam = failedParam.Trim();
                        failedParam = failedParam.TrimEnd(new[] { ',' });
                    }
                    if (!string.IsNullOrEmpty(failedParam))
                    {
                        this.kernel.ServicesManager.NotifyError(ErrorLevel.WARNING, Resource.CouldNotWriteParameter + " " + failedParam + " " + Resource.ToDevice);
                    }
                }
            }
        }
    }
}
