/*
 * Builds the settings of a warning-group flat grid from a valorization model and returns them on
 * request. LoadConfiguration calls the base loader and then fills the shared AlarmGridSettings
 * field. It reads general settings from the Grid parameter of the GridGeneral configuration and
 * takes column settings from the subclass. It loads grid data only when a root data source id is
 * present, then runs the filter hook. TreatCurrentRequest answers only GetFlatGridSettingsRequest,
 * through the subclass's GetAlarmGridSettings. Most methods catch and discard every exception, so
 * failures show up as null, empty, zero or partly filled results rather than errors.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CommonFmkBusinessLib.FlatGrid;
using GUILibraryInterfaces.DataObjects.FlatGridModel;
using KernelInterfaces.Techno;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using UIMessagesLibrary.UISpecificMessages;

namespace Ats48PlusDrivePanelPresenters.Diagnostics.WarningGroups;

/// <summary>
/// Base business presenter for <see cref="WarningGroup"/>.
/// </summary>
public abstract class BaseWarningGroupGridBusinessPresenter : FlatGridBusinessPresenter
{
    #region protected members

    #region Attributes

    /// <summary>
    /// Null until LoadConfiguration succeeds with a non-null model; each successful call replaces
    /// it with a new instance, which subclasses then read and extend.
    /// </summary>
    protected FlatGridSetting AlarmGridSettings;

    #endregion Attributes

    #endregion protected members

    #region public methods

    /// <inheritdoc />
    public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
    {
        // Stays null for a null request, for any other request type, or when GetAlarmGridSettings
        // throws; the null-forgiving operator only silences the nullable warning.
        UiResponseMessage response = null!;

        try
        {
            if (request != null && request is GetFlatGridSettingsRequest)
            {
                response = GetAlarmGridSettings();
            }
        }
        catch (Exception)
        {
        }

        return response;
    }

    /// <inheritdoc />
    public override void LoadConfiguration(IModel model)
    {
        try
        {
            if (model != null)
            {
                // If building the settings below throws, the object initializer never assigns, so
                // AlarmGridSettings keeps whatever value it had before this call.
                base.LoadConfiguration(model);

                //load general settings from valorizations.
                AlarmGridSettings = new FlatGridSetting
                {
                    GeneralSetting = LoadGeneralSettings(model),
                    ColumnsSettings = LoadColumnSettings(model)
                };

                // GeneralSetting is null when the model lacks the GridGeneral configuration or its
                // Grid parameter; the null-conditional then yields a null id, and data loading is
                // skipped.
                string rootDataSourceId = AlarmGridSettings.GeneralSetting?.OptimizedRootDataSourceId;

                if (!string.IsNullOrEmpty(rootDataSourceId))
                {
                    AlarmGridSettings.GridData = LoadGridData(rootDataSourceId);
                }

                // Runs even when no grid data was loaded, so overrides must tolerate a null
                // GridData.
                UpdateAlarmGridSettingsFilter();
            }
        }
        catch (Exception)
        {
        }
    }

    #endregion public methods

    #region protected methods

    protected abstract UiResponseMessage GetAlarmGridSettings();

    protected abstract string GetFilterKey(string[] subPartsOfPath);

    protected abstract IList<ColumnSetting> LoadColumnSettings(IModel model);

    protected abstract DataTable LoadGridData(string dataSourceId);

    /// <summary>
    /// Worked example: "A|PRM#B|ATB#C" splits on "|PRM#" into ["A", "B|ATB#C"], and the second part
    /// splits on "|ATB#" into ["B", "C"], which goes to GetFilterKey. A path with no non-empty text
    /// before "|PRM#", or with no "|PRM#" at all, gives a single element. Indexing [1] then throws
    /// and the catch returns the empty key. Segments after the second are ignored, and
    /// "B|ATB#C|ATB#D" gives three parts, so the key stays empty.
    /// </summary>
    protected string BuildFilterKey(string path)
    {
        string key = string.Empty;

        try
        {
            if (!string.IsNullOrEmpty(path))
            {
                string[] keyString = path.Split(new[] { "|PRM#" }, StringSplitOptions.RemoveEmptyEntries);

                if (keyString.Length > 0 && keyString[1].Contains("|ATB#"))
                {
                    string[] tempKey = keyString[1].Split(new[] { "|ATB#" }, StringSplitOptions.RemoveEmptyEntries);

                    if (tempKey.Length == 2)
                    {
                        key = GetFilterKey(tempKey);
                    }
                }
            }
        }
        catch (Exception)
        {
        }

        return key;
    }

    /// <summary>
    /// Null-tolerant read: a missing attribute becomes an empty string instead of an exception.
    /// </summary>
    protected string GetAttributeValueString(IExtendedAttribute attrib)
    {
        return attrib == null ? string.Empty : attrib.AsString();
    }

    /// <summary>
    /// A missing attribute counts as false.
    /// </summary>
    protected bool GetAttributeValueBool(IExtendedAttribute attrib)
    {
        return attrib != null && attrib.AsBoolean();
    }

    /// <summary>
    /// Hook called as the last step of LoadConfiguration, after AlarmGridSettings and its data are
    /// set; the base version does nothing.
    /// </summary>
    protected virtual void UpdateAlarmGridSettingsFilter()
    {
    }

    /// <summary>
    /// Create the complete grid data structure in coherence with the column definition.
    /// </summary>
    protected DataTable CreateGridDataStructure(List<ColumnSetting> columnsSettings, string panelName, ColumnDisplayType displayType)
    {
        // Null is returned when columnsSettings is null.
        DataTable dataTable = null;

        try
        {
            if (columnsSettings != null)
            {
                dataTable = new DataTable(panelName);

                // Only Text columns (string) and columns whose display type equals displayType
                // (bool) are added; every other column is left out. The table can therefore have
                // fewer columns than there are settings. Column names are the labels, so a
                // repeated label throws in DataTable and the catch returns the table with the
                // columns added so far.
                columnsSettings.ForEach(cs =>
                {
                    if (cs.ColumnDisplayType == ColumnDisplayType.Text)
                    {
                        dataTable.Columns.Add(new DataColumn(cs.Label, typeof(string)));
                    }
                    else if (cs.ColumnDisplayType == displayType)
                    {
                        dataTable.Columns.Add(new DataColumn(cs.Label, typeof(bool)));
                    }
                });
            }
        }
        catch (Exception)
        {
        }

        return dataTable;
    }

    /// <summary>
    /// Entries with null values are skipped. An exception in any case stops the loop, and
    /// assignments already made to columnSetting remain.
    /// </summary>
    protected void SetColumnAttribute(ColumnSetting columnSetting, Dictionary<string, IExtendedAttribute> columnAttributes)
    {
        try
        {
            if (columnAttributes != null)
            {
                foreach (KeyValuePair<string, IExtendedAttribute> columnAttribute in columnAttributes)
                {
                    if (columnAttribute.Value != null)
                    {
                        switch (columnAttribute.Key)
                        {
                            case WarningGroupsGridElementIdentifiers.LabelAttributeId:
                                columnSetting.Label = columnAttribute.Value.AsString();
                                break;

                            case WarningGroupsGridElementIdentifiers.ColIndexAttributeId:
                                // An unparsable value leaves colIndex at 0, so the column index
                                // becomes 0.
                                int.TryParse(columnAttribute.Value.AsString(), out int colIndex);
                                columnSetting.ColIndex = colIndex;
                                break;

                            case WarningGroupsGridElementIdentifiers.ReadOnlyAttributeId:
                                columnSetting.ReadOnly = columnAttribute.Value.AsBoolean();
                                break;

                            case WarningGroupsGridElementIdentifiers.VisibleAttributeId:
                                columnSetting.Visible = columnAttribute.Value.AsBoolean();
                                break;

                            case WarningGroupsGridElementIdentifiers.ResizableAttributeId:
                                int.TryParse(columnAttribute.Value.AsString(), out int resizable);
                                // The parsed integer is cast to Resizable without a range check;
                                // unparsable text gives 0.
                                columnSetting.Resizeable = (Resizable)resizable;
                                break;

                            case WarningGroupsGridElementIdentifiers.IsSortableAttributeId:
                                columnSetting.IsSortable = columnAttribute.Value.AsBoolean();
                                break;

                            case WarningGroupsGridElementIdentifiers.ColumnDisplayTypeAttributeId:
                            {
                                int columnDisplayType = 0;
                                // The attribute's code string is looked up in its ushort enum
                                // type, and the matched value's string is parsed as the display
                                // type. A value that is not a UInt16EnumAttribute throws on the
                                // cast, which ends processing of the remaining attributes through
                                // the catch.
                                IAttribute enumValueAttribute = (((ParametersManager.Valorizations.Attributes.Enum.UInt16EnumAttribute)columnAttribute.Value).DataType as ParametersManager.Descriptors.DataTypes.Enums.EnumType<ushort>)?.GetValueByCode(columnAttribute.Value.AsString());

                                if (enumValueAttribute != null)
                                {
                                    int.TryParse(enumValueAttribute.AsString(), out columnDisplayType);
                                }
                                // When the data type is not EnumType<ushort>, or the code is not
                                // found, columnDisplayType stays 0.
                                columnSetting.ColumnDisplayType = (ColumnDisplayType)columnDisplayType;
                                break;
                            }

                            // Handle additional attribs
                            default:
                                // Keys not listed above, such as AutoSizeMode or FillWeight, reach
                                // the virtual hook, whose base version ignores them.
                                SetAdditionalColumnAttributes(columnAttribute, columnSetting);
                                break;
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }

    protected virtual void SetAdditionalColumnAttributes(KeyValuePair<string, IExtendedAttribute> columnAttribute, ColumnSetting columnSetting)
    {
    }

    #endregion protected methods

    #region private methods

    /// <summary>
    /// Returns 0 when the value is null, its data type is not EnumType&lt;ushort&gt;, or the parsed
    /// text is not an integer. If GetValueByCode returns null, the exception is not caught here and
    /// reaches the catch in LoadConfiguration.
    /// </summary>
    private int GetParsedEnumValue(IExtendedAttribute value)
    {
        int enumValue = 0;

        if (value?.DataType is ParametersManager.Descriptors.DataTypes.Enums.EnumType<ushort> enumType)
        {
            int.TryParse(enumType.GetValueByCode(value.AsString()).AsString(), out enumValue);
        }

        return enumValue;
    }

    // Method to load general settings from the model
    private GridGeneralSetting LoadGeneralSettings(IModel model)
    {
        // Each step is null-conditional, so a missing configuration, parameter or attribute set
        // yields null rather than throwing.
        Dictionary<String, IExtendedAttribute>? dictionaryOfAttributes = model?.GetConfiguration(WarningGroupsGridElementIdentifiers.GridGeneralConfigId)?.GetParameter(WarningGroupsGridElementIdentifiers.GridParameterId)?.GetAttributes();
        // Stays null when there are no attributes, which makes LoadConfiguration skip loading grid
        // data.
        GridGeneralSetting settings = null;

        if (dictionaryOfAttributes != null)
        {
            settings = new GridGeneralSetting();

            // Keys without a case are silently ignored; ReadOnly uses the same identifier as the
            // column-level ReadOnly attribute.
            foreach (KeyValuePair<string, IExtendedAttribute> attribDictionaryItem in dictionaryOfAttributes)
            {
                if (attribDictionaryItem.Value != null)
                {
                    switch (attribDictionaryItem.Key)
                    {
                        case WarningGroupsGridElementIdentifiers.MultiSelectionAttributeId:
                            settings.MultiSelection = attribDictionaryItem.Value.AsBoolean();
                            break;

                        case WarningGroupsGridElementIdentifiers.SelectionModeAttributeId:
                            int parsedSelectionModeAttributeValue = GetParsedEnumValue(attribDictionaryItem.Value);

                            settings.SelectionMode = parsedSelectionModeAttributeValue;
                            break;

                        case WarningGroupsGridElementIdentifiers.RowHeadersVisibleAttributeId:
                            settings.RowHeadersVisible = attribDictionaryItem.Value.AsBoolean();
                            break;

                        case WarningGroupsGridElementIdentifiers.DefaultBackColorAttributeId:
                            settings.DefaultBackColor = attribDictionaryItem.Value.AsString();
                            break;

                        case WarningGroupsGridElementIdentifiers.DefaultForeColorAttributeId:
                            settings.DefaultForeColor = attribDictionaryItem.Value.AsString();
                            break;

                        case WarningGroupsGridElementIdentifiers.DefaultSelectionBackColorAttributeId:
                            settings.DefaultSelectionBackColor = attribDictionaryItem.Value.AsString();
                            break;

                        case WarningGroupsGridElementIdentifiers.DefaultSelectionForeColorAttributeId:
                            settings.DefaultSelectionForeColor = attribDictionaryItem.Value.AsString();
                            break;

                        case WarningGroupsGridElementIdentifiers.DefaultFontFamilyAttributeId:
                            settings.DefaultFontFamily = attribDictionaryItem.Value.AsString();
                            break;

                        case WarningGroupsGridElementIdentifiers.DefaultFontSizeAttributeId:
                            // Unparsable or out-of-range text gives a font size of 0.
                            ushort.TryParse(attribDictionaryItem.Value.AsString(), out ushort defaultFontSize);
                            settings.DefaultFontSize = defaultFontSize;
                            break;

                        case WarningGroupsGridElementIdentifiers.ColHeaderBackColorAttributeId:
                            settings.ColHeaderBackColor = attribDictionaryItem.Value.AsString();
                            break;

                        case WarningGroupsGridElementIdentifiers.ColHeaderForeColorAttributeId:
                            settings.ColHeaderForeColor = attribDictionaryItem.Value.AsString();
                            break;

                        case WarningGroupsGridElementIdentifiers.ColHeaderFontFamilyAttributeId:
                            settings.ColHeaderFontFamily = attribDictionaryItem.Value.AsString();
                            break;

                        case WarningGroupsGridElementIdentifiers.ColHeaderFontSizeAttributeId:
                            ushort.TryParse(attribDictionaryItem.Value.AsString(), out ushort colHeaderFontSize);

                            settings.ColHeaderFontSize = colHeaderFontSize;
                            break;

                        case WarningGroupsGridElementIdentifiers.ColHeaderFontStyleAttributeId:
                            ushort.TryParse(attribDictionaryItem.Value.AsString(), out ushort fontStyle);
                            // The parsed number is cast to FontStyle unchecked; a failed parse
                            // gives 0.
                            settings.ColHeaderFontStyle = (FontStyle)fontStyle;
                            break;

                        case WarningGroupsGridElementIdentifiers.AlternateBackColorAttributeId:
                            settings.AlternateBackColor = attribDictionaryItem.Value.AsString();
                            break;

                        case WarningGroupsGridElementIdentifiers.OptimizedRootDataSourceAttributeId:
                            // This id drives the LoadGridData call in LoadConfiguration; an empty
                            // or null value means no grid data is loaded.
                            settings.OptimizedRootDataSourceId = attribDictionaryItem.Value.AsString();
                            break;

                        case WarningGroupsGridElementIdentifiers.ReadOnlyAttributeId:
                            settings.ReadOnly = attribDictionaryItem.Value.AsBoolean();
                            break;
                    }
                }
            }
        }

        return settings;
    }

    #endregion private methods
}
