using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;
using BriraTix.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using ArchitectureLayer.Services;

namespace BriraTix.HelpFileService
{
    /// <summary>
    /// Checks a help file's SHA-256 hash against the known keys. It shows an error dialog when the
    /// file is missing or does not match.
    /// </summary>
    public class FortisHelpFileServices : SynchronousService
    {
        /// <summary>
        /// Service Id.
        /// </summary>
        private const string serviceId = "ValidateHelpFileService";

        /// <summary>
        /// The device brick.
        /// </summary>
        private readonly IDeviceBrick _deviceBrick;

        /// <summary>
        /// The system-device brick.
        /// </summary>
        private readonly SystemDeviceBrick _systemDeviceBrick;

        /// <summary>
        ///     Programming guide error message ,check is pop-up or not.
        /// </summary>
        private bool programmingGuideErrorDisplayed;

        private const string FortisProgGuideFileName = @"ATV9xxprog";

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FortisHelpFileServices"/> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public FortisHelpFileServices(IDeviceBrick serviceOwner)
            : base(serviceId, serviceOwner)
        {
            // Cast to DeviceBrick, so an owner of another IDeviceBrick type leaves both bricks
            // null.
            _deviceBrick = serviceOwner as DeviceBrick;

            if (_deviceBrick != null)
            {
                _systemDeviceBrick = GetRootDevice(_deviceBrick) as SystemDeviceBrick;
            }
        }

        #endregion Constructor

        #region Private Methods

        /// <summary>
        /// Walks up to the topmost parent. The self-parent check stops a loop on a device that is
        /// its own parent.
        /// </summary>
        private IDeviceBrick GetRootDevice(IDeviceBrick deviceBrick)
        {
            var returnDevice = deviceBrick;
            while (returnDevice.ParentDevice != null && returnDevice.ParentDevice != returnDevice)
            {
                returnDevice = returnDevice.ParentDevice;
            }

            return returnDevice;
        }

        #endregion Private Methods

        #region Protected Methods

        /// <summary>
        /// Executes the service
        /// </summary>
        /// <param name="arguments"><para>The filePath</para></param>
        /// <returns><para>True if the arguments are valid and file is available on the machine</para></returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            bool? isValid = null;
            string helpFile = null;

            // Throws when arguments is empty. A non-string first argument makes helpFile null,
            // which ValidateChecksum reports as null (missing).
            if (arguments[0] != null)
            {
                helpFile = arguments[0] as string;
                isValid = ValidateChecksum(helpFile, FortisChecksumManager.FortisChecksumManager.PossibleCHMHashKeys);
            }

            // After a programming guide error, the next call returns null without checking again,
            // then clears the flag. So only every other call is suppressed.
            if (programmingGuideErrorDisplayed)
            {
                programmingGuideErrorDisplayed = false;
                return new object[] { null };
            }

            // null means the path is empty or the file is absent. false means the file exists but
            // its hash matches no key.
            if (isValid == null || isValid == false)
            {
                MsgConf msgConf = new MsgConf()
                {
                    defaultResultButton = MsgBt.eOK,
                    buttonsList = MsgStyle.eOKCancel,
                    iconType = MsgIco.eError,
                    title = Resources.Message_Title_HelpFile
                };

                string displayMessage = Resources.HELP_FILE_NOT_EXIST;

                if (isValid == null) displayMessage = Resources.HELP_FILE_NOT_EXIST;
                if (isValid == false) displayMessage = Resources.HELP_FILE_NOT_VALID;

                // Throws when the system device brick could not be resolved in the constructor.
                _systemDeviceBrick.functionManager.DisplayMessageDialogBox(msgConf, new List<string> { displayMessage });

                // A plain substring match on the path against the programming guide file name.
                if (helpFile != null && helpFile.Contains(FortisProgGuideFileName))
                {
                    programmingGuideErrorDisplayed = true;
                }
              
            }

            return new object[] { isValid };
        }

        /// <summary>
        /// Validates the given file with the hash key.
        /// </summary>
        /// <param name="dllPath">The absolute file name</param>
        /// <param name="dKeys">The hash key</param>
        /// <returns>true if file is valid else false</returns>
        public static bool? ValidateChecksum(string dllPath, IEnumerable<byte[]> dKeys)
        {
            // Returns null for a missing file, true when the hash matches any key, and otherwise
            // false. Keys are compared byte-for-byte against the 32-byte SHA-256 digest.
            bool? isValid = false;
            if (!string.IsNullOrEmpty(dllPath) && File.Exists(dllPath))
            {
                using (SHA256 mySHA256 = SHA256.Create())
                {
                    using (FileStream filestream = File.OpenRead(dllPath))
                    {
                        byte[] hashValue = mySHA256.ComputeHash(filestream);
                        foreach (var key in dKeys)
                        {
                            if (SequenceEqual(key, hashValue, null))
                            {
                                isValid = true;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                isValid = null;
            }

            return isValid;
        }

        /// <summary>
        /// Checks if all elements in one IEnumerable are the same.
        /// </summary>
        /// <typeparam name="T">Type of IEnumerable</typeparam>
        /// <param name="first">The first enumerable.</param>
        /// <param name="second">The second enumerable.</param>
        /// <param name="comparer">The Comparator for which elements to compare</param>
        /// <returns></returns>
        private static bool SequenceEqual<T>(IEnumerable<T> first, IEnumerable<T> second, IEqualityComparer<T> comparer)
        {
            if (comparer == null)
            {
                comparer = EqualityComparer<T>.Default;
            }
            if (first != null && second != null)
            {
                using (IEnumerator<T> e1 = first.GetEnumerator())
                using (IEnumerator<T> e2 = second.GetEnumerator())
                {
                    while (e1.MoveNext())
                    {
                        if (!(e2.MoveNext() && comparer.Equals(e1.Current, e2.Current)))
                        {
                            return false;
                        }
                    }

                    // The second sequence has elements left over, so it is longer.
                    if (e2.MoveNext())
                    {
                        return false;
                    }
                }

                return true;
            }
            else
            {
                return false;
            }
        }
    }
    #endregion Protected Methods
}
