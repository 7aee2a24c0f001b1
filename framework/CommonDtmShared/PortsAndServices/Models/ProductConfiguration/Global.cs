using System.Collections.Generic;
using System.Xml.Serialization;
using Tools.CyberSecurity;

namespace CommonDtmShared.PortsAndServices.Models.ProductConfiguration
{
    /// <summary>
    /// The product-wide services of the ports configuration: the file that lists them, the model
    /// of the channel that carries them, and their live state once read from the drive.
    /// </summary>
    public class Global
    {
        public string Name { get; set; }

        public string ModelId { get; set; }

        public ServicesFile Services { get; set; }

        [XmlIgnore]
        public List<ServiceDataModel> GlobalDataModel { get; set; }
    }
}
