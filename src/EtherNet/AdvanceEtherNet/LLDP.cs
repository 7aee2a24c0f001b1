#region USING DEIFINITION



#endregion USING DEIFINITION

using ParametersManager.Valorizations.Model;

namespace EtherNet.AdvanceEtherNet
{
    /// <summary>
    /// Only declares a 24-byte data block and its header and data indexes; encoding and decoding
    /// are left to EtherNetSection.
    /// </summary>
    public class LLDP : EtherNetSection
    {
        #region CONSTRUCTOR

        /// <summary>
        /// Parameter constructor
        /// </summary>
        /// <param name="deviceParametersModel"></param>
        /// <param name="etherNetConfConstants"></param>
        public LLDP(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants)
        {
        }

        #endregion CONSTRUCTOR

        #region METHODS

        /// <summary>
        /// Define the Header and the data buffer
        /// </summary>
        protected override byte[] Data
        {
            get
            {
                if (_data == null)
                {
                    // Fixed size of the neighbour-discovery data block.
                    _data = new byte[24];
                }
                return _data;
            }
        }

        /// <summary>
        /// Overriding base class getter property HeaderIndex
        /// </summary>
        protected override ushort HeaderIndex
        {
            get
            {
                return EtherNetConfConstants.LLDP_Advanced_HeaderIndex;
            }
        }

        /// <summary>
        /// Overriding base class getter property Data Index
        /// </summary>
        protected override ushort DataIndex
        {
            get
            {
                return EtherNetConfConstants.LLDP_Advanced_DataIndex;
            }
        }

        #endregion METHODS
    }
}
