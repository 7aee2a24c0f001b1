/*
 * Polls a drive for the state of its digital I/O, DO outputs, relays and analog I/O, and writes
 * the decoded results into attributes of parameters in the device model's RAM configuration.
 * BeforeRun builds lookup tables from subclass hooks. It first maps parameter ids to the index
 * bytes the drive uses, then maps indexes back to parameters for the Low, High and Default active
 * levels, and it also registers the active-level entries and the list of objects to poll. Each
 * DoOneStep refreshes a monitoring parameter group through an update group, rereads the active
 * levels, then reads each listed object through the parent device's protocols manager and decodes
 * its byte records. The update group and the reconnection flag are shared by DoOneStep and
 * AfterRun under one lock, and AfterRun disconnects the group and clears the tables.
 */
using DriveTransportServices.DriveTransportTypes;
using Operate.MonitoringServices;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Architecture;
using System.Collections.Generic;
using System;
using System.Text;
using System.Globalization;
using CommonDtmShared.Utilities;
namespace CommonDtmServices.Operate
{
    /// <summary>
    /// Subclasses supply the device specifics through virtual hooks: index mappings, active levels,
    /// polled objects and code converters. The base versions of those hooks are empty or return
    /// null, while the object ids, bit positions and group name have default values here.
    /// </summary>
    public class DtmOperateMonitoringService : OperateMonitoringService
    {
        private const ushort StatusIndex = 0;
        private const ushort ResultIndex = 1;
        private const ushort ObjectResLength = 2;
        private const ushort ObjectReadObjectResLength = 1;
        /// <summary>
        /// Service ids passed to the protocols manager's ExecuteCommunicationService: ReadObjects
        /// is sent one object id, ReadParamsNonCons one or more parameter addresses.
        /// </summary>
        private const string ReadObjectsActionId = "ReadObjects";
        private const string ReadParamsNonConsService = "ReadParamsNonCons";
        /// <summary>
        /// Configuration whose parameters receive the decoded values and provide the mbAddress
        /// attributes.
        /// </summary>
        private const string RamConfigurationName = "RAM";
        /// <summary>
        /// Values of RelayIOStatusDataModel.LiStatus; GetAssociatedParameterBasedOnLiType picks the
        /// High, Low or Default index mapping with them, and any other value maps nothing.
        /// </summary>
        private const string LiStatusHigh = "High";
        private const string LiStatusLow = "Low";
        private const string LiStatusDefault = "Default";

        /// <summary>
        /// Parameter id to the index byte the drive uses in its records; filled by AddIOMappingData
        /// and read by the three mapping builders, so it must be complete before they run.
        /// </summary>
        private IDictionary<string, int> ioMappingId = new Dictionary<string, int>();
        /// <summary>
        /// Index to parameter for Default records and for every analog record, built from
        /// IOParametersGroup and all its subgroups.
        /// </summary>
        private IDictionary<int, OperateIO> operateIoMapping = new Dictionary<int, OperateIO>();
        /// <summary>
        /// Keyed by parameter id; each value carries the active level and the mbAddress found in
        /// BeforeRun.
        /// </summary>
        private IDictionary<string, CommonDtmShared.Utilities.IOActiveLevel> ioActiveLevelMap = new Dictionary<string, CommonDtmShared.Utilities.IOActiveLevel>();
        /// <summary>
        /// Objects polled on each step, filled only through AddRelayIOStatusData.
        /// </summary>
        private List<RelayIOStatusDataModel> lstRelayStatusData = new List<RelayIOStatusDataModel>();

        /// <summary>
        /// Index to parameter for Low and High records, built from the groups named by
        /// OperateIOLowParameters and OperateIOLIHighParameters; a mapping stays empty when its
        /// name is empty.
        /// </summary>
        private IDictionary<int, OperateIO> operateIOLowMapping = new Dictionary<int, OperateIO>();
        private IDictionary<int, OperateIO> operateIOHighMapping = new Dictionary<int, OperateIO>();
        /// <summary>
        /// Parent of the owner; every drive read in this class goes through its ProtocolsManager,
        /// while the owner's own manager serves the update group.
        /// </summary>
        protected readonly RENLAVO.SysDev.Architecture.IDeviceBrick systemDeviceBrick;
        /// <summary>
        /// Objects with this id or OidRelayStatus are decoded by UpdateDoStatusInModel and left out
        /// of the analog pass; other ids go to the digital or analog decoder.
        /// </summary>
        protected virtual short OidDoStatus
        {
            get
            {
                return 561;
            }
        }

        protected virtual short OidRelayStatus
        {
            get
            {
                return 577;
            }
        }

        /// <summary>
        /// Bit positions inside the OL1R value that IsActivated tests for DO1 and DO2.
        /// </summary>
        protected virtual int Ol1RBit8
        {
            get
            {
                return 8;
            }
        }

        protected virtual int Ol1RBit9
        {
            get
            {
                return 9;
            }
        }
        /// <summary>
        /// Empty by default, which leaves the Low mapping empty, so every Low record maps to no
        /// parameter and is skipped.
        /// </summary>
        protected virtual string OperateIOLowParameters 
        {
            get
            {
                return "";
            }
        }

        protected virtual string OperateIOLIHighParameters
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Root group scanned recursively to build the Default mapping.
        /// </summary>
        protected virtual string IOParametersGroup
        {
            get
            {
                return "MyDashboard_IOAssignment";
            }
        }

        protected readonly IModel deviceModel;
        private readonly IParametersManagerPort devicePm;
        private readonly RENLAVO.ProtMgr.Architecture.IProtocolsManagerPort protocolsManager;
        private readonly RENLAVO.SysDev.Architecture.IDeviceBrick currentDevice;
        /// <summary>
        /// Guards updateGroup between UploadParameters and AfterRun; it is created only when the
        /// constructor receives an owner.
        /// </summary>
        private readonly object lockObject;

        /// <summary>
        /// Created lazily on the first UploadParameters call, so an AfterRun before any step throws
        /// on it and returns false.
        /// </summary>
        private CommonDtmServices.Update.UpdateGroup updateGroup;
        /// <summary>
        /// Set by BeforeRun and by a NeedReConnect step result; UploadParameters connects the
        /// update group once and then resets it.
        /// </summary>
        private bool needConnection;

        /// <summary>
        /// mbAddress of OL1R read in BeforeRun; 0 when the parameter or attribute is absent, which
        /// turns off the OL1R read in UpdateDoStatusInModel.
        /// </summary>
        private short ol1rAddress;

        private IGroup currentMonitoringGroup;

        /// <summary>
        /// With a null owner every field stays null, lockObject included, so BeforeRun throws at
        /// deviceModel.GetGroup and returns false.
        /// </summary>
        public DtmOperateMonitoringService(RENLAVO.SysDev.Architecture.IDeviceBrick serviceOwner) : base(serviceOwner)
        {
            currentDevice = serviceOwner;
            if (currentDevice != null)
            {
                systemDeviceBrick = currentDevice.ParentDevice;
                devicePm = currentDevice.ParametersManager;
                protocolsManager = currentDevice.ProtocolsManager;
                needConnection = false;
                lockObject = new object();

                // Null when there is no parameters manager; code that later dereferences
                // deviceModel then throws into the nearest catch.
                deviceModel = devicePm?.GetModel("DeviceParameters");

                ChangeWaitTime(1000);
            }
        }

        /// <summary>
        /// The order matters: ioMappingId must be filled before the three index mappings that key
        /// on it, and the active-level map before its addresses are read. Any exception stops the
        /// sequence, leaves needConnection false and returns false, and tables already filled are
        /// kept.
        /// </summary>
        public override bool BeforeRun(params object[] arguments)
        {
            bool outOfDosService = false;
            try
            {
                PopulateIoMappingDictionary();
                PopulateIoActiveLevelDict();
                PopulateRelayIOStatusModel();
                PopulateOperateIOLowParametersDictionary();
                PopulateOperateIOLIHighParametersDictionary();
                PopulateIoParametersDictionary(IOParametersGroup);
                ReadIoActiveLevelParamAddress();
                ol1rAddress = ReadParamMbuAddress("OL1R");
                // Makes the first UploadParameters call connect the update group.
                needConnection = true;
                outOfDosService = true;
            }
            catch (Exception)
            {

            }

            return outOfDosService;
        }

        /// <summary>
        /// High counterpart of the Low builder below; when two parameters share one index, the
        /// first one met is kept.
        /// </summary>
        private void PopulateOperateIOLIHighParametersDictionary()
        {
            if (!string.IsNullOrEmpty(OperateIOLIHighParameters))
            {
                IGroup parameterGroup = deviceModel?.GetGroup(OperateIOLIHighParameters);
                if (parameterGroup != null && ioMappingId != null)
                {
                    foreach (IParameter param in parameterGroup.GetParameters())
                    {
                        if (ioMappingId.ContainsKey(param.Id) && !operateIOHighMapping.ContainsKey(ioMappingId[param.Id]))
                        {
                            operateIOHighMapping.Add(ioMappingId[param.Id], new OperateIO(param.Id, param.Path));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the Low mapping from the group named by OperateIOLowParameters; nothing happens
        /// when the name is empty or the group is missing.
        /// </summary>
        private void PopulateOperateIOLowParametersDictionary()
        {
            if (!string.IsNullOrEmpty(OperateIOLowParameters))
            {
                IGroup parameterGroup = deviceModel?.GetGroup(OperateIOLowParameters);
                if (parameterGroup != null && ioMappingId != null)
                {
                    foreach (IParameter param in parameterGroup.GetParameters())
                    {
                        // Example: with ioMappingId["DI3"] = 3, parameter DI3 is entered under key
                        // 3, and a later parameter also mapped to 3 is ignored.
                        if (ioMappingId.ContainsKey(param.Id) && !operateIOLowMapping.ContainsKey(ioMappingId[param.Id]))
                        {
                            operateIOLowMapping.Add(ioMappingId[param.Id], new OperateIO(param.Id, param.Path));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hook for subclasses to register polled objects with AddRelayIOStatusData; BeforeRun
        /// calls it after the active-level hook.
        /// </summary>
        protected virtual void PopulateRelayIOStatusModel()
        {
        }

        /// <summary>
        /// An entry equal by the model's Equals to one already listed is not added again;
        /// exceptions are swallowed.
        /// </summary>
        protected void AddRelayIOStatusData(RelayIOStatusDataModel relayIOStatusDataModel)
        {
            try
            {
                if (!lstRelayStatusData.Contains(relayIOStatusDataModel))
                {
                    lstRelayStatusData.Add(relayIOStatusDataModel);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Under the lock, empties and disconnects the update group, then clears the Default and
        /// High index mappings. The returned array holds a single bool, false when any step threw.
        /// </summary>
        public override object[] AfterRun(bool interrupted, params object[] arguments)
        {
            bool outOfDosService = false;
            try
            {
                lock (lockObject)
                {
                    updateGroup.ClearAllParams();
                    updateGroup.Disconnect();
                }
                operateIoMapping.Clear();
                operateIOHighMapping.Clear();
                outOfDosService = true;
            }
            catch (Exception)
            {

            }
            return new object[] { outOfDosService };
        }

        /// <summary>
        /// Order: refresh the monitoring group, reread the active levels that UpdateDoStatusInModel
        /// compares against, then decode the digital and analog objects. The first exception ends
        /// the step, and the remaining reads wait for the next call.
        /// </summary>
        protected override void DoOneStep()
        {
            try
            {
                UploadParameters();
                ReadIoActiveLevelValues();
                ReadDioRelayStatus(lstRelayStatusData);
                // The two passes walk the same object list: the digital pass skips the analog
                // entries, the analog pass the digital and DO/relay entries.
                ReadAnalogIoStatus(lstRelayStatusData);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Looks the group up by its full element path on every call and returns its parameters, or
        /// null when the group is missing or the lookup throws; UploadParameters treats null as
        /// nothing to read.
        /// </summary>
        protected override IList<IParameter> GetUploadParameters()
        {

            IList<IParameter> currentMonitoringParameters = null;
            try
            {
                currentMonitoringGroup = devicePm?.GetElement("MDL#DeviceParameters|GRP#OperateMonitoringCurrentParameters") as IGroup;
                currentMonitoringParameters = currentMonitoringGroup?.GetParameters();
            }
            catch (Exception)
            {

            }
            return currentMonitoringParameters;
        }

        /// <summary>
        /// Hook for subclasses to register parameter ids and their record indexes with
        /// AddIOMappingData; it must run before the mappings are built, as BeforeRun does.
        /// </summary>
        protected virtual void PopulateIoMappingDictionary()
        {
        }


        /// <summary>
        /// Insert or overwrite: registering the same id twice keeps the last index.
        /// </summary>
        protected void AddIOMappingData(string mappingID, int value)
        {

            try
            {
                int existingValue;
                if (!ioMappingId.TryGetValue(mappingID, out existingValue))
                {
                    ioMappingId.Add(mappingID, value);
                }
                else
                {
                    ioMappingId[mappingID] = value;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Hook for subclasses to register active-level entries with AddIoActiveLevelData.
        /// </summary>
        protected virtual void PopulateIoActiveLevelDict()
        {
        }

        /// <summary>
        /// Insert or overwrite by key. The key is the parameter id that UpdateDoStatusInModel looks
        /// up, while the value's own ID names the parameter whose mbAddress is read.
        /// </summary>
        protected void AddIoActiveLevelData(string mappingID, CommonDtmShared.Utilities.IOActiveLevel value)
        {
            try
            {
                IOActiveLevel existingValue;
                if (!ioActiveLevelMap.TryGetValue(mappingID, out existingValue))
                {
                    ioActiveLevelMap.Add(mappingID, value);
                }
                else
                {
                    ioActiveLevelMap[mappingID] = value;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs under the lock so AfterRun cannot disconnect the group in the middle of an update.
        /// The enumerator is handed to Fill at its current position, and the loop goes on until
        /// MoveNext returns false, clearing the group before each fill.
        /// </summary>
        private void UploadParameters()
        {
            lock (lockObject)
            {
                if (updateGroup == null)
                {
                    updateGroup = new CommonDtmServices.Update.UpdateReadGroup(protocolsManager, currentDevice);
                }
                else
                {
                    updateGroup.ClearAllParams();
                }

                IEnumerator<IParameter> enumerator = GetUploadParameters()?.GetEnumerator();
                while (enumerator != null && enumerator.MoveNext())
                {
                    updateGroup.ClearAllParams();
                    updateGroup.Fill(enumerator);

                    if (needConnection)
                    {
                        updateGroup.Connect();
                        // Reset reconnection flag
                        needConnection = false;
                    }

                    // Call cyclic update step
                    CommonDtmServices.Update.RefreshResult continueReadEeprom = updateGroup.PerformOnUpdateStep();

                    // A NeedReConnect result makes the next pass, or the next step, connect first.
                    if (continueReadEeprom == CommonDtmServices.Update.RefreshResult.NeedReConnect)
                    {
                        needConnection = true;
                    }

                }
            }
        }

        /// <summary>
        /// Length must drop to 0 first because Capacity may not be set below Length; setting both
        /// empties the builder and releases its buffer.
        /// </summary>
        private void Clear(StringBuilder value)
        {
            value.Length = 0;
            value.Capacity = 0;
        }

        /// <summary>
        /// For each entry except those coded CSA or PSA, reads its object. When the reply's first
        /// element is true and it carries bytes, DO and relay objects go to UpdateDoStatusInModel
        /// and the rest to UpdateDioRelayInModel. A null or unsuccessful reply skips only that
        /// entry.
        /// </summary>
        private void ReadDioRelayStatus(List<RelayIOStatusDataModel> lstRelayStatusData)
        {
            foreach (RelayIOStatusDataModel relayIOData in lstRelayStatusData)
            {
                if (relayIOData.EnumerationCode == "CSA" || relayIOData.EnumerationCode == "PSA")
                {
                    continue;
                }
                object[] result = ExecuteCommunicationService(relayIOData.BitId, ReadObjectsActionId);

                // Test results
                if ((result != null) && (result.Length >= 2) && (result[0] is bool) && ((bool)result[0]))
                {
                    byte[] dioBytes = ReadDriveTransportObject(result);

                    // Compute data if it is OK
                    if (dioBytes != null)
                    {
                        if (relayIOData.BitId.Equals(OidDoStatus) || relayIOData.BitId.Equals(OidRelayStatus))
                        {
                            UpdateDoStatusInModel(relayIOData.BitId, dioBytes, relayIOData.EnumerationCode, relayIOData.LiStatus);
                        }
                        else
                        {
                            UpdateDioRelayInModel(dioBytes, relayIOData.EnumerationCode, relayIOData.LiStatus);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads each remaining entry the same way as ReadDioRelayStatus and passes the bytes with
        /// the entry's code to UpdateAnalogIoInModel; LiStatus plays no part here.
        /// </summary>
        private void ReadAnalogIoStatus(List<RelayIOStatusDataModel> lstAnalogIoData)
        {
            foreach (RelayIOStatusDataModel relayIOData in lstRelayStatusData)
            {
                if (relayIOData.EnumerationCode == "CSL" || relayIOData.EnumerationCode == "PSL" ||
                    relayIOData.BitId.Equals(OidDoStatus) || relayIOData.BitId.Equals(OidRelayStatus))
                {
                    continue;
                }
                object[] result = ExecuteCommunicationService(relayIOData.BitId, ReadObjectsActionId);
                // Test results
                if ((result != null) && (result.Length >= 2) && (result[0] is bool) && ((bool)result[0]))
                {
                    byte[] analogBytes = ReadDriveTransportObject(result);
                    // Compute data if it is OK
                    if (analogBytes != null)
                    {
                        UpdateAnalogIoInModel(analogBytes, relayIOData.EnumerationCode);
                    }
                }
            }
        }

        /// <summary>
        /// Reads one parameter by address through ReadParamsNonCons and returns the first result's
        /// value. On a null, failed or empty reply it returns false and leaves value at 0.
        /// </summary>
        protected bool ReadParameter(short paramAddress, out uint value)
        {
            bool outOfDosService = false;
            value = 0;

            object[] result = ExecuteCommunicationService(paramAddress, ReadParamsNonConsService);
            // Test results
            if ((result != null) && (result.Length >= 2) && (result[0] is bool) && ((bool)result[0]))
            {
                ReadParamResult[] paramValues = result[1] as ReadParamResult[];
                // Test results
                if ((paramValues != null) && (paramValues != null) && (paramValues.Length >= 1))
                {
                    value = paramValues[0].value;
                    outOfDosService = true;
                }
            }

            return outOfDosService;
        }

        /// <summary>
        /// Returns null, just as a failed reply would, when the parent device has no protocols
        /// manager or reports a timeout, so callers need only one null test for both cases.
        /// </summary>
        private object[] ExecuteCommunicationService(short objectId, string serviceId)
        {
            // Get drive and drive transport state
            RENLAVO.SysDev.Architecture.IDeviceBrick drive = systemDeviceBrick;
            if ((drive.ProtocolsManager == null) || (drive.ProtocolsManager.IsInTimeout()))
            {
                return null;
            }

            object[] result = drive.ProtocolsManager.ExecuteCommunicationService(serviceId, new object[] { objectId });
            return result;
        }

        /// <summary>
        /// Takes the raw bytes of the first ReadObjectResult in res[1]; returns null when res[1] is
        /// not such an array or is empty. Callers have already checked that res has at least two
        /// elements.
        /// </summary>
        private byte[] ReadDriveTransportObject(object[] res)
        {
            byte[] dataSizeAsByteArray = null;
            ReadObjectResult[] dataObjectsAssigned = res[1] as ReadObjectResult[];
            if ((dataObjectsAssigned != null) && (dataObjectsAssigned != null) && (dataObjectsAssigned.Length >= 1))
            {
                dataSizeAsByteArray = dataObjectsAssigned[0].value;
            }
            return dataSizeAsByteArray;
        }

        /// <summary>
        /// Byte 0 is the record count, followed by records of [index][k][k big-endian 16-bit
        /// assignments][status], 3 + 2k bytes each. Example {2, 5,1,0,7,1, 6,2,0,3,0,4,0}: record
        /// one has index 5, assignment 7 and status 1, and record two has index 6, assignments 3
        /// and 4 and status 0. Each mapped parameter receives its AssignedValues text and an
        /// Activated flag taken from the status byte.
        /// </summary>
        private void UpdateDioRelayInModel(byte[] dIOBytes, string enumerationCode, string typeOfLi)
        {
            int sizeOfDioData = dIOBytes[0];
            int sizeOfIndex = 1;
            int sizeOfEachDIData = 0;
            int sizeOfEachAssignment = 0;
            string assignedValue = string.Empty;
            string assignedCode = string.Empty;
            StringBuilder assignedValues = new StringBuilder();

            sizeOfEachDIData += sizeOfIndex;
            for (int index = 0; index < sizeOfDioData; ++index)
            {
                int recordStart = sizeOfEachDIData;
                // The index byte selects the parameter through the mapping named by LiStatus;
                // mapping keys above 255 can never match.
                OperateIO aioParameterId = GetAssociatedParameterBasedOnLiType(dIOBytes[sizeOfEachDIData], typeOfLi);
                // When the index has no mapped parameter, the record is skipped by its layout at
                // the end of the loop, so the following records stay in step.
                if (aioParameterId != null && !string.IsNullOrEmpty(aioParameterId.ID))
                {
                    IParameter dioParameter = deviceModel.GetConfiguration(RamConfigurationName).GetParameter(aioParameterId.ID);
                    if (dioParameter != null)
                    {
                        IEnumerableAttribute dIoValueAttrib = dioParameter.GetAttribute("Value") as IEnumerableAttribute;
                        IAttribute dIoAssignedValueAttrib = dioParameter.GetAttribute("AssignedValues");
                        IAttribute dIoActivatedAttrib = dioParameter.GetAttribute("Activated");
                        sizeOfEachDIData++;
                        int assignedValueTypeCount = dIOBytes[sizeOfEachDIData];
                        sizeOfEachDIData++;
                        for (int assignmentIndex = 0; assignmentIndex < assignedValueTypeCount; assignmentIndex++)
                        {
                            // The bytes are swapped before BitConverter so that on a little-endian
                            // host the first byte is the high one: 0x01 0x2C gives 300 and 0xFF
                            // 0xFE gives -2.
                            int assignmentValue = BitConverter.ToInt16(new byte[] { dIOBytes[sizeOfEachDIData + sizeOfEachAssignment + 1],
                                                                                      dIOBytes[sizeOfEachDIData + sizeOfEachAssignment] }, 0);
                            assignedCode = GetAssignedCode(enumerationCode, assignmentValue);

                            if (dIoValueAttrib != null)
                            {
                                assignedValue = dIoValueAttrib.GetDisplayedValueFromCode(assignedCode);
                            }
                            // With more than one assignment, every entry including the last ends
                            // in " | ", for example "A(3) | B(4) | "; a single assignment gives
                            // "A(7)".
                            if (assignedValueTypeCount > 1)
                            {
                                assignedValues.Append(assignedValue + "(" + assignedCode + ")" + " | ");
                            }
                            else
                            {
                                assignedValues.Append(assignedValue + "(" + assignedCode + ")");
                            }
                            sizeOfEachAssignment += 2;
                        }
                        sizeOfEachAssignment = 0;
                        if (dIoAssignedValueAttrib != null)
                        {
                            dIoAssignedValueAttrib.ChangeFrom(this, assignedValues);
                        }
                        Clear(assignedValues);
                        sizeOfEachDIData += (2 * (assignedValueTypeCount));

                        // Any non-zero status byte counts as active.
                        bool valueActivated = Convert.ToBoolean(dIOBytes[sizeOfEachDIData]);

                        // Low records invert the flag, so status 1 sets Activated to false.
                        if (typeOfLi == LiStatusLow)
                        {
                            valueActivated = !(valueActivated);
                        }
                        if (dIoActivatedAttrib != null)
                        {
                            dIoActivatedAttrib.ChangeFrom(this, valueActivated);
                        }
                    }
                }
                // The next start is recordStart + 3 + 2k, taken from the record's own header; for
                // the example, 1 + 2 + 2 + 1 = 6 and then 6 + 2 + 4 + 1 = 13.
                sizeOfEachDIData = recordStart + 2 + (2 * dIOBytes[recordStart + 1]) + 1;
            }
        }

        /// <summary>
        /// Byte 0 is the record count, and each record is [index][k][2k assignment bytes][value
        /// high][value low][signed][position][unit length L][L unit characters], 7 + 2k + L bytes
        /// long. For a record whose parameter is found, CalculateSizeOfData moves the shared offset
        /// forward.
        /// </summary>
        private void UpdateAnalogIoInModel(byte[] analogBytes, string enumerationCode)
        {
            int sizeOfAnalogData = analogBytes[0];
            int sizeOfIndex = 1;
            int sizeOfEachDiData = 0;
            int sizeOfEachAssignment = 0;
            string assignedValue = string.Empty;
            string assignedCode = string.Empty;
            StringBuilder assignedValues = new StringBuilder();
            StringBuilder unitLabel = new StringBuilder();

            sizeOfEachDiData += sizeOfIndex;
            for (int groupIndex = 0; groupIndex < sizeOfAnalogData; ++groupIndex)
            {
                int recordStart = sizeOfEachDiData;
                // Analog records are looked up only in the Default mapping, whatever LiStatus the
                // list entry carries. As with the digital data, an unmapped index is skipped by
                // its layout at the end of the loop.
                if (operateIoMapping.TryGetValue(analogBytes[sizeOfEachDiData], out OperateIO aioParameterId) && !string.IsNullOrEmpty(aioParameterId.ID))
                {
                    IParameter aioParameter = deviceModel?.GetConfiguration(RamConfigurationName).GetParameter(aioParameterId.ID);
                    CalculateSizeOfData(aioParameter, ref sizeOfEachDiData, analogBytes, sizeOfEachAssignment, enumerationCode, assignedCode, aioParameterId, assignedValue, assignedValues, unitLabel);
                }
                // The offset is unchanged when the index is unmapped or the parameter is missing,
                // and the header then gives the skip: valueStart = start + 2 + 2k and next =
                // valueStart + 5 + L. With start 1, k 1 and L 1, valueStart is 5 and the next
                // record starts at 11.
                if (sizeOfEachDiData == recordStart)
                {
                    int valueStart = recordStart + 2 + (2 * analogBytes[recordStart + 1]);
                    sizeOfEachDiData = valueStart + 5 + analogBytes[valueStart + 4];
                }
            }
        }
        
        /// <summary>
        /// Writes the AssignedValues text the same way the digital decoder does. If the parameter
        /// has an AnalogValue attribute, it also writes the scaled value followed by the unit text
        /// and moves the offset past them. The string arguments are copies, so changes to them stay
        /// local. Example record 3,1,0,2,0xFF,0x38,1,1,1,'V': the value 0xFF38 read as signed is
        /// -200, position 1 makes it -20, and the attribute gets "-20V".
        /// </summary>
        private void CalculateSizeOfData(IParameter aioParameter, ref int sizeOfEachDiData, byte[] analogBytes, int sizeOfEachAssignment, string enumerationCode, string assignedCode, OperateIO aioParameterId, string displayedValue, StringBuilder assignedValues, StringBuilder unitLabel)
        {
            if (aioParameter != null)
            {
                IEnumerableAttribute aioValueAttrib = aioParameter.GetAttribute("Value") as IEnumerableAttribute;
                IAttribute aioAssignedValueAttrib = aioParameter.GetAttribute("AssignedValues");
                IAttribute aioAnalogValueAttrib = aioParameter.GetAttribute("AnalogValue");
                sizeOfEachDiData++;
                int assignedValueTypeCount = analogBytes[sizeOfEachDiData];
                sizeOfEachDiData++;
                for (int assignmentIndex = 0; assignmentIndex < assignedValueTypeCount; assignmentIndex++)
                {
                    int assignmentValue = BitConverter.ToInt16(new byte[] { analogBytes[sizeOfEachDiData + sizeOfEachAssignment + 1],
                                                                            analogBytes[sizeOfEachDiData + sizeOfEachAssignment] }, 0);
                    assignedCode = GetAssignedCode(enumerationCode, assignmentValue);

                    if (aioValueAttrib != null)
                    {
                        displayedValue = aioValueAttrib.GetDisplayedValueFromCode(assignedCode);
                    }
                    if (assignedValueTypeCount > 1)
                    {
                        assignedValues.Append(displayedValue + "(" + assignedCode + ")" + " | ");
                    }
                    else
                    {
                        assignedValues.Append(displayedValue + "(" + assignedCode + ")");
                    }
                    sizeOfEachAssignment += 2;
                }
                sizeOfEachAssignment = 0;
                if (aioAssignedValueAttrib != null)
                {
                    aioAssignedValueAttrib.ChangeFrom(this, assignedValues);
                }
                Clear(assignedValues);
                sizeOfEachDiData += 2 * (assignedValueTypeCount);

                if (aioAnalogValueAttrib != null)
                {
                    double value = DataSigning(analogBytes, ref sizeOfEachDiData);
                    sizeOfEachDiData++;
                    byte unitLabelCount = analogBytes[sizeOfEachDiData];
                    sizeOfEachDiData++;
                    for (int count = 0; count < unitLabelCount; count++)
                    {
                        // Each unit byte becomes the char with the same code, so bytes above 127
                        // map to Latin-1 code points.
                        char ch = Convert.ToChar(analogBytes[sizeOfEachDiData + count]);
                        unitLabel.Append(ch);
                    }
                    // InvariantCulture keeps a dot as the decimal separator, for example "12.5V",
                    // whatever the host culture.
                    string analogValueWUnit = value.ToString(CultureInfo.InvariantCulture) + unitLabel?.ToString();
                    Clear(unitLabel);

                    aioAnalogValueAttrib.ChangeFrom(this, analogValueWUnit);
                    sizeOfEachDiData += unitLabelCount;
                }
            }
        }

        /// <summary>
        /// Dispatches on the object's code to the matching converter hook and returns its text. An
        /// unknown code gives an empty string, and so does a hook that returns null, because
        /// ToString on null throws into the catch.
        /// </summary>
        protected virtual string GetAssignedCode(string enumerationCode, int assignmentValue)
        {
            string assignedValue = string.Empty;
            try
            {
                switch (enumerationCode)
                {
                    case "CSA":
                        assignedValue = GetCSACode(assignmentValue).ToString();
                        break;
                    case "PSA":
                        assignedValue = GetPSACode(assignmentValue).ToString();
                        break;
                    case "CSL":
                        assignedValue = GetCSLCode(assignmentValue).ToString();
                        break;
                    case "PSL":
                        assignedValue = GetPSLCode(assignmentValue).ToString();
                        break;
                }
            }
            catch (Exception)
            {

            }
            return assignedValue;
        }


        /// <summary>
        /// Reads a big-endian 16-bit value, a signed flag and a decimal position from the offset
        /// on, leaving the offset on the position byte (start + 3) for the caller to step past. A
        /// signed value reinterprets the bits: 0xFF38 is 65336 unsigned but -200 signed, and
        /// position 1 then gives -20.0.
        /// </summary>
        private double DataSigning(byte[] analogBytes, ref int sizeOfEachDiData)
        {
            //Aquired Value
            UInt16 analogValue = BitConverter.ToUInt16(new byte[] { analogBytes[sizeOfEachDiData + 1],
                                                                    analogBytes[sizeOfEachDiData] }, 0);
            sizeOfEachDiData = sizeOfEachDiData + 2;
            //isSigned
            bool isSigned = Convert.ToBoolean(analogBytes[sizeOfEachDiData]);
            sizeOfEachDiData = sizeOfEachDiData + 1;
            //Position 
            byte position = analogBytes[sizeOfEachDiData];
            double unsignedValue;
            if (isSigned)//in case of Mathematical signed value
            {
                int value = (short)analogValue;
                unsignedValue = ConvertToDouble(value, position);
            }
            else
            {
                unsignedValue = ConvertToDouble(analogValue, position);
            }

            return unsignedValue;
        }

        /// <summary>
        /// Uses the same record layout as UpdateDioRelayInModel, but assignment codes always go
        /// through GetPSLCode, whose null result makes ToString throw out of this method. Activated
        /// comes from the active-level data; LiStatus only selects the mapping.
        /// </summary>
        private void UpdateDoStatusInModel(short objectId, byte[] dIoBytes, string enumerationCode, string typeOfLi)
        {

            int sizeOfDioData = dIoBytes[0];
            int sizeOfIndex = 1;
            int sizeOfEachDIData = 0;
            int sizeOfEachAssignment = 0;
            string assignedValue = string.Empty;
            bool ol1RReadStatus = false;
            uint ol1RValue = 0;

            StringBuilder assignedValues = new StringBuilder();

            sizeOfEachDIData += sizeOfIndex;
            //We only do this for DO assignment status, to know the active level of a relay
            if (objectId == OidDoStatus && ol1rAddress != 0)
                ol1RReadStatus = ReadParameter(ol1rAddress, out ol1RValue);

            for (int relayIndex = 0; relayIndex < sizeOfDioData; ++relayIndex)
            {
                int recordStart = sizeOfEachDIData;
                OperateIO doParameter = GetAssociatedParameterBasedOnLiType(dIoBytes[sizeOfEachDIData], typeOfLi);
                if (doParameter != null && (!string.IsNullOrEmpty(doParameter.ID)))
                {
                    IParameter dioParameter = deviceModel.GetConfiguration(RamConfigurationName).GetParameter(doParameter.ID);
                    if (dioParameter != null)
                    {
                        IEnumerableAttribute dIoValueAttrib = dioParameter.GetAttribute("Value") as IEnumerableAttribute;
                        IAttribute dIoAssignedValueAttrib = dioParameter.GetAttribute("AssignedValues");
                        IAttribute dIoActivatedAttrib = dioParameter.GetAttribute("Activated");
                        sizeOfEachDIData++;
                        int assignedValueTypeCount = dIoBytes[sizeOfEachDIData];
                        sizeOfEachDIData++;

                        for (int assignmentIndex = 0; assignmentIndex < assignedValueTypeCount; assignmentIndex++)
                        {
                            int assignmentValue = BitConverter.ToInt16(new byte[] { dIoBytes[sizeOfEachDIData + sizeOfEachAssignment + 1],
                                                                                   dIoBytes[sizeOfEachDIData + sizeOfEachAssignment]}, 0);
                            string assignedCode = GetPSLCode(assignmentValue).ToString();

                            if (dIoValueAttrib != null)
                            {
                                assignedValue = dIoValueAttrib.GetDisplayedValueFromCode(assignedCode);
                            }
                            if (assignedValueTypeCount > 1)
                            {
                                assignedValues.Append(assignedValue + "(" + assignedCode + ")" + " | ");
                            }
                            else
                            {
                                assignedValues.Append(assignedValue + "(" + assignedCode + ")");
                            }
                            sizeOfEachAssignment += 2;
                        }
                        sizeOfEachAssignment = 0;
                        if (dIoAssignedValueAttrib != null)
                        {
                            dIoAssignedValueAttrib.ChangeFrom(this, assignedValues);
                        }
                        Clear(assignedValues);
                        sizeOfEachDIData += (2 * assignedValueTypeCount);

                        bool valueActivated = Convert.ToBoolean(dIoBytes[sizeOfEachDIData]);
                        // For ids with active-level data, the status bit is first replaced by the
                        // OL1R bit when OL1R was read, and Activated then becomes (ActiveLevel ==
                        // bit). Example: DO1 with OL1R 0x0100 has bit 8 set, so Activated is true
                        // when ActiveLevel is true and false when it is false.
                        if (ioActiveLevelMap.ContainsKey(doParameter.ID))
                        {
                            if (ol1RReadStatus)
                                valueActivated = IsActivated(doParameter.ID, ol1RValue);
                            valueActivated = ioActiveLevelMap[doParameter.ID].ActiveLevel == valueActivated ? true : false;
                        }

                        if (dIoActivatedAttrib != null)
                        {
                            dIoActivatedAttrib.ChangeFrom(this, valueActivated);
                        }
                    }
                }
                sizeOfEachDIData = recordStart + 2 + (2 * dIoBytes[recordStart + 1]) + 1;
            }

        }

        /// <summary>
        /// Tests bit Ol1RBit8 of the OL1R value for DO1 and Ol1RBit9 for DO2, and returns false for
        /// any other id; OL1R 0x0300 sets both bits.
        /// </summary>
        protected virtual bool IsActivated(string diParameterId, uint ol1RValue)
        {
            bool isActivated = false;
            try
            {
                switch (diParameterId)
                {
                    case "DO1":
                        isActivated = ((ol1RValue >> Ol1RBit8) & 1) == 1;
                        break;

                    case "DO2":
                        isActivated = ((ol1RValue >> Ol1RBit9) & 1) == 1;
                        break;
                }
            }
            catch (Exception)
            {
            }

            return isActivated;
        }

        /// <summary>
        /// The position gives the number of decimals in the raw integer: 1, 2 or 3 divide by 10,
        /// 100 or 1000, so 1234 at position 2 becomes 12.34; any other position leaves the value
        /// unchanged.
        /// </summary>
        private double ConvertToDouble(object value, byte position)
        {
            double convertTodouble;
            double unsignedValue = Convert.ToDouble(value);
            switch (position)
            {
                case 1:
                    convertTodouble = unsignedValue / 10;
                    break;
                case 2:
                    convertTodouble = unsignedValue / 100;
                    break;
                case 3:
                    convertTodouble = unsignedValue / 1000;
                    break;
                default:
                    convertTodouble = unsignedValue;
                    break;
            }
            return convertTodouble;
        }

        /// <summary>
        /// For each active-level entry, parses the displayed mbAddress of the RAM parameter named
        /// by the entry's ID as a short. A missing parameter or attribute, or text that does not
        /// parse, leaves Address unchanged.
        /// </summary>
        private void ReadIoActiveLevelParamAddress()
        {  
            IConfiguration ramConfig = deviceModel.GetConfiguration(RamConfigurationName);
            if (ramConfig != null)
            {
                foreach (KeyValuePair<string, CommonDtmShared.Utilities.IOActiveLevel> ioActiveLevelPair in ioActiveLevelMap)
                {
                    IAttribute ioAttribute = ramConfig.GetParameter(ioActiveLevelPair.Value.ID)?.GetAttribute("mbAddress");

                    if (ioAttribute != null)
                    {
                        if (short.TryParse(ioAttribute.AsDisplayedValue(), out short address))
                        {
                            ioActiveLevelPair.Value.Address = address;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects the non-zero addresses and reads them, then walks the same unmodified
        /// dictionary again in the same enumeration order, so index i matches the i-th address. A
        /// result code of 0 accepts the value, and a value of 0 makes ActiveLevel true. Returns
        /// true whenever there was at least one address to read.
        /// </summary>
        private bool ReadIoActiveLevelValues()
        {
            List<short> addressToRead = new List<short>();
            bool commsOk = false;

            foreach (KeyValuePair<string, CommonDtmShared.Utilities.IOActiveLevel> ioActiveLevelPair in ioActiveLevelMap)
            {
                if (ioActiveLevelPair.Value.Address != 0)
                {
                    addressToRead.Add(ioActiveLevelPair.Value.Address);
                }
            }
            ReadParamResult[] paramValues = ReadNonConsParameters(addressToRead);
            if (paramValues != null && paramValues.Length != 0)
            {
                int index = 0;
                foreach (KeyValuePair<string, CommonDtmShared.Utilities.IOActiveLevel> ioActiveLevelPair in ioActiveLevelMap)
                {
                    if (ioActiveLevelPair.Value.Address != 0)
                    {
                        if (paramValues[index].result == 0)
                            ioActiveLevelPair.Value.ActiveLevel = (paramValues[index].value == 0);
                        index++;
                    }
                }
                commsOk = true;
            }

            return commsOk;
        }

        /// <summary>
        /// Returns 0 also when the attribute exists but is not a UInt16Attribute; otherwise it
        /// returns its Value cast to short.
        /// </summary>
        private short ReadParamMbuAddress(string paramId)
        {
            short mbAddress = 0;

            // A missing parameter gives an address of 0.
            UInt16Attribute ioAttribute = deviceModel.GetConfiguration(RamConfigurationName)?.GetParameter(paramId)?.GetAttribute("mbAddress") as UInt16Attribute;

            if (ioAttribute != null)
            {
                mbAddress = (short)ioAttribute.Value;
            }

            return mbAddress;
        }

        /// <summary>
        /// Converter hooks from a 16-bit assignment value to a code object; the base versions
        /// return null, which GetAssignedCode turns into an empty string.
        /// </summary>
        protected virtual object GetCSLCode(int cslCode)
        {
            return null;
        }

        protected virtual object GetPSLCode(int pslCode)
        {
            return null;
        }

        protected virtual object GetCSACode(int csaCode)
        {
            return null;
        }

        protected virtual object GetPSACode(int psaCode)
        {
            return null;
        }

        /// <summary>
        /// The byte widens to an int key; an unknown LiStatus or an unmapped index returns null,
        /// and the caller skips the record.
        /// </summary>
        private OperateIO GetAssociatedParameterBasedOnLiType(byte byteValue, string typeOfLi)
        {
            OperateIO aioParameterId = null;
            switch (typeOfLi)
            {
                case LiStatusLow:
                    operateIOLowMapping?.TryGetValue(byteValue, out aioParameterId);
                    break;
                case LiStatusHigh:
                    operateIOHighMapping?.TryGetValue(byteValue, out aioParameterId);
                    break;
                case LiStatusDefault:
                    operateIoMapping?.TryGetValue(byteValue, out aioParameterId);
                    break;
                default:
                    break;
            }
            return aioParameterId;
        }

        /// <summary>
        /// Reads the addresses in slices of at most 7 and copies each slice's results into res at
        /// the slice's starting index. A slice is copied only when its reply succeeds with exactly
        /// as many results as addresses. Example: 10 addresses give slices 0–6 and 7–9, copied at 0
        /// and 7. Returns null for an empty list.
        /// </summary>
        private ReadParamResult[] ReadNonConsParameters(List<short> addresses)
        {
            ReadParamResult[] res = null;

            if (addresses.Count > 0)
            {
                object[] result = null;
                int addrIndex = 0;
                int sliceIndex = 0;

                res = new ReadParamResult[addresses.Count];

                do
                {
                    int sliceCount = 0;
                    List<short> slice = new List<short>();

                    do
                    {
                        slice.Add(addresses[addrIndex]);
                        addrIndex++;
                        sliceCount++;
                    } while (sliceCount < 7 && addrIndex < addresses.Count);

                    // Each address is passed to the service as a boxed short argument.
                    object[] arguments = Array.ConvertAll(slice.ToArray(), obj => (object)obj);

                    if (systemDeviceBrick.ProtocolsManager != null && !systemDeviceBrick.ProtocolsManager.IsInTimeout())
                        result = systemDeviceBrick.ProtocolsManager.ExecuteCommunicationService(ReadParamsNonConsService, arguments);

                    if ((result != null) && (result.Length == 2) && (result[0] is bool))
                    {
                        bool success = (bool)result[0];
                        if (success)
                        {
                            ReadParamResult[] paramValues = result[1] as ReadParamResult[];
                            if (paramValues != null)
                            {
                                ReadParamResult[] paramOut = paramValues as ReadParamResult[];
                                if ((paramOut != null) && paramOut.Length == slice.Count)
                                {
                                    Array.Copy(paramOut, 0, res, sliceIndex, paramOut.Length);
                                }
                            }
                        }
                    }

                    sliceIndex = addrIndex;
                } while (addrIndex < addresses.Count);

            }

            return res;
        }

        /// <summary>
        /// Enters each parameter of the group under its index, keeping the first one met, then
        /// recurses into every subgroup, which is looked up again by its Id in the model; a missing
        /// group adds nothing.
        /// </summary>
        private void PopulateIoParametersDictionary(string groupName)
        {
            IGroup deviceGroup = deviceModel.GetGroup(groupName);
            if (deviceGroup != null)
            {
                foreach (IParameter param in deviceGroup.GetParameters())
                {
                    if (ioMappingId.ContainsKey(param.Id) && !operateIoMapping.ContainsKey(ioMappingId[param.Id]))
                    {
                        operateIoMapping.Add(ioMappingId[param.Id], new OperateIO(param.Id, param.Path));
                    }
                }

                foreach (IGroup subGroup in deviceGroup.GetSubgroups())
                {
                    PopulateIoParametersDictionary(subGroup.Id);
                }

            }
        }
    }
}
