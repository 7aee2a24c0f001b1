using System;

namespace ScopeGUI.Architecture.ScopeModel
{
    /// <summary>A scope file written for another device than this scope's.</summary>
    public class DeviceMismatchException : Exception
    {
        public DeviceMismatchException(string dtmId, string usedDevices)
            : base(dtmId + " (" + usedDevices + ")")
        {
        }
    }
}
