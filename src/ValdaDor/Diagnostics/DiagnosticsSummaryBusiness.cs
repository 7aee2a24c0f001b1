/*
 * Builds a string dictionary of drive diagnostics (last fault, last alarm, alarm groups, drive
 * state, running times, motor starts, power estimate) from the device's RAM parameter
 * configuration and keeps it current. InitializePresenter must run first: it finds the parameter
 * manager brick and the root device, and loads the RAM configuration that every later read depends
 * on. A "GetDiagnosticsSummary" info request reads each listed parameter's Value attribute,
 * subscribes to its changes and fills only the keys not already present. AttributeOnValueChanged
 * later overwrites single keys and pushes the whole dictionary in an HMI event. Fault date and
 * time come from a device object read when online and from stored parameters when offline, decoded
 * from packed 16-bit values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CommonDtmShared.Common;
using DiagnosticPresenter;
using RENLAVO.SysDev.Architecture;
using GUIDeviceLibrary.SketchView;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Services;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary.UISpecificMessages;
using DriveTransportServices;
using ValdaDor.Properties;

namespace ValdaDor.Diagnostics
{
    /// <summary>
    /// Presenter for the diagnostic summary panel.
    /// </summary>
    public class DiagnosticsSummaryBusiness : SketchViewBaseBusinessPresenter
    {
        /// <summary>
        /// Appended to kernel.DomainId to form the element id of the parameter manager brick.
        /// </summary>
        private const string DeviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        private const string DeviceParametersModel = "DeviceParameters";
        /// <summary>
        /// Name of the configuration inside the DeviceParameters model that all parameter reads
        /// use.
        /// </summary>
        private const string RAM = "RAM";
        /// <summary>
        /// Name of the attribute read from each parameter.
        /// </summary>
        private const string VALUE = "Value";
        /// <summary>
        /// Internal service name used to translate an attribute into display text.
        /// </summary>
        private const string PARAMETER_MANAGER_SERVICE = "ParametersManagerServices";
        //Last detected alarm related parameters
        private const string LAST_DETECTED_ALARM = "LALR";
        private const string LAST_DETECTED_ALARM_DATE = "LAMD";
        private const string LAST_DETECTED_ALARM_TIME = "LADM";
        private const string ALARM_GROUP_STATUS = "AGS";
        // Last detected fault related parameters
        private const string LAST_DETECTED_FAULT = "LFT";
        /// <summary>
        /// These two parameters are read when offline and written back after a successful online
        /// object read.
        /// </summary>
        private const string LAST_DETECTED_FAULT_DATE = "MD0";
        private const string LAST_DETECTED_FAULT_TIME = "DM0";
        //Drive Status
        private const string DRIVE_STATE = "HMIS";
        private const string DRIVE_RUNNING_TIME = "PTH";
        private const string MOTOR_RUNNING_TIME = "RTH";
        //Motor Starts and Power estimation
        private const string NUMBER_OF_MOTOR_STARTS = "NSM";
        private const string ACTIVE_ELECTRICAL_OUTPUT_POWER_ESTIMATION = "EPRW";

        /// <summary>
        /// Set only by InitializePresenter; while null, LoadConfiguration returns false.
        /// </summary>
        ParametersManagerBrick _devicePm = null;
        /// <summary>
        /// While null, ReadParameterValueAttribute returns null, so nothing is read or subscribed.
        /// </summary>
        IConfiguration ramConfiguration = null;
        /// <summary>
        /// Holds every attribute subscribed to AttributeOnValueChanged, each once; it is walked
        /// when building the summary and when releasing.
        /// </summary>
        private List<IAttribute> attributes;
        /// <summary>
        /// The same instance is returned to requests and sent in HMI events, so both see later
        /// updates.
        /// </summary>
        private Dictionary<string, string> _diagnosticsSummaryInfo = new Dictionary<string, string>();
        /// <summary>
        /// Cached fault and alarm pieces; the alarm date, time and text come from separate
        /// parameters and are joined into one entry.
        /// </summary>
        string lastDetectedFaultDate;
        string lastDetectedFaultTime;
        string lastDetectedAlarm;
        string lastDetectedAlarmDate;
        string lastDetectedAlarmTime;
        /// <summary>
        /// Root device whose protocols manager performs the online fault object read.
        /// </summary>
        DeviceBrick _systemBrick;

        /// <summary>
        /// Initializes the united view presenter. 
        /// This method should be redefined in the view presenter to initialize the business view presenter: information needed, etc.
        /// </summary>
        /// <param name="id">void</param>
        /// <returns>bool</returns>
        public override bool InitializePresenter(string id)
        {
            // Failures only clear this flag, so the later steps still run and the method reports
            // false at the end.
            bool result = true;
            
            //----------------ReadConfigurationValue-----------------
            if (kernel == null)
            {
                return false;
            }

            ParametersManagerBrick devicePM = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + DeviceModuleElementId);
            System.Collections.Generic.IList<DeviceBrick> kernelDevList = kernel.ElementsProvider.GetElements<RENLAVO.SysDev.Architecture.DeviceBrick>();
            DeviceBrick brick = new DeviceBrick();
            // The loop does not break, so the last matching device in the list wins.
            foreach (DeviceBrick db in kernelDevList)
            {
                // Both the prefixed and the plain device id are accepted.
                if (db.DeviceId == "DEV#Drive" || db.DeviceId == "Drive")
                {
                    brick = db;
                }
            }
            if (brick != null)
            {
                // A root device that is not a DeviceBrick makes initialization report false.
                _systemBrick = brick.GetRootDevice() as DeviceBrick;
                if (_systemBrick == null)
                {
                    result = false;
                }
            }

            if (devicePM != null)
            {
                _devicePm = devicePM;
            }
            else
            {
                result = false;
            }

            // The list is created once and kept across repeated initializations.
            if (this.attributes == null)
            {
                this.attributes = new List<IAttribute>();
            }
            // Must follow the assignment of _devicePm above, because LoadConfiguration reads it.
            result &= LoadConfiguration();

            // The base initialization runs even when the local steps failed; both must succeed for
            // true.
            return base.InitializePresenter(id) && result;
        }

        /// <summary>
        /// Releases the united view presenter.
        /// This method should be redefined in the view presenter to release the presenter: subscribe before return true for HMIEvent for example
        /// </summary>
        /// <returns>bool</returns>
        public override bool ReleasePresenter()
        {
            // Detaches the handler from each subscribed attribute; the list itself is kept.
            if (attributes != null)
            {
                foreach (IAttribute attribute in attributes)
                {
                    if (attribute != null)
                    {
                        attribute.ValueChanged -= AttributeOnValueChanged;
                    }
                }
            }

            if (_diagnosticsSummaryInfo != null)
            {
                // After clearing, the next summary request re-adds every key through its
                // not-yet-present checks.
                _diagnosticsSummaryInfo.Clear();
            }

            return base.ReleasePresenter();
        }

        /// <summary>
        /// Treats user requests
        /// </summary>
        /// <param name="request">User request</param>
        /// <returns>Response to user</returns>
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            UiResponseMessage response = null;
            if (request == null)
                return response;

            // Requests of any other type get a null response.
            if (request is GetInfoRqst)
            {
                var rq = request as GetInfoRqst;
                // "IsPS3FDT" goes to the base class, other non-null ids are handled here, and a
                // null InfoId yields null.
                if (rq.InfoId != null && rq.InfoId != "IsPS3FDT")
                {
                    response = this.GetInfoIdValue(rq.InfoId);
                }
                else if(rq.InfoId != null && rq.InfoId == "IsPS3FDT")
                {
                    response = base.GetInfoIdValue(rq.InfoId);
                }
            }

            return response;
        }

        private bool LoadConfiguration()
        {
            if (_devicePm != null)
            {
                // Returns true only when the RAM configuration was found.
                this.ramConfiguration = this._devicePm.GetModel(DeviceParametersModel).GetConfiguration(RAM);
                if (this.ramConfiguration != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Get Info from HMI
        /// </summary>
        /// <param name="infoId">id of sended information</param>
        /// <returns>UiResponseMessage value of info</returns>
        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            // An unknown non-empty id still returns a response, with only InfoId set and no Value.
            if (string.IsNullOrEmpty(infoId))
                return null;
            GetInfoRsp rsp = new GetInfoRsp(panelId) { InfoId = infoId };
            if (infoId == "GetDiagnosticsSummary")
            {
                rsp.Value = this.GetDiagnosticsSummaryInfo();
            }
            return rsp;
        }

        private Dictionary<string, string> GetDiagnosticsSummaryInfo()
        {
            // "PS30" is subscribed here but has no case in the loop below; it is handled only in
            // AttributeOnValueChanged.
            List<string> listParametersValue = new List<string>() { LAST_DETECTED_ALARM, LAST_DETECTED_ALARM_DATE, LAST_DETECTED_ALARM_TIME, ALARM_GROUP_STATUS, LAST_DETECTED_FAULT, "PS30", DRIVE_STATE, DRIVE_RUNNING_TIME, MOTOR_RUNNING_TIME, NUMBER_OF_MOTOR_STARTS, ACTIVE_ELECTRICAL_OUTPUT_POWER_ESTIMATION };
            foreach (string parameterId in listParametersValue)
            {
                ReadParameterValueAttribute(parameterId);
            }

            // Walks every subscribed attribute, including any added earlier by the change handler,
            // and switches on the id of the parameter that owns it.
            foreach (IAttribute attribute in attributes)
            {
                string parentId = attribute.Parent.Id;

                switch (parentId)
                {
                    case LAST_DETECTED_FAULT:
                        // Refreshes the cached fault date and time before the text is built.
                        ReadFaultObject();
                        // Text is the displayed value followed by the raw value in brackets, for
                        // example "X [12]".
                        string lastDetectedFault = attribute.AsDisplayedValue() + " [" + attribute.AsString() + "]";
                        // Keys are only added when missing, so a repeated request keeps the values
                        // already stored; changes come through AttributeOnValueChanged.
                        if (!_diagnosticsSummaryInfo.ContainsKey("LastFault"))
                        {
                            if (!string.IsNullOrEmpty(lastDetectedFaultDate) && !string.IsNullOrEmpty(lastDetectedFaultTime))
                            {
                                // Date and time are appended only when the persisted value is not
                                // "NOF" and the date parses as dd/MM/yy.
                                if (!attribute.PersistedValueAsString().Equals("NOF") && IsValidDate(lastDetectedFaultDate))
                                {
                                    lastDetectedFault = lastDetectedFault + "   " + lastDetectedFaultDate + "   " + lastDetectedFaultTime;
                                }
                            }
                            _diagnosticsSummaryInfo.Add("LastFault", lastDetectedFault);
                        }

                        break;
                    // The alarm pieces are only stored here and joined after the loop, so all
                    // three are read whatever their order in the list.
                    case LAST_DETECTED_ALARM:
                        lastDetectedAlarm = attribute.AsDisplayedValue() + " [" + attribute.AsString() + "]";
                        break;
                    case LAST_DETECTED_ALARM_DATE:
                        lastDetectedAlarmDate = GetDate(attribute);
                        break;
                    case LAST_DETECTED_ALARM_TIME:
                        lastDetectedAlarmTime = GetTime(attribute);
                        break;
                    case ALARM_GROUP_STATUS:
                        // ReadAGSValue returns six entries; only the first five become keys.
                        List<string> agsValue = ReadAGSValue(attribute);
                        if (!_diagnosticsSummaryInfo.ContainsKey("AlarmGroup1"))
                        {
                            _diagnosticsSummaryInfo.Add("AlarmGroup1", agsValue[0]);
                        }
                        if (!_diagnosticsSummaryInfo.ContainsKey("AlarmGroup2"))
                        {
                            _diagnosticsSummaryInfo.Add("AlarmGroup2", agsValue[1]);
                        }
                        if (!_diagnosticsSummaryInfo.ContainsKey("AlarmGroup3"))
                        {
                            _diagnosticsSummaryInfo.Add("AlarmGroup3", agsValue[2]);
                        }
                        if (!_diagnosticsSummaryInfo.ContainsKey("AlarmGroup4"))
                        {
                            _diagnosticsSummaryInfo.Add("AlarmGroup4", agsValue[3]);
                        }
                        if (!_diagnosticsSummaryInfo.ContainsKey("AlarmGroup5"))
                        {
                            _diagnosticsSummaryInfo.Add("AlarmGroup5", agsValue[4]);
                        }

                        break;
                    case DRIVE_STATE:
                        if (!_diagnosticsSummaryInfo.ContainsKey("DriveState"))
                        {
                            string parameterValue = "---";
                            // Offline, the drive state is shown as "---".
                            if (IsOnline)
                            {
                                parameterValue = attribute.AsDisplayedValue();
                            }
                            _diagnosticsSummaryInfo.Add("DriveState", parameterValue);
                        }
                        break;
                    case DRIVE_RUNNING_TIME:
                        if (!_diagnosticsSummaryInfo.ContainsKey("DriveRunningTime"))
                        {
                            // Convert.ToInt32 throws on a non-numeric displayed value; for example
                            // 7200 seconds gives "2.0h".
                            string parameterValue = SecondsToHours(System.Convert.ToInt32(attribute.AsDisplayedValue()));
                            _diagnosticsSummaryInfo.Add("DriveRunningTime", parameterValue);
                        }
                        break;
                    case MOTOR_RUNNING_TIME:
                        if (!_diagnosticsSummaryInfo.ContainsKey("MotorRunTime"))
                        {
                            string parameterValue = SecondsToHours(System.Convert.ToInt32(attribute.AsDisplayedValue()));
                            _diagnosticsSummaryInfo.Add("MotorRunTime", parameterValue);
                        }
                        break;
                    case NUMBER_OF_MOTOR_STARTS:
                        if (!_diagnosticsSummaryInfo.ContainsKey("NumberOfMotorStarts"))
                        {
                            // Text comes from the parameter manager's translate service, or is
                            // empty if the service returns nothing.
                            _diagnosticsSummaryInfo.Add("NumberOfMotorStarts", GetDisplayModeValue(attribute));
                        }
                        break;
                    case ACTIVE_ELECTRICAL_OUTPUT_POWER_ESTIMATION:
                        if (!_diagnosticsSummaryInfo.ContainsKey("ActiveElectricalOpPowerEstmation"))
                        {
                            _diagnosticsSummaryInfo.Add("ActiveElectricalOpPowerEstmation", GetDisplayModeValue(attribute));
                        }
                        break;
                }
            }

            // No LastAlarm entry is made until alarm text has been read.
            if (!string.IsNullOrEmpty(lastDetectedAlarm))
            {
                string lastAlarmValue = this.lastDetectedAlarm;
                // Unlike the fault path, there is no "NOF" check; date and time are appended when
                // both are present and the date is valid.
                if (!string.IsNullOrEmpty(lastDetectedAlarmDate) && !string.IsNullOrEmpty(lastDetectedAlarmTime) && IsValidDate(lastDetectedAlarmDate))
                {
                    lastAlarmValue = lastDetectedAlarm + "   " + lastDetectedAlarmDate + "   " + lastDetectedAlarmTime;
                }
                if (!_diagnosticsSummaryInfo.ContainsKey("LastAlarm"))
                {
                    _diagnosticsSummaryInfo.Add("LastAlarm", lastAlarmValue);
                }

            }
            return _diagnosticsSummaryInfo;
        }

        /// <summary>
        /// Returns the parameter's Value attribute, or null if the id, configuration, parameter or
        /// attribute is missing, and subscribes to its changes.
        /// </summary>
        private IAttribute ReadParameterValueAttribute(string paramId)
        {
            IAttribute valueAttribute = null;
            if (string.IsNullOrEmpty(paramId))
            {
                return null;
            }
            if (ramConfiguration != null)
            {
                IParameter p = ramConfiguration.GetParameter(paramId);
                if (p != null)
                {
                    valueAttribute = p.GetAttribute(VALUE);
                    if (valueAttribute != null)
                    {
                        // Any earlier subscription is detached before the handler is attached, so
                        // it stays attached once while the list keeps each attribute only once;
                        // ReleasePresenter detaches it once per attribute.
                        valueAttribute.ValueChanged -= AttributeOnValueChanged;
                        valueAttribute.ValueChanged += AttributeOnValueChanged;
                        if (attributes != null && !attributes.Contains(valueAttribute))
                        {
                            attributes.Add(valueAttribute);
                        }
                    }
                }
            }

            return valueAttribute;
        }

        /// <summary>
        /// Online, the fault date and time come from a device object read; offline, from the stored
        /// RAM parameters.
        /// </summary>
        private void ReadFaultObject()
        {
            if (this.IsOnline)
            {
                // The object index is passed as a ushort in a one-element argument array.
                object[] dicoParams = { (ushort)0x1200 };
                object[] allParams = _systemBrick.ProtocolsManager.ExecuteCommunicationService("ReadObjects", dicoParams);
                // Only a two-item reply, a bool then a ReadObjectResult array, is used; any other
                // reply leaves the cached date and time unchanged.
                if (allParams != null && allParams.Length == 2 && allParams[0] is bool && allParams[1] is DriveTransportTypes.ReadObjectResult[])
                {
                    DriveTransportTypes.ReadObjectResult[] readObjectResult = (DriveTransportTypes.ReadObjectResult[])allParams[1];
                    // Exactly one result is expected; any other count is ignored.
                    if (readObjectResult != null && readObjectResult.Length == 1)
                    {
                        GetObjectValue(readObjectResult[0]);
                    }
                }
            }
            else
            {
                this.lastDetectedFaultDate = GetDate();
                this.lastDetectedFaultTime = GetTime();
            }
        }

        /// <summary>
        /// Reads the stored fault date parameter; an empty value gives an empty string.
        /// </summary>
        private string GetDate()
        {
            string date = string.Empty;
            IParameter faultDateParameter = ramConfiguration?.GetParameter(LAST_DETECTED_FAULT_DATE);
            if (faultDateParameter != null)
            {
                IAttribute valueAttribute = faultDateParameter.GetAttribute(VALUE);
                if (!string.IsNullOrEmpty(valueAttribute?.AsString()))
                {
                    // Convert.ToUInt16 throws if the string is not numeric or lies outside 0 to
                    // 65535.
                    ushort dateValue = System.Convert.ToUInt16(valueAttribute.AsString());
                    date = this.ConstructDate(dateValue);
                }
            }

            return date;
        }

        private string GetTime()
        {
            string time = string.Empty;
            IParameter faultTimeParameter = ramConfiguration?.GetParameter(LAST_DETECTED_FAULT_TIME);
            if (faultTimeParameter != null)
            {
                IAttribute valueAttribute = faultTimeParameter.GetAttribute(VALUE);
                if (!string.IsNullOrEmpty(valueAttribute?.AsString()))
                {
                    // BitConverter.GetBytes uses machine byte order; on a little-endian machine
                    // 2590 (0x0A1E) gives {30, 10}, which ConstructTime turns into "10:30".
                    byte[] timeValues = System.BitConverter.GetBytes(System.Convert.ToUInt16(valueAttribute.AsString()));
                    time = this.ConstructTime(timeValues);
                }
            }

            return time;
        }

        /// <summary>
        /// The cache is cleared first, so a failed read leaves empty strings and the fault entry
        /// gets no date or time.
        /// </summary>
        private void GetObjectValue(DriveTransportTypes.ReadObjectResult readObjectResult)
        {
            lastDetectedFaultDate = "";
            lastDetectedFaultTime = "";
            // At least 12 bytes are required, although only indexes 3, 4, 8 and 9 are read.
            if (readObjectResult.result == DriveTransportTypes.eReadWriteObj.CMP_OK && readObjectResult.value != null && readObjectResult.length >= 12)
            {
                byte[] value = readObjectResult.value;
                // value[4] goes in first, so with little-endian BitConverter it is the low byte:
                // bytes 0x12 at [3] and 0x34 at [4] give 0x1234.
                ushort faultDateValue = BitConverter.ToUInt16(new byte[2] { value[4], value[3] }, 0);
                ushort faultTimeValue = BitConverter.ToUInt16(new byte[2] { value[9], value[8] }, 0);
                this.lastDetectedFaultDate = this.ConstructDate(faultDateValue);
                // value[9] lands in the minutes slot and value[8] in the hours slot of
                // ConstructTime.
                this.lastDetectedFaultTime = ConstructTime(new byte[2] { value[9], value[8] });
                // Writes the decoded values back so that offline reads through GetDate and GetTime
                // see the latest ones.
                UpdateFaultDateAndTimeParameters(faultDateValue, faultTimeValue);
            }

        }

        private void UpdateFaultDateAndTimeParameters(ushort faultDateValue, ushort faultTimeValue)
        {
            string[] id = { LAST_DETECTED_FAULT_DATE, LAST_DETECTED_FAULT_TIME };
            for (int index = 0; index < id.Length; index++)
            {
                IExtendedAttribute extendedAttribute = ramConfiguration?.GetParameter(id[index])?.GetAttribute(VALUE);
                // Index 0 writes the date value and index 1 the time value; missing parameters or
                // attributes are skipped.
                extendedAttribute?.ChangeFrom(this, index == 0 ? faultDateValue : faultTimeValue, true);
            }
        }

        /// <summary>
        /// Gets display mode value of a parameter.
        /// </summary>
        /// <param name="attribute">IAttribute</param>
        /// <returns>string representing parameter value</returns>
        protected string GetDisplayModeValue(IAttribute attribute)
        {
            // A null attribute, or a service result that is null, empty or holds null first, gives
            // an empty string.
            if (attribute != null)
            {
                object[] result = kernel.ServicesManager.ExecuteInternalService(PARAMETER_MANAGER_SERVICE, PMServicesType.TRANSLATE_ATTRIBUTE, attribute);
                if (result != null && result.Length != 0 && result[0] != null)
                {
                    return result[0].ToString();
                }
            }
            return string.Empty;
        }

        private List<string> ReadAGSValue(IAttribute agsValueAttribute)
        {
            // Six entries, all inactive by default; bits 0 to 4 map to entries 0 to 4 and bit 15
            // to entry 5, so 0x8005 makes entries 0, 2 and 5 active.
            List<string> agsValue = new List<string>() { Resources.INACTIVE, Resources.INACTIVE, Resources.INACTIVE, Resources.INACTIVE, Resources.INACTIVE, Resources.INACTIVE };
            if (agsValueAttribute != null)
            {
                // Throws if the attribute's string is not a number in the ushort range.
                ushort intValue = System.Convert.ToUInt16(agsValueAttribute.AsString());

                // A zero value skips the bit tests, leaving every entry inactive.
                if (intValue != 0)
                {
                    agsValue[0] = ((intValue & 0x1) == 1) == true ? Resources.ACTIVE : Resources.INACTIVE;
                    agsValue[1] = ((intValue >> 1 & 0x1) == 1) == true ? Resources.ACTIVE : Resources.INACTIVE;
                    agsValue[2] = ((intValue >> 2 & 0x1) == 1) == true ? Resources.ACTIVE : Resources.INACTIVE;
                    agsValue[3] = ((intValue >> 3 & 0x1) == 1) == true ? Resources.ACTIVE : Resources.INACTIVE;
                    agsValue[4] = ((intValue >> 4 & 0x1) == 1) == true ? Resources.ACTIVE : Resources.INACTIVE;
                    agsValue[5] = ((intValue >> 15 & 0x1) == 1) == true ? Resources.ACTIVE : Resources.INACTIVE;
                }
            }
            return agsValue;
        }


        /// <summary>
        /// Unlike the parameterless GetDate, this parses the displayed value with TryParse, so bad
        /// input gives an empty string instead of an exception.
        /// </summary>
        private string GetDate(IAttribute attribute)
        {
            string dateValue = "";

            ushort convertedValue;
            if (ushort.TryParse(attribute.AsDisplayedValue(), out convertedValue))
            {
                dateValue = this.ConstructDate(convertedValue);
            }
            return dateValue;
        }

        private bool IsValidDate(string date)
        {
            DateTime dateTime;
            // Exact two-digit day, month and year with slashes; a decoded day of 0 or a month
            // above 12 fails to parse.
            if (DateTime.TryParseExact(date, "dd'/'MM'/'yy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unpacks bits 0-4 as day, 5-8 as month and 9-15 as a two-digit year; 10863 = 21&lt;&lt;9
        /// | 3&lt;&lt;5 | 15 gives "15/03/21", and 0 gives an empty string.
        /// </summary>
        private string ConstructDate(ushort dateValue)
        {
            string date = "";
            if (dateValue != 0)
            {
                ushort day = (ushort)(dateValue & 31);
                ushort month = (ushort)(dateValue >> 5 & 15);
                ushort year = (ushort)(dateValue >> 9 & 127);
                date = string.Format("{0:00}/{1:00}/{2:00}", day, month, year);
            }

            return date;
        }


        /// <summary>
        /// Uses the attribute's raw bytes; anything but exactly two bytes yields an empty string.
        /// </summary>
        private string GetTime(IAttribute attribute)
        {
            byte[] attributeValue = attribute.AsBytes();
            return ConstructTime(attributeValue);
        }
        private string ConstructTime(byte[] timeBytes)
        {
            string time = "";
            if (timeBytes != null && timeBytes.Length == 2)
            {
                // The first byte is minutes and the second hours, each formatted as two digits, so
                // {5, 9} gives "09:05".
                ushort minutes = Convert.ToUInt16(timeBytes[0].ToString(), 10);
                ushort hours = Convert.ToUInt16(timeBytes[1].ToString(), 10);
                time = string.Format("{0:00}:{1:00}", hours, minutes);
            }
            return time;
        }

        /// <summary>
        /// Truncates to one decimal place: 5400 seconds gives "1.5h" and 5399 gives "1.4h"; the
        /// decimal separator follows the current culture.
        /// </summary>
        private string SecondsToHours(int seconds)
        {
            TimeSpan timeSpan = new TimeSpan(0, 0, seconds);
            double hours = Math.Floor(timeSpan.TotalHours * 10) / 10;
            return string.Format("{0:0.0h}", hours);
        }
        /// <summary>
        /// Each case overwrites its key unconditionally, adding it if missing, and then the whole
        /// dictionary is sent as one HMI event.
        /// </summary>
        private void AttributeOnValueChanged(object sender, IAttribute attribute)
        {
            string parentId = attribute.Parent.Id;

            switch (parentId)
            {
                // Re-reads the fault parameter and re-enters this handler for it, so one change
                // here sends two events.
                case "PS30":
                    IAttribute faultAttribute = this.ReadParameterValueAttribute(LAST_DETECTED_FAULT);
                    if (faultAttribute != null)
                    {
                        AttributeOnValueChanged(this, faultAttribute);
                    }
                    break;
                case LAST_DETECTED_FAULT:
                    ReadFaultObject();
                    string lastDetectedFault = attribute.AsDisplayedValue() + " [" + attribute.AsString() + "]";
                    // Unlike the summary build, there is no "NOF" or date validity check here.
                    if (!string.IsNullOrEmpty(lastDetectedFaultDate) && !string.IsNullOrEmpty(lastDetectedFaultTime))
                    {
                        lastDetectedFault = lastDetectedFault + "   " + lastDetectedFaultDate + "   " + lastDetectedFaultTime;
                    }
                    _diagnosticsSummaryInfo["LastFault"] = lastDetectedFault;

                    break;
                case LAST_DETECTED_ALARM:
                    lastDetectedAlarm = attribute.AsDisplayedValue() + " [" + attribute.AsString() + "]";
                    string lastAlarmText = lastDetectedAlarm;
                    if (!string.IsNullOrEmpty(lastDetectedAlarmDate) && !string.IsNullOrEmpty(lastDetectedAlarmTime))
                    {
                        lastAlarmText = lastDetectedAlarm + "   " + lastDetectedAlarmDate + "   " + lastDetectedAlarmTime;
                    }
                    _diagnosticsSummaryInfo["LastAlarm"] = lastAlarmText;
                    break;
                case LAST_DETECTED_ALARM_DATE:
                    lastDetectedAlarmDate = GetDate(attribute);
                    // The date and time cases rebuild from the stored alarm text, which holds no
                    // date or time.
                    string lastDetectedAlarmWithDate = lastDetectedAlarm + "   " + lastDetectedAlarmDate + "   " + lastDetectedAlarmTime;
                    _diagnosticsSummaryInfo["LastAlarm"] = lastDetectedAlarmWithDate;

                    break;
                case LAST_DETECTED_ALARM_TIME:
                    // Decodes the raw attribute bytes as minutes then hours.
                    lastDetectedAlarmTime = GetTime(attribute);
                    string lastDetectedAlarmWithTime = lastDetectedAlarm + "   " + lastDetectedAlarmDate + "   " + lastDetectedAlarmTime;
                    _diagnosticsSummaryInfo["LastAlarm"] = lastDetectedAlarmWithTime;
                    break;
                case ALARM_GROUP_STATUS:
                    List<string> agsValue = ReadAGSValue(attribute);
                    // The sixth entry, bit 15, is not stored here either.
                    _diagnosticsSummaryInfo["AlarmGroup1"] = agsValue[0];
                    _diagnosticsSummaryInfo["AlarmGroup2"] = agsValue[1];
                    _diagnosticsSummaryInfo["AlarmGroup3"] = agsValue[2];
                    _diagnosticsSummaryInfo["AlarmGroup4"] = agsValue[3];
                    _diagnosticsSummaryInfo["AlarmGroup5"] = agsValue[4];
                    break;
                case DRIVE_STATE:
                    // Unlike the summary build, this shows the displayed value even when offline.
                    _diagnosticsSummaryInfo["DriveState"] = attribute.AsDisplayedValue();
                    break;
                case DRIVE_RUNNING_TIME:
                    string driveRunningTime = SecondsToHours(System.Convert.ToInt32(attribute.AsDisplayedValue()));
                    _diagnosticsSummaryInfo["DriveRunningTime"] = driveRunningTime;
                    break;
                case MOTOR_RUNNING_TIME:
                    string motorRunningTime = SecondsToHours(System.Convert.ToInt32(attribute.AsDisplayedValue()));
                    _diagnosticsSummaryInfo["MotorRunTime"] = motorRunningTime;
                    break;
                case NUMBER_OF_MOTOR_STARTS:
                    // Uses the raw displayed value, whereas the summary build uses the translate
                    // service.
                    _diagnosticsSummaryInfo["NumberOfMotorStarts"] = attribute.AsDisplayedValue();
                    break;
                case ACTIVE_ELECTRICAL_OUTPUT_POWER_ESTIMATION:
                    _diagnosticsSummaryInfo["ActiveElectricalOpPowerEstmation"] = GetDisplayModeValue(attribute);
                    break;
            }

            // The event carries the shared dictionary itself.
            this.NotifyHMIEventOccured(new UiEventMessage[] { new HMIEventMessage(panelId, "DiagnosticsSummaryChange", _diagnosticsSummaryInfo) });
        }
    }
}
