/*
 * Polls a device's IO status and writes what it decodes into the RAM configuration of the device
 * parameter model: assigned function codes as text, activated states, and analog readings with
 * units. The constructor fills two fixed maps. One maps IO parameter ids to the byte ids the
 * device uses; the other maps outputs to their active-level parameters. BeforeRun links byte ids
 * to the IO parameters present in the assignment group, resolves parameter addresses and asks for
 * a connection. Each DoOneStep uploads the monitoring group through an update group, refreshes
 * active levels, then reads six status objects and decodes their byte buffers. AfterRun clears and
 * disconnects the update group under the same lock that UploadParameters holds.
 */
using System;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using RENLAVO.SysDev.Architecture;
using RENLAVO.ProtMgr.Architecture;
using Operate.MonitoringServices;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Parameters;
using DriveTransportServices.DriveTransportTypes;
using AtsBasicServicesCommon.Utilities;

namespace AtsBasicServicesCommon.Operate
{
	/// <summary>
    /// Provides monitoring for ATS Basic Operate 
    /// </summary>
    public class AtsBasicOperateMonitoringService : OperateMonitoringService
    {
        /// <summary>
        /// Positions in the object array returned by the communication services. The success flag
        /// sits at 0 and the result array at 1, so a usable reply needs at least two elements.
        /// </summary>
        private const ushort StatusIndex = 0;
        private const ushort ResultIndex = 1;
        private const ushort ObjectResLength = 2;
        /// <summary>
        /// Minimum number of entries in a result array; only the first entry is ever used.
        /// </summary>
        private const ushort ObjectReadObjectResLength = 1;
        /// <summary>
        /// ReadDioRelayStatus sends these two object ids to UpdateDoStatusInModel instead of the
        /// plain digital decoder.
        /// </summary>
        private const short OidDoStatus = 561;  // 0x231
        private const short OidRelayStatus = 577;  // 0x241
        /// <summary>
        /// Service ids passed to the protocols manager: one reads a whole object buffer by id, the
        /// other reads parameter values by address.
        /// </summary>
        private const string ReadObjectsActionId = "ReadObjects";
        private const string ReadParamsNonConsService = "ReadParamsNonCons";
        private const string RamConfigurationName = "RAM";
        /// <summary>
        /// Accepted values of typeOfLi. All three allow the byte-id lookup; Low also inverts the
        /// decoded state in UpdateDioRelayInModel.
        /// </summary>
        private const string LiStatusHigh = "High";
        private const string LiStatusLow = "Low";
        private const string LiStatusDefault = "Default";

        /// <summary>
        /// Direct object and parameter reads go through the parent device's protocols manager,
        /// while the owner's own protocolsManager backs the update group.
        /// </summary>
        private readonly IDeviceBrick systemDeviceBrick;
        private readonly IParametersManagerPort devicePm;
        private readonly IModel deviceModel;
        private readonly IProtocolsManagerPort protocolsManager;
        /// <summary>
        /// Fixed map from IO parameter id to the id byte that leads that IO's entry in status
        /// buffers; filled once by the constructor.
        /// </summary>
        private IDictionary<string, int> ioMappingId = new Dictionary<string, int>();
        /// <summary>
        /// Byte id to OperateIO for the IO parameters found in the assignment group. BeforeRun
        /// fills it, AfterRun clears it, and decoders use it to match buffer entries; an id missing
        /// here is skipped.
        /// </summary>
        private IDictionary<int, OperateIO> operateIoMapping = new Dictionary<int, OperateIO>();
        /// <summary>
        /// Output id to its active-level parameter. Addresses are resolved in BeforeRun,
        /// ActiveLevel is refreshed each step, and the output decoder compares decoded states
        /// against it.
        /// </summary>
        private IDictionary<string, IOActiveLevel> ioActiveLevelMap = new Dictionary<string, IOActiveLevel>();
        private readonly IDeviceBrick currentDevice;
        /// <summary>
        /// Serializes use of updateGroup between a step's upload and AfterRun's disconnect.
        /// </summary>
        private readonly object mutex;
        /// <summary>
        /// Created on the first upload and reused by later steps and runs.
        /// </summary>
        private UpdateGroup updateGroup;
        /// <summary>
        /// Set by BeforeRun and by a NeedReConnect result, so that the next upload pass connects
        /// the update group before its update step.
        /// </summary>
        private bool needConnection;
        /// <summary>
        /// Address of the OL1R parameter, or 0 when it could not be resolved. When nonzero, the
        /// output decoder reads it and takes the DO1 and DO2 states from its bits.
        /// </summary>
        private short ol1rAddress;
        private IGroup currentMonitoringGroup;

        public AtsBasicOperateMonitoringService(IDeviceBrick serviceOwner)
            : base(serviceOwner)
        {
            currentDevice = serviceOwner;

            // All setup depends on the owner; with a null owner every field here, the lock
            // included, stays null.
            if(currentDevice != null)
            {
                systemDeviceBrick = currentDevice.ParentDevice;
                devicePm = currentDevice.ParametersManager;
                protocolsManager = currentDevice.ProtocolsManager;
                needConnection = false;
                mutex = new object();
                // deviceModel stays null when the owner has no parameters manager.
                deviceModel = devicePm?.GetModel("DeviceParameters");
                ChangeWaitTime(1000);
                // The fixed maps are filled once per instance rather than per run, because
                // PopulateIoMappingDictionary uses Dictionary.Add, which throws on a repeated key.
                PopulateIoMappingDictionary();
                PopulateIoActiveLevelDict();
            }
        }

        public override bool BeforeRun(params object[] arguments)
        {
            // Returns false if any step throws; results of steps that ran before the exception are
            // kept, and needConnection is left unchanged.
            var res = false;

            try
            {
               // Get IO Parameters from model
                PopulateIoParametersDictionary("MyDashboard_IOAssignment");
                // Must run after the constructor has filled ioActiveLevelMap, since it only
                // resolves addresses for entries already in that map.
                ReadIoActiveLevelParamAddress();
                ol1rAddress = ReadParamMbuAddress("OL1R");
                // Makes the first UploadParameters pass of this run connect the update group.
                needConnection = true;
                res = true;
            }
            catch (Exception)
            {
                //S.E.R
            }
            return res;
        }

        public override object[] AfterRun(bool interrupted, params object[] arguments)
        {
            // If no step has run yet, updateGroup is null: the call inside the lock throws, res
            // stays false and operateIoMapping is not cleared.
            var res = false;

            try
            {
                lock (mutex)
                {
                    updateGroup.ClearAllParams();
                    updateGroup.Disconnect();
                }
                // Emptying the byte-id map makes the next BeforeRun rebuild it from the assignment
                // group as it is then.
                operateIoMapping.Clear();
                res = true;
            }
            catch (Exception)
            {
                //S.E.R
            }
            return new object[] { res };
        }

        /// <summary>
        /// The upload comes first. Active levels are refreshed before the two output-status reads
        /// that compare against them. An exception skips the remaining reads until the next step.
        /// </summary>
        protected override void DoOneStep()
        {
            try
            {
                UploadParameters();
                ReadIoActiveLevelValues();
                // The same object decoding is done twice with High and Low; Low inverts each
                // decoded state before it is written.
                ReadDioRelayStatus(545, "CSL", LiStatusHigh);
                ReadDioRelayStatus(553, "CSL", LiStatusLow);
                ReadAnalogIoStatus(513, "CSA");
                // These two reads route to UpdateDoStatusInModel, which applies the active levels
                // read above and, for OidDoStatus, the OL1R bits.
                ReadDioRelayStatus(OidRelayStatus, "PSL", LiStatusDefault);
                ReadDioRelayStatus(OidDoStatus, "PSL", LiStatusDefault);
                ReadAnalogIoStatus(529, "PSA");
            }
            catch (Exception)
            {
				//S.E.R
            }
        }

        protected override IList<IParameter> GetUploadParameters()
        {
            // Stays null when there is no parameters manager, the element is not an IGroup, or the
            // lookup throws; UploadParameters then skips its loop.
            IList<IParameter> uploadParameters = null;
            try
            {
                // The group is looked up by full path on every call and the result is cached in
                // currentMonitoringGroup.
                currentMonitoringGroup = devicePm?.GetElement("MDL#DeviceParameters|GRP#OperateMonitoringCurrentParameters") as IGroup;
                uploadParameters = currentMonitoringGroup?.GetParameters();
            }
            catch (Exception)
            {
                //S.E.R
            }

            return uploadParameters;
        }

        /// <summary>
        /// Populates IO mapping dictionary.
        /// </summary>
        private void PopulateIoMappingDictionary()
        {
                // Keys are the parameter ids searched for in the assignment group. Values are the
                // id bytes that PopulateIoParametersDictionary turns into keys of
                // operateIoMapping.
                ioMappingId.Add("L1A", 30);
                ioMappingId.Add("L2A", 31);
                ioMappingId.Add("L3A", 32);
                ioMappingId.Add("L4A", 33);
                ioMappingId.Add("AI1A", 0);
                ioMappingId.Add("AO1", 15);
                ioMappingId.Add("R1", 70);
                ioMappingId.Add("R2", 71);
                ioMappingId.Add("R3", 72);
                ioMappingId.Add("DO1", 20);
                ioMappingId.Add("DO2", 21);
        }

        /// <summary>
        /// Populate IO's active level values
        /// </summary>
        private void PopulateIoActiveLevelDict()
        {
            // Only these outputs take part in active-level handling. Each entry names the
            // parameter whose mbAddress gives the address read each step.
            ioActiveLevelMap.Add("R1", new IOActiveLevel("R1S", true));
            ioActiveLevelMap.Add("R2", new IOActiveLevel("R2S", true));
            ioActiveLevelMap.Add("R3", new IOActiveLevel("R3S", true));
            ioActiveLevelMap.Add("DO1", new IOActiveLevel("DO1S", true));
            ioActiveLevelMap.Add("DO2", new IOActiveLevel("DO2S", true));
        }

        /// <summary>
        /// Upload all parameters in update group, this function call 
        /// when after set"MyDashboard_IOAssignment" Parameters in RAM.
        /// </summary>
        private void UploadParameters()
        {
            lock (mutex)
            {
                // Created on first use; otherwise emptied so that parameters from the previous
                // step are not refreshed again.
                if(updateGroup == null)
                {
                    updateGroup = new UpdateReadGroup(protocolsManager, currentDevice);
                }
                else
                {
                    updateGroup.ClearAllParams();
                }
                
                // A null list gives a null enumerator, and the loop below does not run.
                var uploadParameters = GetUploadParameters()?.GetEnumerator();

                // Each pass clears the group and hands Fill the enumerator itself. How many
                // parameters one pass takes depends on Fill, and the loop repeats while MoveNext
                // still finds one.
                while(uploadParameters != null && uploadParameters.MoveNext())
                {
                    updateGroup.ClearAllParams();
                    updateGroup.Fill(uploadParameters);

                    // Connect happens at most once per request; the flag is reset right away so
                    // later passes reuse the connection.
                    if(needConnection)
                    {
                        updateGroup.Connect();
                        needConnection = false;
                    }

                    var operationResult = updateGroup.PerformOnUpdateStep();

                    // Reconnection is not tried here; the flag makes the next pass or the next
                    // step connect first.
                    if (operationResult == RefreshResult.NeedReConnect)
                    {
                        needConnection = true;
                    }
                }
            }
        }

        private void Clear(StringBuilder value)
        {
            // Both length and capacity are reset so the builder, reused for every entry, starts
            // empty for the next one.
            value.Length = 0;
            value.Capacity = 0;
        }

        /// <summary>
        /// Reads the digital io and relay status.
        /// </summary>
        /// <param name="objectId">The object identifier.</param>
        /// <param name="enumerationCode">The enumeration code.</param>
        /// <param name="typeOfLi">The type of li make decition which active list</param>
        private void ReadDioRelayStatus(short objectId, string enumerationCode, string typeOfLi)
        {
            // Nothing is updated when the service returns null (no protocols manager or timed
            // out), the reply is too short, its status is false, or it carries no buffer.
            var res = ExecuteCommunicationService(objectId, ReadObjectsActionId);

            if (res != null && res.Length >= ObjectResLength && res[StatusIndex] is bool && (bool)res[StatusIndex])
            {
                var diRelayBuffer = ReadDriveTransportObject(res);
                if (diRelayBuffer != null)
                {
                    // The two output object ids need the OL1R bits and active levels, so they get
                    // the output decoder; other ids get the plain digital decoder.
                    if (objectId.Equals(OidDoStatus) || objectId.Equals(OidRelayStatus))
                    {
                        UpdateDoStatusInModel(objectId, diRelayBuffer, enumerationCode, typeOfLi);
                    }
                    else
                    {
                        UpdateDioRelayInModel(diRelayBuffer, enumerationCode, typeOfLi);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the analog io status.
        /// </summary>
        /// <param name="objectId">The object identifier.</param>
        /// <param name="enumerationCode">The enumeration code.</param>
        private void ReadAnalogIoStatus(short objectId, string enumerationCode)
        {
            // Same reply checks as ReadDioRelayStatus; analog buffers also carry a value and unit
            // block after each entry's codes.
            var res = ExecuteCommunicationService(objectId, ReadObjectsActionId);

            if (res != null && res.Length >= ObjectResLength && res[StatusIndex] is bool && (bool)res[StatusIndex])
            {
                var analogBytes = ReadDriveTransportObject(res);
                if (analogBytes != null)
                {
                    UpdateAnalogIoInModel(analogBytes, enumerationCode);
                }
            }
        }

        private bool ReadParameter(short paramAddress, out uint value)
        {
            bool res = false;
            value = 0;
            // Reads a single address with the non-consecutive parameter service; value stays 0 and
            // the result false on a null, short or unsuccessful reply.
            var serviceReturn = ExecuteCommunicationService(paramAddress, ReadParamsNonConsService);

            if (serviceReturn != null && serviceReturn.Length >= ObjectResLength && serviceReturn[StatusIndex] is bool && (bool)serviceReturn[StatusIndex])
            {
                // This is a direct cast, so a result of another type throws, and that ends the
                // current step in DoOneStep's catch.
                ReadParamResult[] readParamResults = (ReadParamResult[])serviceReturn[ResultIndex];
                if (readParamResults != null && readParamResults.Length >= ObjectReadObjectResLength)
                {
                    value = readParamResults[0].value;
                    res = true;
                }
            }
            return res;
        }

        private object[] ExecuteCommunicationService(short objectId, string serviceId)
        {
            // Returns null without calling when the parent's protocols manager is missing or
            // reports a timeout; callers treat null as nothing to update.
            if (systemDeviceBrick.ProtocolsManager == null || systemDeviceBrick.ProtocolsManager.IsInTimeout())
            {
                return null;
            }

            // The id is boxed into a one-element argument array for the service.
            return systemDeviceBrick.ProtocolsManager.ExecuteCommunicationService(serviceId, new object[] { objectId });
        }

        private byte[] ReadDriveTransportObject(object[] res)
        {
            byte[] objBuffer = null;
            // An 'as' cast, so a result of another type yields a null buffer rather than an
            // exception; callers have already checked the reply length.
            ReadObjectResult[] readObjResults = res[ResultIndex] as ReadObjectResult[];

            if (readObjResults != null && readObjResults != null && readObjResults.Length >= ObjectReadObjectResLength)
            {
                objBuffer = readObjResults[0].value;
            }
            return objBuffer;
        }

        private void UpdateDioRelayInModel(byte[] dIOBytes, string enumerationCode, string typeOfLi)
        {
            // Buffer layout as decoded: byte 0 holds the entry count. Each entry is an id byte, a
            // code count n, n two-byte high-first codes and one state byte, so 3 + 2n bytes.
            // Example: [1, id, 2, 0,5, 0,7, 1] writes "X(5) | Y(7) | " to AssignedValues, where X
            // and Y are displayed texts, and sets Activated true (false for Low).
            Int32 numberOfDI = dIOBytes[0];
            int sizeOfIO = 1;
            int sizeOfEachDiData = 0;
            int sizeOfEachAssignment = 0;
            string assignedCode = string.Empty;
            string displayedValue = string.Empty;

            StringBuilder assignedValues = new StringBuilder();

            // Moves past the count byte; all offsets below are absolute indices into the buffer.
            sizeOfEachDiData = sizeOfEachDiData + sizeOfIO;

            // An entry whose id has no mapping or no RAM parameter is stepped over using its
            // assignment count, so the next pass starts at the following id byte.
            for (int index = 0; index < numberOfDI; index++)
            {
                var entryStart = sizeOfEachDiData;
                var operateIo = GetAssociatedParameterBasedOnLiType(dIOBytes[sizeOfEachDiData], typeOfLi);

                if (operateIo != null && !string.IsNullOrEmpty(operateIo.ID))
                {
                    // Values are written into the RAM configuration's parameter with the same id
                    // as the IO.
                    IParameter diuParameter = this.deviceModel.GetConfiguration(RamConfigurationName).GetParameter(operateIo.ID);

                    if (diuParameter != null)
                    {
                         //Reading and updating parameter
                        IEnumerableAttribute value = diuParameter.GetAttribute("Value") as IEnumerableAttribute;
                        IAttribute assignedAttribute = diuParameter.GetAttribute("AssignedValues");
                        IAttribute activatedAttribute = diuParameter.GetAttribute("Activated");

                        sizeOfEachDiData = sizeOfEachDiData + sizeOfIO;

                        Int32 assignedSize = dIOBytes[sizeOfEachDiData];
                        sizeOfEachDiData = sizeOfEachDiData + 1;
                        for (int subIndex = 0; subIndex < assignedSize; subIndex++)
                        {
                            // The two bytes are swapped before BitConverter so that a
                            // high-byte-first pair reads correctly on a little-endian host: bytes
                            // 0x01, 0x02 give 258.
                            var displayAssigned = BitConverter.ToInt16(new byte[] { dIOBytes[sizeOfEachDiData + sizeOfEachAssignment + 1], dIOBytes[sizeOfEachDiData + sizeOfEachAssignment] }, 0);

                            // Only CSL and PSL are decoded here, which are the only codes
                            // DoOneStep passes to this method.
                            switch (enumerationCode)
                            {
                                case "CSL":
                                    assignedCode = GetCSLCode(displayAssigned).ToString();
                                    break;
                                case "PSL":
                                    assignedCode = GetPSLCode(displayAssigned).ToString();
                                    break;
                            }

                            // If Value is not an IEnumerableAttribute, displayedValue keeps the
                            // text from the previous code.
                            if (value != null)
                            {
                                displayedValue = value.GetDisplayedValueFromCode(assignedCode); 
                            }

                            string rightBracket = ")";
                            string separator = " | ";
                            string leftBracket = "(";

                            // With more than one code, every code gets the " | " separator,
                            // including the last one; a single code gets none.
                            if (assignedSize > 1)
                            {
                                assignedValues.Append(displayedValue + leftBracket + assignedCode + rightBracket + separator);
                            }
                            else
                            {
                                assignedValues.Append(displayedValue + leftBracket + assignedCode + rightBracket);
                            }

                            // sizeOfEachAssignment is relative to the start of the code block; the
                            // main offset jumps past the whole block afterwards.
                            sizeOfEachAssignment = sizeOfEachAssignment + 2;
                        }

                        sizeOfEachAssignment = 0;
                        //Updating Assigned Values
                        if(assignedAttribute != null)
                        {
                            assignedAttribute.ChangeFrom(this, assignedValues);
                        }
                        Clear(assignedValues);

                        // Skips the 2n code bytes, landing on the state byte.
                        sizeOfEachDiData = sizeOfEachDiData + 2*assignedSize;

                        // Any nonzero state byte counts as active.
                        var valueToSet = Convert.ToBoolean(dIOBytes[sizeOfEachDiData]);

                        //Inverting only for LOW
                        if(typeOfLi == LiStatusLow)
                        {
                            valueToSet = !valueToSet;
                        }

                        if (activatedAttribute != null)
                        {
                            activatedAttribute.ChangeFrom(this, valueToSet);
                        }

                        // Moves past the state byte, so the offset now points at the next entry's
                        // id byte.
                        sizeOfEachDiData = sizeOfEachDiData + sizeOfIO;
                    }
                }

                // An entry that was not decoded (unknown id, empty ID or no RAM parameter) leaves
                // the offset unmoved. The offset then jumps by the entry's size, taken from its
                // count byte: an entry at 5 with count 2 moves it to 12.
                if (sizeOfEachDiData == entryStart)
                {
                    sizeOfEachDiData = entryStart + 3 + 2 * dIOBytes[entryStart + 1];
                }
            }
        }

        private void UpdateAnalogIoInModel(byte[] analogBytes, string enumerationCode)
        {
            // Analog entry layout: id byte, code count n, n high-first codes, then a value block.
            // The block holds two value bytes (high first), a sign byte, a decimal-places byte, a
            // unit length u and u unit characters, so 7 + 2n + u bytes.
            Int32 numberOfAI = analogBytes[0];
            int sizeOfIO = 1;
            int sizeOfEachDiData = 0;
            int sizeOfEachAssignment = 0;
            string assignedCode = string.Empty;
            string displayedValue = string.Empty;

            StringBuilder assignedValues  = new StringBuilder();
            StringBuilder unitLabel = new StringBuilder();

            sizeOfEachDiData = sizeOfEachDiData + sizeOfIO;

            for (int index = 0; index < numberOfAI; index++)
            {
                var entryStart = sizeOfEachDiData;
                OperateIO operateIo;

                // As with digital entries, an id that maps to no parameter is stepped over whole,
                // value block included.
                if (operateIoMapping.TryGetValue(analogBytes[sizeOfEachDiData], out operateIo) 
                    && !string.IsNullOrEmpty(operateIo.ID))
                {
                    IParameter aioParameter = deviceModel?.GetConfiguration(RamConfigurationName).GetParameter(operateIo.ID);

                    CalculateSizeOfData(aioParameter, ref sizeOfEachDiData, analogBytes, sizeOfEachAssignment, enumerationCode, 
                                              assignedCode, operateIo, displayedValue, assignedValues, unitLabel);
                }

                if (sizeOfEachDiData == entryStart)
                {
                    // Skip example: an entry at 1 with one code has its code block end at 5, and a
                    // unit length of 2 at index 9 moves the offset to 12.
                    int codesEnd = entryStart + 2 + 2 * analogBytes[entryStart + 1];
                    sizeOfEachDiData = codesEnd + 5 + analogBytes[codesEnd + 4];
                }
            }
        }

        /// <summary>
        /// Decodes one analog entry starting at its id byte and advances the shared offset by ref.
        /// sizeOfEachAssignment, assignedCode and displayedValue are copies, so changes to them
        /// stay local. The two builders belong to the caller and are emptied after use. A null
        /// parameter leaves the offset unmoved, so the caller's skip applies.
        /// </summary>
        private void CalculateSizeOfData(IParameter aioParameter, ref int sizeOfEachDiData, byte[] analogBytes, int sizeOfEachAssignment,
                                         string enumerationCode, string assignedCode, OperateIO aioParameterId, 
                                         string displayedValue, StringBuilder assignedValues, StringBuilder unitLabel)
        {
            if (aioParameter != null)
            {
                //Reading and updating parameter
                IEnumerableAttribute value = aioParameter.GetAttribute("Value") as IEnumerableAttribute;
                IAttribute assignedAttribute = aioParameter.GetAttribute("AssignedValues");
                IAttribute analogValueAttribute = aioParameter.GetAttribute("AnalogValue");

                // Moves past the id byte to the code count.
                sizeOfEachDiData = sizeOfEachDiData + 1;

                Int32 assignedSize = analogBytes[sizeOfEachDiData];
                sizeOfEachDiData = sizeOfEachDiData + 1;
                for (int subIndex = 0; subIndex < assignedSize; subIndex++)
                {
                    // Same high-byte-first swap as in the digital decoder.
                    var displayAssigned = BitConverter.ToInt16(new byte[] { analogBytes[sizeOfEachDiData + sizeOfEachAssignment + 1], analogBytes[sizeOfEachDiData + sizeOfEachAssignment] }, 0);
                    switch (enumerationCode)
                    {
                        case "CSA":
                            assignedCode = GetCSACode(displayAssigned).ToString();
                            break;
                        case "PSA":
                            assignedCode = GetPSACode(displayAssigned).ToString();
                            break;
                    }

                    if (value != null)
                    {
                        displayedValue = value.GetDisplayedValueFromCode(assignedCode); 
                    }

                    if (assignedSize > 1)
                    {
                        string leftBracket = "(";
                        string rightBracket = ")";
                        string separator = " | ";
                        assignedValues.Append(displayedValue + leftBracket + assignedCode + rightBracket + separator);
                    }
                    else
                    {
                        assignedValues.Append(displayedValue + "(" + assignedCode + ")");
                    }

                    sizeOfEachAssignment = sizeOfEachAssignment + 2;
                }

                sizeOfEachAssignment = 0;

                //Updating Assigned Values
                if (assignedAttribute != null)
                {
                    assignedAttribute.ChangeFrom(this, assignedValues);
                }

                Clear(assignedValues);

                // Skips the 2n code bytes, landing on the first value byte.
                sizeOfEachDiData = sizeOfEachDiData + 2*assignedSize;

                // The value block is decoded and the offset advanced past it only when the
                // parameter has an AnalogValue attribute.
                if(analogValueAttribute != null)
                {
                    // DataSigning leaves the offset on the decimal-places byte, hence the +1 to
                    // reach the unit length.
                    double analogValue = DataSigning(analogBytes, ref sizeOfEachDiData);
                    sizeOfEachDiData = sizeOfEachDiData + 1;
                    Byte unitSize = analogBytes[sizeOfEachDiData];

                    sizeOfEachDiData = sizeOfEachDiData + 1;

                    for (int unitSubIndex = 0; unitSubIndex < unitSize; unitSubIndex++) // only for AI
                    {
                        // Each unit byte becomes the character with that code value.
                        char unit = Convert.ToChar(analogBytes[sizeOfEachDiData + unitSubIndex]);
                        unitLabel.Append(unit);
                    }

                    // Invariant culture keeps a dot separator. Example: raw 1234, unsigned, 2
                    // decimal places and unit "A" gives "12.34A".
                    string convertedAnalogValue = analogValue.ToString(CultureInfo.InvariantCulture) + unitLabel?.ToString();
                    this.Clear(unitLabel);
                    //Updating Current value
                    analogValueAttribute.ChangeFrom(this, convertedAnalogValue);
                    // Moves past the unit characters to the next entry's id byte.
                    sizeOfEachDiData = sizeOfEachDiData + unitSize;
                }
            }
        }
        private double DataSigning(byte[] analogBytes, ref int sizeOfEachDiData)
        {
            // The value bytes are read high-first as unsigned. With a nonzero sign byte the same
            // 16 bits are taken as signed: 0xFF, 0x38 is 65336 unsigned or −200 signed, and −20
            // with one decimal place.
            UInt16 analogValueUShort = BitConverter.ToUInt16(new byte[] { analogBytes[sizeOfEachDiData + 1], analogBytes[sizeOfEachDiData] }, 0);
            sizeOfEachDiData = sizeOfEachDiData + 2;
            var isSign = Convert.ToBoolean(analogBytes[sizeOfEachDiData]);
            sizeOfEachDiData = sizeOfEachDiData + 1;
            // The offset is not advanced past this byte; the caller does that.
            var decimalPlaces = analogBytes[sizeOfEachDiData];
            double convertedValue =0;

            if (isSign)
            {
                // The cast reinterprets the 16 bits as two's complement rather than changing the
                // magnitude.
                var analogValueShort = (Int16)analogValueUShort;
                convertedValue = ConvertToDouble(analogValueShort, decimalPlaces);
            }
            else
            {
                convertedValue = this.ConvertToDouble(analogValueUShort, decimalPlaces);
            }
            return convertedValue;
        }
        /// <summary>
        /// Updates the do status in model.
        /// </summary>
        /// <param name="objectId">The object identifier.</param>
        /// <param name="dIoBytes">The d io bytes.</param>
        private void UpdateDoStatusInModel(short objectId, byte[] dIoBytes, string enumerationCode, string typeOfLi)
        {
            // Same entry layout as the digital decoder, 3 + 2n bytes. Codes are always read as
            // PSL, and states are adjusted by the OL1R bits and by active level instead of by Li
            // type.
            Int32 numberOfDo = dIoBytes[0];
            int sizeOfIO = 1;
            int sizeOfEachDiData = 0;
            int sizeOfEachAssignment = 0;
            string displayedValue = string.Empty;
            bool readParamResult = false;
            uint ol1r = 0;
            StringBuilder assignedValues = new StringBuilder();

            sizeOfEachDiData = sizeOfEachDiData + sizeOfIO;

            // OL1R is read once per call, only for the DO status object and only when its address
            // was resolved; on failure the buffer states are used.
            if (objectId == OidDoStatus && ol1rAddress != 0)
            {
                readParamResult = ReadParameter(ol1rAddress, out ol1r);
            }

            for (int index = 0; index < numberOfDo; index++)
            {
                var entryStart = sizeOfEachDiData;
                var operateIo = GetAssociatedParameterBasedOnLiType(dIoBytes[sizeOfEachDiData], typeOfLi);

                if (operateIo != null && !string.IsNullOrEmpty(operateIo.ID))
                {
                    IParameter doParameter = this.deviceModel.GetConfiguration(RamConfigurationName).GetParameter(operateIo.ID);

                    if (doParameter != null)
                    {
                        IEnumerableAttribute doValue = doParameter.GetAttribute("Value") as IEnumerableAttribute;
                        IAttribute assignedAttribute = doParameter.GetAttribute("AssignedValues");
                        IAttribute activatedAttribute = doParameter.GetAttribute("Activated");

                        sizeOfEachDiData = sizeOfEachDiData + sizeOfIO;

                        Int32 assignedSize = dIoBytes[sizeOfEachDiData];
                        sizeOfEachDiData = sizeOfEachDiData + sizeOfIO;

                        for (int subIndex = 0; subIndex < assignedSize; subIndex++)
                        {

                            var displayAssigned = BitConverter.ToInt16(new byte[] { dIoBytes[sizeOfEachDiData + sizeOfEachAssignment + 1], dIoBytes[sizeOfEachDiData + sizeOfEachAssignment] }, 0);
                            // PSL is used no matter which enumerationCode the caller passed.
                            var assignedCode = GetPSLCode(displayAssigned).ToString();

                            if (doValue != null)
                            {
                                displayedValue = doValue.GetDisplayedValueFromCode(assignedCode);   
                            }

                            string leftBracket = "(";
                            string rightBracket = ")";
                            string separator = " | ";

                            if (assignedSize > 1)
                            {
                                assignedValues.Append(displayedValue + leftBracket + assignedCode + rightBracket + separator);
                            }
                            else
                            {
                                assignedValues.Append(displayedValue + leftBracket + assignedCode + rightBracket);
                            }

                            sizeOfEachAssignment = sizeOfEachAssignment + 2;
                        }

                        sizeOfEachAssignment = 0;
                        
                        if (assignedAttribute != null)
                        {
                            assignedAttribute.ChangeFrom(this, assignedValues);
                        }
                        this.Clear(assignedValues);

                        sizeOfEachDiData = sizeOfEachDiData + 2*assignedSize;

                        // Any nonzero state byte counts as active before the adjustments below.
                        var valueToSet = Convert.ToBoolean(dIoBytes[sizeOfEachDiData]);

                        // Only outputs in the active-level map are adjusted; other IOs keep the
                        // buffer state.
                        if (ioActiveLevelMap.ContainsKey(operateIo.ID))
                        {
                            // With OL1R read, DO1 takes bit 8 and DO2 bit 9 instead of the buffer
                            // byte: 0x0300 sets both true, 0x0100 only DO1. Relays keep the buffer
                            // state.
                            if(readParamResult)
                            {
                                switch(operateIo.ID)
                                {
                                    case "DO1":
                                    {
                                        valueToSet = ((ol1r >> 8) & 1)== 1;
                                        break;
                                    }
                                    case "DO2":
                                    {
                                        valueToSet = ((ol1r >> 9) & 1)== 1;
                                        break;
                                    }
                                    default:
                                    {
                                        break;
                                    }
                                }
                            }

                            // The state passes through when ActiveLevel is true and is inverted
                            // when it is false: raw true with ActiveLevel false gives false.
                            valueToSet = ioActiveLevelMap[operateIo.ID].ActiveLevel == valueToSet;
                        }

                        if (activatedAttribute != null)
                        {
                            activatedAttribute.ChangeFrom(this, valueToSet);
                        }

                        sizeOfEachDiData = sizeOfEachDiData + sizeOfIO;
                    }
                }

                // Skips an entry that was not decoded, using its count byte, as in the digital
                // decoder.
                if (sizeOfEachDiData == entryStart)
                {
                    sizeOfEachDiData = entryStart + 3 + 2 * dIoBytes[entryStart + 1];
                }
            }
        }

        private double ConvertToDouble(object value, byte position)
        {
            double convertedVal;
            double objVal = Convert.ToDouble(value);
            // One to three decimal places divide by 10, 100 or 1000. Any other count, 0 or above 3
            // included, leaves the value unscaled: 1234 with 3 gives 1.234, with 4 stays 1234.
            switch (position)
            {
                case 0x01:
                    convertedVal = objVal / 10;
                    break;
                case 0x02:
                    convertedVal = objVal / 100;
                    break;
                case 0x03:
                    convertedVal = objVal / 1000;
                    break;
                default:
                    {
                        convertedVal = objVal;
                        break;
                    }
            }

            return convertedVal;
        }

        /// <summary>
        /// Reads active level object ids from param model and 
        /// saves them to member dictionary.
        /// </summary>
        private void ReadIoActiveLevelParamAddress()
        {
            var ramConfig = deviceModel.GetConfiguration(RamConfigurationName);

            // The mbAddress attribute's displayed text is parsed as a short. An entry whose
            // parameter or attribute is missing, or whose text does not parse, keeps its current
            // Address; ReadIoActiveLevelValues leaves out entries with Address 0.
            if(ramConfig != null)
            {
                foreach(var addressItem in ioActiveLevelMap)
                {
                    var mbOidAttribute = ramConfig.GetParameter(addressItem.Value.ID)?.GetAttribute("mbAddress") as IAttribute;
                    short mbAddress;
                    if (mbOidAttribute != null && Int16.TryParse(mbOidAttribute.AsDisplayedValue(), out mbAddress))
                    {
                        addressItem.Value.Address = mbAddress;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the io status values.
        /// </summary>
        /// <returns>True on success and false on failure.</returns>
        private bool ReadIoActiveLevelValues()
        {
            // Collects the nonzero addresses in map order and reads them in one batched call. An
            // entry gets ActiveLevel true when its value reads 0 and false otherwise, and only
            // when its result is RW_PARAM_OK.
            List<short> oidAddress = new List<short>();
            bool result = false;

            foreach (var nupdKeyVal in ioActiveLevelMap)
            {
                if (nupdKeyVal.Value.Address != 0)
                {
                    oidAddress.Add(nupdKeyVal.Value.Address);
                }
            }

            // Returns null for an empty address list, and then nothing is updated and the method
            // returns false.
            var codeResults = ReadNonConsParameters(oidAddress);

            if(codeResults != null && codeResults.Length > 0)
            {
                int index = 0;

                // Results are matched by position; this relies on the map enumerating in the same
                // order as when the address list was built. Example: if only R1 and DO1 have
                // addresses, result 0 goes to R1 and result 1 to DO1.
                foreach (var nupdKeyVal in ioActiveLevelMap)
                {
                    // Results are matched by position, which assumes the dictionary enumerates in
                    // the same order as when the address list was built; entries with address 0
                    // were skipped there and do not advance the index here.
                    if (nupdKeyVal.Value.Address != 0 && codeResults[index].result == eReadWriteParam.RW_PARAM_OK)
                    {
                        nupdKeyVal.Value.ActiveLevel = codeResults[index].value == 0 ? true : false;
                    }

                    index += nupdKeyVal.Value.Address != 0 ? 1 : 0;
                }
                // True means a result array came back, even if no entry was updated; DoOneStep
                // ignores the return value.
                result = true;
            }

            return result;
        }

        private short ReadParamMbuAddress(string paramId)
        {
            short oidAddr = 0;
            // Unlike the active-level lookup, this requires a UInt16Attribute and casts its Value
            // to short. The result is 0 when the configuration, parameter or attribute is missing
            // or of another type.
            var opAttr = deviceModel.GetConfiguration(RamConfigurationName)
                                ?.GetParameter(paramId)?.GetAttribute("mbAddress") as UInt16Attribute;

            if (opAttr != null)
            {
                oidAddr = (Int16)opAttr.Value;
            }

            return oidAddr;
        }

        /// <summary>
        /// Get CSL value from device code.
        /// </summary>
        /// <param name="cslCode">The csl code.</param>
        /// <returns>CSL parameter values.</returns>
        private AtsBasicParameterEnums.CslParameterValues GetCSLCode(int cslCode)
        {
            // These casts accept any number. Callers apply ToString, so a value with no enum
            // member gives its decimal digits instead of a member name.
            return (AtsBasicParameterEnums.CslParameterValues)cslCode;
        }

        /// <summary>
        /// Get PSL value from device code.
        /// </summary>
        /// <param name="pslCode">The psl code.</param>
        /// <returns>Psl Parameter Values</returns>
        private AtsBasicParameterEnums.PslParameterValues GetPSLCode(int pslCode)
        {
            return (AtsBasicParameterEnums.PslParameterValues)pslCode;
        }

        /// <summary>
        /// Get CSA value from device code.
        /// </summary>
        /// <param name="csaCode">The csa code.</param>
        /// <returns>Csa paramters values.</returns>
        private AtsBasicParameterEnums.CsaParameterValues GetCSACode(int csaCode)
        {
            return (AtsBasicParameterEnums.CsaParameterValues)csaCode;
        }

        /// <summary>
        /// Get PSA value from device code.
        /// </summary>
        /// <param name="psaCode">The psa code.</param>
        /// <returns>Psa parameter values.</returns>
        private AtsBasicParameterEnums.PsaParameterValues GetPSACode(int psaCode)
        {
            return (AtsBasicParameterEnums.PsaParameterValues)psaCode;
        }

        /// <summary>
        /// Get parameter based on li types
        /// </summary>
        /// <param name="byteValue">Getting current DIO from byte value</param>
        /// <param name="typeOfLi">li type</param>
        /// <returns>Dio object.</returns>
        private OperateIO GetAssociatedParameterBasedOnLiType(byte byteValue, string typeOfLi)
        {
            OperateIO operateIo = null;

            // The Li type only gates the lookup: each of the three known values gives the same
            // byte-id lookup, and any other value gives null, so the entry is skipped.
            if (typeOfLi == LiStatusLow || typeOfLi == LiStatusHigh || typeOfLi == LiStatusDefault)
            {
                this.operateIoMapping.TryGetValue(byteValue, out operateIo);
            }

            return operateIo;
        }

        /// <summary>
        /// Reads parameters using the non consecutive read service.
        /// </summary>
        /// <param name="addresses">The addresses.</param>
        /// <returns>Result of parameters reading</returns>
        private ReadParamResult[] ReadNonConsParameters(List<short> addresses)
        {
            ReadParamResult[] readParamResults = null;

            // Addresses are sent in batches of at most seven, and each batch's results are copied
            // to the same positions in the output. Example: 10 addresses go as indices 0–6 and
            // then 7–9. An empty list returns null.
            if(addresses.Count > 0)
            {
                object[] res = null;
                int index = 0;
                int substrInd = 0;
                readParamResults = new ReadParamResult[addresses.Count];

                do
                {
                    int i = 0;
                    List<short> tempAddresses = new List<short>();
                    // The do-while takes at least one address per pass, which the Count check
                    // above makes safe.
                    do
                    {
                        tempAddresses.Add(addresses[index]);
                        index++;
                        i++;
                    } while (i < 7 && index < addresses.Count);

                    // Boxes each address into an object array because the service takes object
                    // arguments.
                    object[] unpackedData = Array.ConvertAll(tempAddresses.ToArray(), new Converter<short, object>(obj =>obj));

                    if(this.systemDeviceBrick.ProtocolsManager != null && !this.systemDeviceBrick.ProtocolsManager.IsInTimeout())
                    {
                        res = this.systemDeviceBrick.ProtocolsManager.ExecuteCommunicationService(ReadParamsNonConsService, unpackedData);
                    }

                    // A reply whose result count differs from the batch size copies nothing, so
                    // that batch's slots keep their default value.
                    if (res != null && res?.Length == ObjectResLength)
                    {
                        if (res[StatusIndex] is bool && (bool)res[StatusIndex])
                        {
                            ReadParamResult[] readResults = res[ResultIndex] as ReadParamResult[];
                            if (readResults != null && readResults != null && readResults.Length == tempAddresses.Count)
                            {
                                Array.Copy(readResults, 0, readParamResults, substrInd, readResults.Length);
                            }
                        }
                    }

                    // substrInd marks where the next batch starts, both in the address list and in
                    // the result array.
                    substrInd = index;
                }
                while (index < addresses.Count);
            }

            return readParamResults;
        }

         /// <summary>
        /// Populates the io parameters dictionary.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        private void PopulateIoParametersDictionary(string groupName)
        {
            // Get groups
            IGroup groupA = deviceModel.GetGroup(groupName);

            // A missing group ends that branch. Parameters are walked depth first, and subgroups
            // are fetched again through deviceModel.GetGroup by their Id. For each parameter id
            // found in ioMappingId, its byte id is linked to an OperateIO built from the
            // parameter's id and path.
            if(groupA != null)
            {
                IList<IGroup> subGroupA;
                IList<IParameter> parameterA;

                parameterA = groupA.GetParameters();

                // Get parameters
                foreach (IParameter iParameterA in parameterA)
                {
                    // When a byte id is already present, the first parameter found keeps it, which
                    // also keeps Dictionary.Add from throwing on a repeated key.
                    if (ioMappingId.ContainsKey(iParameterA.Id) && !operateIoMapping.ContainsKey(ioMappingId[iParameterA.Id]))
                    {
                        operateIoMapping.Add(ioMappingId[iParameterA.Id], new OperateIO(iParameterA.Id, iParameterA.Path));
                    }
                }

                subGroupA = groupA.GetSubgroups();

                // Loop though all the subgroup recursively
                foreach (IGroup group in subGroupA)
                {
                    PopulateIoParametersDictionary(group.Id);
                }
            }
        }
    }
}
