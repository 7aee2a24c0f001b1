/*
 * Adapts the FDR V2 section to an advanced board with a 132-byte buffer and the advanced FDR
 * header and data indexes. It swaps in the FDR configuration that matches the board type and
 * inherits every other behaviour from FDRV2.
 */
using EtherNet.EtherNet;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace EtherNet.AdvancedEtherNet
{
    public class AdvancedFDRV2 : FDRV2
    {
        #region data
        protected override byte[] Data
        {
            get
            {
                // Lazily created once per instance; later reads return the same 132-byte array.
                if (data == null)
                {
                    data = new byte[132];
                }
                return data;
            }
        }

        protected override ushort HeaderIndex
        {
            get { return EtherNetConfConstants.FDR_Advanced_HeaderIndex; }
        }

        protected override ushort DataIndex
        {
            get { return EtherNetConfConstants.FDR_Advanced_DataIndex; }
        }

        #endregion // end data

        public AdvancedFDRV2(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants,
            AdvancedBoardType advancedBoardType)
            : base(deviceParametersModel, etherNetConfConstants, advancedBoardType)
        {
        }

        /// <summary>
        /// Embedded boards read "AdvanceFDRConfiguration" and Option boards read "FDROption". Other
        /// board types keep the base FDR configuration.
        /// </summary>
        protected override IConfiguration GetConfiguration()
        {
            if (AdvancedBoardType == AdvancedBoardType.Embedded)
            {
                return deviceParametersModel.GetConfiguration("AdvanceFDRConfiguration");
            }
            if (AdvancedBoardType == AdvancedBoardType.Option)
            {
                return deviceParametersModel.GetConfiguration("FDROption");
            }
            return base.GetConfiguration();
        }

    }
}
