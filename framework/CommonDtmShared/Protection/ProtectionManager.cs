using System;
using System.Security;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmShared.Protection
{
    /// <summary>
    /// The password protection of a drive, through the device brick it is made for. The drive's
    /// protection words (PSST, ULR, DLR, CGTY) and its password code (COD) are parameters of the
    /// RAM configuration; UpdateLockingStatus reads them from the drive at their Modbus addresses,
    /// and the lock and unlock go to the drive as a LockUnlock request inside a session.
    /// </summary>
    public class ProtectionManager
    {
        private const string RamParameterPath = "MDL#DeviceParameters|CFG#RAM|PRM#{0}|ATB#{1}";
        private const string ReadParamsNonConsService = "ReadParamsNonCons";
        private const string PasswordParameter = "COD";
        private static readonly string[] LockingParameters = { "PSST", "ULR", "DLR", "CGTY", PasswordParameter };

        /// <summary>The longest password the drive holds.</summary>
        private const int MaximumPasswordLength = 6;

        private readonly DeviceBrick deviceBrick;

        public ProtectionManager(DeviceBrick deviceBrick)
        {
            this.deviceBrick = deviceBrick;
        }

        /// <summary>
        /// Fills the options with the protection words the device holds. A word the device does
        /// not hold is read as unknown: state and upload right 3, download right 4, CGTY 0.
        /// </summary>
        public void ReadConfigurationInfo(ProtectionOptions protectionOptions)
        {
            protectionOptions.Psst = ReadWord("PSST", 3);
            protectionOptions.Ulr = ReadWord("ULR", 3);
            protectionOptions.Dlr = ReadWord("DLR", 4);
            protectionOptions.Cgty = ReadWord("CGTY", 0);
        }

        /// <summary>
        /// Reads the protection words and the password code from the drive into the device's
        /// parameters, in one request. Nothing is read while the link is in timeout; a word the
        /// drive refuses keeps its value.
        /// </summary>
        public void UpdateLockingStatus()
        {
            var protocols = deviceBrick?.ProtocolsManager;
            if (protocols == null || protocols.IsInTimeout())
            {
                return;
            }
            var values = new IAttribute[LockingParameters.Length];
            var addresses = new object[LockingParameters.Length];
            int count = 0;
            foreach (string parameter in LockingParameters)
            {
                IAttribute value = GetAttribute(parameter, "Value");
                IAttribute address = GetAttribute(parameter, "mbAddress");
                if (value != null && address != null)
                {
                    values[count] = value;
                    addresses[count++] = Convert.ToUInt16(address.AsString());
                }
            }
            if (count == 0)
            {
                return;
            }
            Array.Resize(ref addresses, count);
            object[] result = protocols.ExecuteCommunicationService(ReadParamsNonConsService, addresses);
            if (result != null && result.Length == 2 && result[0] is bool && (bool)result[0] && result[1] is ReadParamResult[] read)
            {
                for (int index = 0; index < count && index < read.Length; index++)
                {
                    if (read[index].result == eReadWriteParam.OK)
                    {
                        values[index].ChangeFromString(this, read[index].value.ToString(), true);
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the protection status that the device's data sources show, as the drive
        /// holds it (UpdateLockingStatus): called when the synchronization with the drive changes.
        /// </summary>
        public void UpdateDataSourceStatus()
        {
            UpdateLockingStatus();
        }

        /// <summary>The drive's password code as the device holds it; empty when it holds none or 0.</summary>
        public SecureString ReadPassword()
        {
            string code = GetAttribute(PasswordParameter, "Value")?.AsString();
            return ProtectionUtilities.ToSecureString(string.IsNullOrEmpty(code) || code == "0" ? string.Empty : code);
        }

        /// <summary>
        /// True when the entry, of 1 to 6 characters, is the drive's password; a drive without a
        /// password matches no entry.
        /// </summary>
        public bool IsValidPassword(string password)
        {
            if (string.IsNullOrEmpty(password) || password.Length > MaximumPasswordLength)
            {
                return false;
            }
            string drivePassword = ProtectionUtilities.ToNormalString(ReadPassword());
            return drivePassword.Length != 0 && drivePassword == password;
        }

        /// <summary>
        /// Sends the password to the drive to lock or unlock it, inside a session that is opened
        /// for it and closed after; false when the session does not open or the drive refuses.
        /// </summary>
        public bool LockUnlockDrive(SecureString password)
        {
            var protocols = deviceBrick?.ProtocolsManager;
            if (protocols == null)
            {
                return false;
            }
            object[] session = protocols.ExecuteCommunicationService("OpenSession", null);
            if (session == null || session.Length == 0 || !(session[0] is bool) || !(bool)session[0])
            {
                return false;
            }
            object[] result = protocols.ExecuteCommunicationService("LockUnlock", ProtectionUtilities.ToNormalString(password));
            protocols.ExecuteCommunicationService("CloseSession", null);
            return result != null && result.Length > 0 && result[0] is bool && (bool)result[0];
        }

        private short ReadWord(string parameter, short unknown)
        {
            short value;
            return short.TryParse(GetAttribute(parameter, "Value")?.AsString(), out value) ? value : unknown;
        }

        private IAttribute GetAttribute(string parameter, string attribute)
        {
            return deviceBrick?.ParametersManager?.GetAttribute(string.Format(RamParameterPath, parameter, attribute));
        }
    }
}
