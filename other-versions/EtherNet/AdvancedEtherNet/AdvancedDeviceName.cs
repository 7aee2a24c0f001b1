/*
 * Adapts the device-name section to an advanced board with a 64-byte buffer and the advanced
 * header and data indexes. The parameter configuration it reads from depends on whether the board
 * is embedded or an option card.
 */
using EtherNet.EtherNet;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;

namespace EtherNet.AdvancedEtherNet
{
    public class AdvancedDeviceName : DeviceName
    {

        #region data

        protected override byte[] Data
        {
            get
            {
                // Allocated on the first read and reused afterwards, so encode and decode on one
                // instance share the buffer.
                if (data == null)
                {
                    data = new byte[64];
                }
                return data;
            }
        }

        protected override ushort HeaderIndex
        {
            get { return EtherNetConfConstants.DeviceName_Advanced_HeaderIndex; }
        }

        protected override ushort DataIndex
        {
            get { return EtherNetConfConstants.DeviceName_Advanced_DataIndex; }
        }

        #endregion // end data

        public AdvancedDeviceName(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants,
            AdvancedBoardType advancedBoardType)
            : base(deviceParametersModel, etherNetConfConstants, advancedBoardType)
        {
        }

        /// <summary>
        /// Embedded boards use "GenericInformationAdvanced" and Option boards use
        /// "GenericInformationOption". Any other board type falls back to the base class's
        /// configuration.
        /// </summary>
        protected override IConfiguration GetConfiguration()
        {
            if (AdvancedBoardType == AdvancedBoardType.Embedded)
            {
                return deviceParametersModel.GetConfiguration("GenericInformationAdvanced");
            }
            if (AdvancedBoardType == AdvancedBoardType.Option)
            {
                return deviceParametersModel.GetConfiguration("GenericInformationOption");
            }
            return base.GetConfiguration();
        }
    }
}
