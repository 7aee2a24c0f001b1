/*
 * Helpers for converting a device configuration, in which Atv71ParametersManager interprets source
 * values and ParametersManagerPort interprets target values. Values are compared in displayed form
 * against the target's displayed minimum and maximum. When accepted, they are written back as real
 * values scaled by 10 to the power of a decimal count. ValidateParameterToBeScaled may rewrite the
 * source parameter and returns its id when accepted; ValidateNonModifiedParameter pushes a default
 * into the target; ValidateParametersAfterConversion lists parameters whose values still differ.
 * Exceptions are swallowed, so a failure ends a method quietly with whatever it had gathered so
 * far.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CommonDtmShared.DeviceConversion;
using CommonDtmShared.DeviceConversion.ConversionSummary;
using CommonParameterTemplates;
using CommonParametersManager;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using ValriZo.Properties;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using Atv71Interpreter;
using ParametersManager.Valorizations.Attributes.Ranges;

namespace ValriZo.DeviceConversion.DeviceModelConversion
{
    public abstract class FortisDeviceConversionModel : DeviceConversionModelBase
    {
        public IDtmParametersManagerPort ParametersManagerPort { get; protected set; }
        public Atv71ParametersManager Atv71ParametersManager { get; protected set; }
        public List<string> NonModifiedParameters { get; set; }
        public DeviceSavedPMStructure TopologyDeviceSavedPmStructure { get; set; }

        public Dictionary<string, List<ParameterSummary>> TargetParameters { get; set; }

        public Dictionary<string, List<string>> ParametersConvertedWithScaled { get; protected set; }

        /// <summary>
        /// Ids that IsParameterAllowed rejects; matched with the default string comparer, so case
        /// and exact spelling matter.
        /// </summary>
        private readonly string[] _excludedParameters = {
            "IP", "Power", "HP", "VGP", "VFD", "CTVU", "NCV", "VCAI", "NCVI", "VCAL", "PWVU", "PWT", "O1CT", "O1CG", "NCVL",
            "O2CT", "O2CG", "CODA", "CODB", "CODC", "OCCT", "SPN", "SFE1", "SFE2", "SFE3", "SFE4", "C1CT", "PN0", "PN1", "PN2",
            "SIZE", "O3CT", "O3CG", "O3SV", "WCAL", "INV"
        };

        protected FortisDeviceConversionModel(IDeviceBrick deviceBrick) : base(deviceBrick)
        {
        }

        /// <summary>
        /// Returns the source parameter's id when its value is acceptable on the target, otherwise
        /// an empty string; along the way it may rewrite the source attribute with a scaled value.
        /// </summary>
        protected string ValidateParameterToBeScaled(IParameter sourceParameter, IParameter targetParameter, string attributeName)
        {
            string paramID = string.Empty;
            uint sourceDecimal = 0;
            try
            {
                if (targetParameter != null)
                {
                    string displayedMinValueTarget, displayedSource;
                    // Gets the target's displayed maximum (returned) and minimum in edit mode,
                    // plus the source value converted to displayed form.
                    string displayedMaxValueTarget1 = GetTargetParameterBoundaries(sourceParameter.GetAttributeValue(attributeName), targetParameter, out displayedMinValueTarget, out displayedSource);

                    var targetAttribute = targetParameter.GetAttribute("Value");
                    var enumAttributes = targetAttribute as IEnumerableAttribute;
                    if (enumAttributes != null)
                    {
                        var displayedValues = enumAttributes.GetPossibleDisplayedValues().ToList();
                        // Enumerated target: the source value is accepted when the code the target
                        // attribute gives for it is one of the target's displayed values.
                        string code = enumAttributes.GetCodeFromValue(sourceParameter.GetAttributeValue(attributeName));
                        if (displayedValues.Contains(code))
                        {
                            paramID = sourceParameter.Id;
                        }

                        // For these attribute types, scaling also happens when the two managers
                        // report a different decimal count for the source id. The scaling result
                        // does not change paramID, which the check above already decided.
                        if ((targetAttribute is UInt16MixedAttribute || targetAttribute is Int16EnumAttribute || targetAttribute is UInt32MixedAttribute)
                                && Atv71ParametersManager.GetParameterNumberOfDecimal(sourceParameter.Id) != ParametersManagerPort.GetParameterNumberOfDecimal(sourceParameter.Id))
                        {
                            // Scaling the parameter according to the hmi decimals difference between the source and target value
                            var targetDecimals = ParametersManagerPort.GetParameterNumberOfDecimal(targetParameter.Id);
                            // Scaling happens only when the target has more decimals: with target
                            // 2 and source 1 the displayed value is multiplied by 10 once, e.g.
                            // 12.5 becomes "125". Equal or fewer target decimals leave the source
                            // unchanged.
                            var sourceDecimals = Atv71ParametersManager.GetParameterNumberOfDecimal(targetParameter.Id);
                            if (targetDecimals > sourceDecimals)
                            {
                                sourceDecimal = targetDecimals - sourceDecimals;
                                ConvertedParameter(sourceParameter, attributeName, displayedMinValueTarget, displayedMaxValueTarget1, displayedSource, sourceDecimal);
                            }
                        }
                    }
                    else if (!string.IsNullOrEmpty(displayedMaxValueTarget1) && !string.IsNullOrEmpty(displayedMinValueTarget))
                    {
                        // Non-enumerated target with both bounds known: an identical raw string is
                        // accepted without rewriting. When either bound is missing, nothing is
                        // accepted and an empty id is returned.
                        if (sourceParameter.GetAttributeValue(attributeName) == targetParameter.GetAttributeValue("Value"))
                        {
                            paramID = sourceParameter.Id;
                        }
                        else
                        {
                            // Scaling the parameter according to the hmi decimals of the target value
                            sourceDecimal = ParametersManagerPort.GetParameterNumberOfDecimal(targetParameter.Id);
                            // Otherwise the displayed source is scaled by the target's own decimal
                            // count: 1 decimal and displayed 12.5 give "125", written to the
                            // source only if 12.5 lies within the target's bounds.
                            paramID = ConvertedParameter(sourceParameter, attributeName, displayedMinValueTarget, displayedMaxValueTarget1,
                                                         displayedSource, sourceDecimal);
                        }

                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
            return paramID;
        }

        /// <summary>
        /// Parses the bounds and displayed value with the current culture. Only when the value lies
        /// in the inclusive range does it write the value scaled by 10^sourceDecimal in invariant
        /// format and return the id. An out-of-range or unparsable value returns an empty string
        /// and changes nothing.
        /// </summary>
        private string ConvertedParameter(IParameter sourceParameter, string attributeName, string minValueTarget, string maxValueTarget, string displayedSource, uint sourceDecimal)
        {
            string paramID = string.Empty;
            try
            {
                double targetMin = Convert.ToDouble(minValueTarget);
                double targetMax = Convert.ToDouble(maxValueTarget);
                double sourceDisplayed = Convert.ToDouble(displayedSource);
                if (sourceDisplayed >= targetMin && sourceDisplayed <= targetMax)
                {
                    // With zero decimals the factor is 1, so the displayed value is written as it
                    // is, e.g. "12.5".
                    string scaledValue = (sourceDisplayed * Math.Pow(10, sourceDecimal)).ToString(CultureInfo.InvariantCulture);

                    sourceParameter.SetAttributeValue(attributeName, scaledValue);
                    paramID = sourceParameter.Id;
                }
            }
            catch (Exception)
            {
                // ignored
            }
            return paramID;
        }

        /// <summary>
        /// Writes a default value into the target parameter only when it differs from the target's
        /// current Value; an identical value returns at once, and every failure is swallowed.
        /// </summary>
        protected void ValidateNonModifiedParameter(string defaultValue, IParameter targetParameter, string attributeName)
        {
            try
            {
                if (targetParameter != null)
                {
                    string displayedMinValueTarget, displayedSource;
                    string displayedMaxValueTarget1 = GetTargetParameterBoundaries(defaultValue, targetParameter, out displayedMinValueTarget, out displayedSource);

                    var targetAttribute = targetParameter.GetAttribute("Value");
                    if (defaultValue == targetParameter.GetAttributeValue("Value"))
                    {
                        return;
                    }
                    var enumAttributes = targetAttribute as IEnumerableAttribute;
                    if (enumAttributes != null)
                    {
                        // For enumerated targets, the default is written unchanged only when its
                        // code lies in the first or the second allowed range.
                        IList<IValueRange> allowedValues = targetAttribute.Range.AllowedValues;
                        string targetMinCode = enumAttributes.GetCodeFromValue(defaultValue);
                        if (allowedValues[0].IsInRange(targetMinCode)
                           || allowedValues[1].IsInRange(targetMinCode))
                        {
                            targetParameter.SetAttributeValue(attributeName, defaultValue);
                        }
                    }
                    else if (!string.IsNullOrEmpty(displayedMaxValueTarget1) && !string.IsNullOrEmpty(displayedMinValueTarget))
                    {
                        // With both displayed bounds known, the default is converted to displayed
                        // form and written back scaled by the target's decimals if it lies within
                        // the bounds.
                        UpdatedParameterScaleValue(targetParameter, attributeName, displayedMinValueTarget, displayedMaxValueTarget1, displayedSource);
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }



        /// <summary>
        /// Adds one FailedConversionData entry for each source parameter that has a target of the
        /// same id, is not excluded, and whose raw source and target Value strings differ under
        /// ordinal comparison.
        /// </summary>
        protected List<FailedConversionData> ValidateParametersAfterConversion(IConfiguration targetConf, IList<IParameter> sourceParams, string sourceAttribute, string targetAttribute)
        {
            List<FailedConversionData> results = new List<FailedConversionData>();
            try
            {
                foreach (IParameter parameter in sourceParams)
                {
                    var targetCt = targetConf.GetParameter(parameter.Id);
                    if (targetCt != null && IsParameterAllowed(parameter))
                    {
                        var sourceValue = parameter.GetAttributeValue(sourceAttribute);
                        // The displayed forms serve only the report; the decision uses the raw
                        // values, and each displayed form falls back to its raw value when it is
                        // null.
                        var displayedSource = Atv71ParametersManager.TransformRealValueToDisplayedValue(sourceValue, targetCt);

                        var targetValue = targetCt.GetAttributeValue("Value");
                        var displayedTarget = ParametersManagerPort.TransformRealValueToDisplayedValue(targetCt.GetAttribute(targetAttribute), targetValue);
                        // A DeviceParameter target reports its own DisplayedValue, which replaces
                        // the form computed above.
                        if (targetCt is DeviceParameter)
                        {
                            displayedTarget = (targetCt as DeviceParameter).DisplayedValue;
                        }

                        if (sourceValue != targetValue)
                        {
                            results.Add(new FailedConversionData
                            {
                                ParameterCode = parameter.Id,
                                SourceValue = displayedSource ?? sourceValue,
                                TargetValue = displayedTarget ?? targetValue,
                                FailureRemark = Resources.DeviceConversionOutOfRange,
                                FailureReason = FailureRemarkOptions.NonIdenticalValue
                            });
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            // An exception partway through stops the loop, and the entries gathered up to that
            // point are returned.
            return results;
        }

        protected bool IsParameterAllowed(IParameter parameter)
        {
            return !_excludedParameters.Contains(parameter.Id);
        }


        /// <summary>
        /// Returns the target's displayed maximum from edit mode and sets the displayed minimum the
        /// same way. The source-side manager turns the real value into displayed form using the
        /// target's id. A target that is not an ICustomParameter is passed on as null.
        /// </summary>
        private string GetTargetParameterBoundaries(string realValue, IParameter targetParameter, out string minValueTarget,
            out string displayedSource)
        {
            var customParameter = targetParameter as ICustomParameter;

            var maxValueTarget = ParametersManagerPort.GetEditModeValueOfAttribute(customParameter, "DisplayedMaxValue");
            minValueTarget = ParametersManagerPort.GetEditModeValueOfAttribute(customParameter, "DisplayedMinValue");

            displayedSource = Atv71ParametersManager.TransformRealValueToScaledValue(targetParameter.Id, realValue, targetParameter);
            return maxValueTarget;
        }

        /// <summary>
        /// Has no catch of its own, so a parse failure reaches the caller's catch; unlike
        /// ConvertedParameter, it writes the scaled value to the target, not the source.
        /// </summary>
        private void UpdatedParameterScaleValue(IParameter targetParameter, string attributeName, string minValueTarget, string maxValueTarget,
            string displayedSource)
        {
            double targetMin = Convert.ToDouble(minValueTarget);
            double targetMax = Convert.ToDouble(maxValueTarget);
            double sourceDisplayed = Convert.ToDouble(displayedSource);
            if (sourceDisplayed >= targetMin && sourceDisplayed <= targetMax)
            {
                // Scales by the target's decimal count: displayed 3.25 with 2 decimals gives
                // "325".
                uint scaleValue = ParametersManagerPort.GetParameterNumberOfDecimal(targetParameter.Id);
                string scaledValue = (sourceDisplayed * Math.Pow(10, scaleValue)).ToString(CultureInfo.InvariantCulture);

                targetParameter.SetAttributeValue(attributeName, scaledValue);
            }
        }
    }
}
