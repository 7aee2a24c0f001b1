/*
 * Polls a drive once per cycle and writes what it reads into the "DeviceParameters" model.
 * BeforeRun links the byte ids that the drive uses in its IO status objects to model parameters,
 * in three maps: default, low-input and high-input. It also finds the addresses of the output
 * active-level parameters. DoOneStep uploads the monitoring group through an UpdateReadGroup,
 * refreshes the active levels, then reads six status objects and decodes their bytes into the
 * AssignedValues, Activated and AnalogValue attributes of RAM parameters, and ends with the STOF
 * safety word. The update group is shared between DoOneStep and AfterRun under one lock, and a
 * flag carries "connect before the next batch" from BeforeRun and from failed steps into
 * UploadParameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using CommonDtmShared.Utilities;
using ValriZo.Common;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices;
using Operate.MonitoringServices;
using ReadObjectResult = DriveTransportServices.DriveTransportTypes.ReadObjectResult;
using ReadParamResult = DriveTransportServices.DriveTransportTypes.ReadParamResult;
using eReadWriteParam = DriveTransportServices.DriveTransportTypes.eReadWriteParam;
using CSL_PARAMETER_VALUES = BelroRa.Connect.LanratraParameterEnums.CSL_PARAMETER_VALUES;
using PSL_PARAMETER_VALUES = BelroRa.Connect.LanratraParameterEnums.PSL_PARAMETER_VALUES;
using CSA_PARAMETER_VALUES = BelroRa.Connect.LanratraParameterEnums.CSA_PARAMETER_VALUES;
using PSA_PARAMETER_VALUES = BelroRa.Connect.LanratraParameterEnums.PSA_PARAMETER_VALUES;
using CommonDtmServices.Update;

namespace ValriZo.Operate
{    
   /// <summary>
   /// Overrides the BeforeRun, DoOneStep, AfterRun and GetUploadParameters hooks of
   /// OperateMonitoringService; every piece of per-run state is built in BeforeRun and used by the
   /// per-step readers.
   /// </summary>
   public class FortisOperateMonitoringService : OperateMonitoringService
    {
        #region Constants

        /// <summary>
        /// Handed to ChangeWaitTime in the constructor.
        /// </summary>
        private const int MonitoringWaitTime = 1000; //ms
        public const string MonitoringParametersActionId = "MonitoreParameters";

        // Communication service
        private readonly object mutex;
        /// <summary>
        /// The owner's own protocols manager, used only to build the UpdateReadGroup; the direct
        /// object and parameter reads go through the parent device's protocols manager instead.
        /// </summary>
        private readonly IProtocolsManagerPort protocolsManager;
        /// <summary>
        /// Layout of the object[] returned by ExecuteCommunicationService: slot 0 holds a bool
        /// success flag and slot 1 holds the typed result array. Any reply that is not exactly
        /// ObjectResLength long is discarded.
        /// </summary>
        private const ushort StatusIndex = 0;
        private const ushort ResultIndex = 1;
        private const ushort ObjectResLength = 2;
        /// <summary>
        /// A single-object ReadObjects call must return exactly one ReadObjectResult; any other
        /// count drops the reading.
        /// </summary>
        private const ushort ObjectReadObjectResLength = 1;

        #endregion

        //Attributes
        private IDeviceBrick systemDeviceBrick;
        /// <summary>
        /// Can be null; in that case deviceModel is never assigned.
        /// </summary>
        private IParametersManagerPort devicePm;
        /// <summary>
        /// Found once in the constructor by name; BeforeRun and all decoders call it directly, so
        /// they need it to be non-null.
        /// </summary>
        private readonly IModel deviceModel;
        /// <summary>
        /// Created on the first UploadParameters call and then reused by every later step; AfterRun
        /// disconnects it but keeps the instance.
        /// </summary>
        private UpdateGroup updateGroup;
        /// <summary>
        /// Set by BeforeRun and by a NeedReConnect step result. UploadParameters uses it to call
        /// Connect once before the next batch and then clears it.
        /// </summary>
        private bool needConnection = false;
        private IDeviceBrick currentDevice;
        /// <summary>
        /// Looked up again on every GetUploadParameters call, so it always reflects the model as it
        /// is now.
        /// </summary>
        private IGroup currentMonitoringGroup;
        /// <summary>
        /// The "SafetyIO" configuration, resolved in BeforeRun; UpdateSTOAParameters reads STOA and
        /// STOB from it and skips the update while it is null.
        /// </summary>
        private IConfiguration safetyIoConfig;
        #region Monitoring-OperateIO
        /// <summary>
        /// Maps a model parameter id to the byte id the drive writes at the start of each entry in
        /// a status object. High and low variants of one logic input share a byte id (L1H and L1L
        /// are both 30), which is why they are kept in separate maps.
        /// </summary>
        IDictionary<string, int> IOMappingID = new Dictionary<string, int>();
        /// <summary>
        /// Byte id to OperateIO for analog, relay and digital-output entries; used for the
        /// "Default" input type and for every analog entry.
        /// </summary>
        IDictionary<int, OperateIO> operateIOMapping = new Dictionary<int, OperateIO>();
        /// <summary>
        /// Low-input and high-input maps share byte ids, so GetAssociatedParameterBasedOnLiType
        /// picks the map from the typeOfLI argument of each read.
        /// </summary>
        IDictionary<int, OperateIO> operateIOLowMapping = new Dictionary<int, OperateIO>();
        IDictionary<int, OperateIO> operateIOHighMapping = new Dictionary<int, OperateIO>();

        /// <summary>
        /// Keyed by the same ids as IOMappingID (R1, DO11 and so on), so UpdateDOStatusInModel can
        /// look an entry up by operateIO.ID. Each value holds the id of the parameter that stores
        /// the level, its bus address and the last level read.
        /// </summary>
        private IDictionary<string, IOActiveLevel> IOActiveLevelMap = new Dictionary<string, IOActiveLevel>();

        private const string ReadObjectsActionID = "ReadObjects";
        private const string ReadParamsNonConsService = "ReadParamsNonCons";
        /// <summary>
        /// Every decoded value is written to parameters of this configuration of the device model.
        /// </summary>
        private const string RAM_CONFIGURATION_NAME = "RAM";

        /// <summary>
        /// Selectors for GetAssociatedParameterBasedOnLiType. Low additionally inverts the active
        /// bit in UpdateDIORelayInModel.
        /// </summary>
        private const string LIStatus_High = "High";
        private const string LIStatus_Low = "Low";
        private const string LIStatus_Default = "Default";

        /// <summary>
        /// ReadDIORelayStatus sends these two object ids to UpdateDOStatusInModel, which applies
        /// the active-level map; every other object id uses UpdateDIORelayInModel.
        /// </summary>
        private const short OID_DOStatus = 561;
        private const short OID_RelayStatus = 577;
        #endregion

        /// <summary>
        /// Only captures collaborators and fills the fixed tables; the group-based maps are left
        /// empty until BeforeRun.
        /// </summary>
        public FortisOperateMonitoringService(IDeviceBrick serviceOwner) : base(serviceOwner)
        {
            currentDevice = serviceOwner;
            
            // The parent device's protocols manager serves every direct ReadObjects and
            // ReadParamsNonCons call in this class.
            systemDeviceBrick = currentDevice.ParentDevice;
            devicePm = currentDevice.ParametersManager;
            
            protocolsManager = currentDevice.ProtocolsManager;
  

            needConnection = false;

            // Passes the 1000 ms wait to the base service.
            ChangeWaitTime(MonitoringWaitTime);      

            // Without a parameters manager, deviceModel stays null.
            if (devicePm != null)
            {
                deviceModel = devicePm.GetModel("DeviceParameters");
            }            

            #region Monitoring-OperateIO
            
            // Fixed table of parameter ids and byte ids. Dictionary.Add throws ArgumentException
            // on a repeated key, so each id may appear only once here, but byte ids may repeat
            // across ids.
            IOMappingID.Add("AI1A", 0);
            IOMappingID.Add("AI2A", 1);
            IOMappingID.Add("AI3A", 2);
            IOMappingID.Add("AI4A", 3);
            IOMappingID.Add("AI5A", 4);
            IOMappingID.Add("AO1", 15);
            IOMappingID.Add("AO2", 16);
            IOMappingID.Add("L1H", 30);
            IOMappingID.Add("L2H", 31);
            IOMappingID.Add("L3H", 32);
            IOMappingID.Add("L4H", 33);
            IOMappingID.Add("L5H", 34);
            IOMappingID.Add("L6H", 35);
            IOMappingID.Add("L7H", 36);
            IOMappingID.Add("L8H", 37);
            IOMappingID.Add("L1L", 30);
            IOMappingID.Add("L2L", 31);
            IOMappingID.Add("L3L", 32);
            IOMappingID.Add("L4L", 33);
            IOMappingID.Add("L5L", 34);
            IOMappingID.Add("L6L", 35);
            IOMappingID.Add("L7L", 36);
            IOMappingID.Add("L8L", 37);
            IOMappingID.Add("L11H", 40);
            IOMappingID.Add("L12H", 41);
            IOMappingID.Add("L13H", 42);
            IOMappingID.Add("L14H", 43);
            IOMappingID.Add("L15H", 44);
            IOMappingID.Add("L16H", 45);
            IOMappingID.Add("L11L", 40);
            IOMappingID.Add("L12L", 41);
            IOMappingID.Add("L13L", 42);
            IOMappingID.Add("L14L", 43);
            IOMappingID.Add("L15L", 44);
            IOMappingID.Add("L16L", 45);
            IOMappingID.Add("DO11", 50);
            IOMappingID.Add("DO12", 51);
            IOMappingID.Add("R1", 70);
            IOMappingID.Add("R2", 71);
            IOMappingID.Add("R3", 72);
            IOMappingID.Add("R4", 73);
            IOMappingID.Add("R5", 74);
            IOMappingID.Add("R6", 75); 

            // These outputs and inputs also resolve through the default map, as long as their
            // parameters are present in one of the groups BeforeRun scans.
            IOMappingID.Add("DO1", 20);
            IOMappingID.Add("PTO", 81);
            IOMappingID.Add("AV1A", 26);
            IOMappingID.Add("PI7A", 62);
            IOMappingID.Add("PI8A", 63);

            // Must run before BeforeRun, because ReadIOActiveLevelParamAddress iterates this
            // dictionary.
            PopulateIOActiveLevelDict();

            #endregion

            // Guards updateGroup, which UploadParameters and AfterRun both touch.
            this.mutex = new object();          
        }

        /// <summary>
        /// Maps each relay and digital output to the parameter (R1S, D11S and so on) whose value
        /// sets its active level.
        /// </summary>
        private void PopulateIOActiveLevelDict()
        {
            IOActiveLevelMap.Add("R1", new IOActiveLevel("R1S", true));
            IOActiveLevelMap.Add("R2", new IOActiveLevel("R2S", true));
            IOActiveLevelMap.Add("R3", new IOActiveLevel("R3S", true));
            IOActiveLevelMap.Add("R4", new IOActiveLevel("R4S", true));
            IOActiveLevelMap.Add("R5", new IOActiveLevel("R5S", true));
            IOActiveLevelMap.Add("R6", new IOActiveLevel("R6S", true));
            IOActiveLevelMap.Add("DO1", new IOActiveLevel("DO1S", true));
            IOActiveLevelMap.Add("DO11", new IOActiveLevel("D11S", true));
            IOActiveLevelMap.Add("DO12", new IOActiveLevel("D12S", true));
        }

        /// <summary>
        /// Fills the three byte-id maps from nine model groups. A parameter is added only if its id
        /// is in IOMappingID and its byte id is not yet taken in the target map, so for a shared
        /// byte id the group scanned first wins. The method then resolves the SafetyIO
        /// configuration and the active-level addresses and arms the first connection. It always
        /// returns true.
        /// </summary>
        public override bool BeforeRun(params object[] arguments)
        {
            #region Monitoring-OperateIO

            // GetGroup can return null when the model lacks the group; each such group is skipped.
            IGroup operateIORelayGroup = deviceModel.GetGroup("OperateIOLIRelayParameters");

            if (operateIORelayGroup != null)
            {
                foreach (IParameter param in operateIORelayGroup.GetParameters())
                {
                    // The ContainsKey check keeps the first mapping for a byte id. For example, if
                    // R1 (70) appeared both here and in OperateIORelayBoardParameters, this
                    // group's parameter would be the one updated.
                    if (IOMappingID.ContainsKey(param.Id) && !operateIOMapping.ContainsKey(IOMappingID[param.Id]))
                    {
                        operateIOMapping.Add(IOMappingID[param.Id], new OperateIO(param.Id, param.Path));
                    }
                }
            }

            IGroup operateIODriveGroup = deviceModel.GetGroup("OperateIODriveDOParameters");

            if (operateIODriveGroup != null)
            {
                foreach (IParameter param in operateIODriveGroup.GetParameters())
                {
                    if (IOMappingID.ContainsKey(param.Id) && !operateIOMapping.ContainsKey(IOMappingID[param.Id]))
                    {
                        operateIOMapping.Add(IOMappingID[param.Id], new OperateIO(param.Id, param.Path));
                    }
                }
            }

            // Fills the low map, so L1L resolves byte 30 to the low-side parameter when a Low read
            // arrives.
            IGroup operateIOLowGroup = deviceModel.GetGroup("OperateIOLowParameters");

            if (operateIOLowGroup != null)
            {
                foreach (IParameter param in operateIOLowGroup.GetParameters())
                {
                    if (IOMappingID.ContainsKey(param.Id) && !operateIOLowMapping.ContainsKey(IOMappingID[param.Id]))
                    {
                        operateIOLowMapping.Add(IOMappingID[param.Id], new OperateIO(param.Id, param.Path));
                    }
                }
            }

            // Fills the high map. The std-option high group below adds to this same map only for
            // byte ids still free.
            IGroup operateIOHighGroup = deviceModel.GetGroup("OperateIOLIHighParameters");

            if (operateIOHighGroup != null)
            {
                foreach (IParameter param in operateIOHighGroup.GetParameters())
                {
                    if (IOMappingID.ContainsKey(param.Id) && !operateIOHighMapping.ContainsKey(IOMappingID[param.Id]))
                    {
                        operateIOHighMapping.Add(IOMappingID[param.Id], new OperateIO(param.Id, param.Path));
                    }
                }
            }

            IGroup operateIOStdOptionLIHighGroup = deviceModel.GetGroup("OperateIOStdOptionLIHighParameters");

            if (operateIOStdOptionLIHighGroup != null)
            {
                foreach (IParameter param in operateIOStdOptionLIHighGroup.GetParameters())
                {
                    if (IOMappingID.ContainsKey(param.Id) && !operateIOHighMapping.ContainsKey(IOMappingID[param.Id]))
                    {
                        operateIOHighMapping.Add(IOMappingID[param.Id], new OperateIO(param.Id, param.Path));
                    }
                }
            }

            // Std-option low inputs go into the same low map, after OperateIOLowParameters.
            IGroup operateIOStdOptionLILowGroup = deviceModel.GetGroup("OperateIOStdOptionLILowParameters");

            if (operateIOStdOptionLILowGroup != null)
            {
                foreach (IParameter param in operateIOStdOptionLILowGroup.GetParameters())
                {
                    if (IOMappingID.ContainsKey(param.Id) && !operateIOLowMapping.ContainsKey(IOMappingID[param.Id]))
                    {
                        operateIOLowMapping.Add(IOMappingID[param.Id], new OperateIO(param.Id, param.Path));
                    }
                }
            }

            // Analog inputs and outputs share the default map with relays and outputs;
            // UpdateAnalogIOInModel looks only there.
            IGroup operateIOAnalogGroup = deviceModel.GetGroup("OperateIOAnalogParameters");

            if (operateIOAnalogGroup != null)
            {
                foreach (IParameter param in operateIOAnalogGroup.GetParameters())
                {
                    if (IOMappingID.ContainsKey(param.Id) && !operateIOMapping.ContainsKey(IOMappingID[param.Id]))
                    {
                        operateIOMapping.Add(IOMappingID[param.Id], new OperateIO(param.Id, param.Path));
                    }
                }
            }

            IGroup operateIOStdOptionBoardGroup = deviceModel.GetGroup("OperateIOStdOptionBoardParameters");

            if (operateIOStdOptionBoardGroup != null)
            {
                foreach (IParameter param in operateIOStdOptionBoardGroup.GetParameters())
                {
                    if (IOMappingID.ContainsKey(param.Id) && !operateIOMapping.ContainsKey(IOMappingID[param.Id]))
                    {
                        operateIOMapping.Add(IOMappingID[param.Id], new OperateIO(param.Id, param.Path));
                    }
                }
            }

            IGroup operateIORelayBoardGroup = deviceModel.GetGroup("OperateIORelayBoardParameters");

            if (operateIORelayBoardGroup != null)
            {
                foreach (IParameter param in operateIORelayBoardGroup.GetParameters())
                {
                    if (IOMappingID.ContainsKey(param.Id) && !operateIOMapping.ContainsKey(IOMappingID[param.Id]))
                    {
                        operateIOMapping.Add(IOMappingID[param.Id], new OperateIO(param.Id, param.Path));
                    }
                }
            }

            // May be null when the model has no SafetyIO configuration; UpdateSTOAParameters then
            // skips the STO update.
            safetyIoConfig = deviceModel.GetConfiguration("SafetyIO");

            #endregion

            // Resolves bus addresses once per run. ReadIOActiveLevelValues reads only entries
            // whose address is not 0.
            ReadIOActiveLevelParamAddress();

            // Makes the first UploadParameters batch call Connect.
            needConnection = true;
            return true;
        }

        /// <summary>
        /// Under the lock, empties and disconnects the update group so no further upload uses it.
        /// It then clears the default and high maps for the next BeforeRun and returns an empty
        /// array. operateIOLowMapping is not cleared, so on a later BeforeRun the ContainsKey
        /// checks leave its entries as they are.
        /// </summary>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            lock (mutex)
            {
                // Stays null when no step has run.
                if (updateGroup != null)
                {
                    updateGroup.ClearAllParams();
                    updateGroup.Disconnect();
                }
            }

            operateIOMapping.Clear();
            operateIOHighMapping.Clear();

            return new object[] { };
        }

        /// <summary>
        /// One monitoring cycle. Active levels are read before objects 577 and 561 are decoded, so
        /// those outputs use this cycle's levels. Each reader drops its own data on a failed reply
        /// without stopping the ones after it.
        /// </summary>
        protected override void DoOneStep()
        {
            UploadParameters();
            // The bool result is not used here; on failure the previous levels stay in effect.
            ReadIOActiveLevelValues();
            // Objects 545 and 553 are decoded with the same CSL codes; only the map and the Low
            // inversion differ.
            ReadDIORelayStatus(545, "CSL", LIStatus_High);
            ReadDIORelayStatus(553, "CSL", LIStatus_Low);
            ReadAnalogIOStatus(513, "CSA");
            ReadDIORelayStatus(OID_RelayStatus, "PSL", LIStatus_Default);
            ReadDIORelayStatus(OID_DOStatus, "PSL", LIStatus_Default);
            ReadAnalogIOStatus(529, "PSA");
            ReadSafetyIOStatus();
        }

        /// <summary>
        /// Runs entirely under the lock. It clears the reused group, and for each MoveNext it
        /// refills the group from the shared enumerator and performs one update step. Fill receives
        /// the enumerator itself, so how many parameters go into one batch is decided there.
        /// </summary>
        private void UploadParameters()
        {
            lock (mutex)
            {
                if (updateGroup == null)
                {
                    updateGroup = new UpdateReadGroup(protocolsManager, currentDevice);
                }
                else
                {
                    updateGroup.ClearAllParams();
                }

                // GetUploadParameters returns null when the monitoring group is missing; the ?.
                // then leaves itParameter null and nothing is uploaded.
                IEnumerator<IParameter> itParameter = GetUploadParameters()?.GetEnumerator();

                if (itParameter != null)
                {
                    while (itParameter.MoveNext())
                    {
                        updateGroup.ClearAllParams();
                        updateGroup.Fill(itParameter);

                        // Connects only once per arming; later batches reuse the open connection.
                        if (needConnection)
                        {
                            updateGroup.Connect();
                            needConnection = false;
                        }

                        RefreshResult result = updateGroup.PerformOnUpdateStep();

                        switch (result)
                        {
                            // Arms a Connect before the next batch, or before the first batch of
                            // the next cycle if this was the last one. Any other result is
                            // ignored.
                            case RefreshResult.NeedReConnect:
                                needConnection = true;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads one status object and sends its bytes to the matching decoder. Nothing is sent
        /// while the protocols manager is missing or in timeout.
        /// </summary>
        private void ReadDIORelayStatus(short objectId, string enumerationCode, string typeOfLI)
        {
            object[] recResult = null;
            if (systemDeviceBrick.ProtocolsManager != null && !systemDeviceBrick.ProtocolsManager.IsInTimeout())
            {
                recResult = systemDeviceBrick.ProtocolsManager.ExecuteCommunicationService(ReadObjectsActionID, objectId);
            }
            // A null reply, a reply of the wrong length or a false status drops this cycle's data
            // for the object, and the model keeps its last values.
            if (recResult != null && recResult.Length == ObjectResLength
                && (bool)recResult[StatusIndex])
            {
                ReadObjectResult[] results = (ReadObjectResult[])recResult[ResultIndex];
                if (results != null && results.Length == ObjectReadObjectResLength)
                {
                    ReadObjectResult readObjres = results[0];
                    byte[] readValues = readObjres.value;
                    if (readValues != null)
                    {
                        // Objects 561 and 577 take the active-level path; the others take the
                        // input path, where Low inverts the bit.
                        if (objectId == OID_DOStatus || objectId == OID_RelayStatus)
                        {
                            UpdateDOStatusInModel(objectId, readValues, enumerationCode, typeOfLI);
                        }
                        else
                            UpdateDIORelayInModel(readValues, enumerationCode, typeOfLI);
                    }
                }
            }
        }

        /// <summary>
        /// Same request and reply checks as ReadDIORelayStatus, but decodes an analog object with
        /// CSA or PSA codes.
        /// </summary>
        private void ReadAnalogIOStatus(short objectId, string enumerationCode)
        {
            object[] recResult = null;
            if (systemDeviceBrick.ProtocolsManager != null && !systemDeviceBrick.ProtocolsManager.IsInTimeout())
            {
                recResult = systemDeviceBrick.ProtocolsManager.ExecuteCommunicationService(ReadObjectsActionID, objectId);
            }
            if (recResult != null && recResult.Length == ObjectResLength
                && (bool)recResult[StatusIndex])
            {
                ReadObjectResult[] results = (ReadObjectResult[])recResult[ResultIndex];
                if (results != null && results.Length == ObjectReadObjectResLength)
                {
                    ReadObjectResult readObjres = results[0];
                    byte[] readValues = readObjres.value;
                    if (readValues != null)
                    {
                        UpdateAnalogIOInModel(readValues, enumerationCode);
                    }
                }
            }
        }

        /// <summary>
        /// Length is set to 0 first because setting Capacity below the current Length throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static void Clear(StringBuilder value)
        {
            value.Length = 0;
            value.Capacity = 0;
        }

        #region UpdateModel

        /// <summary>
        /// Decodes a digital-input or relay object. Byte 0 is the entry count. Each entry holds an
        /// id byte, an alternative count n, n big-endian 16-bit codes and one active byte. Each
        /// mapped entry gets the code list in AssignedValues and the active bit in Activated.
        /// </summary>
        private void UpdateDIORelayInModel(byte[] dIOBytes, string enumerationCode, string typeOfLi)
        {
            int readIndex = 0;
            int headerlen = 1;
            int numOfParams = 0;
            int noOfAlternatives = 0;

            string paramValue = string.Empty;
            string dioCode = string.Empty;
            StringBuilder displayText = new StringBuilder();

            OperateIO operateIO = null;

            #region DataParameters
            // The only header byte is the entry count read next.
            readIndex = readIndex + headerlen; // skipping header length
            numOfParams = dIOBytes[0];

            for (int paramIterator = 0; paramIterator < numOfParams; paramIterator++)
            {
                // The entry width is computed before any lookup, so unmapped ids and parameters
                // missing from RAM are skipped by the same amount. With the entry at index 1 and n
                // = 2: codes at 3 to 6, active byte at 7, entryEnd = 1 + 3 + 4 = 8.
                int entryEnd = readIndex + 3 + dIOBytes[readIndex + 1] * 2;
                // The byte id is looked up in the low, high or default map, chosen by typeOfLi.
                operateIO = GetAssociatedParameterBasedOnLiType(dIOBytes[readIndex], typeOfLi);

                if (operateIO != null && operateIO.ID != null && operateIO.ID.Length > 0)
                {
                    IParameter parameter = deviceModel.GetConfiguration(RAM_CONFIGURATION_NAME).GetParameter(operateIO.ID);

                    if (parameter != null)
                    {
                        IEnumerableAttribute enumAttribute = parameter.GetAttribute("Value") as IEnumerableAttribute;
                        IAttribute getAssignedValuesAttribute = parameter.GetAttribute("AssignedValues");
                        IAttribute getActivatedValueAttribute = parameter.GetAttribute("Activated");

                        readIndex++;
                        noOfAlternatives = dIOBytes[readIndex];
                        readIndex++;

                        for (int iterator = 0; iterator < noOfAlternatives; iterator++)
                        {
                            // The bytes are swapped so that on a little-endian machine ToInt16
                            // reads the pair as big-endian: 0x01 then 0x2C gives 300.
                            Int16 value = BitConverter.ToInt16(new byte[] { dIOBytes[readIndex + iterator * 2 + 1], dIOBytes[readIndex + iterator * 2] }, 0);

                            // Casting to the enum keeps values that have no named member; ToString
                            // then returns the number as digits.
                            if (enumerationCode == "CSL")
                                dioCode = GetCSLCode(value).ToString();
                            else if (enumerationCode == "PSL")
                                dioCode = GetPSLCode(value).ToString();

                            if (enumAttribute != null)
                            {
                                // If enumAttribute is null, paramValue keeps the text from the
                                // previous code.
                                paramValue = enumAttribute.GetDisplayedValueFromCode(dioCode);
                            }

                            // With two codes the text reads "A(x) | B(y) | ", each part followed
                            // by the separator; a single code gives "A(x)".
                            if (noOfAlternatives > 1)
                                displayText.Append(paramValue + "(" + dioCode + ") | ");
                            else
                                displayText.Append(paramValue + "(" + dioCode + ")");
                        }

                        if (getAssignedValuesAttribute != null)
                        {
                            // The StringBuilder itself is passed, and Clear empties it right after
                            // this call.
                            getAssignedValuesAttribute.ChangeFrom(this, displayText);
                        }

                        Clear(displayText);

                        // Steps over the codes onto the active byte; any nonzero byte counts as
                        // true.
                        readIndex += noOfAlternatives * 2;

                        bool activeValue = Convert.ToBoolean(dIOBytes[readIndex]);

                        // For low-side inputs, a 0 byte reports Activated as true.
                        if (typeOfLi == LIStatus_Low)
                            activeValue = !activeValue;

                        if (getActivatedValueAttribute != null)
                        {
                            getActivatedValueAttribute.ChangeFrom(this, activeValue);
                        }
                    }
                }
                // Always moves to the precomputed next entry, whether this entry was applied or
                // skipped.
                readIndex = entryEnd;
            }
            #endregion
        }

        /// <summary>
        /// Parses an analog IO object. Each entry is an id byte, an alternative count n, and n
        /// big-endian 16-bit codes, then a big-endian 16-bit magnitude, a sign byte, a decimals
        /// byte, a text length and that many ASCII unit characters, read only when the parameter
        /// has an AnalogValue attribute.
        /// </summary>
        private void UpdateAnalogIOInModel(byte[] analogBytes, string enumerationCode)
        {
            int readIndex = 0;
            int headerlen = 1;
            int numOfParams = 0;
            int noOfAlternatives = 0;

            string paramValue = string.Empty;
            string dioCode = string.Empty;
            string analogValue = string.Empty;
            StringBuilder displayText = new StringBuilder();
            StringBuilder analogText = new StringBuilder();
            OperateIO operateIO = null;

            #region DataParameters
            readIndex = readIndex + headerlen; // skipping header length
            numOfParams = analogBytes[0];

            for (int paramIterator = 0; paramIterator < numOfParams; paramIterator++)
            {
                // Analog entries resolve only through the default map.
                operateIOMapping.TryGetValue(analogBytes[readIndex], out operateIO);

                if (operateIO != null && operateIO.ID != null && operateIO.ID.Length > 0)
                {
                    IParameter parameter = deviceModel.GetConfiguration(RAM_CONFIGURATION_NAME).GetParameter(operateIO.ID);
                    IEnumerableAttribute enumAttribute = parameter.GetAttribute("Value") as IEnumerableAttribute;
                    IAttribute getAssignedValuesAttribute = parameter.GetAttribute("AssignedValues");
                    IAttribute getAnalogValueAttribute = parameter.GetAttribute("AnalogValue");

                    readIndex++;
                    noOfAlternatives = analogBytes[readIndex];
                    readIndex++;

                    for (int iterator = 0; iterator < noOfAlternatives; iterator++)
                    {
                        Int16 value = BitConverter.ToInt16(new byte[] { analogBytes[readIndex + iterator * 2 + 1], analogBytes[readIndex + iterator * 2] }, 0);

                        if (enumerationCode == "CSA")
                            dioCode = GetCSACode(value).ToString();
                        else if (enumerationCode == "PSA")
                            dioCode = GetPSACode(value).ToString();

                        if (enumAttribute != null)
                        {
                            paramValue = enumAttribute.GetDisplayedValueFromCode(dioCode);
                        }

                        if (noOfAlternatives > 1)
                            displayText.Append(paramValue + "(" + dioCode + ") | ");
                        else
                            displayText.Append(paramValue + "(" + dioCode + ")");
                    }

                    if (getAssignedValuesAttribute != null)
                    {
                        getAssignedValuesAttribute.ChangeFrom(this, displayText);
                    }

                    Clear(displayText);

                    // readIndex now points at the value block described in the summary.
                    readIndex += noOfAlternatives * 2;

                    if (getAnalogValueAttribute != null)
                    {
                        //Shift unsigned 16 bit value to signed 16 bit value and convert to double if sign is negative
                        UInt16 value = BitConverter.ToUInt16(new byte[] { analogBytes[readIndex + 1], analogBytes[readIndex] }, 0);
                        // Steps over the two magnitude bytes onto the sign byte.
                        readIndex += 2;
                        bool sign = Convert.ToBoolean(analogBytes[readIndex]);
                        readIndex += 1;
                        double numValue;
                        byte noOfDecimal = analogBytes[readIndex];

                        // Example: bytes 0xFF 0x38 read as 65336. With sign 1 they become (short)
                        // -200, and 1 decimal gives -20. With sign 0 the same bytes give 6533.6.
                        if (sign)
                        {
                            //if sign is 1 the value is negative
                            int signedValue = (short)value;
                            numValue = ConvertToDouble(signedValue, noOfDecimal);
                        }
                        else
                        {
                            //if sign is 0 leaving the value same
                            numValue = ConvertToDouble(value, noOfDecimal);
                        }

                        // Moves past the decimals byte onto the unit length.
                        readIndex += 1;
                        byte len = analogBytes[readIndex];
                        readIndex += 1;

                        for (int iterator = 0; iterator < len; iterator++)
                        {
                            // Convert.ToChar maps each byte to the char with the same code.
                            char analogValueChar = Convert.ToChar(analogBytes[readIndex + iterator]);
                            analogText.Append(analogValueChar);
                        }

                        // The invariant culture always puts '.' before the decimals; the unit text
                        // is appended with no space.
                        analogValue = numValue.ToString(CultureInfo.InvariantCulture) + analogText?.ToString();
                        Clear(analogText);

                        getAnalogValueAttribute.ChangeFrom(this, analogValue);
                        readIndex += len;
                    }
                }
                else
                {
                    // An id with no mapping is stepped over whole, value block included.
                    int valueIndex = readIndex + 2 + analogBytes[readIndex + 1] * 2;
                    // The value block is 2 magnitude bytes, a sign, a decimals count, a length
                    // byte and the text. With the id at 10 and n = 1: valueIndex = 14, the length
                    // byte is at 18, and a length of 2 puts the next entry at 21.
                    readIndex = valueIndex + 5 + analogBytes[valueIndex + 4];
                }
            }
            #endregion
        }

        /// <summary>
        /// Same entry layout and skipping as UpdateDIORelayInModel, for the relay and
        /// digital-output objects. Codes always go through PSL. The raw active byte is compared
        /// with the output's configured active level instead of being inverted by input type.
        /// </summary>
        private void UpdateDOStatusInModel(short objectId, byte[] dIOBytes, string enumerationCode, string typeOfLi)
        {
            int readIndex = 0;
            int headerlen = 1;
            int numOfParams = 0;
            int noOfAlternatives = 0;

            string paramValue = string.Empty;
            string dioCode = string.Empty;
            StringBuilder displayText = new StringBuilder();

            OperateIO operateIO = null;

            #region DataParameters
            readIndex = readIndex + headerlen; // skipping header length
            numOfParams = dIOBytes[0];

            for (int paramIterator = 0; paramIterator < numOfParams; paramIterator++)
            {
                int entryEnd = readIndex + 3 + dIOBytes[readIndex + 1] * 2;
                operateIO = GetAssociatedParameterBasedOnLiType(dIOBytes[readIndex], typeOfLi);

                if (operateIO != null && operateIO.ID != null && operateIO.ID.Length > 0)
                {
                    IParameter parameter = deviceModel.GetConfiguration(RAM_CONFIGURATION_NAME).GetParameter(operateIO.ID);

                    if (parameter != null)
                    {
                        IEnumerableAttribute enumAttribute = parameter.GetAttribute("Value") as IEnumerableAttribute;
                        IAttribute getAssignedValuesAttribute = parameter.GetAttribute("AssignedValues");
                        IAttribute getActivatedValueAttribute = parameter.GetAttribute("Activated");

                        readIndex++;
                        noOfAlternatives = dIOBytes[readIndex];
                        readIndex++;

                        for (int iterator = 0; iterator < noOfAlternatives; iterator++)
                        {
                            Int16 value = BitConverter.ToInt16(new byte[] { dIOBytes[readIndex + iterator * 2 + 1], dIOBytes[readIndex + iterator * 2] }, 0);
                            // PSL is used whatever enumerationCode is passed.
                            dioCode = GetPSLCode(value).ToString();

                            if (enumAttribute != null)
                            {
                                paramValue = enumAttribute.GetDisplayedValueFromCode(dioCode);
                            }

                            if (noOfAlternatives > 1)
                                displayText.Append(paramValue + "(" + dioCode + ") | ");
                            else
                                displayText.Append(paramValue + "(" + dioCode + ")");
                        }

                        if (getAssignedValuesAttribute != null)
                        {
                            getAssignedValuesAttribute.ChangeFrom(this, displayText);
                        }

                        Clear(displayText);

                        readIndex += noOfAlternatives * 2;

                        bool activeValue = Convert.ToBoolean(dIOBytes[readIndex]);

                        // Outputs with no active-level entry report the raw byte.
                        if (IOActiveLevelMap.ContainsKey(operateIO.ID))
                        {
                            // Activated is true when the raw bit equals the active level. With
                            // ActiveLevel false, a raw 0 gives true and a raw 1 gives false.
                            activeValue = IOActiveLevelMap[operateIO.ID].ActiveLevel == activeValue;
                        }

                        if (getActivatedValueAttribute != null)
                        {
                            getActivatedValueAttribute.ChangeFrom(this, activeValue);
                        }
                    }
                }
                readIndex = entryEnd;
            }
            #endregion
        }

        #endregion UpdateModel

        /// <summary>
        /// A plain cast with no range check; the enum type only names known values.
        /// </summary>
        private CSL_PARAMETER_VALUES GetCSLCode(int cslCode)
        {
            return (CSL_PARAMETER_VALUES)cslCode;
        }

        private PSL_PARAMETER_VALUES GetPSLCode(int pslCode)
        {
            return (PSL_PARAMETER_VALUES)pslCode;
        }

        private CSA_PARAMETER_VALUES GetCSACode(int csaCode)
        {
            return (CSA_PARAMETER_VALUES)csaCode;
        }

        private PSA_PARAMETER_VALUES GetPSACode(int psaCode)
        {
            return (PSA_PARAMETER_VALUES)psaCode;
        }

        /// <summary>
        /// Scales by the decimals count: 1 to 3 divide by 10, 100 or 1000, and any other count, 0
        /// included, leaves the value unscaled. For example, 1234 with 2 gives 12.34.
        /// </summary>
        private double ConvertToDouble(int value, byte position)
        {
            double result;
            switch (position)
            {
                case 1: result = ((double)value) / 10D; break;
                case 2: result = ((double)value) / 100D; break;
                case 3: result = ((double)value) / 1000D; break;
                default: result = value; break;
            }
            return result;
        }

        /// <summary>
        /// The unsigned overload keeps magnitudes above 32767 positive when the sign byte is 0,
        /// such as 65336 with 1 decimal giving 6533.6.
        /// </summary>
        private double ConvertToDouble(UInt16 value, byte position)
        {
            double result;
            switch (position)
            {
                case 1: result = ((double)value) / 10D; break;
                case 2: result = ((double)value) / 100D; break;
                case 3: result = ((double)value) / 1000D; break;
                default: result = value; break;
            }
            return result;
        }

        /// <summary>
        /// Returns null for an unmapped byte id or an unrecognized typeOfLi; callers then skip the
        /// entry.
        /// </summary>
        private OperateIO GetAssociatedParameterBasedOnLiType(byte byteValue, string typeOfLi)
        {
            OperateIO operateIO = null;

            switch (typeOfLi)
            {
                case LIStatus_Low:
                    operateIOLowMapping.TryGetValue(byteValue, out operateIO);
                    break;
                case LIStatus_High:
                    operateIOHighMapping.TryGetValue(byteValue, out operateIO);
                    break;
                case LIStatus_Default:
                    operateIOMapping.TryGetValue(byteValue, out operateIO);
                    break;
            }
            return operateIO;
        }

        /// <summary>
        /// Each call resolves the group again by its MDL/GRP path. It returns a new list holding
        /// the group's parameters, or null when the group is not found.
        /// </summary>
        protected override IList<IParameter> GetUploadParameters()
        {
            currentMonitoringGroup = devicePm.GetElement("MDL#DeviceParameters|GRP#OperateMonitoringCurrentParameters") as IGroup;
            
            if(currentMonitoringGroup != null)
            {
                IList<IParameter> parameterCollection = currentMonitoringGroup.GetParameters();
                var uploadParameters = new List<IParameter>(parameterCollection.Count);
                uploadParameters.AddRange(parameterCollection);
                
                return uploadParameters;
            }

            return null;
        }

        /// <summary>
        /// Reads the STOF word at the address given by its mbAddress attribute and spreads its bits
        /// to STOA and STOB. Convert.ToInt16 throws on text that is not a number in short range.
        /// </summary>
        private void ReadSafetyIOStatus()
        {
            
            IParameter stofParameter = deviceModel.GetConfiguration(RAM_CONFIGURATION_NAME).GetParameter("STOF");            

            if(stofParameter != null)
            {
                IAttribute mbAddress = stofParameter.GetAttribute("mbAddress");

                if(mbAddress != null)
                {
                    string address = mbAddress.AsString();
                    uint value = 0;
                   
                    if (ReadParameter(Convert.ToInt16(address), out value))
                    {
                        // Only the presence of STOF's Value attribute is checked; the value read
                        // is written to STOA and STOB, not to STOF.
                        if(stofParameter.GetAttribute("Value") != null)
                            UpdateSTOAParameters(value);
                    }
                }
            }
        }

        /// <summary>
        /// BitConverter.GetBytes follows the machine byte order; on a little-endian machine index 0
        /// is the lowest bit. For example, a STOF value of 2 sets STOA to false and STOB to true.
        /// </summary>
        private void UpdateSTOAParameters(uint stofValue)
        {
            ushort stoaBitIndex = 0; // converted STO_A value to 0th index 
            ushort stobBitIndex = 1; // converted STO_B value to 1st index

            // Changes are made only when SafetyIO was found in BeforeRun and holds a parameter
            // with an Activated attribute.
            var bitArray = new BitArray(BitConverter.GetBytes(stofValue));

            if (safetyIoConfig != null)
            {
                IParameter stoaParam = safetyIoConfig.GetParameter("STOA");

                if (stoaParam != null)
                {
                    IAttribute activatedAttribute = stoaParam.GetAttribute("Activated");

                    if(activatedAttribute != null)
                    {
                        activatedAttribute.ChangeFrom(this, bitArray[stoaBitIndex], true);
                    }
                }

                IParameter stoBParam = safetyIoConfig.GetParameter("STOB");

                if (stoBParam != null)
                {
                    IAttribute activatedAttribute = stoBParam.GetAttribute("Activated");

                    if (activatedAttribute != null)
                    {
                        activatedAttribute.ChangeFrom(this, bitArray[stobBitIndex], true);
                    }
                }
            }
        }

        /// <summary>
        /// Reads one parameter with ReadParamsNonCons. It returns true and the value only when the
        /// reply is well formed with status true and exactly one result; otherwise value stays 0
        /// and it returns false.
        /// </summary>
        private bool ReadParameter(short paramAddress, out uint value)
        {
            value = 0;
            object[] recResult = null;

            if (systemDeviceBrick.ProtocolsManager != null && !systemDeviceBrick.ProtocolsManager.IsInTimeout())
            {
                recResult = systemDeviceBrick.ProtocolsManager.ExecuteCommunicationService(ReadParamsNonConsService, paramAddress);
            }

            if (recResult != null && recResult.Length == ObjectResLength && (bool)recResult[StatusIndex])
            {
                ReadParamResult[] results = (ReadParamResult[])recResult[ResultIndex];

                if (results != null && results.Length == 1)
                {
                    value = results[0].value;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// For each output, finds the level parameter named in its IOActiveLevel in RAM and parses
        /// its mbAddress display text as Int16. A missing parameter or attribute, or text that does
        /// not parse, leaves Address unchanged.
        /// </summary>
        private void ReadIOActiveLevelParamAddress()
        {
            IConfiguration configuration = deviceModel.GetConfiguration(RAM_CONFIGURATION_NAME);

            if (configuration != null)
            {
                foreach (var map in IOActiveLevelMap)
                {
                    IParameter param = configuration.GetParameter(map.Value.ID);
                    if (param != null)
                    {
                        IAttribute mbAddressAttribute = param.GetAttribute("mbAddress");
                        Int16 address;

                        if (mbAddressAttribute != null && Int16.TryParse(mbAddressAttribute.AsDisplayedValue(), out address))
                        {
                            map.Value.Address = address;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects every nonzero address in dictionary order and reads them in batches. It then
        /// walks the dictionary again with the same filter, so valueIndex stays in step with the
        /// address list, since nothing changes the dictionary between the two loops. It returns
        /// false when there was nothing to read.
        /// </summary>
        private bool ReadIOActiveLevelValues()
        {
            bool result = false;
            var addresses = new List<Int16>();

            foreach (var map in IOActiveLevelMap)
            {
                if(map.Value.Address != 0)
                {
                    addresses.Add(map.Value.Address);
                }
            }

            ReadParamResult[] values = ReadNonConsParameters(addresses);

            if (values != null && values.Length > 0)
            {
                int valueIndex = 0;
                
                foreach (var map in IOActiveLevelMap)
                {
                    if (map.Value.Address != 0)
                    {
                        // Items read with an error keep their previous ActiveLevel.
                        if (values[valueIndex].result == eReadWriteParam.RW_NO_ERROR)
                        {                        
                            // A level parameter reading 0 gives ActiveLevel true. For example, if
                            // R1S reads 1, relay R1 then reports Activated when its raw bit is 0.
                            map.Value.ActiveLevel = values[valueIndex].value == 0;
                        }

                        valueIndex++;
                    }
                }

                result = true;
            }

            addresses.Clear();

            return result;
        }

        /// <summary>
        /// Splits the addresses into ReadParamsNonCons calls of at most 7 each. Each reply is
        /// copied at the offset where its batch starts, so the output lines up with the input. For
        /// example, 9 addresses go out as 7 at offset 0 and 2 at offset 7. An empty list returns
        /// null.
        /// </summary>
        private ReadParamResult[] ReadNonConsParameters(List<Int16> addresses)
        {
            if (addresses.Count == 0)
                return null;

            object[] recResult = null;

            var readResult = new ReadParamResult[addresses.Count];
            int iterator = 0, remainingIterator = 0;

            do
            {
                int itemCount = 0;
                var readList = new List<Int16>();

                // Include parameter until max is reached or arrives at end of the parameter list 
                do
                {
                    readList.Add(addresses[iterator]);
                    iterator++;
                    itemCount++;
                }
                while (itemCount < 7 && iterator < addresses.Count);

                // Boxes each short so the array is passed as the params argument list, one address
                // per argument.
                object[] readParameters = Array.ConvertAll(readList.ToArray(), obj => (object)obj);

                if (systemDeviceBrick.ProtocolsManager != null && !systemDeviceBrick.ProtocolsManager.IsInTimeout())
                {
                    recResult = systemDeviceBrick.ProtocolsManager.ExecuteCommunicationService(ReadParamsNonConsService, readParameters);
                }

                if (recResult != null && recResult.Length == ObjectResLength && (bool)recResult[StatusIndex])
                {
                    ReadParamResult[] results = (ReadParamResult[])recResult[ResultIndex];

                    // A batch whose reply count differs from its request is not copied, and its
                    // slots keep their default values.
                    if (results != null && results.Length == readList.Count)
                    {
                        Array.Copy(results, 0, readResult, remainingIterator, results.Length);
                    }
                }

                // The next batch copies to the position where this batch ended.
                remainingIterator = iterator;
            }
            // Loop until all the parameters are read
            while (iterator < addresses.Count);

            return readResult;
        }
    }
}
