namespace CommonDtmShared.PortsAndServices.Models.InterfaceConfiguration
{
    /// <summary>A service of an interface's services file (an element "Service"); its live state is read from the drive.</summary>
    public class ServiceEntry
    {
    }
}
