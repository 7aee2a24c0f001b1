using System;

namespace FortisSketchViewCommon.QOSInfo
{
    /// <summary>Tells the Ethernet QoS sketch that a control's modified state changed.</summary>
    [Serializable]
    public class ModifiedValueControlInfo
    {
        /// <summary>The control whose value changed.</summary>
        public string uiControl;

        /// <summary>True when the value differs from its factory setting.</summary>
        public bool modifiedValue;

        /// <summary>True when the sketch edits the drive directly (online).</summary>
        public bool isDirectMode;
    }
}
