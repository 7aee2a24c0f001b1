namespace EtherNet.BasicEtherNet
{
    using ParametersManager.Valorizations.Model;

    /// <summary>
    /// This class handles TCPUDP data
    /// </summary>
    public class TCPUDP : EtherNetSection
    {
        /// <summary>
        /// Creates a instance of TCPUDP  
        /// </summary>
        /// <param name="deviceParametersModel">Model to which this instance belongs</param>
        /// <param name="etherNetConfConstants">EtherNet Configuration constants</param>
        public TCPUDP(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants)
        {
        }

        /// <summary>
        /// Gets Data
        /// </summary>                
        protected override byte[] Data
        {
            // The section is 34 bytes. No encode or decode override is shown here, so the base
            // class handles these bytes as they are.
            get { return this._data ?? (this._data = new byte[34]); }
        }

        /// <summary>
        /// Gets header index 
        /// </summary>
        protected override ushort HeaderIndex
        {
            get { return this.EtherNetConfConstants.TCPUDP_Basic_HeaderIndex; }
        }

        /// <summary>
        /// Gets data index
        /// </summary>
        protected override ushort DataIndex
        {
            get { return this.EtherNetConfConstants.TCPUDP_Basic_DataIndex; }
        }
    }
}
