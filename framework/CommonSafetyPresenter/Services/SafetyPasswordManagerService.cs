using System.Text;
using ArchitectureLayer.Services;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;

namespace CommonSafetyPresenter.Services
{
    /// <summary>
    /// Keeps a safety module's password in its drive's model. Run with "UploadFromDrive" after an
    /// upload has replaced the drive's parameters, it writes the DTM's safety password back into
    /// the model through UpdatePasswordinModel, which each module fills. The drive holds the
    /// password as three words, two characters a word, high byte first.
    /// </summary>
    public abstract class SafetyPasswordManagerService : SynchronousService
    {
        private const string ServiceId = "SafetyPasswordManagerService";
        private const int PasswordWords = 3;

        protected SafetyPasswordManagerService(IDeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
        }

        /// <summary>The password the DTM's safety configuration was made with.</summary>
        protected IAttribute DtmSafetyPasswordAttr { get; set; }

        /// <summary>The DTM's copy of the password the drive holds.</summary>
        protected IAttribute DriveSafetyPasswordAttr { get; set; }

        protected IDeviceBrick GetRootDevice(IDeviceBrick deviceBrick)
        {
            return deviceBrick.GetRootDevice();
        }

        /// <summary>Writes the given password into the model.</summary>
        protected abstract void UpdatePasswordinModel(string dtmPassword);

        protected byte[] GetPasswordAsBytes(string password)
        {
            return password == null ? null : Encoding.ASCII.GetBytes(password);
        }

        /// <summary>The password's bytes as the drive's three words; null when they don't fit.</summary>
        protected ushort[] ParsePasswordData(byte[] passwordData)
        {
            if (passwordData == null || passwordData.Length > PasswordWords * 2)
            {
                return null;
            }
            ushort[] words = new ushort[PasswordWords];
            for (int i = 0; i < passwordData.Length; i++)
            {
                words[i / 2] |= (ushort)(i % 2 == 0 ? passwordData[i] << 8 : passwordData[i]);
            }
            return words;
        }

        /// <summary>
        /// "UploadFromDrive" writes the DTM's password into the model and answers true; with no
        /// password (no safety configuration in the DTM) or another command it answers false.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            string dtmPassword = DtmSafetyPasswordAttr?.AsString();
            if (arguments != null && arguments.Length > 0 && "UploadFromDrive".Equals(arguments[0]) && !string.IsNullOrEmpty(dtmPassword))
            {
                UpdatePasswordinModel(dtmPassword);
                return new object[] { true };
            }
            return new object[] { false };
        }
    }
}
