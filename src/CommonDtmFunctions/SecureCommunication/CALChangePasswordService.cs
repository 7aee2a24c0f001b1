using ArchitectureLayer.Architecture;
using RENLAVO.SysDev.Architecture;
using ArchitectureLayer.SecureCommunication;

namespace CommonDtmFunctions.SecureCommunication
{
    /// <summary>
    /// class to change web server password
    /// </summary>
    public class CALChangePasswordService : FunctionService
    {
        private const string ServiceId = "CALChangePasswordService";
        private const string FunctionalModelId = "CALChangePasswordService";

        private readonly IDeviceBrick _systemDevice;

        /// <summary>
        /// constructs a/an <see cref="CALChangePasswordService"/> object
        /// </summary>
        /// <param name="serviceOwner">owner context</param>
        public CALChangePasswordService(IArchitectureElement serviceOwner)
            : base(ServiceId, FunctionalModelId, serviceOwner)
        {
            IDeviceBrick deviceBrick = serviceOwner as IDeviceBrick;
            // A null or non-IDeviceBrick owner gives a null root. ExecuteFunction then returns
            // false.
            _systemDevice = GetRootDevice(deviceBrick);            
        }                

        /// <summary>
        ///  gets the IDeviceBrick object
        /// </summary>
        /// <param name="deviceBrick">devicebrick</param>
        /// <returns>rootdevice</returns>
        private IDeviceBrick GetRootDevice(IDeviceBrick deviceBrick)
        {
            IDeviceBrick retVal = deviceBrick;

            // Walks up until there is no parent or the device is its own parent, which stops an
            // endless loop. A parent that is not an IDeviceBrick ends the walk with null.
            while ((retVal != null) && (retVal.ParentDevice != null) && (retVal.ParentDevice != retVal))
            {
                retVal = retVal.ParentDevice as IDeviceBrick;
            }

            return retVal;
        }

        /// <summary>
        /// executes the function.
        /// </summary>
        /// <returns>if change password succeeds, returns true else false</returns>
        protected override bool ExecuteFunction()
        {
            bool bRetVal = false;
            if (_systemDevice != null)
            {
                if (_systemDevice.SynchronousServiceExists("SecureConnectManagerService")) //check the service exists 
                {
                    // The policy is fetched first because it is stored on the login credential
                    // info before the card-specific change runs. This way the dialog can apply the
                    // rules.
                    object[] secureUserPolicy = _systemDevice.ExecuteSynchronousDeviceService("SecureConnectManagerService", "GetSecureUserPolicy");
                    if (secureUserPolicy != null && secureUserPolicy.Length > 0)
                    {
                        Tools.CyberSecurity.CredentialRules credentialPolicy = secureUserPolicy[0] as Tools.CyberSecurity.CredentialRules;//get the credential rule from SSL util
                        if (credentialPolicy != null)
                        {                            
                            // default(SlotId) selects the entry for the default slot. The
                            // null-conditional gives null when the credential collection is not
                            // registered.
                            LoginCredentialInfo loginCredentialInfo = kernel.ElementsProvider.GetElement<LoginCredentialInfoCollection>("CALLoginCredentials")?.GetLoginCredentialInfo(default(SlotId));
                            if (loginCredentialInfo != null)
                            {
                                loginCredentialInfo.LoginCredentialRules = credentialPolicy;//update the GUI with the credential rule
                                if (_systemDevice.SynchronousServiceExists("CALPasswordChangeService"))//check the service exists 
                                {
                                    object[] returnSuccess = _systemDevice.ExecuteSynchronousDeviceService("CALPasswordChangeService", true);//call the card specific change password function
                                    if (returnSuccess != null && returnSuccess.Length > 0)
                                    {
                                        // The cast throws if the first returned element is not a
                                        // bool.
                                        bRetVal = (bool)returnSuccess[0];
                                    }
                                }
                            }

                        }
                    }
                }
            }            
            // Stays false whenever a service, the policy, the credential entry or the result is
            // missing.
            return bRetVal;

        }
    }
}
