/*
 * Defines a two-byte device-control section for the advanced board, addressed through the
 * DeviceControl_Advanced header and data indexes. Encoding, decoding and validation all come from
 * EtherNetSection.
 */
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace EtherNet.AdvancedEtherNet
{
    public class DeviceControl : EtherNetSection
    {

        protected override byte[] Data
        {
            get
            {
                if (data == null)
                {
                    // Allocated once on the first read and kept for the life of the instance.
                    data = new byte[2];
                }
                return data;
            }
        }

        protected override ushort HeaderIndex
        {
            get { return EtherNetConfConstants.DeviceControl_Advanced_HeaderIndex; }
        }

        protected override ushort DataIndex
        {
            get { return EtherNetConfConstants.DeviceControl_Advanced_DataIndex; }
        }

        public DeviceControl(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants,
            AdvancedBoardType advancedBoardType)
            : base(deviceParametersModel, etherNetConfConstants, advancedBoardType)
        {
        }

    }
}
