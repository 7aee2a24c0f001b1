using System;

namespace CommonDtmShared.Scheduler
{
    /// <summary>One exception period of the scheduler, as the exception control last saved it.</summary>
    [Serializable]
    public class SchedulerException
    {
    }
}
