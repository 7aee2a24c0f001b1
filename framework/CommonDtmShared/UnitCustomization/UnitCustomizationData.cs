using System;
using System.Collections.Generic;

namespace CommonDtmShared.UnitCustomization
{
    /// <summary>One unit setting of the unit customization dialog: the parameter, its possible and chosen units.</summary>
    [Serializable]
    public class UnitCustomizationData
    {
        /// <summary>The parameter id the dialog's control shows.</summary>
        public string UiControl { get; set; }

        /// <summary>The displayed values the parameter can take.</summary>
        public List<string> UiValue { get; set; }

        public string SelectedValue { get; set; }

        /// <summary>The displayed factory value, null when the parameter has none.</summary>
        public string DefaultValue { get; set; }

        public bool ReadOnly { get; set; }
    }
}
