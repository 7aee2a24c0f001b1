/*
 * Converts a saved source drive configuration onto the target device by calling the first
 * sub-device's conversion service, then builds a summary report and shows it so the user can
 * accept or reject the result. DoExecute loads the white-listed and discontinued parameter tables
 * from a JSON file and appends the discontinued table to a five-item argument list. It refuses
 * projects whose third saved structure lacks the checked RAM attribute, and runs the conversion
 * service through its init, execute and end calls. The failed entries it returns get their long
 * labels from the discontinued table before the report service and the summary dialog use them.
 */
namespace BriraTix.DeviceConversion
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using ArchitectureLayer.Services;
    using ArchitectureLayer.Architecture;

    using Atv71Interpreter;

    using CommonDtmShared.DeviceConversion;
    using CommonDtmShared.DeviceConversion.ConversionSummary;

    using RENLAVO.FM;
    using RENLAVO.FM.Architecture;
    using RENLAVO.SysDev.Architecture;
    using RENLAVO.SysDev.System;

    using Newtonsoft.Json;

    using ParametersManager.Valorizations.Configurations;

    using Tools.I18nManagement;
    public class ConversionSystemConvert : SynchronousService
    {
        private readonly IDeviceBrick _systemDeviceBrick;
        private readonly string ConversionDriveServiceId = "ConversionDriveService";
        private readonly string ConversionSummaryReportServiceId = "ConversionSummaryReportService";

        /// <summary>
        /// Both tables start empty and are replaced only when the JSON file holds exactly two
        /// dictionaries; a missing or differently shaped file leaves the previous tables in place.
        /// </summary>
        private Dictionary<string, string> _atv71WhiteListParam = new Dictionary<string, string>();

        private Dictionary<string, string> _atv71DiscontinuedParam = new Dictionary<string, string>();

        private readonly AtvReferenceMapping _atvReferenceMapping;
        /// <summary>
        /// Initializes a new instance of the ConversionSystemConvert class.
        /// </summary>
        /// <param name="serviceOwner">Service owner</param>
        public ConversionSystemConvert(IArchitectureElement serviceOwner) : base("DeviceConversion.SystemConvert", (IServiceOwner)serviceOwner)
        {
            _systemDeviceBrick = serviceOwner as IDeviceBrick;
            _atvReferenceMapping = new AtvReferenceMapping();
        }
        /// <summary>
        /// Always returns a one-element array with the conversion status. The status is false
        /// unless the drive service reported success, and when the summary dialog answers, it
        /// becomes the user's choice.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            var functionsManagerBrick = Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>("FORTIS#FunctionModule#FunctionModule.DD.UserFunctions");
            var conversionStatus = false;
            var totalConversion = 0;
            var failedConversionData = new Dictionary<string, List<FailedConversionData>>();
            try
            {
                List<string> nonModifiedParameters = null;
                var targetParameters = new Dictionary<string, List<ConversionSummary.ParameterSummary>>();
                var convertedParameters = new Dictionary<string, List<string>>();
                Atv71ParametersManager atv71SourceModel = null;
                InitializeAtv71Parameters();
                // Callers passing five arguments get the discontinued table appended as a sixth,
                // so the JSON tables must be loaded first; any other count is passed on unchanged.
                // Index 3 holds the source structures and index 4 the target structures.
                arguments = arguments.Length == 5
                                ? new object[]
                                      {
                                          arguments[0], arguments[1], arguments[2], arguments[3], arguments[4],
                                          _atv71DiscontinuedParam
                                      }
                                : arguments;

                var summaryReport = new ConfigurationReport();

                // An incompatible project stops the conversion before any sub-device is touched.
                if (IsSourceProjectOldest(arguments[3] as IList<DeviceSavedPMStructure>))
                {
                    DisplayErrorMessage(functionsManagerBrick, new List<string>
                                                                   {
                                                                       Properties.Resources
                                                                                 .MESSAGE_DEVICE_CONVERISION_NOT_COMPATIBLE
                                                                   });
                    return new object[] {conversionStatus};
                }
                if (functionsManagerBrick != null)
                {
                    // The summary dialog sits inside this branch, so with no sub-devices nothing
                    // is converted or shown and false is returned.
                    if (_systemDeviceBrick?.SubDevices != null && _systemDeviceBrick.SubDevices.Count > 0)
                    {
                    foreach (var item in _systemDeviceBrick.SubDevices.Values)
                    {
                        // The conversion service runs only when it exists and its init call
                        // succeeds; End is called with null after every successful init.
                        if (item.SynchronousServiceExists(ConversionDriveServiceId) && item.InitSynchronousDeviceService(ConversionDriveServiceId, arguments))
                        {
                            var results = item.ExecuteSynchronousDeviceService(ConversionDriveServiceId, arguments);
                            if (results != null && results.Length > 0)
                            {
                                // All outputs come from one ConversionResult. The source model is
                                // kept only when it is the expected parameters-manager type;
                                // otherwise null reaches the report service.
                                if (results[0] is ConversionResult result)
                                {
                                    conversionStatus = result.ConversionStatus;
                                    failedConversionData = result.FailedConversionData;
                                    totalConversion = result.TotalConversion;
                                    nonModifiedParameters = result.NonModifiedParameters;
                                    targetParameters = result.TargetParameters;
                                    convertedParameters = result.ConvertedParameters;
                                    atv71SourceModel = result.SourceParametersManager as Atv71ParametersManager;
                                }
                            }
                            item.EndSynchronousDeviceService(ConversionDriveServiceId, null);
                        }
                        // This also runs when the conversion service was skipped, on the empty
                        // dictionary. Every parameter code in the failed data must be a key of the
                        // discontinued table, because the indexer throws otherwise and the outer
                        // catch ends the run.
                        UpdateFailedConversionData(failedConversionData);
                        if (item.SynchronousServiceExists(ConversionSummaryReportServiceId))
                        {
                            var sourceDeviceStructurePmList =
                                arguments[3] as IList<DeviceSavedPMStructure>;
                            var targetDevicePmStructureList =
                                arguments[4] as IList<DeviceSavedPMStructure>;

                            // The source current rating is looked up from the drive reference read
                            // from the list at index 4.
                            var configurationInput =
                                new SummaryReportInputs
                                    {
                                        DevicePmStructureList = sourceDeviceStructurePmList,
                                        TopologyPmStructureList = targetDevicePmStructureList,
                                        FailedConversionList = failedConversionData,
                                        SourceCurrentRating = _atvReferenceMapping.GetSourceCurrent(GetSourceReference(targetDevicePmStructureList)),
                                        Atv71WhiteListedParameters = _atv71WhiteListParam,
                                        DiscontinuedParameters = failedConversionData,
                                        NonModifiedParameters = nonModifiedParameters,
                                        TargetParameters = targetParameters,
                                        ConvertedParametersWhithScaled = convertedParameters
                            };
                            // The report service's first result replaces the default report; a
                            // result that is not a ConfigurationReport leaves null.
                            summaryReport = ((object[])item.ExecuteSynchronousDeviceService(
                                                          ConversionSummaryReportServiceId,
                                                          new object[]
                                                              {
                                                                  configurationInput,
                                                                  atv71SourceModel
                                                              }))[0] as
                                                ConfigurationReport;
                        }
                        // The unconditional break limits the work to the first sub-device in the
                        // enumeration order of the collection.
                        break;
                    }
                    // The displayed total adds the report's applicable non-modified parameters to
                    // the service's count, so 40 and 5 give 45. With a null report the nullable
                    // sum is null and Convert.ToInt32 yields 0.
                    var responseSummaryDialog = functionsManagerBrick.DisplayComplexDialogBoxNoBorder("DeviceConversionSummary",
                        new object[] { (new SummaryScreenInputs() { FailedConversionData = failedConversionData, SourceDtm = "ATV71", TargetDtm = "ATV9xx", TotalConversion = Convert.ToInt32(totalConversion + summaryReport?.ApplicableNonModifiedParameters), ConfigurationReport = summaryReport }) });

                    // Only the dialog's first element is read; when present, it overrides the
                    // status from the conversion service.
                    if (responseSummaryDialog != null && responseSummaryDialog.Length > 0)
                    {
                        var wasConversionSelected = Convert.ToBoolean(responseSummaryDialog[0]);
                        conversionStatus = wasConversionSelected;
                    }
                }
            }
            }
            catch (Exception)
            {
                // Any exception ends the run with the status reached so far, so a success already
                // reported by the drive service is kept.
                return new object[] { conversionStatus };
            }
            return new object[] { conversionStatus };
        }

        /// <summary>
        /// Displays the error message.
        /// </summary>
        /// <param name="functionManager">FunctionManager</param>
        /// <param name="messages">Messages to display</param>
        private static void DisplayErrorMessage(FunctionsManagerBrick functionManager, List<string> messages)
        {
            functionManager.DisplayMessageDialogBox(
                new MsgConf(MsgIco.Err, MsgStyle.Ok, MsgBt.Ok, Properties.Resources.FWC_STMT_TITLE), messages);
        }

        /// <summary>
        /// Returns true, which means incompatible, when the list is null, when its third entry has
        /// no RAM configuration, or when that configuration lacks attribute Value0 of parameter
        /// INR. Indexing past the end of a shorter list throws, and the caller's catch then returns
        /// false.
        /// </summary>
        private bool IsSourceProjectOldest(IList<DeviceSavedPMStructure> deviceSavedPMStructures)
        {
            var statLogParamterExists = true;
            if (deviceSavedPMStructures != null)
            {
                var configuration = deviceSavedPMStructures[2]?.Model?.GetConfiguration("RAM");
                if (configuration != null)
                {
                    if (configuration.GetParameter("INR")?.GetAttribute("Value0") != null)
                    {
                        statLogParamterExists = false;
                    }
                }
            }
            return statLogParamterExists;
        }

        /// <summary>
        /// Overwrites each failed entry's LongLabel with the discontinued table's text for its
        /// parameter code. The entries are changed in place, so the same objects reach the report
        /// and the dialog.
        /// </summary>
        private void UpdateFailedConversionData(Dictionary<string, List<FailedConversionData>> failedConversionData)
        {
            foreach (var failedKeyValue in failedConversionData)
            {
                var failedConversions = failedConversionData[failedKeyValue.Key];
                foreach (var converionData in failedConversions)
                {
                    converionData.LongLabel = _atv71DiscontinuedParam[converionData.ParameterCode];
                }
            }
        }

        /// <summary>
        /// Reads the JSON file beside the binaries as a list of string dictionaries: index 0 is the
        /// white list and index 1 the discontinued table. A deserialization error propagates to
        /// DoExecute, whose catch returns false.
        /// </summary>
        private void InitializeAtv71Parameters()
        {
            const int atv71WhiteListParamIndex = 0;
            const int atv71DiscontinuedParamIndex = 1;

            var paramList = new List<Dictionary<string, string>>();
            var json = Kernel.GetFullAbsoluteBinPath("ATV71Paramaters.json");
            if (File.Exists(json))
            {
                using (var file = new StreamReader(json))
                {
                    paramList = new JsonSerializer().Deserialize(file, typeof(List<Dictionary<string,string>>)) as List<Dictionary<string, string>>;
                }
            }
            if (paramList != null && paramList.Count == 2)
            {
                _atv71WhiteListParam = paramList[atv71WhiteListParamIndex];
                _atv71DiscontinuedParam = paramList[atv71DiscontinuedParamIndex];
            }
        }

        /// <summary>
        /// An empty or null list gives an empty string, while a missing level along the attribute
        /// path gives null.
        /// </summary>
        private string GetSourceReference(IList<DeviceSavedPMStructure> topologyList)
        {
            var sourceReference = string.Empty;
            if (topologyList != null && topologyList.Count > 0)
            {
                sourceReference =
                    topologyList[0]?.Model.GetConfiguration("Drive_Current")
                                   ?.GetParameter("Drive_Identification")
                                   ?.GetAttribute("Drive_Reference")
                                   ?.AsDisplayedValue();
            }
            return sourceReference;
        }
    }
}
