/*
 * Names the IP-mode parameter and the object read for device Ethernet settings.
 */
namespace CommonDtmServices.BaseTransferService.Ethernet
{
    public class EthernetIdentificationInfo
    {
        public string IpMode { get; set; }
        public ushort IdentificationObject { get; set; }
    }
}
