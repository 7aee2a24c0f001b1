/*
 * Adapts the inherited FDR section by selecting the "AdvanceFDRConfiguration" configuration and
 * supplying "AutomaticSynchroCycle" as the parameter name BaseFdr asks for. It also sizes the
 * buffer at 132 bytes at the advanced FDR header and data indices; encoding and decoding are
 * inherited unchanged.
 */
using EtherNet.BaseEthernet;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;

namespace EtherNet.AdvanceEtherNet
{
    public class AdvancedFDR : BaseFdr
    {
        public AdvancedFDR(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants) : base(deviceParametersModel, etherNetConfConstants)
        {
        }

        protected override IConfiguration GetConfiguration()
        {
            return deviceParametersModel.GetConfiguration("AdvanceFDRConfiguration");
        }

        protected override string GetAutomaticSynchroCycleParameterName()
        {
            return "AutomaticSynchroCycle";
        }

        protected override byte[] Data { get { return _data ?? (_data = new byte[132]); } }//132

        protected override ushort HeaderIndex { get { return EtherNetConfConstants.FDR_Advanced_HeaderIndex; } }
        protected override ushort DataIndex { get { return EtherNetConfConstants.FDR_Advanced_DataIndex; } }
    }
}
