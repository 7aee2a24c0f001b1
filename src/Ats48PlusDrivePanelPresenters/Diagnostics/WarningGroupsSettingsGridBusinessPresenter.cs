/*
 * Backs the warning-group settings grid, where each row is an alarm and checkbox columns hold its
 * AlarmOccuredInGroup1 to 5 flags. InitializePresenter resolves the device model, the device brick
 * and the Synchronized state attribute. LoadColumnSettings and LoadGridData then build columns
 * from a Columns configuration and one row per parameter of a device configuration. UpdateGridData
 * applies cell edits to the table. UpdateParamModel copies the table back into the group
 * attributes and, while online, writes the AlarmSettingParams parameters from the RAM
 * configuration to the device in one service call. Most methods discard any exception and return
 * what they held.
 */
using System.Collections.Generic;
using System.Data;
using ArchitectureLayer.Services;
using ATS48PlusDriveCommon;
using RENLAVO.SysDev.Architecture;
using DiagnosticPresenter;
using GUILibraryInterfaces.DataObjects.FlatGridModel;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using Ats48PlusDrivePanelPresenters.Diagnostics.WarningGroups;
using UIMessagesLibrary.UISpecificMessages;

namespace Ats48PlusDrivePanelPresenters.Diagnostics
{
    /// <summary>
    /// Business presenter for the warning groups settings grid.
    /// </summary>
    public class WarningGroupsSettingsGridBusinessPresenter : BaseWarningGroupGridBusinessPresenter
    {
        /// <summary>
        ///  Parameter definition list for the alarm grib settings.
        /// </summary>
        private readonly IList<string> _alarmSettingParamList = new List<string>()
        {
             "AG11",
        "AG13",
        "AG14",
        "AG15",
        "AG16",
        "AG17",
        "AG19",
        "AG21",
        "AG23",
        "AG24",
        "AG25",
        "AG26",
        "AG27",
        "AG29",
        "AG31",
        "AG33",
        "AG34",
        "AG35",
        "AG36",
        "AG37",
        "AG39",
        "AG41",
        "AG43",
        "AG44",
        "AG45",
        "AG46",
        "AG47",
        "AG49",
        "AG51",
        "AG53",
        "AG54",
        "AG55",
        "AG56",
        "AG57",
        "AG59"

        };

        /// <summary>The warning-group parameters written to the drive at once; a device gives its own list.</summary>
        protected virtual IList<string> AlarmSettingParams => _alarmSettingParamList;
        /// <summary>
        /// The attribute for the online mode.
        /// </summary>
        private IAttribute _isSynchroMode;

        /// <summary>
        /// The alarm parameter
        /// </summary>
        private IList<IParameter> _alarmParameters;

        /// <summary>
        /// The devic model
        /// </summary>
        private IModel DeviceModel { get; set; }

        /// <summary>
        /// The device brick
        /// </summary>
        private IDeviceBrick _deviceBrick;

        /// <summary>
        /// Flag is synchornize mode.
        /// </summary>
        private bool IsOnline
        {
            get
            {
                // Online only when the Synchronized value attribute was found and reads exactly
                // "YES". A missing attribute or any other text, including "yes", counts as
                // offline, and UpdateParamModel then writes nothing to the device.
                return _isSynchroMode != null && _isSynchroMode.AsString() == "YES";
            }
        }

        /// <inheritdoc cref="BaseRuntimeElement.InitializePresenter"/>
        public override bool InitializePresenter(string panelIdName)
        {
            // retVal stays true if an exception is swallowed below, so the result then depends
            // only on the base initialization.
            var retVal = true;
            try
            {
                // Assign panel ID in case it is not null
                if (panelIdName != null)
                {
                    // A null panelIdName keeps whatever panelId was already set.
                    panelId = panelIdName;
                }
                // Get basic elements
                var deviceParameterManager = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel");
                if (deviceParameterManager != null)
                {
                    DeviceModel = deviceParameterManager.GetModel("DeviceParameters");
                    // _deviceBrick and _isSynchroMode are resolved only when the parameter manager
                    // exists. The extra-data lookup tolerates nulls, so a missing Synchronized
                    // attribute just leaves the presenter offline.
                    _deviceBrick = kernel.ElementsProvider.GetElement<DeviceBrick>(kernel.DomainId + "#DEV#Drive#DeviceModule.DD.Device");
                    //alarm synch attribute
                    var extraDataModel = kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>($"{kernel?.DomainId}#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
                    _isSynchroMode = extraDataModel?.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value") as IAttribute;

                }
                else
                {
                    retVal = false;
                }

            }
            catch (System.Exception) { }

            // The non-short-circuit & still calls base.InitializePresenter when retVal is false;
            // the result is true only if both succeed.
            return (retVal & base.InitializePresenter(panelIdName));
        }
        /// <summary>
        /// Updates the data.
        /// </summary>
        /// <param name="val">The value.</param>
        public void UpdateGridData(AlarmGrpSetting val)
        {
            try
            {
                // Nothing happens when the grid, its rows or val is null.
                if (AlarmGridSettings?.GridData?.Rows != null && val != null)
                {
                    foreach (DataRow rw in AlarmGridSettings.GridData.Rows)
                    {
                        // Compares the first column's text with RowFilter and writes ValofCell
                        // into column Columnno of every matching row, not only the first.
                        if (rw[0].ToString() == val.RowFilter)
                        {
                            rw[val.Columnno] = val.ValofCell;
                        }
                    }
                }
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Updates the parameter model.
        /// </summary>
        public void UpdateParamModel()
        {
            try
            {
                if (DeviceModel != null)
                {
                    // The configuration holding the alarm parameters is named by the grid's
                    // OptimizedRootDataSourceId setting. Without that setting nothing is written.
                    string configRootPath = AlarmGridSettings?.GeneralSetting?.OptimizedRootDataSourceId;
                    if (!string.IsNullOrEmpty(configRootPath))
                    {
                        IConfiguration deviceConfig = DeviceModel.GetConfiguration(configRootPath);
                        if (deviceConfig != null)
                        {
                            if (AlarmGridSettings?.GridData != null)
                            {
                                // Column 8 of each row holds the id of the parameter to update.
                                // The cast throws for a non-string value, and the catch then ends
                                // the whole update before anything is sent to the device.
                                foreach (DataRow rowData in AlarmGridSettings.GridData.Rows)
                                {
                                    // Get data for the attributes
                                    IParameter g14ParaRefAddr = deviceConfig.GetParameter((string)rowData[8]);
                                    // Rows whose id is not in the configuration are skipped.
                                    if (g14ParaRefAddr != null)
                                    {
                                        var extGroup1Addr = g14ParaRefAddr.GetAttribute("AlarmOccuredInGroup1");
                                        var extGroup2Addr = g14ParaRefAddr.GetAttribute("AlarmOccuredInGroup2");
                                        var extGroup3Addr = g14ParaRefAddr.GetAttribute("AlarmOccuredInGroup3");
                                        var extGroup4Addr = g14ParaRefAddr.GetAttribute("AlarmOccuredInGroup4");
                                        var extGroup5Addr = g14ParaRefAddr.GetAttribute("AlarmOccuredInGroup5");
                                        // Group values come from consecutive cells starting at
                                        // column 2, and the index advances only for attributes
                                        // that exist. Example: with all five present, groups 1 to
                                        // 5 take columns 2 to 6; with only Group1 and Group3
                                        // present, they take columns 2 and 3.
                                        int i = 2;
                                        if (extGroup1Addr != null)
                                        {
                                            extGroup1Addr.ChangeFrom(this, rowData[i++]);
                                        }

                                        if (extGroup2Addr != null)
                                        {
                                            extGroup2Addr.ChangeFrom(this, rowData[i++]);
                                        }

                                        if (extGroup3Addr != null)
                                        {
                                            extGroup3Addr.ChangeFrom(this, rowData[i++]);
                                        }

                                        if (extGroup4Addr != null)
                                        {
                                            extGroup4Addr.ChangeFrom(this, rowData[i++]);
                                        }

                                        if (extGroup5Addr != null)
                                        {
                                            extGroup5Addr.ChangeFrom(this, rowData[i]);
                                        }

                                    }
                                }

                                // Write all parameters to the device at once.

                                var ramModel = DeviceModel.GetConfiguration("RAM");
                                var alarmSetting = new List<IParameter>();
                                // When offline or without a RAM configuration the list stays
                                // empty, and no service call is made.
                                if (IsOnline && ramModel != null)
                                {
                                    // Ids from AlarmSettingParams that the RAM configuration lacks
                                    // are skipped, so a device's list may name parameters it does
                                    // not have.
                                    foreach (var para in AlarmSettingParams)
                                    {
                                        var settingPara = ramModel.GetParameter(para);
                                        if (settingPara != null)
                                        {
                                            alarmSetting.Add(settingPara);
                                        }
                                    }
                                }
                                if (alarmSetting.Count > 0)
                                {
                                    // Sends all collected parameters in one
                                    // WriteSynchronizedParameters call, with the device brick as
                                    // owner. If _deviceBrick is not an IServiceOwner, the cast
                                    // throws and the catch drops the write.
                                    kernel.ServicesManager.ExecuteInternalService("WriteSynchronizedParameters", (IServiceOwner)_deviceBrick, new object[] { alarmSetting });
                                }

                            }
                        }
                    }
                }
            }
            catch (System.Exception) { }

        }

        /// <summary>
        /// Gets the alarm grid settings.
        /// </summary>
        /// <returns></returns>
        protected override UiResponseMessage GetAlarmGridSettings()
        {
            // Returns null when no panel id is set or on exception. Otherwise it returns a
            // response for the panel, whose FlatGridSettings is left unset when AlarmGridSettings
            // is null.
            GetFlatGridSettingsResponse response = null;
            try
            {
                if (panelId != null)
                {
                    response = new GetFlatGridSettingsResponse(panelId);

                    if (AlarmGridSettings != null)
                    {
                        response.FlatGridSettings = AlarmGridSettings;
                    }
                }

            }
            catch (System.Exception) { }


            return response;
        }

        /// <summary>
        /// Loads the grid data.
        /// </summary>
        /// <param name="dataSourceId">The data source identifier.</param>
        /// <returns></returns>
        protected override DataTable LoadGridData(string dataSourceId)
        {
            // Null for an empty id. Otherwise the table is shaped from the current column
            // settings, with the AlrmSettingsPnlPM name and checkbox columns, and gets one row per
            // non-null parameter of the named configuration.
            DataTable dataTable = null;
            try
            {
                if (!string.IsNullOrEmpty(dataSourceId))
                {
                    var deviceConfiguration = DeviceModel?.GetConfiguration(dataSourceId);
                    // Initialize data table
                    dataTable = CreateGridDataStructure(AlarmGridSettings?.ColumnsSettings as List<ColumnSetting>, "AlrmSettingsPnlPM", ColumnDisplayType.CheckBox);

                    // A missing configuration leaves this null, and the table keeps no rows.
                    _alarmParameters = deviceConfiguration?.GetParameters();

                    if (_alarmParameters?.Count > 0)
                    {
                        foreach (IParameter alarmParameter in _alarmParameters)
                        {
                            if (alarmParameter != null)
                            {
                                AlarmGroup alarm = ReadAlarmFromParameter(alarmParameter);
                                // ReadAlarmFromParameter always returns an object, so every
                                // non-null parameter yields a row.
                                if (alarm != null)
                                {
                                    dataTable?.Rows.Add(alarm.CreateAlarmRow());
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception) { }


            return dataTable;
        }

        /// <summary>
        /// Loads the column settings.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns></returns>
        protected override IList<ColumnSetting> LoadColumnSettings(IModel model)
        {
            // Null when the model has no Columns configuration. Otherwise it returns one
            // ColumnSetting per Columns parameter, in the order GetParameters returns them, filled
            // by SetColumnAttribute from all the parameter's attributes.
            IList<ColumnSetting> columnSettings = null;
            try
            {
                var columnsSettingsValorization = model?.GetConfiguration("Columns");
                if (columnsSettingsValorization != null)
                {
                    columnSettings = new List<ColumnSetting>();

                    IList<IParameter> parameters = columnsSettingsValorization.GetParameters();

                    if (parameters != null)
                    {
                        foreach (IParameter parameter in parameters)
                        {
                            Dictionary<string, IExtendedAttribute> columnAttributes = parameter.GetAttributes();
                            var columnSetting = new ColumnSetting();
                            SetColumnAttribute(columnSetting, columnAttributes);
                            columnSettings.Add(columnSetting);
                        }
                    }
                }
            }
            catch (System.Exception) { }
            return columnSettings;
        }

        /// <summary>
        /// Filters the key.
        /// </summary>
        /// <param name="subPartsOfPath">The sub parts of path.</param>
        /// <returns></returns>
        protected override string GetFilterKey(string[] subPartsOfPath)
        {
            // Returns the first path segment as the row filter key, or empty for a null array or a
            // null first segment.
            if (subPartsOfPath == null)
            {
                return string.Empty;
            }
            return subPartsOfPath[0] ?? "";
        }


        /// <summary>
        /// Reads the alarm from parameter.
        /// </summary>
        /// <param name="alarmParameter">The alarm parameter.</param>
        /// <returns></returns>
        private AlarmGroup ReadAlarmFromParameter(IParameter alarmParameter)
        {
            // Always returns a new AlarmGroup; for a null parameter its fields keep their
            // defaults. Each group flag is read from its AlarmOccuredInGroupN attribute.
            var alarm = new AlarmGroup();

            if (alarmParameter != null)
            {
                var extGroup1Addr = alarmParameter.GetAttribute("AlarmOccuredInGroup1");
                var extGroup2Addr = alarmParameter.GetAttribute("AlarmOccuredInGroup2");
                var extGroup3Addr = alarmParameter.GetAttribute("AlarmOccuredInGroup3");
                var extGroup4Addr = alarmParameter.GetAttribute("AlarmOccuredInGroup4");
                var extGroup5Addr = alarmParameter.GetAttribute("AlarmOccuredInGroup5");

                alarm.AlarmParameterId = alarmParameter.Id;
                alarm.Code = GetAttributeValueString(alarmParameter.GetAttribute("Mnemo"));
                alarm.LongLabel = GetAttributeValueString(alarmParameter.GetAttribute("LongLabel"));
                alarm.Group1Value = GetAttributeValueBool(extGroup1Addr);
                alarm.Group2Value = GetAttributeValueBool(extGroup2Addr);
                alarm.Group3Value = GetAttributeValueBool(extGroup3Addr);
                alarm.Group4Value = GetAttributeValueBool(extGroup4Addr);
                alarm.Group5Value = GetAttributeValueBool(extGroup5Addr);

                // The row's filter key comes from the Group1 attribute's path only; when that
                // attribute is missing, RowPathIdentifier is left unset.
                if (extGroup1Addr != null)
                {
                    alarm.RowPathIdentifier = BuildFilterKey(extGroup1Addr.Path);
                }


            }
            return alarm;

        }

        /// <summary>
        /// Sets the additional column attributes.
        /// </summary>
        /// <param name="columnAttribute">The column attribute.</param>
        /// <param name="columnSetting">The column setting.</param>
        protected override void SetAdditionalColumnAttributes(KeyValuePair<string, IExtendedAttribute> columnAttribute, ColumnSetting columnSetting)
        {
            try
            {
                base.SetAdditionalColumnAttributes(columnAttribute, columnSetting);

                // Beyond the base handling, only AutoSizeMode and FillWeight are mapped here; the
                // switch ignores every other key.
                switch (columnAttribute.Key)
                {
                    case "AutoSizeMode":
                        {
                            var valueINSettings = 0;
                            // The stored enum code is mapped through the attribute's ushort enum
                            // type to its value text, parsed as an int and cast to AutoSizeMode.
                            // If the attribute is not a UInt16EnumAttribute, the code is unknown
                            // or the text is not numeric, TryParse fails and the mode becomes 0.
                            int.TryParse(((columnAttribute.Value as UInt16EnumAttribute)?.DataType as EnumType<ushort>)
                                ?.GetValueByCode(columnAttribute.Value.AsString())
                                ?.AsString(), out valueINSettings);
                            columnSetting.AutoSizeMode = (AutoSizeMode)valueINSettings;
                        }
                        break;
                    case "FillWeight":
                        {
                            // A missing value or non-integer text gives a fill weight of 0; for
                            // example, "120" gives 120.
                            int fillWeight = 0;
                            if (columnAttribute.Value != null)
                            {
                                int.TryParse(columnAttribute.Value.AsString(), out fillWeight);
                            }
                            columnSetting.FillWeight = fillWeight;
                        }
                        break;
                }
            }
            catch (System.Exception) { }

            // The base method runs again after the switch, including when the block above threw.
            base.SetAdditionalColumnAttributes(columnAttribute, columnSetting);
        }
    }
}
