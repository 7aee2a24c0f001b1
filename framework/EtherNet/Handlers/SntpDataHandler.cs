using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;

namespace EtherNet.Handlers
{
    /// <summary>
    /// Packs and unpacks the SNTP fields that the basic and advanced SNTP sections share: the
    /// control word, the daylight saving start and end, and the user set time. Their layout is the
    /// one of the advanced SNTP section, whose encoders and decoders it runs.
    /// </summary>
    public class SntpDataHandler : AdvancedEtherNet.AdvancedSNTP
    {
        public SntpDataHandler(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants)
        {
        }

        public new void EncodeControlData(ref byte[] control, IConfiguration sntpConfiguration)
        {
            base.EncodeControlData(ref control, sntpConfiguration);
        }

        public void EncodeStartOfDst(ref byte[] startOfDst, IConfiguration sntpConfiguration)
        {
            EncodeStartOfDST(ref startOfDst, sntpConfiguration);
        }

        public void EncodeEndOfDst(ref byte[] endOfDst, IConfiguration sntpConfiguration)
        {
            EncodeEndOfDST(ref endOfDst, sntpConfiguration);
        }

        public new void EncodeUserSetTime(ref byte[] userSetTime, IConfiguration sntpConfiguration)
        {
            base.EncodeUserSetTime(ref userSetTime, sntpConfiguration);
        }

        /// <summary>
        /// Decoded first by the sections; the use case it records decides for the decoders after it
        /// whether values are written or only compared.
        /// </summary>
        public new void DecodeControlData(ref byte[] control, IConfiguration sntpConfiguration, string currentUsecase)
        {
            CurrentUsecase = currentUsecase;
            base.DecodeControlData(ref control, sntpConfiguration, currentUsecase);
        }

        public void DecodeStartOfDst(ref byte[] startOfDst, IConfiguration sntpConfiguration)
        {
            DecodeStartOfDST(ref startOfDst, sntpConfiguration);
        }

        public void DecodeEndOfDst(ref byte[] endOfDst, IConfiguration sntpConfiguration)
        {
            DecodeEndOfDST(ref endOfDst, sntpConfiguration);
        }

        public new void DecodeUserSetTime(ref byte[] userSetTime, IConfiguration sntpConfiguration)
        {
            base.DecodeUserSetTime(ref userSetTime, sntpConfiguration);
        }
    }
}
