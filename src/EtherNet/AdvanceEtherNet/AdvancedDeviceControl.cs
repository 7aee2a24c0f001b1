namespace EtherNet.AdvanceEtherNet
{
    using ParametersManager.Valorizations.Model;

    /// <summary>
    /// This class handle the Advanced Device Control data
    /// </summary>
    public class AdvancedDeviceControl : EtherNetSection
    {
        /// <summary>
        /// Initializes new instance of AdvancedDeviceControl
        /// </summary>
        /// <param name="deviceParametersModel">Model to which this instance belongs</param>
        /// <param name="etherNetConfConstants">EtherNet Configuration constants</param>
        public AdvancedDeviceControl(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants)
        {
        }

        /// <summary>
        /// Gets Data
        /// </summary>
        protected override byte[] Data
        {
            get
            {
                if (this._data == null)
                {
                    // The section is two bytes long and is created once, then reused for later
                    // encodes and decodes.
                    this._data = new byte[2];
                }

                return this._data;
            }
        }

        /// <summary>
        /// Gets header index
        /// </summary>
        protected override ushort HeaderIndex
        {
            get { return this.EtherNetConfConstants.DeviceControl_Advanced_HeaderIndex; }
        }

        /// <summary>
        /// Gets data index
        /// </summary>
        protected override ushort DataIndex
        {
            get { return this.EtherNetConfConstants.DeviceControl_Advanced_DataIndex; }
        }
    }
}
