namespace AtsBasicDtmServices.Fault
{
    using AtsBasicServicesCommon.Utilities;
    using CommonDtmServices.Fault;
    using RENLAVO.SysDev.Architecture;

    public class AtsBasicFaultContextDataService : FaultContextDataService
    {
        #region Constructor
        #region Public Constructors
        /// <summary>
        ///   Initializes a new instance of the <see cref="AtsBasicFaultContextDataService" /> class.
        /// </summary>
        /// <param name="deviceBrick">current device Brick.</param>
        public AtsBasicFaultContextDataService(IDeviceBrick deviceBrick) : base(deviceBrick)
        {
        }
        #endregion Public Constructors
        #endregion

        #region Protected Method
      

        /// <summary>
        ///   Gets the current fault value.
        /// </summary>
        /// <param name="currentFault">The current fault byte.</param>
        /// <returns>Current Fault value.</returns>
        protected override object GetCurrentFaultValue(byte currentFault)
        {
            // Plain cast: a byte with no named enum member stays as its numeric value.
            return (AtsBasicParameterEnums.LftParameterEnumValues)currentFault;
        }

        /// <summary>
        /// Same cast for the HMIS status byte, into its own enum.
        /// </summary>
        protected override object GetHMISCode(byte hmisStatus)
        {
            return (AtsBasicParameterEnums.HmisParameterEnumValues)hmisStatus;
        }
        #endregion Protected Method
    }
}
