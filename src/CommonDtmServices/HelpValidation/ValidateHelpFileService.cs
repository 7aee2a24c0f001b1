/*
 * Checks a help file by hashing its contents with SHA-256 and comparing the digest against a list
 * of accepted hashes from the subclass. When the file is missing or matches no hash, it shows an
 * error dialog through the system device brick. DoExecute takes the path as its first argument and
 * returns the tri-state outcome wrapped in an array. A failure on a path containing the
 * programming manual file name sets a flag, so the next call returns null without checking
 * anything and clears the flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ArchitectureLayer.Services;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;
using CommonDtmServices.Properties;

namespace CommonDtmServices.HelpValidation
{
    /// <summary>
    /// Service which validates the HelpFile chm.
    /// </summary>
    public abstract class ValidateHelpFileService : SynchronousService
    {
        private readonly SystemDeviceBrick _systemDeviceBrick;
        /// <summary>
        /// Set only by SettingProgramingGuidErrorValue; cleared by the next DoExecute call that
        /// returns early or receives a non-string argument.
        /// </summary>
        private bool _programmingGuideErrorDisplayed;
        private const string ServiceId = "ValidateHelpFileService";

        /// <summary>
        /// Get the programming guide chm file name
        /// </summary>
        protected abstract string ProgrammingManualFileName { get; }

        /// <summary>
        /// Get a list of possible hashes of the programming guide chm file.
        /// </summary>
        protected abstract List<byte[]> PossibleChmHashKeysList { get; }

        /// <summary>
        /// Initializes a new instance of the ValidateHelpFileService
        /// </summary>
        protected ValidateHelpFileService(IServiceOwner serviceOwner) : base(ServiceId, serviceOwner)
        {
            var owner = serviceOwner as DeviceBrick;
            switch (owner)
            {
                // Only a SystemDeviceBrick owner is kept; for any other owner the field stays
                // null.
                case SystemDeviceBrick o:
                    _systemDeviceBrick = o;
                    break;
            }
        }

        /// <summary>
        /// Validate the HelpFile chm file and displays the necessary message to the user in the event of an error on the programming guide.
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns>True if the given chm file path is a valid chm file</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            bool? validChmFile = null;
            object[] results = null;
            try
            {
                // Null or empty arguments, or a pending programming-manual error, return null and
                // reset the flag.
                if (_programmingGuideErrorDisplayed || arguments == null || arguments.Length == 0)
                {
                    _programmingGuideErrorDisplayed = false;
                    return results;
                }

                if (arguments[0] is string helpFilePath)
                {
                    // An empty path leaves the result null, which is then reported as a missing
                    // file.
                    if (!string.IsNullOrEmpty(helpFilePath))
                    {
                        validChmFile = ValidateChmFile(helpFilePath);
                    }

                    DisplayMessage(validChmFile);
                    SettingProgramingGuidErrorValue(helpFilePath, validChmFile);
                    results = new object[] { validChmFile };
                }
                else
                {
                    _programmingGuideErrorDisplayed = false;
                }
            }
            catch (Exception)
            {
            }

            return results;
        }

        private bool? ValidateChmFile(string chmFilePath)
        {
            return ValidateChecksum(chmFilePath, PossibleChmHashKeysList);
        }

        private void DisplayMessage(bool? validChmFile)
        {
            if (validChmFile != null && (bool)validChmFile)
            {
                return;
            }

            var messageConfig = MessageConfiguration();
            // Null means the file does not exist, and false means it exists but its hash matched
            // no accepted key.
            var message = validChmFile == null ? Resources.HELP_FILE_NOT_EXIST : Resources.HELP_FILE_NOT_VALID;
            _systemDeviceBrick.functionManager.DisplayMessageDialogBox(messageConfig, new List<string> { message });
        }

        private MsgConf MessageConfiguration()
        {
            var messageConfiguration = new MsgConf
            {
                defaultResultButton = MsgBt.IDOK,
                buttonsList = MsgStyle.buttonsDefault,
                iconType = MsgIco.msgIcoExcl,
                title = Resources.Message_Title_HelpFile
            };

            return messageConfiguration;
        }

        private void SettingProgramingGuidErrorValue(string helpFilePath, bool? isSuccess)
        {
            if (isSuccess != null && (bool)isSuccess)
            {
                return;
            }

            // string.Contains is a case-sensitive ordinal substring test, so the flag is set for
            // any failing path that includes the manual's file name.
            if (helpFilePath != null && helpFilePath.Contains(ProgrammingManualFileName))
            {
                _programmingGuideErrorDisplayed = true;
            }
        }

        private bool? ValidateChecksum(string dllPath, IEnumerable<byte[]> dKeys)
        {
            // Starts null for a missing file and false for an existing one; only a digest equal to
            // one of the keys makes it true, so an existing file whose digest differs from every
            // key returns false.
            bool? result = File.Exists(dllPath) ? false : (bool?)null;
            if (!string.IsNullOrEmpty(dllPath) && result != null)
            {
                using (var sha256 = System.Security.Cryptography.SHA256.Create())
                using (var fileStream = File.OpenRead(dllPath))
                {
                    var sha256Hash = sha256.ComputeHash(fileStream);
                    foreach (var dKey in dKeys)
                    {
                        if (!SequenceEqual(dKey, sha256Hash))
                        {
                            continue;
                        }

                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// True only when both sequences are non-null, have the same length and match byte by byte.
        /// A 32-byte key against a 31-byte digest fails when the second sequence runs out, and a
        /// shorter first sequence fails on the final MoveNext check.
        /// </summary>
        private bool SequenceEqual(IEnumerable<byte> first, IEnumerable<byte> second,
            IEqualityComparer<byte> comparer = null)
        {
            var result = false;
            if (comparer == null)
            {
                comparer = EqualityComparer<byte>.Default;
            }

            if (first != null && second != null)
            {
                using (var firstItem = first.GetEnumerator())
                using (var secondItem = second.GetEnumerator())
                {
                    var mismatch = false;
                    while (firstItem.MoveNext())
                    {
                        if (!secondItem.MoveNext() || !comparer.Equals(firstItem.Current, secondItem.Current))
                        {
                            mismatch = true;
                            break;
                        }
                    }

                    result = !mismatch && !secondItem.MoveNext();
                }
            }
            
            return result;
        }
    }
}
