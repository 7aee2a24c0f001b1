/*
 * Collects a device's configuration files into one sorted map from package path to bytes, then
 * packs that map into a zipped configuration package using an external minizip executable. The
 * constructor resolves the device brick, kernel, parameter model and the supported file names with
 * their versions. EncodeTheDataToDownload must run first, because PrepareConfPackageFile reads the
 * map it fills and does nothing while that map is null. PrepareConfPackageFile copies a
 * checksum-validated minizip into a fresh temporary folder, writes Conf.pck and a few loose files
 * there, runs minizip and reads back ConfPackage.cfg. Exceptions inside either public method are
 * caught and give null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using AtsBasicChecksumManager;
using CommonDtmComponent;
using CommonDtmServices.Properties;
using CommonDtmShared;
using CommonParametersManager;
using RENLAVO.SysDev.Architecture;
using DllCheckSumManager;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Model;
using ArchitectureLayer.Architecture;

namespace AtsBasicServicesCommon.BaseTransferService
{
    /// <summary>
    /// Represents a class which handles all configuration related data
    /// </summary>
    public class ConfigurationDataHandler
    {
        private const string PrdConfigPackCompatCfg = "PrdConfigPackCompat.cfg";

        private const string ManifestMf = "MANIFEST.MF";

        private const string ConfPresetIni = "ConfPreset.ini";

        private const string CfgFileExtension = ".cfg";

        /// <summary>
        /// Supported file names mapped to their versions, taken from the parameter model; names
        /// carry no ".cfg" suffix, which is added later, except for "ComOption". Stays null when
        /// there is no model.
        /// </summary>
        private Dictionary<string, string> _dictionaryOfFileNamesAndTheirVersion;
        /// <summary>
        /// Map shared by the encode and package steps. It is sorted with the default string
        /// comparer, so that order is also the order of the records in Conf.pck.
        /// </summary>
        private SortedDictionary<string, byte[]> _dictionaryOfFileNameAndData;
        /// <summary>
        /// Files that go under /Custom/ConfCmn/ once and are never copied into the per-profile
        /// Conf1 to Conf3 folders.
        /// </summary>
        private List<string> _confCommonFiles;
        private IParametersManagerPort _parametersManagerPort;
        private IModel _deviceParameterModel;
        private IKernel _kernel;
        private IDeviceBrick _deviceBrick;

        /// <summary>
        /// With a null brick, every field stays null except _confCommonFiles, so encoding returns
        /// an empty map and packaging returns null.
        /// </summary>
        public ConfigurationDataHandler(IDeviceBrick deviceBrick)
        {
            _deviceBrick = deviceBrick;
            Initialize();
        }

        /// <summary>
        /// Method which encodes the data based on filename and version depending on device's supported metadata.
        /// </summary>
        /// <returns></returns>
        public SortedDictionary<string, byte[]> EncodeTheDataToDownload()
        {
            try
            {
                // Reusing or clearing the map keeps repeated calls from piling up entries or
                // throwing on duplicate keys.
                if (_dictionaryOfFileNameAndData == null)
                {
                    _dictionaryOfFileNameAndData = new SortedDictionary<string, byte[]>();
                }
                else
                {
                    _dictionaryOfFileNameAndData.Clear();
                }

                // With no supported file list, the map is returned empty and none of the fixed
                // entries below are added.
                if (_dictionaryOfFileNamesAndTheirVersion != null)
                {
                    foreach (var keyValuePair in _dictionaryOfFileNamesAndTheirVersion)
                    {
                        // Example: ("MotorPrm", "2") gives fileName "MotorPrm.cfg", download name
                        // "MotorPrm" and version "2". CheckForFileContains then turns the name
                        // into "/Custom/Conf0/MotorPrm.cfg".
                        string fileName = GettingFileDetailsFromTheDictionary(keyValuePair, out string fileVersion, out string fileNameDownload);

                        fileName = CheckForFileContains(fileName);

                        // When two supported names resolve to the same path, the first one in
                        // enumeration order wins.
                        if (!_dictionaryOfFileNameAndData.ContainsKey(fileName))
                        {
                            // The empty third argument differs from BuildConfigDependentFiles,
                            // which passes the target path. A file with no content is left out of
                            // the map.
                            var byteFileContent = _deviceParameterModel?.GetFileContent(fileNameDownload, fileVersion, "");
                            if (byteFileContent != null)
                            {
                                _dictionaryOfFileNameAndData.Add(fileName, byteFileContent);
                            }
                        }
                    }

                    // These byte array segments corresponding to key "/Custom/Conf0/Consistent.log" will be filled by the drive
                    var fileCountData = new byte[] { 0, 14 };
                    // The same array instance is passed on, so the Conf1 to Conf3 log entries
                    // share it with this one.
                    _dictionaryOfFileNameAndData.Add("/Custom/Conf0/Consistent.log", fileCountData);

                    // Downloads the saved customer configuration profile data
                    DownLoadSavedConfigurationData(fileCountData);

                    // Added with Add rather than a guarded insert, so a supported file that
                    // already mapped to this key would throw here and the whole package is
                    // discarded.
                    _dictionaryOfFileNameAndData.Add("/Common/CfgBaseNotFactVar.cfg",
                        new byte[] { 0, 1, 7, 16, 0, 3, 0, 1, 0, 61, 60, 15, 23 });

                    // Stored under the bare key "MANIFEST.MF" with no folder, which is what makes
                    // ValidateTheDictionaryOfFileNameAndData also write it as a loose file.
                    var manifestFileContent = Resources.MANIFEST;
                    _dictionaryOfFileNameAndData.Add(ManifestMf, manifestFileContent);
                }
            }
            catch (Exception)
            {
                // A failure anywhere discards the partial map. PrepareConfPackageFile then returns
                // null because of the null check.
                _dictionaryOfFileNameAndData = null;
            }

            // The caller gets the shared field itself, so any change it makes to the map shows up
            // in the next PrepareConfPackageFile call.
            return _dictionaryOfFileNameAndData;
        }

        /// <summary>
        /// Method which prepares the binary zipped configuration package file based on the
        /// data available in the dictionary item _dictionaryOfFileNameAndData
        /// </summary>
        /// <returns></returns>
        public byte[] PrepareConfPackageFile()
        {
            byte[] confPackageFileContent = null;
            bool confPackageCreationSucceeded = false;
            string executablePath = null;
            bool isExecutableAccessError = false;
            string confPackageParentPath = null;

            try
            {
                // Needs a kernel and a map from a successful EncodeTheDataToDownload call;
                // otherwise the method returns null.
                if (_kernel != null && _dictionaryOfFileNameAndData != null)
                {
                    var binFolderPath = _kernel.GetFullAbsoluteBinPath(string.Empty);
                    var minizipPath = Path.Combine(binFolderPath, "minizip.exe");

                    // minizip is only used when its checksum matches one of the accepted hash
                    // keys; otherwise nothing is packed.
                    if (!string.IsNullOrEmpty(minizipPath) &&
                        new ValidateDllCheckSum().ValidateChecksum(minizipPath, AtsBasicChecksumManager.AtsBasicChecksumManager.PossibleExeHashKeys))
                    {
                        // Acquire the executable and store in a temporary folder.
                        // This is needed because only the drives has to be securedm not the
                        // executables.
                        try
                        {
                            // A new GUID folder per call keeps separate runs apart. The same
                            // folder also serves as minizip's working directory and holds every
                            // package piece.
                            var temporaryFolderPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

                            if (Directory.Exists(temporaryFolderPath))
                            {
                                Directory.Delete(temporaryFolderPath, true);
                            }

                            Directory.CreateDirectory(temporaryFolderPath);
                            confPackageParentPath = temporaryFolderPath;

                            var exeFromBinFolderPath = Path.Combine(binFolderPath, "minizip.exe");
                            var executablePathInTemporaryFolder = Path.Combine(temporaryFolderPath, "minizip.exe");

                            var fileSecurityHandler = new FileSecurityHandler();
                            fileSecurityHandler.SetPermissionForResource(
                                executablePathInTemporaryFolder);

                            // The overwrite flag lets the copy replace an existing file.
                            File.Copy(exeFromBinFolderPath, executablePathInTemporaryFolder, true);

                            executablePath = executablePathInTemporaryFolder;
                        }
                        catch (Exception)
                        {
                            // Any failure while creating the folder or copying the executable
                            // skips packaging, and null is returned.
                            isExecutableAccessError = true;
                        }

                        if (!isExecutableAccessError && confPackageParentPath != null)
                        {
                            // Output archive path. ExecuteTheProcess deletes any stale copy before
                            // minizip starts.
                            var confPackageZippedFilePath = Path.Combine(confPackageParentPath, "ConfPackage.cfg");
                            var processStartInfo = GetProcessStartInfoValue(confPackageZippedFilePath, confPackageParentPath, executablePath);

                            // Start the minizip exe process
                            confPackageCreationSucceeded = ExecuteTheProcess(processStartInfo, confPackageZippedFilePath, confPackageCreationSucceeded);

                            // Only a zero exit code leads to reading the archive.
                            if (confPackageCreationSucceeded)
                            {
                                confPackageFileContent = File.ReadAllBytes(confPackageZippedFilePath);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return confPackageFileContent;
        }

        /// <summary>
        /// Deleting the old archive first ensures a success cannot read leftover output. The loop
        /// polls every 5 ms with no time limit and returns only once minizip exits. If Start
        /// throws, HasExited throws as well, and the caller's outer catch handles it.
        /// </summary>
        private static bool ExecuteTheProcess(ProcessStartInfo processStartInfo, string confPackageZippedFilePath,
            bool confPackageCreationSucceeded)
        {
            using (Process minizipProcess = new Process { StartInfo = processStartInfo })
            {
                if (File.Exists(confPackageZippedFilePath))
                {
                    File.Delete(confPackageZippedFilePath);
                }

                try
                {
                    // The asynchronous reads below drain the redirected pipes. No handlers are
                    // attached, so the lines are read and dropped.
                    minizipProcess.Start();

                    // Start reading the error stream and the output stream also
                    minizipProcess.BeginErrorReadLine();
                    minizipProcess.BeginOutputReadLine();
                }
                catch (Exception)
                {
                }

                while (!minizipProcess.HasExited)
                {
                    minizipProcess.WaitForExit(5);
                }

                if (minizipProcess.HasExited && minizipProcess.ExitCode == 0)
                {
                    confPackageCreationSucceeded = true;
                }
            }

            // Returns true only for exit code 0; otherwise it returns the value passed in, which
            // the caller sets to false.
            return confPackageCreationSucceeded;
        }

        /// <summary>
        /// Besides building the start info, this writes the loose files and Conf.pck into the
        /// temporary folder. The arguments then name the archive first and then
        /// PrdConfigPackCompat.cfg, MANIFEST.MF and Conf.pck, all quoted.
        /// </summary>
        private ProcessStartInfo GetProcessStartInfoValue(string confPackageZippedFilePath, string confPackageParentPath,
            string miniZipExecutablePath)
        {
            var argument = new AtsBasicBaseTransferHelper()?.GetProcessArguments(confPackageZippedFilePath,
                confPackageParentPath);
            var pckFileContents = new List<byte>();

            ValidateTheDictionaryOfFileNameAndData(confPackageParentPath, pckFileContents);

            // The record count is used only as the buffer size hint for the new file.
            using (var fileStream = File.Create(
                Path.Combine(confPackageParentPath, "Conf.pck"),
                pckFileContents.Count))
            {
                fileStream.Write(pckFileContents.ToArray(), 0, pckFileContents.Count);
            }

            // Trim removes the trailing space left after the last quoted path.
            var arguments = argument?.ToString().Trim();

            // Create a processStartInfo instance
            return new ProcessStartInfo(miniZipExecutablePath, arguments)
            {
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                UseShellExecute = false,
                WorkingDirectory = confPackageParentPath
            };
        }

        /// <summary>
        /// Each entry becomes one record: a length byte, the ASCII name ending in NUL, a 4-byte
        /// size and the data. Example: "/Custom/Conf0/Consistent.log" has 28 characters plus NUL,
        /// giving 29. The record is then byte 29, the 29 name bytes, 00 00 00 02 and the two data
        /// bytes.
        /// </summary>
        private void ValidateTheDictionaryOfFileNameAndData(string confPackageParentPath, List<byte> pckFileContents)
        {
            foreach (var item in _dictionaryOfFileNameAndData)
            {
                var fileName = new System.Text.StringBuilder();
                fileName.Append(item.Key);

                switch (item.Key)
                {
                    // Bare keys are also written as loose files. Only PrdConfigPackCompat.cfg and
                    // MANIFEST.MF are among minizip's arguments. In the record these keys get a
                    // leading "/".
                    case PrdConfigPackCompatCfg:
                    case ConfPresetIni:
                    case ManifestMf:

                        using (var fileStream = File.Create(
                            Path.Combine(confPackageParentPath, item.Key),
                            item.Value.Length))
                        {
                            fileStream.Write(item.Value, 0, item.Value.Length);
                        }

                        fileName.Insert(0, "/");
                        break;
                }

                fileName.Append("\0");

                var fileNameInBytes = System.Text.Encoding.ASCII.GetBytes(fileName.ToString());
                // BitConverter follows machine byte order, so on a little-endian machine the
                // reversal gives a big-endian size.
                var fileSize = BitConverter.GetBytes(item.Value.Length);
                Array.Reverse(fileSize);

                // The cast keeps only the low 8 bits of the name length.
                pckFileContents.Add((byte)fileNameInBytes.Length);
                pckFileContents.AddRange(fileNameInBytes);
                pckFileContents.AddRange(fileSize);
                pckFileContents.AddRange(item.Value);
            }
        }

        /// <summary>
        /// Example: "CfgCommonPrm.cfg" becomes "/Custom/ConfCmn/CfgCommonPrm.cfg" and
        /// "MotorPrm.cfg" becomes "/Custom/Conf0/MotorPrm.cfg". PrdConfigPackCompat.cfg and
        /// ConfPreset.ini stay bare.
        /// </summary>
        private string CheckForFileContains(string fileName)
        {
            if (_confCommonFiles.Contains(fileName))
            {
                fileName = "/Custom/ConfCmn/" + fileName;
            }
            else if (!fileName.Equals(PrdConfigPackCompatCfg) && !fileName.Equals(ConfPresetIni))
            {
                fileName = "/Custom/Conf0/" + fileName;
            }

            return fileName;
        }

        /// <summary>
        /// Both branches set the same version and download name; only "ComOption" keeps its name
        /// without the ".cfg" suffix.
        /// </summary>
        private static string GettingFileDetailsFromTheDictionary(KeyValuePair<string, string> keyValuePair,
            out string fileVersion, out string fileNameDownload)
        {
            string fileName;

            if (keyValuePair.Key.Equals("ComOption"))
            {
                fileName = keyValuePair.Key;
                fileVersion = keyValuePair.Value;
                fileNameDownload = keyValuePair.Key;
            }
            else
            {
                fileName = keyValuePair.Key + CfgFileExtension;
                fileVersion = keyValuePair.Value;
                fileNameDownload = keyValuePair.Key;
            }

            return fileName;
        }

        /// <summary>
        /// Each of the three offline state flags adds the files for Conf1, Conf2 or Conf3
        /// separately, and each adds a Consistent.log entry for that profile.
        /// </summary>
        private void DownLoadSavedConfigurationData(byte[] fileCountData)
        {
            var driveFunctionsUtility = new DriveFunctionsUtility();
            var isConfFlag0Set = driveFunctionsUtility.ReadDeviceStateParamOffline(_deviceBrick, "CusConf1Value");
            var isConfFlag1Set = driveFunctionsUtility.ReadDeviceStateParamOffline(_deviceBrick, "CusConf2Value");
            var isConfFlag2Set = driveFunctionsUtility.ReadDeviceStateParamOffline(_deviceBrick, "CusConf3Value");

            if (isConfFlag0Set)
            {
                BuildConfigDependentFiles("/Custom/Conf1/");

                if (!_dictionaryOfFileNameAndData.ContainsKey("/Custom/Conf1/Consistent.log"))
                {
                    _dictionaryOfFileNameAndData.Add("/Custom/Conf1/Consistent.log", fileCountData);
                }
            }

            if (isConfFlag1Set)
            {
                BuildConfigDependentFiles("/Custom/Conf2/");

                if (!_dictionaryOfFileNameAndData.ContainsKey("/Custom/Conf2/Consistent.log"))
                {
                    _dictionaryOfFileNameAndData.Add("/Custom/Conf2/Consistent.log", fileCountData);
                }
            }

            if (isConfFlag2Set)
            {
                BuildConfigDependentFiles("/Custom/Conf3/");

                if (!_dictionaryOfFileNameAndData.ContainsKey("/Custom/Conf3/Consistent.log"))
                {
                    _dictionaryOfFileNameAndData.Add("/Custom/Conf3/Consistent.log", fileCountData);
                }
            }
        }

        /// <summary>
        /// Skips PrdConfigPackCompat.cfg, ComOption.cfg and the common files, and puts every other
        /// supported file under the given profile folder. Example: "/Custom/Conf2/" with "MotorPrm"
        /// gives "/Custom/Conf2/MotorPrm.cfg".
        /// </summary>
        private void BuildConfigDependentFiles(string confName)
        {
            foreach (var keyValuePair in _dictionaryOfFileNamesAndTheirVersion)
            {
                var fileName = keyValuePair.Key + CfgFileExtension;
                var fileVersion = keyValuePair.Value;

                // These files are common ones, and will be provided separately
                if (!fileName.Equals(PrdConfigPackCompatCfg) && !fileName.Equals("ComOption.cfg")
                    && !_confCommonFiles.Contains(fileName))
                {
                    fileName = confName + fileName;

                    if (!_dictionaryOfFileNameAndData.ContainsKey(fileName))
                    {
                        var byteFileContent = _deviceParameterModel.GetFileContent(
                            keyValuePair.Key, fileVersion, fileName);

                        if (byteFileContent != null)
                        {
                            _dictionaryOfFileNameAndData.Add(fileName, byteFileContent);
                        }
                    }
                }
            }
        }

        private DeviceBrick GetDeviceBrick(SystemDeviceBrick systemDeviceBrick)
        {
            // Gives "#DEV#Drive#DeviceModule.DD.Device", which is added after the kernel's domain
            // id to form the element id.
            string deviceName = "#DEV#" + "Drive" + "#" + "DeviceModule" + ".DD." + "Device";
            var domainId = systemDeviceBrick?.Kernel?.DomainId;
            // Returns null when the kernel or its elements provider is missing.
            return systemDeviceBrick?.Kernel?.ElementsProvider?.GetElement<DeviceBrick>(domainId + deviceName);
        }

        private void Initialize()
        {
            // A system-level brick is replaced by the device brick found through its kernel, so
            // the fields below come from that device.
            if (_deviceBrick is SystemDeviceBrick deviceBrick)
            {
                _deviceBrick = GetDeviceBrick(deviceBrick);
            }

            _kernel = _deviceBrick?.Kernel;
            // The "as" cast leaves the port null when the parameters manager is not an
            // IDtmParametersManagerPort, and that also leaves the model and file list null.
            _parametersManagerPort = _deviceBrick?.ParametersManager as IDtmParametersManagerPort;
            _deviceParameterModel = _parametersManagerPort?.GetModel("DeviceParameters");
            _dictionaryOfFileNamesAndTheirVersion = _deviceParameterModel?.GetSupportedFileDetails();

            _confCommonFiles = new List<string> { "CfgCommonNotFactVar.cfg", "CfgCommonPrm.cfg",
                "CfgParametersProtectionVar.cfg", "CfgHmiConfigurationsNameVar.cfg", "CfgBaseNotFactVar.cfg" };
        }
    }
}
