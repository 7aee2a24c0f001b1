namespace ATS48PlusServicesCommon.Utilities
{
    /// <summary>
    /// Container for enums shared by the services.
    /// </summary>
    public class Ats48PlusEnums
    {
        public Ats48PlusEnums() { }

        /// <summary>
        /// each service states for the main device
        /// </summary>
        public enum ServiceState
        {
            Stopped,
            NotStarted = Stopped,
            Started,
            Paused
        }
    }
}
