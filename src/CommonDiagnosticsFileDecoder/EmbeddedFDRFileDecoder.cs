using RENLAVO.SysDev.Architecture;

namespace CommonDiagnosticsFileDecoder
{
    /// <summary>
    /// Same decoding as the base, but reads error and status text from the FDR0 and FDS0 parameters
    /// instead of FDR1 and FDS1.
    /// </summary>
    public class EmbeddedFdrFileDecoder : FdrFileDecoder
    {
        #region Constructor
        /// <summary>
        ///     Initializes a new instance of the <see cref="EmbeddedFdrFileDecoder"/> class.
        /// </summary>
        /// <param name="fileTemplate">The file template.</param>
        /// <param name="fileData">The file data.</param>
        /// <param name="deviceBrick">The device brick.</param>
        public EmbeddedFdrFileDecoder(IFileTemplate fileTemplate, byte[] fileData, IDeviceBrick deviceBrick)
            : base(fileTemplate, fileData, deviceBrick)
        {
        }
        #endregion

        #region Protected Attribute

        /// <summary>
        /// Gets the FDR path.
        /// </summary>
        protected override string FDRPath => "MDL#DeviceParameters|CFG#RAM|PRM#FDR0|ATB#Value";

        /// <summary>
        /// Gets the FDS path.
        /// </summary>
        protected override string FDSPath => "MDL#DeviceParameters|CFG#RAM|PRM#FDS0|ATB#Value";
        #endregion
    }
}
