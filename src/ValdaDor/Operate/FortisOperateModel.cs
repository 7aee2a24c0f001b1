/*
 * Builds and maintains the control-info dictionaries behind an operate view: settings, motor
 * settings, monitoring values and IO terminals. Entries come from DeviceModel groups, and their
 * attributes are read from RamConfiguration or from a named configuration. Each entry gets either
 * a presenter link or a ValueChanged/AttributeChanged handler, and each notification recomputes
 * that entry and pushes it to the HMI. The O1CT and O2CT value attributes are shared state:
 * changes to them add or drop the option-board terminal groups and the DPAC subgroup. Add* methods
 * create and subscribe entries, Update*Info methods recompute display state, and Unlink* methods
 * undo links, group membership and dictionary entries.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using CommonParameterTemplates;
using Operate.Common;
using Operate.Model;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Configurations;
using Element = ParametersManager.Valorizations.Element;

namespace ValdaDor.Operate
{
    /// <summary>
    /// Specialises BusinessModel by overriding its initialization, add, update, unlink and
    /// notification hooks. The dictionaries it fills (CurrentSettingsParameters,
    /// CurrentMotorSettingsParameters, CurrentMonitoringParameters, CurrentIOParameters) come from
    /// the base class; this class adds the groups and attributes declared below.
    /// </summary>
    public class FortisOperateModel : BusinessModel
    {
        /// <summary>
        /// These device-model groups hold the parameters currently shown; the Add* and Unlink*
        /// methods keep each one in step with its dictionary. The Unlink* methods dereference them
        /// without a null check, so they must have been found during initialization.
        /// </summary>
        private IGroup currentSettingsParametersGroup;
        private IGroup currentMonitoringParametersGroup;
        private IGroup currentMotorSettingParametersGroup;
        /// <summary>
        /// Terminal groups for the two option boards, looked up once in InitializeIOParameters;
        /// UpdateIoTerminal adds their parameters to CurrentIOParameters or removes them, depending
        /// on the codes the O1CT and O2CT attributes report.
        /// </summary>
        private IGroup iostandardOptionBoardGroup;//4090160
        private IGroup iorelayOptionBoardGroup;//4090160

        /// <summary>
        /// Group ids returned by the Supported*GroupName overrides; the settings and motor
        /// initializers walk each group's whole subgroup tree to build the supported lists.
        /// </summary>
        const string NeraSettingsGroupName = "CompleteSettings";
        const string NeraMotorSettingGroupName = "MotorParam";
        /// <summary>
        /// Ids of current parameters whose MutableValue attribute is GatingOff, appended by the
        /// Add*SettingParameter methods and read by Update*SettingParameterInfo to disable the
        /// value control once gating off has happened. Each list is created right before its Add
        /// loop, because Add appends to it.
        /// </summary>
        private IList<string> mutableSettingParameterIds;
        private IList<string> mutableMotorSettingParameterIds;
        public const string MonitoringPercentageModeParameters = "OperateMonitoringPercentageModeParameters";
        /// <summary>
        /// Property names looked up on the extended Value attribute; when present they get their
        /// own presenter links in Add*SettingParameter and feed ModifiedFs, ModifiedCv and the
        /// read-only gate in Update*SettingParameterInfo.
        /// </summary>
        const string PropertyModifiedfs = "ModifiedFS";
        const string PropertyModifiedcv = "ModifiedCV";
        const string PropertyReadOnly = "ReadOnly";

        const string OperateIOSupportedParameters = "OperateIOSupportedParameters";
        const string OperateAllIOAnalogParameters = "OperateAllIOAnalogParameters";
        /// <summary>
        /// Text the online branch of UpdateIOParameterInfo treats as an unassigned terminal when it
        /// compares the IOValue attribute string; it also stops the Activated flag from being
        /// copied.
        /// </summary>
        const string IONotAssigned = "Not assigned(NO)";//5007299
        /// <summary>
        /// Codes an O1CT or O2CT attribute must hold, compared exactly, for UpdateIoTerminal to add
        /// the matching terminal group.
        /// </summary>
        const string IOStandardOptionBoard = "IOSTD";//4090160
        const string IORelayOptionBoard = "IOREL";//4090160
        const string OperateIOStdOptionBoardParameters = "OperateIOStdOptionBoardParameters";//4090160
        const string OperateIORelayBoardParameters = "OperateIORelayBoardParameters";//4090160
        /// <summary>
        /// Full control ids (prefix plus parameter id) of the terminals handled by the Value-only
        /// fallback at the end of UpdateIOParameterInfo, which runs when the
        /// IOValue/IOActivated/Value route returns false.
        /// </summary>
        const string PI7AControlId = "InputOutputTerminal_PI7A";//4075532
        const string PI8AControlId = "InputOutputTerminal_PI8A";//4075532
        const string PTOAControlId = "InputOutputTerminal_PTO";//4647472 
        const string AV1AAControlId = "InputOutputTerminal_AV1A";//4647472 
        const string OperateIOSafetyParametersConfiguration = "SafetyIO";
        const string OperateIOSafetyParametersSubGroup = "OperateIOSupportedParametersSafety";
        /// <summary>
        /// Id of the subgroup inserted into or removed from the supported settings and monitoring
        /// groups, depending on whether O1CT equals DpacOptionCard (compared case-insensitively).
        /// </summary>
        const string DpacSupportedParametersGroupId = "DpacSupportedParameters";
        const string DpacOptionCard = "ADV";
        /// <summary>
        /// Parameter ids whose Value attribute is watched by OnFrequencyImageAttributeChanged
        /// instead of the IOValue/IOActivated/Value handlers. It is filled on the first
        /// InitializeIOParameters call, before any AddIOParameter reads it.
        /// </summary>
        private List<string> FrequencyImageParameters;
        /// <summary>
        /// Value attributes of the RAM parameters O1CT and O2CT. They are subscribed in
        /// InitializeModel and unsubscribed in UnlinkAllParameterNotifications, and stay null when
        /// RAM has no configuration.
        /// </summary>
        private IAttribute o1ctAttribute;
        private IAttribute o2ctAttribute;
        Dictionary<string, IOParamControlInfo> DigitalInputIOParameters { get; set; }

        #region CreateModel

        /// <summary>
        /// Only hands the presenter to the base class; the groups, attributes and id lists stay
        /// unset until InitializeModel and the Initialize* overrides fill them.
        /// </summary>
        public FortisOperateModel(BusinessPresenter businessPresenter) : base(businessPresenter)
        {
        }

        #endregion

        /// <summary>
        /// This model's percentage-mode group id; the percentage methods below read the same
        /// constant directly rather than through this property.
        /// </summary>
        protected override string SupportedMonitoringPercentageModeParameters
        {
            get { return MonitoringPercentageModeParameters; }
        }

        /// <summary>
        /// The settings name chosen here picks the group InitializeSettingParameters collects from
        /// and the group the DPAC subgroup is inserted into or removed from.
        /// </summary>
        protected override string SupportedSettingsGroupName
        {
            get { return NeraSettingsGroupName; }
        }

        protected override string SupportedMotorSettingsGroupName
        {
            get { return NeraMotorSettingGroupName; }
        }

        /// <summary>
        /// Runs base initialization, then applies the DPAC rule for the current O1CT value. Any
        /// exception from either step is caught and discarded, so Initialize does not throw; a
        /// failure in base.Initialize skips the DPAC refresh.
        /// </summary>
        public override void Initialize()
        {
            try
            {
                base.Initialize();
                // o1ctAttribute is assigned only in InitializeModel; UpdateDpacGroups reads its
                // Parent, so this step needs that attribute to exist already.
                UpdateDpacGroups(o1ctAttribute);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Undoes the option-board subscriptions made in InitializeModel after the base unlinks
        /// everything else. Removing a handler that was never added is a no-op in C#, so the null
        /// checks only guard the attribute references.
        /// </summary>
        public override void UnlinkAllParameterNotifications()
        {
            try
            {
                base.UnlinkAllParameterNotifications();
                if (o1ctAttribute != null)
                    o1ctAttribute.ValueChanged -= OptionBoardAttribOnValueChanged;
                if (o2ctAttribute != null)
                    o2ctAttribute.ValueChanged -= OptionBoardAttribOnValueChanged;
            }
            catch (Exception)
            {
            }
        }

        #region Data Model creation
        /// <summary>
        /// Picks up the O1CT and O2CT Value attributes from RAM and routes their changes to
        /// OptionBoardAttribOnValueChanged. Exceptions are swallowed, so the model stays usable
        /// with neither attribute set.
        /// </summary>
        protected override void InitializeModel()
        {
            try
            {
                base.InitializeModel();
                if (RamConfiguration != null)
                {
                    // The GetParameter result is used without a check; if O1CT is missing, the
                    // exception goes to the catch and the O2CT lookup is skipped too.
                    o1ctAttribute = RamConfiguration.GetParameter("O1CT").GetAttribute("Value");  //4089579
                    if (o1ctAttribute != null)
                    {
                        o1ctAttribute.ValueChanged += OptionBoardAttribOnValueChanged;
                    }
                    o2ctAttribute = RamConfiguration.GetParameter("O2CT").GetAttribute("Value");  //4089579
                    if (o2ctAttribute != null)
                    {
                        o2ctAttribute.ValueChanged += OptionBoardAttribOnValueChanged;
                    }
                }

            }
            catch (Exception)
            {
            }


        }

        /// <summary>
        /// Builds CurrentIOParameters in this order: analog ids first, then safety-subgroup
        /// parameters bound to their configuration, then the supported IO parameters from RAM. It
        /// then adds the terminals of any option board already reported by O1CT or O2CT and finally
        /// reorders the dictionary by terminal category. Each added entry is refreshed right after
        /// it is created.
        /// </summary>
        protected override void InitializeIOParameters()
        {
            DigitalInputIOParameters = new Dictionary<string, IOParamControlInfo>();
            // The null check keeps the list from being rebuilt on re-initialization;
            // AddIOParameter reads it on every call, so it has to exist before the first one.
            if (FrequencyImageParameters == null)
            {
                FrequencyImageParameters = new List<string>();
                FrequencyImageParameters.Add("PI7A");
                FrequencyImageParameters.Add("PI8A");
                FrequencyImageParameters.Add("PTO");
                
            }
            //1. Create all supported IO param control infos
            if (DeviceModel != null)
            {
                // Must be set before any AddIOParameter call, because that method chooses analog
                // or bit control info by membership in this list.
                SupportedIOAnalogParamIds = GetGroupParametersMnemo(OperateAllIOAnalogParameters);

                var supeatedioparamsgroup = DeviceModel.GetGroup(OperateIOSupportedParameters);
                if (supeatedioparamsgroup != null)
                {
                    // The `as` cast yields null unless the group returns a List<IParameter>; in
                    // that case no supported IO entries are created and CurrentIOParameters keeps
                    // whatever it held before.
                    supportedIOParamList = supeatedioparamsgroup.GetParameters() as List<IParameter>;
                    if (supportedIOParamList != null)
                    {
                        // Flattens only one level: parameters of each direct subgroup are
                        // gathered, and deeper subgroups are not visited.
                        var SubGroup = new List<IParameter>();
                        foreach (var sbgroup in supeatedioparamsgroup.GetSubgroups())
                        {
                            if (sbgroup != null && SubGroup != null)
                                SubGroup.AddRange(sbgroup.GetParameters() as List<IParameter>);
                        }
                        // Capacity covers both sources, e.g. 20 supported plus 2 subgroup
                        // parameters gives 22; it is only a sizing hint and does not limit later
                        // option-board additions.
                        CurrentIOParameters = new Dictionary<string, IOParamControlInfo>(supportedIOParamList.Count + SubGroup.Count);
                        //5011572 for safety parameters
                        if (SubGroup.Count > 0)
                        {
                            foreach (var parameter in SubGroup)
                            {
                                var configId = parameter.Parent.Id;
                                string paramControlId = AddIOParameter(parameter.Id, configId);
                                UpdateIOParameterInfo(paramControlId, configId);
                            }
                        }
                        //5011572 ends
                        foreach (var parameter in supportedIOParamList)
                        {
                            string paramControlId = AddIOParameter(parameter.Id);
                            UpdateIOParameterInfo(paramControlId);
                        }
                    }
                }
                //4090160 starts --- Updates of IO terminals of standard options i.e., IO STD & IO REL
                iostandardOptionBoardGroup = DeviceModel.GetGroup(OperateIOStdOptionBoardParameters);
                iorelayOptionBoardGroup = DeviceModel.GetGroup(OperateIORelayBoardParameters);
                //4090160 ends
            }
            // ValueChanged only reacts to later changes, so this pass adds the terminals for a
            // slot that already reports IOSTD or IOREL at start-up.
            if (o1ctAttribute != null)// 4097144
            {
                if (o1ctAttribute.AsString() == IOStandardOptionBoard || o1ctAttribute.AsString() == IORelayOptionBoard)
                {
                    UpdateIoTerminal(o1ctAttribute);
                }
            }
            if (o2ctAttribute != null)// 4097144
            {
                if (o2ctAttribute.AsString() == IOStandardOptionBoard || o2ctAttribute.AsString() == IORelayOptionBoard)
                {
                    UpdateIoTerminal(o2ctAttribute);
                }
            }
            // UpdateIoTerminal reorders as well, but this call also covers start-up with neither
            // board present.
            PopulateCurrentIODict();
        }

        /// <summary>
        /// Rebuilds CurrentIOParameters so entries are grouped by category in the order ST, L, AI,
        /// R, DO, AO, PI, PT, AV, with the original order kept inside each category. Does nothing
        /// for a null or empty dictionary.
        /// </summary>
        private void PopulateCurrentIODict()
        {
            if (CurrentIOParameters != null && CurrentIOParameters.Count > 0)
            {

                // Contains matches the fragment anywhere in the key, not only at its start: a key
                // ending in PI7A lands with the PI fragment, PTO with PT, and STOA with ST.
                var sto = CurrentIOParameters.Where(x => x.Key.Contains(IOOrderPrefixString.STO_Parameters));
                var li = CurrentIOParameters.Where(x => x.Key.Contains(IOOrderPrefixString.LI_Parameters));
                var ai = CurrentIOParameters.Where(x => x.Key.Contains(IOOrderPrefixString.AI_Parameters));
                var relay = CurrentIOParameters.Where(x => x.Key.Contains(IOOrderPrefixString.Relay_Parameters));
                var DO = CurrentIOParameters.Where(x => x.Key.Contains(IOOrderPrefixString.DO_Parameters));
                var AO = CurrentIOParameters.Where(x => x.Key.Contains(IOOrderPrefixString.AO_Parameters));
                var PI = CurrentIOParameters.Where(x => x.Key.Contains(IOOrderPrefixString.PI_Parameters));
                var PT = CurrentIOParameters.Where(x => x.Key.Contains(IOOrderPrefixString.PT_Parameters));
                var AV = CurrentIOParameters.Where(x => x.Key.Contains(IOOrderPrefixString.AV_Parameters));

                // The categories are concatenated in the fixed order above. A key that contains
                // none of the fragments is left out of the rebuilt dictionary, and ToDictionary
                // throws on a key that appears more than once.
                var bufferedParameters = sto.Concat(li).Concat(ai).Concat(relay).Concat(DO).Concat(AO).Concat(PI).Concat(PT).Concat(AV);
                CurrentIOParameters = bufferedParameters.ToDictionary(x => x.Key, x => x.Value);
            }
        }

        #endregion

        #region IO STD and Rel Board Update to ParamInfo dictionary //4090160

        /// <summary>
        /// Refuses unit change for any attribute whose parent element id is RTH; otherwise it
        /// defers to the base class. A null attribute returns false without calling the base.
        /// </summary>
        public override bool IsUnitChangeSupported(IAttribute valueAttribute)
        {
            if (valueAttribute != null)
            {
                var parentElement = valueAttribute.Parent;
                if (parentElement != null && parentElement.Id == "RTH")
                    return false;
            }
            return valueAttribute != null && base.IsUnitChangeSupported(valueAttribute);

        }

        //4090160 IOSTD, fieldbus option, relay option is plugged, the specific io group has to be added current io parameters group
        private void OptionBoardAttribOnValueChanged(object sender, IAttribute attribute)
        {
            // Any change to O1CT or O2CT first refreshes the DPAC subgroups (UpdateDpacGroups acts
            // only when the sender's parent is O1CT) and then refreshes the option-board terminal
            // lists.
            UpdateDpacGroups(attribute);
            UpdateIoTerminal(attribute);
        }


        /// <summary>
        /// Adds the terminal parameters of the board named by the attribute's new value, then
        /// removes each board's terminals that neither slot still reports. Finally it reorders
        /// CurrentIOParameters and calls UpdateIOControls. It needs CurrentIOParameters to exist
        /// whenever a board group was found.
        /// </summary>
        private void UpdateIoTerminal(IAttribute attribute)
        {
            // Adds only for the board this attribute names. AddIOParameter returns null for
            // terminals already present, so repeated notifications neither duplicate entries nor
            // subscribe handlers twice.
            if (attribute.AsString() == IOStandardOptionBoard)
            {
                if (iostandardOptionBoardGroup != null)
                {
                    foreach (IParameter ioParameter in iostandardOptionBoardGroup.GetParameters())
                    {
                        string paramControlId = AddIOParameter(ioParameter.Id);
                        UpdateIOParameterInfo(paramControlId);
                    }
                }
            }
            if (attribute.AsString() == IORelayOptionBoard)
            {
                if (iorelayOptionBoardGroup != null)
                {
                    foreach (IParameter ioParameter in iorelayOptionBoardGroup.GetParameters())
                    {
                        string paramControlId = AddIOParameter(ioParameter.Id);
                        UpdateIOParameterInfo(paramControlId);
                    }
                }
            }

            //if Io std is unplugged from the O1CT,then remove it from current io parameter, so it wont display in the HMI // 5008940
            if (o1ctAttribute?.AsString() != IOStandardOptionBoard && 
                o2ctAttribute?.AsString() != IOStandardOptionBoard && 
                iostandardOptionBoardGroup != null)
            {
                // The null-conditional reads treat a missing slot attribute as not holding the
                // board, so removal happens only when neither slot shows it. For example, with
                // O1CT=IOSTD and O2CT changing away from IOSTD, the IOSTD terminals stay.
                foreach (IParameter ioParameter in iostandardOptionBoardGroup.GetParameters())
                {
                    var strParameterCompleteName = ParametersPrefixString.InputOutput + ioParameter.Id;
                    if (CurrentIOParameters.ContainsKey(strParameterCompleteName))
                    {
                        CurrentIOParameters.Remove(strParameterCompleteName);
                    }
                }
            }
            //if Io Rel is unplugged from the O1CT,then remove it from current io parameter, so it wont display in the HMI // 5008940

            if (o1ctAttribute?.AsString() != IORelayOptionBoard && 
                o2ctAttribute?.AsString() != IORelayOptionBoard && 
                iorelayOptionBoardGroup != null)
            {

                foreach (IParameter ioParameter in iorelayOptionBoardGroup.GetParameters())
                {
                    var strParameterCompleteName = ParametersPrefixString.InputOutput + ioParameter.Id;
                    if (CurrentIOParameters.ContainsKey(strParameterCompleteName))
                    {
                        CurrentIOParameters.Remove(strParameterCompleteName);
                    }
                }
            }
            // Category order is restored after the additions and removals above, and only then
            // does UpdateIOControls run.
            PopulateCurrentIODict();
            UpdateIOControls();
        }
        #endregion

        /// <summary>
        /// Routes a presenter link notification by the prefix of its control id, and for setting
        /// ids also by its suffix. Range and ReadOnly suffixes go to their own handlers with the
        /// full id, and a ModifiedCv suffix is stripped so the plain value handler runs. Null ids
        /// or values are ignored, and ids with no known prefix fall through silently.
        /// </summary>
        public override void NotificationLinkedDataHasChanged(object objectId, object newValue)
        {
            if (objectId != null && newValue != null)
            {
                var paramId = objectId.ToString();

                // Setting is tested before MotorSetting, Monitoring and InputOutput, so an id is
                // handled by the first prefix it starts with.
                if (paramId.StartsWith(ParametersPrefixString.Setting))
                {
                    if (paramId.EndsWith(AttributeIdString.Range))
                        UpdateOnSettingRangeChange(paramId);
                    else if (paramId.EndsWith(AttributeIdString.ReadOnly))
                        UpdateOnSettingReadOnlyChanged(paramId);//5013501 5014716
                    else if (paramId.EndsWith(AttributeIdString.ModifiedCv))
                    {
                        // Cuts at the first occurrence of the suffix: an id of Setting prefix +
                        // ACC + ModifiedCv suffix becomes Setting prefix + ACC, matching the key
                        // AddSettingParameter used for the value link.
                        paramId = paramId.Substring(0, paramId.IndexOf(AttributeIdString.ModifiedCv, StringComparison.InvariantCulture));
                        UpdateOnSettingParameterValueChange(paramId);
                    }
                    else
                        UpdateOnSettingParameterValueChange(paramId);
                }
                else if (paramId.StartsWith(ParametersPrefixString.MotorSetting))
                {
                    if (paramId.EndsWith(AttributeIdString.Range))
                        UpdateOnMotorSettingRangeChange(paramId);
                    else if (paramId.EndsWith(AttributeIdString.ReadOnly))
                        UpdateOnMotorSettingReadOnlyChanged(paramId);//5013501 5014716
                    else if (paramId.EndsWith(AttributeIdString.ModifiedCv))
                    {
                        paramId = paramId.Substring(0, paramId.IndexOf(AttributeIdString.ModifiedCv, StringComparison.InvariantCulture));
                        UpdateOnMotorSettingParameterValueChange(paramId);
                    }
                    else
                        UpdateOnMotorSettingParameterValueChange(paramId);
                }
                else if (paramId.StartsWith(ParametersPrefixString.Monitoring))
                {
                    UpdateOnMonitoringParameterValueChange(paramId);
                }
                else if (paramId.StartsWith(ParametersPrefixString.InputOutput))
                {
                    UpdateOnIOParameterValueChange(paramId);
                }
            }
        }

        #region Monitoring Parameters
        /// <summary>
        /// Builds CurrentMonitoringParameters from the persisted current monitoring group. It needs
        /// both the supported and current groups; if either is missing, the dictionary is left as
        /// it was. The supported list only sizes the dictionary and does not filter the current
        /// ids.
        /// </summary>
        protected override void InitializeMonitoringParameters()
        {
            if (DeviceModel != null)
            {
                var supportedMonitoringParamsGroup = DeviceModel.GetGroup(OperateMonitoringSupportedParameters);
                if (supportedMonitoringParamsGroup != null)
                {
                    currentMonitoringParametersGroup = DeviceModel.GetGroup(OperateMonitoringCurrentParameters);
                    if (currentMonitoringParametersGroup != null)
                    {
                        SupportedMonitoringParamList = supportedMonitoringParamsGroup.GetParameters() as List<IParameter>;
                        if (SupportedMonitoringParamList != null)
                        {
                            // Create monitoring param control info dictionary for all
                            //	supported parameters.
                            CurrentMonitoringParameters = new Dictionary<string, MonitoringParamControlInfo>(
                                SupportedMonitoringParamList.Count);

                            // Each id in the current group gets an entry and an immediate refresh;
                            // AddMonitoringParameter returns null for duplicates or ids missing
                            // from RAM, and the refresh then has nothing to update.
                            var currentMonitoringParamsId = currentMonitoringParametersGroup.GetParameters();
                            if (currentMonitoringParamsId != null)
                            {
                                foreach (var monitoringParamId in currentMonitoringParamsId)
                                {
                                    var monitoringParamControlId =
                                        AddMonitoringParameter(monitoringParamId.Id);
                                    UpdateMonitoringParameterInfo(monitoringParamControlId);
                                }
                            }
                            // Group modified-state changes are forwarded by id to the base through
                            // OnGroupModifiedStateChange.
                            currentMonitoringParametersGroup.OnGroupModifiedStateChange += OnGroupModifiedStateChange;
                        }
                    }
                }
            }
        }
        #endregion

        #region Settings Parameters

        /// <summary>
        /// Recursively gathers the parameters of a group and all its nested subgroups into
        /// SupportedSettingParamList, skipping parameters the list already contains. A group whose
        /// GetParameters result is not a List&lt;IParameter&gt; adds nothing itself, but its
        /// subgroups are still visited.
        /// </summary>
        private void FillSupportedSettingsParameterList(IGroup group)
        {
            var parameters = group.GetParameters() as List<IParameter>;
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    if (!SupportedSettingParamList.Contains(parameter))
                    {
                        SupportedSettingParamList.Add(parameter);
                    }
                }
            }
            foreach (var subgroup in group.GetSubgroups())
            {
                FillSupportedSettingsParameterList(subgroup);
            }
        }

        /// <summary>
        /// Motor-settings counterpart of the collector above, filling
        /// SupportedMotorSettingParamList with the same recursion and duplicate check.
        /// </summary>
        private void FillSupportedMotorParameterList(IGroup group)
        {
            var parameters = group.GetParameters() as List<IParameter>;
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    if (!SupportedMotorSettingParamList.Contains(parameter))
                    {
                        SupportedMotorSettingParamList.Add(parameter);
                    }
                }
            }
            foreach (var subgroup in group.GetSubgroups())
            {
                FillSupportedMotorParameterList(subgroup);
            }
        }


        /// <summary>
        /// Builds the supported settings list from the whole settings group tree, filters it by
        /// mutability and then creates CurrentSettingsParameters from the persisted current
        /// settings group. It needs both groups; without either one, nothing is built.
        /// </summary>
        protected override void InitializeSettingParameters()
        {
            if (DeviceModel != null)
            {
                var supportedSettingsParamsGroup = DeviceModel.GetGroup(SupportedSettingsGroupName);
                if (supportedSettingsParamsGroup != null)
                {
                    currentSettingsParametersGroup = DeviceModel.GetGroup(OperateSettingsCurrentParameters);
                    if (currentSettingsParametersGroup != null)
                    {
                        SupportedSettingParamList = new List<IParameter>();

                        FillSupportedSettingsParameterList(supportedSettingsParamsGroup);
                        //for PVS
                        var settingParamsTobeDeleted = new List<IParameter>();
                        foreach (var param in SupportedSettingParamList)
                        {
                            // A parameter is dropped when RAM lacks its MutableValue attribute, or
                            // when the attribute reads Never or Internal (exact, case-sensitive
                            // comparison); GatingOff and every other value stay supported.
                            var mutableAttribute = GetAttributeOfParameterFromRAM(param.Id, "MutableValue");
                            if (mutableAttribute != null)
                            {
                                var mutability = mutableAttribute.AsString();
                                if (string.Equals(mutability, MutableAttributeValues.Never) ||
                                    string.Equals(mutability, MutableAttributeValues.Internal))
                                    settingParamsTobeDeleted.Add(param);
                            }
                            else
                            {
                                settingParamsTobeDeleted.Add(param);
                            }
                        }
                        // Removal happens in a second pass because removing from
                        // SupportedSettingParamList inside the foreach over it would throw
                        // InvalidOperationException.
                        foreach (var param in settingParamsTobeDeleted)
                        {
                            SupportedSettingParamList.Remove(param);
                        }
                        //till here for PVS
                        // Create setting param control info dictionary for
                        //	all supported parameters.
                        CurrentSettingsParameters = new Dictionary<string, SettingParamControlInfo>(
                            SupportedSettingParamList.Count);
                        // Created before the Add loop below, because AddSettingParameter appends
                        // GatingOff ids to it and would otherwise hit a null list.
                        mutableSettingParameterIds = new List<string>(
                            SupportedSettingParamList.Count);

                        IList<IParameter> currentSettingsParamsId = currentSettingsParametersGroup.GetParameters();
                        if (currentSettingsParamsId != null)
                        {
                            // Each id of the persisted current group gets an entry and a first
                            // refresh. AddSettingParameter returns null for ids missing from RAM,
                            // and UpdateSettingParameterInfo then returns false without side
                            // effects.
                            foreach (var settingParamId in currentSettingsParamsId)
                            {
                                var settingParamControlId =
                                    AddSettingParameter(settingParamId.Id);
                                UpdateSettingParameterInfo(settingParamControlId);
                            }
                        }
                        // Group modified-state changes are forwarded by group id to the base.
                        currentSettingsParametersGroup.OnGroupModifiedStateChange += OnGroupModifiedStateChange;
                    }
                }
            }
        }

        #endregion

        #region Motor Setting Parameters

        /// <summary>
        /// Mirrors InitializeSettingParameters for motor settings: it collects the motor group
        /// tree, drops Never, Internal and unlabelled-mutability parameters, and creates the motor
        /// dictionary and GatingOff list before adding the current motor group's ids.
        /// </summary>
        protected override void InitializeMotorSettingParameters()
        {
            if (DeviceModel != null)
            {
                var supportedSettingsParamsGroup = DeviceModel.GetGroup(SupportedMotorSettingsGroupName);
                if (supportedSettingsParamsGroup != null)
                {
                    currentMotorSettingParametersGroup = DeviceModel.GetGroup(OperateMotorCurrentParameters);
                    if (currentMotorSettingParametersGroup != null)
                    {
                        SupportedMotorSettingParamList = new List<IParameter>();

                        FillSupportedMotorParameterList(supportedSettingsParamsGroup);
                        //for PVS
                        var settingParamsTobeDeleted = new List<IParameter>();
                        foreach (var param in SupportedMotorSettingParamList)
                        {
                            var mutableAttribute = GetAttributeOfParameterFromRAM(param.Id, "MutableValue");
                            if (mutableAttribute != null)
                            {
                                var mutability = mutableAttribute.AsString();
                                if (string.Equals(mutability, MutableAttributeValues.Never) ||
                                    string.Equals(mutability, MutableAttributeValues.Internal))
                                    settingParamsTobeDeleted.Add(param);
                            }
                            else
                            {
                                settingParamsTobeDeleted.Add(param);
                            }
                        }
                        foreach (var param in settingParamsTobeDeleted)
                        {
                            SupportedMotorSettingParamList.Remove(param);
                        }
                        //till here for PVS
                        // Create setting param control info dictionary for
                        //	all supported parameters.
                        CurrentMotorSettingsParameters = new Dictionary<string, SettingParamControlInfo>(
                            SupportedMotorSettingParamList.Count);
                        mutableMotorSettingParameterIds = new List<string>(
                            SupportedMotorSettingParamList.Count);

                        IList<IParameter> currentSettingsParamsId =
                            currentMotorSettingParametersGroup.GetParameters();
                        if (currentSettingsParamsId != null)
                        {
                            foreach (var settingParamId in currentSettingsParamsId)
                            {
                                var settingParamControlId =
                                    AddMotorSettingParameter(settingParamId.Id);
                                UpdateMotorSettingParameterInfo(settingParamControlId);
                            }
                        }
                        currentMotorSettingParametersGroup.OnGroupModifiedStateChange += OnGroupModifiedStateChange;
                
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Adapts the group event to the base handler, which is keyed by group id.
        /// </summary>
        private void OnGroupModifiedStateChange(IGroup group, bool modified)
        {
            UpdateOnGroupModifiedStateChange(group.Id, modified);
        }

        #region Protected methods

        /// <summary>
        /// Add parameter to setting parameter control info dictionary and
        ///	register link to get notifications on value changes.
        /// </summary>
        /// <param name="parameterId">Parameter id</param>
        /// <returns>Returns new control info id</returns>
        protected override string AddSettingParameter(string parameterId)
        {
            if (string.IsNullOrEmpty(parameterId))
            {
                return null;
            }

            // Returns null for an already present key and for ids that RAM does not resolve to a
            // DeviceParameter, so callers must handle a null control id.
            string controlId = ParametersPrefixString.Setting + parameterId;
            if (!CurrentSettingsParameters.ContainsKey(controlId))
            {
                SettingParamControlInfo controlInfo =
                    new SettingParamControlInfo { Id = controlId, Code = parameterId };
                var parameter = GetParameterFromRAM(parameterId) as DeviceParameter;
                if (parameter != null)
                {
                    var longLabel = GetAttributeValueOfParameterFromRAM(controlInfo.Code, AttributeIdString.LongLabel);
                    var rangeChangedAttribute = GetAttributeOfParameterFromRAM(controlInfo.Code, "RangeChanged");
                    var valueAttribute = GetAttributeOfParameterFromRAM(controlInfo.Code, AttributeIdString.Value);
                    controlInfo.LongLabel = longLabel;
                    // The range link uses the control id plus the Range suffix, which
                    // NotificationLinkedDataHasChanged routes to UpdateOnSettingRangeChange.
                    if (rangeChangedAttribute != null)
                        RegisterLinker(controlInfo.Id + AttributeIdString.Range,
                                       rangeChangedAttribute);

                    if (valueAttribute != null)
                    {
                        // The path has the form PMId + separator + parameter path +
                        // "|ATB#DisplayedValue", so the plain control id is notified when the
                        // displayed value changes.
                        RegisterLinker(controlInfo.Id,
                                       parameter.PMId + AttributePath.Separator
                                       + parameter.Path + "|ATB#DisplayedValue");

                        var extendedAttribute = (object)valueAttribute as IExtendedAttribute;
                        if (extendedAttribute != null)
                        {
                            // ModifiedFS shares the plain control id, so it triggers the normal
                            // value refresh. ModifiedCV and ReadOnly get suffixed ids, so the
                            // dispatcher can strip the ModifiedCv suffix or send ReadOnly to its
                            // own handler.
                            if (extendedAttribute.GetProperty(PropertyModifiedfs) != null)
                            {
                                RegisterLinker(controlInfo.Id,
                                               parameter.PMId + AttributePath.Separator
                                               + parameter.Path + "|ATB#Value|PPT#ModifiedFS");
                            }
                            if (extendedAttribute.GetProperty(PropertyModifiedcv) != null)
                            {
                                RegisterLinker(controlInfo.Id + AttributeIdString.ModifiedCv,
                                               parameter.PMId + AttributePath.Separator
                                               + parameter.Path + "|ATB#Value|PPT#ModifiedCV");
                            }
                            if (extendedAttribute.GetProperty(PropertyReadOnly) != null)
                            {
                                RegisterLinker(controlInfo.Id + AttributeIdString.ReadOnly,
                                               parameter.PMId + AttributePath.Separator
                                               + parameter.Path + "|ATB#Value|PPT#ReadOnly");
                            }
                        }
                    }
                    // Added before the GatingOff check, but the dictionary entry does not depend
                    // on it; only the mutable id list does.
                    CurrentSettingsParameters.Add(controlInfo.Id, controlInfo);
                    //for PVS
                    var mutable = GetAttributeOfParameterFromRAM(parameterId, "MutableValue");
                    if (mutable != null)
                    {
                        var gatingOff = mutable.AsString();
                        if (string.Equals(gatingOff, MutableAttributeValues.GatingOff))
                        {
                            mutableSettingParameterIds.Add(parameterId);
                        }
                    }
                    //till here for PVS
                    if (currentSettingsParametersGroup != null)
                        currentSettingsParametersGroup.AddParameter(parameter, parameter.Id);
                    return controlInfo.Id;
                }
            }
            return null;
        }

        protected override string AddMotorSettingParameter(string parameterId)
        {
            if (string.IsNullOrEmpty(parameterId))
            {
                return null;
            }
            // Same flow as AddSettingParameter, but keyed with the MotorSetting prefix and tracked
            // in the motor dictionary, the motor GatingOff list and the motor current group.
            string controlId = ParametersPrefixString.MotorSetting + parameterId;
            if (!CurrentMotorSettingsParameters.ContainsKey(controlId))
            {
                var controlInfo =
                    new SettingParamControlInfo { Id = controlId, Code = parameterId };
                var parameter = GetParameterFromRAM(parameterId) as DeviceParameter;
                if (parameter != null)
                {
                    var longLabel = GetAttributeValueOfParameterFromRAM(controlInfo.Code, AttributeIdString.LongLabel);
                    var rangeChangedAttribute = GetAttributeOfParameterFromRAM(controlInfo.Code, "RangeChanged");
                    var valueAttribute = GetAttributeOfParameterFromRAM(controlInfo.Code, AttributeIdString.Value);
                    controlInfo.LongLabel = longLabel;
                    if (rangeChangedAttribute != null)
                        RegisterLinker(controlInfo.Id + AttributeIdString.Range,
                                       rangeChangedAttribute);

                    if (valueAttribute != null)
                    {
                        // Motor links use the same path shapes and suffixes as settings, so
                        // NotificationLinkedDataHasChanged can route them by the MotorSetting
                        // prefix.
                        RegisterLinker(controlInfo.Id,
                               parameter.PMId + AttributePath.Separator
                               + parameter.Path + "|ATB#DisplayedValue");
                        var extendedAttribute = (object)valueAttribute as IExtendedAttribute;
                        if (extendedAttribute != null)
                        {
                            if (extendedAttribute.GetProperty(PropertyModifiedfs) != null)
                            {
                                RegisterLinker(controlInfo.Id,
                                               parameter.PMId + AttributePath.Separator
                                               + parameter.Path + "|ATB#Value|PPT#ModifiedFS");
                            }
                            if (extendedAttribute.GetProperty(PropertyModifiedcv) != null)
                            {
                                RegisterLinker(controlInfo.Id + AttributeIdString.ModifiedCv,
                                               parameter.PMId + AttributePath.Separator
                                               + parameter.Path + "|ATB#Value|PPT#ModifiedCV");
                            }
                            if (extendedAttribute.GetProperty(PropertyReadOnly) != null)
                            {
                                RegisterLinker(controlInfo.Id + AttributeIdString.ReadOnly,
                                               parameter.PMId + AttributePath.Separator
                                               + parameter.Path + "|ATB#Value|PPT#ReadOnly");
                            }
                        }
                    }
                    CurrentMotorSettingsParameters.Add(controlInfo.Id, controlInfo);
                    //for PVS
                    var mutable = GetAttributeOfParameterFromRAM(parameterId, "MutableValue");
                    if (mutable != null)
                    {
                        var gatingOff = mutable.AsString();
                        if (string.Equals(gatingOff, MutableAttributeValues.GatingOff))
                        {
                            mutableMotorSettingParameterIds.Add(parameterId);
                        }
                    }
                    // till here for PVS
                    if (currentMotorSettingParametersGroup != null)
                        currentMotorSettingParametersGroup.AddParameter(parameter, parameter.Id);
                    return controlInfo.Id;
                }
            }
            return null;
        }

        /// <summary>
        /// Add parameter to monitoring parameter control info dictionary and
        ///	register link to get notifications on value changes.
        /// </summary>
        /// <param name="parameterId">Parameter id</param>
        /// <returns>Returns new control info id</returns>
        protected override string AddMonitoringParameter(string parameterId)
        {
            if (string.IsNullOrEmpty(parameterId))
            {
                return null;
            }

            // Null is returned for an empty id, an existing key or an id RAM does not resolve to a
            // DeviceParameter.
            string controlId = ParametersPrefixString.Monitoring + parameterId;
            if (!CurrentMonitoringParameters.ContainsKey(controlId))
            {
                MonitoringParamControlInfo controlInfo =
                    new MonitoringParamControlInfo { Id = controlId, Code = parameterId };
                var parameter = GetParameterFromRAM(parameterId) as DeviceParameter;
                if (parameter != null)
                {
                    var longLabel = GetAttributeValueOfParameterFromRAM(controlInfo.Code, AttributeIdString.LongLabel);
                    var valueAttribute = GetAttributeOfParameterFromRAM(controlInfo.Code, AttributeIdString.Value);
                    var factoryValue = parameter.DisplayedFactoryValue;
                    var minValue = parameter.DisplayedMinValue;
                    var maxValue = parameter.DisplayedMaxValue;


                    // The initial limits are copied here; later changes to the displayed factory,
                    // min, max and value arrive through the AttributeChanged subscription that
                    // follows. Its hard cast needs the RAM parameter to be a CustomParameter, and
                    // any other type raises InvalidCastException.
                    controlInfo.LongLabel = longLabel;
                    controlInfo.FactoryValue = factoryValue;
                    controlInfo.MinValue = minValue;
                    controlInfo.MaxValue = maxValue;
                    ((CustomParameter)parameter).AttributeChanged += MonitoringParameter_AttributeChanged;
                    if (valueAttribute != null)
                    {
                        // Unlike settings, monitoring links the raw Value attribute, and the link
                        // is registered only when that attribute exists.
                        RegisterLinker(controlInfo.Id,
                               parameter.PMId + AttributePath.Separator
                               + parameter.Path + "|ATB#Value");
                    }
                    CurrentMonitoringParameters.Add(controlInfo.Id, controlInfo);

                    if (currentMonitoringParametersGroup != null)
                        currentMonitoringParametersGroup.AddParameter(parameter, parameter.Id);
                    return controlInfo.Id;
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps an entry's displayed factory, min, max and value in step with its parameter.
        /// Changes from parameters without an entry, and other attribute names, are ignored.
        /// </summary>
        private void MonitoringParameter_AttributeChanged(object sender, AttributeChangedEventArgs e)
        {
            var parameter = sender as DeviceParameter;
            if (parameter != null)
            {
                var strParamControlId = ParametersPrefixString.Monitoring + parameter.Id;
                if (CurrentMonitoringParameters.ContainsKey(strParamControlId))
                {
                    switch (e.AttributeName)

                    {
                        case "DisplayedFactoryValue":
                            CurrentMonitoringParameters[strParamControlId].FactoryValue = parameter.DisplayedFactoryValue; break;
                        case "DisplayedMinValue":
                            CurrentMonitoringParameters[strParamControlId].MinValue = parameter.DisplayedMinValue; break;
                        case "DisplayedMaxValue":
                            CurrentMonitoringParameters[strParamControlId].MaxValue = parameter.DisplayedMaxValue; break;
                        case "DisplayedValue":
                            CurrentMonitoringParameters[strParamControlId].Value = parameter.DisplayedValue; break;
                        default:
                            break;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Synchronize percentage percentageModeGroup Info list from GTW.
        /// </summary>
        /// <param name="iList">GTW list of MonitoringParamControlInfo.</param>
        public override void SynchronizePercentageModeParametersGroup(IList<MonitoringParamControlInfo> iList)
        {
            // Keeps in the percentage-mode group only parameters whose id appears as a Code in
            // iList; parameters are never added here. For example, a group {A, B, C} with list
            // codes {B} is left as {B}.
            IGroup percentageModeGroup;
            IList<string> selectedMutList = new List<string>();

            if (DeviceModel != null)
            {
                percentageModeGroup = DeviceModel.GetGroup(MonitoringPercentageModeParameters);
                if (percentageModeGroup != null)
                {
                    foreach (var monitoringParamControlInfo in iList)
                    {
                        selectedMutList.Add(monitoringParamControlInfo.Code);
                    }
                    foreach (var deviceParameter in percentageModeGroup.GetParameters())
                    {
                        if (!selectedMutList.Contains(deviceParameter.Id))
                            percentageModeGroup.RemoveParameter(deviceParameter.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the chosen unit in the percentage-mode group: "%" (exact match) adds the RAM
        /// parameter, and any other unit removes it if present. Nothing happens without DeviceModel
        /// or the group.
        /// </summary>
        public override void PersistParameterForPercentageUnit(MonitoringParamControlInfo controlInfo)
        {
            if (DeviceModel != null)
            {
                var percentageModeGroup = DeviceModel.GetGroup(MonitoringPercentageModeParameters);
                if (percentageModeGroup != null)
                {
                    if ("%".Equals(controlInfo.SelectedUnit))
                    {
                        var paramInfo = GetParameterFromRAM(controlInfo.Code) as DeviceParameter;
                        if (paramInfo != null)
                        {
                            percentageModeGroup.AddParameter(paramInfo, paramInfo.Id);
                        }
                    }
                    else
                    {
                        var paramInPercentageGroup = percentageModeGroup.GetParameter(controlInfo.Code) as DeviceParameter;
                        if (paramInPercentageGroup != null)
                            percentageModeGroup.RemoveParameter(paramInPercentageGroup.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Unregisters the link, removes the entry from the current group and dictionary, notifies
        /// FDT, and removes the code from the percentage-mode group. For an unknown id, only the
        /// link removal runs.
        /// </summary>
        public override void UnlinkMonitoringParameterNotifications(string controlId)
        {
            if (!string.IsNullOrEmpty(controlId))
            {
                BusinessPresenter.UnRegisterLink(controlId);
                MonitoringParamControlInfo controlInfo;
                if (CurrentMonitoringParameters.TryGetValue(controlId, out controlInfo))
                {
                    currentMonitoringParametersGroup.RemoveParameter(controlInfo.Code);
                    CurrentMonitoringParameters.Remove(controlId);
                    NotifyToFDTOnParameterChanged();
                }
                if (DeviceModel != null)
                {
                    var percentageModeGroup = DeviceModel.GetGroup(MonitoringPercentageModeParameters);
                    // TryGetValue leaves controlInfo null on a miss, so this check prevents
                    // removing from the percentage group when no entry was found.
                    if (percentageModeGroup != null && controlInfo != null)
                    {
                        percentageModeGroup.RemoveParameter(controlInfo.Code);
                    }
                }
            }
        }

        /// <summary>
        /// Accepts ids of either kind: the prefix picks the settings or the motor structures, and
        /// the links are dropped in both cases. FDT is notified only when an entry was actually
        /// removed.
        /// </summary>
        public override void UnlinkSettingParameterNotifications(string controlId)
        {
            if (!string.IsNullOrEmpty(controlId))
            {
                UnRegisterControlLink(controlId);

                if (controlId.StartsWith(ParametersPrefixString.Setting))
                {
                    SettingParamControlInfo settingParamInfo;
                    if (CurrentSettingsParameters.TryGetValue(controlId, out settingParamInfo))
                    {
                        currentSettingsParametersGroup.RemoveParameter(settingParamInfo.Code);
                        CurrentSettingsParameters.Remove(controlId);
                        NotifyToFDTOnParameterChanged();
                    }
                }
                else if (controlId.StartsWith(ParametersPrefixString.MotorSetting))
                {
                    SettingParamControlInfo motorSettingParamInfo;
                    if (CurrentMotorSettingsParameters.TryGetValue(controlId, out motorSettingParamInfo))
                    {
                        currentMotorSettingParametersGroup.RemoveParameter(motorSettingParamInfo.Code);
                        CurrentMotorSettingsParameters.Remove(controlId);
                        NotifyToFDTOnParameterChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Unlink control notifications.
        /// </summary>
        /// <param name="controlId">Control Id</param>
        private void UnRegisterControlLink(string controlId)
        {
            // Drops the three links keyed for a setting control: the plain id, the Range suffix
            // and the ReadOnly suffix.
            BusinessPresenter.UnRegisterLink(controlId);
            BusinessPresenter.UnRegisterLink(controlId + AttributeIdString.Range);
            BusinessPresenter.UnRegisterLink(controlId + AttributeIdString.ReadOnly);
        }

        /// <summary>
        /// Motor-only variant that does not check the prefix, so an id missing from the motor
        /// dictionary only loses its links.
        /// </summary>
        public override void UnlinkMotorSettingParameterNotifications(string controlId)
        {
            if (!string.IsNullOrEmpty(controlId))
            {
                UnRegisterControlLink(controlId);
                
                SettingParamControlInfo motorSettingParamInfo;
                if (CurrentMotorSettingsParameters.TryGetValue(controlId, out motorSettingParamInfo))
                {
                    currentMotorSettingParametersGroup.RemoveParameter(motorSettingParamInfo.Code);
                    CurrentMotorSettingsParameters.Remove(controlId);
                    NotifyToFDTOnParameterChanged();
                }
            }
        }

        /// <summary>
        /// Unregisters every motor control's links, then empties the current motor group and the
        /// dictionary. The clears come after the loop because changing the dictionary during
        /// enumeration would throw.
        /// </summary>
        public override void UnlinkAllMotorSettingsParameterNotifications()
        {
            if (CurrentMotorSettingsParameters != null)
            {
                foreach (var parameterInfo in CurrentMotorSettingsParameters)
                {
                    UnRegisterControlLink(parameterInfo.Key);
                }
                 currentMotorSettingParametersGroup.Clear();
                CurrentMotorSettingsParameters.Clear();
            }
        }

        /// <summary>
        /// Same as the motor version for settings: links first, then the group and the dictionary
        /// are emptied.
        /// </summary>
        public override void UnlinkAllSettingsParameterNotifications()
        {
            if (CurrentSettingsParameters != null)
            {
                foreach (var parameterInfo in CurrentSettingsParameters)
                {
                    UnRegisterControlLink(parameterInfo.Key);
                }
                  currentSettingsParametersGroup.Clear();
                CurrentSettingsParameters.Clear();
            }
        }
        /// <summary>
        /// Monitoring entries have a single link each, so only the plain control id is unregistered
        /// before the group and the dictionary are cleared.
        /// </summary>
        public override void UnlinkAllMonitoringParameterNotifications()
        {
            if (CurrentMonitoringParameters != null)
            {
                foreach (var parameterInfo in CurrentMonitoringParameters)
                {
                    BusinessPresenter.UnRegisterLink(parameterInfo.Key);
                }
                currentMonitoringParametersGroup.Clear();
                CurrentMonitoringParameters.Clear();
            }
        }

        //5013555
        protected override bool UpdateSettingParameterInfo(string controlId)
        {
            // Recomputes one setting entry from RAM: control type, enum items, displayed value and
            // enabled state, plus ModifiedFs and ModifiedCv. It returns true only when the entry,
            // its Value attribute and a data type are all present; otherwise the entry is left
            // untouched.
            var ret = false;
            SettingParamControlInfo controlInfo;
            if (!string.IsNullOrEmpty(controlId)
                && CurrentSettingsParameters.TryGetValue(controlId, out controlInfo))
            {
                var valueAttribute = GetAttributeOfParameterFromRAM(controlInfo.Code, AttributeIdString.Value);
                if (valueAttribute != null)
                {
                    IDataType dataType = valueAttribute.DataType;
                    if (dataType != null)
                    {
                        // A data type whose base class name starts with Enum is treated as an
                        // enumeration; every other type is shown as a string control.
                        Type baseType = dataType.GetType().BaseType;
                        if (baseType != null && baseType.Name.StartsWith("Enum"))
                        {
                            controlInfo.ValueControlType = ValueControlType.Enum;
                            var enumItems =
                                new Collection<string>(GetPossibleValues(valueAttribute));
                            // The items are replaced only when they differ, so an unchanged list
                            // keeps its current collection instance.
                            if (!Utilities.AreEnumItemsEqual(controlInfo.EnumItems, enumItems))
                                controlInfo.EnumItems = enumItems;
                        }
                        else //5013686
                        {
                            controlInfo.ValueControlType =
                                ValueControlType.String;
                        }
                        // An empty displayed value leaves the previous Value in place instead of
                        // blanking the control.
                        var displayedValue = GetDisplayModeValue(valueAttribute);
                        if (!string.IsNullOrEmpty(displayedValue))
                        {
                            controlInfo.Value = displayedValue;
                        }
                        // GatingOff parameters are enabled only until gating off happens, and all
                        // others start enabled. The ReadOnly property is ANDed in below: a
                        // GatingOff parameter before gating off starts enabled, and ReadOnly=true
                        // then disables it.
                        if (mutableSettingParameterIds.Contains(controlInfo.Code))
                            controlInfo.ValueControlEnabled = !GatingOffHappened(); //5013501 5014716
                        else
                            controlInfo.ValueControlEnabled = true;
                        var extendedAttribute = valueAttribute as IExtendedAttribute;
                        if (extendedAttribute != null)
                        {
                            var fsProperty = extendedAttribute.GetProperty(PropertyModifiedfs);
                            if (fsProperty != null)
                            {
                                controlInfo.ModifiedFs = fsProperty.AsBoolean();
                            }

                            var cvProperty = extendedAttribute.GetProperty(PropertyModifiedcv);
                            if (cvProperty != null)
                            {
                                controlInfo.ModifiedCv = cvProperty.AsBoolean();
                            }

                            var roProperty = extendedAttribute.GetProperty(PropertyReadOnly);
                            if (roProperty != null)
                            {
                                controlInfo.ValueControlEnabled = controlInfo.ValueControlEnabled && !roProperty.AsBoolean();
                            }
                        }
                        ret = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Update IO parameter info
        ///	Update display mode value from device model.
        /// </summary>
        /// <param name="controlId">Parameter control id</param>
        /// <returns>Returns true is successfully updated control info,
        ///	false otherwise.</returns>

        private bool UpdateFreqPulseIOParameterInfo(string controlId)
        {
            // Refreshes a frequency or pulse terminal from its Value attribute alone. Any code
            // other than NO (case-insensitive) marks the entry assigned, and analog entries with
            // an enumerable attribute display "displayed(code)". A NO value clears Assigned and
            // Value.
            var ret = false;
            if (!string.IsNullOrEmpty(controlId)
                && CurrentIOParameters.TryGetValue(controlId, out var controlInfo))
            {
                var valueAttribute = GetAttributeOfParameterFromRAM(controlInfo.Code, "Value");
                if (valueAttribute != null)
                {
                    string assignedValue = valueAttribute.AsString();
                    if (!string.Equals(assignedValue, "NO", StringComparison.OrdinalIgnoreCase))
                    {
                        controlInfo.Assigned = true;
                        if ((controlInfo is IOAnalogParamControlInfo)) // 5011600
                        {
                            var enumerableAtribute = valueAttribute as IEnumerableAttribute;
                            if (enumerableAtribute != null)
                            {
                                
                                string displayedValue = enumerableAtribute.GetDisplayedValueFromCode(assignedValue);
                                // Example: code X whose displayed text is Y gives "Y(X)". Bit
                                // entries get Assigned=true but keep their old Value.
                                controlInfo.Value = displayedValue + "(" + assignedValue + ")"; // 5007299
                                return ret;
                            }
                        }
                    }
                    else
                    {
                        // if no value is assigned to io terminal setting
                        // both setting and display value control will be cleared
                        controlInfo.Assigned = false;
                        controlInfo.Value = null;
                    }
                }
            }
            return ret;
        }
        protected override bool UpdateIOParameterInfo(string controlId)
        {
            // Recomputes an IO entry from RAM, and needs the IOValue, IOActivated and Value
            // attributes. Online it shows the assigned value string; offline it decodes the Value
            // code. It then copies Activated for bit entries or AnalogValue for analog ones. It
            // returns true only when all three attributes exist. Otherwise the four terminal ids
            // listed above use a Value-only fallback.
            bool bRet = false;
            IOParamControlInfo controlInfo;
            if (!string.IsNullOrEmpty(controlId)
                && CurrentIOParameters.TryGetValue(controlId, out controlInfo))
            {
                var assignedValueAttribute = GetAttributeOfParameterFromRAM(controlInfo.Code, IOAttributes.IOValue);
                if (assignedValueAttribute != null)
                {
                    var activatedAttribute = GetAttributeOfParameterFromRAM(controlInfo.Code, IOAttributes.IOActivated);
                    if (activatedAttribute != null)
                    {
                        var valueAttribute = GetAttributeOfParameterFromRAM(controlInfo.Code, AttributeIdString.Value);
                        if (valueAttribute != null)
                        {
                            string assignedValue = assignedValueAttribute.AsString();
                            var activted = activatedAttribute.AsBoolean();
                            string value = valueAttribute.AsString();

                            // Online, an empty IOValue or the not-assigned text clears the entry;
                            // any other text is shown as-is, and AssignedParamCode is reset to
                            // empty.
                            if (Online)

                            {
                                if (!string.IsNullOrEmpty(assignedValue) && assignedValue != IONotAssigned)//5007299
                                {
                                    controlInfo.Assigned = true;
                                    controlInfo.Value = assignedValue;
                                    controlInfo.AssignedParamCode = "";//5008043
                                    controlInfo.Activated = activted;
                                }
                                else
                                {
                                    // if no value is assigned to io terminal setting
                                    // both setting and display value control will be cleared
                                    controlInfo.Assigned = false;
                                    controlInfo.Value = null;
                                }
                            }
                            //Offline support starts here
                            else if (!Online)
                            {
                                if (!string.IsNullOrEmpty(value))
                                {
                                    var enumerableAtribute = valueAttribute as IEnumerableAttribute;
                                    if (enumerableAtribute != null)
                                    {
                                        // The code is mapped to its displayed text and back to a
                                        // code, so it is compared with NO in its canonical form,
                                        // case-insensitively.
                                        var str = enumerableAtribute.GetDisplayedValueFromCode(value);
                                        string valueStr = enumerableAtribute.GetCodeValueFromDisplayedValue(str);
                                        var assignedData = string.Equals(valueStr, "NO",
                                            StringComparison.OrdinalIgnoreCase);
                                        if (!assignedData)
                                        {
                                            controlInfo.Assigned = true;
                                            var displayed = enumerableAtribute.GetDisplayedValueFromCode(value);
                                            if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(displayed))
                                                controlInfo.Value = displayed + "(" + value + ")";
                                            controlInfo.AssignedParamCode = ""; //5008043
                                        }
                                        else
                                        {
                                            controlInfo.Assigned = false;
                                            controlInfo.Value = null;
                                        }
                                    }
                                }
                                else
                                {
                                    controlInfo.Assigned = false;
                                    controlInfo.Value = null;
                                }
                            }
                            // Bit entries copy Activated unless IOValue reads the not-assigned
                            // text. The else branch refreshes AnalogValue for analog entries, and
                            // does nothing for a bit entry whose IOValue is not assigned.
                            var controlInfoActivatedProperty = controlInfo as IOBitParamControlInfo;
                            if ((controlInfoActivatedProperty != null)
                                && assignedValue != IONotAssigned)//5007299
                            {
                                controlInfoActivatedProperty.Activated = activatedAttribute.AsBoolean();
                            }
                            else
                            {
                                var AnalogControlInfo = controlInfo as IOAnalogParamControlInfo;
                                if (AnalogControlInfo != null)
                                {
                                    var dispValueAttribute = GetAttributeOfParameterFromRAM(controlInfo.Code,
                                        IOAttributes.AnalogValue);
                                    if (dispValueAttribute != null)
                                    {
                                        AnalogControlInfo.AnalogValue = dispValueAttribute.AsString();
                                    }
                                }
                            }
                            bRet = true;
                        }
                    }
                }
            }
            // The fallback runs only for the four listed terminals, and only when the main path
            // returned false; it does not change the returned value.
            if (!bRet)
            {
                if (PI7AControlId == controlId || PI8AControlId == controlId || 
                    PTOAControlId == controlId || AV1AAControlId == controlId)
                {
                    //4075532 5011600 Moved the frequency pulse part
                    if (!string.IsNullOrEmpty(controlId)
                       && CurrentIOParameters.TryGetValue(controlId, out controlInfo))
                    {
                        var valueAttribute = GetAttributeOfParameterFromRAM(controlInfo.Code, "Value");
                        if (valueAttribute != null)
                        {
                            string assignedValue = valueAttribute.AsString();
                            if (!string.Equals(assignedValue, "NO", StringComparison.OrdinalIgnoreCase))
                            {
                                controlInfo.Assigned = true;
                                if ((controlInfo is IOAnalogParamControlInfo)) // 5011600
                                {
                                    var enumerableAtribute = valueAttribute as IEnumerableAttribute;

                                    if (enumerableAtribute != null)
                                    {
                                        string displayedValue = enumerableAtribute.GetDisplayedValueFromCode(assignedValue);
                                        controlInfo.Value = displayedValue + "(" + assignedValue + ")";
                                    }
                                }
                            }
                            else
                            {
                                // if no value is assigned to io terminal setting
                                // both setting and display value control will be cleared
                                controlInfo.Assigned = false;
                                controlInfo.Value = null;
                            }
                        }
                    }
                }
            }
            return bRet;
        }

        //5013555
        protected override bool UpdateMotorSettingParameterInfo(string controlId)
        {
            // Motor-settings twin of UpdateSettingParameterInfo: it uses the same enum detection,
            // the same keep-on-empty value rule, and the same GatingOff and ReadOnly gating
            // against mutableMotorSettingParameterIds.
            var ret = false;
            SettingParamControlInfo controlInfo;
            if (!string.IsNullOrEmpty(controlId)
                && CurrentMotorSettingsParameters.TryGetValue(controlId, out controlInfo))
            {
                var valueAttribute = GetAttributeOfParameterFromRAM(controlInfo.Code, AttributeIdString.Value);
                if (valueAttribute != null)
                {
                    IDataType dataType = valueAttribute.DataType;
                    if (dataType != null)
                    {
                        Type baseType = dataType.GetType().BaseType;
                        if (baseType != null && baseType.Name.StartsWith("Enum"))
                        {
                            controlInfo.ValueControlType = ValueControlType.Enum;
                            var enumItems =
                                new Collection<string>(GetPossibleValues(valueAttribute));
                            if (!Utilities.AreEnumItemsEqual(controlInfo.EnumItems, enumItems))
                                controlInfo.EnumItems = enumItems;
                        }
                        else //5013686
                        {
                            controlInfo.ValueControlType =
                                ValueControlType.String;
                        }
                        var displayedValue = GetDisplayModeValue(valueAttribute);
                        if (!string.IsNullOrEmpty(displayedValue))
                        {
                            controlInfo.Value = displayedValue;
                        }
                        if (mutableMotorSettingParameterIds.Contains(controlInfo.Code))
                            controlInfo.ValueControlEnabled = !GatingOffHappened(); //5013501 5014716
                        else
                            controlInfo.ValueControlEnabled = true;
                        var extendedAttribute = valueAttribute as IExtendedAttribute;
                        if (extendedAttribute != null)
                        {
                            var fsProperty = extendedAttribute.GetProperty(PropertyModifiedfs);
                            if (fsProperty != null)
                            {
                                controlInfo.ModifiedFs = fsProperty.AsBoolean();
                            }

                            var cvProperty = extendedAttribute.GetProperty(PropertyModifiedcv);
                            if (cvProperty != null)
                            {
                                controlInfo.ModifiedCv = cvProperty.AsBoolean();
                            }

                            var roProperty = extendedAttribute.GetProperty(PropertyReadOnly);
                            if (roProperty != null)
                            {
                                controlInfo.ValueControlEnabled = controlInfo.ValueControlEnabled && !roProperty.AsBoolean();
                            }
                        }
                        ret = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Add parameter to IO parameter control info dictionary and
        /// register link to get notifications on value changes.
        /// </summary>
        /// <param name="parameterId">Parameter id</param>
        /// <returns>Returns new control info id</returns>

        protected override string AddIOParameter(string parameterId)
        {
            if (string.IsNullOrEmpty(parameterId))
            {
                return null;
            }

            // An existing key returns null, which keeps repeated calls from UpdateIoTerminal from
            // subscribing the same handlers again.
            var controlId = ParametersPrefixString.InputOutput + parameterId;
            if (CurrentIOParameters.ContainsKey(controlId))
                return null;

            IOParamControlInfo controlInfo;
            // Ids in SupportedIOAnalogParamIds get analog control info, which also tracks
            // AnalogValue; all other ids get bit control info.
            if (SupportedIOAnalogParamIds.Contains(parameterId))
            {
                controlInfo =
                    new IOAnalogParamControlInfo {Id = controlId, Code = parameterId};
            }
            else
            {
                controlInfo = new IOBitParamControlInfo { Id = controlId, Code = parameterId };
            }
            var strLongLabel = GetAttributeValueOfParameterFromRAM(parameterId, AttributeIdString.LongLabel);
            controlInfo.LongLabel = strLongLabel;
            // Frequency-image terminals watch only their Value attribute, and that attribute is
            // used without a null check, so RAM must provide it for those ids.
            if (FrequencyImageParameters.Contains(parameterId))
            {
                var assignedFreq=GetAttributeOfParameterFromRAM(parameterId, "Value");
                assignedFreq.ValueChanged += OnFrequencyImageAttributeChanged;
            }
            else
            {
                // Each IO attribute that exists is wired to OnAttributeChanged, which refreshes
                // the entry whenever the assignment, the activation or the value changes.
                var assignedAttr = GetAttributeOfParameterFromRAM(parameterId, IOAttributes.IOValue);
                var activatedAttr = GetAttributeOfParameterFromRAM(parameterId, IOAttributes.IOActivated);
                var paramValueAttr = GetAttributeOfParameterFromRAM(parameterId, AttributeIdString.Value);
                if (assignedAttr != null)
                {
                    assignedAttr.ValueChanged += OnAttributeChanged;
                }

                if (activatedAttr != null)
                {
                    activatedAttr.ValueChanged += OnAttributeChanged;
                }
                if (paramValueAttr != null)
                {
                    paramValueAttr.ValueChanged += OnAttributeChanged;
                }
                var valueControlInfo = controlInfo as IOAnalogParamControlInfo;
                if (valueControlInfo != null)
                {
                    var analogValueAttr = GetAttributeOfParameterFromRAM(parameterId, IOAttributes.AnalogValue);
                    if (analogValueAttr != null)
                    {
                        analogValueAttr.ValueChanged += OnAttributeChanged;
                    }
                }
            }
            CurrentIOParameters.Add(controlInfo.Id, controlInfo);
            return controlInfo.Id;
        }

        /// <summary>
        /// Creates a bit entry for a safety-subgroup parameter, reading its long label and
        /// IOActivated attribute from the named configuration instead of RAM. Only IOActivated
        /// changes are subscribed. It returns null for an empty id or an existing key.
        /// </summary>
        private string AddIOParameter(string parameterId, string configurationId)
        {
            if (string.IsNullOrEmpty(parameterId))
            {
                return null;
            }

            var controlId = ParametersPrefixString.InputOutput + parameterId;
            if (!CurrentIOParameters.ContainsKey(controlId))
            {
                IOParamControlInfo controlInfo;
                controlInfo =
                    new IOBitParamControlInfo {Id = controlId, Code = parameterId};
                var strLongLabel = GetAttributeValueOfParameterFromConfig(parameterId, configurationId,
                    AttributeIdString.LongLabel);
                controlInfo.LongLabel = strLongLabel;

                var assignedAttr = GetAttributeOfParameterFromConfig(parameterId, configurationId,
                    IOAttributes.IOActivated);
                if (assignedAttr != null)
                {
                    assignedAttr.ValueChanged += OnAttributeChanged;
                }
                CurrentIOParameters.Add(controlInfo.Id, controlInfo);
                return controlInfo.Id;
            }
            return null;
        }

        /// <summary>
        /// Returns the named attribute of a parameter in the given configuration, or null when the
        /// configuration, the parameter or the attribute is missing or the attribute id is empty.
        /// DeviceModel is dereferenced directly, so callers must have one.
        /// </summary>
        private IAttribute GetAttributeOfParameterFromConfig(string parameterId, string configurationId,
            string attributeId)
        {
            IParameter parameter;
            IAttribute retAttribute = null;
            var config = DeviceModel.GetConfiguration(configurationId);
            if (config != null)
            {
                parameter = config.GetParameter(parameterId);
                if (parameter != null && !string.IsNullOrEmpty(attributeId))
                {
                    var attribute = parameter.GetAttribute(attributeId);
                    retAttribute = attribute;
                    if (attribute != null)
                    {
                        return retAttribute;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Configuration-based refresh for safety terminals. It needs the IOValue, IOActivated and
        /// Value attributes, but copies only Activated; online and offline both mark the entry
        /// assigned with an empty Value. It returns true once all three attributes are found.
        /// </summary>
        private bool UpdateIOParameterInfo(string controlId, string configurationId)
        {
            bool bRet = false;
            IOParamControlInfo controlInfo;
            if (!string.IsNullOrEmpty(controlId)
                && CurrentIOParameters.TryGetValue(controlId, out controlInfo))
            {
                var assignedValueAttribute = GetAttributeOfParameterFromConfig(controlInfo.Code, configurationId,
                    IOAttributes.IOValue);
                if (assignedValueAttribute != null)
                {
                    var activatedAttribute = GetAttributeOfParameterFromConfig(controlInfo.Code, configurationId,
                        IOAttributes.IOActivated);
                    if (activatedAttribute != null)
                    {
                        var valueAttribute = GetAttributeOfParameterFromConfig(controlInfo.Code, configurationId,
                            AttributeIdString.Value);
                        if (valueAttribute != null)
                        {
                            // Online also resets AssignedParamCode and sets Activated directly;
                            // the bit-info cast below sets Activated again for both modes.
                            var activated = activatedAttribute.AsBoolean();

                            if (Online)

                            {
                                controlInfo.Assigned = true;
                                controlInfo.Value = "";
                                controlInfo.AssignedParamCode = "";
                                controlInfo.Activated = activated;
                            }
                                //Offline support starts here
                            else if (!Online)
                            {
                                controlInfo.Assigned = true;
                                controlInfo.Value = "";

                            }

                            var controlInfoActivatedProperty = controlInfo as IOBitParamControlInfo;
                            if (controlInfoActivatedProperty != null)
                            {
                                controlInfoActivatedProperty.Activated = activatedAttribute.AsBoolean();
                            }

                            bRet = true;
                        }
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// Returns an attribute's string from the named configuration. When a custom parameter
        /// lacks a regular attribute, it falls back to that parameter's
        /// HasAttribute/GetAttributeValue. It returns string.Empty when nothing is found, including
        /// a missing configuration. DeviceModel must be non-null.
        /// </summary>
        private string GetAttributeValueOfParameterFromConfig(string parameterId, string configId, string attributeId)
        {
            IConfiguration configuration;
            configuration = DeviceModel.GetConfiguration(configId);
            if (configuration != null)
            {

                IParameter currentParameter = configuration.GetParameter(parameterId);
                if (currentParameter != null && !string.IsNullOrEmpty(attributeId))
                {
                    var attribute = currentParameter.GetAttribute(attributeId);
                    if (attribute != null)
                    {
                        return attribute.AsString();
                    }
                }
                // Reached when GetAttribute returned null; a null currentParameter makes the cast
                // null, so the fallback is skipped.
                var customParameter = currentParameter as ICustomParameter;
                if ((customParameter != null) && !string.IsNullOrEmpty(attributeId))
                {
                    if (customParameter.HasAttribute(attributeId))
                    {
                        return customParameter.GetAttributeValue(attributeId);
                    }
                }
            }
            return string.Empty;
        }


        private void OnAttributeChanged(object sender, IAttribute attribute)
        {
            // The control id is the IO prefix plus the attribute's parent parameter id, matching
            // the key AddIOParameter used.
            var strParameterId = ParametersPrefixString.InputOutput + attribute.Parent.Id;
            UpdateOnIOParameterValueChange(strParameterId);
            // STOA and STOB are refreshed a second time from their grandparent configuration, and
            // that configuration-based result overwrites the RAM-based one just computed.
            if (attribute.Parent.Id == "STOA" || attribute.Parent.Id == "STOB")
                UpdateOnIOParameterValueChange(strParameterId, attribute.Parent.Parent.Id);
        }

        #region Fortis DPAC

        /// <summary>
        /// Applies the DPAC rule only when the attribute belongs to O1CT. If O1CT does not hold
        /// DpacOptionCard, the DPAC parameters are removed and the HMI is told to repopulate
        /// settings and monitoring; if it does, the DPAC subgroup is inserted into both supported
        /// groups.
        /// </summary>
        private void UpdateDpacGroups(IAttribute attribute)
        {
            if (attribute.Parent.Id == "O1CT")
            {
                if (!string.Equals(o1ctAttribute.AsString(), DpacOptionCard, StringComparison.InvariantCultureIgnoreCase))
                {
                    RemoveDpacParametersInSettingsAndMonitoringSections();
                    //send a notification to HMI to refresh setting and monitoring de/selection
                    NotifyHmiToPopulateSettingsControls();
                    NotifyHmiToPopulateMonitoringControls();
                }

                else
                {
                    AddDpacParametersInSettingsAndMonitoringSupportedGroups();
                }
            }
        }

       

        /// <summary>
        /// Inserts the DPAC subgroup only into supported groups that exist; a missing settings or
        /// monitoring group is skipped independently.
        /// </summary>
        private void AddDpacParametersInSettingsAndMonitoringSupportedGroups()
        {
            if (DeviceModel != null)
            {
                if (DeviceModel.GetGroup(SupportedSettingsGroupName) != null)
                {
                    InsertSubGroup(SupportedSettingsGroupName, DpacSupportedParametersGroupId);
                }
                if (DeviceModel.GetGroup(SupportedMonitoringGroupName) != null)
                {
                    InsertSubGroup(SupportedMonitoringGroupName, DpacSupportedParametersGroupId);
                }
            }
        }

        /// <summary>
        /// Does nothing unless the DPAC group exists and returns a parameter list. Otherwise it
        /// detaches the subgroup from both supported groups, then removes each DPAC parameter from
        /// the current settings and monitoring groups and their dictionaries.
        /// </summary>
        private void RemoveDpacParametersInSettingsAndMonitoringSections()
        {
            var group = DeviceModel?.GetGroup(DpacSupportedParametersGroupId);
            var dpacParameters = group?.GetParameters();
            if(dpacParameters != null)
            {
                // The subgroup is detached first, so later selection lists no longer offer DPAC
                // parameters; the loop then clears the ones already selected.
                RemoveSubGroup(SupportedSettingsGroupName, DpacSupportedParametersGroupId);
                RemoveSubGroup(SupportedMonitoringGroupName, DpacSupportedParametersGroupId);

                foreach (var param in dpacParameters)         //Fortis DPAC
                {
                    if (param != null)
                    {  
                        RemoveParameterFromGroup(param, OperateSettingsCurrentParameters);
                        RemoveParameterFromCurrentSettingsDictionary(param.Id);

                        RemoveParameterFromGroup(param, OperateMonitoringCurrentParameters);
                        RemoveParameterFromCurrentMonitoringDictionary(param.Id);
                    }
                }
            }
        }


        #endregion
        #region IOOrdering
        /// <summary>
        /// Fragments that PopulateCurrentIODict looks for anywhere in an IO control key. Their
        /// declaration order does not matter; the order of the Concat chain sets the display order.
        /// Single letters such as L and R match any key containing that capital.
        /// </summary>
        private class IOOrderPrefixString
        {
            public const string STO_Parameters = "ST";
            public const string LI_Parameters = "L";
            public const string AI_Parameters = "AI";
            public const string Relay_Parameters = "R";
            public const string DO_Parameters = "DO";
            public const string AO_Parameters = "AO";
            public const string PI_Parameters = "PI";
            public const string PT_Parameters = "PT";
            public const string AV_Parameters = "AV";
        }
        #endregion

        #region MENTOR FS specific
        /// <summary>
        /// Values of a parameter's MutableValue attribute, compared exactly. Never and Internal
        /// remove a parameter from the supported lists, and GatingOff makes it disabled once gating
        /// off happens.
        /// </summary>
        private static class MutableAttributeValues
        {
            public const string Never = "Never";
            public const string Internal = "Internal";
            public const string GatingOff = "GatingOff";
        }
        #endregion

        /// <summary>
        /// Refreshes a frequency or pulse entry from its Value attribute and sends it to the HMI;
        /// control ids without an entry are ignored.
        /// </summary>
        private void UpdateOnFrequencyPulseValueChange(string paramId, string controlId)
        {
            if(CurrentIOParameters.TryGetValue(controlId, out var controlInfo))
            {
                UpdateFreqPulseIOParameterInfo(controlId);
                SendInfoToHMI("SetControlValue", controlInfo);
            }
        }

        /// <summary>
        /// Derives the control id from the attribute's parent parameter id, the same way
        /// AddIOParameter keyed the entry.
        /// </summary>
        private void OnFrequencyImageAttributeChanged(object sender, IAttribute attribute)
        {
            var ParameterName = attribute.Parent.Id;
            var strParameterId = ParametersPrefixString.InputOutput + ParameterName;
            UpdateOnFrequencyPulseValueChange(ParameterName, strParameterId);

        }
        /// <summary>
        /// Runs the base handling first, then recomputes the entry with this class's
        /// UpdateIOParameterInfo and sends it to the HMI. Ids without an entry get only the base
        /// handling.
        /// </summary>
        protected override void UpdateOnIOParameterValueChange(string controlId) // 5011600
        {
            base.UpdateOnIOParameterValueChange(controlId);
            if (!string.IsNullOrEmpty(controlId))
            {
                IOParamControlInfo controlInfo;
                if (CurrentIOParameters.TryGetValue(controlId, out controlInfo))
                {
                    UpdateIOParameterInfo(controlId);
                    SendInfoToHMI(HMIFunctionIdString.SetControlValue, controlInfo);
                }
            }
        }

        /// <summary>
        /// Same sequence as the override, but recomputes from the given configuration;
        /// OnAttributeChanged uses it for STOA and STOB.
        /// </summary>
        private void UpdateOnIOParameterValueChange(string controlId, string configId)
        {
            base.UpdateOnIOParameterValueChange(controlId);
            if (!string.IsNullOrEmpty(controlId))
            {
                IOParamControlInfo controlInfo;
                if (CurrentIOParameters.TryGetValue(controlId, out controlInfo))
                {
                    UpdateIOParameterInfo(controlId, configId);
                    SendInfoToHMI(HMIFunctionIdString.SetControlValue, controlInfo);
                }
            }
        }

        #region Points to Common Parameter
        /// <summary>
        /// Gets device's RAM item parameter.
        /// </summary>
        /// <param name="parameterId">Parameter id.</param>
        /// <returns>parameter</returns>
        protected override IParameter GetParameterFromRAM(string parameterId)
        {
            // Returns null for an empty id or when RamConfiguration is not set, so every RAM
            // lookup in this class tolerates a missing configuration.
            if (!string.IsNullOrEmpty(parameterId)
                && RamConfiguration != null)
            {
                return RamConfiguration.GetParameter(parameterId);
            }

            return null;
        }
        #endregion
    }
}
