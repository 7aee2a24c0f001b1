/*
 * Builds and maintains a grid of currently active device alarms for a flat-grid panel.
 * InitializePresenter looks up the device parameters brick. LoadConfiguration then reads grid and
 * column settings from the panel model, and through LoadGridData reads every alarm parameter of
 * the device model, fills a DataTable with rows for active alarms, and subscribes to the alarms'
 * value-change events and to the AGS value attribute. The change handlers add, delete or update
 * rows and send a "Reload" event carrying the whole table; a group cell is true only when both the
 * alarm's group flag and the matching AGS bit are set. ReleasePresenter detaches those handlers,
 * and a GetFlatGridSettingsRequest is answered from the cached settings.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using CommonFmkBusinessLib.FlatGrid;
using ValdaDor.Properties;
using GUILibraryInterfaces.DataObjects;
using GUILibraryInterfaces.DataObjects.FlatGridModel;
using KernelInterfaces.Techno;
using System;
using System.Collections.Generic;
using System.Data;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary.UISpecificMessages;

namespace ValdaDor.Diagnostics
{
  public partial class CurrentAlarmGridBusinessPresenter : FlatGridBusinessPresenter
  {
    /// <summary>
    /// Id of the model fetched from the device brick in LoadGridData; both the alarm configuration
    /// and the RAM configuration come from it.
    /// </summary>
    private const string MODEL_ID = "DeviceParameters";

    /// <summary>
    /// Configuration that holds the AGS parameter, read at load time and again on every alarm
    /// change.
    /// </summary>
    private const string RAM = "RAM";
    /// <summary>
    /// Appended to kernel.DomainId to form the element id of the device brick looked up in
    /// InitializePresenter.
    /// </summary>
    private const string DeviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";
    /// <summary>
    /// Column parameter ids that LoadColumnSettings turns into image columns rather than plain
    /// columns.
    /// </summary>
    private const string ALARM_GROUP_1_NAME = "Group1";
    private const string ALARM_GROUP_2_NAME = "Group2";
    private const string ALARM_GROUP_3_NAME = "Group3";
    private const string ALARM_GROUP_4_NAME = "Group4";
    private const string ALARM_GROUP_5_NAME = "Group5";
    private const string VALUE = "Value";
    private const string AGS = "AGS";

    /// <summary>
    /// Set only when InitializePresenter finds the brick; without it LoadGridData reads no model
    /// and returns null.
    /// </summary>
    private ParametersManagerBrick _devicePm;
    /// <summary>
    /// Built by LoadConfiguration and shared by every handler: general and column settings, the
    /// DataTable of rows, and the row filter that AddAlarm rewrites.
    /// </summary>
    private FlatGridSetting _alarmGridSettings;
    /// <summary>
    /// One Alarm per alarm parameter, inactive ones included, so that a later change can be matched
    /// to its alarm by key; replaced by a new list on each LoadGridData.
    /// </summary>
    private IList<Alarm> alarms;
    /// <summary>
    /// Kept so that ReleasePresenter unsubscribes exactly the parameters that LoadGridData
    /// subscribed.
    /// </summary>
    private IList<IParameter> alarmParameters;
    private IConfiguration ramConfiguration;
    /// <summary>
    /// Value attribute of the AGS parameter, kept so that its handler can be detached on release.
    /// </summary>
    private IAttribute agsAttr;

    /// <summary>
    /// Only a GetFlatGridSettingsRequest gets an answer; a null request or any other type returns
    /// null.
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
    /// A null pnlId leaves the current panelId untouched.
    /// </summary>
    public override bool InitializePresenter(string pnlId)
    {
      bool b = true;

      if (pnlId != null)
      {
        panelId = pnlId;
      }

      ParametersManagerBrick devicePm = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + DeviceModuleElementId);
      if (devicePm != null)
      {
        _devicePm = devicePm;
      }
      else
      {
        b = false;
      }

      // The non-short-circuit & makes base.InitializePresenter run even when the brick was not
      // found, while the result still reports false.
      return b & base.InitializePresenter(pnlId);
    }

    /// <summary>
    /// Detaches every handler attached in LoadGridData; otherwise the attributes keep referencing
    /// this presenter and keep calling its handlers.
    /// </summary>
    public override bool ReleasePresenter()
    {
      if (alarmParameters != null && alarmParameters.Count > 0)
      {
        foreach (var param in alarmParameters)
        {
          if (param != null)
          {
            UnRegisterEventsForAttributeValueChange(param);
          }
        }
      }
      if (agsAttr != null)
      {
        agsAttr.ValueChanged -= AgsAttrOnValueChanged;
      }
      return base.ReleasePresenter();
    }
    #region Private methods

    /// <summary>
    /// A null panelId yields null; when settings have not been loaded yet the response goes out
    /// without settings.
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
    /// Order matters: general settings come first because their OptimizedRootDataSourceId picks the
    /// device configuration, and columns come before LoadGridData because the table columns are
    /// built from ColumnsSettings. No filter is set when the "GridGeneral" configuration is
    /// missing.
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
          string optimizedRootDataSourceId = _alarmGridSettings.GeneralSetting.OptimizedRootDataSourceId;
          if (!string.IsNullOrEmpty(optimizedRootDataSourceId))
          {
            _alarmGridSettings.GridData = LoadGridData(optimizedRootDataSourceId);
          }
          // Rows are matched on the "Path" column, and the five group columns are the filter
          // targets; AddAlarm later fills in the key and values.
          _alarmGridSettings.Filter = new RowFilter()
          {
            FilterColumn = "Path",
            TargetColumns = new List<string>() { Resources.GROUP_1, Resources.GROUP_2, Resources.GROUP_3, Resources.GROUP_4, Resources.GROUP_5 }
          };
        }
      }
    }

    /// <summary>
    /// The alarm list is reset before any check, so even an early return leaves it empty instead of
    /// holding alarms from an earlier load. The result is null when there is no data source id,
    /// brick, model or configuration.
    /// </summary>
    private DataTable LoadGridData(string dataSourceId)
    {
      DataTable dataTable = null;
      alarms = new List<Alarm>();
      if (string.IsNullOrEmpty(dataSourceId))
      {
        return null;
      }
      if (_devicePm != null)
      {
        IModel deviceCurrentModel = _devicePm.GetModel(MODEL_ID);
        if (deviceCurrentModel == null)
        {
          return null;
        }

        IConfiguration configuration = deviceCurrentModel.GetConfiguration(dataSourceId);

        if (configuration != null)
        {
          // Converts the columns filter into DataTable type
          dataTable = CreateGridDataStructure(_alarmGridSettings.ColumnsSettings as List<ColumnSetting>);

          // Gets the list of Parameters considered as relevant for this configuration
          alarmParameters = configuration.GetParameters();

          // Every alarm parameter is subscribed and recorded, whether or not it is active; only
          // active alarms get a row, so a later true AlarmOccured can add the missing row.
          if (alarmParameters != null && alarmParameters.Count > 0)
          {
            foreach (var alarmParam in alarmParameters)
            {
              if (alarmParam != null)
              {
                RegisterEventsForAttributeValueChange(alarmParam);

                Alarm alarm = ReadAlarmFromParameter(alarmParam);
                if (alarm != null)
                {
                  alarms.Add(alarm);
                  if (alarm.active)
                  {
                    if (dataTable != null)
                    {
                      dataTable.Rows.Add(alarm.CreateAlarmRow());
                    }
                  }
                }
              }
            }
          }
        }
        // Read even when the alarm configuration is missing, so the AGS handler is attached
        // whenever the RAM configuration exists.
        ramConfiguration = deviceCurrentModel.GetConfiguration(RAM);
        if (ramConfiguration != null)
        {
          agsAttr = ramConfiguration.GetParameter(AGS).GetAttribute(VALUE);
          if (agsAttr != null)
          {
            agsAttr.ValueChanged += AgsAttrOnValueChanged;
          }
        }
      }
      return dataTable;
    }

    /// <summary>
    /// Missing attributes give "" for text and false for flags, and leave the matching key field
    /// unset, so a change on such an attribute can never be matched by GetAlarm. A null parameter
    /// still yields a new Alarm with all defaults.
    /// </summary>
    private Alarm ReadAlarmFromParameter(IParameter alarmParameter)
    {
      var alarm = new Alarm();

      if (alarmParameter != null)
      {
        IExtendedAttribute alarmOccuredAttribute = alarmParameter.GetAttribute("AlarmOccured");
        IExtendedAttribute alarmOccuredInGroup1Attribute = alarmParameter.GetAttribute("AlarmOccuredInGroup1");
        IExtendedAttribute alarmOccuredInGroup2Attribute = alarmParameter.GetAttribute("AlarmOccuredInGroup2");
        IExtendedAttribute alarmOccuredInGroup3Attribute = alarmParameter.GetAttribute("AlarmOccuredInGroup3");
        IExtendedAttribute alarmOccuredInGroup4Attribute = alarmParameter.GetAttribute("AlarmOccuredInGroup4");
        IExtendedAttribute alarmOccuredInGroup5Attribute = alarmParameter.GetAttribute("AlarmOccuredInGroup5");

        alarm.code = GetAttributeValueString(alarmParameter.GetAttribute("Code"));
        alarm.longLabel = GetAttributeValueString(alarmParameter.GetAttribute("LongLabel"));

        alarm.active = GetAttributeValueBool(alarmOccuredAttribute);
        alarm.group1Active = GetAttributeValueBool(alarmOccuredInGroup1Attribute);
        alarm.group2Active = GetAttributeValueBool(alarmOccuredInGroup2Attribute);
        alarm.group3Active = GetAttributeValueBool(alarmOccuredInGroup3Attribute);
        alarm.group4Active = GetAttributeValueBool(alarmOccuredInGroup4Attribute);
        alarm.group5Active = GetAttributeValueBool(alarmOccuredInGroup5Attribute);

        // Keys are stored in the BuildFilterKey form, the same form NotifyValueChanged derives
        // from a changed attribute's Path, so matching is plain string equality.
        if (alarmOccuredInGroup1Attribute != null)
        {
          alarm.group1AttributePath = BuildFilterKey(alarmOccuredInGroup1Attribute.Path);
        }
        if (alarmOccuredInGroup2Attribute != null)
        {
          alarm.group2AttributePath = BuildFilterKey(alarmOccuredInGroup2Attribute.Path);
        }
        if (alarmOccuredInGroup3Attribute != null)
        {
          alarm.group3AttributePath = BuildFilterKey(alarmOccuredInGroup3Attribute.Path);
        }
        if (alarmOccuredInGroup4Attribute != null)
        {
          alarm.group4AttributePath = BuildFilterKey(alarmOccuredInGroup4Attribute.Path);
        }
        if (alarmOccuredInGroup5Attribute != null)
        {
          alarm.group5AttributePath = BuildFilterKey(alarmOccuredInGroup5Attribute.Path);
        }
        if (alarmOccuredAttribute != null)
        {
          // The AlarmOccured key doubles as the row identity: UpdateDataGrid and
          // RemoveAlarmFromDataGrid find the row by comparing the table's Path column with it.
          alarm.rowPathIdentifier = BuildFilterKey(alarmOccuredAttribute.Path);
        }
      }
      
      return alarm;
    }

    /// <summary>
    /// A missing attribute reads as an empty string.
    /// </summary>
    private string GetAttributeValueString(IExtendedAttribute attrib)
    {
      if (attrib != null)
      {
        return attrib.AsString();
      }
      return "";
    }

    private bool GetAttributeValueBool(IExtendedAttribute attrib)
    {
      if (attrib != null)
      {
        return attrib.AsBoolean();
      }
      return false;
    }

    /// <summary>
    /// These six attribute names must match those in UnRegisterEventsForAttributeValueChange, or
    /// handlers stay attached after release.
    /// </summary>
    private void RegisterEventsForAttributeValueChange(IParameter alarmParameter)
    {
      if (alarmParameter != null)
      {
        RegisterAttributeValueChangeEvent(alarmParameter.GetAttribute("AlarmOccured"));
        RegisterAttributeValueChangeEvent(alarmParameter.GetAttribute("AlarmOccuredInGroup1"));
        RegisterAttributeValueChangeEvent(alarmParameter.GetAttribute("AlarmOccuredInGroup2"));
        RegisterAttributeValueChangeEvent(alarmParameter.GetAttribute("AlarmOccuredInGroup3"));
        RegisterAttributeValueChangeEvent(alarmParameter.GetAttribute("AlarmOccuredInGroup4"));
        RegisterAttributeValueChangeEvent(alarmParameter.GetAttribute("AlarmOccuredInGroup5"));
      }
    }

    private void RegisterAttributeValueChangeEvent(IExtendedAttribute valueAttrib)
    {
      if (valueAttrib != null)
      {
        valueAttrib.ValueChanged += NotifyValueChanged;
      }
    }

    private void UnRegisterEventsForAttributeValueChange(IParameter alarmParameter)
    {
      if (alarmParameter != null)
      {
        UnRegisterAttributeValueChangeEvent(alarmParameter.GetAttribute("AlarmOccured"));
        UnRegisterAttributeValueChangeEvent(alarmParameter.GetAttribute("AlarmOccuredInGroup1"));
        UnRegisterAttributeValueChangeEvent(alarmParameter.GetAttribute("AlarmOccuredInGroup2"));
        UnRegisterAttributeValueChangeEvent(alarmParameter.GetAttribute("AlarmOccuredInGroup3"));
        UnRegisterAttributeValueChangeEvent(alarmParameter.GetAttribute("AlarmOccuredInGroup4"));
        UnRegisterAttributeValueChangeEvent(alarmParameter.GetAttribute("AlarmOccuredInGroup5"));
      }
    }

    private void UnRegisterAttributeValueChangeEvent(IExtendedAttribute valueAttrib)
    {
      if (valueAttrib != null)
      {
        valueAttrib.ValueChanged -= NotifyValueChanged;
      }
    }

    /// <summary>
    /// The row is deleted first, then the whole table is sent in a "Reload" event.
    /// </summary>
    private void RemoveAlarm(Alarm alarm)
    {
      RemoveAlarmFromDataGrid(alarm);
      NotifyHMIEventOccured(new UiEventMessage[] { new HMIEventMessage(panelId, "Reload", _alarmGridSettings.GridData) }, false);
    }

    /// <summary>
    /// Before the row is added, the filter key becomes the changed attribute's key and every group
    /// column gets the value "True". After the reload, the stored alarm's flag for that key is set
    /// to true.
    /// </summary>
    private void AddAlarm(Alarm alarm, string attribKey)
    {
      _alarmGridSettings.Filter.Key = attribKey;
      _alarmGridSettings.Filter.TargetColumns = new List<string>()
      {
        Resources.GROUP_1, Resources.GROUP_2, Resources.GROUP_3, Resources.GROUP_4, Resources.GROUP_5
      };
      _alarmGridSettings.Filter.Value = GetTargetColumnValueCollection(_alarmGridSettings.Filter.TargetColumns, true);
      AddAlarmToDataGrid(alarm);
      NotifyHMIEventOccured(new UiEventMessage[] { new HMIEventMessage(panelId, "Reload", _alarmGridSettings.GridData) }, false);
      UpdateAlarmsCollection(alarm, attribKey, true);
    }

    /// <summary>
    /// Returns the Value attribute of a RAM parameter, or null when the RAM configuration or the
    /// parameter is missing.
    /// </summary>
    private IAttribute ReadValueAttributeFromParameterId(string parameterId)
    {
      IAttribute retVal = null;

      if (ramConfiguration != null)
      {
        IParameter debugParameter = ramConfiguration.GetParameter(parameterId);
        
        if (debugParameter != null)
        {
          retVal = debugParameter.GetAttribute(VALUE);
        }
      }

      return retVal;
    }

    /// <summary>
    /// Without an AGS attribute the result is six false entries, so every group cell is written as
    /// false.
    /// </summary>
    bool[] ReadAGSValue()
    {
      bool[] ret = new bool[6];

      IAttribute ags = ReadValueAttributeFromParameterId(AGS);
      if (ags != null)
      {
        // Convert.ToUInt16 returns 0 for a null string and throws for text that is not an integer
        // from 0 to 65535.
        ushort v = Convert.ToUInt16(ags.AsString());
        ret = GetAgsBits(v);
      }

      return ret;
    }

    /// <summary>
    /// Entries 0 to 4 hold bits 0 to 4 and entry 5 holds bit 15; for example 0x8005 gives true at
    /// entries 0, 2 and 5. UpdateDataGrid reads entries 0 to 4.
    /// </summary>
    private bool[] GetAgsBits(ushort value)
    {
      var ret = new bool[6];
      if (value != 0)
      {
        ret[0] = ((value & 0x01) == 0x01);
        ret[1] = (((value >> 1) & 0x01) == 0x01);
        ret[2] = (((value >> 2) & 0x01) == 0x01);
        ret[3] = (((value >> 3) & 0x01) == 0x01);
        ret[4] = (((value >> 4) & 0x01) == 0x01);
        ret[5] = (((value >> 15) & 0x01) == 0x01);
      }
      return ret;
    }

    /// <summary>
    /// For a change on an attribute that no alarm holds, alarm and foundGroup are null, so no
    /// branch touches the grid and UpdateAlarmsCollection returns at once. For a known alarm: a
    /// cleared AlarmOccured deletes the row, a set AlarmOccured adds it, and a group flag only
    /// updates the stored alarm.
    /// </summary>
    private void NotifyValueChanged(object sender, IAttribute attribute)
    {
      if (attribute == null)
      {
        return;
      }

      string attribKey = BuildFilterKey(attribute.Path);
      Alarm alarm = GetAlarm(attribute.Path);
      // GetGroupName is given the changed attribute's key. An empty result sends the change down
      // the add or remove branch for the whole row. Any other result updates the stored group
      // flag and the row's group cells.
      string foundGroup = alarm?.GetGroupName(attribKey);
      // AGS is read on every change so that the group cells follow the current mask.
      bool[] agsBits = ReadAGSValue();
      if (!attribute.AsBoolean())
      {
        if (foundGroup == "")
        {
          RemoveAlarm(alarm);
          UpdateDataGrid(alarm, agsBits);
        }
        UpdateAlarmsCollection(alarm, attribKey, false);
      }
      else
      {
        if (foundGroup == "")
        {
          AddAlarm(alarm, attribKey);
          UpdateDataGrid(alarm, agsBits);
        }
        else
        {
          UpdateAlarmsCollection(alarm, attribKey, true);
        }
      }
      // A group flag of a shown alarm changed: its group cells are recomputed and the grid reloaded.
      if (!string.IsNullOrEmpty(foundGroup))
      {
        UpdateDataGrid(alarm, agsBits);
        NotifyHMIEventOccured(new UiEventMessage[] { new HMIEventMessage(panelId, "Reload", _alarmGridSettings.GridData) }, false);
      }
    }

    /// <summary>
    /// Reapplies the new AGS mask to the row of every known alarm. Text that does not parse as a
    /// ushort leaves the cells unchanged but still triggers the "Reload".
    /// </summary>
    private void AgsAttrOnValueChanged(object sender, IAttribute attribute)
    {
      ushort ags;
      if (ushort.TryParse(attribute.AsString(), out ags))
      {
        bool[] agsBits = GetAgsBits(ags);
        if (alarms != null)
        {
          foreach (var alarm in alarms)
          {
            UpdateDataGrid(alarm, agsBits);
          }
        }
      }
      NotifyHMIEventOccured(new UiEventMessage[] { new HMIEventMessage(panelId, "Reload", _alarmGridSettings.GridData) }, false);
    }

    /// <summary>
    /// Maps each column name to bool.ToString, which is "True" or "False" in any culture; for
    /// example five group columns and true give five entries with "True".
    /// </summary>
    private IDictionary<string, string> GetTargetColumnValueCollection(IList<string> targetColumns, bool columnValue)
    {
      IDictionary<string, string> retVal = new Dictionary<string, string>();

      foreach (string column in targetColumns)
      {
        retVal.Add(column, columnValue.ToString(CultureInfo.InvariantCulture));
      }

      return retVal;
    }

    /// <summary>
    /// Each group cell is the group flag ANDed with its AGS bit; for example group2Active true with
    /// agsBits[1] false shows false. An alarm without a row, such as an inactive one, is left as it
    /// is.
    /// </summary>
    private void UpdateDataGrid(Alarm alarm, bool[] agsBits)
    {
      if (_alarmGridSettings != null && alarm != null)
      {
        using (var dataView = new DataView(_alarmGridSettings.GridData))
        {
          dataView.RowFilter = "Path='" + alarm.rowPathIdentifier + "'";

          if (dataView.Count > 0)
          {
            dataView[0][Resources.GROUP_1] = alarm.group1Active && agsBits[0];
            dataView[0][Resources.GROUP_2] = alarm.group2Active && agsBits[1];
            dataView[0][Resources.GROUP_3] = alarm.group3Active && agsBits[2];
            dataView[0][Resources.GROUP_4] = alarm.group4Active && agsBits[3];
            dataView[0][Resources.GROUP_5] = alarm.group5Active && agsBits[4];
          }
        }
      }
    }

    /// <summary>
    /// Deletes only the first row whose Path matches; with no match the table stays unchanged.
    /// </summary>
    private void RemoveAlarmFromDataGrid(Alarm alarm)
    {
      if (_alarmGridSettings != null && alarm != null)
      {
        using (var dataView = new DataView(_alarmGridSettings.GridData))
        {
          dataView.RowFilter = "Path = '" + alarm.rowPathIdentifier + "'";

          if (dataView.Count > 0)
          {
            dataView[0].Delete();
          }
        }
      }
    }

    /// <summary>
    /// Sets the one flag whose stored key equals path, checking the row key before groups 1 to 5.
    /// It then replaces the first list entry holding that key with the given alarm, at the same
    /// index, so the list order stays stable.
    /// </summary>
    private void UpdateAlarmsCollection(Alarm alarm, string path, bool value)
    {
      if (alarm == null)
      {
        return;
      }

      string s = path;
      if (alarm.rowPathIdentifier == s)
      {
        alarm.active = value;
      }
      else if (alarm.group1AttributePath == s)
      {
        alarm.group1Active = value;
      }
      else if (alarm.group2AttributePath == s)
      {
        alarm.group2Active = value;
      }
      else if (alarm.group3AttributePath == s)
      {
        alarm.group3Active = value;
      }
      else if (alarm.group4AttributePath == s)
      {
        alarm.group4Active = value;
      }
      else if (alarm.group5AttributePath == s)
      {
        alarm.group5Active = value;
      }

      int index = -1;
      if (alarms != null)
      {
        foreach (var al in alarms)
        {
          if (al != null)
          {
            if (s == al.rowPathIdentifier || s == al.group1AttributePath || s == al.group2AttributePath ||
                s == al.group3AttributePath || s == al.group4AttributePath || s == al.group5AttributePath)
            {
              index = alarms.IndexOf(al);
              break;
            }
          }
        }

        alarms.RemoveAt(index);
        alarms.Insert(index, alarm);
      }
    }

    /// <summary>
    /// Converts the raw attribute path to the key form and returns the first alarm that holds it as
    /// its row key or any group key, or null when none does.
    /// </summary>
    private Alarm GetAlarm(string attributePath)
    {
      string s = BuildFilterKey(attributePath);
      Alarm foundAlarm = null;

      if (alarms != null)
      {
        foreach (var al in alarms)
        {
          if (al != null)
          {
            if (s == al.rowPathIdentifier || s == al.group1AttributePath || s == al.group2AttributePath ||
                s == al.group3AttributePath || s == al.group4AttributePath || s == al.group5AttributePath)
            {
              foundAlarm = al;
              break;
            }
          }
        }
      }
      return foundAlarm;
    }

    /// <summary>
    /// The row gets the current AGS bits, so its group cells are masked right away.
    /// </summary>
    private void AddAlarmToDataGrid(Alarm alarm)
    {
      if (_alarmGridSettings != null && alarm != null)
      {
        bool[] agsBits = ReadAGSValue();
        object[] objectRow = alarm.CreateAlarmRow(agsBits);

        _alarmGridSettings.GridData.Rows.Add(objectRow);
      }
    }

    /// <summary>
    /// Example: "X|PRM#A12|ATB#AlarmOccured" splits into "X" and "A12|ATB#AlarmOccured", then into
    /// "A12" and "AlarmOccured", giving "A12:AlarmOccured". A path that begins with "|PRM#" loses
    /// its empty first part, leaves one part and gives "". A second "|ATB#" also gives "".
    /// </summary>
    string BuildFilterKey(string path)
    {
      string retVal = "";
      if (!string.IsNullOrEmpty(path))
      {
        string[] sa = path.Split(new[] { "|PRM#" }, StringSplitOptions.RemoveEmptyEntries);
        if (sa != null && sa.Length > 1 && sa[1].Contains("|ATB#"))
        {
          string[] pa = sa[1].Split(new[] { "|ATB#" }, StringSplitOptions.RemoveEmptyEntries);
          if (pa != null && pa.Length == 2)
          {
            retVal = $"{pa[0]}:{pa[1]}";
          }
        }
      }
      return retVal;
    }

    /// <summary>
    /// Columns are named by label and added in settings order; Text columns hold strings, Image
    /// columns hold booleans, and other display types add no column. A null list yields a null
    /// table, so no rows are loaded.
    /// </summary>
    private DataTable CreateGridDataStructure(List<ColumnSetting> columnsSettings)
    {
      DataTable table = null;
      if (columnsSettings != null)
      {
        table = new DataTable("AlarmPanelPM");
        columnsSettings.ForEach((cs) =>
        {
          if (cs.ColumnDisplayType == ColumnDisplayType.Text)
            table.Columns.Add(new DataColumn(cs.Label, typeof(string)));
          else if (cs.ColumnDisplayType == ColumnDisplayType.Image)
            table.Columns.Add(new DataColumn(cs.Label, typeof(bool)));
        });
      }
      return table;
    }

    /// <summary>
    /// Group1 to Group5 become image columns carrying both the common and the image attributes;
    /// every other parameter becomes a plain column. A missing "Columns" configuration gives null,
    /// and a configuration without parameters gives an empty list.
    /// </summary>
    private IList<ColumnSetting> LoadColumnSettings(IModel model)
    {
      IList<ColumnSetting> columnSettings = null;

      if (model != null)
      {
        var configuration = model.GetConfiguration("Columns");

        if (configuration != null)
        {
          columnSettings = new List<ColumnSetting>();
          IList<IParameter> parameters = configuration.GetParameters();

          if (parameters != null)
          {
            foreach (IParameter parameter in parameters)
            {
              Dictionary<string, IExtendedAttribute> columnAttributes = parameter.GetAttributes();

              if (parameter.Id == ALARM_GROUP_1_NAME || parameter.Id == ALARM_GROUP_2_NAME || parameter.Id == ALARM_GROUP_3_NAME || parameter.Id == ALARM_GROUP_4_NAME || parameter.Id == ALARM_GROUP_5_NAME)
              {
                var colSetting = new ImageColumnSetting();
                SetColumnAttribute(colSetting, columnAttributes);
                SetImageColumnAttribute(colSetting, columnAttributes);
                columnSettings.Add(colSetting);
              }
              else
              {
                var colSetting = new ColumnSetting();
                SetColumnAttribute(colSetting, columnAttributes);
                columnSettings.Add(colSetting);
              }
            }
          }
        }
      }
      return columnSettings;
    }

    /// <summary>
    /// Keys outside the three handled ones are ignored; a missing or unparsable ImageLayout becomes
    /// layout 0.
    /// </summary>
    private void SetImageColumnAttribute(ImageColumnSetting columnSetting, Dictionary<string, IExtendedAttribute> columnAttributes)
    {
      if (columnAttributes != null)
      {
        foreach (var columnAttribute in columnAttributes)
        {
          switch (columnAttribute.Key)
          {
            case "StateFalse_BmpPath":
              {
                if (columnAttribute.Value != null)
                {
                  columnSetting.StatusFalseImgPath = kernel.GetFullAbsoluteBitmapsPath(columnAttribute.Value.AsString());
                }
              }
              break;
            case "StateTrue_BmpPath":
              {
                if (columnAttribute.Value != null)
                {
                  columnSetting.StatusTrueImgPath = kernel.GetFullAbsoluteBitmapsPath(columnAttribute.Value.AsString());
                }
              }
              break;
            case "ImageLayout":
              {
                int parsedValue = 0;
                if (columnAttribute.Value != null)
                {
                  int.TryParse(columnAttribute.Value.AsString(), out parsedValue);
                }
                columnSetting.ImageLayout = (ImageLayout)parsedValue;
              }
              break;
            default:
              break;
          }
        }
      }
    }
    /// <summary>
    /// Each known attribute key sets one property and unknown keys are ignored. A missing
    /// "GridGeneral" configuration gives null, while a missing "Grid" parameter gives default
    /// settings. Font sizes and style fall back to 0 when absent or unparsable.
    /// </summary>
    private GridGeneralSetting LoadGeneralSettings(IModel model)
    {
      GridGeneralSetting gridGeneralSetting = null;

      if (model == null)
      {
        return gridGeneralSetting;
      }

      IConfiguration configuration = model.GetConfiguration("GridGeneral");

      if (configuration != null)
      {
        gridGeneralSetting = new GridGeneralSetting();
        IParameter gridParameter = configuration.GetParameter("Grid");

        if (gridParameter != null)
        {
          Dictionary<string, IExtendedAttribute> gridAttributes = gridParameter.GetAttributes();

          if (gridAttributes != null)
          {
            foreach (var gridAttribute in gridAttributes)
            {
              switch (gridAttribute.Key)
              {
                case "MultiSelection":
                  if (gridAttribute.Value != null)
                  {
                    gridGeneralSetting.MultiSelection = gridAttribute.Value.AsBoolean();
                  }
                  break;
                case "SelectionMode":
                  {
                    int parsedValue = GetParsedEnumValue(gridAttribute.Value);
                    gridGeneralSetting.SelectionMode = parsedValue;
                  }
                  break;
                case "RowHeadersVisible":
                  if (gridAttribute.Value != null)
                  {
                    gridGeneralSetting.RowHeadersVisible = gridAttribute.Value.AsBoolean();
                  }
                  break;
                case "DefaultBackColor":
                  if (gridAttribute.Value != null)
                  {
                    gridGeneralSetting.DefaultBackColor = gridAttribute.Value.AsString();
                  }
                  break;
                case "DefaultForeColor":
                  if (gridAttribute.Value != null)
                  {
                    gridGeneralSetting.DefaultForeColor = gridAttribute.Value.AsString();
                  }
                  break;
                case "DefaultSelectionBackColor":
                  if (gridAttribute.Value != null)
                  {
                    gridGeneralSetting.DefaultSelectionBackColor = gridAttribute.Value.AsString();
                  }
                  break;
                case "DefaultSelectionForeColor":
                  if (gridAttribute.Value != null)
                  {
                    gridGeneralSetting.DefaultSelectionForeColor = gridAttribute.Value.AsString();
                  }
                  break;
                case "DefaultFontFamily":
                  if (gridAttribute.Value != null)
                  {
                    gridGeneralSetting.DefaultFontFamily = gridAttribute.Value.AsString();
                  }
                  break;
                case "DefaultFontSize":
                  {
                    ushort parsedValue = 0;
                    if (gridAttribute.Value != null)
                    {
                      ushort.TryParse(gridAttribute.Value.AsString(), out parsedValue);
                    }

                    gridGeneralSetting.DefaultFontSize = parsedValue;
                  }
                  break;
                case "ColHeaderBackColor":
                  if (gridAttribute.Value != null)
                  {
                    gridGeneralSetting.ColHeaderBackColor = gridAttribute.Value.AsString();
                  }
                  break;
                case "ColHeaderForeColor":
                  if (gridAttribute.Value != null)
                  {
                    gridGeneralSetting.ColHeaderForeColor = gridAttribute.Value.AsString();
                  }
                  break;
                case "ColHeaderFontFamily":
                  if (gridAttribute.Value != null)
                  {
                    gridGeneralSetting.ColHeaderFontFamily = gridAttribute.Value.AsString();
                  }
                  break;
                case "ColHeaderFontSize":
                  {
                    ushort parsedValue = 0;
                    if (gridAttribute.Value != null)
                    {
                      ushort.TryParse(gridAttribute.Value.AsString(), out parsedValue);
                    }

                    gridGeneralSetting.ColHeaderFontSize = parsedValue;
                  }
                  break;
                case "ColHeaderFontStyle":
                  {
                    ushort parsedValue = 0;
                    if (gridAttribute.Value != null)
                    {
                      ushort.TryParse(gridAttribute.Value.AsString(), out parsedValue);
                    }

                    // The parsed number is cast directly to FontStyle, so a combination of style
                    // flags can be given as their sum.
                    gridGeneralSetting.ColHeaderFontStyle = (FontStyle)parsedValue;
                  }
                  break;
                case "AlternateBackColor":
                  if (gridAttribute.Value != null)
                  {
                    gridGeneralSetting.AlternateBackColor = gridAttribute.Value.AsString();
                  }
                  break;
                case "OptimizedRootDataSourceId":
                  if (gridAttribute.Value != null)
                  {
                    gridGeneralSetting.OptimizedRootDataSourceId = gridAttribute.Value.AsString();
                  }
                  break;
                default:
                  break;
              }
            }
          }
        }
      }

      return gridGeneralSetting;
    }

    /// <summary>
    /// Looks up the attribute's text as a code in its enum data type and parses the value found
    /// there; the result is 0 when the data type is not EnumType&lt;ushort&gt; or the value does
    /// not parse as an int.
    /// </summary>
    private int GetParsedEnumValue(IExtendedAttribute value)
    {
      int parsedValue = 0;

      if (value != null)
      {
        // Get enum data type from the attribute
        var enumType = value.DataType as ParametersManager.Descriptors.DataTypes.Enums.EnumType<ushort>;

        if (enumType != null)
        {
          // Get parsed value from enum value code
          int.TryParse(enumType.GetValueByCode(value.AsString()).AsString(), out parsedValue);
        }
      }

      return parsedValue;
    }

    #endregion
  }
}
