using System;
using System.Collections.Generic;

namespace FortisSketchViewCommon.QOSInfo
{
    /// <summary>What the Ethernet QoS sketch shows for one control: its value, its choices and its modified state.</summary>
    [Serializable]
    public class QOSInfoObject
    {
        /// <summary>The control, named by its parameter id.</summary>
        public string uiControl;

        /// <summary>The displayed values an enumerated control offers.</summary>
        public List<string> uiValue;

        public string currentValue;

        /// <summary>True when the value differs from its factory setting.</summary>
        public bool modifiedValue;

        /// <summary>True when the sketch edits the drive directly (online).</summary>
        public bool isDirectMode;
    }
}
