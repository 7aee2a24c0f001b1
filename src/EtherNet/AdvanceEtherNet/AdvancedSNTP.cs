/*
 * Adapts the SNTP encoding inherited from BaseSNTP to the advanced section by supplying its
 * 144-byte buffer, its header and data indices and the SNTPAdvanced configuration.
 */
using EtherNet.BaseEthernet;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;

namespace EtherNet.AdvanceEtherNet
{
    public class AdvancedSNTP : BaseSNTP
    {
        public AdvancedSNTP(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants) : base(deviceParametersModel, etherNetConfConstants)
        {
        }

        /// <summary>
        /// Allocated on first use and kept for later encode and decode calls.
        /// </summary>
        protected override byte[] Data => _data ?? (_data = new byte[144]);

        protected override ushort HeaderIndex => EtherNetConfConstants.SNTP_Advanced_HeaderIndex;

        protected override ushort DataIndex => EtherNetConfConstants.SNTP_Advanced_DataIndex;

        protected override IConfiguration GetConfiguration()
        {
            return deviceParametersModel.GetConfiguration("SNTPAdvanced");
        }
    }
}
