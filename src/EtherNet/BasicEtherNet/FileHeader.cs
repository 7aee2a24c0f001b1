using ParametersManager.Valorizations.Model;

namespace EtherNet.BasicEtherNet
{
    /// <summary>
    /// Header of the basic Ethernet configuration file. It has the advanced header's layout; the
    /// file size and section count it carries are the ones of the stored image, so they are read
    /// from the image before the header is written back with the new CRC.
    /// </summary>
    public class FileHeader : AdvanceEtherNet.AdvancedFileHeader
    {
        public FileHeader(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants)
        {
        }

        public override void EncodeData(ref byte[] datatoEncode)
        {
            uint crc = CheckSum;
            base.DecodeData(ref datatoEncode, CurrentUsecase);
            SetCRC(crc);
            base.EncodeData(ref datatoEncode);
        }
    }
}
