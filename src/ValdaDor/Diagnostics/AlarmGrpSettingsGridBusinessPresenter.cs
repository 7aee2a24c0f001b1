/*
 * Shows a drive's alarm-to-group assignments in a flat grid and writes edits back to the device
 * parameter model and, when online, to the drive. InitializePresenter must run first: it resolves
 * the parameter manager brick, the device brick and the system device that holds the synchronized
 * flag. LoadConfiguration then builds grid settings from a layout model and fills a DataTable with
 * one row per parameter of the configured data source, using each parameter's Code, LongLabel and
 * five group attributes. UpdateGridData edits cells in that table, and UpdateParamModel copies the
 * table back into the model and sends the alarm-setting parameters from the "RAM" configuration to
 * the drive in two batches, with a ready-status wait between them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RENLAVO.SysDev.Architecture;
using ATS48PlusDriveCommon;
using GUILibraryInterfaces.DataObjects.FlatGridModel;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using System.Diagnostics;
using UIMessagesLibrary.UISpecificMessages;
using CommonFmkBusinessLib.FlatGrid;

namespace ValdaDor.Diagnostics
{
    public partial class AlarmGrpSettingsGridBusinessPresenter : FlatGridBusinessPresenter
    {
        /// <summary>
        /// Model id passed to GetModel on the parameter manager brick, both when the grid is loaded
        /// and when it is written back.
        /// </summary>
        private const string ModelId = "DeviceParameters";
        /// <summary>
        /// Appended to the kernel's domain id to locate the ParametersManagerBrick that owns the
        /// device parameter model.
        /// </summary>
        private const string DeviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        /// <summary>
        /// Appended to the domain id to find the system device, whose extra-data manager carries
        /// the synchronized state read by IsOnline.
        /// </summary>
        private const string SystemDeviceBrickPath = "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";
        private const string DeviceBrickPath = "DEV#Drive#DeviceModule.DD.Device";
        /// <summary>
        /// Attribute from the system device; stays null if that device is not found, which makes
        /// IsOnline false.
        /// </summary>
        private IAttribute _isSynchroMode;
        /// <summary>
        /// Table shown by the grid. LoadGridData replaces it, UpdateGridData edits it in place, and
        /// UpdateParamModel reads it back into the model.
        /// </summary>
        private DataTable _gridDataTable;
        private ParametersManagerBrick _devicePm;
        private FlatGridSetting _alarmGridSettings;
        /// <summary>
        /// Alarm groups read during the last LoadGridData, one per parameter, in the same order as
        /// the table rows.
        /// </summary>
        private IList<AlarmGroup> _alarms;
        private IList<IParameter> _alarmParameters;
        private IDeviceBrick _systemDevice;
        private IDeviceBrick _deviceBrick;
        /// <summary>
        /// Out target for parsing the ready-status result; it only counts when the parse succeeds.
        /// </summary>
        private bool _canContinue;
        private Stopwatch _stopwatch;
        /// <summary>
        /// Result array of the last WaitForEPromReadyStatus call; element 0 decides whether the
        /// second batch is sent.
        /// </summary>
        private object[] _serviceResult;
        /// <summary>
        /// First batch of parameter names looked up in the "RAM" configuration and written to the
        /// drive before the ready-status wait.
        /// </summary>
        private readonly IList<string> _alarmSettingParamList = new List<string>() {"AG11", "AG12", "AG13", "AG14", "AG15", "AG16", "AG17", "AG18", "AG19",
                                                                                    "AG21", "AG22", "AG23", "AG24", "AG25", "AG26", "AG27", "AG28", "AG29",
                                                                                    "AG31", "AG32", "AG33", "AG34", "AG35", "AG36", "AG37", "AG38", "AG39",
                                                                                    "AG41", "AG42", "AG43", "AG44", "AG45", "AG46"};
        /// <summary>
        /// Second batch, sent only after WaitForEPromReadyStatus reports the EEPROM ready. Keep
        /// the two lists disjoint so no parameter is written twice.
        /// </summary>
        private readonly IList<string> _alarmSettingParamListSet1 = new List<string>() {"AG47", "AG48", "AG49", "AG51", "AG52", "AG53", "AG54", "AG55", "AG56",
                                                                                        "AG57", "AG58", "AG59", "AG1A", "AG2A", "AG3A", "AG4A", "AG5A"};

        /// <summary>
        /// True only when the synchronized attribute was found and its string value is exactly
        /// "YES"; the comparison is ordinal and case-sensitive, so "yes" counts as offline.
        /// </summary>
        public bool IsOnline
        {
            get
            {
                return _isSynchroMode != null && _isSynchroMode.AsString() == "YES";
            }
        }

        /// <summary>
        /// Handles only grid-settings requests; a null request or any other request type gets a
        /// null response.
        /// </summary>
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            UiResponseMessage response = null;

            if (request != null)
            {
                if (request is GetFlatGridSettingsRequest)
                {
                    response = GetCurrentAlarmListGridSettings();
                }
            }

            return response;
        }

        /// <summary>
        /// Resolves the bricks this presenter depends on and returns false when the device
        /// parameter manager cannot be found.
        /// </summary>
        public override bool InitializePresenter(string panelIdAlarm)
        {
            bool bRetVal = true;

            // A null id keeps the panel id already held by the base class.
            if (panelIdAlarm != null)
                panelId = panelIdAlarm;

            var domainId = kernel.DomainId;

            var domainDeviceModule = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + DeviceModuleElementId);

            _deviceBrick = kernel.ElementsProvider.GetElement<DeviceBrick>(domainId + "#DEV#Drive#DeviceModule.DD.Device");

            _systemDevice = kernel.ElementsProvider.GetElement<DeviceBrick>(domainId + SystemDeviceBrickPath);
            // Without the system device, _isSynchroMode stays null and every drive write is
            // skipped because IsOnline is false.
            if (_systemDevice != null)
            {
                _isSynchroMode = _systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value");
            }

            if (domainDeviceModule != null)
            {
                _devicePm = domainDeviceModule;
            }
            else
            {
                bRetVal = false;
            }

            // The non-short-circuit & means the base initialization runs even when the device
            // module was not found; the result is true only if both succeed.
            return bRetVal & base.InitializePresenter(panelIdAlarm);
        }

        #region Configuration

        /// <summary>
        /// Returns null when no panel id is set. Before LoadConfiguration has run, the response
        /// carries no grid settings.
        /// </summary>
        private UiResponseMessage GetCurrentAlarmListGridSettings()
        {
            if (panelId != null)
            {
                var response = new GetFlatGridSettingsResponse(panelId);

                if (_alarmGridSettings != null)
                {
                    response.FlatGridSettings = _alarmGridSettings;
                }

                return response;
            }

            return null;
        }

        /// <summary>
        /// General and column settings are loaded first because LoadGridData builds its table
        /// columns from _alarmGridSettings.ColumnsSettings. Grid data is loaded only when the
        /// general settings name a non-empty optimized root data source.
        /// </summary>
        public override void LoadConfiguration(IModel model)
        {
            if (model != null)
            {
                _alarmGridSettings = new FlatGridSetting();

                _alarmGridSettings.GeneralSetting = LoadGeneralSettings(model);
                _alarmGridSettings.ColumnsSettings = LoadColumnSettings(model);
                if (_alarmGridSettings.GeneralSetting != null)
                {
                    string optRootDataSourceId = _alarmGridSettings.GeneralSetting.OptimizedRootDataSourceId;
                    if (!string.IsNullOrEmpty(optRootDataSourceId))
                    {
                        _alarmGridSettings.GridData = LoadGridData(optRootDataSourceId);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one AlarmGroup and one table row per non-null parameter of the named
        /// configuration in the device model. Returns null when the id is empty or no device model
        /// exists; otherwise it returns the _gridDataTable field.
        /// </summary>
        private DataTable LoadGridData(string dataSourceId)
        {
            // The alarm list is reset before any early return, so a failed load leaves it empty
            // rather than stale.
            _alarms = new List<AlarmGroup>();

            if (string.IsNullOrEmpty(dataSourceId)) return null;

            if (_devicePm != null)
            {
                var deviceParameterModel = _devicePm.GetModel(ModelId);

                if (deviceParameterModel == null) //no device selected so no model to build grid data
                    return null;

                var configurationParameters = deviceParameterModel.GetConfiguration(dataSourceId);

                if (configurationParameters != null)
                {
                    // The table is rebuilt from the column settings on each load; if those
                    // settings are null the table is null and only _alarms is filled.
                    _gridDataTable = CreateGridDataStructure(_alarmGridSettings.ColumnsSettings as List<ColumnSetting>);

                    _alarmParameters = configurationParameters.GetParameters();

                    var rowCount = 0;
                    if (_alarmParameters != null && _alarmParameters.Count > 0)
                    {
                        foreach (IParameter aParameter in _alarmParameters)
                        {
                            rowCount = rowCount + 1;

                            if (aParameter != null)
                            {
                                var newAlarm = ReadAlarmFromParameter(aParameter);

                                if (newAlarm != null)
                                {
                                    _alarms.Add(newAlarm);

                                    if (_gridDataTable != null)
                                    {
                                        // LoadGridData adds the row exactly as CreateAlarmRow
                                        // builds it. UpdateGridData and UpdateParamModel later
                                        // read its cells by position, so the row layout must agree
                                        // with the column settings.
                                        _gridDataTable.Rows.Add(newAlarm.CreateAlarmRow());
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return _gridDataTable;
        }

        /// <summary>
        /// Sets one cell in every row whose first column, read as a string, equals val.RowFilter;
        /// it changes only the table and leaves the parameter model alone.
        /// </summary>
        public void UpdateGridData(AlarmGrpSetting val)
        {
            if (_gridDataTable != null && val != null)
            {
                foreach (var rowObj in _gridDataTable.Rows)
                {
                    var row = rowObj as DataRow;
                    // Every matching row is updated, not just the first; val.Columnno is used as a
                    // zero-based column index.
                    if (row != null && row[0].ToString() == val.RowFilter)
                        row[val.Columnno] = val.ValofCell;
                }
            }
        }

        /// <summary>
        /// Copies the five group flags of each table row into the matching parameter of the
        /// optimized root configuration. When online, it then writes the alarm-setting parameters
        /// to the drive. It reads GeneralSetting from the settings LoadConfiguration built, so
        /// LoadConfiguration must have run before this is called.
        /// </summary>
        public void UpdateParamModel()
        {
            var deviceParameterModel = _devicePm?.GetModel(ModelId);
            if (deviceParameterModel != null)
            {
                string optRootDataSourceId = _alarmGridSettings.GeneralSetting.OptimizedRootDataSourceId;
                if (!string.IsNullOrEmpty(optRootDataSourceId))
                {
                    var configurationParameters = deviceParameterModel.GetConfiguration(optRootDataSourceId);

                    if (configurationParameters != null)
                    {
                        if (_gridDataTable != null)
                        {
                            foreach (var rowObj in _gridDataTable.Rows)
                            {
                                var row = rowObj as DataRow;

                                if (row != null)
                                {
                                    // Column 0 serves as the parameter id for the lookup; rows
                                    // whose id is not in the configuration are skipped.
                                    var param = configurationParameters.GetParameter((string)row[0]);

                                    if (param != null)
                                    {
                                        var group1 = param.GetAttribute(GridElementIdentifiers.AlarmAttributes.AlarmOccuredInGroup1AttrbId);
                                        var group2 = param.GetAttribute(GridElementIdentifiers.AlarmAttributes.AlarmOccuredInGroup2AttrbId);
                                        var group3 = param.GetAttribute(GridElementIdentifiers.AlarmAttributes.AlarmOccuredInGroup3AttrbId);
                                        var group4 = param.GetAttribute(GridElementIdentifiers.AlarmAttributes.AlarmOccuredInGroup4AttrbId);
                                        var group5 = param.GetAttribute(GridElementIdentifiers.AlarmAttributes.AlarmOccuredInGroup5AttrbId);

                                        // Columns 2 to 6 feed groups 1 to 5 in order, and column 1
                                        // is not written back. ChangeFrom passes this presenter as
                                        // the source of the change.
                                        if (group1 != null) { group1.ChangeFrom(this, row[2]); }
                                        if (group2 != null) { group2.ChangeFrom(this, row[3]); }
                                        if (group3 != null) { group3.ChangeFrom(this, row[4]); }
                                        if (group4 != null) { group4.ChangeFrom(this, row[5]); }
                                        if (group5 != null) { group5.ChangeFrom(this, row[6]); }
                                    }
                                }
                            }

                            // The drive write takes its values from the "RAM" configuration of the
                            // same model, not from the data source the grid was loaded from.
                            var ramConfigurationParameters = _devicePm.GetModel(ModelId).GetConfiguration("RAM");
                            // When offline, the method stops after updating the model and nothing
                            // is sent to the drive.
                            if (IsOnline && ramConfigurationParameters != null)
                            {
                                // The first batch is sent before the wait; its result is ignored
                                // and does not affect whether the second batch is sent.
                                UpdateModifiedAlarmSettingParameterToDrive(ramConfigurationParameters, _alarmSettingParamList);

                                var success = false;
                                _stopwatch = new Stopwatch();

                                // The ready-status service is called only if the device brick
                                // exposes it under this exact name.
                                if (_deviceBrick.SynchronousServiceExists("WaitForEPromReadyStatus"))
                                {
                                    _serviceResult = _deviceBrick.ExecuteSynchronousDeviceService("WaitForEPromReadyStatus", null);
                                }

                                // A null or empty result leaves success false, so the method
                                // returns without sending the second batch.
                                if (_serviceResult != null && _serviceResult.Length != 0)
                                {
                                    // success needs the first result to parse as a bool and to be
                                    // true. If it parses to "False", the second batch is not sent.
                                    success = bool.TryParse(_serviceResult[0].ToString(), out _canContinue) && _canContinue;
                                }

                                // Returning here does not undo the model changes or the first
                                // batch already sent to the drive.
                                if (!success)
                                {
                                    return;
                                }

                                UpdateModifiedAlarmSettingParameterToDrive(ramConfigurationParameters, _alarmSettingParamListSet1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects the named parameters found in the given configuration and writes them through
        /// the WriteSynchronizedParameters internal service. Returns that service's first result as
        /// a bool, or false when offline, when no name resolves, or when the service returns null.
        /// </summary>
        private bool UpdateModifiedAlarmSettingParameterToDrive(IConfiguration ramConfiguration, IEnumerable<string> alarmSettingParameterList)
        {
            IList<IParameter> syncParametersList = new List<IParameter>();

            foreach (var parameterPath in alarmSettingParameterList)
            {
                // Names missing from the configuration are skipped, so a list can mention
                // parameters a given drive does not have.
                var ramParam = ramConfiguration.GetParameter(parameterPath);

                if (ramParam != null)
                {
                    syncParametersList.Add(ramParam);
                }
            }

            var retVal = false;

            // IsOnline is checked again here, so the method is a no-op offline even if a caller
            // skips its own check.
            if (IsOnline && syncParametersList.Count > 0)
            {
                var service = kernel.ServicesManager.ExecuteInternalService("WriteSynchronizedParameters", _deviceBrick, syncParametersList);
                if (service != null) retVal = (bool)service[0];
            }

            return retVal;
        }

        /// <summary>
        /// Always returns a new AlarmGroup. A null parameter or missing attributes give empty
        /// strings and false flags rather than null.
        /// </summary>
        private AlarmGroup ReadAlarmFromParameter(IParameter alarmParameter)
        {
            AlarmGroup newAlarm = new AlarmGroup();

            if (alarmParameter != null)
            {
                var group1 = alarmParameter.GetAttribute(GridElementIdentifiers.AlarmAttributes.AlarmOccuredInGroup1AttrbId);
                var group2 = alarmParameter.GetAttribute(GridElementIdentifiers.AlarmAttributes.AlarmOccuredInGroup2AttrbId);
                var group3 = alarmParameter.GetAttribute(GridElementIdentifiers.AlarmAttributes.AlarmOccuredInGroup3AttrbId);
                var group4 = alarmParameter.GetAttribute(GridElementIdentifiers.AlarmAttributes.AlarmOccuredInGroup4AttrbId);
                var group5 = alarmParameter.GetAttribute(GridElementIdentifiers.AlarmAttributes.AlarmOccuredInGroup5AttrbId);
                var code = alarmParameter.GetAttribute("Code");
                var label = alarmParameter.GetAttribute("LongLabel");


                //Get the values parameter values that are to be displayed on form.
                newAlarm.Code = GetAttributeValueString(code);
                newAlarm.LongLabel = GetAttributeValueString(label);
                newAlarm.Group1Value = GetAttributeValueBool(group1);
                newAlarm.Group2Value = GetAttributeValueBool(group2);
                newAlarm.Group3Value = GetAttributeValueBool(group3);
                newAlarm.Group4Value = GetAttributeValueBool(group4);
                newAlarm.Group5Value = GetAttributeValueBool(group5);
                
                // The row key comes from group 1's attribute path; if that attribute is missing,
                // RowPathIdentifier keeps its default.
                if (group1 != null)
                    newAlarm.RowPathIdentifier = BuildFilterKey(group1.Path);
            }

            return newAlarm;
        }

        /// <summary>
        /// Empty string for a null attribute, otherwise the attribute's own string form.
        /// </summary>
        private string GetAttributeValueString(IExtendedAttribute attrib)
        {
            if (attrib != null)
            {
                return attrib.AsString();
            }

            return "";
        }

        /// <summary>
        /// False for a null attribute, so a missing group attribute reads as unassigned.
        /// </summary>
        private bool GetAttributeValueBool(IExtendedAttribute attrib)
        {
            if (attrib != null)
            {
                return attrib.AsBoolean();
            }

            return false;
        }

        /// <summary>
        /// Pulls the parameter name out of an attribute path. For example,
        /// "MDL#M|CFG#C|PRM#P1|ATB#A" splits on "|PRM#" into "MDL#M|CFG#C" and "P1|ATB#A". The
        /// second piece then splits on "|ATB#" into "P1" and "A", and the result is "P1". Any path
        /// that does not yield exactly two pieces at the second split gives an empty string.
        /// </summary>
        private string BuildFilterKey(string path)
        {
            var result = "";
            if (!string.IsNullOrEmpty(path))
            {
                var splits = path.Split(new[] { "|PRM#" }, StringSplitOptions.RemoveEmptyEntries);
                if (splits != null && splits.Length != 0 && splits[1].Contains("|ATB#"))
                {
                    var ress = splits[1].Split(new[] { "|ATB#" }, StringSplitOptions.RemoveEmptyEntries);
                    if (ress != null && ress.Length == 2)
                        result = string.Format("{0}", ress[0]);
                }
            }
            return result;
        }

        #region DataTable Creation

        /// <summary>
        /// Creates one column per Text or Check column setting, in settings order, named by the
        /// setting's label. Other display types get no column, which shifts the index of every
        /// later column.
        /// </summary>
        private DataTable CreateGridDataStructure(List<ColumnSetting> columnsSettings)
        {
            DataTable dataTable = null;

            if (columnsSettings != null)
            {
                dataTable = new DataTable("AlrmSettingsPnlPM");

                columnsSettings.ForEach(cs =>
                {
                    if (cs.ColumnDisplayType == ColumnDisplayType.Text)
                    {
                        // DataTable column names must be unique, so two settings with the same
                        // label make Columns.Add throw.
                        dataTable.Columns.Add(new DataColumn(cs.Label, typeof (string)));
                    }
                    else if (cs.ColumnDisplayType == ColumnDisplayType.Check)
                    {
                        dataTable.Columns.Add(new DataColumn(cs.Label, typeof (bool)));
                    }
                });
            }
            return dataTable;
        }

        #endregion

        #region ConfigurationLoadMethods

        /// <summary>
        /// Builds one ColumnSetting per parameter of the "Columns" configuration, each filled from
        /// that parameter's attribute dictionary. Returns null if the configuration is missing, and
        /// an empty list if it has no parameters.
        /// </summary>
        private IList<ColumnSetting> LoadColumnSettings(IModel model)
        {
            IList<ColumnSetting> columnSettingsLst = null;

            if (model != null)
            {
                var columnsSettings = model.GetConfiguration(GridElementIdentifiers.ColumnsConfigId);
                if (columnsSettings != null)
                {
                    columnSettingsLst = new List<ColumnSetting>();
                    var columnSettingsParameters = columnsSettings.GetParameters();
                    if (columnSettingsParameters != null)
                        foreach (IParameter aParameter in columnSettingsParameters)
                        {
                            var attributes = aParameter.GetAttributes();
                            var colSetting = new ColumnSetting();
                            SetColumnAttribute(colSetting, attributes);
                            columnSettingsLst.Add(colSetting);
                        }
                }
            }
            return columnSettingsLst;
        }

        /// <summary>
        /// Reads the attributes of the "Grid" parameter in the "GridGeneral" configuration into a
        /// GridGeneralSetting, matching each attribute key against the known ids. Unknown keys are
        /// ignored. Returns null when the model or configuration is missing, and default settings
        /// when the parameter is missing.
        /// </summary>
        private GridGeneralSetting LoadGeneralSettings(IModel model)
        {
            GridGeneralSetting generalSettings = null;
            if (model == null) return null;
            var generalGridConfiguration = model.GetConfiguration(GridElementIdentifiers.GridGeneralConfigId);
            if (generalGridConfiguration != null)
            {
                generalSettings = new GridGeneralSetting();
                var parameter = generalGridConfiguration.GetParameter(GridElementIdentifiers.GridParameterId);
                if (parameter != null)
                {
                    var attributes = parameter.GetAttributes();

                    if (attributes != null)
                    {
                        foreach (var attribute in attributes)
                        {
                            if (attribute.Key == GridElementIdentifiers.MultiSelectionAttributeId)
                            {
                                if (attribute.Value != null)
                                {
                                    generalSettings.MultiSelection = attribute.Value.AsBoolean();
                                }
                            }
                            else if (attribute.Key == GridElementIdentifiers.SelectionModeAttributeId)
                            {
                                // Unlike most branches, this one assigns even when the value is
                                // null, in which case selection mode becomes 0.
                                int parsedValue = GetParsedEnumValue(attribute.Value);
                                generalSettings.SelectionMode = parsedValue;
                            }
                            else if (attribute.Key == GridElementIdentifiers.RowHeadersVisibleAttributeId)
                            {
                                if (attribute.Value != null)
                                {
                                    generalSettings.RowHeadersVisible = attribute.Value.AsBoolean();
                                }
                            }
                            else if (attribute.Key == GridElementIdentifiers.DefaultBackColorAttributeId)
                            {
                                if (attribute.Value != null)
                                {
                                    generalSettings.DefaultBackColor = attribute.Value.AsString();
                                }
                            }
                            else if (attribute.Key == GridElementIdentifiers.DefaultForeColorAttributeId)
                            {
                                if (attribute.Value != null)
                                {
                                    generalSettings.DefaultForeColor = attribute.Value.AsString();
                                }
                            }
                            else if (attribute.Key == GridElementIdentifiers.DefaultSelectionBackColorAttributeId)
                            {
                                if (attribute.Value != null)
                                {
                                    generalSettings.DefaultSelectionBackColor = attribute.Value.AsString();
                                }
                            }
                            else if (attribute.Key == GridElementIdentifiers.DefaultSelectionForeColorAttributeId)
                            {
                                if (attribute.Value != null)
                                {
                                    generalSettings.DefaultSelectionForeColor = attribute.Value.AsString();
                                }
                            }
                            else if (attribute.Key == GridElementIdentifiers.DefaultFontFamilyAttributeId)
                            {
                                if (attribute.Value != null)
                                {
                                    generalSettings.DefaultFontFamily = attribute.Value.AsString();
                                }
                            }
                            else if (attribute.Key == GridElementIdentifiers.DefaultFontSizeAttributeId)
                            {
                                ushort fontSize = 0;
                                if (attribute.Value != null)
                                {
                                    // A value that is not a whole number from 0 to 65535 fails
                                    // TryParse and leaves the size at 0.
                                    ushort.TryParse(attribute.Value.AsString(), out fontSize);
                                }
                                generalSettings.DefaultFontSize = fontSize;
                            }
                   
                            else if (attribute.Key == GridElementIdentifiers.ColHeaderBackColorAttributeId)
                            {
                                if(attribute.Value != null)
                                {
                                    generalSettings.ColHeaderBackColor = attribute.Value.AsString();
                                }
                            }

                            else if (attribute.Key == GridElementIdentifiers.ColHeaderForeColorAttributeId)
                            {
                                if(attribute.Value != null)
                                {
                                    generalSettings.ColHeaderForeColor = attribute.Value.AsString();
                                }
                            }
                            else if (attribute.Key == GridElementIdentifiers.ColHeaderFontFamilyAttributeId)
                            {
                                if(attribute.Value != null)
                                {
                                    generalSettings.ColHeaderFontFamily = attribute.Value.AsString();
                                }
                            }
                            else if (attribute.Key == GridElementIdentifiers.ColHeaderFontSizeAttributeId)
                            {
                                ushort fontSize = 0;
                                if (attribute.Value != null)
                                {
                                    ushort.TryParse(attribute.Value.AsString(), out fontSize);
                                }
                                generalSettings.ColHeaderFontSize = fontSize;
                            }
                            else if (attribute.Key == GridElementIdentifiers.ColHeaderFontStyleAttributeId)
                            {
                                ushort fontStyle = 0;
                                if (attribute.Value != null)
                                {
                                    ushort.TryParse(attribute.Value.AsString(), out fontStyle);
                                }
                                // The parsed number is cast straight to FontStyle; a missing or
                                // unparsable value gives style 0.
                                generalSettings.ColHeaderFontStyle = (FontStyle) fontStyle;
                            }
                            else if (attribute.Key == GridElementIdentifiers.AlternateBackColorAttributeId)
                            {
                                if(attribute.Value != null)
                                {
                                    generalSettings.AlternateBackColor = attribute.Value.AsString();
                                }
                            }
                            else if (attribute.Key == GridElementIdentifiers.OptimizedRootDataSourceAttributeId)
                            {
                                if (attribute.Value != null)
                                {
                                    generalSettings.OptimizedRootDataSourceId = attribute.Value.AsString();
                                }
                            }

                            else if (attribute.Key == GridElementIdentifiers.ReadOnlyAttribute)
                            {
                                if (attribute.Value != null)
                                {
                                    generalSettings.ReadOnly = attribute.Value.AsBoolean();
                                }
                            }
                        }
                    }
                }
            }

            return generalSettings;
        }

        /// <summary>
        /// Turns an enum-typed attribute into an int: it looks up the enum value for the
        /// attribute's code and parses that value's string. Any attribute that is not an
        /// EnumType&lt;ushort&gt;, or whose value does not parse, yields 0.
        /// </summary>
        private int GetParsedEnumValue(IExtendedAttribute value)
        {
            var parsedValue = 0;
            if (value != null)
            {
                var enumType = value.DataType as EnumType<ushort>;
                if (enumType != null)
                {
                    int.TryParse(enumType.GetValueByCode(value.AsString()).AsString(), out parsedValue);
                }
            }
            return parsedValue;
        }

        #endregion

        #endregion
    }
}
