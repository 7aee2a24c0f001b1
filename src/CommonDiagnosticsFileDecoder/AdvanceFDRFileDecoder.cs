namespace CommonDiagnosticsFileDecoder
{
    /// <summary>
    /// Reads error and status text through the parent device's parameter manager, replacing the one
    /// the base constructor took from the brick itself; deviceBrick must not be null here, unlike
    /// in the base.
    /// </summary>
    public class AdvanceFdrFileDecoder : FdrFileDecoder
    {
        #region Constructor
        /// <summary>
        ///     Initializes a new instance of the <see cref="AdvanceFdrFileDecoder"/> class.
        /// </summary>
        /// <param name="fileTemplate">The file template.</param>
        /// <param name="fileData">The file data.</param>
        /// <param name="deviceBrick">The device brick.</param>
        public AdvanceFdrFileDecoder(IFileTemplate fileTemplate, byte[] fileData, RENLAVO.SysDev.Architecture.IDeviceBrick deviceBrick)
            : base(fileTemplate, fileData, deviceBrick)
        {
            //Note: base._parameterManager Can be null
            _parameterManager = deviceBrick.ParentDevice.ParametersManager;
        }
        #endregion
    }
}
