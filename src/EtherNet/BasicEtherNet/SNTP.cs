namespace EtherNet.BasicEtherNet
{
    using System;
    using ParametersManager.Valorizations.Configurations;
    using ParametersManager.Valorizations.Model;

    /// <summary>
    /// Represents the SNTP handling for the Ethernet Configuration.
    /// </summary>
    public class SNTP : EtherNet.BaseEthernet.BaseSNTP
    {
        /// <summary>
        /// Initializes a new instance of the SNTP class.
        /// </summary>
        /// <param name="deviceParametersModel">Reference to the Device Parameters Model. </param>
        /// <param name="etherNetConfConstants">Reference to the Ethernet Configuration Constants.</param>
        public SNTP(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants)
        {
        }

        #region IDevice Section Overriden Methods

        /// <summary>
        /// Gets Ethernet SNTP section data
        /// </summary>
        protected override byte[] Data
        {
            get
            {
                // A 144-byte section; the encode and decode logic comes from the base class, and
                // only the buffer size, indices and configuration name are set here.
                return this._data ?? (this._data = new byte[144]);
            }
        }

        /// <summary>
        /// Gets Header Index of SNTP section
        /// </summary>
        protected override ushort HeaderIndex
        {
            get
            {
                return this.EtherNetConfConstants.SNTP_Basic_HeaderIndex;
            }
        }

        /// <summary>
        /// Gets Data Index of SNTP section
        /// </summary>
        protected override ushort DataIndex
        {
            get
            {
                return this.EtherNetConfConstants.SNTP_Basic_DataIndex;
            }
        }
        #endregion

        /// <summary>
        /// Gets the SNTP Configuration from the device parameters model.
        /// </summary>
        /// <returns>Returns <c>ValorisationModel</c> Configuration of the SNTP.</returns>
        protected override IConfiguration GetConfiguration()
        {
            // The model configuration is looked up by the name "SNTP".
            return this.deviceParametersModel.GetConfiguration("SNTP");
        }
    }
}
