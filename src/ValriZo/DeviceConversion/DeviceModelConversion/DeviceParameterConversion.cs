/*
 * Converts the RAM configuration of a saved source parameter model into the matching configuration
 * of the device's own parameter model, then records per-configuration summaries, failures and
 * scaled parameters in inherited collections. ConvertModelParameter drives the run: it copies the
 * custom configurations, builds an Atv71ParametersManager over the source, finds target-only
 * parameters, and calls PreTreatmentConversion before ConvertDefaultConfiguration. Every pass
 * writes one source attribute (Value0, Value1 or Value2) into the target's working "Value"
 * attribute. PreTreatmentConversion copies "Value" into CusConf1Value or CusConf2Value before the
 * next pass overwrites it, so the default pass has to run last. Consistency on the parameters
 * manager port is disabled around each pass of writes and re-enabled before post-conversion
 * validation.
 */
using Atv71Interpreter;
using ValriZo.Properties;
using FortisParametersManager;
using ParametersManager.Architecture;
using ParametersManager.Tools;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using ArchitectureLayer.Architecture;
using CommonDtmShared;
using CommonDtmShared.DeviceConversion;
using CommonDtmShared.DeviceConversion.ConversionSummary;
using CommonParameterTemplates;
using CommonParametersManager;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;

namespace ValriZo.DeviceConversion.DeviceModelConversion
{
    internal class DeviceParameterConversion : FortisDeviceConversionModel
    {
        #region Field

        /// <summary>
        /// Obtained from the kernel at MODEL_PATH with an "as" cast, so it is null if the element
        /// there is not a FortisParametersManagerBrick; IsParameterCompatible uses it to read
        /// target unit ids.
        /// </summary>
        private FortisParametersManagerBrick _fortisParametersManagerBrick;
        /// <summary>
        /// Scaled-parameter entries collected per configuration (default, CusConf1, CusConf2);
        /// ConvertModelParameter exposes them under the keys Value0, Value1 and Value2.
        /// </summary>
        private readonly List<string> _convertedDefaultParametersWithScaled = new List<string>();
        private readonly List<string> _convertedConf1ParametersWithScaled = new List<string>();
        private readonly List<string> _convertedConf2ParametersWithScaled = new List<string>();
        private readonly DriveFunctionsUtility _driveFunctionsUtility;
        private readonly IKernel _kernel;
        private const string MODEL_PATH = "FORTIS#DEV#Drive#DeviceModule.CD.ParameterModel";
        /// <summary>
        /// The source RAM configuration, set at the start of each ConvertModelParameter call.
        /// </summary>
        private IConfiguration _sourceConf;
        #endregion

        #region Constructor
        public DeviceParameterConversion(IDeviceBrick deviceBrick, string dtmName, IKernel kernel) : base(deviceBrick)
        {
            TargetDtmName = dtmName;
            _driveFunctionsUtility = new DriveFunctionsUtility();
            _kernel = kernel;
            _fortisParametersManagerBrick = deviceBrick.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(MODEL_PATH) as FortisParametersManagerBrick;
        }

        #endregion

        #region Methods

        public sealed override string TargetDtmName { get; protected set; }
        public override int TotalConversionParameters { get; protected set; }

        /// <summary>
        /// Returns true only after every pass has completed. It returns false when the source model
        /// is null, when no target configuration shares the source configuration's id, when
        /// InstantiateConfigurationGp fails, or when any step throws.
        /// </summary>
        public override bool ConvertModelParameter(DeviceSavedPMStructure deviceSavedPmStructure)
        {
            var finalResult = false;
            try
            {
                // Rebuilt on every call, so the keys Value0 to Value2 added below never collide
                // with those of an earlier run.
                ParametersConvertedWithScaled = new Dictionary<string, List<string>>();
                var deviceParamModel = deviceBrick.ParametersManager.GetModel(DeviceConversionConstants.DeviceParameters);
                ParametersManagerPort = deviceBrick.ParametersManager as IDtmParametersManagerPort;
                // Runs before the source model is checked, so the CusConf1Value and CusConf2Value
                // copies are made even when the method later returns false.
                InitializeDefaultMultiConfig();
                var sourceModel = deviceSavedPmStructure.Model;
                if (sourceModel != null)
                {
                    _sourceConf = sourceModel.GetConfiguration(DeviceConversionConstants.RamConfig);
                    // The target configuration is looked up by the source configuration's id
                    // rather than by a fixed name.
                    var targetConfiguration = deviceParamModel?.GetConfiguration(_sourceConf.Id);
                    if (targetConfiguration != null)
                    {
                        var multiConfOne = _sourceConf.GetParameter(DeviceConversionConstants.MultiConf1);
                        var multiConfTwo = _sourceConf.GetParameter(DeviceConversionConstants.MultiConf2);
                        var multiConfMotor = _sourceConf.GetParameter(DeviceConversionConstants.Motor);
                        isMultiMotorActive = false;
                        // ToUpper makes the match case-insensitive, so "yes" or "Yes" also marks
                        // multi-motor as active.
                        if (multiConfMotor != null && multiConfMotor.GetAttributeValue(@"Value0").ToUpper() == "YES")
                        {
                            isMultiMotorActive = true;
                        }
                        var sourceConfParams = _sourceConf.GetParameters();
                        // Counts every source parameter, including those later skipped as missing,
                        // not allowed or incompatible.
                        TotalConversionParameters = sourceConfParams.Count;
                        // The identification parameter comes from the topology structure and is
                        // null when that structure or its Drive_Current configuration is absent.
                        Atv71ParametersManager = new Atv71ParametersManager(_kernel, _sourceConf, GetSourceIdentificationParameter());
                        if (Atv71ParametersManager.InstantiateConfigurationGp())
                        {
                            // Must run before the passes, because each pass's CheckForNonModified
                            // iterates NonModifiedParameters.
                            GetNonModifiedParameters(_sourceConf, targetConfiguration);
                            // Runs whether or not CNF1/CNF2 exist. Its Value1 and Value2 passes
                            // must come before the default pass, because all passes share the
                            // target "Value" attribute and the last writer leaves its values
                            // there.
                            PreTreatmentConversion(_sourceConf, targetConfiguration);
                            if (multiConfOne == null && multiConfTwo == null)
                            {
                                ConvertDefaultConfiguration(targetConfiguration, sourceConfParams);
                            }
                            else
                            {
                                // The multi-configuration branch repeats the default conversion,
                                // then adds the CusConf3Value copy, the per-parameter
                                // configuration-three conversion and the status update.
                                ConvertDefaultConfiguration(targetConfiguration, sourceConfParams);
                                InitializeMultiConfigurationThree();
                                ConvertAllConfiguration(targetConfiguration, sourceConfParams);
                                UpdateMultiConfigurationStatus(multiConfOne, multiConfTwo);
                            }

                            ParametersConvertedWithScaled.Add(@"Value0", _convertedDefaultParametersWithScaled);
                            ParametersConvertedWithScaled.Add(@"Value1", _convertedConf1ParametersWithScaled);
                            ParametersConvertedWithScaled.Add(@"Value2", _convertedConf2ParametersWithScaled);
                            // Must follow PreTreatmentConversion, which replaces TargetParameters
                            // with a new dictionary. At this point "Value" holds the default
                            // (Value0) results.
                            InitializeDefaultConfigParameterSummary(targetConfiguration);
                            finalResult = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.ToString());
                // Consistency may still be disabled if a pass threw between DisableConsistency and
                // EnableConsistency, so it is re-enabled here.
                ParametersManagerPort?.EnableConsistency();
            }
            return finalResult;
        }

        /// <summary>
        /// Builds the CusConf0Value summary from the target's current "Value" attribute. Parameters
        /// without a Value attribute, or not of type DeviceParameter, are skipped.
        /// </summary>
        private void InitializeDefaultConfigParameterSummary(IConfiguration targetConfiguration)
        {
            var parameterSummaryList = new List<ParameterSummary>();
            var parameters = targetConfiguration.GetParameters();
            foreach (var parameter in parameters)
            {
                var valueAttrib = parameter.GetAttribute(@"Value");
                if (valueAttrib == null)
                {
                    continue;
                }
                if (!(parameter is DeviceParameter deviceParam))
                {
                    continue;
                }
                var paramSummary = GetParameterSummary(parameter, deviceParam);
                parameterSummaryList.Add(paramSummary);
            }
            // Dictionary.Add throws if CusConf0Value is already present.
            TargetParameters.Add(@"CusConf0Value", parameterSummaryList);
        }

        /// <summary>
        /// Does nothing when deviceBrick.ParametersManager is not an IDtmParametersManagerPort.
        /// Otherwise it copies configurations CusConf1Value and CusConf2Value and marks each one's
        /// device state offline.
        /// </summary>
        private void InitializeDefaultMultiConfig()
        {
            if (ParametersManagerPort == null)
            {
                return;
            }
            ParametersManagerPort.CopyConfiguration(@"CusConf1Value");
            _driveFunctionsUtility.UpdateDeviceStateParamOffline(deviceBrick, "CusConf1Value");
            ParametersManagerPort.CopyConfiguration(@"CusConf2Value");
            _driveFunctionsUtility.UpdateDeviceStateParamOffline(deviceBrick, "CusConf2Value");
        }

        /// <summary>
        /// Same as InitializeDefaultMultiConfig, but for CusConf3Value; only the
        /// multi-configuration branch calls it.
        /// </summary>
        private void InitializeMultiConfigurationThree()
        {
            if (ParametersManagerPort == null)
            {
                return;
            }
            ParametersManagerPort.CopyConfiguration(@"CusConf3Value");
            _driveFunctionsUtility.UpdateDeviceStateParamOffline(deviceBrick, @"CusConf3Value");
        }
        /// <summary>
        /// Convert a default configuration
        /// </summary>
        /// <param name="targetConf">The targer configuration (Fortis)</param>
        /// <param name="sourceParams">The source configuration (ATV71) parameters</param>
        private void ConvertDefaultConfiguration(IConfiguration targetConf, IList<IParameter> sourceParams)
        {
            // Tells the Atv71 manager to read source values from Value0 before any parameter is
            // converted.
            Atv71ParametersManager.UpdateGpBasedOnConfiguration(@"Value0");
            ParametersManagerPort.DisableConsistency();
            // INR is converted ahead of all other parameters. It is then met again in the loop and
            // goes through the same checks as the rest.
            var inr = sourceParams.FirstOrDefault(x => x.Id == @"INR");
            if (inr != null)
            {
                ConvertDefaultParameter(inr, targetConf.GetParameter(inr.Id));
            }
            foreach (var sourceParam in sourceParams)
            {
                var targetParam = targetConf.GetParameter(sourceParam.Id);
                if (targetParam == null)
                {
                    // A source parameter with no target counterpart is logged with reason
                    // NotAvailable.
                    FailedConversionList.Add(GetFailedConversionData(sourceParam, @"Value0"));
                    continue;
                }
                if (!IsParameterAllowed(sourceParam))
                {
                    // Parameters that are not allowed are skipped without any failure entry.
                    continue;
                }
                if (!IsParameterCompatible(sourceParam, targetParam, @"Value0"))
                {
                    // IsParameterCompatible has already logged the failure for Value0.
                    continue;
                }
                var failedParamWithScaled = ValidateParameterToBeScaled(sourceParam, targetParam, @"Value0");
                if (!string.IsNullOrEmpty(failedParamWithScaled))
                {
                    // A non-empty result only records the parameter as scaled; the parameter is
                    // still converted below.
                    _convertedDefaultParametersWithScaled.Add(failedParamWithScaled);
                }
                ConvertDefaultParameter(sourceParam, targetParam);
            }

            // Fills target-only parameters before consistency is re-enabled and before
            // post-conversion validation runs.
            CheckForNonModified(targetConf, @"Value");
            ParametersManagerPort.EnableConsistency();
            FailedConversionList.AddRange(ValidateParametersAfterConversion(targetConf, sourceParams, @"Value0", @"Value"));
        }

        /// <summary>
        /// Applies source defaults to parameters that exist only in the target. The condition
        /// groups as A || B || C || (D &amp;&amp; E), so a parameter is skipped when it is missing
        /// from the target or from the Atv71 manager, when it is not allowed, or when its template
        /// is neither of the two displayed templates.
        /// </summary>
        private void CheckForNonModified(IConfiguration targetConf, string attributeName)
        {
            foreach (var nonModifiedParameter in NonModifiedParameters)
            {
                var targetParam = targetConf.GetParameter(nonModifiedParameter);
                if (targetParam == null || !Atv71ParametersManager.IsParameterExists(nonModifiedParameter) ||
                !IsParameterAllowed(targetParam) ||
                targetParam.TemplateId != DeviceConversionConstants.DisplayedDeviceParameter &&
                targetParam.TemplateId != DeviceConversionConstants.DisplayedEnumDeviceParameter)
                {
                    continue;
                }
                // The source default is read numerically and passed on as a string for the given
                // attribute.
                var sourceParamDefaultValue = Atv71ParametersManager.GetNumericalParameterDefaultValue(targetParam.Id).ToString();
                ValidateNonModifiedParameter(sourceParamDefaultValue, targetParam, attributeName);
            }
        }

        /// <summary>
        /// Returns true when the target is null. When the source has a unit id, the result is true
        /// only if the target's unit id is identical. Otherwise, for a UInt16Mixed, Int16Enum or
        /// UInt32Mixed target value, the result is false only when the source value neither parses
        /// as an int nor maps to a raw value. For example, "12" passes, while a non-numeric code
        /// with no mapping fails. Other enumerable types always pass.
        /// </summary>
        private bool IsParameterCompatible(IParameter sourceParameter, IParameter targetParameter, string confName)
        {
            var isCompatible = true;
            if (targetParameter != null)
            {
                var sourceParamUnit = Atv71ParametersManager.GetParameterUnitId(sourceParameter.Id);
                var targetParamValue = targetParameter.GetAttribute(@"Value");
                if (!string.IsNullOrEmpty(sourceParamUnit))
                {
                    isCompatible = _fortisParametersManagerBrick.GetParametersUnitId(targetParameter) == sourceParamUnit;
                }
                else if (targetParamValue is IEnumerableAttribute)
                {
                    if (targetParamValue is UInt16MixedAttribute || targetParamValue is Int16EnumAttribute || targetParamValue is UInt32MixedAttribute)
                    {
                        var sourceParamValue = sourceParameter.GetAttributeValue(confName);
                        var isConverted = int.TryParse(sourceParamValue, out int result);
                        var attributeLabel = ((IEnumerableAttribute)targetParamValue).GetRawValueByCode(sourceParamValue);
                        if (!isConverted && string.IsNullOrEmpty(attributeLabel))
                        {
                            isCompatible = false;
                        }
                    }
                }
                if (!isCompatible)
                {
                    // Failures are logged with reason NotAllowed, in the list for the
                    // configuration. A confName other than Value0 to Value2 is reported
                    // incompatible but not logged.
                    switch (confName)
                    {
                        case @"Value0":
                            FailedConversionList.Add(GetNotConvertedFailedConversionData(sourceParameter, @"Value0"));
                            break;
                        case @"Value1":
                            FailedConf1ConversionList.Add(GetNotConvertedFailedConversionData(sourceParameter, @"Value1"));
                            break;
                        case @"Value2":
                            FailedConf2ConversionList.Add(GetNotConvertedFailedConversionData(sourceParameter, @"Value2"));
                            break;
                    }
                }
            }
            return isCompatible;
        }

        /// <summary>
        /// Convert a multi configuration parameters
        /// </summary>
        /// <param name="targetConf">The targer configuration (Fortis)</param>
        /// <param name="sourceParams">The source configuration (ATV71) parameters</param>
        private void ConvertAllConfiguration(IConfiguration targetConf, IList<IParameter> sourceParams)
        {
            foreach (var sourceParam in sourceParams)
            {
                if (!IsParameterAllowed(sourceParam))
                {
                    continue;
                }
                var targetParam = targetConf.GetParameter(sourceParam.Id);
                ConvertConfThreeParameter(targetParam);
            }
        }

        /// <summary>
        /// Update the multi configuration status 
        /// </summary>
        /// <param name="config1">Configuration 1</param>
        /// <param name="config2">Configuration 2</param>
        private void UpdateMultiConfigurationStatus(IParameter config1, IParameter config2)
        {
            // Multi-motor takes precedence over multi-configuration. Since the caller only reaches
            // here when CNF1 or CNF2 exists, one of the two updates is always made.
            if (isMultiMotorActive)
            {
                _driveFunctionsUtility.UpdateMultiConfStatus(deviceBrick, DeviceConversionConstants.MultiMotorStatus, DeviceConversionConstants.ActiveConf);
                return;
            }
            if (config1 != null || config2 != null)
            {
                _driveFunctionsUtility.UpdateMultiConfStatus(deviceBrick, DeviceConversionConstants.MultiConfStatus, DeviceConversionConstants.ActiveConf);
            }
        }

        /// <summary>
        /// Conversion before Multi configuration 2 and Multi configuration 3 (CNF1 and CNF2)
        /// </summary>
        /// <param name="sourceConf">source Configuration</param>
        /// <param name="targetConf">target configuration</param>
        private void PreTreatmentConversion(IConfiguration sourceConf, IConfiguration targetConf)
        {
            // Replaces TargetParameters; later summary additions in the same run depend on this
            // fresh dictionary.
            TargetParameters = new Dictionary<string, List<ParameterSummary>>();
            //CusConf1Value
            Atv71ParametersManager.UpdateGpBasedOnConfiguration(@"Value1");
            ParametersManagerPort.DisableConsistency();
            var inr = sourceConf.GetParameter(@"INR");
            if (inr != null)
            {
                // The conversion result for INR is discarded here; INR is converted again in the
                // loop, where a failure is recorded.
                ConvertMultiConfigurationParameter(inr, targetConf.GetParameter(inr.Id), @"Value1", @"Value");
            }
            foreach (var param in sourceConf.GetParameters())
            {
                var targetParam = targetConf.GetParameter(param.Id);
                if (targetParam == null)
                {
                    FailedConf1ConversionList.Add(GetFailedConversionData(param, @"Value1"));
                    continue;
                }
                if (!IsParameterAllowed(param))
                {
                    continue;
                }
                if (!IsParameterCompatible(param, targetParam, @"Value1"))
                {
                    continue;
                }
                // The target is looked up again by id, which yields the same parameter as
                // targetParam.
                var failedParamWithScaled = ValidateParameterToBeScaled(param, targetConf.GetParameter(param.Id), @"Value1");
                if (!string.IsNullOrEmpty(failedParamWithScaled))
                {
                    _convertedConf1ParametersWithScaled.Add(failedParamWithScaled);
                }
                // Returns failure data or null; only a non-null result is logged for CusConf1.
                var failedParam = ConvertMultiConfigurationParameter(param, targetConf.GetParameter(param.Id), @"Value1", @"Value");
                if (failedParam != null)
                {
                    FailedConf1ConversionList.Add(failedParam);
                }
            }
            CheckForNonModified(targetConf, @"Value");
            ParametersManagerPort.EnableConsistency();
            // Validation runs after consistency is back on and before "Value" is copied out to
            // CusConf1Value.
            FailedConf1ConversionList.AddRange(ValidateParametersAfterConversion(targetConf, sourceConf.GetParameters(), @"Value1", @"Value"));
            var configOneSummaryList = new List<ParameterSummary>();

            var parameters = targetConf.GetParameters();
            foreach (var parameter in parameters)
            {
                var valueAttrib = parameter.GetAttribute(@"Value");
                if (valueAttrib != null)
                {
                    var deviceParam = parameter as DeviceParameter;
                    if (deviceParam != null)
                    {
                        // The summary reflects the Value1 results, because "Value" has not yet
                        // been overwritten by the Value2 pass.
                        configOneSummaryList.Add(GetParameterSummary(parameter, deviceParam));
                    }
                }
                // Source and target are the same parameter, so this copies its own "Value" into
                // its CusConf1Value attribute, keeping the Value1 result before the next pass
                // overwrites "Value".
                CopyConfiguration(parameter, targetConf.GetParameter(parameter.Id), @"Value", @"CusConf1Value");
            }
            TargetParameters.Add(@"CusConf1Value", configOneSummaryList);

            //CusConf2Value
            ParametersManagerPort.DisableConsistency();
            // This pass disables consistency before switching the Atv71 manager to Value2, the
            // reverse of the Value1 pass.
            Atv71ParametersManager.UpdateGpBasedOnConfiguration(@"Value2");
            if (inr != null)
            {
                ConvertMultiConfigurationParameter(inr, targetConf.GetParameter(inr.Id), @"Value2", @"Value");
            }
            foreach (var param in sourceConf.GetParameters())
            {
                var targetParam = targetConf.GetParameter(param.Id);
                if (targetParam == null)
                {
                    FailedConf2ConversionList.Add(GetFailedConversionData(param, @"Value2"));
                    continue;
                }
                if (!IsParameterAllowed(param))
                {
                    continue;
                }
                if (!IsParameterCompatible(param, targetParam, @"Value2"))
                {
                    continue;
                }
                var failedParamWithScaled = ValidateParameterToBeScaled(param, targetConf.GetParameter(param.Id), @"Value2");
                if (!string.IsNullOrEmpty(failedParamWithScaled))
                {
                    _convertedConf2ParametersWithScaled.Add(failedParamWithScaled);
                }
                var failedParam = ConvertMultiConfigurationParameter(param, targetConf.GetParameter(param.Id), @"Value2", @"Value");
                if (failedParam != null)
                {
                    FailedConf2ConversionList.Add(failedParam);
                }
            }
            CheckForNonModified(targetConf, @"Value");
            ParametersManagerPort.EnableConsistency();
            var configTwoSummaryList = new List<ParameterSummary>();
            parameters = targetConf.GetParameters();
            foreach (var parameter in parameters)
            {
                var valueAttrib = parameter.GetAttribute(@"Value");
                if (valueAttrib != null)
                {
                    var deviceParam = parameter as DeviceParameter;
                    if (deviceParam != null)
                    {
                        configTwoSummaryList.Add(GetParameterSummary(parameter, deviceParam));
                    }
                }
                // Saves the Value2 results into CusConf2Value. The default pass later overwrites
                // "Value" but not this attribute.
                CopyConfiguration(parameter, targetConf.GetParameter(parameter.Id), @"Value", @"CusConf2Value");
            }
            TargetParameters.Add(@"CusConf2Value", configTwoSummaryList);
            // In this pass validation runs after the copy to CusConf2Value, not before it as in
            // the Value1 pass.
            FailedConf2ConversionList.AddRange(ValidateParametersAfterConversion(targetConf, sourceConf.GetParameters(), @"Value2", @"Value"));
        }

        /// <summary>
        /// Builds a NotAvailable failure entry. The long label comes from
        /// DiscontinuedParametersLongLabel, or is empty when the id is absent, and the source value
        /// is converted to its displayed form.
        /// </summary>
        private FailedConversionData GetFailedConversionData(IParameter parameter, string attributeName)
        {
            var longLabel = DiscontinuedParametersLongLabel.ContainsKey(parameter.Id) ? DiscontinuedParametersLongLabel[parameter.Id] : string.Empty;
            return new FailedConversionData
            {
                FailureReason = FailureRemarkOptions.NotAvailable,
                ParameterCode = parameter.Id,
                LongLabel = longLabel,
                SourceValue = Atv71ParametersManager.TransformRealValueToDisplayedValue(parameter, parameter.GetAttributeValue(attributeName)),
                TargetValue = Resources.DeviceConversionNotApplicable,
                FailureRemark = Resources.DeviceConversionParameterNotFound
            };
        }

        /// <summary>
        /// Copies one attribute (sourceAttribute to targetAttribute) with a fresh copier; nothing
        /// is copied when the target parameter is null.
        /// </summary>
        private void CopyConfiguration(IParameter sourceParameter, IParameter targetParameter, string sourceAttribute, string targetAttribute)
        {
            var elementCopier = new ParametersManagerElementCopier();
            elementCopier.AddAttributeToCopy(sourceAttribute, targetAttribute);
            if (targetParameter != null)
            {
                elementCopier.CopyParameter(sourceParameter, targetParameter, true);
            }
        }

        /// <summary>
        /// Collects target ids absent from the source, without duplicates. For example, target {A,
        /// B, C} and source {A, B, D} give {C}.
        /// </summary>
        private void GetNonModifiedParameters(IConfiguration sourceConf, IConfiguration targetConf)
        {
            var sourceParamList = sourceConf.GetParameters().Select(x => x.Id).ToList();
            var targetParamList = targetConf.GetParameters().Select(x => x.Id).ToList();
            NonModifiedParameters = targetParamList.Except(sourceParamList).ToList();
        }

        /// <summary>
        /// The default, minimum and maximum fields use the displayed forms of the target's
        /// attributes; LogicalAddress comes from mbAddress.
        /// </summary>
        private ParameterSummary GetParameterSummary(IParameter parameter, DeviceParameter deviceParam)
        {
            return new ParameterSummary
            {
                Code = parameter.Id,
                ConvertedConfiguration = deviceParam.DisplayedValue,
                LongLabel = parameter.GetAttributeValue(@"LongLabel"),
                DefaultValue = parameter.GetAttributeValue(@"DisplayedFactoryValue"),
                LogicalAddress = parameter.GetAttributeValue(@"mbAddress"),
                MaxValue = parameter.GetAttributeValue(@"DisplayedMaxValue"),
                MinValue = parameter.GetAttributeValue(@"DisplayedMinValue"),
            };
        }

        /// <summary>
        /// Same as GetFailedConversionData, but with reason NotAllowed; IsParameterCompatible uses
        /// it.
        /// </summary>
        private FailedConversionData GetNotConvertedFailedConversionData(IParameter parameter, string attributeName)
        {
            var longLabel = DiscontinuedParametersLongLabel.ContainsKey(parameter.Id) ? DiscontinuedParametersLongLabel[parameter.Id] : string.Empty;
            return new FailedConversionData
            {
                FailureReason = FailureRemarkOptions.NotAllowed,
                ParameterCode = parameter.Id,
                LongLabel = longLabel,
                SourceValue = Atv71ParametersManager.TransformRealValueToDisplayedValue(parameter, parameter.GetAttributeValue(attributeName)),
                TargetValue = Resources.DeviceConversionNotApplicable,
                FailureRemark = Resources.DeviceConversionParameterNotFound
            };
        }

        /// <summary>
        /// Returns null when TopologyDeviceSavedPmStructure is null or has no Drive_Current
        /// configuration.
        /// </summary>
        private IParameter GetSourceIdentificationParameter()
        {
            var sourceConfiguration = TopologyDeviceSavedPmStructure?.Model.GetConfiguration("Drive_Current");
            return sourceConfiguration?.GetParameter("Drive_Identification");
        }
        #endregion
    }
}
