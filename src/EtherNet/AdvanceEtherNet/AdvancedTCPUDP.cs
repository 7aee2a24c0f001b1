/*
 * Defines the advanced TCPUDP section as a 34-byte buffer with its header and data indices. It
 * adds no encoding or decoding of its own, so it relies entirely on the EtherNetSection base
 * behaviour.
 */
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;

namespace EtherNet.AdvanceEtherNet
{
    public class AdvancedTCPUDP : EtherNetSection
    {
        #region Constructor

        public AdvancedTCPUDP(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants) :
            base(deviceParametersModel, etherNetConfConstants)
        {

        }

        #endregion

        #region Abstract Method Implementation

        protected override byte[] Data
        {
            // Allocated on first use and reused for later calls.
            get { return _data ?? (_data = new byte[34]); }
        }

        protected override ushort HeaderIndex
        {
            get { return EtherNetConfConstants.TCPUDP_Advanced_HeaderIndex; }
        }

        protected override ushort DataIndex
        {
            get { return EtherNetConfConstants.TCPUDP_Advanced_DataIndex; }
        }
        #endregion

    }
}
