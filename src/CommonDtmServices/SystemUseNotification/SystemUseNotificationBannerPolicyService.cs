/*
 * Reads and writes the header and body text of the device's system-use notification banner.
 * DoExecute dispatches on a request-type string in arguments[0]. "GetContentForBannerPolicy"
 * returns a SystemUseNotificationDataModel with both texts and their response codes.
 * "SetContentForBannerPolicy" sends the data model in arguments[1] and returns the header and body
 * security codes. Both operations call the internal SecureConnectManagerService, header first,
 * request the body only after a usable header reply, and run only when the owning device brick has
 * a protocol manager.
 */
using static QuaveFen.ModbusSecurityManager;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using System;
using Tools.CyberSecurity;


namespace CommonDtmServices.SystemUseNotification
{

    /// <summary>
    /// The SystemUseNotificationBannerPolicyService class
    /// </summary>
    public class SystemUseNotificationBannerPolicyService : SynchronousService
    {
        private const string ServiceId = "SystemUseNotificationBannerPolicyService";
        private const string SecureConnectManagerServiceId = "SecureConnectManagerService";
        private const string SetContentOfHeaderForBannerPolicyId = "SetContentOfHeaderForBannerPolicy";
        private const string SetContentOfBodyForBannerPolicyId = "SetContentOfBodyForBannerPolicy";
        private const string GetContentOfHeaderForBannerPolicyId = "GetContentOfHeaderForBannerPolicy";
        private const string GetContentOfBodyForBannerPolicyId = "GetContentOfBodyForBannerPolicy";

        /// <summary>
        /// Null when the owner is not an IDeviceBrick, in which case both operations skip every
        /// service call.
        /// </summary>
        private readonly IDeviceBrick _ownerDeviceBrick;


        /// <inheritdoc />
        /// <summary>
        /// This method is used to Initialize
        /// the SystemUseNotificationBannerPolicyService
        /// object.
        /// </summary>
        public SystemUseNotificationBannerPolicyService(IServiceOwner serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            _ownerDeviceBrick = serviceOwner as IDeviceBrick;
        }


        /// <inheritdoc />
        /// <summary>
        /// Executes the SystemUseNotificationBannerPolicyService
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns>Status of execution</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            object[] returnedArguments = null;
            try
            {
                if (arguments != null && arguments.Length >= 1)
                {
                    // A non-string, null or empty request type, like an unknown one, leaves the
                    // result null.
                    var requestType = arguments[0] as string;
                    if (!string.IsNullOrEmpty(requestType))
                    {
                        switch (requestType)
                        {
                            case "GetContentForBannerPolicy":
                                returnedArguments = new object[] { GetContentForBannerPolicy() };
                                break;
                            case "SetContentForBannerPolicy":
                                // This reads index 1, so a call holding only the request type
                                // throws there and the catch returns null.
                                if (arguments.Length >= 1)
                                {
                                    var dataModel = arguments[1] as SystemUseNotificationDataModel;
                                    if (dataModel != null)
                                    {
                                        var status = SetContentForBannerPolicy(dataModel);
                                        // SetContentForBannerPolicy always returns two codes, so
                                        // this copies { headerCode, bodyCode } to the caller.
                                        if (status != null && status.Length >= 2)
                                            returnedArguments = new object[] { status[0], status[1] };
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return returnedArguments;
        }

        /// <summary>
        /// Returns { headerCode, bodyCode }; each stays MODBUS_CODE_DRIVE_SEND_ERROR unless a code
        /// is received for it.
        /// </summary>
        private object[] SetContentForBannerPolicy(SystemUseNotificationDataModel serviceDataModel)
        {
            var securityHeader = E_SECURITY_CODE.MODBUS_CODE_DRIVE_SEND_ERROR;
            var securityBody = E_SECURITY_CODE.MODBUS_CODE_DRIVE_SEND_ERROR;
            if (_ownerDeviceBrick?.ProtocolsManager != null)
            {
                //Set content of Header for Banner Policy
                var returnedArguments = kernel?.ServicesManager?.ExecuteInternalService(SecureConnectManagerServiceId, new object[] { SetContentOfHeaderForBannerPolicyId, serviceDataModel });
                if (returnedArguments != null)
                {
                    //set status to security Header
                    if (returnedArguments?.Length != 0 && returnedArguments[0] is E_SECURITY_CODE)
                    {
                        // The body is sent whenever the header reply carries a code, even a
                        // failure code; e.g. header INVALID_REPLY and body OK give {
                        // INVALID_REPLY, OK }. With no header code the body is not sent and both
                        // remain DRIVE_SEND_ERROR.
                        securityHeader = (E_SECURITY_CODE)returnedArguments[0];

                        //Set content of Body for Banner Policy
                        var returnedBodyArguments = kernel?.ServicesManager?.ExecuteInternalService(SecureConnectManagerServiceId, new object[] { SetContentOfBodyForBannerPolicyId, serviceDataModel });
                        if (returnedBodyArguments != null)
                        {
                            //set status to security body
                            if (returnedBodyArguments?.Length != 0 && returnedBodyArguments[0] is E_SECURITY_CODE)
                                securityBody = (E_SECURITY_CODE)returnedBodyArguments[0];
                        }
                    }
                }
            }
            return new object[] { securityHeader, securityBody };
        }


        /// <summary>
        /// Always returns a model. Without a protocol manager it stays as constructed; otherwise
        /// content and the HeaderAPIResponse and BodyAPIResponse strings are set as far as the
        /// replies allow.
        /// </summary>
        private SystemUseNotificationDataModel GetContentForBannerPolicy()
        {
            var serviceDataModel = new SystemUseNotificationDataModel();
            if (_ownerDeviceBrick?.ProtocolsManager != null)
            {
                //Get content of Header for Banner Policy
                var returnedArguments = kernel?.ServicesManager?.ExecuteInternalService(SecureConnectManagerServiceId, new object[] { GetContentOfHeaderForBannerPolicyId });
                // Header success requires MODBUS_CODE_OK as the first element, with the header
                // text at index 1.
                if (returnedArguments != null && returnedArguments.Length >= 1 && E_SECURITY_CODE.MODBUS_CODE_OK.Equals(returnedArguments[0]))
                    {
                    serviceDataModel.BannerPolicyHeaderContent = returnedArguments[1] as string;
                    serviceDataModel.HeaderAPIResponse = E_SECURITY_CODE.MODBUS_CODE_OK.ToString();
                    //Get content of Body for Banner Policy
                    var returnedBodyArguments = kernel?.ServicesManager?.ExecuteInternalService(SecureConnectManagerServiceId, new object[] { GetContentOfBodyForBannerPolicyId });
                    // The body reply uses the same { code, text } layout; only an OK code returns
                    // the fully filled model.
                    if (returnedBodyArguments != null && returnedBodyArguments.Length != 0 && returnedBodyArguments[0].Equals(E_SECURITY_CODE.MODBUS_CODE_OK))
                    {
                        serviceDataModel.BodyAPIResponse = E_SECURITY_CODE.MODBUS_CODE_OK.ToString();
                        serviceDataModel.BannerPolicyBodyContent = returnedBodyArguments[1] as string;
                        return serviceDataModel;
                    }

                    //Failing case
                    serviceDataModel.BannerPolicyHeaderContent = string.Empty;
                    // The header content has just been cleared, while HeaderAPIResponse stays
                    // "MODBUS_CODE_OK". Without a body code the header's code is used, which is OK
                    // here and matches no case below, so BodyAPIResponse is left unset.
                    var securityCodeBody = returnedBodyArguments != null && returnedBodyArguments.Length != 0 && returnedBodyArguments[0] is E_SECURITY_CODE
                        ? (E_SECURITY_CODE)returnedBodyArguments[0]
                        : (E_SECURITY_CODE)returnedArguments[0];
                    // Only these three codes are written to BodyAPIResponse; any other code leaves
                    // it unchanged.
                    switch (securityCodeBody)
                    {
                        case E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY:
                            serviceDataModel.BodyAPIResponse = E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY.ToString();
                            break;
                        case E_SECURITY_CODE.MODBUS_CODE_DRIVE_SEND_ERROR:
                            serviceDataModel.BodyAPIResponse = E_SECURITY_CODE.MODBUS_CODE_DRIVE_SEND_ERROR.ToString();
                            break;
                        case E_SECURITY_CODE.MODBUS_CODE_DEFAULT_BANNER:
                            serviceDataModel.BodyAPIResponse = E_SECURITY_CODE.MODBUS_CODE_DEFAULT_BANNER.ToString();
                            break;
                    }
                }
                else
                {
                    //Failing case
                    serviceDataModel.BannerPolicyHeaderContent = string.Empty;
                    // Also reached with a null or empty reply or a non-code first element, which
                    // are reported as a send error.
                    var securityCodeHeader = returnedArguments != null && returnedArguments.Length != 0 && returnedArguments[0] is E_SECURITY_CODE
                        ? (E_SECURITY_CODE)returnedArguments[0]
                        : E_SECURITY_CODE.MODBUS_CODE_DRIVE_SEND_ERROR;
                    // As for the body, only these three codes set HeaderAPIResponse. The body is
                    // never requested on this path, so BodyAPIResponse stays unset.
                    switch (securityCodeHeader)
                    {
                        case E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY:
                            serviceDataModel.HeaderAPIResponse = E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY.ToString();
                            break;
                        case E_SECURITY_CODE.MODBUS_CODE_DRIVE_SEND_ERROR:
                            serviceDataModel.HeaderAPIResponse = E_SECURITY_CODE.MODBUS_CODE_DRIVE_SEND_ERROR.ToString();
                            break;
                        case E_SECURITY_CODE.MODBUS_CODE_DEFAULT_BANNER:
                            serviceDataModel.HeaderAPIResponse = E_SECURITY_CODE.MODBUS_CODE_DEFAULT_BANNER.ToString();
                            break;
                    }
                }
            }
            return serviceDataModel;
        }
    }
}
