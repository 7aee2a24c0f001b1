/*
 * Defines two service kinds, ftp and tftp, with implicit values 0 and 1.
 */
namespace CommonDtmFunctions.OfflineFdrTransfer
{
    public enum CetControlInfoServiceType
    {
        ftp,

        tftp,
    }
}
