namespace AtsOptimumDtm.ServiceModule.Services
{
    using System;
    using static AtsOptimumServicesCommon.ParameterEnums;
    using CommonDtmPresenter.Services;

    /// <summary>
    /// business logic for drive log files
    /// </summary>
    /// <seealso cref="CommonDtmPresenter.Services.DriveLogFilesBusinessPresenterV2" />
    public class AtsOptimumDriveLogFilesBusinessPresenter : DriveLogFilesBusinessPresenterV2
    {
        /// <summary>
        /// Initializes the presenter.
        /// </summary>
        /// <returns></returns>
        public override bool InitializePresenter(string panelId)
        {
            return base.InitializePresenter(panelId);
        }

        /// <summary>
        /// Gets the error code symbol.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <returns>
        /// an error code symbol
        /// </returns>
        protected override string GetErrorCode(byte errorCode)
        {
            // Enum.Parse on the decimal text also accepts values with no named member, whose
            // ToString then returns the number itself.
            return Enum.Parse(typeof(LftParameterEnumValues), errorCode.ToString()).ToString();
        }
    }
}
