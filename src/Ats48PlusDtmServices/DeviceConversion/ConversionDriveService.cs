/*
 * Copies parameter values from a saved source model into the device's RAM configuration, mapping
 * each source id such as "acc" to target "O_ACC", and collects the parameters that could not be
 * converted. BeforeExecute must run first, because it resolves the target configuration and builds
 * the Value-to-Value copier. DoExecute finds the source configuration and converts each parameter
 * not in the excluded list. When any failures were recorded, it shows a summary dialog of them
 * sorted by remark. EndExecute clears and drops both lists.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using Ats48PlusDtmServices.Properties;
using ParametersManager.Tools;
using ATS48PlusServicesCommon.DeviceConversionSummary;
using System.Linq;
using RENLAVO.SysDev.System;

namespace Ats48PlusDtmServices.DeviceConversion
{
    public class ConversionDriveService : SynchronousService
    {
        #region consts
        private const string ServiceId = "ConversionDriveService";
        private const string DisplayedValue = "DisplayedValue";
        #endregion

        #region private attributes

        private readonly IDeviceBrick _deviceBrick;
        private IConfiguration _targetConfiguration;
        private ParametersManagerElementCopier _parameterValueCopier;
        private List<FailedConversionData> _failedConversionList = new List<FailedConversionData>();

        /// <summary>
        /// Source ids listed here are skipped. List.Contains matches exactly and case-sensitively
        /// against the source parameter Id.
        /// </summary>
        private List<string> _nonConfigurableParameters = new List<string>()
        {
            "AOI","ATST", "CKS","CMD6","CNF",
            "COD","CTPI","DF1","DF1:1","DF1:2",
            "DF1:3","DF1:5","DF1:6","DF1:7","DF1:8",
            "DF1:10","DF1:11","DF1:12","DF1:13","DF1:15",
            "DF2","DF2:1","DF2:2","DF2:3","DF2:4",
            "DF2:5","DF2:6","DF2:10","DFT","DP1_W",
            "DP2_W","DP3_W","DP4_W","DP5_W","EC01",
            "EC02","EC03","EC04","EC05","EC06",
            "EC07","EC08","EC09","EC10","EC11",
            "EC12","EC13","EC14","EC15","EC16",
            "EC17","EC18","EC19","EEPS","EP01",
            "EP02","EP03","EP04","EP05","EP06",
            "EP07","EP08","EP09","EP10","EP11",
            "EP12","EP13","EP14","EP15","EP16",
            "EP17","EP18","EP19","EP1_W","EP20",
            "EP21","EP22","EP23","EP24","EP25",
            "EP26","EP27","EP28","EP29","EP2_W",
            "EP30","EP31","EP32","EP33","EP34",
            "EP35","EP36","EP37","EP38","EP39",
            "EP3_W","EP40","EP41","EP42","EP43",
            "EP44","EP45","EP46","EP47","EP48",
            "EP49","EP4_W","EP50","EP5_W","ETA6",
            "ETT6","FMU","HD1_W","HD2_W","HD3_W",
            "HD4_W","HD5_W","IDN","IOLI",
            "IPUN","IPUP","IPVN","IPVP","IPWN",
            "IPWP","KBD","KEY","KSW","LD1",
            "LD2","LIA","LIC","LIE","LIH",
            "LII","LIL","LIR","LIS","LIT",
            "LO4","OIL6","OLB","EtA","PCt","PFT",
            "PH1","PHF1","PHF2","PHF3","PHF4",
            "PHF5","RAZI","RETE","RUN_","STP_",
            "SYTE","TIME","ULL6","VER","VFD","VGP","VMA", "FCS", "NCD", "VCAL"
        };
        #endregion

        #region constructor

        public ConversionDriveService(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
        }

        #endregion

        #region public methods
        public override bool BeforeExecute()
        {
            // The target is the "RAM" configuration of the device's "DeviceParameters" model.
            IModel deviceParamModel = _deviceBrick?.ParametersManager.GetModel("DeviceParameters");
            _targetConfiguration = deviceParamModel?.GetConfiguration("RAM");

            this._parameterValueCopier = new ParametersManagerElementCopier();
            // Only the "Value" attribute is copied, onto the target's "Value".
            this._parameterValueCopier.AddAttributeToCopy("Value", "Value");

            return base.BeforeExecute();
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            bool result = false;

            try
            {
                // Argument 0 is read as the source model name and argument 3 as the saved model
                // list.
                if (arguments.Length >= 3)
                {
                    var sourceConfiguration = GetSourceConfiguration(arguments);
                    if (sourceConfiguration != null)
                    {
                        ParametersManagerElementCopier paramCopier = new ParametersManagerElementCopier();

                        paramCopier.AddAttributeToCopy("Value", "Value");

                        foreach (IParameter sourceParameter in sourceConfiguration.GetParameters())
                        {
                            // Excluded parameters skip conversion but still set result to true.
                            // True therefore means the source had at least one parameter, not that
                            // every conversion succeeded.
                            if (!_nonConfigurableParameters.Contains(sourceParameter.Id))
                            {
                                ConvertParameter(sourceParameter);
                            }
                            result = true;
                        }

                        if (_failedConversionList.Count > 0)
                        {
                            var deviceBrick = _deviceBrick as DeviceBrick;
                            // Failures are sorted by FailureRemark, grouping not-found entries
                            // apart from out-of-range ones.
                            deviceBrick?.FunctionManager?.DisplayComplexDialogBoxNoBorder("DeviceConversionSummaryDialog", _failedConversionList.OrderBy(order => order.FailureRemark).ToList());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return new object[] { result };
        }

        public override void EndExecute()
        {
            // release references
            _targetConfiguration = null;
            _parameterValueCopier = null;
            // Both lists end up null, so they are gone once EndExecute has run.
            _nonConfigurableParameters?.Clear();
            _nonConfigurableParameters = null;
            _failedConversionList?.Clear();
            _failedConversionList=null;
            base.EndExecute();
        }

        private void ConvertParameter(IParameter sourceParameter)
        {
            // A missing target has already been recorded as a failure inside GetTargetParameter
            // and is simply skipped here.
            var targetParameter = GetTargetParameter(sourceParameter);

            if (targetParameter != null)
            {
                // as there is value difference for enum attribute
                if (targetParameter.GetAttribute("Value") is IEnumerableAttribute)
                {
                    string imPortedValue = sourceParameter.GetAttributeValue("Value");
                    sourceParameter.SetAttributeValue("Value", imPortedValue.ToUpper());
                }

                this._parameterValueCopier.CopyParameter(sourceParameter, targetParameter, true);
                // Validation runs after the copy, so it compares what the target actually holds.
                ValidateParameterConversion(sourceParameter, targetParameter);
            }
        }

        private IConfiguration GetSourceConfiguration(object[] deviceConversionArgs)
        {
            IConfiguration sourceConfiguration = null;

            int SourceModelIndex = 0;
            int DeviceConfigurationIndex = 3;

            // Only this source model name is accepted; any other name yields null, and DoExecute
            // leaves result false.
            if ((string)deviceConversionArgs[SourceModelIndex] == "ATS48")
            {
                // get the source configuration from arguments
                IModel sourceModel = null;
                IList<DeviceSavedPMStructure> deviceConfigurationArgs = deviceConversionArgs[DeviceConfigurationIndex] as IList<DeviceSavedPMStructure>;

                if (deviceConfigurationArgs != null)
                {
                    // The first entry whose ModelId is "DeviceParameters" wins; its "ActualData"
                    // configuration becomes the source.
                    foreach (DeviceSavedPMStructure config in deviceConfigurationArgs)
                    {
                        if (config.ModelId == "DeviceParameters")
                        {
                            sourceModel = config.Model;
                            break;
                        }
                    }
                }

                sourceConfiguration = sourceModel?.GetConfiguration("ActualData");
            }

            return sourceConfiguration;
        }

        private IParameter GetTargetParameter(IParameter sourceParameter)
        {
            // The target id is "O_" plus the upper-cased source id, e.g. "acc" becomes "O_ACC".
            string targetParameterId = string.Format("O_" + sourceParameter.Id.ToUpper());
            IParameter targetParameter = _targetConfiguration.GetParameter(targetParameterId);

            if (targetParameter == null)
            {
                FailedConversionData failedParamData = new FailedConversionData
                {
                    ParameterCode = sourceParameter.Id,
                    ParameterValue = sourceParameter.GetAttributeValue(sourceParameter.GetAttributeValue(DisplayedValue) != string.Empty ? DisplayedValue : "Value"),
                    FailureRemark = Resource.ParamNotFound
                };

                _failedConversionList.Add(failedParamData);
            }
            return targetParameter;
        }

        private void ValidateParameterConversion(IParameter sourceParameter, IParameter targetParameter)
        {
            // Any difference between source and target Value after the copy is recorded with the
            // ParameterOutOfRange remark.
            if (!sourceParameter.GetAttributeValue("Value").Equals(targetParameter.GetAttributeValue("Value")))
            {
                FailedConversionData failedParamData = new FailedConversionData
                {
                    ParameterCode = sourceParameter.Id,
                    ParameterValue = sourceParameter.GetAttributeValue(sourceParameter.GetAttributeValue(DisplayedValue) != string.Empty ? DisplayedValue : "Value"),
                    FailureRemark = Resource.ParameterOutOfRange
                };

                _failedConversionList.Add(failedParamData);
            }
        }
        #endregion
    }
}
