using System;

namespace GUILibraryInterfaces.DataObjects.ParameterSelection
{
    /// <summary>A parameter the user may add to the selection, with whether it is selected.</summary>
    [Serializable]
    public class SupportedRowData : RowData
    {
        public bool Selected { get; set; }
    }
}
