using System;
using System.Collections.Generic;

namespace GUILibraryInterfaces.DataObjects.FlatGridModel
{
    /// <summary>
    /// Which rows of a flat grid a change concerns: those whose FilterColumn holds Key, with the
    /// values their TargetColumns take (column label to value).
    /// </summary>
    [Serializable]
    public class RowFilter
    {
        public string FilterColumn { get; set; }

        public IList<string> TargetColumns { get; set; }

        public string Key { get; set; }

        public IDictionary<string, string> Value { get; set; }
    }
}
