/*
 * Imports parameter values from text of "id|value" records separated by '$' into the RAM
 * configuration of the DeviceParameters model, then reports the entries that were not applied.
 * DoExecute resolves the model, RAM configuration and monitored-parameter list, then calls the
 * steps in a fixed order: parse and pre-check records, disable consistency, write values,
 * re-enable consistency and refresh the imported parameters, then classify failures and show a
 * summary. The steps share the parsed list and id list through fields, and any exception makes
 * DoExecute return false instead of true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ArchitectureLayer.Services;
using CommonDtmServices.Properties;
using CommonDtmShared.ImportExport;
using CommonParametersManager;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace  CommonDtmServices.ImportExport
{
    public class ImportDataFromExcelService : SynchronousService
    {
        private IDeviceBrick _deviceBrick;
        private IDtmParametersManagerPort dtmParametersManagerPort = null;
        private IModel deviceParameterModel = null;
        private IConfiguration ramConfiguration = null;
        private const string DeviceParameters = "DeviceParameters";
        private const string RamConfiguration = "RAM";
        private const string ImportSummaryDialog = "ImportSummaryDialog";
        private const string serviceId = "ImportDataFromExcelService";
        private const string ValueAttribute = "Value";
        private List<ImportData> importedParameterList;
        private List<string> importedParametersIdList;
        private List<string> monitoredParameterList;

        public ImportDataFromExcelService(IDeviceBrick serviceOwner)
            : base(serviceId, (IServiceOwner) serviceOwner)

            {

                _deviceBrick = serviceOwner as DeviceBrick;

            }

        protected override object[] DoExecute(params object[] arguments)
        {

            try
            {
                if (arguments.Length < 0)
                {
                    return new object[] {false};
                }

                // An empty argument array makes this index throw and a non-string argument makes
                // the cast throw; the catch below turns both into {false}.
                string dtmData = (string) arguments[0];

                if (string.IsNullOrEmpty(dtmData))
                {
                    return new object[] { false };
                }

                // Dtm Parameter Models
                dtmParametersManagerPort = _deviceBrick?.ParametersManager as IDtmParametersManagerPort;
                // Must be set before parsing, which looks parameters up in ramConfiguration and
                // checks monitoredParameterList.
                deviceParameterModel = dtmParametersManagerPort?.GetModel(DeviceParameters);
                ramConfiguration = deviceParameterModel?.GetConfiguration(RamConfiguration);
                monitoredParameterList = dtmParametersManagerPort?.GetListOfMonitoredParameters();
                // Poulate Import Data List
                PopulateImportDataList(dtmData);
                // Before Module Load
                BeforeModuleLoad();
                // Dtm Parameter Model
                UpdateParameterModel();
                // After Module Load
                AfterModuleLoad();
                // Validate Import
                ValidateImport();

                return new object[] {true};
            }
            catch (Exception)
            {
                return new object[] { false };
            }
        }

        private void PopulateImportDataList(string dtmData)
        {
            int paramId = 0,paramValue=1;
            importedParameterList = new List<ImportData>();
            importedParametersIdList = new List<string>();

            // Records are separated by '$'; input without any '$' is read as a single record.
            if (!string.IsNullOrEmpty(dtmData))
            {
                // Records without '|' or with an empty id are dropped, and fields after the second
                // are ignored. Example: "P1|5$P2|$X" gives a candidate for P1, an invalid entry
                // for P2 with an empty value, and nothing for X.
                foreach (var reqData in dtmData.Split('$'))
                {
                    if (reqData.Contains("|"))
                    {
                        string[] requestData = reqData.Split('|');
                        if (requestData.Length >= 2)
                        {
                            ImportData importData = new ImportData();
                            if (!string.IsNullOrEmpty(requestData[paramId]))
                            {
                                importData.ImportParamId = requestData[paramId];

                                // An empty value marks the entry invalid, but the checks below
                                // still run and can replace its remark.
                                if (string.IsNullOrEmpty(requestData[paramValue]))
                                {
                                    // Setting Invalid Entry and Reason for Invalid Entry
                                    importData.InValidEntry = true;
                                    importData.Remark = Resources.Invalid_Value;
                                    importData.ParameterValue = string.Empty;
                                }
                                importData.ImportValue = requestData[paramValue]?.ToString();

                                // Updating LongLabel of Imported Parameter
                                if (ramConfiguration?.GetParameter(importData.ImportParamId) != null)
                                {
                                    // Every id found in the RAM configuration is recorded,
                                    // including monitored, invalid and repeated ones, and all are
                                    // refreshed in AfterModuleLoad.
                                    importedParametersIdList.Add(importData.ImportParamId);
                                    // Updating Longlabel that is used for exporting dtm files
                                    importData.LongLabel = ramConfiguration.GetParameter(importData.ImportParamId)
                                        .GetAttribute("LongLabel")?.AsString();
                                    // Check For dtm montitored parameters
                                    if (!monitoredParameterList.Contains(importData.ImportParamId))
                                    {
                                        // Checks For Valid Range
                                        importData.IsInRagne = (ramConfiguration.GetParameter(importData.ImportParamId)
                                                                   .GetAttribute(ValueAttribute)?
                                                                   .Range.IsInRange(importData.ImportValue)).Value;
                                        // The range result comes from the Value attribute; a
                                        // parameter without one makes .Value throw, and the whole
                                        // import returns false. An out-of-range entry is not
                                        // marked invalid, so UpdateParameterModel still tries to
                                        // write it.
                                        if (!importData.IsInRagne)
                                        {
                                            importData.Remark = Resources.Parameter_out_of_range;
                                        }
                                    }
                                    else
                                    {
                                        // Monitored parameters are never written; they are marked
                                        // invalid and listed in the summary.
                                        importData.InValidEntry = true;
                                        importData.Remark = Resources.Monitored_Parameter;
                                    }
                                }                                                                                                                                                
                                else
                                {
                                    // Setting Invalid Entry and Reason for Invalid Entry
                                    importData.InValidEntry = true;
                                    // Unknown ids stay in the list so they appear in the summary.
                                    importData.Remark = Resources.Parameter_not_exist;
                                }

                                importedParameterList.Add(importData);
                            }
                        }
                    }    
                }

            }
        }

        private void BeforeModuleLoad()
        {
            if (dtmParametersManagerPort != null)
            {
                // Consistency stays off while values are written one by one and is turned back on
                // in AfterModuleLoad; without a port both steps are skipped.
                dtmParametersManagerPort.DisableConsistency();
            }
        }

        private void UpdateParameterModel()
        {
            // Ids that occur more than once; every occurrence gets flagged, not only the later
            // ones.
            List<string> duplicateData = importedParameterList
                .GroupBy(x => x.ImportParamId)
                .Where(y => y.Count() > 1)
                .Select(a => a.Key).ToList();

            foreach (ImportData importObj in importedParameterList)
            {
                // Entries are written in list order, so a repeated id is written once per
                // occurrence. Example: "P1|5$P1|7" writes 5 then 7 and flags both records as
                // duplicates.
                if (!importObj.InValidEntry)
                {                  
                    IParameter parameter = ramConfiguration.GetParameter(importObj.ImportParamId);

                    if (parameter == null)
                    {
                        importObj.Remark = Resources.Parameter_not_exist;
                    }
                    else if (!parameter.GetAttribute(ValueAttribute).ChangeFrom(this, importObj.ImportValue.ToString(), true))
                    {
                        // Setting IsInRange flag false if Parameter Not Updated successfully and Reason for Invalid Entry
                        importObj.IsInRagne = false;
                        // A rejected write is treated as out of range; ValidateImport may clear
                        // this when the parameter already holds the imported value.
                        importObj.Remark = Resources.Parameter_out_of_range;
                    }

                    if (duplicateData != null && duplicateData.Contains(importObj.ImportParamId))
                    {
                        importObj.IsDuplicate = true;
                        // The duplicate remark replaces any earlier remark for this entry.
                        importObj.Remark = Resources.Duplicate_Value;
                    }
                }
            }
        }

        private void AfterModuleLoad()
        {
            if (dtmParametersManagerPort != null)
            {
                dtmParametersManagerPort.EnableConsistency();

                // Adding operate event for imported parameters so that it updates only on particular time
                if (importedParametersIdList.Count > 0)
                {
                    // Refreshes every recorded id in one call, after consistency is back on.
                    dtmParametersManagerPort.UpdateParameters(importedParametersIdList);
                }
            }
        }

        private void ValidateImport()
        {
            // Only out-of-range or duplicate entries get the parameter's current value recorded
            // for the summary.
            foreach (ImportData importObj in importedParameterList)
            {
                // Invalid Entry Scenarios (!ImportData.IsInRagne || ImportData.IsDuplicate)
                if (!importObj.IsInRagne || importObj.IsDuplicate)
                {
                    string valueStr = string.Empty;

                    var extendedAttribute = ramConfiguration.GetParameter(importObj.ImportParamId)
                        ?.GetAttribute(ValueAttribute);

                    valueStr = extendedAttribute?.AsObject().ToString();
                    
                    importObj.ParameterValue = valueStr;

                    // Enumerated attributes show the raw value followed by its displayed text in
                    // brackets.
                    if (extendedAttribute is ParametersManager.Valorizations.Attributes.IEnumerableAttribute)
                    {
                        string valueDisplayed = extendedAttribute.AsDisplayedValue();
                        importObj.ParameterValue = valueStr + " [ " + valueDisplayed + " ]";
                    }
                    
                    // Valid Entry `( IsInRagne aka value was crossing valid range )
                    // but exists as the actual value of the parameter can't exist
                    // or is not valid after updating the parameter (like it violated another parameter constraint upon)
                    // and thus is not truly valid for the drive
                    // so if after failed attempt at updateing it, the value of it is the same as the imported value
                    // it means the value is actually correct and should reset IsInRange flag 
                    if (!importObj.IsInRagne && !string.IsNullOrEmpty(valueStr) && importObj.ImportValue.Equals(valueStr))
                    {
                        // Example: an import of "10" rejected by ChangeFrom while the parameter
                        // already reads "10" counts as in range again, and leaves the excluded
                        // list unless it is a duplicate or invalid.
                        importObj.IsInRagne = true;
                    }
                }
            }

            // Any one of the three flags excludes an entry; an empty list means every record was
            // applied.
            List<ImportData> excludedList = importedParameterList.Where(importObj=>importObj.IsDuplicate || !importObj.IsInRagne ||importObj.InValidEntry).ToList();
            DisplayImportSummary(excludedList);
        }

        private void DisplayImportSummary(List<ImportData> excludedParamters)
        {
            // The dialog receives only the excluded entries, each carrying its remark.
            if (excludedParamters.Count > 0)
            {
                ((DeviceBrick)_deviceBrick).FunctionManager.DisplayComplexDialogBoxNoBorder(ImportSummaryDialog, excludedParamters);
            }
            else
            {
                // The resource culture follows the UI culture before the strings are read, so the
                // success message is localized; a null culture keeps the current one.
                var culture = kernel.ServicesManager.GetUICulture();
                if (culture != null)
                {
                    Resources.Culture = culture;
                }

                MsgConf msgConf = new MsgConf(MsgIco.Info, MsgStyle.None, MsgBt.Ok, Resources.Import_Msg_Title);
                ((DeviceBrick)_deviceBrick).FunctionManager.DisplayMessageDialogBox(msgConf
                    , new List<string>() { Resources.Import_Successful });
            }
        }
    }
}
