using System;

namespace GUILibraryInterfaces.DataObjects.ParameterSelection
{
    /// <summary>One column of the parameter selection grid: header, display type, parameter attribute shown, width.</summary>
    [Serializable]
    public class ColumnData
    {
        public string Label { get; set; }

        public string DataType { get; set; }

        public string MappedPMAttribute { get; set; }

        public string ColumnWidth { get; set; }
    }
}
