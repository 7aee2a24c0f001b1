using System.Collections.Generic;
using System.Xml.Serialization;

namespace CommonDtmShared.PortsAndServices.Models.ProductConfiguration
{
    /// <summary>The communication interfaces listed in the product's ports configuration.</summary>
    public class Interfaces
    {
        [XmlElement("Interface")]
        public List<Interface> Interface { get; set; } = new List<Interface>();
    }
}
