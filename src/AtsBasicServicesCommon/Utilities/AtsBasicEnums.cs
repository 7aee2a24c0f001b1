namespace AtsBasicServicesCommon.Utilities
{
    /// <summary>
    /// Class belonging to enum of ATS Basic.
    /// </summary>
    public class AtsBasicEnums
    {
        /// <summary>
        /// Stopped is pinned to 0, so a default ServiceState reads as Stopped.
        /// </summary>
        public enum ServiceState
        {
            Stopped=0,
            None = Stopped, Idle = Stopped, // Other names of Stopped (Idle: 135's monitoring grid launcher).
            Started,
            Paused
        }
    }
}
