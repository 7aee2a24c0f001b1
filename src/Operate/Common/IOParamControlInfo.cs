/*
 * Serializable view data for input/output terminal parameters that adds assignment state and an
 * activation flag to the common parameter info. The bit subclass adds its own activation flag, and
 * the analog subclass adds the analog value as text.
 */
using System;

namespace Operate.Common
{
    /// <summary>
    /// Store input output parameter control information to display in view
    /// </summary>
    [Serializable]
    public class IOParamControlInfo : ParamControlInfo
    {
        public bool Assigned { get; set; }

        public String AssignedParamCode { get; set; }

        public Boolean Activated { get; set; }
    }

    [Serializable]
    public class IOBitParamControlInfo : IOParamControlInfo
    {
        public Boolean Activated { get; set; }
    }

    [Serializable]
    public class IOAnalogParamControlInfo : IOParamControlInfo
    {
        public String AnalogValue { get; set; }
    }
}
