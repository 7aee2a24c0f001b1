namespace CommonDtmShared.PortsAndServices.Models.ProductConfiguration
{
    /// <summary>
    /// The product's ports configuration, the root of the master file (ProductCfg.xml) that the
    /// port manager service reads into this type.
    /// </summary>
    public class Configuration
    {
        public Interfaces Interfaces { get; set; }

        public Global Global { get; set; }
    }
}
