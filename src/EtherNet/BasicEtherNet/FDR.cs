/*
 * Basic-profile FDR section. BaseFdr does the encoding and decoding; this subclass names the
 * BasicFDRConfiguration configuration and its AutomaticSynchroCycle parameter, sizes the buffer at
 * 132 bytes and takes its header and data positions from EtherNetConfConstants.
 */
using EtherNet.BaseEthernet;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;

namespace EtherNet.BasicEtherNet
{
    public class FDR : BaseFdr
    {
        public FDR(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants) : base(deviceParametersModel, etherNetConfConstants)
        {
        }

        protected override IConfiguration GetConfiguration()
        {
            return this.deviceParametersModel.GetConfiguration("BasicFDRConfiguration");
        }

        protected override string GetAutomaticSynchroCycleParameterName()
        {
            return "AutomaticSynchroCycle";
        }

        protected override byte[] Data => _data ?? (_data = new byte[132]);

        protected override ushort HeaderIndex => this.EtherNetConfConstants.FDR_Basic_HeaderIndex;

        protected override ushort DataIndex => this.EtherNetConfConstants.FDR_Basic_DataIndex;
    }
}
