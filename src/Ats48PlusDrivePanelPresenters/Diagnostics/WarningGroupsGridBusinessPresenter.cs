using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Ats48PlusDrivePanelPresenters.Diagnostics.WarningGroups;
using ATS48PlusDriveCommon;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using GUILibraryInterfaces.DataObjects.FlatGridModel;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace Ats48PlusDrivePanelPresenters.Diagnostics
{
	/// <summary>
	///     GridBusinessPresenter for the WarningGroups flatgrid display
	///     Reads the alarms of the given data source and updates according
	///     to new alarm and group change events.
	/// </summary>
	public class WarningGroupsGridBusinessPresenter : BaseWarningGroupGridBusinessPresenter
	{
		private const string ImageLayoutAttributeId = "ImageLayout";
		private const string StateTrueBmpPathAttributeId = "StateTrue_BmpPath";
		private const string StateFalseBmpPathAttributeId = "StateFalse_BmpPath";
		private const string Reload = "Reload";

		// Active alarms
		private IList<Alarm> _alarms;
		private IList<IParameter> _alarmParameters;
		private IAttribute _agsAttr;

		private IModel DeviceModel { get; set; }

		/// <summary>
		///     Initializes the presenter (Called once at startup)
		/// </summary>
		/// <param name="panelIdName">The ID for <see cref="BusinessPresenterId" />.</param>
		/// <returns>True if everything went alright. False otherwise.</returns>
		public override bool InitializePresenter(string panelIdName)
		{
			var result = true;

			try
			{
				if (panelIdName != null)
				{
					panelId = panelIdName;
				}

				// When the kernel is null the key becomes "#DEV#..." with no domain, and the
				// element lookup is skipped entirely.
				var configurationElement = kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(kernel?.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel");

				if (configurationElement != null)
				{
					DeviceModel = configurationElement.GetModel("DeviceParameters");
					var resourceCulture = kernel?.ServicesManager.GetUICulture();
					if (resourceCulture != null)
					{
						Properties.Resource.Culture = resourceCulture;
					}
				}
				else
				{
					result = false;
				}
			}
			catch (Exception)
			{
			}

			// Uses non-short-circuit & so the base initialization always runs, even when the
			// parameter model was not found.
			return result & base.InitializePresenter(panelIdName);
		}

		/// <summary>
		///     ReleasePresenter
		/// </summary>
		/// <returns></returns>
		public override bool ReleasePresenter()
		{
			try
			{
				// Every attribute subscribed in LoadGridData must be released here, or the device
				// model keeps this presenter alive through its handlers.
				if (_alarmParameters?.Count > 0)
				{
					foreach (var alarmParameter in _alarmParameters)
					{
						if (alarmParameter != null)
						{
							UnRegisterEventsForAttributeValueChange(alarmParameter);
						}
					}
				}

				if (_agsAttr != null)
				{
					_agsAttr.ValueChanged -= AgsAttrOnValueChanged;
				}
			}
			catch (Exception)
			{
			}

			return base.ReleasePresenter();
		}

		/// <summary>
		///     GetGridSettings Response
		/// </summary>
		/// <returns>UiResponseMessage</returns>
		protected override UiResponseMessage GetAlarmGridSettings()
		{
			GetFlatGridSettingsResponse response = null;

			try
			{
				if (panelId != null)
				{
					response = new GetFlatGridSettingsResponse(panelId);
					if (AlarmGridSettings != null)
					{
						response.FlatGridSettings = new GUILibraryInterfaces.DataObjects.FlatGridModel.FlatGridSetting
						{
							GeneralSetting = AlarmGridSettings.GeneralSetting,
							ColumnsSettings = AlarmGridSettings.ColumnsSettings,
							GridData = AlarmGridSettings.GridData.Copy(),
							ContextMenuSettings = AlarmGridSettings.ContextMenuSettings,
							Filter = AlarmGridSettings.Filter
						};
					}
				}
			}
			catch
			{
			}

			return response;
		}

		/// <summary>
		///     Read the grid data.
		/// </summary>
		/// <param name="dataSourceId">The data source identifier.</param>
		/// <returns>A DataTable containing the alarm and alert data</returns>
		protected override DataTable LoadGridData(string dataSourceId)
		{
			DataTable gridData = null;

			try
			{
				// Initialize alarms collection
				_alarms = new List<Alarm>();
				if (!string.IsNullOrEmpty(dataSourceId))
				{
					var flatGridModel = DeviceModel?.GetConfiguration(dataSourceId);

					gridData = CreateGridDataStructure(AlarmGridSettings?.ColumnsSettings as List<ColumnSetting>, "AlarmPanelPM", ColumnDisplayType.Classic);

					_alarmParameters = flatGridModel?.GetParameters();
					if (_alarmParameters?.Count > 0)
					{
						foreach (var alarmParameter in _alarmParameters)
						{
							if (alarmParameter != null)
							{
								// Subscriptions are made for every alarm, inactive ones included,
								// because an alarm that goes active later must still raise
								// NotifyValueChanged.
								RegisterEventsForAttributeValueChange(alarmParameter);

								var alarm = ReadAlarmFromParameter(alarmParameter);
								if (alarm != null)
								{
									_alarms.Add(alarm);
									// Only active alarms get a row, but every alarm stays in
									// _alarms so a later activation can find it by path.
									if (alarm.Active)
									{
										gridData?.Rows.Add(alarm.CreateAlarmRow());
									}
								}
							}
						}
					}

					var ramConfiguration = DeviceModel?.GetConfiguration("RAM");
					// GetParameter is not null-guarded, so a RAM configuration without "AGS"
					// throws here and the surrounding catch returns the grid built so far.
					_agsAttr = ramConfiguration?.GetParameter("AGS").GetAttribute("Value");
					if (_agsAttr != null)
					{
						// Loading again without a release adds a second handler to the AGS
						// attribute, so each AGS change would then update the grid twice.
						_agsAttr.ValueChanged += AgsAttrOnValueChanged;
					}
				}
			}
			catch
			{
			}

			return gridData;
		}

		/// <inheritdoc />
		protected override void UpdateAlarmGridSettingsFilter()
		{
			try
			{
				// Runs once before and once after the filter is replaced, so the base logic sees
				// the filter in both states.
				base.UpdateAlarmGridSettingsFilter();

				AlarmGridSettings.Filter = new RowFilter
				{
					// Set filter properties
					FilterColumn = "Path",
					TargetColumns = new List<string>
					{
						Properties.Resource.GROUP_1,
						Properties.Resource.GROUP_2,
						Properties.Resource.GROUP_3,
						Properties.Resource.GROUP_4,
						Properties.Resource.GROUP_5
					}
				};

				base.UpdateAlarmGridSettingsFilter();
			}
			catch (Exception)
			{
			}
		}

		/// <inheritdoc />
		protected override string GetFilterKey(string[] subPartsOfPath)
		{
			if (subPartsOfPath == null)
			{
				return string.Empty;
			}

			// The key is built from the first two path segments only, so two paths that share
			// those segments map to the same key.
			return subPartsOfPath[0] + ":" + subPartsOfPath[1];
		}

		/// <summary>
		///     Loads the column settings.
		/// </summary>
		/// <param name="model">The model.</param>
		/// <returns>the column setting for that model.</returns>
		protected override IList<ColumnSetting> LoadColumnSettings(IModel model)
		{
			IList<ColumnSetting> listColumnSetting = null;

			try
			{
				var configuration = model?.GetConfiguration("Columns");
				var parameters = configuration?.GetParameters();
				if (parameters != null)
				{
					listColumnSetting = new List<ColumnSetting>();
					foreach (var parameter in parameters)
					{
						var columnAttributes = parameter.GetAttributes();

						// Add different types of column settings depending on column.
						// Image columns contain more attribute settings ("StateTrue_BmpPath", "StateFalse_BmpPath", etc)
						if (parameter.Id == "Group1" || parameter.Id == "Group2" || parameter.Id == "Group3" || parameter.Id == "Group4" || parameter.Id == "Group5")
						{
							var colSetting = new ImageColumnSetting();
							SetColumnAttribute(colSetting, columnAttributes);
							SetImageColumnAttribute(colSetting, columnAttributes);
							listColumnSetting.Add(colSetting);
						}
						else
						{
							var colSetting = new ColumnSetting();
							SetColumnAttribute(colSetting, columnAttributes);
							listColumnSetting.Add(colSetting);
						}
					}
				}
			}
			catch (Exception)
			{
			}

			return listColumnSetting;
		}

		/// <summary>
		/// Always returns an Alarm. Attributes that are missing leave their path empty, and such an
		/// alarm can never be matched by path later.
		/// </summary>
		private Alarm ReadAlarmFromParameter(IParameter alarmParameter)
		{
			var alarm = new Alarm();

			if (alarmParameter != null)
			{
				var alarmOccuredAttrib = alarmParameter.GetAttribute("AlarmOccured");
				var alarmOccuredInGroup1 = alarmParameter.GetAttribute("AlarmOccuredInGroup1");
				var alarmOccuredInGroup2 = alarmParameter.GetAttribute("AlarmOccuredInGroup2");
				var alarmOccuredInGroup3 = alarmParameter.GetAttribute("AlarmOccuredInGroup3");
				var alarmOccuredInGroup4 = alarmParameter.GetAttribute("AlarmOccuredInGroup4");
				var alarmOccuredInGroup5 = alarmParameter.GetAttribute("AlarmOccuredInGroup5");

				alarm.LongLabel = GetAttributeValueString(alarmParameter.GetAttribute("LongLabel"));

				alarm.Active = GetAttributeValueBool(alarmOccuredAttrib);
				alarm.Group1Active = GetAttributeValueBool(alarmOccuredInGroup1);
				alarm.Group2Active = GetAttributeValueBool(alarmOccuredInGroup2);
				alarm.Group3Active = GetAttributeValueBool(alarmOccuredInGroup3);
				alarm.Group4Active = GetAttributeValueBool(alarmOccuredInGroup4);
				alarm.Group5Active = GetAttributeValueBool(alarmOccuredInGroup5);

				if (alarmOccuredInGroup1 != null)
				{
					alarm.Group1AttributePath = BuildFilterKey(alarmOccuredInGroup1.Path);
				}

				if (alarmOccuredInGroup2 != null)
				{
					alarm.Group2AttributePath = BuildFilterKey(alarmOccuredInGroup2.Path);
				}

				if (alarmOccuredInGroup3 != null)
				{
					alarm.Group3AttributePath = BuildFilterKey(alarmOccuredInGroup3.Path);
				}

				if (alarmOccuredInGroup4 != null)
				{
					alarm.Group4AttributePath = BuildFilterKey(alarmOccuredInGroup4.Path);
				}

				if (alarmOccuredInGroup5 != null)
				{
					alarm.Group5AttributePath = BuildFilterKey(alarmOccuredInGroup5.Path);
				}

				// Set the row identifier. This will be used to determine row in the datatable.
				if (alarmOccuredAttrib != null)
				{
					alarm.RowPathIdentifier = BuildFilterKey(alarmOccuredAttrib.Path);
				}
			}

			return alarm;
		}

		/// <summary>
		///     Registers the events for attribute value change.
		/// </summary>
		/// <param name="alarmParameter">The alarm parameter.</param>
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

		/// <summary>
		///     Registers an attribute value AttributeChange event.
		/// </summary>
		/// <param name="valueAttrib">Value attribute</param>
		private void RegisterAttributeValueChangeEvent(IExtendedAttribute valueAttrib)
		{
			if (valueAttrib != null)
			{
				valueAttrib.ValueChanged += NotifyValueChanged;
			}
		}

		/// <summary>
		///     UnRegisters the events for attribute value change.
		/// </summary>
		/// <param name="alarmParameter">The alarm parameter.</param>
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

		/// <summary>
		///     UnRegisters an attribute value AttributeChange event.
		/// </summary>
		/// <param name="valueAttrib">Value attribute</param>
		private void UnRegisterAttributeValueChangeEvent(IExtendedAttribute valueAttrib)
		{
			if (valueAttrib != null)
			{
				valueAttrib.ValueChanged -= NotifyValueChanged;
			}
		}

		/// <summary>
		///     Gets the parameter value attribute.
		/// </summary>
		/// <param name="parameterId">The parameter identifier.</param>
		/// <returns>IAttribute value of specified parameter.</returns>
		private IAttribute ReadValueAttributeFromParameterId(string parameterId)
		{
			var parameter = DeviceModel?.GetConfiguration("RAM")?.GetParameter(parameterId);
			return parameter?.GetAttribute("Value");
		}

		/// <summary>
		///     Reads the AGS value.
		/// </summary>
		/// <returns>The bit values of the AGS parameter</returns>
		private bool[] ReadAgsValue()
		{
			// Six entries: indices 0 to 4 are groups 1 to 5, index 5 is bit 15. A missing AGS
			// attribute gives all false.
			var agsGroupInformation = new bool[6];

			var agsAttrib = ReadValueAttributeFromParameterId("AGS");
			if (agsAttrib != null)
			{
				// Throws if the value text is not a number in the range 0 to 65535.
				var loc = Convert.ToUInt16(agsAttrib.AsString());
				agsGroupInformation = GetAgsBits(loc);
			}

			return agsGroupInformation;
		}

		/// <summary>
		///     Gets the AGS bits.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>The AGS bit values.</returns>
		private bool[] GetAgsBits(ushort value)
		{
			var agsGroupInformation = new bool[6];

			// Example: 0x8005 gives groups 1 and 3 plus bit 15. Bits 5 to 14 are ignored.
			if (value != 0)
			{
				// Bit0
				agsGroupInformation[0] = ((value & 1) == 1);
				// Bit1
				agsGroupInformation[1] = (((value >> 1) & 1) == 1);
				// Bit2
				agsGroupInformation[2] = (((value >> 2) & 1) == 1);
				// Bit3
				agsGroupInformation[3] = (((value >> 3) & 1) == 1);
				// Bit4
				agsGroupInformation[4] = (((value >> 4) & 1) == 1);
				// Bit15
				agsGroupInformation[5] = (((value >> 15) & 1) == 1);
			}

			return agsGroupInformation;
		}

		/// <summary>
		///     This method will be called when the alarm parameter value change event occurs.
		///     If there is a change in the attribute value that is being watched for by the "flat grid",
		///     an HMIEvent needs to be generated to update the "Datasource" of the "flat grid" at the
		///     HMI Presenter level to refresh with the new information.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="attribute">The attribute.</param>
		private void NotifyValueChanged(object sender, IAttribute attribute)
		{
			if (attribute != null)
			{
				var key = BuildFilterKey(attribute.Path);
				var alarm = GetAlarm(attribute.Path);
				// An empty group name means no other group of this alarm is active, which decides
				// whether a row is added or removed.
				var groupName = alarm?.GetGroupName(key);
				var agsBits = ReadAgsValue();
				// Check alarm activation state.
				if (attribute.AsBoolean() == false)
				{
					// Group is false
					if (groupName == string.Empty)
					{
						// Alarm goes inactive after the last group is deactivated
						RemoveAlarm(alarm);
						// The row has already been deleted at this point, so this finds no row to
						// update.
						UpdateDataGrid(alarm, agsBits);
					}

					// Not last group, alarm stays active
					UpdateAlarmsCollection(alarm, key, false);
				}
				else
				{
					// Group is true
					if (groupName == string.Empty)
					{
						//Alarm goes active after at least one group is active
						AddAlarm(alarm, key);
						UpdateDataGrid(alarm, agsBits);
					}
					else
					{
						// Alarm stays active
						UpdateAlarmsCollection(alarm, key, true);
					}
				}
				// A group flag of a shown alarm changed: its group cells follow.
				if (!string.IsNullOrEmpty(groupName))
				{
					UpdateDataGrid(alarm, agsBits);
					NotifyHMIEventOccured(new UiEventMessage[] { new HMIEventMessage(panelId, Reload, AlarmGridSettings.GridData.Copy()) }, false);
				}
			}
		}

		private void AgsAttrOnValueChanged(object sender, IAttribute attribute)
		{
			// If parsing fails the cells keep their old values, but the reload below is still
			// sent.
			if (ushort.TryParse(attribute.AsString(), out var agsValue))
			{
				var agsBits = GetAgsBits(agsValue);
				if (_alarms != null)
				{
					foreach (var alarm in _alarms)
					{
						UpdateDataGrid(alarm, agsBits);
					}
				}
			}

			// Reloads the whole grid, because every visible row may have changed.
			NotifyHMIEventOccured(new UiEventMessage[] { new HMIEventMessage(panelId, Reload, AlarmGridSettings.GridData.Copy()) }, false);
		}

		/// <summary>
		///     Gets the target column value collection.
		/// </summary>
		/// <param name="targetColumns">The target columns.</param>
		/// <param name="columnValue">The column value.</param>
		/// <returns>The target column value collection.</returns>
		private IDictionary<string, string> GetTargetColumnValueCollection(IList<string> targetColumns, bool columnValue)
		{
			IDictionary<string, string> collection = new Dictionary<string, string>();
			foreach (var column in targetColumns)
			{
				collection.Add(column, columnValue.ToString(CultureInfo.InvariantCulture));
			}

			return collection;
		}

		/// <summary>
		///     Updates the data grid.
		/// </summary>
		/// <param name="alarm">The alarm.</param>
		/// <param name="agsBits">The AGS bit values.</param>
		private void UpdateDataGrid(Alarm alarm, bool[] agsBits)
		{
			if (AlarmGridSettings != null && alarm != null)
			{
				var dataView = new DataView(AlarmGridSettings.GridData)
				{
					RowFilter = "Path='" + alarm.RowPathIdentifier + "'"
				};

				if (dataView.Count > 0)
				{
					// Update the value of each group cell depending on the AGS bits
					dataView[0][Properties.Resource.GROUP_1] = alarm.Group1Active && agsBits[0];
					dataView[0][Properties.Resource.GROUP_2] = alarm.Group2Active && agsBits[1];
					dataView[0][Properties.Resource.GROUP_3] = alarm.Group3Active && agsBits[2];
					dataView[0][Properties.Resource.GROUP_4] = alarm.Group4Active && agsBits[3];
					dataView[0][Properties.Resource.GROUP_5] = alarm.Group5Active && agsBits[4];
				}
			}
		}

		/// <summary>
		///     Removes the row of the alarm from the data grid.
		/// </summary>
		/// <param name="alarm">Alarm to remove.</param>
		private void RemoveAlarmFromDataGrid(Alarm alarm)
		{
			if (AlarmGridSettings != null && alarm != null)
			{
				var dataView = new DataView(AlarmGridSettings.GridData)
				{
					RowFilter = "Path='" + alarm.RowPathIdentifier + "'"
				};

				if (dataView.Count > 0)
				{
					dataView[0].Delete();
				}
			}
		}

		/// <summary>
		///     Remove Alarm 
		/// </summary>
		/// <param name="alarm">The Alarm</param>
		private void RemoveAlarm(Alarm alarm)
		{
			RemoveAlarmFromDataGrid(alarm);
			NotifyHMIEventOccured(new UiEventMessage[] { new HMIEventMessage(panelId, Reload, AlarmGridSettings.GridData.Copy()) }, false);
		}

		/// <summary>
		///     Add Alarm
		/// </summary>
		/// <param name="alarm">The Alarm</param>
		/// <param name="attribKey">Key string of the attribute value that changed</param>
		private void AddAlarm(Alarm alarm, string attribKey)
		{
			// Refresh filter with new values
			AlarmGridSettings.Filter.Key = attribKey;
			
			// The target columns are rebuilt each time so they follow the current resource
			// culture.
			AlarmGridSettings.Filter.TargetColumns = new List<string>
						{
							Properties.Resource.GROUP_1,
							Properties.Resource.GROUP_2,
							Properties.Resource.GROUP_3,
							Properties.Resource.GROUP_4,
							Properties.Resource.GROUP_5
						};
			AlarmGridSettings.Filter.Value = GetTargetColumnValueCollection(AlarmGridSettings.Filter.TargetColumns, true);

			AddAlarmToDataGrid(alarm);
			NotifyHMIEventOccured(new UiEventMessage[] { new HMIEventMessage(panelId, Reload, AlarmGridSettings.GridData.Copy()) }, false);
			UpdateAlarmsCollection(alarm, attribKey, true);
		}

		/// <summary>
		///     Updates alarms collection
		/// </summary>
		/// <param name="alarm">The alarm</param>
		/// <param name="path">The key string of the attribute that changed</param>
		/// <param name="value">The new attribute value</param>
		private void UpdateAlarmsCollection(Alarm alarm, string path, bool value)
		{	
			if (alarm != null)
			{
				var key = path;
				if (alarm.RowPathIdentifier == key)
				{
					alarm.Active = value;
				}
				else if (alarm.Group1AttributePath == key)
				{
					alarm.Group1Active = value;
				}
				else if (alarm.Group2AttributePath == key)
				{
					alarm.Group2Active = value;
				}
				else if (alarm.Group3AttributePath == key)
				{
					alarm.Group3Active = value;
				}
				else if (alarm.Group4AttributePath == key)
				{
					alarm.Group4Active = value;
				}
				else if (alarm.Group5AttributePath == key)
				{
					alarm.Group5Active = value;
				}

				var index = -1;
				// It is a reference type, so positively changes the value in the collection.
				if (_alarms != null)
				{
					foreach (var alarmInList in _alarms)
					{
						if (alarmInList != null)
						{
							if (key == alarmInList.RowPathIdentifier || key == alarmInList.Group1AttributePath || key == alarmInList.Group2AttributePath ||
								key == alarmInList.Group3AttributePath || key == alarmInList.Group4AttributePath || key == alarmInList.Group5AttributePath)
							{
								index = _alarms.IndexOf(alarmInList);
								break;
							}
						}
					}

					// If no alarm matches the key, index stays -1 and RemoveAt throws.
					_alarms.RemoveAt(index);
					// Removing and inserting at the same index keeps the order of the list
					// unchanged.
					_alarms.Insert(index, alarm);
				}
			}
		}

		/// <summary>
		///     Gets the alarm.
		/// </summary>
		/// <param name="attributePath">The path of the changed attribute.</param>
		/// <returns>The Alarm that the changed attribute belongs to</returns>
		private Alarm GetAlarm(string attributePath)
		{
			var key = BuildFilterKey(attributePath);
			Alarm alarmToBeSetTrue = null;
			// Find matching alarm and update the value.
			if (_alarms != null)
			{
				foreach (var alarm in _alarms)
				{
					if (alarm != null)
					{
						if (key == alarm.RowPathIdentifier || key == alarm.Group1AttributePath || key == alarm.Group2AttributePath || key == alarm.Group3AttributePath ||
							key == alarm.Group4AttributePath || key == alarm.Group5AttributePath)
						{
							alarmToBeSetTrue = alarm;
							break;
						}
					}
				}
			}

			return alarmToBeSetTrue;
		}

		/// <summary>
		///     Adds the alarm to datagrid.
		/// </summary>
		/// <param name="alarm">The alarm.</param>
		private void AddAlarmToDataGrid(Alarm alarm)
		{
			if (AlarmGridSettings != null && alarm != null)
			{
				var agsBits = ReadAgsValue();
				var newRow = alarm.CreateAlarmRow(agsBits);
				AlarmGridSettings.GridData.Rows.Add(newRow);
			}
		}

		/// <summary>
		///     Sets the image column settings from the attributes defined for the "Columns" configuration.
		/// </summary>
		/// <param name="columnSetting">The column setting.</param>
		/// <param name="columnAttributes">The column attributes.</param>
		private void SetImageColumnAttribute(ImageColumnSetting columnSetting, Dictionary<string, IExtendedAttribute> columnAttributes)
		{
			if (columnAttributes != null)
			{
				// Read each column attribute
				foreach (var attribute in columnAttributes)
				{
					if (attribute.Value != null)
					{
						var key = attribute.Key;
						switch (key)
						{
							// Image file path for a "false" state.
							case StateFalseBmpPathAttributeId:
								columnSetting.StatusFalseImgPath = kernel.GetFullAbsoluteBitmapsPath(attribute.Value.AsString());
								break;
							// Image file path for a "true" state.
							case StateTrueBmpPathAttributeId:
								columnSetting.StatusTrueImgPath = kernel.GetFullAbsoluteBitmapsPath(attribute.Value.AsString());
								break;
							// Image layout style.
							case ImageLayoutAttributeId:
								// A value that cannot be parsed leaves 0, which gives the layout
								// whose enum value is 0.
								int.TryParse(attribute.Value.AsString(), out var result);
								columnSetting.ImageLayout = (ImageLayout)result;
								break;
						}
					}
				}
			}
		}
	}
}
