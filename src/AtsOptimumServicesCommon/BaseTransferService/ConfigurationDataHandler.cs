/*
 * Builds the set of configuration files to send to a device and packs them into one zipped
 * configuration package. EncodeTheDataToDownload fills DictionaryOfFileNameAndData from the
 * file-version map, the device parameter model, Ethernet device services, optional saved
 * configurations Conf1 to Conf3 and a few fixed entries. PrepareConfPackageFile must run after it,
 * because it reads that dictionary. It writes the entries into a Conf.pck file in a fresh
 * temporary folder, writes the root files beside it, and runs a checksum-checked copy of
 * minizip.exe to produce ConfPackage.cfg, whose bytes it returns. Both methods catch every
 * exception and return null on failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using ArchitectureLayer.Architecture;
using AtsOptimumDtmChecksumManager;
using CommonDtmComponent;
using CommonDtmServices.Properties;
using CommonDtmShared;
using RENLAVO.SysDev.Architecture;
using DllCheckSumManager;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Model;

namespace AtsOptimumServicesCommon.BaseTransferService
{
    public partial class ConfigurationDataHandler
    {
        /// <summary>
        /// The dictionary of file names and their version.
        /// </summary>
        private Dictionary<string, string> _dictionaryOfFileNamesAndTheirVersion;

        /// <summary>
        /// The download file dictionary
        /// </summary>
        public SortedDictionary<string, byte[]> DictionaryOfFileNameAndData;

        /// <summary>
        /// The "commons" files.  These should be their own config, not part of the files to download in the device parameter model (defined in editable configuration file)
        /// </summary>
        private List<string> _confCommonFiles;

        private IParametersManagerPort _parametersManagerPort;

        /// <summary>
        /// Source of file contents by download name and version, and of the O1CT value that
        /// IsCommunicationCardExists checks.
        /// </summary>
        private IModel _deviceParameterModel;

        /// <summary>
        /// Must be non-null for PrepareConfPackageFile to do anything; it also supplies the bin
        /// folder where minizip.exe is looked up.
        /// </summary>
        private IKernel _kernel;

        /// <summary>
        /// Owner device, used to find and run synchronous Ethernet services and to read the CusConf
        /// flags offline.
        /// </summary>
        private IDeviceBrick _deviceBrick;

        public ConfigurationDataHandler(IDeviceBrick serviceOwner)
        {
            _deviceBrick = serviceOwner;
            // Runs after the owner is stored, so anything Initialize reads from _deviceBrick is
            // already set.
            Initialize();
        }

        /// <summary>
        /// Builds the data to download based on the file versions dictionary.
        /// </summary>
        /// <returns></returns>
        public SortedDictionary<string, byte[]> EncodeTheDataToDownload()
        {
            // A failure returns null, so no partial package is built.
            try
            {
                 // Clear the dictionary Content.
                if (DictionaryOfFileNameAndData == null)
                {
                   // Reusing or recreating the dictionary means each call starts from an empty
                   // set. If the version map is null, the result is an empty dictionary, not null.
                   DictionaryOfFileNameAndData= new SortedDictionary<string, byte[]>();
                }
                else
                {
                    DictionaryOfFileNameAndData.Clear();
                }

                if (_dictionaryOfFileNamesAndTheirVersion != null)
                {
                    foreach (KeyValuePair<string, string> keyValuePair in _dictionaryOfFileNamesAndTheirVersion)
                    {
                        string fileVersion;
                        string fileNameDownload;
                        // For example, key "Foo" with value "1.2" gives filename "Foo.cfg",
                        // download name "Foo" and version "1.2".
                        string filename = GettingFileDetailsFromTheDictionary(keyValuePair, out fileVersion, out fileNameDownload);
                        // "Foo.cfg" becomes "/Custom/Conf0/Foo.cfg", or "/Custom/ConfCmn/Foo.cfg"
                        // when it is a common file. The test below uses Contains because of this
                        // prefix.
                        filename = CheckForFileContains(filename,DictionaryOfFileNameAndData,fileVersion,fileNameDownload);
                        //Communication file should not be taken from device model file 
                        if (filename.Contains("CommEmbeddedCfg.cfg"))
                        {
                            // The live dictionary itself goes to the service along with the
                            // download name and version. This method adds nothing to the
                            // dictionary for this file.
                            object[] objects = new object[] { DictionaryOfFileNameAndData, fileNameDownload, fileVersion };
                            // When the embedded Ethernet service returns nothing, this file is
                            // skipped and the loop goes on with the later files; the fixed
                            // files below are still added.
                            ExecuteEtherNetService("EmbeddedEthernetService", objects);
                            continue;
                        }
                        else if (filename.Contains("CommOptionCfg"))
                        {
                            object[] objects = new object[] { DictionaryOfFileNameAndData, fileNameDownload, fileVersion };
                            // The loop moves on if the advanced service returned output, if the
                            // kernel is not Control Interface Plus, or if no ADV card is present.
                            // Otherwise break ends the whole loop, so later map entries are not
                            // fetched, though the fixed entries below are still added.
                            if (ExecuteEtherNetService("AdvancedEthernetService", objects) != null || !_deviceBrick.Kernel.IsControlInterfacePlus || !IsCommunicationCardExists())
                            {
                                continue;
                            }

                            break;
                        }
                        //Exception to handle all service files (i.e. 'SRV' and 'Rsa' files) that are not included in DCS model
                        else if (!DictionaryOfFileNameAndData.ContainsKey(filename))
                        {
                            // Conf0 files are requested with an empty third argument, whereas
                            // BuildConfigDependentFiles passes the full prefixed name. A null
                            // model or null content simply skips the file.
                            byte[] itemvalue = _deviceParameterModel?.GetFileContent(fileNameDownload, fileVersion, string.Empty);
                            if (itemvalue != null)
                            {
                                 DictionaryOfFileNameAndData.Add(filename, itemvalue);
                            }
                           
                        }
                    }

                    // adding static DtmControlServiceFileCount count (CountConfFilesEx message)
                    byte[] fileCountData = new byte[] { 0x00, 0x0f };
                    // Add throws if this key is already present. The outer catch then turns the
                    // whole result into null.
                    DictionaryOfFileNameAndData.Add("/Custom/Conf0/Consistent.log", fileCountData);

                    // Adds the Conf1 to Conf3 entries before the remaining fixed files. The same
                    // fileCountData array instance is reused for each Consistent.log.
                    DownLoadSavedConfigurationData(fileCountData);

                    //update predefine files 
                  
                    DictionaryOfFileNameAndData.Add("/Common/CfgBaseNotFactVar.cfg", new byte[] { 0x00, 0x01, 0x07, 0x10, 0x00, 0x03, 0x00, 0x01, 0x00, 0x3d, 0x3c, 0x0f, 0x17 });

                    // Add the manifest file, too
                    var manifest = Resources.MANIFEST;
                    // MANIFEST.MF has no folder prefix, so ValidateTheDictionaryOfFileNameAndData
                    // also writes it to disk for minizip to pack.
                    DictionaryOfFileNameAndData.Add("MANIFEST.MF", manifest);
                }
            }
            catch (Exception)
            {
                // A null result makes PrepareConfPackageFile skip all of its work and return null.
                DictionaryOfFileNameAndData = null;
            }
            return DictionaryOfFileNameAndData;
        }

        /// <summary>
        /// Prepares the conf package file.
        /// </summary>
        /// <returns>Serialized configurationPackage file content</returns>
        public byte[] PrepareConfPackageFile()
        {
            byte[] confPackageFileContents = null;
            var isExceptionOccured = false; 
            string miniZipExecutablePath = null;
            bool confPackageCreationSucceeded = false;
            string confPackageParentPath = null;
            try
            {
                // Needs a prior successful EncodeTheDataToDownload, because the package is built
                // only from DictionaryOfFileNameAndData.
                if (_kernel != null && DictionaryOfFileNameAndData != null)
                {
                    var deviceDtmFullPath = _kernel.GetFullAbsoluteBinPath(string.Empty);
                    var miniZipExecutableFullPath = Path.Combine(deviceDtmFullPath, "minizip.exe");
                    // minizip.exe runs only if its hash matches one of the accepted keys.
                    // Otherwise the method returns null without creating any folder.
                    if (!string.IsNullOrEmpty(miniZipExecutableFullPath) && new ValidateDllCheckSum().ValidateChecksum(miniZipExecutableFullPath, AtsOptimumDtmChecksumManager.AtsOptimumDtmChecksumManager.PossibleExeHashKeys))
                    {
                        //Create a temp folder for download of file
                        try
                        {
                            // A new GUID-named folder keeps each package build apart from others.
                            // The existence check below clears a leftover folder with the same
                            // name.
                            string tempFolderpath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                            if (Directory.Exists(tempFolderpath))
                            {
                                Directory.Delete(tempFolderpath, true);
                            }
                            Directory.CreateDirectory(tempFolderpath);
                            confPackageParentPath = tempFolderpath;

                            var sourceMiniZipExecutablePath = Path.Combine(deviceDtmFullPath, "minizip.exe");
                            var destinationMinizipName = Path.Combine(tempFolderpath, "minizip.exe");
                            // Permissions are set on the destination path just before the copy
                            // places minizip.exe there.
                            new FileSecurityHandler().SetPermissionForResource(destinationMinizipName);
                            File.Copy(sourceMiniZipExecutablePath, destinationMinizipName, true);
                            miniZipExecutablePath = destinationMinizipName;
                        }
                        catch (Exception)
                        {
                            // Any failure while making the folder or copying leaves the flag set,
                            // so no package is built and null is returned.
                            isExceptionOccured = true; //this is to make sure not to run the further steps
                        }

                        if (!isExceptionOccured && confPackageParentPath != null)
                        {
                            var confPackageZippedFilePath = Path.Combine(confPackageParentPath, "ConfPackage.cfg");
                            // This call also writes Conf.pck and the root files into the folder,
                            // so it must complete before the process starts.
                            var processStartInfo = GetProcessStartInfoValue(confPackageZippedFilePath, confPackageParentPath, miniZipExecutablePath);
                            confPackageCreationSucceeded = ExecuteTheProcess(processStartInfo, confPackageZippedFilePath, confPackageCreationSucceeded);
                            if (confPackageCreationSucceeded)
                            {
                                // Bytes are read back only when minizip exited with code 0.
                                confPackageFileContents = File.ReadAllBytes(confPackageZippedFilePath);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return confPackageFileContents;
        }

        /// <summary>
        /// Gets the process arguments.
        /// </summary>
        /// <param name="confPackageZippedFilePath">The conf package zipped file path.</param>
        /// <param name="confPackageParentPath">The conf package parent path.</param>
        /// <returns></returns>
        public StringBuilder GetProcessArguments(string confPackageZippedFilePath, string confPackageParentPath)
        {
            var arguments = new StringBuilder();
            try
            {
                // The result has the form -1 -9 -j "P\ConfPackage.cfg" "P\PrdConfigPackCompat.cfg"
                // "P\MANIFEST.MF" "P\Conf.pck", where P is the temporary folder. Each path is
                // quoted so spaces in it stay in one argument, and -j stores the files without
                // folder paths.
                arguments.AppendFormat("-1 ");

                arguments.AppendFormat("-9 ");

                arguments.AppendFormat("-j ");
                arguments.AppendFormat("\"");
                arguments.Append(confPackageZippedFilePath);
                arguments.AppendFormat("\" ");

                // Only PrdConfigPackCompat.cfg, MANIFEST.MF and Conf.pck are passed to minizip, so
                // the other dictionary entries reach the package only inside Conf.pck.
                var mfFilePath = Path.Combine(confPackageParentPath, "PrdConfigPackCompat.cfg");
                arguments.AppendFormat("\"");
                arguments.Append(mfFilePath);
                arguments.AppendFormat("\" ");

                var manifestFilePath = Path.Combine(confPackageParentPath, "MANIFEST.MF");
                arguments.AppendFormat("\"");
                arguments.Append(manifestFilePath);
                arguments.AppendFormat("\" ");

                var confFilePath = Path.Combine(confPackageParentPath, "Conf.pck");
                arguments.AppendFormat("\"");
                arguments.Append(confFilePath);
                arguments.AppendFormat("\" ");
            }
            catch (Exception)
            {
            }

            // The trailing space is trimmed by GetProcessStartInfoValue.
            return arguments;
        }

        private bool ExecuteTheProcess(ProcessStartInfo processStartInfo, string confPackageZippedFilePath, bool confPackageCreationSucceeded)
        {
            using (var methodProcess = new Process())
            {
                methodProcess.StartInfo = processStartInfo;
                if (File.Exists(confPackageZippedFilePath))
                {
                    // Removing any old archive ensures the bytes read after a success come from
                    // this run.
                    File.Delete(confPackageZippedFilePath);
                }
                try
                {
                    methodProcess.Start();
                    // Both redirected streams are read asynchronously and discarded, which keeps
                    // the child process from blocking on full pipes.
                    methodProcess.BeginErrorReadLine();
                    methodProcess.BeginOutputReadLine();
                }
                catch (Exception)
                {
                    //ignore any exceptions
                }
                // Polls every 5 ms until exit. If Start threw, HasExited throws because no process
                // is attached, and PrepareConfPackageFile's catch then returns null.
                while (!methodProcess.HasExited)
                {
                    methodProcess.WaitForExit(5);
                }
                if (methodProcess.HasExited && methodProcess.ExitCode == 0)
                {
                    confPackageCreationSucceeded = true;
                }
            }
            return confPackageCreationSucceeded;
        }

        private ProcessStartInfo GetProcessStartInfoValue(string confPackageZippedFilePath, string confPackageParentPath, string miniZipExecutablePath)
        {
            var processArguments = GetProcessArguments(confPackageZippedFilePath, confPackageParentPath);
            //Preparing Conf.pck
            var pckFileContents = new List<byte>();

            ValidateTheDictionaryOfFileNameAndData(confPackageParentPath, pckFileContents);
            using (FileStream fileStream = File.Create(Path.Combine(confPackageParentPath, "Conf.pck"), pckFileContents.Count))
            {
                fileStream.Write(pckFileContents.ToArray(), 0, pckFileContents.Count);
            }
            var startInfoArguments = processArguments?.ToString().Trim();

            // UseShellExecute must be false for the stream redirection to work. The working
            // directory is the temporary folder that holds the input files.
            var processStartInfo = new ProcessStartInfo(miniZipExecutablePath, startInfoArguments)
            {
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                UseShellExecute = false,
                WorkingDirectory = confPackageParentPath
            };
            return processStartInfo;
        }

        /// <summary>
        /// Builds the Conf.pck content and writes the package root files
        /// </summary>
        /// <param name="confPackageParentPath">conf package parent folder</param>
        /// <param name="pckFileContents">file names and file content byte</param>
        private void ValidateTheDictionaryOfFileNameAndData(string confPackageParentPath, List<byte> pckFileContents)
        {
            //confpck preparation:Add fileLength+filename+fileContentLength+ filecontent 
            foreach (KeyValuePair<string, byte[]> keyValuePair in DictionaryOfFileNameAndData)
            {
                var fileNameAsString = new StringBuilder();
                fileNameAsString.Append(keyValuePair.Key);
                // These three names are also written as real files for minizip. In Conf.pck their
                // name gains a leading "/", while prefixed entries keep their stored path.
                switch (keyValuePair.Key)
                {
                    case "PrdConfigPackCompat.cfg":
                    case "ConfPreset.ini":
                    case "MANIFEST.MF":
                        using (FileStream fileStream = File.Create(Path.Combine(confPackageParentPath, keyValuePair.Key), keyValuePair.Value.Length))
                        {
                            fileStream.Write(keyValuePair.Value, 0, keyValuePair.Value.Length);
                        }
                        fileNameAsString.Insert(0, "/");
                        break;
                }

                fileNameAsString.Append("\0");
                // Each record is a 1-byte name length that counts the trailing NUL, the ASCII
                // name, a 4-byte content length in reversed machine byte order (big-endian on
                // little-endian hosts), then the content. For example, MANIFEST.MF with 100 bytes
                // gives 0x0D, "/MANIFEST.MF\0", 00 00 00 64, then the 100 bytes.
                byte[] asciiEncodecFileName = Encoding.ASCII.GetBytes(fileNameAsString.ToString());
                var fileLength = BitConverter.GetBytes(keyValuePair.Value.Length);
                Array.Reverse(fileLength);
                //File Name Length
                pckFileContents.Add((byte)asciiEncodecFileName.Length);
                //File Name
                pckFileContents.AddRange(asciiEncodecFileName);
                ///File Content Length - Reverse
                pckFileContents.AddRange(fileLength);
                //File Contents
                pckFileContents.AddRange(keyValuePair.Value);
            }
        }
        private string CheckForFileContains(string fileName, SortedDictionary<string, byte[]> dictionaryOfFileNameAndData, string fileVersion, string fileNameDownload)
        {
            if (_confCommonFiles.Contains(fileName))
            {
                fileName = @"/Custom/ConfCmn/" + fileName;
            }
            else if (!fileName.Equals("PrdConfigPackCompat.cfg") && !fileName.Equals("ConfPreset.ini"))
            {
                fileName = @"/Custom/Conf0/" + fileName;
            }

            return fileName;
        }

        private object[] ExecuteEtherNetService(string serviceId,object[] args)
        {
             bool toReturn = true;
             object[] ethernetoutput = null;
            try
            {
                if (null != _deviceBrick)
                {
                    // The owner's own service is preferred. Only when the owner lacks it are
                    // sub-devices tried.
                    if (_deviceBrick.SynchronousServiceExists(serviceId))
                    {
                        bool initEthernet = _deviceBrick.InitSynchronousDeviceService(serviceId, null);
                        if (toReturn && initEthernet)
                        {
                           ethernetoutput = _deviceBrick.ExecuteSynchronousDeviceService(serviceId, args);
                        }
                    }
                    else
                    {
                        // Every sub-device that has the service is initialised and run. Each run
                        // overwrites the output, so the last one executed decides the result.
                        foreach (IDeviceBrick subDevice in _deviceBrick.SubDevices.Values)
                        {
                           
                            if (subDevice.SynchronousServiceExists(serviceId))
                            {
                              
                                bool initEthernet = subDevice.InitSynchronousDeviceService(serviceId, null);
                                if (toReturn && initEthernet)
                                {
                                    ethernetoutput = subDevice.ExecuteSynchronousDeviceService(serviceId, args);
                                }
                            }
                        }
                    }

                }

            }
            catch (Exception)
            {
                 
            }

            // Null means no owner, no service, a failed init or an exception.
            // EncodeTheDataToDownload reads this as "service did not handle the file".
            return ethernetoutput;
        }

        private string GettingFileDetailsFromTheDictionary(KeyValuePair<string, string> keyValuePair, out string fileVersion, out string fileNameDownload)
        {
            string filename;
            // Only CommOptionCfg keeps its bare name. Every other key gets ".cfg" appended, while
            // the download name stays the bare key in both cases.
            if (keyValuePair.Key.Equals("CommOptionCfg"))
            {
                filename = keyValuePair.Key;
                fileVersion = keyValuePair.Value;
                fileNameDownload = keyValuePair.Key;
            }
            else
            {
                filename = keyValuePair.Key + ".cfg";
                fileVersion = keyValuePair.Value;
                fileNameDownload = keyValuePair.Key;
            }

            return filename;
        }

        private void DownLoadSavedConfigurationData(byte[] fileCountData)
        {
            DriveFunctionsUtility utility = new DriveFunctionsUtility();
            // Each flag marks a saved customer configuration to include. Any combination of the
            // three can be set.
            var cus1 = utility.ReadDeviceStateParamOffline(_deviceBrick, "CusConf1Value");

            var cus2 = utility.ReadDeviceStateParamOffline(_deviceBrick, "CusConf2Value");
            var cus3 = utility.ReadDeviceStateParamOffline(_deviceBrick, "CusConf3Value");

            if (cus1)
            {
                BuildConfigDependentFiles("/Custom/Conf1/");
                if (!DictionaryOfFileNameAndData.ContainsKey("/Custom/Conf1/Consistent.log"))
                {
                    // This fills the slot only if it is still empty, unlike the Conf0 entry, whose
                    // duplicate would throw.
                    DictionaryOfFileNameAndData.Add("/Custom/Conf1/Consistent.log", fileCountData);
                }
            }
            if (cus2)
            {
                BuildConfigDependentFiles("/Custom/Conf2/");
                if (!DictionaryOfFileNameAndData.ContainsKey("/Custom/Conf2/Consistent.log"))
                {
                    DictionaryOfFileNameAndData.Add("/Custom/Conf2/Consistent.log", fileCountData);
                }
            }
            if (cus3)
            {
                BuildConfigDependentFiles("/Custom/Conf3/");
                if (!DictionaryOfFileNameAndData.ContainsKey("/Custom/Conf3/Consistent.log"))
                {
                    DictionaryOfFileNameAndData.Add("/Custom/Conf3/Consistent.log", fileCountData);
                }
            }
        }

        private void BuildConfigDependentFiles(string confName)
        {
            foreach (KeyValuePair<string, string> keyValuePair in _dictionaryOfFileNamesAndTheirVersion)
            {
                var filename = keyValuePair.Key + ".cfg";
                var fileVersion = keyValuePair.Value;
                
                   // Skips the package-root file, both communication files and the common files,
                   // since those are shared across configurations or handled elsewhere.
                   if (!filename.Equals("PrdConfigPackCompat.cfg") && !filename.Equals("CommOptionCfg.cfg") && !filename.Equals("CommEmbeddedCfg.cfg") && !_confCommonFiles.Contains(filename))
                    {
                        // For example, confName "/Custom/Conf2/" with key "Foo" gives
                        // "/Custom/Conf2/Foo.cfg".
                        filename = confName + filename;

                        //Avoid multiple entries
                        if (!DictionaryOfFileNameAndData.ContainsKey(filename))
                        {
                            var fileContent = _deviceParameterModel.GetFileContent(keyValuePair.Key, fileVersion, filename);
                            if (fileContent != null)
                            {
                                DictionaryOfFileNameAndData.Add(filename, fileContent);
                            }
                        }

                    }
               
            }
        }
       
        private DeviceBrick GetDeviceBrick(SystemDeviceBrick systemDeviceBrick)
        {
            // Returns null if any link in the chain is null. The element id is the kernel's domain
            // id followed by the fixed device-module suffix.
            return systemDeviceBrick?.Kernel?.ElementsProvider?.GetElement<DeviceBrick>(systemDeviceBrick?.Kernel?.DomainId + "#DEV#Drive#DeviceModule.DD.Device");
        }


        private bool IsCommunicationCardExists()
        {
            bool toReturn = false;
            if (null != this._deviceParameterModel)
            {
                // Returns false when the model, the RAM configuration, O1CT or its Value attribute
                // is missing. Only the exact string "ADV" gives true.
                IExtendedAttribute value = this._deviceParameterModel.GetConfiguration("RAM")?.GetParameter("O1CT")?.GetAttribute("Value");
                var dcsParameterValue = value?.AsString();
                toReturn = dcsParameterValue == "ADV";
            }

            return toReturn;
        }
    }
}
