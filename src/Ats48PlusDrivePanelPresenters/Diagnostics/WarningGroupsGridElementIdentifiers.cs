namespace Ats48PlusDrivePanelPresenters.Diagnostics
{
    /// <summary>
    /// Warning groups grid identifiers used in the valorizations.
    /// </summary>
    public static class WarningGroupsGridElementIdentifiers
    {
        //Grid Generale settings identifiers

        /// <summary>
        /// Grid general config identifier.
        /// </summary>
        public const string GridGeneralConfigId = "GridGeneral";

        /// <summary>
        /// Grid parameter identifier.
        /// </summary>
        public const string GridParameterId = "Grid";

        /// <summary>
        /// Multi selection attribute identifier.
        /// </summary>
        public const string MultiSelectionAttributeId = "MultiSelection";

        /// <summary>
        /// Selection mode attribute identifier.
        /// </summary>
        public const string SelectionModeAttributeId = "SelectionMode";

        /// <summary>
        /// Row headers visible attribute identifier.
        /// </summary>
        public const string RowHeadersVisibleAttributeId = "RowHeadersVisible";

        /// <summary>
        /// Default back color attribute identifier.
        /// </summary>
        public const string DefaultBackColorAttributeId = "DefaultBackColor";

        /// <summary>
        /// Default fore color attribute identifier.
        /// </summary>
        public const string DefaultForeColorAttributeId = "DefaultForeColor";

        /// <summary>
        /// Default selection back color attribute identifier.
        /// </summary>
        public const string DefaultSelectionBackColorAttributeId = "DefaultSelectionBackColor";

        /// <summary>
        /// Default selection fore color attribute identifier.
        /// </summary>
        public const string DefaultSelectionForeColorAttributeId = "DefaultSelectionForeColor";

        /// <summary>
        /// Default font family attribute identifier.
        /// </summary>
        public const string DefaultFontFamilyAttributeId = "DefaultFontFamily";

        /// <summary>
        /// Default font size attribute identifier.
        /// </summary>
        public const string DefaultFontSizeAttributeId = "DefaultFontSize";

        /// <summary>
        /// Column header back color attribute identifier.
        /// </summary>
        public const string ColHeaderBackColorAttributeId = "ColHeaderBackColor";

        /// <summary>
        /// Column header fore color attribute identifier.
        /// </summary>
        public const string ColHeaderForeColorAttributeId = "ColHeaderForeColor";

        /// <summary>
        /// Column header font family attribute identifier.
        /// </summary>
        public const string ColHeaderFontFamilyAttributeId = "ColHeaderFontFamily";

        /// <summary>
        /// Column header font size attribute identifier.
        /// </summary>
        public const string ColHeaderFontSizeAttributeId = "ColHeaderFontSize";

        /// <summary>
        /// Column header font style attribute identifier.
        /// </summary>
        public const string ColHeaderFontStyleAttributeId = "ColHeaderFontStyle";

        /// <summary>
        /// Alternate back color attribute identifier.
        /// </summary>
        public const string AlternateBackColorAttributeId = "AlternateBackColor";

        /// <summary>
        /// Optimized root data source attribute identifier.
        /// </summary>
        public const string OptimizedRootDataSourceAttributeId = "OptimizedRootDataSourceId";

        //Column identifiers

        /// <summary>
        /// Columns config identifier.
        /// </summary>
        public const string ColumnsConfigId = "Columns";

        /// <summary>
        /// Label attribute identifier.
        /// </summary>
        public const string LabelAttributeId = "Label";

        /// <summary>
        /// Column index attribute identifier.
        /// </summary>
        public const string ColIndexAttributeId = "ColIndex";

        /// <summary>
        /// Read-only attribute identifier.
        /// </summary>
        public const string ReadOnlyAttributeId = "ReadOnly";

        /// <summary>
        /// Visible attribute identifier.
        /// </summary>
        public const string VisibleAttributeId = "Visible";

        /// <summary>
        /// Resizable attribute identifier.
        /// </summary>
        public const string ResizableAttributeId = "Resizable";

        /// <summary>
        /// Column display type attribute identifier.
        /// </summary>
        public const string ColumnDisplayTypeAttributeId = "ColumnDisplayType";

        /// <summary>
        /// Is sortable attribute identifier.
        /// </summary>
        public const string IsSortableAttributeId = "IsSortable";

        /// <summary>
        /// Auto size attribute identifier.
        /// </summary>
        public const string AutoSizeAttributeId = "AutoSizeMode";

        /// <summary>
        /// Fill weight attribute identifier.
        /// </summary>
        public const string FillWeightAttributeId = "FillWeight";

        /// <summary>
        /// Path parameter identifier.
        /// </summary>
        public const string PathParameterId = "Path";

        /// <summary>
        /// Mnemo parameter identifier.
        /// </summary>
        public const string MnemoParameterId = "Mnemo";
    }
}
