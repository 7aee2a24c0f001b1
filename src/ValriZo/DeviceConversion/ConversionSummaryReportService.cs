/*
 * Builds a conversion summary report that compares a saved source drive configuration with the
 * current device parameters, for three custom configurations. DoExecute stores the
 * SummaryReportInputs in fields, then builds one GroupSettings list per configuration in the order
 * 2, 1, 0, switching the source parameters manager to that configuration before each build. Each
 * list holds one entry per first-level subgroup of "DeviceConversionSummary", then "Discontinued",
 * with "Modified" inserted after "MyMenu" and the BRH bit rows overwritten last. Every row comes
 * from GetParameterSummary, which picks the source value, target value and remark and may add new
 * failures to the shared failed-conversion dictionary. Source and target header dictionaries
 * complete the report, and any exception yields an empty report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Model.Parameters;
using ArchitectureLayer.Services;
using CommonDtmComponent.CommonDtmParameterManager;
using CommonDtmShared.DeviceConversion;
using CommonDtmShared.DeviceConversion.ConversionSummary;
using CommonParameterTemplates;
using CommonParametersManager;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using ValriZo.Properties;
using FortisParametersManager;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using Atv71Interpreter;

namespace ValriZo.DeviceConversion
{
    /// <summary>
    /// This service generates device source and target configuration report
    /// </summary>
    public class ConversionSummaryReportService : SynchronousService
    {
        /// <summary>
        /// Code prefix of the bit rows BRH0 to BRH4 that UpdateBrhParameters fills from the source
        /// parameter with exactly this code.
        /// </summary>
        private const string BrhParameter = "BRH";
        /// <summary>
        /// Element path passed to GetElement in the constructor to reach the target parameters
        /// manager brick used for unit lookups.
        /// </summary>
        private const string MODEL_PATH = "FORTIS#DEV#Drive#DeviceModule.CD.ParameterModel";
        /// <summary>
        /// Parent group id, compared case-insensitively, whose parameters are looked up by
        /// GetParameterId instead of by their own Id.
        /// </summary>
        private const string _visibilityConfigurationId = "ParameterVisibility";
        private readonly IDeviceBrick _deviceBrick;
        /// <summary>
        /// Keyed by configuration name ("CusConf0Value" and so on). It is the same dictionary
        /// object as the input's FailedConversionList, so failures added by UpdateFailedParameter
        /// are visible to the caller.
        /// </summary>
        private Dictionary<string, List<FailedConversionData>> _failedConversionData;
        private IList<DeviceSavedPMStructure> _topologyList;
        private IList<DeviceSavedPMStructure> _devicePmList;
        private IConfiguration _sourceConfiguration;
        private string _sourceCurrentRating;
        private FortisParametersManagerBrick _fortisParametersManagerBrick;
        private Atv71ParametersManager _atv71ParametersManager;
        private List<string> _nonModifiedParameters;
        /// <summary>
        /// Reset at the start of every GetConfigurationSettingsParameters call, so the value put in
        /// the report counts only the last configuration built, CusConf0Value.
        /// </summary>
        private int _applicableNonModifiedParameters;
        /// <summary>
        /// Keyed by configuration name and read without a key check in GetParameterSummary. A
        /// missing name throws, and DoExecute then returns an empty report.
        /// </summary>
        private Dictionary<string, List<ParameterSummary>> _targetParameters;
        /// <summary>
        /// Keyed by configuration name. A configuration with no entry gets an empty "Discontinued"
        /// group.
        /// </summary>
        private Dictionary<string, List<FailedConversionData>> _discontinuedParameterWithLongLabel;
        /// <summary>
        /// Keyed by the source attribute names Value0 to Value2, not by configuration name. Lookups
        /// go through _configMapping first.
        /// </summary>
        private Dictionary<string, List<string>> _convertedParameters;
        private readonly IDtmParametersManagerPort _parametersManagerPort;
        private IConfiguration _targetConf;

        /// <summary>
        /// Maps each configuration name to the source attribute holding that configuration's value.
        /// The same name selects the configuration in UpdateGpBasedOnConfiguration and the BRH bit
        /// value.
        /// </summary>
        private readonly Dictionary<string, string> _configMapping = new Dictionary<string, string>
        {
            { "CusConf0Value", "Value0" }, { "CusConf1Value", "Value1" }, { "CusConf2Value", "Value2" }
        };

        /// <summary>
        /// Turns a remark into the displayed conversion state. Note that NoMatchingTargetParameter
        /// shows as a new parameter and MatchingParameterNotFoundInTargetAttribute as OK. A remark
        /// missing here would throw when the summary is built.
        /// </summary>
        private readonly Dictionary<FailureRemarkOptions, string> _failureRemarkMapping = new Dictionary
            <FailureRemarkOptions, string>
            {
                { FailureRemarkOptions.ParameterTypeMismatch, Resources.ConversionNotConverted },
                { FailureRemarkOptions.ConversionNotApplicableDueToDependency, Resources.ConversionNotConverted },
                { FailureRemarkOptions.None, Resources.ConversionOkRemark },
                { FailureRemarkOptions.NewParameter, Resources.ConversionNewParameter },
                { FailureRemarkOptions.MatchingParameterNotFoundInTargetAttribute, Resources.ConversionOkRemark },
                { FailureRemarkOptions.NoMatchingTargetParameter, Resources.ConversionNewParameter }
            };

        /// <summary>
        /// Bit rows for the configuration being built, reused across configurations and cleared
        /// first. The source side holds "0"/"1"; the target side holds the matching "False"/"True".
        /// </summary>
        private readonly Dictionary<string, string> _brhParameterControlSource = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _brhParameterControlTarget = new Dictionary<string, string>();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceOwner">The services owner.</param>
        public ConversionSummaryReportService(IServiceOwner serviceOwner) : base(
            nameof(ConversionSummaryReportService), serviceOwner)
        {
            // If the owner is not an IDeviceBrick, the brick fields stay null and the first
            // dereference in DoExecute throws, which leads to an empty report.
            _deviceBrick = serviceOwner as IDeviceBrick;

            if (_deviceBrick != null)
            {
                _parametersManagerPort = _deviceBrick.ParametersManager as IDtmParametersManagerPort;
                // The cast gives null when the element is of another type, and
                // IsParameterCompatible then cannot read target units.
                _fortisParametersManagerBrick = _deviceBrick.Kernel.ElementsProvider
                        .GetElement<DtmParameterManagerBrick>(MODEL_PATH)
                    as FortisParametersManagerBrick;
            }
        }

        /// <see cref="Service.DoExecute(Object[])" />
        protected override object[] DoExecute(params object[] arguments)
        {
            var configurationReport = new ConfigurationReport();

            try
            {
                // Exactly two arguments are expected: the inputs and the source parameters
                // manager. Any other shape returns an empty report.
                if (arguments != null && arguments.Length == 2)
                {
                    if (arguments[0] is SummaryReportInputs inputs)
                    {
                        _devicePmList = inputs.DevicePmStructureList;
                        _topologyList = inputs.TopologyPmStructureList;
                        _failedConversionData = inputs.FailedConversionList;
                        _sourceCurrentRating = inputs.SourceCurrentRating;
                        _nonModifiedParameters = inputs.NonModifiedParameters;
                        _targetParameters = inputs.TargetParameters;
                        _discontinuedParameterWithLongLabel = inputs.DiscontinuedParameters;
                        _convertedParameters = inputs.ConvertedParametersWhithScaled;
                        // Must run before any configuration is built, because GetParameterSummary
                        // and the BRH step read _sourceConfiguration.
                        InitSourceConfiguration();
                        var model = _deviceBrick.ParametersManager.GetModel("DeviceParameters");
                        // The target "RAM" configuration is the fallback for target values missing
                        // from _targetParameters.
                        _targetConf = model?.GetConfiguration("RAM");
                        _atv71ParametersManager = arguments[1] as Atv71ParametersManager;

                        // Updates the gp parameters value based on the configurations
                        if (_atv71ParametersManager != null)
                        {
                            // Each configuration is applied to the manager right before its
                            // settings are built, because default and displayed values come from
                            // the manager's current state. The last one applied is Value0.
                            _atv71ParametersManager.UpdateGpBasedOnConfiguration(_configMapping["CusConf2Value"]);
                            var confSettings2 = GetConfigurationSettingsParameters("CusConf2Value");
                            _atv71ParametersManager.UpdateGpBasedOnConfiguration(_configMapping["CusConf1Value"]);
                            var confSettings1 = GetConfigurationSettingsParameters("CusConf1Value");
                            _atv71ParametersManager.UpdateGpBasedOnConfiguration(_configMapping["CusConf0Value"]);
                            var confSettings0 = GetConfigurationSettingsParameters("CusConf0Value");
                            // Report keys are Configuration0 to Configuration2, each paired with
                            // the list built for the matching CusConfNValue.
                            var configSettingsList = new Dictionary<string, LinkedList<GroupSettings>>
                            {
                                { "Configuration0", confSettings0 }, { "Configuration1", confSettings1 },
                                { "Configuration2", confSettings2 }
                            };

                            // The report is built only when the second argument is the expected
                            // manager type; otherwise the empty report is returned.
                            configurationReport = new ConfigurationReport()
                            {
                                HeaderSourceConfiguration = GetSourceConfig(),
                                HeaderTargetConfiguration = GetTargetConfig(),
                                Configurations = configSettingsList,
                                ApplicableNonModifiedParameters = _applicableNonModifiedParameters
                            };
                        }

                        // Runs whether or not the report was built, but an exception thrown
                        // earlier skips it.
                        _atv71ParametersManager?.FinalizePam();
                    }
                }
            }
            catch (Exception)
            {
                //Nothing to do
            }

            // The result is always a one-element array, holding either the filled or the empty
            // report.
            return new object[] { configurationReport };
        }

        /// <summary>
        /// Gets the pquivalent list of group settings for conversions: which is used for report
        /// </summary>
        /// <returns>the group settings list</returns>
        private LinkedList<GroupSettings> GetConfigurationSettingsParameters(string confName)
        {
            var model = _deviceBrick.ParametersManager.GetModel("DeviceParameters");
            // Used after the main groups to collect every parameter flagged as modified.
            var allParameters = model.GetGroup("AllParameters");

            var groupSettingsCollection = new LinkedList<GroupSettings>();
            // Counter restart, so GetParameterSummary counts non-modified parameters for this
            // configuration only.
            _applicableNonModifiedParameters = 0;
            // Each first-level subgroup becomes one GroupSettings entry in model order. Its direct
            // parameters come first, then its nested subgroups.
            foreach (var group in model.GetGroup("DeviceConversionSummary").GetSubgroups())
            {
                var groupSettings = new GroupSettings();
                var parameterSummaryList = new List<ParameterSummary>();
                if (group.GetParameters().Count > 0)
                {
                    foreach (var parameter in group.GetParameters())
                    {
                        var parameterSummary = GetParameterSummary(parameter, group.Id, confName);
                        parameterSummaryList.Add(parameterSummary);
                    }
                }

                // The ids of the group's own subgroups tell the recursion which header rows are
                // Group rows and which deeper ones are SubGroup rows.
                var groupsForBrh = group.GetSubgroups().Select(x => x.Id).ToList();
                GetSubGroupParametersRecursively(group.GetSubgroups(), confName, parameterSummaryList, groupsForBrh);

                groupSettings.Parameters = parameterSummaryList;
                groupSettings.GroupId = group.Id;
                groupSettings.DiscontinuedParameters = new List<FailedConversionData>();
                groupSettingsCollection.AddLast(groupSettings);
            }

            // Holds the discontinued entries supplied for this configuration, or stays empty when
            // there are none.
            var dicParam = new List<FailedConversionData>();
            if (_discontinuedParameterWithLongLabel.ContainsKey(confName))
            {
                dicParam = _discontinuedParameterWithLongLabel[confName];
            }

            var discontinued = new GroupSettings
            {
                GroupId = "Discontinued",
                DiscontinuedParameters = dicParam,
                Parameters = new List<ParameterSummary>()
            };
            groupSettingsCollection.AddLast(discontinued);
            // Adds the "Modified" group after "MyMenu" once the main and discontinued groups
            // exist.
            UpdateModifiedParameters(confName, allParameters, groupSettingsCollection);

            // Reads the BRH parameter from the source configuration. This needs
            // _sourceConfiguration to be non-null.
            var brhParameter = _sourceConfiguration.GetParameter(BrhParameter);
            // Runs last so the BRH rows in every group, including "Modified", end up with the bit
            // values.
            UpdateBrhParameters(brhParameter, confName, groupSettingsCollection);

            return groupSettingsCollection;
        }

        /// <summary>
        /// Splits the source BRH value of one configuration into bits and writes them into every
        /// row coded BRH0 to BRH4.
        /// </summary>
        private void UpdateBrhParameters(IParameter parameter, string confName, LinkedList<GroupSettings> groupSettingsCollection)
        {
            // The dictionaries are shared across configurations and filled with Add, so without
            // clearing a second configuration would throw on duplicate keys.
            _brhParameterControlSource.Clear();
            _brhParameterControlTarget.Clear();
            var configValue = parameter?.GetAttributeValue(_configMapping[confName]);
            if (configValue != null)
            {
                // Writes the value in binary, reverses it so character i is bit i, then pads to
                // five. Example: 6 gives "110", reversed "011", padded "01100", so BRH1 and BRH2
                // get "1"/True and the rest "0"/False. Values above 31 give more than five bits.
                var binaryStringTarget = Convert.ToString(Convert.ToInt32(configValue), 2).ToCharArray();
                Array.Reverse(binaryStringTarget);
                var resultBinaryTarget = new string(binaryStringTarget).PadRight(5, '0');

                for (var loopcount = 0; loopcount < resultBinaryTarget.Length; loopcount++)
                {
                    _brhParameterControlTarget.Add($"{BrhParameter}{loopcount}", Convert.ToBoolean(Convert.ToInt16(resultBinaryTarget[loopcount] - '0')).ToString());
                    _brhParameterControlSource.Add($"{BrhParameter}{loopcount}", Convert.ToInt16(resultBinaryTarget[loopcount] - '0').ToString());
                }
            }
            else
            {
                // Without a value for this configuration, all five bits are reported as 0 and
                // False.
                for (var loopcount = 0; loopcount < 5; loopcount++)
                {
                    _brhParameterControlTarget.Add($"{BrhParameter}{loopcount}", Boolean.FalseString);
                    _brhParameterControlSource.Add($"{BrhParameter}{loopcount}", 0.ToString());
                }
            }

            foreach (var groupSetting in groupSettingsCollection)
            {
                // Header rows have a null Code and are skipped. A row coded exactly "BRH" has no
                // dictionary key and stays unchanged.
                foreach (var brhParameter in groupSetting.Parameters.Where(x => x.Code != null && x.Code.StartsWith(BrhParameter)))
                {
                    if (_brhParameterControlSource.ContainsKey(brhParameter.Code))
                    {
                        brhParameter.OriginalConfiguration = _brhParameterControlSource[brhParameter.Code];
                        brhParameter.ConvertedConfiguration = _brhParameterControlTarget[brhParameter.Code];
                        // Bit rows are always marked as converted with no remark, replacing
                        // whatever GetParameterSummary set.
                        brhParameter.ConversionState = Resources.ConversionOkRemark;
                        brhParameter.Remarks = FailureRemarkOptions.None;
                    }
                }
            }
        }

        /// <summary>
        /// This method is used to get the parameter details of all the subgroup parameters recursively
        /// </summary>
        /// <param name="group">the group of parameters</param>
        /// <param name="confName">the configuration name</param>
        /// <param name="parameters">the parameter list</param>
        /// <param name="mainGroups">the all sub groups on first level</param>
        private void GetSubGroupParametersRecursively(IList<IGroup> group, string confName,
            List<ParameterSummary> parameters, List<string> mainGroups)
        {
            // Walks the tree depth-first in pre-order, appending to the single flat list passed
            // in.
            foreach (var subGroup in group)
            {
                // A header row carries only the group id. It is a Group row when the subgroup is
                // first-level under the summary group, otherwise a SubGroup row.
                parameters.Add(mainGroups.Contains(subGroup.Id)
                    ? new ParameterSummary { Group = subGroup.Id }
                    : new ParameterSummary() { SubGroup = subGroup.Id });

                foreach (var subParameter in subGroup.GetParameters())
                {
                    var parameterSummary = GetParameterSummary(subParameter, subGroup.Id, confName);
                    parameters.Add(parameterSummary);
                }

                // Recurses into the subgroup's children after its own parameters, so rows follow
                // the tree order.
                GetSubGroupParametersRecursively(subGroup.GetSubgroups(), confName, parameters, mainGroups);
            }
        }

        /// <summary>
        /// Collects every parameter whose Value attribute has ModifiedFS set into a "Modified"
        /// group and inserts it after "MyMenu".
        /// </summary>
        private void UpdateModifiedParameters(string confName, IGroup allParameters,
            LinkedList<GroupSettings> groupSettingsCollection)
        {
            List<ParameterSummary> parameterSummarySet = new List<ParameterSummary>();
            foreach (var parameter in allParameters.GetParameters())
            {
                // The ModifiedFS property of the Value attribute decides membership. Rows are
                // built with "ModifiedParameters" as their subgroup.
                if (parameter.GetAttribute("Value").GetProperty("ModifiedFS").AsBoolean())
                {
                    var parameterSummary = GetParameterSummary(parameter, "ModifiedParameters", confName);
                    parameterSummarySet.Add(parameterSummary);
                }
            }

            var modifiedParameters = new GroupSettings();
            modifiedParameters.Parameters = parameterSummarySet;
            modifiedParameters.GroupId = "Modified";
            modifiedParameters.DiscontinuedParameters = new List<FailedConversionData>();
            // When no "MyMenu" group exists, Find searches for a null entry, finds none and
            // returns null, so the "Modified" group is left out.
            var valueList = groupSettingsCollection.Find(groupSettingsCollection.FirstOrDefault(x => x.GroupId == "MyMenu"));
            if (valueList != null)
            {
                groupSettingsCollection.AddAfter(valueList, modifiedParameters);
            }
        }

        
        /// <summary>
        /// Returns the parameter's Mnemo when it has linked attributes and its Id otherwise, and
        /// null for null input.
        /// </summary>
        private string GetParameterId(DeviceParameter deviceParameter)
        {
            var parameterId = deviceParameter?.Id;
            if (deviceParameter != null)
            {
                if (deviceParameter.HasLinkedAttributes())
                {
                    parameterId = deviceParameter.Mnemo;
                }
            }

            return parameterId;
        }

        /// <summary>
        /// Builds one report row by choosing the source value, the target value and the remark for
        /// the parameter in the given configuration. It can also record new failures and count
        /// non-modified parameters.
        /// </summary>
        private ParameterSummary GetParameterSummary(IParameter parameter, string group, string confName)
        {
            var remark = FailureRemarkOptions.None;
            var parameterId = parameter?.Id;
            // Only parameters under the visibility group may switch to their Mnemo. All others
            // keep their Id for the lookups below.
            if (string.Equals(parameter?.Parent?.Id, _visibilityConfigurationId, StringComparison.InvariantCultureIgnoreCase))
            {
                var deviceParameter = parameter as DeviceParameter;
                parameterId = GetParameterId(deviceParameter);
            }

            var sourceParameter = _sourceConfiguration.GetParameter(parameterId);
            // The input target summaries take priority for the target value and supply default,
            // min and max values.
            var paramSummary = _targetParameters[confName].FirstOrDefault(x => x.Code == parameterId);
            var targetDisplayedValue = paramSummary?.ConvertedConfiguration;
            if (targetDisplayedValue == null)
            {
                // Fallback: the target RAM parameter's attribute named after the configuration.
                targetDisplayedValue = _targetConf?.GetParameter(parameterId)?.GetAttributeValue(confName);
            }

            // The scaled check uses the source attribute name and the source parameter's Id, so it
            // is false when no source parameter exists.
            var isConvertedWithSlaced = IsParameterConvertedWithScaled(_configMapping[confName], sourceParameter?.Id);
            // For a known id, a recorded failure's reason wins. Otherwise a missing source
            // parameter marks the row as new. Both apply only when the configuration has a failure
            // list.
            if (parameterId != null)
            {
                if (_failedConversionData.ContainsKey(confName))
                {
                    var conversionData =
                        _failedConversionData[confName].FirstOrDefault(x => x.ParameterCode == parameterId);
                    if (conversionData != null)
                    {
                        remark = conversionData.FailureReason;
                    }
                    else if (sourceParameter == null)
                    {
                        remark = FailureRemarkOptions.NoMatchingTargetParameter;
                    }
                }
            }
            else
            {
                // A null id with a source parameter found and no scaled conversion is marked as a
                // type mismatch.
                if (sourceParameter != null && !isConvertedWithSlaced)
                {
                    remark = FailureRemarkOptions.ParameterTypeMismatch;
                }
            }

            string sourceDisplayedValue;
            // A source value that was converted with scaling and has no recorded failure is shown
            // as the converted target value rather than the raw source value.
            if (sourceParameter != null && isConvertedWithSlaced && _failedConversionData.ContainsKey(confName) && _failedConversionData[confName].FirstOrDefault(x => x.ParameterCode == parameterId) == null)
            {
                sourceDisplayedValue = paramSummary?.ConvertedConfiguration;
            }
            else if (sourceParameter != null)
            {
                // Ordinary case: the source attribute's displayed value, transformed to the target
                // parameter's display form.
                sourceDisplayedValue = GetSourceDisplayedValue(parameter, confName, sourceParameter);
            }
            else if (CheckForNonModified(parameter))
            {
                sourceDisplayedValue = _atv71ParametersManager.GetNumericalParameterDefaultValue(parameterId).ToString();
                sourceDisplayedValue = _atv71ParametersManager.TransformRealValueToDisplayedValueNonModifiedParameters(sourceDisplayedValue, parameter);
                if (parameter.GetAttribute("Value") is IEnumerableAttribute iEnumerableAttribute)
                {
                    // These three attribute kinds are checked by enum code. Any other attribute is
                    // checked by comparing units.
                    if (iEnumerableAttribute is UInt16MixedAttribute || iEnumerableAttribute is Int16EnumAttribute || iEnumerableAttribute is UInt32MixedAttribute)
                    {
                        remark = ValidateEnumParameter(parameter, confName, iEnumerableAttribute, targetDisplayedValue, sourceDisplayedValue);
                    }
                    else
                    {
                        remark = ValidateSimpleParameter(parameter, confName, targetDisplayedValue, sourceDisplayedValue);
                    }
                }
                else
                {
                    remark = ValidateSimpleParameter(parameter, confName, targetDisplayedValue, sourceDisplayedValue);
                }

                // Counted for every non-modified row, whatever remark the validation gave.
                _applicableNonModifiedParameters++;
            }
            else
            {
                // No source value can be found, so the row shows the placeholder text.
                sourceDisplayedValue = Resources.ConversionSummaryReportServiceEmptyValue;
            }
            
            var parameterSummary = new ParameterSummary()
            {
                Code = parameterId,
                OriginalConfiguration = sourceDisplayedValue,
                ConvertedConfiguration = targetDisplayedValue,
                LongLabel = parameter.GetAttributeValue("LongLabel"),
                DefaultValue = paramSummary?.DefaultValue,
                ConversionState = _failureRemarkMapping[remark],
                SubGroup = group,
                LogicalAddress = parameter.GetAttributeValue("mbAddress"),
                MaxValue = paramSummary?.MaxValue,
                MinValue = paramSummary?.MinValue,
                Remarks = remark
            };

            return parameterSummary;
        }

        /// <summary>
        /// Reports a type mismatch and records a failure when the source unit exists and differs
        /// from the target parameter's unit. Without a source unit it returns None.
        /// </summary>
        private FailureRemarkOptions ValidateSimpleParameter(IParameter parameter, string confName, string targetValue,
            string sourceValue)
        {
            var remark = FailureRemarkOptions.None;
            var sourceUnit = _atv71ParametersManager.GetParameterUnitId(parameter?.Id);
            if (sourceUnit != null && !IsParameterCompatible(sourceUnit, parameter))
            {
                UpdateFailedParameter(parameter, confName, sourceValue, targetValue);
                remark = FailureRemarkOptions.ParameterTypeMismatch;
            }

            return remark;
        }

        /// <summary>
        /// Checks that the target enum attribute knows the code of the first possible source value.
        /// An unknown code records a failure and gives a mismatch.
        /// </summary>
        private FailureRemarkOptions ValidateEnumParameter(IParameter parameter, string confName,
            IEnumerableAttribute iEnumerableAttribute, string targetValue, string sourceValue)
        {
            var remark = FailureRemarkOptions.None;
            try
            {
                var enumValues = _atv71ParametersManager.GetParameterPossibleValues(parameter);
                // Without possible values from the source manager, the parameter is treated as a
                // type mismatch.
                if (enumValues == null)
                {
                    remark = FailureRemarkOptions.ParameterTypeMismatch;
                    ValidateSimpleParameter(parameter, confName, targetValue, sourceValue);
                }
                else
                {
                    // Uses the value stored under the first entry's key, so only that one code is
                    // checked.
                    var enumCodeSource = enumValues[enumValues.FirstOrDefault().Key];
                    if (string.IsNullOrEmpty(iEnumerableAttribute.GetRawValueByCode(enumCodeSource)))
                    {
                        UpdateFailedParameter(parameter, confName, enumCodeSource, targetValue);
                        remark = FailureRemarkOptions.ParameterTypeMismatch;
                    }
                }
            }
            catch (Exception)
            {
                //Nothing to do
            }

            return remark;
        }

        /// <summary>
        /// Reads the configuration's Value attribute from the source parameter and converts it for
        /// display using the target parameter's definition.
        /// </summary>
        private string GetSourceDisplayedValue(IParameter parameter, string confName, IParameter sourceParameter)
        {
            var attribute = sourceParameter.GetAttribute(_configMapping[confName]);
            return _atv71ParametersManager.TransformRealValueToDisplayedValue(attribute.AsDisplayedValue(), parameter);
        }

        /// <summary>
        /// True only when the parameter is listed as non-modified, exists in the source manager,
        /// and uses one of the two displayed templates.
        /// </summary>
        private bool CheckForNonModified(IParameter parameter)
        {
            return _nonModifiedParameters.Contains(parameter.Id) &&
                   _atv71ParametersManager.IsParameterExists(parameter.Id) &&
                   (parameter.TemplateId == "displayed device parameter" ||
                    parameter.TemplateId == "enumerate displayed parameter");
        }

        /// <summary>
        /// True when the parameter's code is in the scaled list for that source attribute. A
        /// missing attribute key gives false.
        /// </summary>
        private bool IsParameterConvertedWithScaled(string attribute, string parameterId)
        {
            return (_convertedParameters.ContainsKey(attribute) && _convertedParameters[attribute].Contains(parameterId));
        }

        /// <summary>
        /// Units are compared as plain strings. A null target or an empty source unit counts as
        /// compatible.
        /// </summary>
        private bool IsParameterCompatible(string sourceUnit, IParameter targetParameter)
        {
            if (targetParameter != null && !string.IsNullOrEmpty(sourceUnit))
            {
                var unitInTarget = _fortisParametersManagerBrick.GetParametersUnitId(targetParameter);
                if (unitInTarget == sourceUnit)
                {
                    return true;
                }

                return false;
            }

            return true;
        }

        private void UpdateFailedParameter(IParameter parameter, string confName, string enumCodeSource,
            string targetValue)
        {
            // A failure is added once per parameter code, so checking the same parameter again in
            // a later pass does not duplicate it. The configuration's failure list is created when
            // it does not exist yet.
            if (!_failedConversionData.ContainsKey(confName))
            {
                _failedConversionData[confName] = new List<FailedConversionData>();
            }

            if (_failedConversionData[confName].FirstOrDefault(x => x.ParameterCode == parameter.Id) == null)
            {
                // SourceValue holds whatever value the caller passes, an enum code or a displayed
                // value. Later GetParameterSummary calls for this configuration read the entry's
                // reason as the remark.
                _failedConversionData[confName].Add(new FailedConversionData()
                {
                    ParameterCode = parameter.Id,
                    SourceValue = enumCodeSource,
                    TargetValue = targetValue,
                    FailureRemark = Resources.DeviceConversionOutOfRange,
                    FailureReason = FailureRemarkOptions.ParameterTypeMismatch
                });
            }
        }

        /// <summary>
        /// returns the target configuration dictionary containing the config parameters
        /// </summary>
        /// <returns>The configuration parameters</returns>
        private Dictionary<string, string> GetTargetConfig()
        {
            // Builds the target header from the parent device's topology identification
            // attributes. The keys are localized labels.
            var config = new Dictionary<string, string>();
            var reference = _deviceBrick.ParentDevice.ParametersManager
                .GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Reference")
                ?.AsDisplayedValue();
            var firmwareVersion = _deviceBrick.ParentDevice.ParametersManager
                .GetAttribute(
                    "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Firmware Version")
                .AsDisplayedValue();
            _deviceBrick.ParentDevice.ParametersManager.GetAttribute(
                    "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Displayed Reference")
                .AsDisplayedValue();
            var ratedCurrent = _deviceBrick.ParentDevice.ParametersManager.GetAttribute(
                "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Nominal Current").AsDisplayedValue();
            _deviceBrick.ParentDevice.ParametersManager
                .GetAttribute(
                    "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Family")
                .AsDisplayedValue();
            var voltageRating = _deviceBrick.ParentDevice.ParametersManager.GetAttribute(
                "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Supply Voltage").AsDisplayedValue();
            var ratedPower = _deviceBrick.ParentDevice.ParametersManager.GetAttribute(
                    "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Nominal Power")
                .AsDisplayedValue();
            var hardwareType = _deviceBrick.ParentDevice.ParametersManager.GetAttribute(
                "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_HardwareType").AsDisplayedValue();
            // The parameters manager owner's element version is reported both as software release
            // and as DTM version.
            var softwareRelease = _deviceBrick.ParentDevice.ParametersManager.Owner.ElementVersion.ToString();
            config.Add(Resources.ConversionReportReference, reference);
            config.Add(Resources.ConversionReportHardwareType, hardwareType);
            config.Add(Resources.ConversionReportSupplyVoltage, voltageRating);
            config.Add(Resources.ConversionReportNominalPower, ratedPower);
            config.Add(Resources.ConversionReportNominalCurrent, ratedCurrent);
            config.Add(Resources.ConversionReportVersion, firmwareVersion);
            config.Add(Resources.ConversionReportSoftwareRelease, softwareRelease);
            config.Add(Resources.ConversionReportDTMVersion, softwareRelease);
            // Converted-by is the account name of the current Windows identity.
            config.Add(Resources.ConversionReportConvertedBy, WindowsIdentity.GetCurrent().Name);
            return config;
        }

        /// <summary>
        /// Gets the source configuration dictionary containing the config parameters
        /// </summary>
        /// <returns>The configuration parameters</returns>
        private Dictionary<string, string> GetSourceConfig()
        {
            // Returns an empty dictionary when no topology list was supplied. Otherwise the list
            // must contain at least one entry, as only the first is read.
            var config = new Dictionary<string, string>();
            if (_topologyList != null)
            {
                var topologyPmStructure =
                    _topologyList[0]?.Model.GetConfiguration("Drive_Current")?.GetParameter("Drive_Identification");
                var reference = topologyPmStructure?.GetAttribute("Drive_Reference")?.AsDisplayedValue();
                var ratedPower = topologyPmStructure?.GetAttribute("Drive_Power")?.AsDisplayedValue();
                var voltageRating = topologyPmStructure?.GetAttribute("Drive_Voltage")?.AsDisplayedValue();
                var hardwareType = topologyPmStructure?.GetAttribute("Drive_HardwareType")?.AsDisplayedValue();
                var softwareVersion = topologyPmStructure?.GetAttribute("Drive_Version")?.AsDisplayedValue();
                config.Add(Resources.ConversionReportReference, reference);
                config.Add(Resources.ConversionReportHardwareType, hardwareType);
                config.Add(Resources.ConversionReportSupplyVoltage, voltageRating);
                config.Add(Resources.ConversionReportNominalPower, ratedPower);
                // The nominal current comes from the inputs rather than from the topology
                // attributes.
                config.Add(Resources.ConversionReportNominalCurrent, _sourceCurrentRating);
                config.Add(Resources.ConversionReportVersion, softwareVersion);
                // Software release and DTM version are not available for the source and are shown
                // as not applicable.
                config.Add(Resources.ConversionReportSoftwareRelease, Resources.ConversionValueNA);
                config.Add(Resources.ConversionReportDTMVersion, Resources.ConversionValueNA);
                config.Add(Resources.ConversionReportConvertedBy, WindowsIdentity.GetCurrent().Name);
            }

            return config;
        }

        private void InitSourceConfiguration()
        {
            // Picks the first saved structure whose model and device ids match. With none found,
            // _sourceConfiguration becomes null.
            var deviceSavedPmStructure = _devicePmList?.FirstOrDefault(x => x.ModelId == "DeviceParameters" && x.DeviceId == "ATV71#DEV#Drive");
            _sourceConfiguration = deviceSavedPmStructure?.Model.GetConfiguration("RAM");
        }
    }
}
