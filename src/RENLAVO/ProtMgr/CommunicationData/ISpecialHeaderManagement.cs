/*
 * Contract to wrap a byte frame in a parent header and unwrap it.
 */
namespace RENLAVO.ProtMgr.CommunicationData
{
    public interface ISpecialHeaderManagement
    {
        byte[] EncapsulateInParentHeaderFrame(byte[] frameToEncapsulate);
        byte[] DecapsulateInParentHeaderFrame(byte[] frameToDecapsulate);
    }
}
