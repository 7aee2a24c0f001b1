namespace CommonDtmShared.PortsAndServices.Models.ProductConfiguration
{
    /// <summary>The file, on the drive, that lists the services of an interface or of the product.</summary>
    public class ServicesFile
    {
        public string Filename { get; set; }
    }
}
