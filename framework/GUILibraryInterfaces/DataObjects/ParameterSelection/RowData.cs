using System;

namespace GUILibraryInterfaces.DataObjects.ParameterSelection
{
    /// <summary>One parameter row of the parameter selection dialog.</summary>
    [Serializable]
    public class RowData
    {
        public string Code { get; set; }

        public string LongLabel { get; set; }

        public string BitLength { get; set; }

        /// <summary>The parameter's Modbus address.</summary>
        public string Address { get; set; }
    }
}
