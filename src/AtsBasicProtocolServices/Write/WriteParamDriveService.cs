/*
 * Writes device parameters to the drive through the "WriteParamsNonCons" communication service,
 * either directly or through an asynchronous writer that holds queued messages. DoExecute writes
 * directly while the writer has no pending messages, and otherwise flattens the arguments into one
 * list and hands that list to the writer. A direct write maps each parameter to its "mbAddress"
 * and sends all of them in one request. The per-address statuses that come back are used to
 * collect the failures, set their Value back to the persisted value, requeue them on the writer
 * and raise a critical error. The writer receives this class's write, readiness, status-bar and
 * connection-subscription methods as callbacks, and a "DISCONNECTING" connection status either
 * flushes its queue or reports what stayed unwritten.
 */
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using CommonDtmShared.DeviceConfigurationCountersImpl;
using CommonDtmShared.Common;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RENLAVO.SysDev.Architecture;

namespace AtsBasicProtocolServices.Write 
{
    [DefaultService(true)]
    public class WriteParamDriveService : SynchronousService
    {
        /// <summary>
        /// Identifier under which the base service registers this service; it differs from the
        /// identifier of WriteParamsInDriveService only by the final "s".
        /// </summary>
        private const string ServiceId = "WriteSynchronizedParameter";
        private readonly IDeviceBrick _deviceBrick;
        private readonly IDeviceBrick _systemDeviceBrick;
        /// <summary>
        /// Assigned once in Initialize. If the constructor throws before that, it stays null and
        /// every DoExecute call returns null, because the null-conditional comparison with 0 is
        /// false and the else branch then yields null.
        /// </summary>
        private IAysncWriter<object[], List<IParameter>> _asyncWriter;
        /// <summary>
        /// Status-bar label on the root device; stays null without a root device, and
        /// UpdateDtmWarningMessage then does nothing.
        /// </summary>
        private IAttribute _warningMsgAttribute;
        private IAttribute _connectionStatus;
        private readonly WriteParamHelpers _writeParamHelpers;

        public WriteParamDriveService(IDeviceBrick deviceBrick) : base(ServiceId, deviceBrick)
        {
            // Every exception during setup is swallowed, so the service is still created, keeping
            // whichever fields were assigned before the failure.
            try
            {
                _deviceBrick = deviceBrick;
                // The root device holds the environment attributes read in Initialize and
                // WriteParametersToDrive, and its protocols manager is used for the readiness
                // read.
                _systemDeviceBrick = _deviceBrick?.GetRootDevice();
                _writeParamHelpers = new WriteParamHelpers();
                Initialize();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            object[] result = null;
            try
            {
                // Once the writer has queued messages, later calls are handed to it as well
                // instead of being written directly. The return value is then whatever the
                // writer's WriteParametersToDrive returns, not the two-slot status array.
                if (_asyncWriter?.PendingWriteMessageCount == 0)
                {
                    result = WriteParametersToDrive(arguments);
                }
                else
                {
                    // All arguments are merged into one list, so the writer receives a single
                    // batch per DoExecute call.
                    var parametersCollection = GetParametersToWrite(arguments);
                    result = _asyncWriter?.WriteParametersToDrive(parametersCollection);
                }
            }
            catch (Exception)
            {
                // ignored
            }
            return result;
        }

        private void Initialize()
        {
            // Without a root device, both attribute lookups are skipped and the two attribute
            // fields stay null.
            if (_systemDeviceBrick != null)
            {
                const string warningMsgAttributePath = "MDL#Environment|CFG#DTMStatusBar|PRM#WarningMessage_Area|ATB#label.Text";
                const string connectionStatusAttributePath = "MDL#Environment|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value";

                _warningMsgAttribute =
                    _systemDeviceBrick.ExtraDataParametersManager?.GetAttribute(warningMsgAttributePath);
                _connectionStatus =
                    _systemDeviceBrick.ExtraDataParametersManager?.GetAttribute(connectionStatusAttributePath);
            }
            if (_asyncWriter == null)
            {
                // Passes the writer four callbacks: the list writer that collects failures, the
                // drive readiness check, the status-bar text setter, and the method that
                // subscribes or unsubscribes the connection-status handler.
                _asyncWriter = new AsyncWriter<object[], List<IParameter>>(WriteParameters, CanWriteParameterToDrive, UpdateDtmWarningMessage, ConnectionStatusValueChanged);
            }
        }

        /// <summary>
        /// Flattens arguments in order: an IParameter is added as is, a List&lt;IParameter&gt; is
        /// added whole, an IAttribute is resolved to its parameter and dropped if none is found,
        /// and anything else is ignored. For example, [P1, [P2, P3], 5] gives [P1, P2, P3].
        /// </summary>
        private List<IParameter> GetParametersToWrite(object[] arguments)
        {
            var returnParams = new List<IParameter>();
            for (var i = 0; i < arguments.Length; i++)
            {
                var parameter = arguments[i] as IParameter;
                if (parameter != null)
                {
                    returnParams.Add(parameter);
                }
                else
                {
                    var parameterList = arguments[i] as List<IParameter>;
                    if (parameterList != null)
                    {
                        returnParams.AddRange(parameterList);
                    }
                    else
                    {
                        var attribute = arguments[i] as IAttribute;
                        if (attribute != null)
                        {
                            var iParam = _writeParamHelpers.GetParameter(attribute);
                            if (iParam != null)
                            {
                                returnParams.Add(iParam);
                            }
                        }
                    }
                }
            }
            return returnParams;
        }

        /// <summary>
        /// Returns [bool overall status, List&lt;IParameter&gt; failures]. Both slots stay null
        /// when Synchronized is not exactly "YES", since the == comparison is case-sensitive. After
        /// an exception, the slots keep whatever earlier arguments had already filled in.
        /// </summary>
        private object[] WriteParametersToDrive(object[] arguments)
        {
            const string synchronizedValue = "YES";
            var result = new object[2];
            try
            {
                // Throws when there is no root device or no such attribute; the exception is
                // caught below, and the result stays empty.
                var isSynchronized = _systemDeviceBrick
                    .ExtraDataParametersManager
                    .GetAttribute("MDL#Environment|CFG#ApplicativeStates|PRM#Synchronized|ATB#value")
                    .AsString();
                if (isSynchronized == synchronizedValue)
                {
                    // The status and failure list of every argument are combined in the same
                    // result slots.
                    for (var i = 0; i < arguments.Length; i++)
                    {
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
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
            return result;
        }

        /// <summary>
        /// Writes one collection and merges its outcome into the shared slots, placing earlier
        /// failures before the new ones. For example, slots [true, []] followed by a write that
        /// fails on B give [false, [B]].
        /// </summary>
        private void ResultStatus(List<IParameter> parametersCollection, ref object[] result)
        {
            bool overallStatus = true;
            const int boolIndex = 0;
            const int arrayIndex = 1;
            var parametersFailedToWrite = new List<IParameter>();
            overallStatus &= WriteParameters(parametersCollection, parametersFailedToWrite);
            // The slots are null on the first call, so the first write's own status and failures
            // are stored unchanged.
            if (result[boolIndex] is bool previousStatus) overallStatus &= previousStatus;
            if (result[arrayIndex] is List<IParameter> previousFailed) parametersFailedToWrite = previousFailed.Concat(parametersFailedToWrite).ToList();
            result[boolIndex] = overallStatus;
            result[arrayIndex] = parametersFailedToWrite;
        }

        /// <summary>
        /// Returns false without sending anything when the link is in timeout or when no parameter
        /// has a usable address and value. Failed parameters are appended to the caller's list.
        /// </summary>
        private bool WriteParameters(List<IParameter> parameters, List<IParameter> parametersFailedToWrite)
        {
            var result = false;
            var parameterAndTheirAddress = new Dictionary<ushort, IParameter>();
            var parameterAddress = new List<ushort>();
            if (!_deviceBrick.ProtocolsManager.IsInTimeout())
            {
                var writeParams = new Dictionary<ushort, WriteParamArgs>();
                GetParameterType(parameters, ref writeParams, ref parameterAndTheirAddress, ref parameterAddress);
                if (writeParams.Count > 0)
                {
                    // This extra entry at address 8504 is added after GetParameterType has run. It
                    // therefore has no entry in parameterAddress or parameterAndTheirAddress, and
                    // it can never be reported as a failed parameter.
                    writeParams.Add((ushort)8504, new WriteParamArgs { type = eType.writeDwordSwapped, value = 2 });
                    var res = (object[])_deviceBrick.ProtocolsManager.ExecuteCommunicationService("WriteParamsNonCons",
                        writeParams);
                    var parametersNotWritten = new StringBuilder();
                    // Sets result through ref and appends "Id, " to parametersNotWritten for each
                    // failed parameter.
                    SaveCounter(res, ref parameterAndTheirAddress, ref parameterAddress, parametersFailedToWrite,
                        ref result, parametersNotWritten);
                    // The critical error, naming the parameters the drive refused, is raised only
                    // when the write failed, the link is not in timeout, and the DTM is in normal
                    // mode.
                    if (_systemDeviceBrick?.Kernel != null && !result &&
                        !_deviceBrick.ProtocolsManager.IsInTimeout() &&
                        _systemDeviceBrick.Kernel.DtmMode ==
                        KernelInterfaces.Architecture.DtmMode.DTM_MODE_NORMAL)
                    {
                        // For example, "P1, P2, " becomes "P1, P2," after Trim and "P1, P2" after
                        // TrimEnd.
                        var parametersNot = parametersNotWritten.ToString();
                        if (!parametersNot.Equals(string.Empty))
                        {
                            parametersNot = parametersNot.Trim();
                            parametersNot = parametersNot.TrimEnd(',');
                        }
                        kernel.ServicesManager.NotifyError(ErrorLevel.ERROR_CRITICAL,
                            Properties.Resource.CouldNotWriteParameter + " " + parametersNot + " " +
                            Properties.Resource.ToDevice);
                    }
                }
            }
            return result;
        }

        /// <summary>
        ///     Saving Counter if Successfully written
        /// </summary>
        private bool SaveCounter(object[] res, ref Dictionary<ushort, IParameter> parameterAndTheirAddress,
            ref List<ushort> parameterAddress, List<IParameter> parametersFailedToWrite, ref bool result,
            StringBuilder parametersNotWritten)
        {
            // When the response is not a bool followed by an eReadWriteParam[], result keeps the
            // caller's value, which is false.
            if (res != null && res.Length >= 2)
            {
                object firstValue = res[0];
                if (firstValue is bool)
                {
                    var overallStatus = (bool)firstValue;
                    var parameterResult = res[1] as eReadWriteParam[];
                    if (parameterResult != null)
                    {
                        result = overallStatus;
                        // Statuses are matched to addresses by position; the loop stops at the
                        // shorter of the two sequences.
                        for (var i = 0; i < parameterResult.Length && i < parameterAddress.Count; i++)
                        {
                            var status = parameterResult[i] == eReadWriteParam.NoError;
                            result &= status;
                            // An address shared by several parameters maps to the first parameter
                            // registered for it, so its failure is attributed to that parameter.
                            if (status || !parameterAndTheirAddress.TryGetValue(parameterAddress[i], out var iParam))
                            {
                                continue;
                            }
                            parametersNotWritten.Append(iParam.Id + ", ");
                            parametersFailedToWrite.Add(iParam);
                            var extendedAttribute = iParam.GetAttribute("Value");
                            if (extendedAttribute != null)
                            {
                                // Sets the failed parameter's Value to its persisted value, with
                                // this service as the source of the change.
                                extendedAttribute.ChangeFrom(this, extendedAttribute.PersistedValueAsObject(),
                                    true);
                            }
                        }
                        // Every failure is queued on the async writer for a later attempt, and the
                        // call reports false even if the drive's overall flag was true.
                        if (parametersFailedToWrite.Count > 0)
                        {
                            _asyncWriter.WriteParametersToDrive(parametersFailedToWrite);
                            result = false;
                        }
                        // The configuration counter moves only when every status was NoError and
                        // nothing was queued.
                        if (result)
                        {
                            DeviceConfigStateCounterUtility.UpdateDeviceConfigCounters(
                                _deviceBrick, DeviceConfigStateCounterUtility.StateOperation.PARAMETER_WRITE);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds three parallel structures. writeParams holds one entry per address, where the
        /// first value wins. parameterAndTheirAddress holds the first parameter per address.
        /// parameterAddress keeps each address once, in the order sent, and is matched by index
        /// against the drive's results.
        /// </summary>
        private void GetParameterType(List<IParameter> parameters, ref Dictionary<ushort, WriteParamArgs> writeParams,
            ref Dictionary<ushort, IParameter> parameterAndTheirAddress, ref List<ushort> parameterAddress)
        {
            foreach (var iParam in parameters)
            {
                var bind = iParam.GetAttribute("mbAddress") as UInt16Attribute;
                // A parameter is skipped when it has no UInt16Attribute "mbAddress", when its
                // address is 0, when its Value is null, or when the helper cannot convert the
                // value.
                if (bind == null) continue;
                var adress = bind.Value;
                if (adress == 0) continue;
                var currentValueAttribute = iParam.GetAttribute("Value");
                var value = currentValueAttribute?.AsObject();
                if (value == null || !_writeParamHelpers.ValueFromAttribute(value, currentValueAttribute, out var longvalue)) continue;
                // Stays default(eType) when the Value attribute is neither one of the listed
                // 16-bit kinds nor one of the 32-bit kinds.
                var paramType = default(eType);
                if (currentValueAttribute is UInt16Attribute || currentValueAttribute is Int16Attribute ||
                    currentValueAttribute is RegisterUInt16Attribute ||
                    currentValueAttribute is Int16MixedAttribute || currentValueAttribute is UInt16MixedAttribute)
                {
                    paramType = eType.writeWord;
                }
                else if (currentValueAttribute is UInt32Attribute || currentValueAttribute is Int32Attribute ||
                         currentValueAttribute is RegisterUInt32Attribute ||
                         currentValueAttribute is Int32MixedAttribute || currentValueAttribute is UInt32MixedAttribute)
                {
                    paramType = eType.writeDword;
                }
                if (!writeParams.ContainsKey(adress))
                {
                    writeParams.Add(adress, new WriteParamArgs { type = paramType, value = longvalue });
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
        /// Readiness is false when the root device has no protocols manager, when the link is in
        /// timeout, or when the read of 0xC86 does not return exactly two items with a bool first.
        /// </summary>
        private bool CanWriteParameterToDrive()
        {
            var isDriveReady = false;
            if (_systemDeviceBrick?.ProtocolsManager != null &&
                !_systemDeviceBrick.ProtocolsManager.IsInTimeout())
            {
                var resp = (object[])_systemDeviceBrick.ProtocolsManager.ExecuteCommunicationService(
                    "ReadParamsNonCons",
                    (ushort)0xC86);
                if (resp != null && resp.Length == 2 && resp[0] is bool)
                {
                    isDriveReady = CheckForDriveInReadyState(resp);
                }
            }
            return isDriveReady;
        }

        private bool CheckForDriveInReadyState(object[] res)
        {
            const uint driveIsInService = 1u;
            var isDriveReady = false;
            var isReadSuccessful = false;
            if (res != null && res.Length >= 2)
            {
                object firstValue = res[0];
                if (firstValue is bool)
                {
                    isReadSuccessful = (bool)firstValue;
                }
            }
            if (isReadSuccessful)
            {
                var parameterResult = res[1] as ReadParamResult[];
                if (parameterResult != null)
                {
                    // The drive counts as ready when bit 0 of the first value is clear. For
                    // example, 4 & 1 = 0 means ready, while 5 & 1 = 1 means not ready. An empty
                    // result array means not ready.
                    if (parameterResult.Length != 0 && (parameterResult[0].value & driveIsInService) == 0)
                    {
                        isDriveReady = true;
                    }
                }
            }
            return isDriveReady;
        }

        private void UpdateDtmWarningMessage(bool isWriteMessage)
        {
            if (_warningMsgAttribute != null)
            {
                // An empty string clears the label once writing ends.
                var message = isWriteMessage ? Properties.Resource.WriteProgress : string.Empty;
                _warningMsgAttribute.ChangeFrom(this, message, true);
            }
        }

        private void ConnectionStatusValueChanged(bool subscribeEvent)
        {
            if (_connectionStatus != null)
            {
                // Each subscribe adds another delegate to the event, so subscribe and unsubscribe
                // calls must be paired, or the handler runs more than once per change.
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

        private void ConnectionStatusChanged(object sender, IAttribute attribute)
        {
            // Acts only on a case-insensitive "DISCONNECTING" status while the writer still holds
            // messages; any other status change is ignored.
            if (_asyncWriter.PendingWriteMessageCount > 0 && (attribute.AsString().Equals("DISCONNECTING", StringComparison.InvariantCultureIgnoreCase))) 
            {
                if (!_deviceBrick.ProtocolsManager.IsInTimeout())
                {
                    // With the link still up, the queued writes are sent before the disconnect
                    // completes.
                    _asyncWriter.WritePendingParameters();
                }
                else
                {
                    // The pending messages are read before Close is called, so they can still be
                    // named in the error.
                    var listOfParameterssFailedToWrite = _asyncWriter.GetPendingMessages();
                    _asyncWriter.Close();
                    NotifyError(listOfParameterssFailedToWrite);
                }
            }
        }

        /// <summary>
        /// Joins the Ids of all queued batches. For example, [[A, B], [C]] gives "A, B, C, ", which
        /// is trimmed to "A, B, C". A null or empty list raises nothing.
        /// </summary>
        private void NotifyError(List<List<IParameter>> paramsFailedToWrite)
        {
            string paramsFailed = string.Empty;
            if (paramsFailedToWrite != null && paramsFailedToWrite.Count > 0)
            {
                paramsFailed = paramsFailedToWrite.Aggregate(paramsFailed,
                    (current1, paramList) => paramList.Aggregate(current1,
                        (current, iParam) => current + iParam.Id + ", "));

                if (!paramsFailed.Equals(string.Empty))
                {
                    paramsFailed = paramsFailed.Trim();
                    paramsFailed = paramsFailed.TrimEnd(',');
                }

                if (!String.IsNullOrEmpty(paramsFailed))
                {
                    kernel.ServicesManager.NotifyError(ErrorLevel.ERROR_CRITICAL,
                        Properties.Resource.CouldNotWriteParameter + " " + paramsFailed + " " +
                        Properties.Resource.ToDevice);
                }
            }
        }
    }
}
