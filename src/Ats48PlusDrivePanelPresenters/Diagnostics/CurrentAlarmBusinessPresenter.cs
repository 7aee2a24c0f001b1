/*
 * Tracks which alarms are currently active and serves them, with their probable cause and
 * troubleshooting text, to the HMI. Initialize resolves the DeviceParameters model and its Alarms
 * configuration. Each GetNotification call rebuilds the active-alarm dictionary from the
 * AlarmOccured attributes, registers a link on each such attribute and returns a snapshot list.
 * Later changes to a linked attribute arrive in NotificationLinkedDataHasChanged, which adds or
 * removes dictionary entries and sends NewAlarm or AlarmRemoved to the HMI. Cause and remedy text
 * are looked up lazily and cached in the entries, so GetNotification must have run before they
 * return anything.
 */
using System.Collections.Generic;
using System.Data;
using ATS48PlusDriveCommon;
using Ats48PlusDrivePanelPresenters.Properties;
using DiagnosticCommon;
using DiagnosticPresenter;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace Ats48PlusDrivePanelPresenters.Diagnostics
{
    public class CurrentAlarmBusinessPresenter : BaseNotificationBusinessPresenter
    {
        /// <summary>
        /// Set only by Initialize; while it is null, the ?. calls make every alarm read and lookup
        /// return nothing.
        /// </summary>
        private IConfiguration _alarmConfiguration;

        /// <summary>
        /// Active alarms keyed by alarm parameter id. ReadCurrentAlarms replaces it with a new
        /// instance, linked-data changes add and remove entries, and each entry caches its cause
        /// and troubleshoot text once looked up.
        /// </summary>
        private Dictionary<string, AlarmInfo> _currentStatusAlarms;

        private IModel _deviceModel;

        /// <summary>
        /// Succeeds only when the DeviceParameters model is found; the Alarms configuration is
        /// fetched but not checked, so a model without it still returns true.
        /// </summary>
        protected override bool Initialize()
        {
            bool retVal = false;

            // The ?. chain and the as cast give null when the kernel, provider or element is
            // missing or the element is not an AtlasParameterManagerBrick, and Initialize then
            // returns false.
            var deviceParameterManager = kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>($"{kernel?.DomainId}#DEV#Drive#DeviceModule.CD.ParameterModel") as Ats48PlusParameterManager.AtlasParameterManagerBrick;
            _deviceModel = deviceParameterManager?.GetModel("DeviceParameters");

            if (_deviceModel != null)
            {
                _alarmConfiguration = _deviceModel.GetConfiguration("Alarms");
                retVal = true;
            }

            return retVal;
        }

        protected override object GetNotification()
        {
            // Reading first rebuilds the dictionary and registers the links, so the returned list
            // and later change notifications start from the same state.
            ReadCurrentAlarms();
            return GetCurrentAlarms();
        }

        /// <summary>
        /// Returns empty for a null, empty or unknown id. For a known alarm the cached cause is
        /// used; otherwise the Cause attribute is read again from the configuration, falling back
        /// to the not-available resource text.
        /// </summary>
        protected override string GetProbableCause(string alarmId)
        {
            var returnCause = string.Empty;

            if (!string.IsNullOrEmpty(alarmId))
            {
                if (_currentStatusAlarms?.ContainsKey(alarmId) ?? false)
                {
                    returnCause = _currentStatusAlarms[alarmId].ProbableCauseForAlarm;
                    if (string.IsNullOrEmpty(returnCause))
                    {
                        returnCause = ReadProbableCause(alarmId);

                        if (string.IsNullOrEmpty(returnCause))
                        {
                            returnCause = Resource.PROBABLE_CAUSE_NOT_AVAILABLE;
                        }

                        // AlarmInfo entries are shared by reference, so storing here also updates
                        // the objects in any list GetCurrentAlarms returned.
                        _currentStatusAlarms[alarmId].ProbableCauseForAlarm = returnCause;
                    }
                }
            }

            return returnCause;
        }

        /// <summary>
        /// Unlike GetProbableCause, an empty or unknown id gives null, and a known alarm with no
        /// Remedy attribute gives an empty string with no fallback text.
        /// </summary>
        protected override string GetTroubleshootLink(string alarmId)
        {
            string returnLink = null;

            if (!string.IsNullOrEmpty(alarmId))
            {
                if (_currentStatusAlarms?.ContainsKey(alarmId) ?? false)
                {
                    returnLink = _currentStatusAlarms[alarmId].TroubleshootSection;
                    if (string.IsNullOrEmpty(returnLink))
                    {
                        returnLink = ReadTroubleShootLink(alarmId);

                        if (string.IsNullOrEmpty(returnLink))
                        {
                            returnLink = string.Empty;
                        }

                        _currentStatusAlarms[alarmId].TroubleshootSection = returnLink;
                    }
                }
            }

            return returnLink;
        }

        /// <summary>
        /// Alarms have no parameter list to show, so callers always get null.
        /// </summary>
        protected override DataTable GetNotificationParameterList(string id, int controlId)
        {
            return null;
        }

        /// <summary>
        /// Notifications the linked data has changed.
        /// </summary>
        /// <param name="objectId">The object identifier.</param>
        /// <param name="newValue">The new value.</param>
        /// <inheritdoc cref="BasePresenter.NotificationLinkedDataHasChanged"/>
        public override void NotificationLinkedDataHasChanged(object objectId, object newValue)
        {
            base.NotificationLinkedDataHasChanged(objectId, newValue);

            // taken is true only for a boolean true with a non-empty id. Any other input goes to
            // the else branch, which acts only on a non-empty id already in the dictionary.
            var taken = false;
            // objectId is the key passed to Linker.RegisterLink in ReadCurrentAlarms, the alarm
            // parameter id.
            var id = objectId as string;

            if (newValue is bool)
            {
                var state = (bool)newValue;
                if (!string.IsNullOrEmpty(id))
                {
                    taken = state;
                }
            }

            if (taken)
            {
                // A repeated true notification would make Dictionary.Add throw on the duplicate
                // key; IsAlarmNew skips it.
                if (IsAlarmNew(id))
                {
                    // Ids not found in the Alarms configuration are ignored, with no HMI message.
                    var alarm = _alarmConfiguration?.GetParameter(id);

                    if (alarm != null)
                    {
                        var info = new AlarmInfo
                        {
                            Id = alarm.Id,
                            Code = GetAttributeValue(alarm, "Mnemo"),
                            LongLabel = GetAttributeValue(alarm, "LongLabel"),
                            ProbableCauseForAlarm = GetAttributeValue(alarm, "Cause")
                        };

                        _currentStatusAlarms.Add(info.Id, info);

                        SendInfoToHMI("NewAlarm", info);
                    }
                }
            }
            else if (!string.IsNullOrEmpty(id) && !IsAlarmNew(id))
            {
                // A false value for an alarm that is not in the dictionary sends nothing.
                _currentStatusAlarms.Remove(id);
                SendInfoToHMI("AlarmRemoved", id);
            }
        }

        public override bool ReleasePresenter()
        {
            var retVal = base.ReleasePresenter();
            // Drops every link registered by ReadCurrentAlarms, after the base release.
            Linker.UnRegisterAllLinks();
            return retVal;
        }

        private void ReadCurrentAlarms()
        {
            // Reset for each parameter, so one without an AlarmOccured attribute is never added
            // as active.
            bool alarmOccured = false;
            // A new dictionary on every call discards entries and cached texts from the previous
            // read, so alarms that stopped drop out.
            _currentStatusAlarms = new Dictionary<string, AlarmInfo>();

            var alarms = _alarmConfiguration?.GetParameters();

            if (alarms != null)
            {
                foreach (IParameter alarm in alarms)
                {
                    alarmOccured = false;
                    // Only parameters carrying an AlarmOccured attribute are linked and can count
                    // as active.
                    var alarmAttribute = alarm.GetAttribute("AlarmOccured");

                    if (alarmAttribute != null)
                    {
                        alarmOccured = alarmAttribute.AsBoolean();
                        // Every such alarm is linked, active or not, so one that becomes active
                        // later is reported through NotificationLinkedDataHasChanged. The target
                        // joins the model id, the parameter path and the attribute.
                        Linker.RegisterLink(alarm.Id, $"{alarm.PMId}|{alarm.Path}|ATB#AlarmOccured");
                    }

                    // IsAlarmNew skips a second parameter with the same Id instead of letting Add
                    // throw.
                    if (alarmOccured && IsAlarmNew(alarm.Id))
                    {
                        var info = new AlarmInfo
                        {
                            Id = alarm.Id,
                            Code = GetAttributeValue(alarm, "Mnemo"),
                            LongLabel = GetAttributeValue(alarm, "LongLabel"),
                            ProbableCauseForAlarm = GetAttributeValue(alarm, "Cause")
                        };
                        
                        _currentStatusAlarms.Add(info.Id, info);
                    }
                }
            }
        }

        private IList<AlarmInfo> GetCurrentAlarms()
        {
            // Null means ReadCurrentAlarms has never run. Otherwise a new list is returned, so
            // later dictionary changes do not alter it.
            if (_currentStatusAlarms == null)
            {
                return null;
            }

            return new List<AlarmInfo>(_currentStatusAlarms.Values);
        }

        /// <summary>
        /// True when the dictionary is null or empty, when id is null, or when id is not a key.
        /// Example: with entries for X only, "X" gives false and "Y" gives true.
        /// </summary>
        private bool IsAlarmNew(string id)
        {
            var retVal = false;

            if (_currentStatusAlarms?.Count > 0)
            {
                if (id == null || !_currentStatusAlarms.ContainsKey(id))
                {
                    retVal = true;
                }
            }
            else
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Starts from the attribute's string value, or empty when the parameter or attribute is
        /// missing. An ICustomParameter that has the attribute then overrides it with its own
        /// value.
        /// </summary>
        private string GetAttributeValue(IParameter parameter, string attributeId)
        {
            string returnValue = string.Empty;

            if (!string.IsNullOrEmpty(attributeId))
            {
                var attribute = parameter?.GetAttribute(attributeId);

                if (attribute != null)
                {
                    returnValue = attribute.AsString();
                }
            }

            if (parameter is ICustomParameter parameterCustom && parameterCustom.HasAttribute(attributeId) && !string.IsNullOrEmpty(attributeId))
            {
                returnValue = parameterCustom.GetAttributeValue(attributeId);
            }

            return returnValue;
        }

        private string ReadProbableCause(string alarmId)
        {
            return GetTroubleShootInfoForAlarmId(alarmId, "Cause");
        }

        private string ReadTroubleShootLink(string alarmId)
        {
            return GetTroubleShootInfoForAlarmId(alarmId, "Remedy");
        }

        /// <summary>
        /// Scans every alarm without stopping at a match, so if two share an id the last one's
        /// value is returned. The result is empty when none matches.
        /// </summary>
        private string GetTroubleShootInfoForAlarmId(string alarmId, string attribute)
        {
            var returnValue = string.Empty;

            if (!string.IsNullOrEmpty(alarmId) &&
                !string.IsNullOrEmpty(attribute))
            {
                var alarms = _alarmConfiguration?.GetParameters();
                if (alarms != null && alarms.Count > 0)
                {
                    foreach (IParameter alarm in alarms)
                    {
                        if (alarm?.Id == alarmId)
                        {
                            returnValue = GetAttributeValue(alarm, attribute);
                        }
                    }
                }
            }

            return returnValue;
        }

    }
}
