/*
 * Drive log files presenter whose only specific behaviour is turning a raw byte error code into a
 * name from LftParameterEnumValues.
 */
using System;
using AtsBasicServicesCommon;
using AtsBasicServicesCommon.Interfaces;
using AtsBasicServicesCommon.Utilities;
using CommonDtmPresenter.Services;

namespace AtsBasicDtm.ServiceModule.Services
{
    public class AtsBasicDriveLogFilesBusinessPresenter : DriveLogFilesBusinessPresenterV2
    {
        public override bool InitializePresenter(string panelId)
        {
            return base.InitializePresenter(panelId);
        }
        /// <summary>
        /// Parses the byte's decimal text, so byte 3 becomes "3" and yields the name of the member
        /// with value 3; a value with no member still parses and prints as "3".
        /// </summary>
        protected override string GetErrorCode(byte errorCode)
        {
            return Enum.Parse(typeof(AtsBasicParameterEnums.LftParameterEnumValues), errorCode.ToString()).ToString();
        }
    }
}
