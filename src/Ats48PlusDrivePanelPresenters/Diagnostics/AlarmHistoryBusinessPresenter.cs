/*
 * Loads a drive's alarm history for a diagnostics panel and turns it into a list of AlarmInfo
 * entries with code, label, date, time, cause and remedy. Initialize finds the device's protocol
 * manager and the RAM and Alarms configurations, and subscribes to the ALCT value so that a change
 * triggers a reload. The history is uploaded from the drive as a JSON file, read from a temporary
 * copy and deserialized. Each alarm value is then mapped to a code through the LALR enumeration
 * and enriched from the Alarms configuration. The list is built lazily on the first notification
 * request, and it is rebuilt and pushed to the HMI when ALCT changes or when synchronization
 * reports YES.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using DiagnosticCommon;
using DiagnosticPresenter;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary.UISpecificMessages;
using KernelInterfaces.Techno;
using Newtonsoft.Json;
using ATS48PlusDriveCommon;

namespace ATS48PlusDrivePanelPresenters.Diagnostics
{
    /// <summary>
    /// Holds the last deserialized history and the list built from it. Both are shared by the lazy
    /// path in GetNotification and the refresh path in UpdateWarningHistoryData, and the cause and
    /// remedy lookups read only that list.
    /// </summary>
    public class AlarmHistoryBusinessPresenter : BaseNotificationBusinessPresenter
    {
        #region Private const
        private const string Alct = "ALCT";
        private const string Lalr = "LALR";
        #endregion

        #region Private fields
        private ParametersManagerBrick _devicePm;
        private IProtocolsManagerPort _protocolsManager;
        /// <summary>
        /// Holds the last history that deserialized. GetAlarmHistory returns it unchanged when
        /// offline or when the upload fails, so a failed refresh keeps the earlier data.
        /// </summary>
        private AlarmHistoryData _alarmHistory;
        /// <summary>
        /// Enumeration whose possible values link alarm codes, raw alarm numbers and long labels.
        /// It is null when RAM has no LALR value attribute, and then every alarm gets an empty code
        /// and label.
        /// </summary>
        private IEnumerableAttribute _lalrAttribute;
        private IAttribute _alctAttribute;
        private IConfiguration _ramConfiguration;
        private IConfiguration _alarmConfiguration;
        /// <summary>
        /// Null until the first GetNotification or refresh builds it.
        /// </summary>
        private List<AlarmInfo> _alarmInfoList;
        #endregion

        public override bool ReleasePresenter()
        {
            // Unsubscribes the handler added in Initialize, so ALCT changes stop reloading the
            // history after release.
            if (_alctAttribute != null)
            {
                _alctAttribute.ValueChanged -= AlctAttributeOnValueChanged;
            }
            return base.ReleasePresenter();
        }

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            KernelInterfaces.Techno.UiResponseMessage response = null;

            try
            {
                // Only the UploadAlarmHistory action is handled here; other actions and other
                // request kinds go to the base presenter. An exception from either path leaves the
                // response null.
                if (request is PerformActionRqst performAction)
                {
                    response = performAction.ActionId == "UploadAlarmHistory"
                        ? PerformAction(performAction.ActionId, performAction.Arguments)
                        : base.TreatCurrentRequest(request);
                    
                }
                else
                {
                    response = base.TreatCurrentRequest(request);
                }

            }
            catch (Exception)
            {
            }

            return response;
        }

        #region Protected Methods

        protected override bool Initialize()
        {
            bool result = true;

            // Both elements are looked up by the domain id joined with a fixed element path.
            string domainId = kernel.DomainId;
            DeviceBrick deviceBrick =
                kernel.ElementsProvider.GetElement<DeviceBrick>(domainId + "#DEV#Drive#DeviceModule.DD.Device");

            _protocolsManager = deviceBrick.ProtocolsManager;
            ParametersManagerBrick parameterModel = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId +
                                                                                                              "#DEV#Drive#DeviceModule.CD.ParameterModel");
            if (parameterModel != null)
            {
                _devicePm = parameterModel;

                IModel deviceModel = _devicePm.GetModel("DeviceParameters");
                // Null-conditional lookups leave the configurations and attributes null when the
                // model or a parameter is missing, and later code checks for that and falls back
                // to empty results. Only a missing parameter model makes Initialize report
                // failure.
                _ramConfiguration = deviceModel?.GetConfiguration("RAM");
                _alarmConfiguration = deviceModel?.GetConfiguration("Alarms");

                _alctAttribute = _ramConfiguration?.GetParameter(Alct)?.GetAttribute("Value");
                if (_alctAttribute != null)
                {
                    _alctAttribute.ValueChanged += AlctAttributeOnValueChanged;
                }

                _lalrAttribute = _ramConfiguration?.GetParameter(Lalr)?.GetAttribute("Value") as IEnumerableAttribute;
            }
            else
            {
                result = false;
            }


            return result;
        }

        protected override object GetNotification()
        {
            try
            {
                // The history is fetched only once here; later calls return the cached list, and
                // refreshes go through UpdateWarningHistoryData. If nothing was deserialized, the
                // field stays null, this call returns an empty list and the next call tries again.
                if (_alarmHistory==null)
                {
                    _alarmHistory = GetAlarmHistory() as AlarmHistoryData;
                    _alarmInfoList = ConstructAlarmInfoFromHistoryData(_alarmHistory);
                    _alarmInfoList.Reverse();
                }

            }
            catch (Exception)
            {
            }

            return _alarmInfoList;
        }

        protected override string GetProbableCause(string id)
        {
            string probableCause = string.Empty;
            try
            {
                // Scans the cached list for the entry with this id, and ids are unique there. If
                // the list was never built, the loop throws and the empty string is returned.
                foreach (AlarmInfo alarmInfo in _alarmInfoList)
                {
                    if (alarmInfo.Id == id)
                    {
                        probableCause = alarmInfo.ProbableCauseForAlarm;
                    }
                }
            }
            catch (Exception)
            {
            }
            return probableCause;
        }

        protected override string GetTroubleshootLink(string id)
        {
            string troubleShootSection = string.Empty;
            try
            {
                // Same lookup as GetProbableCause, returning the Remedy text stored with the
                // entry.
                foreach (AlarmInfo alarmInfo in _alarmInfoList)
                {
                    if (alarmInfo.Id == id)
                    {
                        troubleShootSection = alarmInfo.TroubleshootSection;
                    }
                }
            }
            catch (Exception)
            {
            }
            return troubleShootSection;
        }

        protected override DataTable GetNotificationParameterList(string id, int controlId)
        {
            //System records have no parameter list on alarms history
            return null;
        }

        protected override void OnSynchronizationChanged(object sender, IAttribute attribute)
        {
            base.OnSynchronizationChanged(sender, attribute);
            // The history is reloaded only when the synchronization attribute reads YES, after the
            // base handling has run.
            if (attribute.AsString().Equals("YES"))
            {
                UpdateWarningHistoryData();
            }
        }

        #endregion

        #region Private Method

        private void AlctAttributeOnValueChanged(object sender, IAttribute attribute)
        {
            UpdateWarningHistoryData();
        }

        /// <summary>
        /// Shows the upload progress indicator, refetches and rebuilds the list, sends it to the
        /// HMI as UpdteAlarmInfo, then hides the indicator. Unlike GetNotification, it always
        /// fetches again.
        /// </summary>
        private void UpdateWarningHistoryData()
        {
            SendInfoToHMI("ShowFaultUploadProgressImage", true);
            _alarmHistory = GetAlarmHistory() as AlarmHistoryData;
            // Empties the previous list instance in place before a new one replaces it, so any
            // holder of the old reference also sees it empty.
            _alarmInfoList?.Clear();
            _alarmInfoList = ConstructAlarmInfoFromHistoryData(_alarmHistory);
            _alarmInfoList.Reverse();
            SendInfoToHMI("UpdteAlarmInfo", _alarmInfoList);
            SendInfoToHMI("ShowFaultUploadProgressImage", false);
        }

        private UiResponseMessage PerformAction(string actionId, object arguments)
        {
            // Success is set to true whether or not any history could be loaded, so an empty list
            // counts as a successful result.
            PerformActionRspExt response = new PerformActionRspExt(panelId)
            {
                ActionId = actionId,
                Success = true,
            };

            if (actionId == "UploadAlarmHistory")
            {
                response.Result = GetNotification();
            }

            return response;
        }

        private object GetAlarmHistory()
        {
            try
            {
                // The download goes to a fixed file name in the temp folder, and that file is
                // deleted after it has been read.
                string saveFilePath = Path.Combine(Path.GetTempPath(), "AlarmsHist.json");

                // When offline, no upload is tried and the previously loaded history is returned.
                if (IsOnline)
                {
                    if (UploadFile("Proc:/Drive/Log/AlarmsHist.json", saveFilePath))
                    {
                        string readText = File.ReadAllText(saveFilePath, new UTF7Encoding());
                        _alarmHistory = Newtonsoft.Json.JsonConvert.DeserializeObject<AlarmHistoryData>(readText);
                        File.Delete(saveFilePath);
                    }
                }
            }
            catch (Exception)
            {
                //Not Able to upload file
            }

            return _alarmHistory;
        }

        private bool UploadFile(string filePath, string saveFilePath)
        {
            var isFileUploaded = false;

            // No transfer is attempted without a protocol manager or while it reports a timeout.
            if (_protocolsManager != null && !_protocolsManager.IsInTimeout())
            {
                string errorMessage = null;
                var transferArgs = new FMP.FileTransfert.FileTransferArgs
                {
                    FileOpenMode = "r",
                    FilePath = filePath,
                    OperationAborted = true
                };

                // The service result is read by position: element 0 is a success flag parsed from
                // text, element 1 holds the file bytes, and element 2 holds an error message when
                // no bytes came back.
                var transferResult = _protocolsManager.ExecuteCommunicationService("UploadFile", new object[] { transferArgs });
                if (transferResult != null && transferResult.Length > 0)
                {
                    // A flag that does not parse as a boolean counts as failure.
                    Boolean.TryParse(transferResult[0].ToString(), out var transferStatus);
                    if (transferStatus)
                    {
                        var data = transferResult[1] as byte[];
                        if (data == null)
                        {
                            transferStatus = false;
                            errorMessage = transferResult[2] as string;
                        }
                        else
                        {
                            // Only a successful transfer with data writes the local file and
                            // returns true; every other outcome returns false.
                            File.WriteAllBytes(saveFilePath, data);
                            isFileUploaded = true;
                        }
                    }
                }
            }

            return isFileUploaded;
        }

        private List<AlarmInfo> ConstructAlarmInfoFromHistoryData(AlarmHistoryData alarmHistoryData)
        {
            // Keyed by alarm id so that repeated ids keep only their first entry. For example,
            // alarms with ids 1, 2, 2 and 3 give three entries, and the first id-2 alarm is kept.
            var alarmInfoDic = new Dictionary<string, AlarmInfo>();
            if (alarmHistoryData!=null)
            {
                foreach (var alarm in alarmHistoryData.Alarms)
                {
                    // An alarm value with no matching LALR entry gives an empty code, and then
                    // cause, remedy and long label all stay empty.
                    string alarmCode = GetAlarmCodeFromValue(alarm.Val);
                    string alarmCause = string.Empty;
                    string alarmTroubleShoot = string.Empty;
                    if (!string.IsNullOrEmpty(alarmCode))
                    {
                        GetAlarmCauseAndTroubleShoot(alarmCode, ref alarmCause, ref alarmTroubleShoot);
                    }

                    var alarmInfo = new AlarmInfo
                    {
                        Id = alarm.Id.ToString(),
                        Code = alarmCode,
                        LongLabel = GetAlarmLongLabelFromCode(alarmCode),
                        Date = alarm.Date,
                        TimeStamp = alarm.Time,
                        ProbableCauseForAlarm = alarmCause,
                        TroubleshootSection = alarmTroubleShoot
                    };

                    if (!alarmInfoDic.ContainsKey(alarmInfo.Id))
                    {
                        alarmInfoDic.Add(alarmInfo.Id, alarmInfo);
                    }
                }
            }

            return new List<AlarmInfo>(alarmInfoDic.Values);
        }

        private void GetAlarmCauseAndTroubleShoot(string code, ref string alarmCause, ref string alarmTroubleShoot)
        {
            if (_alarmConfiguration != null)
            {
                // The first parameter whose Mnemo equals the code supplies the displayed Cause and
                // Remedy. With no match, both refs keep the values passed in.
                foreach (var parameter in _alarmConfiguration.GetParameters())
                {
                    string mnemo = parameter.GetAttribute("Mnemo")?.AsString();
                    if (!string.IsNullOrEmpty(mnemo) && mnemo.Equals(code))
                    {
                        alarmCause = parameter.GetAttribute("Cause")?.AsDisplayedValue();
                        alarmTroubleShoot = parameter.GetAttribute("Remedy")?.AsDisplayedValue();
                        break;
                    }
                }
            }
        }

        private string GetAlarmCodeFromValue(int alarmValue)
        {
            string alarmCode = string.Empty;
            if (_lalrAttribute != null)
            {
                // Walks every possible displayed value, converts it to its code and compares that
                // code's raw value, as text, with the alarm number. So an alarm value 12 matches
                // the code whose raw value is the string 12. The loop does not stop at a match, so
                // the last match wins.
                foreach (var displayedValue in _lalrAttribute.GetPossibleDisplayedValues())
                {
                    string assembledCode = _lalrAttribute.GetCodeValueFromDisplayedValue(displayedValue);
                    if (!string.IsNullOrEmpty(assembledCode))
                    {
                        string rawValue = _lalrAttribute.GetRawValueByCode(assembledCode);
                        if (rawValue?.Equals(alarmValue.ToString()) ?? false)
                        {
                            alarmCode = assembledCode;
                        }
                    }
                }
            }

            return alarmCode;
        }

        private string GetAlarmLongLabelFromCode(string code)
        {
            string longLabel = string.Empty;
            if (!string.IsNullOrEmpty(code))
            {
                if (_lalrAttribute != null)
                {
                    // The long label is the displayed value for the code in the same LALR
                    // enumeration.
                    longLabel = _lalrAttribute.GetDisplayedValueFromCode(code);
                }
            }

            return longLabel;
        }
        #endregion

    }
}
