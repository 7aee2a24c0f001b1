namespace EtherNet.BasicEtherNet
{
    using System;
    using ParametersManager.Valorizations.Model;

    /// <summary>
    /// Represents the Protocol Options handling for the Ethernet Configuration.
    /// </summary>
    public class ProtcolOptions : EtherNetSection
    {
        /// <summary>
        /// Initializes a new instance of the ProtocolOptions class.
        /// </summary>
        /// <param name="deviceParametersModel">Reference to the Device Parameters Model. </param>
        /// <param name="etherNetConfConstants">Reference to the Ethernet Configuration Constants.</param>
        public ProtcolOptions(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants)
        {
        }

        #region IDevice Section Overriden Methods

        /// <summary>
        /// Gets Ethernet Protocol Options section data
        /// </summary>
        protected override byte[] Data
        {
            get
            {
                // A fixed 2-byte buffer, allocated once and reused.
                return this._data ?? (this._data = new byte[2]);
            }
        }

        /// <summary>
        /// Gets Header Index of Protocol Options section
        /// </summary>
        protected override ushort HeaderIndex
        {
            get
            {
                return this.EtherNetConfConstants.ProtocolOption_Basic_HeaderIndex;
            }
        }

        /// <summary>
        /// Gets Data Index of Protocol Options section
        /// </summary>
        protected override ushort DataIndex
        {
            get
            {
                return this.EtherNetConfConstants.ProtocolOption_Basic_DataIndex;
            }
        }

        #endregion
    }
}
