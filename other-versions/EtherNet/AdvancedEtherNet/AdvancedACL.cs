/*
 * Supplies the advanced-board variant of the ACL section. It inherits all ACL behaviour and only
 * fixes a 130-byte buffer and the advanced header and data indexes from EtherNetConfConstants.
 */
using EtherNet.EtherNet;
using ParametersManager.Valorizations.Model;

namespace EtherNet.AdvancedEtherNet
{
    public class AdvancedACL : ACL
    {
        #region data

        protected override byte[] Data
        {
            get
            {
                // Allocated on the first read and then kept, so every later access on this
                // instance works on the same 130 bytes.
                if (data == null)
                {
                    data = new byte[130];
                }
                return data;
            }
        }

        protected override ushort HeaderIndex
        {
            get { return EtherNetConfConstants.ACL_Advanced_HeaderIndex; }
        }

        protected override ushort DataIndex
        {
            get { return EtherNetConfConstants.ACL_Advanced_DataIndex; }
        }

        #endregion // end data

        public AdvancedACL(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants,
            AdvancedBoardType advancedBoardType)
            : base(deviceParametersModel, etherNetConfConstants, advancedBoardType)
        {
        }
    }
}
