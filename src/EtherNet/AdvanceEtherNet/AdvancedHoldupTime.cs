/*
 * Sizes a two-byte section and places it at the holdup-time header and data indices. Encoding and
 * decoding are inherited unchanged, so this class only chooses the buffer size and its position.
 */
using ParametersManager.Valorizations.Model;

namespace EtherNet.AdvanceEtherNet
{
    public class AdvancedHoldupTime : EtherNetSection
    {
        public AdvancedHoldupTime(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants) : base(deviceParametersModel, etherNetConfConstants)
        {
        }

        protected override byte[] Data {
            get { return _data ?? (_data = new byte[2]); }
        }//2

        protected override ushort HeaderIndex { get { return EtherNetConfConstants.HoldupTime_Advanced_HeaderIndex; } }
        protected override ushort DataIndex { get { return EtherNetConfConstants.HoldupTime_Advanced_DataIndex; } }
    }
}
