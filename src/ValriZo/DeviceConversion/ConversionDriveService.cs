/*
 * Converts a saved drive parameter configuration through one conversion model and packages the
 * outcome. BeforeExecute rebuilds the model dictionary. DoExecute hands its arguments to
 * StartDeviceConversion, which checks their layout and calls ConvertModelParameter on the
 * "DeviceParameters" model. On success the model's failure lists are copied into
 * _failedConversionData, and DoExecute reads the model's totals and parameter collections into a
 * ConversionResult. An exception or a rejected input returns a one-element array holding null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ArchitectureLayer.Services;
using CommonDtmShared.DeviceConversion.ConversionSummary;
using CommonDtmShared.DeviceConversion;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using ConversionResult = CommonDtmShared.DeviceConversion.ConversionSummary.ConversionResult;
using ValriZo.DeviceConversion.DeviceModelConversion;

namespace ValriZo.DeviceConversion
{
    public class ConversionDriveService : SynchronousService
    {
        /// <summary>
        /// Set with an `as` cast, so it is null when the owner does not implement IDeviceBrick. It
        /// is passed unchanged into the conversion model.
        /// </summary>
        private readonly IDeviceBrick _deviceBrick;

        /// <summary>
        /// Holds only the "DeviceParameters" entry and is null until InitializeDeviceModel runs. If
        /// DoExecute runs first, the ContainsKey call throws; DoExecute catches that and returns
        /// null.
        /// </summary>
        private Dictionary<string, FortisDeviceConversionModel> _deviceModelParameter;

        /// <summary>
        /// Filled only after a successful conversion, under the keys CusConf0Value, CusConf1Value
        /// and CusConf2Value.
        /// </summary>
        private Dictionary<string, List<FailedConversionData>> _failedConversionData;

        public ConversionDriveService(IServiceOwner serviceOwner) : base("ConversionDriveService", serviceOwner)
        {
            _deviceBrick = serviceOwner as IDeviceBrick;
        }

        public override bool BeforeExecute()
        {
            InitializeDeviceModel();
            return base.BeforeExecute();
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            bool result = false;
            ConversionResult conversionResult = null;
            try
            {
                // With fewer than three arguments, conversion is skipped. StartDeviceConversion
                // also demands exactly six, so three to five arguments still give false.
                if (arguments.Length >= 3)
                {
                    result = StartDeviceConversion(arguments);
                }

                // When the conversion fails, conversionResult stays null.
                if (result)
                {
                    conversionResult = new ConversionResult()
                    {
                        ConversionStatus = result,
                        FailedConversionData = _failedConversionData,
                        TotalConversion = _deviceModelParameter["DeviceParameters"].TotalConversionParameters,
                        NonModifiedParameters = _deviceModelParameter["DeviceParameters"].NonModifiedParameters,
                        TargetParameters = _deviceModelParameter["DeviceParameters"].TargetParameters,
                        SourceParametersManager = _deviceModelParameter["DeviceParameters"].Atv71ParametersManager,
                        ConvertedParameters = _deviceModelParameter["DeviceParameters"].ParametersConvertedWithScaled
                    };
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return new object[] { conversionResult };
        }

        private bool StartDeviceConversion(object[] deviceConversionArgs)
        {
            bool result = false;
            int index = 0;
            // Expected layout: [0] is "ATV71", [3] is the source saved structures, [4] is the
            // topology structures and [5] is the discontinued-parameter label dictionary.
            // Arguments [1] and [2] are not read here.
            if ((deviceConversionArgs[index] as string) == "ATV71" && deviceConversionArgs.Length == 6 && _deviceModelParameter.ContainsKey("DeviceParameters"))
            {
                var deviceSavedPmStructureList = deviceConversionArgs[3] as IList<DeviceSavedPMStructure>;
                if (deviceSavedPmStructureList != null)
                {
                    var discontinuedParameterLongLabel = deviceConversionArgs[5] as Dictionary<string, string>;
                    if (discontinuedParameterLongLabel != null)
                    {
                        // Only the entry with ModelId "DeviceParameters" and DeviceId
                        // "ATV71#DEV#Drive" is converted. If none matches, the result stays false,
                        // but the topology structure on the next line has already been set.
                        var sourceDeviceSavedPmStructure = deviceSavedPmStructureList.FirstOrDefault(x => x.ModelId == "DeviceParameters" && x.DeviceId == "ATV71#DEV#Drive");
                        // A null or wrongly typed argument [4] becomes an empty list, so the
                        // topology structure is set to null instead of throwing.
                        _deviceModelParameter["DeviceParameters"].TopologyDeviceSavedPmStructure = (deviceConversionArgs[4] as IList<DeviceSavedPMStructure> ?? new List<DeviceSavedPMStructure>()).FirstOrDefault();
                        if (sourceDeviceSavedPmStructure != null)
                        {
                            _deviceModelParameter["DeviceParameters"].DiscontinuedParametersLongLabel = discontinuedParameterLongLabel;
                            result = _deviceModelParameter["DeviceParameters"].ConvertModelParameter(sourceDeviceSavedPmStructure);
                            if (result)
                            {
                                InitializeFailureConversionList();
                            }
                        }
                    }
                }
            }

            return result;
        }

        private void InitializeFailureConversionList()
        {
            _failedConversionData = new Dictionary<string, List<FailedConversionData>>();
            List<FailedConversionData> cus0FailureList = new List<FailedConversionData>();
            List<FailedConversionData> cus1FailureList = new List<FailedConversionData>();
            List<FailedConversionData> cus2FailureList = new List<FailedConversionData>();
            cus0FailureList.AddRange(this._deviceModelParameter["DeviceParameters"].FailedConversionList);
            // The configuration 0 list is always added. Passing null to AddRange throws, which
            // DoExecute catches, returning null. OrderBy is a stable sort, so failures with equal
            // remarks keep the model's order.
            _failedConversionData.Add("CusConf0Value", cus0FailureList.OrderBy(x => x.FailureRemark).ToList());

            // Count is never negative, so only the null check decides; an empty list still gets a
            // CusConf1Value key.
            if (_deviceModelParameter["DeviceParameters"].FailedConf1ConversionList != null && _deviceModelParameter["DeviceParameters"].FailedConf1ConversionList.Count >= 0)
            {
                cus1FailureList.AddRange(this._deviceModelParameter["DeviceParameters"].FailedConf1ConversionList);
                _failedConversionData.Add("CusConf1Value", cus1FailureList.OrderBy(x => x.FailureRemark).ToList());
            }

            // Same rule as for configuration 1: a non-null list, even an empty one, adds
            // CusConf2Value.
            if (_deviceModelParameter["DeviceParameters"].FailedConf2ConversionList != null && _deviceModelParameter["DeviceParameters"].FailedConf2ConversionList.Count >= 0)
            {
                cus2FailureList.AddRange(this._deviceModelParameter["DeviceParameters"].FailedConf2ConversionList);
                _failedConversionData.Add("CusConf2Value", cus2FailureList.OrderBy(x => x.FailureRemark).ToList());
            }
        }

        private void InitializeDeviceModel()
        {
            // Each call replaces the previous model, so converted state from an earlier run is
            // discarded. The model is built with "ATV9xx" and this service's kernel.
            _deviceModelParameter = new Dictionary<string, FortisDeviceConversionModel>()
            {
                { "DeviceParameters", new DeviceParameterConversion(_deviceBrick, "ATV9xx", this.kernel) }
            };
        }
    }
}
