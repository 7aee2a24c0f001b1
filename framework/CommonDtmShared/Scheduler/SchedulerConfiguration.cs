using System;

namespace CommonDtmShared.Scheduler
{
    /// <summary>
    /// The scheduler configuration of a device, which each scheduler tab reads into its controls
    /// and writes back; its content is given by the device's scheduler tabs.
    /// </summary>
    [Serializable]
    public class SchedulerConfiguration
    {
    }
}
