/*
 * Builds the set of device files for a configuration download and packs them into one zipped
 * package. EncodeTheDataToDownload reads each supported file from the device parameter model and
 * maps it to a device path. It adds fixed consistency, parameter and manifest entries and keeps
 * the result in a shared sorted dictionary. PrepareConfPackageFile reads that same dictionary, so
 * it must run afterwards. It writes a Conf.pck archive of all entries, plus a few loose files,
 * into a fresh temp folder and runs a checksum-checked copy of minizip there. Failures end in a
 * null result rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using ArchitectureLayer.Architecture;
using CommonDtmShared;
using CommonDtmShared.Common;
using CommonDtmShared.Ethernet;
using CommonParametersManager;
using RENLAVO.SysDev.Architecture;
using DllCheckSumManager;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Model;
using Ats48PlusChecksumManager;
using ParametersManager.Valorizations.Attributes;

namespace ATS48PlusServicesCommon.BaseTransferService
{
    /// <summary>
    /// Generates byte array for configuration feature
    /// </summary>
    public class ConfigurationDataHandler
    {
        #region Constructors
        /// <summary>
        /// Creates an instace of <see cref="ConfigurationDataHandler"/> class.
        /// </summary>
        /// <param name="deviceBrick">An instance of <see cref="IDeviceBrick"/> interface.</param>
        public ConfigurationDataHandler(IDeviceBrick deviceBrick)
        {
            //Assign device brick instance to variable
            this._deviceBrick = deviceBrick;
            //Initialize required values.
            this.Initialize();
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Encodes the files from model for downloading to device.
        /// </summary>
        /// <returns>Returns the byte data of all the files </returns>
        public SortedDictionary<string, byte[]> EncodeTheDataToDownload()
        {
            try
            {
                // The dictionary is reused across calls and emptied first, so each call rebuilds
                // the whole set; this same instance is what PrepareConfPackageFile later packages.
                if (this._dictionaryOfFileNameAndData == null)
                {
                    this._dictionaryOfFileNameAndData = new SortedDictionary<string, byte[]>();
                }
                else
                {
                    this._dictionaryOfFileNameAndData.Clear();
                }
                //Check for dictionary not null
                if (this._dictionaryOfFileNamesAndTheirVersion != null)
                {
                    //Iterate each element of dictionary of file names and it's version
                    foreach (KeyValuePair<string, string> fileNameAndItsVersion in this._dictionaryOfFileNamesAndTheirVersion)
                    {
                        string absoluteFilePath;
                        string fileVersion;
                        string fileOnlyName;
                        // Only the key CommOptionCfg keeps its bare name; every other key gets
                        // .cfg, e.g. Motor with version 1.0 becomes Motor.cfg and, not being a
                        // common file, ends up as /Custom/Conf0/Motor.cfg.
                        if (fileNameAndItsVersion.Key.Equals("CommOptionCfg"))
                        {
                            absoluteFilePath = fileNameAndItsVersion.Key;
                            fileVersion = fileNameAndItsVersion.Value;
                            fileOnlyName = fileNameAndItsVersion.Key;
                        }
                        else
                        {
                            absoluteFilePath = fileNameAndItsVersion.Key + CfgFileExtension;
                            fileVersion = fileNameAndItsVersion.Value;
                            fileOnlyName = fileNameAndItsVersion.Key;
                        }
                        //Check for file path ,whether it is a common file , EtherNetOption file or an factoy configuration file
                        if (this._confCommonFiles.Contains(absoluteFilePath))
                        {
                            //In conf common files folder , file need to be added 
                            absoluteFilePath = "/Custom/ConfCmn/" + absoluteFilePath;
                        }
                        else
                        {
                            // The Ethernet option file is not read from the model here: the shared
                            // dictionary, the name and the version go to every sub-device offering
                            // DownloadEthernetService, and continue skips the generic read below.
                            if (absoluteFilePath.Equals("CommOptionCfg"))
                            {
                                object[] parameters = new object[] { this._dictionaryOfFileNameAndData, fileOnlyName, fileVersion };
                                this.ExecuteEtherNetService("DownloadEthernetService", parameters);
                                continue;
                            }
                            else
                            {
                                //File does not belong to common files and it is not an ethernet option file.
                                //It might be PrdConfigPackCompatCfg or ConfPresetIni file or Device confifuration file
                                //conf preset data will be downloaded seperately and PrdConfigPackCompatCfg data will be added to confpackage data array
                                if (!absoluteFilePath.Equals(PrdConfigPackCompatCfg) && !absoluteFilePath.Equals(ConfPresetIni))
                                {
                                    // Any other file goes under /Custom/Conf0/, while
                                    // PrdConfigPackCompat.cfg keeps its bare name;
                                    // ValidateTheDictionaryOfFileNameAndData later writes
                                    // bare-named entries to disk and prefixes them with a slash
                                    // inside Conf.pck.
                                    absoluteFilePath = "/Custom/Conf0/" + absoluteFilePath;
                                }
                            }
                        }
                        //Add data to dictionary.
                        if (!this._dictionaryOfFileNameAndData.ContainsKey(absoluteFilePath))
                        {
                            // A path already present keeps its first data, and a null model or
                            // null content adds nothing, so such a file is simply absent from the
                            // package.
                            byte[] fileData = this._deviceParameterModel?.GetFileContent(fileOnlyName, fileVersion, "");
                            if (fileData != null)
                            {
                                this._dictionaryOfFileNameAndData.Add(absoluteFilePath, fileData);
                            }
                        }
                    }
                    // Add /Custom/Conf0/consistency file
                    byte[] fileCountData = new byte[] { 0x00, 0x0E };

                    // Uses Add instead of a key check, so a model file with this path would throw;
                    // the catch below then returns null.
                    this._dictionaryOfFileNameAndData.Add("/Custom/Conf0/Consistent.log", fileCountData);

                    // Runs after the Conf0 consistency entry exists and before the fixed entries,
                    // adding per-slot copies for each saved custom configuration; every slot
                    // shares the same consistency byte array.
                    this.DownLoadSavedConfigurationData(fileCountData);

                    // Add custom parameter file
                    this._dictionaryOfFileNameAndData.Add("/Common/CfgBaseNotFactVar.cfg", new byte[] { 0x00, 0x01, 0x07, 0x10, 0x00, 0x03, 0x00, 0x01, 0x00, 0x3D, 0x3C, 0x0F, 0x17 });

                    // The manifest comes from the embedded resources and is stored under its bare
                    // name, which makes ValidateTheDictionaryOfFileNameAndData write it to disk
                    // for the zip step.
                    byte[] manifestFileData = CommonDtmServices.Properties.Resources.MANIFEST;
                    this._dictionaryOfFileNameAndData.Add(ManifestMf, manifestFileData);
                }
            }
            catch (Exception)
            {
                // Clearing the field also makes PrepareConfPackageFile skip packaging until the
                // next successful encode.
                this._dictionaryOfFileNameAndData = null;
            }
            // Returns null when something fails, so no partial package is built.
            return this._dictionaryOfFileNameAndData;
        }

        /// <summary>
        /// Prepares the  zip file and returns the file.
        /// </summary>
        /// <returns>The configuration file in byte array</returns>
        public byte[] PrepareConfPackageFile()
        {
            // Stays null unless every step succeeds, so the caller gets null for a missing kernel
            // or missing encoded data, a failed checksum, a failed copy or a non-zero minizip exit
            // code.
            byte[] knowledgebaseFile = null;
            bool isMiniZipExecutablePreparationFailed = false;
            string miniZipExecutablePath = null;
            string confPackageParentPath = null;
            bool confPackageCreationSucceeded = false;
            try
            {
                // Depends on EncodeTheDataToDownload having filled the dictionary beforehand.
                if (this._kernel != null && this._dictionaryOfFileNameAndData != null)
                {
                    string mspPath = this._kernel.GetFullAbsoluteBinPath(string.Empty);
                    string zipExeFileFromMspPath = Path.Combine(mspPath, miniZipExe);
                    // The minizip in the kernel's bin folder must match one of the known hashes
                    // before it is copied or run.
                    bool isDllValidated = new ValidateDllCheckSum().ValidateChecksum(zipExeFileFromMspPath, Ats48PlusChecksumManager.Ats48PlusChecksumManager.PossibleExeHashKeys);
                    if (!string.IsNullOrEmpty(zipExeFileFromMspPath) && isDllValidated)
                    {
                        //Prepare the path for running the process
                        // To overcome the minizip.exe couldnt find the path of Conf.pck and Manifest.mf in some specific windows 10, 
                        //Analysed the root cause, we got to know that the temp file path was coming more than 260 characters and its not supported by minizip.
                        // For this reason we created a folder path in C:\Users\<username>\AppData\Folder_12randonechars using system.guid
                        try
                        {
                            // Each call gets its own GUID-named folder under the temp path; it
                            // later serves as the process working directory and holds every input
                            // and output file.
                            string executionPathInTemp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                            if (Directory.Exists(executionPathInTemp))
                            {
                                Directory.Delete(executionPathInTemp, true);
                            }
                            Directory.CreateDirectory(executionPathInTemp);
                            confPackageParentPath = executionPathInTemp;

                            string sourceMiniZipExe = Path.Combine(mspPath, miniZipExe);
                            string destinationMiniZipExe = Path.Combine(executionPathInTemp, miniZipExe);
                            // The executable is run from this copy, not from the bin folder.
                            File.Copy(sourceMiniZipExe, destinationMiniZipExe, true);
                            miniZipExecutablePath = destinationMiniZipExe;
                        }
                        catch (Exception)
                        {
                            isMiniZipExecutablePreparationFailed = true;
                        }

                        if (!isMiniZipExecutablePreparationFailed && confPackageParentPath != null)
                        {
                            string confPackageZippedFilePath = Path.Combine(confPackageParentPath, "ConfPackage.cfg");
                            ProcessStartInfo processStartInfo = this.GetProcessInfo(confPackageZippedFilePath, confPackageParentPath, miniZipExecutablePath);
                            // The input files are written inside GetProcessInfo, so it has to run
                            // before CreateConfPackage starts minizip.
                            confPackageCreationSucceeded = this.CreateConfPackage(processStartInfo, confPackageZippedFilePath, confPackageCreationSucceeded);
                            if (confPackageCreationSucceeded)
                            {
                                // minizip writes the archive to the path given as its first file
                                // argument, and those bytes become the result.
                                knowledgebaseFile = File.ReadAllBytes(confPackageZippedFilePath);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return knowledgebaseFile;
        }

        /// <summary>
        /// Runs minizip to completion and sets the flag only for exit code 0; otherwise the
        /// incoming value is returned unchanged.
        /// </summary>
        private bool CreateConfPackage(ProcessStartInfo processStartInfo, string confPackageZippedFilePath, bool confPackageCreationSucceeded)
        {
            using (Process process = new Process())
            {
                process.StartInfo = processStartInfo;

                // Removing a leftover output keeps an earlier archive from being read back as this
                // run's result.
                if (File.Exists(confPackageZippedFilePath))
                {
                    File.Delete(confPackageZippedFilePath);
                }

                try
                {
                    process.Start();
                    // Both streams are redirected, so they are read asynchronously to keep the
                    // child from blocking on full pipe buffers.
                    process.BeginErrorReadLine();
                    process.BeginOutputReadLine();
                }
                catch (Exception)
                {
                    //swallow exception and continue
                }
                finally
                {
                    // Polls in 5 ms steps until the process ends; there is no overall timeout.
                    while (!process.HasExited)
                    {
                        process.WaitForExit(5);
                    }
                    if (process.HasExited && process.ExitCode == 0)
                    {
                        confPackageCreationSucceeded = true;
                    }
                }
            }
            return confPackageCreationSucceeded;
        }

        /// <summary>
        /// Each of the three custom configuration slots is added only when its offline state
        /// parameter reports it saved, e.g. only CusConf2Value true yields the /Custom/Conf2/ files
        /// plus /Custom/Conf2/Consistent.log.
        /// </summary>
        private void DownLoadSavedConfigurationData(byte[] fileCountData)
        {
            DriveFunctionsUtility driveUtility = new DriveFunctionsUtility();
            bool isConf1Saved = driveUtility.ReadDeviceStateParamOffline((IDeviceBrick)this._deviceBrick, "CusConf1Value");
            bool isConf2Saved = driveUtility.ReadDeviceStateParamOffline((IDeviceBrick)this._deviceBrick, "CusConf2Value");
            bool isConf3Saved = driveUtility.ReadDeviceStateParamOffline((IDeviceBrick)this._deviceBrick, "CusConf3Value");

            if (isConf1Saved)
            {
                this.BuildConfigDependentFiles("/Custom/Conf1/");

                if (!_dictionaryOfFileNameAndData.ContainsKey("/Custom/Conf1/Consistent.log"))
                {
                    this._dictionaryOfFileNameAndData.Add("/Custom/Conf1/Consistent.log", fileCountData);
                }
            }

            if (isConf2Saved)
            {
                this.BuildConfigDependentFiles("/Custom/Conf2/");
                if (!_dictionaryOfFileNameAndData.ContainsKey("/Custom/Conf2/Consistent.log"))
                {
                    this._dictionaryOfFileNameAndData.Add("/Custom/Conf2/Consistent.log", fileCountData);
                }
            }

            if (isConf3Saved)
            {
                this.BuildConfigDependentFiles("/Custom/Conf3/");

                if (!_dictionaryOfFileNameAndData.ContainsKey("/Custom/Conf3/Consistent.log"))
                {
                    this._dictionaryOfFileNameAndData.Add("/Custom/Conf3/Consistent.log", fileCountData);
                }
            }
        }

        /// <summary>
        /// Copies the model's per-configuration files under the given slot prefix, leaving out the
        /// common files, PrdConfigPackCompat.cfg and the Ethernet option file, which appear only
        /// once in the package.
        /// </summary>
        private void BuildConfigDependentFiles(string confName)
        {
            foreach (KeyValuePair<string, string> fileNameAndItsVersion in this._dictionaryOfFileNamesAndTheirVersion)
            {
                // Every key gets .cfg here, CommOptionCfg included, which is why the check below
                // compares against CommOptionCfg.cfg.
                string absoluteFilePath = fileNameAndItsVersion.Key + CfgFileExtension;
                string fileVersion = fileNameAndItsVersion.Value;

                //Conf specific files and its values should be added here 
                if (!absoluteFilePath.Equals(PrdConfigPackCompatCfg) && !absoluteFilePath.Equals("CommOptionCfg.cfg") && !this._confCommonFiles.Contains(absoluteFilePath))
                {
                    absoluteFilePath = confName + absoluteFilePath;

                    //Add data to dictionary.
                    if (!this._dictionaryOfFileNameAndData.ContainsKey(absoluteFilePath))
                    {
                        // Unlike the Conf0 read, the slot-prefixed path is passed as the third
                        // argument, e.g. /Custom/Conf1/Motor.cfg.
                        byte[] fileData = this._deviceParameterModel.GetFileContent(fileNameAndItsVersion.Key, fileVersion, absoluteFilePath);
                        if (fileData != null)
                        {
                            this._dictionaryOfFileNameAndData.Add(absoluteFilePath, fileData);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Builds the minizip command line: the options, then the quoted output archive path, then
        /// the three inputs PrdConfigPackCompat.cfg, MANIFEST.MF and Conf.pck from the temp folder;
        /// quoting keeps paths with spaces intact.
        /// </summary>
        private StringBuilder ProcessArguments(string confPackageZippedFilePath, string confPackageParentPath)
        {
            StringBuilder arguments = new StringBuilder();

            //Adding compression level as 1
            arguments.AppendFormat("-1 ");

            //Adding mode as 9
            arguments.AppendFormat("-9 ");

            //Discard stored file names
            arguments.AppendFormat("-j ");

            //Adding the file name
            arguments.AppendFormat("\"");
            arguments.Append(confPackageZippedFilePath);
            arguments.AppendFormat("\" ");

            //Adding it PrdConfigPackCompatCfg.cfg
            string prdFilePath = Path.Combine(confPackageParentPath, PrdConfigPackCompatCfg);
            arguments.AppendFormat("\"");
            arguments.Append(prdFilePath);
            arguments.AppendFormat("\" ");

            //Adding Mainfest.mf
            string manifestPath = Path.Combine(confPackageParentPath, ManifestMf);
            arguments.AppendFormat("\"");
            arguments.Append(manifestPath);
            arguments.AppendFormat("\" ");

            //Adding Conf.Pck
            string confPath = Path.Combine(confPackageParentPath, ConfPckFileName);
            arguments.AppendFormat("\"");
            arguments.Append(confPath);
            arguments.AppendFormat("\" ");

            return arguments;
        }

        /// <summary>
        /// Runs the service on every direct sub-device that offers it and accepts the
        /// initialization; a null brick or no matching sub-device does nothing, and results are not
        /// collected.
        /// </summary>
        private void ExecuteEtherNetService(string serviceId, object[] args)
        {
            if (this._deviceBrick != null)
            {
                foreach (IDeviceBrick subDevice in this._deviceBrick.SubDevices.Values)
                {

                    if (subDevice.SynchronousServiceExists(serviceId) && subDevice.InitSynchronousDeviceService(serviceId, args))
                    {
                        subDevice.ExecuteSynchronousDeviceService(serviceId, args);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the drive device under the kernel's domain, e.g. domain id D1 gives
        /// D1#DEV#Drive#DeviceModule.DD.Device; a missing kernel or element provider yields null.
        /// </summary>
        private DeviceBrick GetDeviceBrick(SystemDeviceBrick systemDeviceBrick)
        {
            string suffixId = "#DEV#" + "Drive#DeviceModule.DD.Device";
            ArchitectureLayer.Architecture.ElementsProvider.IElementsProvider elementProvider = systemDeviceBrick?.Kernel?.ElementsProvider;
            string prefixId = systemDeviceBrick?.Kernel?.DomainId;
            return elementProvider?.GetElement<DeviceBrick>(prefixId + suffixId);
        }

        /// <summary>
        /// Initializes the required values.
        /// </summary>
        private void Initialize()
        {
            //If systemDeviceBrick get devicebrick
            SystemDeviceBrick systemDeviceBrick = this._deviceBrick as SystemDeviceBrick;
            // A system-level brick is swapped for its drive device brick, and every value below is
            // taken from that brick; each step uses null propagation, so a missing link leaves the
            // later fields null.
            if (systemDeviceBrick != null)
            {
                this._deviceBrick = this.GetDeviceBrick(systemDeviceBrick);
            }
            this._kernel = this._deviceBrick?.Kernel;
            //Get the parameter model.
            this._parametersManagerPort = this._deviceBrick?.ParametersManager as IDtmParametersManagerPort;
            this._deviceParameterModel = this._parametersManagerPort?.GetModel("DeviceParameters");

            // When this stays null, EncodeTheDataToDownload returns an empty dictionary instead of
            // failing.
            this._dictionaryOfFileNamesAndTheirVersion = this._deviceParameterModel?.GetSupportedFileDetails();
            // Files named here are placed once under /Custom/ConfCmn/ and left out of the per-slot
            // copies.
            this._confCommonFiles = new List<string>() { "CfgCommonNotFactVar.cfg", "CfgCommonPrm.cfg", "CfgParametersProtectionVar.cfg", "CfgHmiConfigurationsNameVar.cfg", "CfgBaseNotFactVar.cfg" };

        }

        /// <summary>
        /// Serializes every dictionary entry, in sorted key order, into the Conf.pck layout: one
        /// byte with the path length including a trailing NUL, the ASCII path, a four-byte data
        /// length, then the data.
        /// </summary>
        private void ValidateTheDictionaryOfFileNameAndData(string confPackageParentPath, List<byte> pckFileContents)
        {
            foreach (KeyValuePair<string, byte[]> keyValue in this._dictionaryOfFileNameAndData)
            {
                StringBuilder absoluteFilePath = new StringBuilder();
                absoluteFilePath.Append(keyValue.Key);
                if (keyValue.Key == PrdConfigPackCompatCfg || keyValue.Key == ConfPresetIni || keyValue.Key == ManifestMf)
                {
                    // The three bare-named files are also written loose into the temp folder,
                    // where minizip picks up PrdConfigPackCompat.cfg and MANIFEST.MF; inside
                    // Conf.pck their names get a leading slash.
                    using (FileStream fileStream = File.Create(Path.Combine(confPackageParentPath, keyValue.Key), keyValue.Value.Length))
                    {
                        fileStream.Write(keyValue.Value, 0, keyValue.Value.Length);
                    }
                    absoluteFilePath.Insert(0, "/");
                }

                absoluteFilePath.Append("\0");
                byte[] filePathInBytes = Encoding.ASCII.GetBytes(absoluteFilePath.ToString());
                byte[] lengthBytes = BitConverter.GetBytes(keyValue.Value.Length);
                // BitConverter uses the machine byte order, and reversing gives big-endian on
                // little-endian hosts, e.g. a length of 300 becomes 00 00 01 2C; for MANIFEST.MF
                // the path /MANIFEST.MF plus NUL gives a length byte of 13.
                Array.Reverse(lengthBytes);
                pckFileContents.Add((byte)(filePathInBytes).Length);
                pckFileContents.AddRange(filePathInBytes);
                pckFileContents.AddRange(lengthBytes);
                pckFileContents.AddRange(keyValue.Value);
            }
        }

        /// <summary>
        /// Prepares every minizip input on disk before returning the start information, writing
        /// Conf.pck from the serialized entries next to the loose files.
        /// </summary>
        private ProcessStartInfo GetProcessInfo(string confPackageZippedFilePath, string confPackageParentPath, string miniZipExecutablePath)
        {
            StringBuilder arguments = this.ProcessArguments(confPackageZippedFilePath, confPackageParentPath);

            List<byte> pckFileContents = new List<byte>();
            this.ValidateTheDictionaryOfFileNameAndData(confPackageParentPath, pckFileContents);

            using (FileStream fileStream = File.Create(Path.Combine(confPackageParentPath, ConfPckFileName), pckFileContents.Count))
            {
                fileStream.Write(pckFileContents.ToArray(), 0, pckFileContents.Count);
            }

            string argumentsSent = arguments?.ToString().Trim();
            // Stream redirection requires UseShellExecute to be false, and the working directory
            // is the temp folder that holds the inputs.
            return new ProcessStartInfo(miniZipExecutablePath, argumentsSent)
            {
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                UseShellExecute = false,
                WorkingDirectory = confPackageParentPath
            };
        }
        #endregion Private Methods

        #region Private members
        /// <summary>
        /// The PrdConfigPackCompat.cfg file name. 
        /// </summary>
        private const string PrdConfigPackCompatCfg = "PrdConfigPackCompat.cfg";
        /// <summary>
        /// The manifest file name. 
        /// </summary>
        private const string ManifestMf = "MANIFEST.MF";
        /// <summary>
        /// The ConfPresetIni file name. 
        /// </summary>
        private const string ConfPresetIni = "ConfPreset.ini";
        /// <summary>
        /// The cfg file extension .
        /// </summary>
        private const string CfgFileExtension = ".cfg";
        /// <summary>
        /// The Conf.pck file name.
        /// </summary>
        private const string ConfPckFileName = "Conf.pck";
        /// <summary>
        /// Dictionary of File name and its version.
        /// </summary>
        private Dictionary<string, string> _dictionaryOfFileNamesAndTheirVersion;
        /// <summary>
        /// Dictionary of file name and byte data.
        /// </summary>
        private SortedDictionary<string, byte[]> _dictionaryOfFileNameAndData;
        /// <summary>
        /// Conf common files list.
        /// </summary>
        private List<string> _confCommonFiles;
        /// <summary>
        /// ParametersManagerPort.
        /// </summary>
        private IParametersManagerPort _parametersManagerPort;

        /// <summary>
        /// Device Parameter model.
        /// </summary>
        private IModel _deviceParameterModel;
        /// <summary>
        /// Taken from the device brick during Initialize; when it is null, PrepareConfPackageFile
        /// returns null.
        /// </summary>
        private IKernel _kernel;
        /// <summary>
        /// Initialize may replace it with the drive device brick found under a system brick.
        /// </summary>
        private IDeviceBrick _deviceBrick;
        /// <summary>
        /// Looked up in the kernel's bin folder and copied to the temp folder before it is run.
        /// </summary>
        private const string miniZipExe = "minizip.exe";
        #endregion
    }
}
