namespace CommonDtmShared.PortsAndServices.Models.ProductConfiguration
{
    /// <summary>A communication interface of the product's ports configuration.</summary>
    public class Interface
    {
        public string Name { get; set; }

        /// <summary>The model of the drive channel that carries the interface.</summary>
        public string ModelId { get; set; }

        public ServicesFile Services { get; set; }

        /// <summary>The interface's services as the drive reports them, once read.</summary>
        [System.Xml.Serialization.XmlIgnore]
        public System.Collections.Generic.List<Tools.CyberSecurity.ServiceDataModel> InterfaceDataModel { get; set; }
    }
}
