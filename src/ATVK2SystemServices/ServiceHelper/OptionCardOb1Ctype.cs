using AtvK2DtmConstants;

namespace ATVK2SystemServices.ServiceHelper
{
    /// <summary>
    /// The option card in slot 1 as the drive's O1CT parameter names it: none, the basic
    /// EtherNet/IP - Modbus TCP card or the advanced BACnet/IP - Modbus TCP card.
    /// </summary>
    public enum OptionCardOb1Ctype : ushort
    {
        No = 0,
        BasicCard = OptionBoardConstants.ObEtherNetEipMbTcp,
        AdvancedCard = OptionBoardConstants.ObBACnetIPMbTcp
    }
}
