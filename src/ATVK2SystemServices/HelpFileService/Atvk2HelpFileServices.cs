/*
 * Checks a help file, given by its path, against a fixed set of SHA-256 digests. When the file is
 * missing or does not match, it shows an error dialog through the root system device's function
 * manager. DoExecute passes the path to ValidateChecksum, which hashes the file and compares the
 * digest with each stored key through SequenceEqual. The constructor walks up to the root device
 * once, so later calls can reach its dialog service. programmingGuideErrorDisplayed carries state
 * from one DoExecute call to the next when the failing path is the programming guide.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;

namespace ATVK2SystemServices.HelpFileService
{
    public class Atvk2HelpFileServices : SynchronousService
    {
        private const string serviceId = "ValidateHelpFileService";
        private readonly IDeviceBrick _deviceBrick;
        /// <summary>
        /// Stays null when the owner is not a DeviceBrick, or when its root device is not a
        /// SystemDeviceBrick.
        /// </summary>
        private readonly SystemDeviceBrick _systemDeviceBrick;
        /// <summary>
        /// Set after an error dialog for a path containing Atvk2ProgGuideFileName. The next
        /// DoExecute clears it and returns a single null element, whatever the check gave.
        /// </summary>
        private bool programmingGuideErrorDisplayed;
        /// <summary>
        /// Each entry is compared byte for byte with a 32-byte SHA-256 digest, so an entry of any
        /// other length can never match.
        /// </summary>
        private static List<byte[]> PossibleChmHashKeys { get; } = new List<byte[]>
        {
            new byte[] { 240, 155, 106, 163, 30, 98, 112, 124, 239, 103, 183, 87, 112, 1, 53, 175, 221, 87, 229, 186, 114, 36, 105, 28, 52, 23, 128, 111, 236, 138, 19, 80 },
            new byte[] { 64, 75, 239, 27, 33, 91, 184, 70, 209, 184, 40, 232, 65, 42, 163, 241, 199, 240, 111, 120, 93, 19, 3, 71, 244, 169, 227, 107, 246, 140, 62, 22 },
            new byte[] { 106, 229, 248, 238, 86, 198, 192, 240, 130, 201, 214, 117, 45, 65, 164, 188, 239, 42, 250, 213, 91, 115, 29, 244, 237, 227, 23, 114, 223, 54, 171, 20 },
            new byte[] { 73, 100, 148, 91, 221, 156, 198, 142, 0, 231, 6, 83, 182, 114, 221, 45, 49, 87, 69, 122, 208, 21, 237, 56, 174, 35, 116, 130, 229, 166, 143, 123 },
            new byte[] { 52, 111, 24, 73, 183, 11, 70, 175, 206, 140, 177, 69, 115, 196, 13, 154, 46, 72, 253, 95, 108, 154, 228, 222, 17, 146, 22, 150, 39, 235, 118, 68 },
            new byte[] { 0, 78, 163, 72, 222, 141, 133, 156, 178, 173, 171, 198, 106, 124, 165, 78, 11, 247, 93, 122, 143, 136, 196, 80, 48, 22, 252, 146, 219, 197, 254, 118 },
            new byte[] { 80, 19, 19, 5, 81, 92, 126, 217, 169, 73, 141, 6, 175, 154, 89, 77, 240, 187, 102, 112, 82, 35, 49, 14, 1, 205, 92, 128, 17, 158, 50, 162 },
            new byte[] { 200, 3, 230, 133, 158, 94, 130, 159, 163, 57, 157, 21, 182, 99, 112, 71, 224, 70, 201, 54, 81, 92, 223, 83, 82, 237, 254, 45, 23, 25, 53, 234 },
            new byte[] { 125, 96, 152, 121, 175, 48, 247, 45, 153, 105, 74, 66, 84, 214, 90, 41, 23, 164, 56, 90, 66, 135, 50, 77, 120, 174, 162, 210, 35, 173, 119, 147 },
            new byte[] { 245, 149, 2, 64, 141, 99, 33, 217, 54, 109, 83, 39, 89, 98, 242, 22, 47, 24, 135, 195, 1, 144, 242, 19, 174, 3, 72, 57, 22, 121, 95, 127 },
            new byte[] { 120, 14, 203, 226, 74, 115, 74, 217, 189, 217, 22, 195, 244, 167, 118, 235, 102, 112, 51, 189, 167, 43, 5, 89, 198, 236, 12, 208, 185, 226, 18, 129 },
            new byte[] { 28, 34, 201, 218, 63, 54, 172, 49, 19, 149, 46, 171, 3, 77, 148, 177, 100, 92, 197, 112, 194, 180, 39, 200, 113, 30, 226, 146, 87, 181, 109, 13 },
            new byte[] { 33, 216, 42, 0, 144, 202, 20, 226, 47, 3, 12, 77, 190, 102, 61, 184, 205, 90, 210, 227, 116, 248, 115, 98, 160, 103, 18, 128, 15, 133, 74, 109 }
        };

        private const string Atvk2ProgGuideFileName = "ATH600Prog";

        public Atvk2HelpFileServices(IDeviceBrick serviceOwner) : base(serviceId, serviceOwner)
        {
            _deviceBrick = serviceOwner as DeviceBrick;
            if (_deviceBrick != null)
            {
                _systemDeviceBrick = GetRootDevice(_deviceBrick) as SystemDeviceBrick;
            }
        }

        /// <summary>
        /// Climbs ParentDevice links until there is no parent or a device names itself as parent;
        /// that second check stops the walk from looping forever on a self-reference.
        /// </summary>
        private IDeviceBrick GetRootDevice(IDeviceBrick deviceBrick)
        {
            var parent = deviceBrick;
            while (parent.ParentDevice != null && parent.ParentDevice != parent)
            {
                parent = parent.ParentDevice;
            }
            return parent;
        }
        protected override object[] DoExecute(params object[] arguments)
        {
            // Without a usable first argument, the result stays one null element and chmChecksum
            // stays null, which leads to the not-exist message.
            var result = new object[1];
            try
            {
                bool? chmChecksum = null;
                var filePath = "";
                if (arguments != null && arguments.Length != 0 && arguments[0] != null)
                {
                    // A non-string argument gives a null path, which ValidateChecksum turns into
                    // null, the not-exist case.
                    filePath = arguments[0] as string;
                    chmChecksum = ValidateChecksum(filePath, PossibleChmHashKeys);
                    result = new object[] { chmChecksum };
                }

                //Check if programming gid display error already and show warning message
                if (programmingGuideErrorDisplayed)
                {
                    programmingGuideErrorDisplayed = false;
                    result = new object[1];
                }

                // Only a true checksum skips the dialog. Null means the file was not found, and
                // false means its digest did not match.
                if (!chmChecksum.HasValue || chmChecksum == false)
                {
                    var messageConfigurations =
                        new MsgConf()
                        {
                            defaultResultButton = MsgBt.btOKCancel,
                            buttonsList = MsgStyle.OkCancelStyle,
                            iconType = MsgIco.icError,
                            title = Properties.Resources.Message_Title_HelpFile
                        };
                    string message = Properties.Resources.HELP_FILE_NOT_EXIST;
                    if (chmChecksum == null)
                    {
                        message = Properties.Resources.HELP_FILE_NOT_EXIST;
                    }
                    if (chmChecksum == false)
                    {
                        message = Properties.Resources.HELP_FILE_NOT_VALID;
                    }

                    _systemDeviceBrick.functionManager.DisplayMessageDialogBox(messageConfigurations,
                        new List<string>() { message });

                    // For example, a missing file at a path containing ATH600Prog returns {null},
                    // shows the not-exist message and sets the flag. The next call then returns
                    // {null} even for a valid file.
                    if (filePath != null && filePath.Contains(Atvk2ProgGuideFileName))
                    {
                        programmingGuideErrorDisplayed = true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }



        /// <summary>
        /// Returns null when the path is null, empty or not an existing file, and true when the
        /// file's SHA-256 digest equals any key in dKeys. It returns false otherwise, including
        /// when reading or hashing throws.
        /// </summary>
        public static bool? ValidateChecksum(string dllPath, IEnumerable<byte[]> dKeys)
        {
            bool? result = false;
            try
            {
                if (!String.IsNullOrEmpty(dllPath) && File.Exists(dllPath))
                {
                    using (var sha256 = SHA256.Create())
                    {
                        using (var stream = File.OpenRead(dllPath))
                        {
                            // The whole file is hashed once, and the loop stops at the first
                            // matching key.
                            byte[] hash = sha256.ComputeHash(stream);
                            foreach (var key in dKeys)
                            {
                                if (SequenceEqual(key, hash, null))
                                {
                                    result = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    result = null;
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Returns true only when both sequences are non-null, have the same length and match
        /// element by element. A null comparer falls back to the default byte comparer.
        /// </summary>
        private static bool SequenceEqual(IEnumerable<byte> first, IEnumerable<byte> second, IEqualityComparer<byte> comparer)
        {
            const bool results = false;
            if (comparer == null) comparer = EqualityComparer<byte>.Default;

            if (first != null && second != null)
                using (IEnumerator<byte> e1 = first.GetEnumerator(), e2 = second.GetEnumerator())
                {
                    while (e1.MoveNext())
                    {
                        if (!(e2.MoveNext() && comparer.Equals(e1.Current, e2.Current))) return results;
                    }

                    // Once first runs out, second must be used up as well, so a longer second
                    // sequence returns false.
                    if (!e2.MoveNext()) return true;
                }

            return results;
        }
    }
}
