/*
 * Writes parameter values to a drive through a non-consecutive write service, and retries failed
 * writes in the background. FortisWriteParamInDriveV1.DoExecute writes at once when nothing is
 * pending; otherwise it hands the flattened parameters to an AysncWriter so they queue behind
 * earlier ones. The writer's timer calls back into WriteParameters whenever the drive allows
 * writing, and each failed parameter is queued again. Retries therefore repeat every tick until
 * they succeed or the writer is closed. When the connection status turns to disconnecting, pending
 * writes are either flushed within a short time limit or dropped and reported as an error.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using DriveTransportServices;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using ArchitectureLayer.Services;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Mixed;
using CommonDtmShared.DeviceConfigurationCountersImpl;
using KernelInterfaces.Architecture;


namespace BelroRa.Write
{
    /// <summary>
    /// Queue of write requests shared between callers and a System.Timers.Timer. The timer is
    /// enabled only while the writer is active, and each activation or deactivation also toggles
    /// the connection-status subscription and the status-bar message through the injected
    /// callbacks.
    /// </summary>
    public class AysncWriter<T1, T2> : IAysncWriter<T1, T2> where T1 : class where T2 : class
    {
        /// <summary>
        /// Milliseconds between retry attempts while the timer is enabled.
        /// </summary>
        private const int TimerInterval = 1200;

        private readonly Func<T2, T2, bool> WriteParametersCallBack;
        private readonly Func<bool> CanWriteParameterToDrive;

        private readonly Action<bool> StatusBarUpdateCallBack;

        private readonly Action<bool> ConnectionStatusChangedCallBack;

        /// <summary>
        /// Guards messageQuee, which is reached both from callers and from the timer's thread-pool
        /// callback.
        /// </summary>
        private readonly object thisLock;
        private Queue<T2> messageQuee;

        private System.Timers.Timer timer;
        private DateTime startTime;
        /// <summary>
        /// Upper bound, in seconds, for the drain loop in WritePendingParameters, measured from
        /// startTime.
        /// </summary>
        private const double TimeOutSeconds = 3.5;

        public AysncWriter(Func<T2, T2, bool> writeParameters, Func<bool> canWriteParameter, Action<bool> statusBarUpdate,
            Action<bool> connectionStatusChanged)
        {
            WriteParametersCallBack = writeParameters;
            CanWriteParameterToDrive = canWriteParameter;
            StatusBarUpdateCallBack = statusBarUpdate;
            ConnectionStatusChangedCallBack = connectionStatusChanged;

            thisLock = new object();
            messageQuee = new Queue<T2>();
            InitializeTimer();
        }

        public int PendingWriteMessageCount
        {
            get
            {
                // Zero means no write is waiting; FortisWriteParamInDriveV1 uses this count to
                // choose between a direct write and queueing.
                return messageQuee.Count;
            }
        }

        private bool IsTimeOut
        {
            get
            {
                // Compares elapsed time with the limit: 3.6 s after the start returns true, while
                // exactly 3.5 s still returns false.
                return (DateTime.Now - startTime).TotalSeconds > TimeOutSeconds;
            }
        }

        public T1 WriteParametersToDrive(T2 args)
        {
            lock (thisLock)
            {
                messageQuee.Enqueue(args);
            }

            // Activates the writer only on the first enqueue after it went idle; later enqueues
            // just join the queue that the running timer drains.
            if (!timer.Enabled)
            {
                SetAsyncWriterStatus();
            }

            // Reports success at once. With T1 as object[], as FortisWriteParamInDriveV1 uses it,
            // the result is {true, null}; for any other T1 the as-cast gives null.
            return new object[] { true, null } as T1;
        }

        public void WritePendingParameters()
        {
            startTime = DateTime.Now;
            // Each pass calls WriteParameters, which empties the whole queue when writing is
            // allowed. If CanWriteParameterToDrive keeps returning false, the loop repeats until
            // the 3.5 s limit.
            while (messageQuee.Count > 0 && !IsTimeOut)
            {
                WriteParameters();
            }
            // Deactivates the writer and discards whatever is still queued, including items queued
            // again by writes that failed during the loop.
            Close();
        }

        public List<T2> GetPendingMessages()
        {
            List<T2> returnMsgListAsParameters = new List<T2>();
            lock (thisLock)
            {
                if (messageQuee.Count > 0)
                {
                    // Copies the queue under the lock, so callers get a list they can enumerate
                    // while the timer keeps running.
                    returnMsgListAsParameters.AddRange(messageQuee.ToArray());
                }
            }

            return returnMsgListAsParameters;
        }

        /// <summary>
        /// Raised on a thread-pool thread every 1200 ms while the timer is enabled.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            WriteParameters();
        }

        private void WriteParameters()
        {
            // When the drive refuses writing, nothing is dequeued and the timer stays enabled, so
            // the attempt repeats on the next tick.
            if (CanWriteParameterToDrive.Invoke())
            {
                // Deactivates before writing. A failed write queues itself again through
                // WriteParametersToDrive, and that reactivates the writer only when the timer is
                // disabled.
                SetAsyncWriterStatus(false);

                List<IParameter> parameters = new List<IParameter>();
                lock (thisLock)
                {
                    if (messageQuee.Count > 0)
                    {
                        // All queued requests are merged into one list and sent in one callback;
                        // items that are not List<IParameter> are dequeued and dropped.
                        while (messageQuee.Count > 0)
                        {
                            List<IParameter> paramList = messageQuee.Dequeue() as List<IParameter>;
                            if(paramList != null)
                            {
                                parameters.AddRange(paramList);
                            }
                        }
                    }
                }

                if (parameters.Count > 0)
                {
                    List<IParameter> parametersFailedToWrite = new List<IParameter>();

                    // A fresh failure list is passed on every call; any retry is left to the
                    // callback.
                    WriteParametersCallBack.Invoke(parameters as T2, parametersFailedToWrite as T2);
                }
            }
        }

        private void SetAsyncWriterStatus(bool activeFlag = true)
        {
            // The order is: connection-status subscription first, then the timer, then the
            // status-bar message.
            ConnectionStatusChangedCallBack(activeFlag);
            timer.Enabled = activeFlag;
            StatusBarUpdateCallBack(activeFlag);
        }

        private void InitializeTimer()
        {
            // The timer is created disabled; only SetAsyncWriterStatus(true) starts it.
            timer = new System.Timers.Timer();
            timer.Elapsed += new System.Timers.ElapsedEventHandler(Timer_Tick);
            timer.Interval = TimerInterval;
        }

        public void Close()
        {
            // Deactivates the writer, then clears the queue under the lock, discarding pending
            // requests without writing them.
            SetAsyncWriterStatus(false);

            lock (thisLock)
            {
                messageQuee.Clear();
            }
        }
    }

    /// <summary>
    /// Service that writes parameters to the associated device. Failed writes are queued again into
    /// an AysncWriter, whose callbacks point back at this class's WriteParameters,
    /// CanWriteParameterToDrive, UpdateDtmWarningMessage and ConnectionStatusValueChanged.
    /// </summary>
    [DefaultServiceAttribute(true)]
    public class FortisWriteParamInDriveV1 : ArchitectureLayer.Services.SynchronousService
    {
        #region private Constants
        private const string SERVICE_ID = "WriteSynchronizedParameter";
        private const ushort CMI_PARM_ADD = 8504;

        /// <summary>
        /// Attribute paths are resolved in the constructor on the root device's extra-data
        /// parameters manager; either attribute stays null when the root is null.
        /// </summary>
        private const string WarningAttributePath = "MDL#Environment|CFG#DTMStatusBar|PRM#WarningMessage_Area|ATB#label.Text";

        private const string connectedAttributePath = "MDL#Environment|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value";
        /// <summary>
        /// Connection-status value that triggers flushing or dropping pending writes.
        /// </summary>
        private const string Disconnecting = "DISCONNECTING";

        private ParametersManager.Valorizations.Attributes.IAttribute warningMsgAttribute;
        private ParametersManager.Valorizations.Attributes.IAttribute ConnexionStatus;

        #endregion

        private readonly IDeviceBrick device;

        /// <summary>
        /// Root of the device tree; it holds the environment attributes and the protocols manager
        /// used for the write-permission check.
        /// </summary>
        private readonly IDeviceBrick systemDevice;

        /// <summary>
        /// Attribute giving each parameter's drive address. Parameters without it, or with address
        /// 0, are skipped when writing.
        /// </summary>
        private const string MB_ADDRESS_ATTRIBUTE = "mbAddress";

        private IAysncWriter<object[], List<IParameter>> asyncWriter;

        public FortisWriteParamInDriveV1(IDeviceBrick associatedDevice)
            : base(SERVICE_ID, associatedDevice)
        {
            device = associatedDevice;
            // Returns the device itself when it has no parent.
            systemDevice = GetSystemDevice(device);
            if (systemDevice != null)
            {
                warningMsgAttribute = systemDevice.ExtraDataParametersManager.GetAttribute(WarningAttributePath);
                ConnexionStatus = systemDevice.ExtraDataParametersManager.GetAttribute(connectedAttributePath);
            }

            if(asyncWriter == null)
            {
                // Method groups give the writer its retry, permission, status-bar and subscription
                // callbacks.
                asyncWriter = new AysncWriter<object[], List<IParameter>>(WriteParameters, CanWriteParameterToDrive, UpdateDtmWarningMessage, ConnectionStatusValueChanged);
            }
        }

        private static IDeviceBrick GetSystemDevice(IDeviceBrick deviceBrick)
        {
            IDeviceBrick rootDevice = deviceBrick;

            // Follows ParentDevice links to the top; the device with no parent is returned.
            while (rootDevice.ParentDevice != null)
            {
                rootDevice = rootDevice.ParentDevice;
            }

            return rootDevice;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            object[] returnValues = null;

            // Null arguments return null without writing anything.
            if (arguments == null)
            {
                return returnValues;
            }

            // With nothing pending, the write happens now. Otherwise the new request is queued
            // behind the earlier ones and the caller gets {true, null} at once.
            if (asyncWriter.PendingWriteMessageCount == 0)
            {
                returnValues = WriteParametersToDrive(arguments);
            }
            else
            {
                List<IParameter> parametersToWrite = GetParametersToWrite(arguments);

                returnValues = asyncWriter.WriteParametersToDrive(parametersToWrite);
            }

            return returnValues;
        }

        private object[] WriteParametersToDrive(object[] arguments)
        {
            bool returnValue = true;
            object[] returnObjects = new object[2];
            List<IParameter> parametersFailedToWrite = new List<IParameter>();

            try
            {
                // Writes happen only while the root device's Synchronized state reads YES;
                // otherwise both result slots stay null.
                ParametersManager.Valorizations.Attributes.Attribute isSynchronized = (EnumAttribute<uint>)systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value");
                if (isSynchronized.AsString() == "YES")
                {
                    // this function supports 3 kinds of parameters:
                    // - one parameter (IParameter)
                    // - multiple parameters (List<IParameter>)
                    // - one attribute anywhere within a parameter (IAttribute)
                    int argumentsLength = arguments.Length;

                    // returnValue is ANDed over every argument, so one failed write makes the
                    // overall result false. All arguments share one failure list, which is
                    // returned in slot 1.
                    for (int i = 0; i < argumentsLength; i++)
                    {
                        if (arguments[i] is IParameter)
                        {
                            returnValue &= WriteParameters(new List<IParameter>() { arguments[i] as IParameter }, parametersFailedToWrite);
                            returnObjects[0] = returnValue as object;
                            returnObjects[1] = parametersFailedToWrite as object;
                        }
                        else if (arguments[i] is List<IParameter>)
                        {
                            returnValue &= WriteParameters(arguments[i] as List<IParameter>, parametersFailedToWrite);
                            returnObjects[0] = returnValue as object;
                            returnObjects[1] = parametersFailedToWrite as object;
                        }
                        else if (arguments[i] is IAttribute)
                        {
                            // An attribute is written as the whole parameter that owns it.
                            // Attributes with no owning parameter are skipped and leave the result
                            // slots untouched.
                            IParameter param = GetParameter(arguments[i] as IAttribute);
                            if (param != null)
                            {
                                returnValue &= WriteParameters(new List<IParameter>() { param }, parametersFailedToWrite);
                                returnObjects[0] = returnValue as object;
                                returnObjects[1] = parametersFailedToWrite as object;
                            }
                        }
                    }
                }
            }
            catch(Exception)
            {
            }

            // Any exception ends the loop, and the array is returned with whatever results were
            // set before it, or with nulls.
            return returnObjects;
        }

        private List<IParameter> GetParametersToWrite(object[] arguments)
        {
            // Flattens the arguments into one list in argument order, accepting the same three
            // argument kinds as WriteParametersToDrive.
            List<IParameter> parametersToWrite = new List<IParameter>();
            int argumentsLength = arguments.Length;

            for (int i = 0; i < argumentsLength; i++)
            {
                if (arguments[i] is IParameter)
                {
                    IParameter param = arguments[i] as IParameter;
                    if (param != null)
                    {
                        parametersToWrite.Add(param);
                    }
                }
                else if (arguments[i] is List<IParameter>)
                {
                    List<IParameter> paramList = arguments[i] as List<IParameter>;
                    if (paramList != null)
                    {
                        parametersToWrite.AddRange(paramList);
                    }
                }
                else if (arguments[i] is IAttribute)
                {
                    IParameter param = GetParameter(arguments[i] as IAttribute);
                    if (param != null)
                    {
                        parametersToWrite.Add(param);
                    }
                }
            }

            return parametersToWrite;
        }

        private bool CanWriteParameterToDrive()
        {
            bool retVal = false;
            if (systemDevice != null)
            {
                // A missing protocols manager or a communication timeout means writing is not
                // allowed.
                if ((systemDevice.ProtocolsManager != null) && (!systemDevice.ProtocolsManager.IsInTimeout()))
                {
                    // Reads parameter 3206 from the root device; the reply must be {true,
                    // ReadParamResult[]} before it is checked further.
                    object[] retValsArrayFromGetDdata = systemDevice.ProtocolsManager.ExecuteCommunicationService("ReadParamsNonCons", new object[] { (ushort)3206 });

                    if (retValsArrayFromGetDdata != null)
                    {
                        if ((retValsArrayFromGetDdata.Length == 2) &&
                            (retValsArrayFromGetDdata[0]) is bool &&
                            ((bool)retValsArrayFromGetDdata[0] == true))
                        {
                            // retValsArrayFromGetDData[1] = ReadParamResult[]
                            ReadParamResult[] readResult = (ReadParamResult[])retValsArrayFromGetDdata[1];
                            if (readResult == null || readResult.Length == 0)
                            {
                                return false;
                            }

                            // Only bit 0 of the first value decides: 6 (bit 0 clear) allows
                            // writing, while 7 (bit 0 set) does not.
                            if ((readResult[0].value & 1) == 0)      //bit 0 0: remote terminal disable;  1 remote terminal enable
                            {
                                // the parameter is unlocked (read-write), so we're good to go
                                retVal = true;
                            }
                        }
                    }
                }
            }
            return retVal;
        }

        private void UpdateDtmWarningMessage(bool isWriteMessage)
        {
            if (warningMsgAttribute != null)
            {
                // Shows the write-in-progress text while the writer is active and clears it when
                // the writer becomes inactive.
                var msg = isWriteMessage ? Properties.Resources.WriteProgress : string.Empty;
                warningMsgAttribute.ChangeFrom(this, msg);
            }
        }

        private void ConnectionStatusValueChanged(bool subscribeEvent)
        {
            if (ConnexionStatus != null)
            {
                // Called with true on activation and false on deactivation, so the handler follows
                // the writer's active state.
                if (subscribeEvent)
                {
                    ConnexionStatus.ValueChanged += ConnexionStatus_ValueChanged;
                }
                else
                {
                    ConnexionStatus.ValueChanged -= ConnexionStatus_ValueChanged;
                }
            }
        }

        private void ConnexionStatus_ValueChanged(object sender, ParametersManager.Valorizations.Attributes.IAttribute attribute)
        {
            // Acts only on the DISCONNECTING value, and only when writes are waiting.
            if (asyncWriter.PendingWriteMessageCount > 0 && attribute.AsString().Equals(Disconnecting))
            {
                if (!device.ProtocolsManager.IsInTimeout())
                {
                    // Drains the queue synchronously for up to 3.5 s, then closes the writer.
                    asyncWriter.WritePendingParameters();
                }
                else
                {
                    // During a timeout nothing can be written, so pending requests are copied,
                    // discarded, and named in one error message.
                    List<List<IParameter>> paramsFailedToWrite = asyncWriter.GetPendingMessages();
                    asyncWriter.Close();
                    NotifyError(paramsFailedToWrite);
                }
            }
        }

        private IParameter GetParameter(IAttribute attr)
        {
            IParameter parent = null;

            // Walks up through Parent links from the attribute itself and returns the first
            // IParameter found, or null when the chain ends without one.
            IElement currentElement = attr;
            while (currentElement != null)
            {
                parent = currentElement as IParameter;
                if (parent != null)
                {
                    break;
                }
                currentElement = currentElement.Parent;
            }

            return parent;
        }

        /// <summary>
        /// Reports the save to the drive EEPROM as done.
        /// </summary>
        /// <returns>Always true.</returns>
        public bool SaveToEEPROM()
        {
            bool retVal = true;
            return retVal;
        }

        private bool WriteParameters(List<IParameter> parameters, List<IParameter> parametersFailedToWrite)
        {
            bool returnValue = false;
            // Maps each drive address to the first parameter seen with it, so that parameters
            // whose write failed can be named and rolled back.
            Dictionary<UInt16, IParameter> parmMappings = new Dictionary<UInt16, IParameter>();
            // Records the address of every encoded parameter in input order, duplicates included;
            // result codes are matched to this list by index.
            List<ushort> writingAddresses = new List<ushort>();

            // Failures of this write are queued for a retry and added to the caller's list.
            List<IParameter> failedParameters = new List<IParameter>();

            // During a communication timeout nothing is sent and false is returned.
            if (!device.ProtocolsManager.IsInTimeout())
            {
                Dictionary<UInt16, WriteParamArgs> mixedParmsToWrite = new Dictionary<ushort, WriteParamArgs>();

                foreach (IParameter parm in parameters)
                {
                    ParametersManager.Valorizations.Attributes.UInt16Attribute mbAttr
                        = parm.GetAttribute(MB_ADDRESS_ATTRIBUTE) as ParametersManager.Valorizations.Attributes.UInt16Attribute;
                    if (mbAttr != null)
                    {
                        UInt16 startAddress = mbAttr.Value;

                        if (startAddress != 0)
                        {
                            ParametersManager.Valorizations.Attributes.IAttribute valueAttr = parm.GetAttribute("Value");
                            if (valueAttr != null)
                            {
                                object persistedValue = valueAttr.AsObject();
                                if (persistedValue != null)
                                {
                                    //persistable object value to raw data for writing
                                    uint parmAsUint = 0;
                                    // ValueFromAttribute turns the attribute value into the raw
                                    // unsigned word to send.
                                    if (ValueFromAttribute(persistedValue, valueAttr, out parmAsUint))
                                    {
                                        //determine the type of the parm to write (16bit, 32 bit)
                                        eType paramType = eType.SingleByte;

                                        // Sets the size code: 16-bit attribute types give
                                        // DoubleByte, 32-bit ones give FourByte, and any other
                                        // type keeps SingleByte.
                                        if (valueAttr is UInt16Attribute ||
                                            valueAttr is Int16Attribute ||
                                            valueAttr is ParametersManager.Valorizations.Attributes.RegisterUInt16Attribute ||
                                            valueAttr is Int16MixedAttribute ||
                                            valueAttr is UInt16MixedAttribute)
                                        {
                                            paramType = eType.DoubleByte;
                                        }
                                        else if (valueAttr is UInt32Attribute ||
                                            valueAttr is Int32Attribute ||
                                            valueAttr is ParametersManager.Valorizations.Attributes.RegisterUInt32Attribute ||
                                            valueAttr is Int32MixedAttribute ||
                                            valueAttr is UInt32MixedAttribute)
                                        {
                                            paramType = eType.FourByte;
                                        }

                                        //create the values to write (mixed parms and normal parms)

                                        if (!mixedParmsToWrite.ContainsKey(startAddress))
                                        {
                                            // When two parameters share an address, the value of
                                            // the first one is the one written.
                                            mixedParmsToWrite.Add(startAddress,
                                                new WriteParamArgs()
                                                {
                                                    type = paramType,
                                                    value = (UInt32)parmAsUint
                                                }
                                            );
                                        }

                                        if (!parmMappings.ContainsKey(startAddress))
                                        {
                                            parmMappings.Add(startAddress, parm);
                                        }

                                        writingAddresses.Add(startAddress);
                                    }
                                }

                            }
                        }
                    }
                }

                if (mixedParmsToWrite.Count > 0)
                {
                    // Adds an extra EightByte entry with value 2 at CMI_PARM_ADD to every
                    // non-empty write request.
                    mixedParmsToWrite.Add(CMI_PARM_ADD, new WriteParamArgs
                    {
                        type = eType.EightByte, 
                        value = 0x0002
                    });

                    // All addresses go to the drive in one WriteParamsNonCons call. The reply must
                    // be {bool, eReadWriteParam[]} to be evaluated; otherwise returnValue stays
                    // false.
                    object[] retValsWriteParams = device.ProtocolsManager.ExecuteCommunicationService("WriteParamsNonCons", new object[] { mixedParmsToWrite });

                    string paramNameFailedToWrite = string.Empty;

                    if ((retValsWriteParams != null) &&
                        (retValsWriteParams.Length == 2) &&
                        (retValsWriteParams[0] is bool) &&
                        (retValsWriteParams[1] is eReadWriteParam[]))
                    {
                        // returnvalue contains the value...true or false
                        returnValue = (bool)retValsWriteParams[0];

                        // gets executed after param write...
                        // result codes of the writing
                        eReadWriteParam[] results = (eReadWriteParam[])retValsWriteParams[1];

                        StringBuilder failedParmsNameSb = new StringBuilder();

                        // foreach returned value --> only for failed ones...
                        for (int i = 0; i < results.Length && i < writingAddresses.Count; i++)
                        {
                            // The i-th result code is paired with writingAddresses[i], and the
                            // loop stops at the shorter of the two lists.
                            bool success = results[i] == eReadWriteParam.ok;
                            returnValue &= success;

                            if (!success && parmMappings.TryGetValue(writingAddresses[i], out IParameter parm))
                            {
                                failedParmsNameSb.Append(parm.Id + ", ");
                                failedParameters.Add(parm);
                                var parmValueAttr = parm.GetAttribute("Value");
                                if(parmValueAttr != null)
                                {
                                    // Resets the failed parameter's Value to its persisted value
                                    // through ChangeFrom.
                                    parmValueAttr.ChangeFrom(this, parmValueAttr.PersistedValueAsObject(), true);
                                }
                            }
                        }
                        paramNameFailedToWrite = failedParmsNameSb.ToString();

                        if (failedParameters.Count > 0)
                        {
                            // Failures go both to the caller's list and back into the async
                            // writer, which restarts its timer if idle. A timer-driven write that
                            // fails again is queued the same way, so retries repeat every 1200 ms.
                            parametersFailedToWrite?.AddRange(failedParameters);
                            // Failed parameters are queued for retry, and reported below; the
                            // retry timer starts through the async writer.
                            asyncWriter.WriteParametersToDrive(failedParameters);
                        }
                        else if(returnValue)
                        {
                            // Device configuration counters are updated only when every paired
                            // result code was ok and the service reported success.
                            DeviceConfigStateCounterUtility.UpdateDeviceConfigCounters(device, DeviceConfigStateCounterUtility.StateOperation.MODIFY_XFR);
                        }
                    }
                    if (systemDevice.Kernel != null && systemDevice != null)
                    {
                        // The error is shown only in diagnostic mode, and only when the link is
                        // not in timeout.
                        if (!returnValue && !device.ProtocolsManager.IsInTimeout() && systemDevice.Kernel.DtmMode == DtmMode.eDiagnostic)
                        {
                            if (!paramNameFailedToWrite.Equals(string.Empty))
                            {
                                paramNameFailedToWrite = paramNameFailedToWrite.Trim();
                                // Removes the trailing separator: for example, "P1, P2, " becomes
                                // "P1, P2," after Trim and then "P1, P2" after TrimEnd.
                                paramNameFailedToWrite = paramNameFailedToWrite.TrimEnd(new char[] { ',' });
                            }
                            kernel.ServicesManager.NotifyError(ErrorLevel.Error, Properties.Resources.COULD_NOT_WRITE_PARAMETER + " " +
                                paramNameFailedToWrite + " " + Properties.Resources.TO_DEVICE);
                        }
                    }
                }
            }

            return returnValue;
        }

        private void NotifyError(List<List<IParameter>> paramsFailedToWrite)
        {
            StringBuilder paramNameFailedToWrite = new StringBuilder();
            if(paramsFailedToWrite == null || paramsFailedToWrite.Count == 0)
            {
                return;
            }

            // Names every parameter of every pending request, in queue order, each followed by a
            // comma and a space.
            foreach(List<IParameter> writeParameters in paramsFailedToWrite)
            {
                foreach(IParameter parameter in writeParameters)
                {
                    paramNameFailedToWrite.Append(parameter.Id + ", ");
                }
            }

            // Trims the trailing separator the same way as WriteParameters, replacing the
            // builder's contents with the trimmed text.
            if (!paramNameFailedToWrite.ToString().Equals(string.Empty))
            {
                string trimmedNames = paramNameFailedToWrite.ToString().Trim();
                trimmedNames = trimmedNames.TrimEnd(new char[] { ',' });
                paramNameFailedToWrite.Clear();
                paramNameFailedToWrite.Append(trimmedNames);
            }

            if (!string.IsNullOrEmpty(paramNameFailedToWrite.ToString()))
            {
                kernel.ServicesManager.NotifyError(ErrorLevel.Error, Properties.Resources.COULD_NOT_WRITE_PARAMETER + " " +
                    paramNameFailedToWrite + " " + Properties.Resources.TO_DEVICE);
            }
        }

        private bool ValueFromAttribute(object persistedValue, ParametersManager.Valorizations.Attributes.IAttribute attribute, out UInt32 writeValue)
        {
            bool retVal = false;

            // Signed 16-bit values are sent as their two's-complement bit pattern; for example, -1
            // becomes 0xFFFF (65535).
            if (attribute is ParametersManager.Valorizations.Attributes.Int16Attribute)
            {
                writeValue = (UInt16)((ParametersManager.Valorizations.Attributes.Int16Attribute)attribute).Value;
                retVal = true;
            }
            else if (attribute is ParametersManager.Valorizations.Attributes.Int32Attribute)
            {
                // Signed 32-bit values follow the same rule; -1 becomes 0xFFFFFFFF.
                writeValue = (UInt32)((ParametersManager.Valorizations.Attributes.Int32Attribute)attribute).Value;
                retVal = true;
            }
            else if (attribute is ParametersManager.Valorizations.Attributes.Mixed.Int16MixedAttribute)
            {
                int signedValue;
                // Mixed attributes are parsed from the persisted value's text. Text that does not
                // parse gives 0, and -2 is sent as 0xFFFE.
                int.TryParse(persistedValue.ToString(), out signedValue);
                writeValue = (UInt16)signedValue;
                retVal = true;
            }
            else if (attribute is ParametersManager.Valorizations.Attributes.Mixed.Int32MixedAttribute)
            {
                int signedValue;
                int.TryParse(persistedValue.ToString(), out signedValue);
                writeValue = (UInt32)signedValue;
                retVal = true;
            }
            else
            {
                // All other attributes parse the text as unsigned. Text that does not parse, such
                // as "-1" or "1.5", gives 0.
                UInt32.TryParse(persistedValue.ToString(), out writeValue);
                retVal = true;
            }

            // Every branch sets retVal to true, so the caller's check always passes.
            return retVal;
        }
    }
}
