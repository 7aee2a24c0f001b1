/*
 * Adapts the DNS section to an advanced board with a fixed 82-byte buffer and the advanced header
 * and data indexes. It also picks the configuration to read from by board type, falling back to
 * the base lookup.
 */
using EtherNet.EtherNet;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;

namespace EtherNet.AdvancedEtherNet
{
    public class AdvancedDNS : DNS
    {

        #region data

        protected override byte[] Data
        {
            get
            {
                // Created once on the first access; the same array is returned from then on.
                if (data == null)
                {
                    data = new byte[82];
                }
                return data;
            }
        }

        protected override ushort HeaderIndex
        {
            get { return EtherNetConfConstants.DNS_Advanced_HeaderIndex; }
        }

        protected override ushort DataIndex
        {
            get { return EtherNetConfConstants.DNS_Advanced_DataIndex; }
        }

        #endregion // end data

        public AdvancedDNS(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants,
            AdvancedBoardType advancedBoardType)
            : base(deviceParametersModel, etherNetConfConstants, advancedBoardType)
        {
        }

        /// <summary>
        /// Embedded boards read the "AdvanceDNS" configuration and Option boards read "OptionDNS".
        /// Any other board type gets whatever the base DNS lookup returns.
        /// </summary>
        protected override IConfiguration GetConfiguration()
        {
            if (AdvancedBoardType == AdvancedBoardType.Embedded)
            {
                return deviceParametersModel.GetConfiguration("AdvanceDNS");
            }
            if (AdvancedBoardType == AdvancedBoardType.Option)
            {
                return deviceParametersModel.GetConfiguration("OptionDNS");
            }
            return base.GetConfiguration();
        }
    }
}
