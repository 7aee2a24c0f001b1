/*
 * Builds a diagnostics summary for a drive panel as a string-to-string dictionary and keeps it
 * current. On a GetDiagnosticsSummary request it reads the listed parameters' "Value" attributes
 * from the RAM configuration, subscribes to their ValueChanged events and fills the dictionary
 * from their displayed or decoded values. Initialization must run first, because it resolves the
 * parameter manager, the system device brick and the RAM configuration. After that, each value
 * change overwrites the matching entry and pushes the whole dictionary to the HMI as a
 * "DiagnosticsSummaryChange" event. Releasing unsubscribes the handlers and empties the
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Ats48PlusDrivePanelPresenters.Properties;
using CommonDtmShared.Common;
using DriveTransportServices;
using GUIDeviceLibrary.SketchView;
using KernelInterfaces.Techno;
using Newtonsoft.Json;
using ParametersManager.Architecture;
using ParametersManager.Services;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using UIMessagesLibrary.UISpecificMessages;
using Ats48PlusParameterManager;
using RENLAVO.SysDev.Architecture;


namespace ATS48PlusDrivePanelPresenters.Diagnostics
{
    public class DiagnosticsSummaryBusiness : SketchViewBaseBusinessPresenter
    {
        /// <summary>
        /// Parameter ids looked up in the RAM configuration. They are also the switch labels
        /// matched against attribute.Parent.Id in both the summary loop and the change handler.
        /// </summary>
        private const string LastDetectedAlarm= "LALR";
        private const string LastDetectedAlarmDate = "LAMD";
        private const string LastDetectedAlarmTime = "LADM";
        private const string AlarmGroupStatus = "AGS";
        private const string LastDetectedFault = "LFT";
        private const string Ps30 = "PS30";
        private const string DriveState = "HMIS";
        private const string DriveRunningTime = "PTHH";
        private const string MotorRunningTime = "RTHH";
        private const string NumberOfMotorStarts = "NSM";
        private const string ActiveElectricalOutputPowerEstimation = "EPRW";

        /// <summary>
        /// Fault date and time strings, filled by UpdateTimeStampValue from a direct drive read and
        /// cleared to empty whenever the drive is offline or the read is not OK.
        /// </summary>
        private string _lastDetectedFaultDate;
        private string _lastDetectedFaultTime;
        /// <summary>
        /// Alarm text, date and time are cached separately so that a change to any one of them can
        /// rebuild the combined "LastAlarm" entry from the other two.
        /// </summary>
        private string _lastDetectedAlarm;
        private string _lastDetectedAlarmDate;
        private string _lastDetectedAlarmTime;
        
        /// <summary>
        /// HMI functioning data.
        /// </summary>
        private readonly Dictionary<string, string> _diagnosticsSummaryInfo = new Dictionary<string, string>();
        /// <summary>
        /// Resolved in InitializePresenter. It is null if the element is not an
        /// AtlasParameterManagerBrick, which makes initialization report failure.
        /// </summary>
        private ParametersManagerBrick _devicePm;
        private IConfiguration _ramConfiguration;
        /// <summary>
        /// Every attribute subscribed by ReadParameterValueAttribute, in first-read order. The
        /// summary loop walks it, and ReleasePresenter detaches from it.
        /// </summary>
        private List<IAttribute> _attributes;
        private DeviceBrick _systemBrick;

        /// <summary>
        /// Each check is combined into the result, but a missing brick does not stop the later
        /// steps. The non-short-circuit '&amp;' on the return makes base.InitializePresenter run
        /// even when earlier steps have failed.
        /// </summary>
        public override bool InitializePresenter(string panelIdName)
        {
            var success = true;
            _devicePm = kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(kernel?.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel") as AtlasParameterManagerBrick;

            var device = kernel?.ElementsProvider?.GetElement<DeviceBrick>(kernel?.DomainId + "#DEV#Drive#DeviceModule.DD.Device");
            _systemBrick = device?.GetRootDevice() as SystemDeviceBrick;
            if (_systemBrick == null || _devicePm == null)
            {
                success = false;
            }

            // The list survives release and re-initialization, so attributes read in an earlier
            // session stay in it.
            if (_attributes == null)
            {
                _attributes = new List<IAttribute>();
            }
            success &= LoadConfiguration();

            return success & base.InitializePresenter(panelIdName);
        }

        /// <summary>
        /// Detaches the handler from every tracked attribute, so no further change events reach
        /// this presenter. Clearing the dictionary means the next summary request adds every entry
        /// afresh.
        /// </summary>
        public override bool ReleasePresenter()
        {
            if (_attributes != null)
            {
                foreach (var attribute in _attributes)
                {
                    if (attribute != null)
                    {
                        attribute.ValueChanged -= AttributeOnValueChanged;
                    }
                }
            }
            _diagnosticsSummaryInfo?.Clear();
            return base.ReleasePresenter();
        }


        /// <summary>
        /// Only GetInfoRqst is handled; any other request, or a null InfoId, yields a null
        /// response. "IsPS3FDT" goes to the base implementation and every other id goes to this
        /// class's override.
        /// </summary>
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            UiResponseMessage response = null;
            if (request != null)
            {
                if (request is GetInfoRqst getInfoRqst)
                {
                    if (getInfoRqst.InfoId != null && getInfoRqst.InfoId != "IsPS3FDT")
                    {
                        response = GetInfoIdValue(getInfoRqst.InfoId);
                    }
                    else if(getInfoRqst.InfoId != null && getInfoRqst.InfoId == "IsPS3FDT")
                    {
                        response = base.GetInfoIdValue(getInfoRqst.InfoId);
                    }
                    
                }
            }
            return response;
        }

        /// <summary>
        /// Any non-empty id gets a response carrying that id, but only "GetDiagnosticsSummary" gets
        /// a value. The value is the live dictionary instance, not a copy.
        /// </summary>
        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            GetInfoRsp response = null;

            if (!string.IsNullOrEmpty(infoId))
            {
                response = new GetInfoRsp(panelId) { InfoId = infoId };

                if (infoId == "GetDiagnosticsSummary")
                {
                    response.Value = GetDiagnosticsSummaryInfo();
                }
            }
            return response;
        }

        #region Private Methods

        /// <summary>
        /// Returns false when the parameter manager, the "DeviceParameters" model or its "RAM"
        /// configuration is missing. In that case ReadParameterValueAttribute reads nothing later.
        /// </summary>
        private bool LoadConfiguration()
        {
            _ramConfiguration = _devicePm?.GetModel("DeviceParameters")?.GetConfiguration("RAM");
            return _ramConfiguration != null;
        }

        /// <summary>
        /// Runs in two passes. First it reads and subscribes every listed parameter, then it walks
        /// all tracked attributes and dispatches on the parameter id. The helpers add an entry only
        /// when its key is absent, so a second request keeps the first values, and the change
        /// handler's updates are what keep them current. PS30 has no case here; it is read only so
        /// that its change event is subscribed.
        /// </summary>
        private Dictionary<string, string> GetDiagnosticsSummaryInfo()
        {
            foreach (var paramId in new List<string>() { LastDetectedAlarm,
                LastDetectedAlarmDate, LastDetectedAlarmTime,
                AlarmGroupStatus, LastDetectedFault, Ps30, DriveState,
                DriveRunningTime, MotorRunningTime, NumberOfMotorStarts,
                ActiveElectricalOutputPowerEstimation })
            {
                // Read LALR, LAMD, LADM, AGS, LFT, PS30, HMIS, PTHH, RTHH, NSM, EPRW attributes
                ReadParameterValueAttribute(paramId);
            }

            // Alarm text, date and time are only cached in this loop. They are combined after it,
            // so their order in the list does not matter.
            foreach (IAttribute attribute in _attributes)
            {
                switch (attribute?.Parent?.Id)
                {
                    case LastDetectedFault:
                        GetLastDetectedFault(attribute);
                        break;
                    case LastDetectedAlarm:
                        _lastDetectedAlarm = attribute.AsDisplayedValue() + " [" + attribute.AsString()+"]";
                        break;
                    case LastDetectedAlarmDate:
                        _lastDetectedAlarmDate = GetDate(attribute);
                        break;
                    case LastDetectedAlarmTime:
                        _lastDetectedAlarmTime = GetTime(attribute);
                        break;
                    case AlarmGroupStatus:
                        GetAlarmGroupStatus(attribute);
                        break;
                    case DriveState:
                        GetDriveState(attribute);
                        break;
                    case DriveRunningTime:
                        GetDriveRunningTime(attribute);
                        break;
                    case MotorRunningTime:
                        GetMotorRunningTime(attribute);
                        break;
                    case NumberOfMotorStarts:
                        GetNumberOfMotorsStarts(attribute);
                        break;
                    case ActiveElectricalOutputPowerEstimation:
                        GetActiveElectricalOutputPowerEstimation(attribute);
                        break;
                }
            }

            // The alarm text always contains " [" once the LALR attribute has been seen, so this
            // check only fails when that parameter was not found. The date and time are appended
            // only if both are present and the date parses.
            if (!string.IsNullOrEmpty(_lastDetectedAlarm))
            {
                var lastDetectedAlarm = _lastDetectedAlarm;
                if (!string.IsNullOrEmpty(_lastDetectedAlarmDate) && !string.IsNullOrEmpty(_lastDetectedAlarmTime) && IsValidDate(_lastDetectedAlarmDate))
                {
                    lastDetectedAlarm = _lastDetectedAlarm +"   "+ _lastDetectedAlarmDate +"   "+ _lastDetectedAlarmTime;
                }

                if (!_diagnosticsSummaryInfo.ContainsKey("LastAlarm"))
                {
                    _diagnosticsSummaryInfo.Add("LastAlarm", lastDetectedAlarm);
                }
            }

            return _diagnosticsSummaryInfo;
        }

        /// <summary>
        /// GetDisplayModeValue returns an empty string when the display service gives nothing back,
        /// and that empty string is stored as the value.
        /// </summary>
        private void GetActiveElectricalOutputPowerEstimation(IAttribute attribute)
        {
            if (!_diagnosticsSummaryInfo.ContainsKey("ActiveElectricalOpPowerEstmation"))
            {
                _diagnosticsSummaryInfo.Add("ActiveElectricalOpPowerEstmation", GetDisplayModeValue(attribute));
            }
        }

        private void GetNumberOfMotorsStarts(IAttribute attribute)
        {
            if (!_diagnosticsSummaryInfo.ContainsKey("NumberOfMotorStarts"))
            {
                _diagnosticsSummaryInfo.Add("NumberOfMotorStarts", GetDisplayModeValue(attribute));
            }
        }

        /// <summary>
        /// The raw value must be an integer string, or Convert.ToInt32 throws. It is formatted as
        /// hours:minutes:seconds by HoursToTime.
        /// </summary>
        private void GetMotorRunningTime(IAttribute attribute)
        {
            if (!_diagnosticsSummaryInfo.ContainsKey("MotorRunTime"))
            {
                var motorRunningTime = HoursToTime(Convert.ToInt32(attribute.AsString()));
                _diagnosticsSummaryInfo.Add("MotorRunTime", motorRunningTime);
            }
        }

        private void GetDriveRunningTime(IAttribute attribute)
        {
            if (!_diagnosticsSummaryInfo.ContainsKey("DriveRunningTime"))
            {
                var driveRunningTime = HoursToTime(Convert.ToInt32(attribute.AsString()));
                _diagnosticsSummaryInfo.Add("DriveRunningTime", driveRunningTime);
            }
        }

        /// <summary>
        /// "---" is shown while offline, so a stale state is not displayed. The change handler
        /// later writes the displayed value with no online check.
        /// </summary>
        private void GetDriveState(IAttribute attribute)
        {
            if (!_diagnosticsSummaryInfo.ContainsKey("DriveState"))
            {
                var driveState = "---";
                if (IsOnline)
                {
                    driveState = attribute.AsDisplayedValue();
                }
                _diagnosticsSummaryInfo.Add("DriveState", driveState);
            }
        }

        /// <summary>
        /// Maps the first five flags of ReadAGSValue to AlarmGroup1 to AlarmGroup5. The sixth flag,
        /// taken from bit 15, is not stored.
        /// </summary>
        private void GetAlarmGroupStatus(IAttribute attribute)
        {
            var agsValue = ReadAGSValue(attribute);
            // Read AGS checkbox values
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
        }

        /// <summary>
        /// Refreshes the fault timestamp from the drive first, then appends date and time only when
        /// both are present and the date parses back as a DateTime. Example: text "X [12]" with
        /// date and time becomes "X [12]   &lt;date&gt;   &lt;time&gt;", with three spaces between
        /// parts.
        /// </summary>
        private void GetLastDetectedFault(IAttribute attribute)
        {
            UpdateFaultTimeStamp();
            var lastFault = attribute.AsDisplayedValue() + " [" + attribute.AsString()+"]";
            if (!_diagnosticsSummaryInfo.ContainsKey("LastFault"))
            {
                if (!string.IsNullOrEmpty(_lastDetectedFaultDate) && !string.IsNullOrEmpty(_lastDetectedFaultTime) && IsValidDate(_lastDetectedFaultDate))
                {
                    lastFault = lastFault + "   " + _lastDetectedFaultDate + "   " + _lastDetectedFaultTime;
                }
                _diagnosticsSummaryInfo.Add("LastFault", lastFault);
            }
        }
      
        /// <summary>
        /// Returns null when the id is empty, the configuration is not loaded or the parameter has
        /// no "Value" attribute. The caller in the change handler relies on that null to skip work.
        /// </summary>
        private IAttribute ReadParameterValueAttribute(string paramId)
        {
            IAttribute attribute = null;
            if (!string.IsNullOrEmpty(paramId) && _ramConfiguration != null)
            {
                attribute = _ramConfiguration?.GetParameter(paramId)?.GetAttribute("Value");
                if (attribute != null)
                {
                    // The handler is detached before it is attached, so repeated calls for the same
                    // attribute keep a single subscription. The list check below only prevents
                    // duplicate list entries.
                    attribute.ValueChanged -= AttributeOnValueChanged;
                    attribute.ValueChanged += AttributeOnValueChanged;
                    if (_attributes?.Contains(attribute) == false)
                    {
                        _attributes?.Add(attribute);
                    }
                }
            }
            return attribute;
        }

        // This method gets the last fault time stamp from drive. 
        private void UpdateFaultTimeStamp()
        {
            // When online, sends "ReadObjects" with the single argument 0x1200 as a UInt16. It
            // expects a two-element result: a bool, then a ReadObjectResult array holding exactly
            // one entry. Any other shape leaves the previous date and time unchanged.
            if (IsOnline)
            {
                var readArgs = new object[] { Convert.ToUInt16(0x1200) };
                var readResult = _systemBrick?.ProtocolsManager?.ExecuteCommunicationService("ReadObjects", readArgs);
                if (readResult != null && readResult.Length == 2 && readResult[0] is bool && readResult[1] is DriveTransportTypes.ReadObjectResult[])
                {
                    var readResults = (DriveTransportTypes.ReadObjectResult[])readResult[1]; 
                    if (readResults != null && readResults.Length == 1)
                    {
                        UpdateTimeStampValue(readResults[0]);
                    }
                }
            }
            else
            {
                _lastDetectedFaultDate = "";
                _lastDetectedFaultTime = "";
            }
        }
        
        /// <summary>
        /// Clears both strings first, so a failed read or a payload shorter than 12 bytes shows no
        /// timestamp instead of a stale one.
        /// </summary>
        private void UpdateTimeStampValue(DriveTransportTypes.ReadObjectResult readObjectResult)
        {
            _lastDetectedFaultDate = "";
            _lastDetectedFaultTime = "";
            var recData = readObjectResult.value;
            if (readObjectResult.result == DriveTransportTypes.eReadWriteObj.RWO_READ_OK && recData != null && readObjectResult.length >= 12)
            {
                // The bytes are swapped before BitConverter, so on a little-endian host byte 3
                // becomes the high byte and byte 4 the low byte of the packed date.
                var lastDetectedSysTimeCode = new byte[] { recData[4], recData[3] };
                var dateValue = BitConverter.ToUInt16(lastDetectedSysTimeCode, 0);
                
                _lastDetectedFaultDate = ConstructDate(dateValue);
                // Passed as {byte 9, byte 8}, and ConstructTime treats the first element as
                // minutes and the second as hours.
                var lastDetectedSysTime = new byte[] { recData[9], recData[8] };
                _lastDetectedFaultTime = ConstructTime(lastDetectedSysTime);
            }
        }
        
        /// <summary>
        /// Asks the ParametersManagerServices internal service for the attribute's UI display text.
        /// It returns an empty string for a null attribute or an empty or null first result; kernel
        /// itself is not null-checked.
        /// </summary>
        private string GetDisplayModeValue(IAttribute attribute)
        {
            var uIValue = string.Empty;
            if (attribute != null)
            {
                var uiDisplayResult = kernel.ServicesManager.ExecuteInternalService("ParametersManagerServices",
                    new object[] { PMServicesType.GetUiDisplay, attribute });
                if (uiDisplayResult != null && uiDisplayResult.Length > 0 && uiDisplayResult?[0] != null)
                {
                    uIValue = uiDisplayResult[0].ToString();
                }
            }

            return uIValue;
        }
        
        /// <summary>
        /// Returns six strings, each ACTIVE or INACTIVE. Entries 0 to 4 follow bits 0 to 4, and
        /// entry 5 follows bit 15. Example: a value of 5 (binary 101) marks entries 0 and 2 active
        /// and leaves the rest inactive. The string must parse as a UInt16, or Convert throws.
        /// </summary>
        private List<string> ReadAGSValue(IAttribute agsValueAttribute)
        {
            var agsCheckSetting = new List<string>(){Resource.INACTIVE, Resource.INACTIVE , Resource.INACTIVE ,
                                                     Resource.INACTIVE , Resource.INACTIVE , Resource.INACTIVE};

            if (agsValueAttribute != null)
            {
                var agsValue = Convert.ToUInt16(agsValueAttribute.AsString());
                // Zero leaves the all-INACTIVE defaults as they are.
                if (agsValue != 0)
                {
                    agsCheckSetting[0] = ((agsValue >> 0) & 0x1) == 1 ? Resource.ACTIVE : Resource.INACTIVE;
                    agsCheckSetting[1] = ((agsValue >> 1) & 0x1) == 1 ? Resource.ACTIVE : Resource.INACTIVE;
                    agsCheckSetting[2] = ((agsValue >> 2) & 0x1) == 1 ? Resource.ACTIVE : Resource.INACTIVE;
                    agsCheckSetting[3] = ((agsValue >> 3) & 0x1) == 1 ? Resource.ACTIVE : Resource.INACTIVE;
                    agsCheckSetting[4] = ((agsValue >> 4) & 0x1) == 1 ? Resource.ACTIVE : Resource.INACTIVE;
                    agsCheckSetting[5] = ((agsValue >> 15) & 0x1) == 1 ? Resource.ACTIVE : Resource.INACTIVE;
                }
            }
            return agsCheckSetting;
        }

        /// <summary>
        /// The displayed value must parse as a ushort packed date. Otherwise the result is an empty
        /// string, which later blocks the date from being appended.
        /// </summary>
        private string GetDate(IAttribute attribute)
        {
            var dateString = "";
            if (ushort.TryParse((attribute.AsDisplayedValue()), out var dateValue))
            {
                dateString = ConstructDate(dateValue);
            }

            return dateString;
        }

        /// <summary>
        /// Parses with the current culture, which matches the short date pattern ConstructDate
        /// writes, so a constructed date passes and an empty string fails.
        /// </summary>
        private bool IsValidDate(string date)
        {
            return DateTime.TryParse(date, out _);
        }
        
        /// <summary>
        /// Zero means no date and gives an empty string. Example: 12910 splits into day 12910 &amp;
        /// 0x1F = 14, month (12910 &gt;&gt; 5) &amp; 0xF = 3, and year 12910 &gt;&gt; 9 = 25, which
        /// becomes 2025. The result is formatted with the current culture's short date pattern.
        /// </summary>
        private string ConstructDate(ushort dateValue)
        {
            const ushort startYear = 2000;
            var dateString = "";
            if (dateValue != 0)
            {
                //    bit 0..4 : day of the month
                //    bit 5..8 : month
                //    bit 9..15 : year since 2000
                var day = (ushort)(dateValue & 0x1F);       //Get Bits 0-4
                var month = (ushort)((dateValue >> 5) & 0xF);    //Get Bits 5-8
                var year = (ushort)(dateValue >> 9);             //Get Bits 9-15
                year += startYear;
                var timeStamp = new DateTime(year, month, day);
                var culture = new CultureInfo(Thread.CurrentThread.CurrentCulture.ToString());
                dateString = timeStamp.ToString(culture.DateTimeFormat.ShortDatePattern);
            }

            return dateString;
        }

        /// <summary>
        /// Uses the attribute's raw bytes in the same two-byte layout, minutes first and hours
        /// second, that ConstructTime expects.
        /// </summary>
        private string GetTime(IAttribute attribute)
        {
            var recData = attribute.AsBytes();
            return ConstructTime(recData);
        }
        
        /// <summary>
        /// Accepts exactly two bytes; anything else yields an empty string. Example: {30, 14} gives
        /// minute 30 and hour 14, shown as "14:30", or "02:30 PM" when the culture defines an AM
        /// designator.
        /// </summary>
        private string ConstructTime(byte[] timeBytes)
        {
            var timeString = "";
            if (timeBytes != null && timeBytes.Length == 2)
            {
                var minute = Convert.ToUInt16(timeBytes[0].ToString(), 10);
                var hour = Convert.ToUInt16(timeBytes[1].ToString(), 10);
                var timeStamp = Convert.ToDateTime(string.Format("{0:00}:{1:00}", hour, minute));

                var cfmt = DateTimeFormatInfo.CurrentInfo.AMDesignator == string.Empty ? "HH:mm" : "hh:mm tt";

                timeString = timeStamp.ToString(cfmt);
            }

            return timeString;
        }
        
       
        /// <summary>
        /// Converts whole hours through seconds into a TimeSpan and prints total hours, so values
        /// over 24 are not wrapped into days. Example: 30 hours gives 108000 seconds and
        /// "30:00:00". Minutes and seconds are always 00 because the input is whole hours.
        /// </summary>
        private string HoursToTime(int hours) 
        {
            var seconds = hours * 3600;
            var timeSpan = new TimeSpan(0, 0, seconds);
            return $"{(int)timeSpan.TotalHours:0}:{timeSpan.Minutes:00}:{timeSpan.Seconds:00}";
        }

        /// <summary>
        /// Each case overwrites its entry with the indexer, unlike the add-if-absent helpers. Every
        /// call, including unmatched ids, ends by sending the whole dictionary to the HMI.
        /// </summary>
        private void AttributeOnValueChanged(object sender, IAttribute attribute)
        {
            var parameterId = attribute.Parent.Id;
            switch (parameterId)
            {
                // A PS30 change re-reads the LFT attribute and runs this handler again with it.
                // That refreshes "LastFault" and sends its own notification before this call sends
                // another one.
                case Ps30:
                {
                    var attVal = ReadParameterValueAttribute(LastDetectedFault);
                    if (attVal == null)
                    {
                        break;
                    }
                    AttributeOnValueChanged(this, attVal);
                    break;
                }
                case LastDetectedFault:
                {
                    UpdateFaultTimeStamp();
                    var val = attribute.AsDisplayedValue() + " [" + attribute.AsString()+"]";
                    // Unlike GetLastDetectedFault, this path does not run IsValidDate before
                    // appending the timestamp.
                    if (!string.IsNullOrEmpty(_lastDetectedFaultDate) && !string.IsNullOrEmpty(_lastDetectedFaultTime))
                    {
                        val = val + "   " + _lastDetectedFaultDate + "   " + _lastDetectedFaultTime;
                    }
                    _diagnosticsSummaryInfo["LastFault"] = val;
                    break;
                }
                case LastDetectedAlarm:
                {
                    _lastDetectedAlarm = attribute.AsDisplayedValue()  + " [" + attribute.AsString()+"]";
                    if (!string.IsNullOrEmpty(_lastDetectedAlarmDate) && !string.IsNullOrEmpty(_lastDetectedAlarmTime))
                    {
                        _lastDetectedAlarm = _lastDetectedAlarm + "   " + _lastDetectedAlarmDate + "   " + _lastDetectedAlarmTime;
                    }
                    _diagnosticsSummaryInfo["LastAlarm"] = _lastDetectedAlarm;
                    break;
                }
                // Rebuilds "LastAlarm" from the cached text and time as they stand. Separators are
                // added even when a part is empty.
                case LastDetectedAlarmDate:
                {
                    _lastDetectedAlarmDate = GetDate(attribute);
                    var lastAlarm = _lastDetectedAlarm + "   " + _lastDetectedAlarmDate + "   " + _lastDetectedAlarmTime;
                    _diagnosticsSummaryInfo["LastAlarm"] = lastAlarm;
                    break;
                }
                case LastDetectedAlarmTime:
                {
                    _lastDetectedAlarmTime = GetTime(attribute);
                    var lastAlarm = _lastDetectedAlarm + "   " + _lastDetectedAlarmDate + "   " + _lastDetectedAlarmTime;
                    _diagnosticsSummaryInfo["LastAlarm"] = lastAlarm;
                    break;
                }
                // As at first read, only the first five flags are published; the bit-15 entry is
                // left out.
                case AlarmGroupStatus:
                {
                    // Read AGS checkbox values
                    var agsValue = ReadAGSValue(attribute);
                    _diagnosticsSummaryInfo["AlarmGroup1"] = agsValue[0];
                    _diagnosticsSummaryInfo["AlarmGroup2"] = agsValue[1];
                    _diagnosticsSummaryInfo["AlarmGroup3"] = agsValue[2];
                    _diagnosticsSummaryInfo["AlarmGroup4"] = agsValue[3];
                    _diagnosticsSummaryInfo["AlarmGroup5"] = agsValue[4];
                    break;
                }
                // Writes the displayed state without checking IsOnline, so this value replaces the
                // "---" written while offline.
                case DriveState:
                {
                    _diagnosticsSummaryInfo["DriveState"] = attribute.AsDisplayedValue();
                    break;
                }
                case DriveRunningTime:
                {
                    var driveRunningTime = HoursToTime(Convert.ToInt32(attribute.AsString()));
                    _diagnosticsSummaryInfo["DriveRunningTime"] = driveRunningTime;
                    break;
                }
                case MotorRunningTime:
                {
                    var motorRunningTime = HoursToTime(Convert.ToInt32(attribute.AsString()));
                    _diagnosticsSummaryInfo["MotorRunTime"] = motorRunningTime;
                    break;
                }
                // Uses the attribute's displayed value, whereas the first read used the UI display
                // service for this entry.
                case NumberOfMotorStarts:
                {
                    var numberOfMotorStarts = attribute.AsDisplayedValue();
                    _diagnosticsSummaryInfo["NumberOfMotorStarts"] = numberOfMotorStarts;
                    break;
                }
                case ActiveElectricalOutputPowerEstimation:
                {
                    _diagnosticsSummaryInfo["ActiveElectricalOpPowerEstmation"] = GetDisplayModeValue(attribute);
                    break;
                }
                default:
                    break;
            }
            NotifyHMIEventOccured(new UiEventMessage[] { new HMIEventMessage(panelId, "DiagnosticsSummaryChange", _diagnosticsSummaryInfo) });
        }

        #endregion
    }
}
