/*
 * Synchronous service that takes a SecureString password as its first argument and re-applies lock
 * or unlock on the drive. It acts only when the freshly read configuration says the drive is
 * locked and the password is valid. The result is always a one-element array holding a bool.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;

using CommonDtmShared.Protection;
using System.Security;

using RENLAVO.SysDev.Architecture;


namespace CommonDtmFunctions.Protection
{
    /// <summary>
    /// service to lock or unlock the locked drive again with the given password
    /// </summary>
    public class RelockDevice : SynchronousService
    {
        private const string SERVICE_ID = "ProtectionRelock";
        private ProtectionManager protectionManager;
        private readonly DeviceBrick deviceBrick;
        /// <summary>
        /// Reused across calls; ReadConfigurationInfo refills it before the state is read.
        /// </summary>
        private ProtectionOptions protectionOptions;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="serviceOwner">service owner</param>
        public RelockDevice(IServiceOwner serviceOwner)
            : base(SERVICE_ID, serviceOwner)
        {
            deviceBrick = (DeviceBrick)serviceOwner;

            protectionManager = new ProtectionManager(deviceBrick);
            protectionOptions = new ProtectionOptions();
        }

        /// <summary>
        /// method to implement the server provided service 
        /// </summary>
        /// <param name="arguments">arguments</param>
        /// <returns>true/false</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            bool retVal = false;
            SecureString password;            
            // A null or empty argument list, or a first argument that is not a SecureString,
            // returns {false} at once without touching the device.
            if (arguments != null && arguments.Length != 0 && arguments[0] is SecureString)
            {
                password = (SecureString)arguments[0];
            }
            else
            {
                return new object[] { false };
            }

            protectionManager.ReadConfigurationInfo(protectionOptions);
            // The Psst value of the configuration just read decides the drive state.
            ProtectionOptions.DriveState state = (ProtectionOptions.DriveState)protectionOptions.Psst;
            
            if (state == ProtectionOptions.DriveState.LOCKED)
            {
                // Password validation takes a plain string, so the secure password is converted
                // first; a drive in any state other than LOCKED ends with {false}.
                if (protectionManager.IsValidPassword(ProtectionUtilities.ToNormalString(password)))
                {
                    retVal = protectionManager.LockUnlockDrive(password);
                }
            }
            return new object[] { retVal };
        }
    }
}
