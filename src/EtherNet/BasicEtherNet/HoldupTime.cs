/*
 * Declares the two-byte holdup time section, whose header and data positions come from
 * EtherNetConfConstants. All encoding and decoding is inherited unchanged from EtherNetSection.
 */
using ParametersManager.Valorizations.Model;

namespace EtherNet.BasicEtherNet
{
    public class HoldupTime : EtherNetSection
    {
        public HoldupTime(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants) : base(deviceParametersModel, etherNetConfConstants)
        {    
        }

        protected override byte[] Data => _data ?? (_data = new byte[2]);

        protected override ushort HeaderIndex => this.EtherNetConfConstants.HoldupTime_Basic_HeaderIndex;

        protected override ushort DataIndex => this.EtherNetConfConstants.HoldupTime_Basic_DataIndex;
    }
}
