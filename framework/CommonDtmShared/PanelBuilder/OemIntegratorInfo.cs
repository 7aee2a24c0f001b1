namespace CommonDtmShared.PanelBuilder
{
    /// <summary>The customer (OEM or integrator) who registered the drive.</summary>
    public class OemIntegratorInfo
    {
        public string City { get; set; }
        public string CustomerName { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string Adress { get; set; }
        public string ZipCode { get; set; }
        public string UId { get; set; }
        public string UniqueCode { get; set; }
    }
}
