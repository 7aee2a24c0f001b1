/*
 * Tracks the device's active alarms and serves them to the diagnostic base presenter. Initialize
 * finds the device parameter model and its Alarms configuration. Each GetNotification then
 * rebuilds the active-alarm dictionary from every parameter's AlarmOccured attribute and registers
 * a link on that attribute. Later link callbacks add or remove single entries and push
 * NewNotification or RemoveNotification messages to the HMI. Probable causes and troubleshoot
 * links are read lazily from the configuration and cached on the stored AlarmInfo, so they can
 * only be obtained for alarms currently in the dictionary.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using DiagnosticCommon;
using DiagnosticPresenter;
using ValdaDor.Properties;
using ParametersManager;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace ValdaDor.Diagnostic
{
    public class CurrentAlarmBusinessPresesnter : BaseNotificationBusinessPresenter
    {
        /// <summary>
        /// The brick path is appended to the kernel's DomainId; the other two names select the
        /// model inside that brick and the configuration inside the model.
        /// </summary>
        private const string DEVICE_PARAM_MANAGER_BRICK_PATH = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        private const string ALARMS_CONFIGURATION = "Alarms";
        private const string DEVICE_PARAMETERS = "DeviceParameters";

        /// <summary>
        /// Attribute ids read from each alarm parameter: AlarmOccured carries the boolean active
        /// state, and the others carry the texts copied into AlarmInfo.
        /// </summary>
        protected class AttributeNames
        {
            public const string AtbAlarmOccured = "AlarmOccured";
            public const string AtbCode = "Code";
            public const string AtbLongLabel = "LongLabel";
            public const string AtbCause = "Cause";
            public const string AtbRemedy = "Remedy";
        }

        /// <summary>
        /// Stays null if Initialize found no device model; ReadCurretAlarms and
        /// GetTroubleShootInfoForAlarmId then return without reading.
        /// </summary>
        private IConfiguration alrmConfiguration;
        /// <summary>
        /// Active alarms keyed by parameter Id. Each GetNotification replaces it with a new
        /// dictionary, so entries added by link callbacks last only until the next full read, which
        /// rebuilds them from the attribute states.
        /// </summary>
        private Dictionary<string, AlarmInfo> currentStatusAlarms;
        protected IModel DeviceModel { get; set; }

        #region public methods

        /// <summary>
        /// Unregisters all links after the base release and returns the base result unchanged.
        /// </summary>
        public override bool ReleasePresenter()
        {
            bool result = base.ReleasePresenter();
            Linker.UnRegisterAllLinks();
            return result;
        }

        #endregion public methods

        #region protected methods

        /// <summary>
        /// Returns true only when the kernel, the device brick and its DeviceParameters model all
        /// exist. The result is true even if GetConfiguration yields null, because the readers
        /// check alrmConfiguration before use.
        /// </summary>
        protected override bool Initialize()
        {
            bool result = false;
            if (null == kernel)
                return result;

            string domainId = kernel.DomainId;
            ParametersManagerBrick deviceParamBrick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(domainId + DEVICE_PARAM_MANAGER_BRICK_PATH);
            if (deviceParamBrick != null)
            {
                this.DeviceModel = deviceParamBrick.GetModel(DEVICE_PARAMETERS);
                if (DeviceModel != null)
                {
                    alrmConfiguration = this.DeviceModel.GetConfiguration(ALARMS_CONFIGURATION);
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the dictionary before listing it, so each call reflects the current attribute
        /// values rather than earlier cached state.
        /// </summary>
        protected override object GetNotification()
        {
            ReadCurretAlarms();
            return GetCurrentAlarms();
        }

        /// <summary>
        /// Returns null for an empty id or an alarm not in the dictionary. A tracked alarm first
        /// uses the cause copied at read time. If that is empty, the Cause attribute is read again
        /// from the configuration, and if it is still empty the localized not-available text is
        /// stored, so later calls skip the lookup.
        /// </summary>
        protected override string GetProbableCause(string id)
        {
            string probableCause = null;

            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            if (currentStatusAlarms != null && currentStatusAlarms.ContainsKey(id))
            {
                probableCause = currentStatusAlarms[id].ProbableCauseForAlarm;
                if (string.IsNullOrEmpty(probableCause))
                {
                    probableCause = ReadProbableCause(id);
                    if (string.IsNullOrEmpty(probableCause))
                    {
                        probableCause = Resources.PROBABLE_CAUSE_NOT_AVAILABLE;
                    }

                    currentStatusAlarms[id].ProbableCauseForAlarm = probableCause;
                }
            }
            return probableCause;

        }

        /// <summary>
        /// Uses the same caching pattern as GetProbableCause but reads the Remedy attribute. An
        /// empty result is stored as an empty string, which still counts as empty on the next call,
        /// so alarms without a remedy are looked up again each time.
        /// </summary>
        protected override string GetTroubleshootLink(string id)
        {
            string link = null;
            
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            if (currentStatusAlarms != null && currentStatusAlarms.ContainsKey(id))
            {
                link = currentStatusAlarms[id].TroubleshootSection;
                if (string.IsNullOrEmpty(link))
                {
                    link = ReadTroubleShootLink(id);
                    if (string.IsNullOrEmpty(link))
                    {
                        link = "";
                    }

                    currentStatusAlarms[id].TroubleshootSection = link;
                }
            }
            return link;
        }

        protected override DataTable GetNotificationParameterList(string id, int controlId)
        {
            return null;
        }

        /// <summary>
        /// Handles a change of a linked AlarmOccured attribute, treating objectId as the alarm
        /// parameter Id. A bool true with a non-empty key adds an untracked alarm and sends
        /// NewNotification. Any other value, false or non-bool, removes a tracked alarm and sends
        /// RemoveNotification. Adding relies on the dictionary created by a prior GetNotification.
        /// </summary>
        public override void NotificationLinkedDataHasChanged(object objectId, object newValue)
        {
            base.NotificationLinkedDataHasChanged(objectId, newValue);

            var isActive = false;
            string linkKey = objectId as string;
            if(newValue is bool && !string.IsNullOrEmpty(linkKey))
                isActive = (bool)newValue;

            if (isActive)
            {
                // Skips an alarm already in the dictionary, so a repeated true neither adds it
                // twice nor resends it.
                if (!IsAlarmNew(linkKey))
                    return;

                var parameter = alrmConfiguration.GetParameter(linkKey);
                if (parameter != null)
                {
                    // Built the same way as in ReadCurretAlarms, so an alarm added here matches
                    // one found by a full read.
                    AlarmInfo info = new AlarmInfo();
                    info.Id = parameter.Id;
                    info.Code = GetAttributeValue(parameter, AttributeNames.AtbCode);
                    info.LongLabel = GetAttributeValue(parameter, AttributeNames.AtbLongLabel); ;
                    info.ProbableCauseForAlarm = GetAttributeValue(parameter, AttributeNames.AtbCause);
                    currentStatusAlarms.Add(info.Id, info);
                    
                    SendInfoToHMI("NewNotification", info);
                }
            }
            else if(!string.IsNullOrEmpty(linkKey) && !IsAlarmNew(linkKey))
            {
                // Reaching here means the key is present in a non-empty dictionary, so only
                // tracked alarms are removed and announced.
                currentStatusAlarms.Remove(linkKey);
                SendInfoToHMI("RemoveNotification", linkKey);
            }
        }

        #endregion protected methods

        #region private (helper) methods

        /// <summary>
        /// Clears and refills the dictionary. Every parameter with an AlarmOccured attribute gets a
        /// link registered, active or not, so later changes can raise or clear it. Only parameters
        /// whose attribute reads true are added, and IsAlarmNew drops repeats of an Id within this
        /// pass.
        /// </summary>
        private void ReadCurretAlarms()
        {
            var state = false;
            currentStatusAlarms = new Dictionary<string, AlarmInfo>();
            if (null == alrmConfiguration)
                return;

            var parameters = this.alrmConfiguration.GetParameters();
            foreach (var parameter in parameters)
            {
                state = false;
                var attribute = parameter.GetAttribute(AttributeNames.AtbAlarmOccured);
                if (attribute != null)
                {
                    state = attribute.AsBoolean(); 
                    // The link key has the form PMId|Path|ATB#AlarmOccured. For PMId "P1" and Path
                    // "A.B" it is "P1|A.B|ATB#AlarmOccured", registered under the parameter Id.
                    Linker.RegisterLink(parameter.Id, parameter.PMId +"|"+parameter.Path+"|ATB#"+ AttributeNames.AtbAlarmOccured);
                }

                // state is reset for each parameter, so a parameter without the attribute counts
                // as inactive.
                if (state && IsAlarmNew(parameter.Id))
                {
                    AlarmInfo info = new AlarmInfo();
                    info.Id = parameter.Id;
                    info.Code = GetAttributeValue(parameter, AttributeNames.AtbCode);
                    info.LongLabel = GetAttributeValue(parameter, AttributeNames.AtbLongLabel); ;
                    info.ProbableCauseForAlarm = GetAttributeValue(parameter, AttributeNames.AtbCause);
                    currentStatusAlarms.Add(info.Id, info);
                }
            }
        }

        /// <summary>
        /// Returns a new list over the dictionary values, so callers can keep it while the
        /// dictionary is rebuilt; the AlarmInfo objects themselves are shared.
        /// </summary>
        private IList<AlarmInfo> GetCurrentAlarms()
        {
            if (currentStatusAlarms == null)
            {
                return null;
            }
            return new List<AlarmInfo> (currentStatusAlarms.Values);
        }

        /// <summary>
        /// Returns true when the dictionary is null or empty, or when id is null or absent. It
        /// returns false only when a non-empty dictionary already holds id. Example: with "A1"
        /// tracked, "A1" gives false and "A2" gives true.
        /// </summary>
        private bool IsAlarmNew(string id)
        {
            var retVal = false;

            if (currentStatusAlarms != null && currentStatusAlarms.Count > 0)
            {
                if (id == null || !currentStatusAlarms.ContainsKey(id))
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
        /// Prefers an attribute returned by GetAttribute, then a custom attribute on an
        /// ICustomParameter. It returns string.Empty when neither exists or the inputs are null or
        /// empty, so a missing attribute does not leave an AlarmInfo field null.
        /// </summary>
        private string GetAttributeValue(IParameter parameter, string attributeId)
        {
            if ((parameter != null) && (!string.IsNullOrEmpty(attributeId)))
            {
                var extendedAttribute = parameter.GetAttribute(attributeId);
                if (extendedAttribute != null)
                {
                    return extendedAttribute.AsString();
                }

                var customParameter = parameter as ICustomParameter;
                if ((customParameter != null) && (!string.IsNullOrEmpty(attributeId)))
                {
                    if (customParameter.HasAttribute(attributeId))
                    {
                        return customParameter.GetAttributeValue(attributeId);
                    }
                }
            }
            return string.Empty;
        }

        private string ReadProbableCause(string id)
        {
            return GetTroubleShootInfoForAlarmId(id, AttributeNames.AtbCause);
        }

        /// <summary>
        /// The troubleshoot link is read from the Remedy attribute.
        /// </summary>
        private string ReadTroubleShootLink(string id)
        {
           return GetTroubleShootInfoForAlarmId(id, AttributeNames.AtbRemedy);
        }

        /// <summary>
        /// Scans all configuration parameters for a matching Id and returns the requested
        /// attribute's value. The loop does not stop at the first match, so with duplicate ids the
        /// last one wins. Returns null for a missing configuration, empty input or no match.
        /// </summary>
        private string GetTroubleShootInfoForAlarmId(string id, string attribute)
        {
            if (alrmConfiguration == null)
                return null;

            string result = null;

            if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(attribute))
            {
                var parameters = this.alrmConfiguration.GetParameters();
                if (parameters != null && parameters.Count > 0)
                {
                    foreach (var parameter in parameters)
                    {
                        if (parameter != null && parameter.Id == id)
                        {
                            result = GetAttributeValue(parameter, attribute);
                        }
                    }
                }
            }

            return result;
        }
        #endregion private (helper) methods


    }
}
