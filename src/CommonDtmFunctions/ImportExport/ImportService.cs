/*
 * Imports a user-chosen configuration package into the project's device parameter model, and can
 * also write the package to the connected device. BeforeRun builds fresh helpers, loads the
 * supported file/version map once per instance and disables parameter consistency; AfterRun
 * re-enables it, so ExecuteFunction runs between the two. ExecuteFunction stops if online edits
 * are pending, then runs the file dialog, modification check and file read, and asks whether to
 * store to the device. It unzips the package into dictionaryOfUploadedFilesAndData and flattens
 * Conf.pck into dictionaryOfFileNameAndData. After a compatibility check, it maps each entry to a
 * category and file name and stores it with SetFileContent. Last, it either downloads the original
 * bytes on a worker thread or shows a success message; fields carry this state between the steps.
 */
namespace CommonDtmFunctions.ImportExport
{
    using ArchitectureLayer.Architecture;
    using ArchitectureLayer.Services;
    using CommonDtmFunctions;
    using CommonDtmShared;
    using CommonDtmShared.Common;
    using CommonDtmShared.Protection;
    using CommonParametersManager;
    using CommonParameterTemplates;
    using RENLAVO.FM;
    using RENLAVO.FM.Architecture;
    using RENLAVO.SysDev.Architecture;
    using FMP.FileTransfert;
    using GUILibraryInterfaces.DialogBox;
    using Ionic.Zip;
    using KernelInterfaces;
    using KernelInterfaces.Architecture;
    using KernelInterfaces.Techno;
    using ParametersManager.Architecture;
    using ParametersManager.Services;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Model;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// Service for import file
    /// </summary>
    public class ImportService : FunctionService
    {
        /// <summary>
        /// Function Id
        /// </summary>
        public const string myFunctionModelId = "ImportService";

        /// <summary>
        /// The id of the service.
        /// </summary>
        public const string serviceId = "ImportService";

        /// <summary>
        /// Compared with the string returned by DowngradedMode; this value makes an Ethernet entry
        /// be stored as EthernetEmbV2.
        /// </summary>
        private const string _DRIVE_SUPR_CMPT_MODE = "DRIVE_SUP";
        /// <summary>
        /// Compared with the string returned by DowngradedMode; this value makes an Ethernet entry
        /// be stored as EthernetEmb.
        /// </summary>
        private const string _DRIVE_LESS_CMPT_MODE = "DRIVE_LESS";
        /// <summary>
        /// function manager brick path
        /// </summary>
        private const string functionManagerBrickPath = "#FunctionModule#FunctionModule.DD.UserFunctions";
        /// <summary>
        /// Attribute on the root device read as a boolean by DowngradedCom; when true, the
        /// downgraded mode decides which Ethernet file name is used.
        /// </summary>
        private const string DOWNGRADEDCOMPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";
        /// <summary>
        /// Attribute read from the root device when downgraded communication is off; a value of "0"
        /// selects EthernetEmb, any other value selects EthernetEmbV2.
        /// </summary>
        private const string VGPPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_VGP";
        /// <summary>
        /// Attribute on the root device read as a string by DowngradedMode and matched against the
        /// two compatibility mode constants.
        /// </summary>
        private const string DOWNGRADEDMODEPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value";
        /// <summary>
        /// fucntion manager
        /// </summary>
        private readonly FunctionsManagerBrick functionManager;

        /// <summary>
        /// The device brick.
        /// </summary>
        private readonly DeviceBrick deviceBrick;

        /// <summary>
        /// The dictionary of uploaded files and data
        /// </summary>
        private Dictionary<string, byte[]> dictionaryOfUploadedFilesAndData;

        /// <summary>
        /// The dictionary of file name and data
        /// </summary>
        private Dictionary<string, byte[]> dictionaryOfFileNameAndData;

        /// <summary>
        /// The dictionary of file and version
        /// </summary>
        private Dictionary<string, string> dictionaryOfFileNamesAndTheirVersion;

        /// <summary>
        /// The _dtm parameters manager port
        /// </summary>
        private readonly IDtmParametersManagerPort _dtmParametersManagerPort;

        /// <summary>
        /// The device parameter model
        /// </summary>
        private IModel deviceParameterModel;

        /// <summary>
        /// The conf common files
        /// </summary>
        private List<string> confCommonFiles;

        /// <summary>
        /// The download status
        /// </summary>
        private bool downloadStatus;

        /// <summary>
        /// The progress data
        /// </summary>
        private ImportStatusData importStatusData;

        /// <summary>
        /// The relock required
        /// </summary>
        private bool relockingOfDeviceRequired;

        /// <summary>
        /// The user password for unlocking
        /// </summary>
        private string userPassword;

        /// <summary>
        /// The transfer rights.
        /// </summary>
        private ProtectionOptions transferRights;

        /// <summary>
        /// The protection manager.
        /// </summary>
        private ProtectionManager protectionManager;

        /// <summary>
        /// The UtilityClass object.
        /// </summary>
        private DriveFunctionsUtility UtilityClass;

        /// <summary>
        /// system device brick
        /// </summary>
        private IDeviceBrick systemDeviceBrick;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportService" /> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public ImportService(IArchitectureElement serviceOwner)
            : base(myFunctionModelId, serviceId, serviceOwner)
        {
            // Direct cast, so constructing the service with an owner that is not a DeviceBrick
            // throws InvalidCastException here.
            this.deviceBrick = (DeviceBrick)serviceOwner;

            // The root device holds the state attributes read later (Synchronized, IsEditing,
            // downgraded communication and mode) and the VGP attribute.
            this.systemDeviceBrick = this.deviceBrick.GetRootDevice();

            // The as cast yields null when the parameters manager does not implement
            // IDtmParametersManagerPort; BeforeRun and AfterRun then skip the model load and the
            // consistency calls.
            this._dtmParametersManagerPort = this.deviceBrick.ParametersManager as IDtmParametersManagerPort;

            // Looked up by joining the kernel domain id with the fixed brick path; this manager
            // shows the file dialog and most message boxes of the import.
            this.functionManager =
                this.deviceBrick.Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(
                    this.deviceBrick.Kernel.DomainId + functionManagerBrickPath);
        }

        /// <summary>
        /// Verify Before Run
        /// </summary>
        /// <param name="arguments">the arguments</param>
        /// <returns>Boolean</returns>
        public override bool BeforeRun(params object[] arguments)
        {
            this.UtilityClass = new DriveFunctionsUtility();
            // The list is rebuilt on every run, so repeated runs do not pile up duplicate names.
            this.confCommonFiles = new List<string>();
            this.confCommonFiles.Add("CfgCommonNotFactVar.cfg");
            this.confCommonFiles.Add("CfgCommonPrm.cfg");
            this.confCommonFiles.Add("CfgParametersProtectionVar.cfg");
            this.confCommonFiles.Add("CfgHmiConfigurationsNameVar.cfg");
            this.confCommonFiles.Add("CfgBaseNotFactVar.cfg");

            if (this._dtmParametersManagerPort != null)
            {
                // The version map is loaded only once per service instance and reused by later
                // runs; if the model is missing it stays null and the load is retried next run.
                if (this.dictionaryOfFileNamesAndTheirVersion == null)
                {
                    this.deviceParameterModel = this._dtmParametersManagerPort.GetModel("DeviceParameters");
                    if (this.deviceParameterModel != null)
                    {
                        // Maps supported file names to their version strings; its keys decide
                        // which package entries are stored and its values supply the version
                        // passed to SetFileContent.
                        this.dictionaryOfFileNamesAndTheirVersion =
                            this.deviceParameterModel.GetSupportedFileDetails();
                    }
                }

                // Consistency stays disabled for the whole run and is turned back on in AfterRun,
                // so the many SetFileContent calls happen while it is off.
                this._dtmParametersManagerPort.DisableConsistency();
            }

            // A new protection manager and option holder per run; BeforeDownload fills
            // transferRights through ReadConfigurationInfo.
            this.protectionManager = new ProtectionManager(this.deviceBrick);
            this.transferRights = new ProtectionOptions();
            return base.BeforeRun(arguments);
        }

        /// <summary>
        /// Verify After Run.
        /// </summary>
        /// <param name="interupted">If set to <c>true</c> [interupted].</param>
        /// <param name="arguments">the arguments</param>
        /// <returns>Object</returns>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            if (this._dtmParametersManagerPort != null)
            {
                // Matches the DisableConsistency call made in BeforeRun.
                this._dtmParametersManagerPort.EnableConsistency();
            }

            return base.AfterRun(interupted, arguments);
        }

        /// <summary>
        /// Executes the function.
        /// </summary>
        /// <returns>true if the function was executed successfuly else fasle</returns>
        protected override bool ExecuteFunction()
        {
            // True only when the DTM is online and an edit is in progress; the user has already
            // been told, and the whole import is skipped while still returning true.
            if (!this.CheckForModfiedData())
            {
                string extptemp = Properties.Resource.Confpackage_Extension;
                // The dialog opens on the desktop folder with the default file name and extension
                // taken from the resources.
                FileDialogSettings fileDialogSettings = new FileDialogSettings("OpenFileDialog", Environment.GetFolderPath(Environment.SpecialFolder.Desktop), Properties.Resource.Confpackage_FileName, extptemp, false);
                object[] resultOfFunctionManagerCall = this.functionManager.DisplayFileDialogBox(fileDialogSettings);
                // Only a first result element equal to 1 continues; element 1 is then read as the
                // FileDialogSettings carrying the selected path.
                if (resultOfFunctionManagerCall != null && resultOfFunctionManagerCall.Length > 0
                    && resultOfFunctionManagerCall[0] != null && (int)resultOfFunctionManagerCall[0] == 1)
                {
                    // ValidateModification returns false when the parameters service reports
                    // false, which ends the import without a message.
                    if (this.ValidateModification())
                    {
                        string filePath = ((FileDialogSettings)resultOfFunctionManagerCall[1]).SelectedFile;

                        FileInfo fileInfo = new FileInfo(filePath);
                        // Only an existing file whose extension is .cfg in any letter case goes
                        // on, so "Pack.CFG" passes; other selections end silently.
                        if (fileInfo.Exists && fileInfo.Extension.Equals(".cfg", StringComparison.InvariantCultureIgnoreCase))
                        {
                            byte[] fileData = File.ReadAllBytes(filePath);

                            // An empty file gets the import failure warning below instead of being
                            // unzipped.
                            if (fileData.Length != 0)
                            {
                                bool downloadToDevice = false;
                                bool cancelTheOperation = false;

                                // Returns true when the user answered Yes to storing on the
                                // device; Cancel is reported through the ref flag, and No leaves
                                // both false so the import goes to the project only.
                                downloadToDevice = this.CheckAndConfirmToImportToDevice(ref cancelTheOperation);

                                if (!cancelTheOperation)
                                {
                                    // Failure to unzip, or a zip with no file entries, shows the
                                    // import failure warning.
                                    if (this.UnZipTheConfPackageFile(fileData))
                                    {
                                        // .pck file content should be verified after unzip.
                                        this.DecodeThePckAndCompatibilityFiles();

                                        // The compatibility check runs only when both maps exist
                                        // and the package supplied a PrdConfigPackCompat.cfg
                                        // entry; otherwise entries are stored without it.
                                        if (this.dictionaryOfFileNameAndData != null && this.dictionaryOfFileNamesAndTheirVersion != null &&
                                            this.dictionaryOfFileNameAndData.ContainsKey("PrdConfigPackCompat.cfg"))
                                        {
                                            byte[] importedCompatData = this.dictionaryOfFileNameAndData["PrdConfigPackCompat.cfg"];

                                            if (importedCompatData != null && importedCompatData.Length != 0)
                                            {
                                                // The project side of the comparison is read from
                                                // the model under category and name
                                                // "PrdConfigPackCompat", version "V1".
                                                byte[] filePathContent = this.deviceParameterModel.GetFileContent(
                                                    "PrdConfigPackCompat",
                                                    "V1",
                                                    string.Empty);
                                                // CheckForCompatibility has already shown its
                                                // message when it returns false, and nothing has
                                                // been written to the model yet, so returning here
                                                // leaves the project untouched.
                                                if (!this.CheckForCompatibility(importedCompatData, filePathContent, downloadToDevice, null))
                                                {
                                                    return true;
                                                }
                                            }
                                        }

                                        if (this.dictionaryOfFileNamesAndTheirVersion != null && this.dictionaryOfFileNameAndData != null)
                                        {
                                            // Each extracted entry is mapped to a category and
                                            // file name; entries left with a null fileName are not
                                            // stored.
                                            foreach (var fileNameAndDataObj in this.dictionaryOfFileNameAndData)
                                            {
                                                string fileName = null;
                                                string category = null;
                                                string fullPathForIncompatibilty = fileNameAndDataObj.Key;
                                                if (fullPathForIncompatibilty.Equals("PrdConfigPackCompat.cfg"))
                                                {
                                                    // Compatiability File 
                                                    category = "PrdConfigPackCompat";
                                                    fileName = "PrdConfigPackCompat";
                                                }
                                                else
                                                {
                                                    // according to path and resultant incompatibilty file path eg. fullPathForIncompatibilty = Custom/Conf1/CusConfValues.cfg resultedPathForIncompatibilty= Custom/Conf1/
                                                    string[] splitedFileDetails = fullPathForIncompatibilty.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

                                                    // The first path segment selects the layout: Custom
                                                    // or OEM configuration files, or Modules Ethernet
                                                    // files.
                                                    if (splitedFileDetails[0].Equals("Custom") || splitedFileDetails[0].Equals("OEM"))
                                                    {
                                                        // Needs exactly three segments with the middle one
                                                        // containing "Conf"; for "OEM/Conf2/Values.cfg" the
                                                        // category is "OEM/Conf2" and the file name
                                                        // "Values".
                                                        if (splitedFileDetails.Length == 3 && splitedFileDetails[1].Contains("Conf"))
                                                        {
                                                            category = splitedFileDetails[0] + "/" + splitedFileDetails[1];
                                                            // Takes the text before the first dot, so "A.b.cfg"
                                                            // gives "A".
                                                            fileName = splitedFileDetails[2].Split('.')[0];
                                                            if (splitedFileDetails[1] == "Conf1" || splitedFileDetails[1] == "Conf2" || splitedFileDetails[1] == "Conf3")
                                                            {
                                                                // For Conf1 to Conf3, under Custom or OEM alike, the
                                                                // matching offline state parameter is updated, e.g.
                                                                // "CusConf2Value" for Conf2.
                                                                this.UtilityClass.UpdateDeviceStateParamOffline(this.deviceBrick, "Cus" + splitedFileDetails[1] + "Value");
                                                            }
                                                        }
                                                    }
                                                    else if (splitedFileDetails[0].Equals("Modules"))
                                                    {
                                                        // Segments 2, 3 and 5 are checked while 1 and 4 may
                                                        // hold anything; "Modules/X/1/BAS/Y/Config.eth" maps
                                                        // to EthernetEmb.
                                                        if (splitedFileDetails.Length >= 6 && splitedFileDetails[2].Equals("1"))
                                                        {
                                                            if (splitedFileDetails[3].Equals("ADV") || splitedFileDetails[3].Equals("BAS"))
                                                            {
                                                                if (splitedFileDetails[5].Equals("Config.eth"))
                                                                {
                                                                    fileName = category = "EthernetEmb";
                                                                }
                                                            }
                                                        }
                                                        else if (splitedFileDetails.Length >= 6 && splitedFileDetails[2].Equals("A") &&
                                                            splitedFileDetails[3].Equals("ADV") && splitedFileDetails[5].Equals("Config.eth"))
                                                        {
                                                            // Reached only when segment 2 is "A" and segment 3
                                                            // is "ADV", so an "A" path with "BAS" stays
                                                            // unmapped.
                                                            fileName = category = "ComOption";

                                                        }

                                                    }
                                                }

                                                // Entries whose name is unmapped or absent from the
                                                // supported file map are skipped without a message.
                                                if (fileName != null && this.dictionaryOfFileNamesAndTheirVersion.ContainsKey(fileName))
                                                {
                                                    // The "EthernetEmb" test also matches names
                                                    // containing "EthernetEmbV2", so this block only
                                                    // fires for the EthernetEmb mapping from the Modules
                                                    // branch.
                                                    if (fileName.Contains("EthernetEmbV2") || fileName.Contains("EthernetEmb"))
                                                    {
                                                        // With downgraded communication, the mode string
                                                        // decides; any mode other than the two constants
                                                        // leaves the name unchanged.
                                                        if (this.DowngradedCom())
                                                        {
                                                            switch (this.DowngradedMode())
                                                            {
                                                                case _DRIVE_SUPR_CMPT_MODE:
                                                                    fileName = "EthernetEmbV2";
                                                                    break;
                                                                case _DRIVE_LESS_CMPT_MODE:
                                                                    fileName = "EthernetEmb";
                                                                    break;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Without downgraded communication the drive VGP
                                                            // value decides; a missing attribute leaves the name
                                                            // unchanged.
                                                            IAttribute vgp = this.systemDeviceBrick.ParametersManager.GetAttribute(VGPPath);
                                                            if (vgp != null)
                                                            {
                                                                if (vgp.AsString().Equals("0"))   //drive less mode compatible version
                                                                {
                                                                    fileName = "EthernetEmb";
                                                                }
                                                                else
                                                                {
                                                                    fileName = "EthernetEmbV2"; // V2 for drive sup
                                                                }
                                                            }
                                                        }

                                                    }

                                                    // The version is looked up with the possibly renamed
                                                    // file name, so the map must also hold EthernetEmb
                                                    // or EthernetEmbV2 or the indexer throws
                                                    // KeyNotFoundException.
                                                    this.deviceParameterModel.SetFileContent(fileName, this.dictionaryOfFileNamesAndTheirVersion[fileName], fileNameAndDataObj.Value, category, string.Empty);
                                                }
                                            }
                                        }

                                        // The device receives the whole original package bytes,
                                        // not the extracted entries.
                                        if (downloadToDevice)
                                        {
                                            this.DownloadToDevice(fileData);
                                        }
                                        else
                                        {
                                            // The resource culture is set to the UI culture before
                                            // reading message strings so the dialog is localised;
                                            // the setting is static and affects later resource
                                            // lookups too.
                                            CultureInfo currentLanguage = this.kernel.ServicesManager.GetUICulture();                                            
                                            if (currentLanguage != null)
                                            {
                                                Properties.Resource.Culture = currentLanguage;
                                            }

                                            MsgConf messageConfig = new MsgConf { defaultResultButton = MsgBt.ok, buttonsList = MsgStyle.ok, iconType = MsgIco.none, title = Properties.Resource.Message_Title_ImportConfiguration };
                                            if (this.functionManager!=null)
                                            {
                                                string messageDescription = Properties.Resource.Message_ImportSuccesful;
                                                this.functionManager.DisplayMessageDialogBox(messageConfig, new List<string>() { messageDescription });
                                            }                                            
                                        }

                                        // The change event is sent after both branches, including
                                        // after a failed device download.
                                        this.kernel.ServicesManager.NotifyEvent("OnParameterChanged", "<OnParameterChanged/>");
                                    }
                                    else
                                    {
                                        // Reached when the package could not be unzipped.
                                        this.SetImpportWarningMessage(filePath);
                                    }
                                }
                            }
                            else
                            {
                                this.SetImpportWarningMessage(filePath);
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Validates the modification.
        /// </summary>
        /// <returns>Retruns false if the data is modified and if it's rejected</returns>
        protected bool ValidateModification()
        {
            // Stays true when the service is not registered or does not answer with a boolean
            // first element.
            bool isSuccess = true;

            if (this.kernel.ServicesManager.SynchronousServiceRegistered("ParametersManagerServices"))
            {
                object[] arguments = new object[2] { PMServicesType.GetModifiedData, TypeOfDatasetChange.Memory };
                // Asks the parameters manager service about modified data in memory; its boolean
                // reply becomes the result.
                object[] result = this.kernel.ServicesManager.ExecuteInternalService("ParametersManagerServices", arguments);
                if (result != null && result.Length > 0 && result[0] is bool)
                {
                    isSuccess = (bool)result[0];
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// Checks for compatibility.
        /// </summary>
        /// <param name="importedCompatData">data imported from zipped file</param>
        /// <param name="projectCompatData">data in the project</param>
        /// <param name="downloadtoDrive">true if the file is to be downloaded to device</param>
        /// <param name="indexToBeTest">array of index to be tested</param>
        /// <returns>
        /// bool to decide compatibility
        /// </returns>
        protected virtual bool CheckForCompatibility(byte[] importedCompatData, byte[] projectCompatData, bool downloadtoDrive, ushort[] indexToBeTest = null)
        {
            // Starts false, so any failure to compare leads to the incompatibility message.
            bool isCompatible = false;
            // Both sides lose their 12-byte header framing and are parsed into 23 ushort slots.
            ushort[] importedData = this.parseCompatData(this.GetActualData(importedCompatData));
            ushort[] projectData = this.parseCompatData(this.GetActualData(projectCompatData));
            if (indexToBeTest == null)
            {
                if (downloadtoDrive)
                {
                    // The device download case compares one more slot, 7, than the project-only
                    // case.
                    indexToBeTest = new ushort[] { 11, 12, 15, 16, 17, 18, 14, 22, 7 };
                }
                else
                {
                    indexToBeTest = new ushort[] { 11, 12, 15, 16, 17, 18, 14, 22 };
                }
            }

            // Read now only to pick which incompatibility message to show below.
            IAttribute isSynchronizeAttribute = this.systemDeviceBrick.ExtraDataParametersManager.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value") as IAttribute;
            // Both arrays come from parseCompatData and so have 23 elements, which lets every
            // listed index up to 22 be read.
            if (importedData != null && projectData != null && importedData.Length == projectData.Length)
            {
                isCompatible = true;
                for (int index = 0; index < indexToBeTest.Length; index++)
                {
                    int actualIndex = indexToBeTest[index];
                    // The first differing slot ends the loop; e.g. imported[11]=3 and
                    // project[11]=4 make the result false without checking the rest.
                    if (importedData[actualIndex] != projectData[actualIndex])
                    {
                        isCompatible = false;
                        break;
                    }
                }
            }

            if (isCompatible == false)
            {
                CultureInfo currentLanguage = this.kernel.ServicesManager.GetUICulture();
                if (currentLanguage != null)
                {
                    Properties.Resource.Culture = currentLanguage;
                }

                MsgConf messageConfig = new MsgConf();
                messageConfig.defaultResultButton = MsgBt.ok;
                messageConfig.buttonsList = MsgStyle.ok;
                messageConfig.iconType = MsgIco.none;
                messageConfig.title = Properties.Resource.Message_Title_ImportConfiguration;
                if (this.functionManager!=null)
                {
                    string messageDescription = Properties.Resource.Message_ImportNotCompatibleWithProject;
                    // When the device is synchronized ("YES") the general incompatibility text
                    // replaces the project-specific one.
                    if (isSynchronizeAttribute != null && isSynchronizeAttribute.AsString() == "YES")
                    {
                        messageDescription = Properties.Resource.Message_ImportNotCompatible;
                    }
                    this.functionManager.DisplayMessageDialogBox(messageConfig, new List<string>() { messageDescription });
                }                
            }

            // False makes ExecuteFunction end the import before anything is written.
            return isCompatible;
        }

        /// <summary>
        /// Protection unlock
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="currentAction">current action</param>
        /// <returns>data</returns>
        protected object[] ProtectionUnlock(IDeviceBrick device, int currentAction)
        {
            object[] unlockResults = null;
            // Returns null when the device has no ProtectionUnlock service; BeforeDownload then
            // leaves the download refused.
            if (device.SynchronousServiceExists("ProtectionUnlock"))
            {
                // The action code is passed as the only argument to the device service.
                unlockResults = device.ExecuteSynchronousDeviceService("ProtectionUnlock", new object[] { currentAction });
            }

            return unlockResults;
        }

        /// <summary>
        /// Protection relock
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="userPassword">user password</param>
        protected void ProtectionRelock(IDeviceBrick device, string userPassword)
        {
            if (device.SynchronousServiceExists("ProtectionRelock"))
            {
                // The password is converted to a SecureString by ProtectionUtilities before being
                // passed.
                device.ExecuteSynchronousDeviceService("ProtectionRelock", new object[] { ProtectionUtilities.ToSecureString(userPassword) });
            }
        }



        /// <summary>
        /// downgrade mode compatablity
        /// </summary>
        /// <returns></returns>      
        private bool DowngradedCom()
        {
            // Defaults to false when there is no root device.
            bool downgradedCom = false;

            if (this.systemDeviceBrick != null)
            {
                // The element is cast directly to IAttribute and read as a boolean.
                downgradedCom = ((IAttribute)this.systemDeviceBrick.ExtraDataParametersManager.GetElement(DOWNGRADEDCOMPATH)).AsBoolean();
            }

            return downgradedCom;
        }

        /// <summary>
        /// downgrade mode string
        /// </summary>
        /// <returns></returns>
        private string DowngradedMode()
        {
            // The empty default, used when there is no root device, matches neither mode constant,
            // so the file name is left as it is.
            string downgradedMode = string.Empty;

            if (this.systemDeviceBrick != null)
            {
                downgradedMode = ((IAttribute)this.systemDeviceBrick.ExtraDataParametersManager.GetElement(DOWNGRADEDMODEPATH)).AsString();
            }

            return downgradedMode;
        }

        /// <summary>
        /// Parses the compatibility.
        /// </summary>
        /// <param name="compatData">The compat data to be parsed.</param>
        /// <returns>Returns parsed data</returns>
        private ushort[] parseCompatData(byte[] compatData)
        {
            // At most 22 big-endian 16-bit words are read; a trailing odd byte is ignored.
            const int indexLength = 22;
            // The array has 23 slots and the loop fills at most 22, so slot 22 stays zero whatever
            // the input length.
            ushort[] parsedData = new ushort[indexLength + 1];
            byte[] tempBuffer = new byte[2];
            for (int index = 0; index < (compatData.Length / 2); index++)
            {
                if (index == indexLength)
                {
                    break;
                }

                // Bytes are swapped before BitConverter, so on a little-endian machine 0x01,0x02
                // gives 0x0102 = 258.
                tempBuffer[0] = compatData[index * 2 + 1];
                tempBuffer[1] = compatData[index * 2];
                parsedData[index] = BitConverter.ToUInt16(tempBuffer, 0);
            }

            if ((compatData.Length / 2) == indexLength)
            {
                parsedData[indexLength] = 0;
            }

            return parsedData;
        }
        #region Download to device

        /// <summary>
        /// Imports to device.
        /// </summary>
        /// <param name="arguments">the arguments</param>
        private void ImportToDevice(object arguments)
        {
            // Runs on the worker thread started by DownloadToDevice; the package bytes arrive as
            // the thread argument.
            byte[] data = arguments as byte[];
            bool statuc = true;
            // The package is always written to this fixed path on the device, opened in write
            // mode.
            string filePath = "User:/Drive/Conf/ConfPackage.cfg";
            bool error = false;
            bool commTimeout = false;
            string errorMessage = null;
            object[] resultOfTransfer = null;
            FileTransferArgs fileTransferArgs = new FileTransferArgs();
            fileTransferArgs.FileOpenMode = "w";
            fileTransferArgs.FilePath = filePath;
            fileTransferArgs.OperationAborted = false;
            fileTransferArgs.DataToTransfer = data;
            // A connection already in timeout skips the transfer and is reported as a
            // communication time out.
            if (!this.deviceBrick.protocolsManager.IsInTimeout())
            {
                resultOfTransfer = this.deviceBrick.protocolsManager.ExecuteCommunicationService("DownloadFile", new object[] { fileTransferArgs });
            }
            else
            {
                commTimeout = true;
            }

            if (resultOfTransfer != null && resultOfTransfer.Length > 1)
            {
                // The first element is parsed into error; any value other than "true", or a
                // missing result, leaves it false and the transfer is treated as failed with
                // element 1 as the message.
                bool.TryParse(resultOfTransfer[0].ToString(), out error);
                if (!error)
                {
                    errorMessage = resultOfTransfer[1] as string;
                }
            }

            // The non-short-circuit | reads the timeout state again after the transfer; a timeout
            // takes precedence over the transfer message.
            if (this.deviceBrick.protocolsManager.IsInTimeout() | commTimeout)
            {
                statuc = false;
                this.importStatusData.Status = "Communication time out";
            }
            else if (!error)
            {
                statuc = false;
                this.importStatusData.Status = errorMessage;
            }

            // downloadStatus is read by DownloadToDevice after Join, which makes the write visible
            // there.
            this.downloadStatus = statuc;
            // ImportCompleted is set after Status, so anything watching the flag finds the status
            // text already written.
            this.importStatusData.ImportCompleted = true;
        }

        /// <summary>
        /// Before download
        /// </summary>
        /// <param name="arguments">the arguments.</param>
        /// <returns>
        /// boolean
        /// </returns>
        private bool BeforeDownload(object arguments)
        {
            // Reset on every download so a previous unlock does not trigger a relock.
            bool statusData = false;
            this.relockingOfDeviceRequired = false;
            this.userPassword = string.Empty;

            // Reading of CurrentDriveUserRight and CurrentDriveState parameters
            this.protectionManager.ReadConfigurationInfo(this.transferRights);
            // Dlr 2 refuses with a message and Dlr 3 allows the download whatever the drive state.
            int DLRstatus = this.transferRights.Dlr;
            ProtectionOptions.DriveState PSSTstatus = (ProtectionOptions.DriveState)this.transferRights.Psst;

            if (DLRstatus == 2)
            {
                CultureInfo currentLanguage = this.kernel.ServicesManager.GetUICulture();
                if (currentLanguage != null)
                {
                    Properties.Resource.Culture = currentLanguage;
                }

                MsgConf messageConfig = new MsgConf();
                messageConfig.title = Properties.Resource.PROTECTION;
                messageConfig.iconType = MsgIco.none;
                messageConfig.buttonsList = MsgStyle.ok;
                List<string> messageDescripition = new List<string>() { Properties.Resource.STORE_TO_DEVICE_NOT_ALLOWED };
                this.deviceBrick.FunctionManager.DisplayMessageDialogBox(messageConfig, messageDescripition);
            }
            else if (PSSTstatus == ProtectionOptions.DriveState.OPEN ||
                    PSSTstatus == ProtectionOptions.DriveState.USER ||
                    DLRstatus == 3)
            {
                statusData = true;
            }
            else if (PSSTstatus == ProtectionOptions.DriveState.EXPERT)
            {
                object[] returnResult = null;
                // In EXPERT state the device is asked to unlock with action code 2.
                returnResult = this.ProtectionUnlock(this.deviceBrick, 2);

                // At least four result elements are needed; otherwise the download is refused
                // without a message.
                if (returnResult != null && returnResult.Length > 3)
                {
                    statusData = false;

                    // Element 2 true refuses silently; element 2 false with element 0 true
                    // succeeds, keeps the password from element 3 and schedules a relock.
                    if ((bool)returnResult[2] == false)
                    {
                        if ((bool)returnResult[0])
                        {
                            this.userPassword = returnResult[3] as string;
                            statusData = true;
                            this.relockingOfDeviceRequired = true;
                        }
                        else
                        {
                            // Element 0 false reports an important error and refuses the download.
                            this.kernel.ServicesManager.NotifyError(ErrorLevel.Important, Properties.Resource.ERROR_CANNOT_UNLOCK);
                        }
                    }
                }
            }

            // Any drive state not handled above leaves the download refused.
            return statusData;
        }

        /// <summary>
        /// After download
        /// </summary>
        /// <param name="arguments">the arguments.</param>
        /// <returns>
        /// boolean
        /// </returns>
        private bool AfterDownload(object arguments)
        {
            // Relocks only when BeforeDownload unlocked the device, using the password it kept.
            if (this.relockingOfDeviceRequired)
            {
                this.ProtectionRelock(this.deviceBrick, this.userPassword);
            }

            return true;
        }

        /// <summary>
        /// Downloads to device.
        /// </summary>
        /// <param name="arguments">the arguments</param>
        private void DownloadToDevice(object arguments)
        {
            // Non-byte data or a refusal from BeforeDownload ends here with no further message.
            if (arguments is byte[] && this.BeforeDownload(arguments))
            {
                try
                {
                    this.importStatusData = new ImportStatusData();
                    this.importStatusData.ImportCompleted = false;
                    // The transfer runs on a worker thread while this thread shows the status
                    // dialog bound to the shared importStatusData.
                    Thread downloadToDevice = new Thread(this.ImportToDevice);

                    downloadToDevice.Start(arguments);
                    this.functionManager.DisplayComplexDialogBox("ImportStatusDialog", new object[] { "ImportStatusDialog", this.importStatusData });
                    // Join waits for the transfer to finish, so downloadStatus is final before the
                    // finally block reads it.
                    downloadToDevice.Join();
                }
                finally
                {
                    // Running in finally makes the relock happen even if the dialog or thread
                    // start throws.
                    this.AfterDownload(arguments);
                    CultureInfo currentLanguage = this.kernel.ServicesManager.GetUICulture();
                    if (currentLanguage != null)
                    {
                        Properties.Resource.Culture = currentLanguage;
                    }

                    MsgConf messageConfig = new MsgConf { defaultResultButton = MsgBt.ok, buttonsList = MsgStyle.ok, iconType = MsgIco.none, title = Properties.Resource.Message_Title_ImportConfiguration };
                    string messageDescription = string.Empty;
                    if (this.functionManager!=null)
                    {
                        if (this.downloadStatus)
                        {
                            messageDescription = Properties.Resource.Message_ImportSuccesfulToDevice;
                        }
                        else
                        {
                            messageDescription = Properties.Resource.Message_ImportFailedToDevice;
                        }
                    }
                    // A closing message is displayed only when the download succeeded.
                    if (this.downloadStatus && this.functionManager!=null)
                    {
                        this.functionManager.DisplayMessageDialogBox(messageConfig, new List<string>() { messageDescription });
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Checks for download to device.
        /// </summary>
        /// <param name="CancelTheOperation">if set to <c>true</c> then cancel the operation.</param>
        /// <returns>true if the file is to be downloaded to device else false</returns>
        private bool CheckAndConfirmToImportToDevice(ref bool CancelTheOperation)
        {
            bool downloadToDevice = false;

            // Same Synchronized attribute that CheckForCompatibility reads to choose its message.
            string synchronizedStatePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";

            IAttribute isSynchronizedAttribute = this.systemDeviceBrick.ExtraDataParametersManager.GetElement(synchronizedStatePath) as IAttribute;
            // When the device is not synchronized the user is not asked, the result is false and
            // the cancel flag is untouched.
            if (isSynchronizedAttribute != null && isSynchronizedAttribute.AsString() == "YES")
            {
                CultureInfo currentLanguage = this.kernel.ServicesManager.GetUICulture();
                if (currentLanguage != null)
                {
                    Properties.Resource.Culture = currentLanguage;
                }

                MsgConf messageConfig = new MsgConf();
                messageConfig.defaultResultButton = MsgBt.yes;
                messageConfig.buttonsList = MsgStyle.yesNoCancel;
                messageConfig.iconType = MsgIco.question;
                messageConfig.title = Properties.Resource.Message_Title_ImportConfiguration;
                if (this.functionManager!=null)
                {
                    // Yes requests the device download, Cancel sets the cancel flag, and No leaves
                    // both false.
                    MsgBt result = this.functionManager.DisplayMessageDialogBox(messageConfig, new List<string>() { Properties.Resource.Message_ImportToDevice });

                    if (result == MsgBt.yes)
                    {
                        downloadToDevice = true;
                    }
                    else if (result == MsgBt.cancel)
                    {
                        CancelTheOperation = true;
                    }
                }
            }

            return downloadToDevice;
        }

        /// <summary>
        /// Gets the actual data.
        /// </summary>
        /// <param name="fileData">byte data</param>
        /// <returns>byte contatining file data</returns>
        private byte[] GetActualData(byte[] fileData)
        {
            byte[] actualDatofFile = new byte[0];
            // The first 8 bytes and the last 4 are dropped; a 20-byte input yields bytes 8 to 15.
            ushort headerLength = 12;
            // Null input or input shorter than 12 bytes returns an empty array, which parses to
            // all zero slots.
            if (fileData != null && fileData.Length != 0 && fileData.Length >= headerLength)
            {
                actualDatofFile = new byte[fileData.Length - headerLength];
                Array.Copy(fileData, headerLength - 4, actualDatofFile, 0, fileData.Length - headerLength);
            }

            return actualDatofFile;
        }

        /// <summary>
        /// Checks for modfied data.
        /// </summary>
        /// <returns>Returns true if the data is modified else returns false</returns>
        private bool CheckForModfiedData()
        {
            bool hasModifiedData = false;

            // Pending edits are only checked online; offline this always returns false.
            if (this.kernel.DtmMode == DtmMode.OnLine)
            {
                string isEditingPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#IsEditing";
                if (this.systemDeviceBrick != null)
                {
                    IAttribute isSynchronizeAttribute = this.systemDeviceBrick.ExtraDataParametersManager.GetElement(isEditingPath) as IAttribute;
                    // An IsEditing value of true blocks the import and tells the user to apply or
                    // cancel first.
                    if (isSynchronizeAttribute != null && isSynchronizeAttribute.AsBoolean())
                    {
                        hasModifiedData = true;
                        CultureInfo currentLanguage = this.kernel.ServicesManager.GetUICulture();
                        if (currentLanguage != null)
                        {
                            Properties.Resource.Culture = currentLanguage;
                        }

                        MsgConf messageConfig = new MsgConf { defaultResultButton = MsgBt.ok, buttonsList = MsgStyle.ok, iconType = MsgIco.none, title = Properties.Resource.Message_Title_ImportConfiguration };
                        if (this.functionManager!=null)
                        {
                            this.functionManager.DisplayMessageDialogBox(messageConfig, new List<string>() { Properties.Resource.Message_ApplyCancelBeforeImport });
                        }                        
                    }
                }
            }

            return hasModifiedData;
        }

        /// <summary>
        /// UnZips the configuration package file.
        /// </summary>
        /// <param name="confPackageFileData">The conf package file data.</param>
        /// <returns>returns true if the file is unZipped successfully else returns flase</returns>
        private bool UnZipTheConfPackageFile(byte[] confPackageFileData)
        {
            bool IsSuccess = false;
            try
            {
                // Ionic.Zip reads the package entries from memory.
                using (ZipInputStream inputStream = new ZipInputStream(new MemoryStream(confPackageFileData)))
                {
                    // Recreated on every unzip so entries from an earlier import are not mixed in.
                    this.dictionaryOfUploadedFilesAndData = new Dictionary<string, byte[]>();
                    ZipEntry zipEntry;
                    while ((zipEntry = inputStream.GetNextEntry()) != null)
                    {
                        if (!zipEntry.IsDirectory && zipEntry.FileName != null)
                        {
                            // Directory parts are dropped, so "Custom/Conf1/x.cfg" is stored as
                            // "x.cfg".
                            int pos = zipEntry.FileName.LastIndexOf("/", StringComparison.Ordinal);
                            string fileName = zipEntry.FileName;
                            if (pos != -1)
                            {
                                pos++;
                                fileName = zipEntry.FileName.Substring(pos, zipEntry.FileName.Length - pos);
                            }

                            // The first entry with a given base name wins; later entries with the
                            // same name are not read.
                            if (!this.dictionaryOfUploadedFilesAndData.ContainsKey(fileName))
                            {
                                byte[] data;
                                using (MemoryStream entryStream = new MemoryStream())
                                {
                                    inputStream.CopyTo(entryStream);
                                    data = entryStream.ToArray();
                                }

                                this.dictionaryOfUploadedFilesAndData.Add(fileName, data);
                                // True as soon as one file has been stored.
                                IsSuccess = true;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception while reading makes the unzip fail, even if some entries were
                // already stored.
                IsSuccess = false;
            }

            return IsSuccess;
        }

        /// <summary>
        /// Decodes the PCK and compatibility files.
        /// </summary>
        private void DecodeThePckAndCompatibilityFiles()
        {
            // Recreated on each decode; it stays empty unless the package held exactly three
            // distinct files.
            this.dictionaryOfFileNameAndData = new Dictionary<string, byte[]>();
            int confPackLength = 3;
            if (this.dictionaryOfUploadedFilesAndData != null && this.dictionaryOfUploadedFilesAndData.Count == confPackLength)
            {
                foreach (KeyValuePair<string, byte[]> fileNamesAndData in this.dictionaryOfUploadedFilesAndData)
                {
                    // Conf.pck is a sequence of records: one name-length byte, the name, a 4-byte
                    // big-endian size, then the data.
                    if (fileNamesAndData.Key.Equals("Conf.pck"))
                    {
                        byte[] pckFileData = fileNamesAndData.Value;
                        byte fileNameLengthAsByte;
                        int fileNameLastStringIndex = 0;
                        while (fileNameLastStringIndex < pckFileData.Length)
                        {
                            fileNameLengthAsByte = (byte)pckFileData[fileNameLastStringIndex];
                            fileNameLastStringIndex++;
                            // Stops when fewer bytes remain than the name plus its 4-byte size
                            // field.
                            if (pckFileData.Length - fileNameLastStringIndex < fileNameLengthAsByte + 4)
                            {
                                break;
                            }

                            byte[] fileNameLength = new byte[(int)fileNameLengthAsByte];
                            Array.Copy(pckFileData, fileNameLastStringIndex, fileNameLength, 0, fileNameLength.Length);
                            string fileName = Encoding.ASCII.GetString(fileNameLength);
                            fileNameLastStringIndex += fileNameLengthAsByte;

                            byte[] fileDataLength = new byte[4];

                            Array.Copy(pckFileData, fileNameLastStringIndex, fileDataLength, 0, fileDataLength.Length);
                            // Reversing before BitConverter reads the size big-endian on a
                            // little-endian machine; bytes 00 00 01 00 give 256.
                            Array.Reverse(fileDataLength);
                            uint fileDataAsUint = BitConverter.ToUInt32(fileDataLength, 0);
                            fileNameLastStringIndex += fileDataLength.Length;
                            // A size larger than the remaining bytes stops decoding, keeping the
                            // records decoded so far.
                            if (fileDataAsUint > (uint)(pckFileData.Length - fileNameLastStringIndex))
                            {
                                break;
                            }

                            byte[] fileData = new byte[(int)fileDataAsUint];
                            Array.Copy(pckFileData, fileNameLastStringIndex, fileData, 0, fileData.Length);
                            fileNameLastStringIndex += fileData.Length;

                            // new char[1] holds a single '\0', so null padding is trimmed from
                            // both ends before leading slashes; "/Custom/Conf1/A.cfg\0" becomes
                            // "Custom/Conf1/A.cfg".
                            fileName = fileName.Trim(new char[1]);
                            fileName = fileName.TrimStart('/');

                            // The first record with a given name wins; later duplicates are
                            // dropped.
                            if (!this.dictionaryOfFileNameAndData.ContainsKey(fileName))
                            {
                                this.dictionaryOfFileNameAndData.Add(fileName, fileData);
                            }
                        }
                    }
                    else
                    {
                        // Files other than Conf.pck are kept under their base names, which is how
                        // a top-level PrdConfigPackCompat.cfg reaches the compatibility check.
                        if (!this.dictionaryOfFileNameAndData.ContainsKey(fileNamesAndData.Key))
                        {
                            this.dictionaryOfFileNameAndData.Add(fileNamesAndData.Key, fileNamesAndData.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Show warning message
        /// </summary>
        /// <param name="filePath">file path</param>
        private void SetImpportWarningMessage(string filePath)
        {
            // Any exception while showing the warning is swallowed, so a failed message never ends
            // the import.
            try
            {
                MsgConf messageConfig = new MsgConf();
                messageConfig.title = Properties.Resource.Import_File_Title;
                messageConfig.iconType = MsgIco.error;
                messageConfig.buttonsList = MsgStyle.ok;
                // The null-conditional covers only deviceBrick itself.
                this.deviceBrick?.FunctionManager.DisplayMessageDialogBox(messageConfig, new List<string>() { string.Format(Properties.Resource.Import_File_FailureMessage, filePath) });
            }
            catch (Exception)
            {
            }
        }
    }
}
