namespace CommonDtmShared.PortsAndServices.Models.ProductConfiguration
{
    /// <summary>A communication interface of the product's ports configuration.</summary>
    public class Interface
    {
    }
}
