namespace CommonDtmShared.PortsAndServices.Models.UserInterfaceDataTransfer
{
    /// <summary>A port or service row of the ports and services screen: its name, indent level and status.</summary>
    public class PortAndServiceDataModel
    {
        public string Name { get; set; }

        /// <summary>The indent level of the row under its parent port.</summary>
        public int TabulationCount { get; set; }

        /// <summary>Whether the service is enabled.</summary>
        public bool Status { get; set; }

        /// <summary>A locked service cannot be switched by the user.</summary>
        public bool IsServiceLocked { get; set; }

        public bool IsStaticService { get; set; }
    }
}
