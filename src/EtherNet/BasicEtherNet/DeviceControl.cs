/*
 * Declares the two-byte device control section of the basic configuration. It takes its header and
 * data positions from EtherNetConfConstants and leaves all encoding and decoding to the
 * EtherNetSection base.
 */
using ParametersManager.Valorizations.Model;

namespace EtherNet.BasicEtherNet
{
    public class DeviceControl : EtherNetSection
    {
        public DeviceControl(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants) { }

        protected override byte[] Data
        {
            get { return _data ?? (_data = new byte[2]); }
        }

        protected override ushort HeaderIndex
        {
            get { return this.EtherNetConfConstants.DeviceControl_Basic_HeaderIndex; }
        }

        protected override ushort DataIndex
        {
            get { return this.EtherNetConfConstants.DeviceControl_Basic_DataIndex; }
        }
    }
}
