using System.Collections.Generic;
using System.Xml.Serialization;

namespace CommonDtmShared.PortsAndServices.Models.InterfaceConfiguration
{
    /// <summary>The services file of an interface, as read from the drive: one entry per service.</summary>
    public class Services
    {
        [XmlElement("Service")]
        public List<ServiceEntry> Service { get; set; } = new List<ServiceEntry>();
    }
}
