/*
 * String ids that LoadGeneralSettings, LoadColumnSettings, ReadAlarmFromParameter and
 * UpdateParamModel use to find configurations, parameters and attributes in grid layout and device
 * models.
 */
namespace ValdaDor.Diagnostics
{
    public class GridElementIdentifiers
    {
        /// <summary>
        /// LoadGeneralSettings reads the attributes of the "Grid" parameter inside the
        /// "GridGeneral" configuration.
        /// </summary>
        public const string GridGeneralConfigId = "GridGeneral";
        public const string GridParameterId = "Grid";

        /// <summary>
        /// Attribute keys matched one by one in LoadGeneralSettings; keys it does not test for are
        /// ignored there.
        /// </summary>
        public const string MultiSelectionAttributeId = "MultiSelection";
        public const string SelectionModeAttributeId = "SelectionMode";
        public const string RowHeadersVisibleAttributeId = "RowHeadersVisible";

        public const string DefaultBackColorAttributeId = "DefaultBackColor";
        public const string DefaultForeColorAttributeId = "DefaultForeColor";
        public const string DefaultSelectionBackColorAttributeId = "DefaultSelectionBackColor";
        public const string DefaultSelectionForeColorAttributeId = "DefaultSelectionForeColor";
        public const string DefaultFontFamilyAttributeId = "DefaultFontFamily";
        public const string DefaultFontSizeAttributeId = "DefaultFontSize";
        public const string ColHeaderBackColorAttributeId = "ColHeaderBackColor";
        public const string ColHeaderForeColorAttributeId = "ColHeaderForeColor";
        public const string ColHeaderFontFamilyAttributeId = "ColHeaderFontFamily";
        public const string ColHeaderFontSizeAttributeId = "ColHeaderFontSize";
        public const string ColHeaderFontStyleAttributeId = "ColHeaderFontStyle";
        public const string AlternateBackColorAttributeId = "AlternateBackColor";

        /// <summary>
        /// Its value names the device model configuration whose parameters become grid rows, both
        /// at load time and when UpdateParamModel writes back.
        /// </summary>
        public const string OptimizedRootDataSourceAttributeId = "OptimizedRootDataSourceId";

        public const string HandleContextMenuAttributeId = "HandleContextMenu";
        public const string HandleEnterKeyAttributeId = "HandleEnterKey";
        public const string HandleDeleteKeyAttributeId = "HandleDeleteKey";
        public const string DeleteActionAttributeId = "DeleteAction";

        /// <summary>
        /// Configuration in the layout model whose parameters each describe one grid column.
        /// </summary>
        public const string ColumnsConfigId = "Columns";
        /// <summary>
        /// Attribute key for the grid-wide read-only flag read by LoadGeneralSettings.
        /// </summary>
        public const string ReadOnlyAttribute = "ReadOnly";

        /// <summary>
        /// Column parameter ids for a fault grid.
        /// </summary>
        public class FaultColumnNames
        {
            public const string CodeParameterId = "Code";
            public const string FaultNameParameterId = "FaultName";
            public const string StatusParameterId = "Status";
            public const string CauseParameterId = "Cause";
            public const string RemedyParameterId = "Remedy";
            public const string PathParameterId = "Path";
        }

        /// <summary>
        /// Column parameter ids for an alarm grid with five group columns.
        /// </summary>
        public class AlarmColumnNames
        {
            public const string CodeParameterId = "Code";
            public const string AlarmNameParameterId = "AlarmName";
            public const string Group1ParameterId = "Group1";
            public const string Group2ParameterId = "Group2";
            public const string Group3ParameterId = "Group3";
            public const string Group4ParameterId = "Group4";
            public const string Group5ParameterId = "Group5";
            public const string PathParameterId = "Path";
        }

        /// <summary>
        /// Per-parameter attribute ids. ReadAlarmFromParameter reads the five group flags and
        /// UpdateParamModel writes them back; LongLabelAttribId has the same value as the
        /// "LongLabel" key the presenter uses.
        /// </summary>
        public class AlarmAttributes
        {
            public const string AlarmOccuredAttribId = "AlarmOccured";
            public const string LongLabelAttribId = "LongLabel";
            public const string AlarmOccuredInGroup1AttrbId = "AlarmOccuredInGroup1";
            public const string AlarmOccuredInGroup2AttrbId = "AlarmOccuredInGroup2";
            public const string AlarmOccuredInGroup3AttrbId = "AlarmOccuredInGroup3";
            public const string AlarmOccuredInGroup4AttrbId = "AlarmOccuredInGroup4";
            public const string AlarmOccuredInGroup5AttrbId = "AlarmOccuredInGroup5";
        }
    }
}
