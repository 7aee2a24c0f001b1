/*
 * Builds a configuration package from the device parameter model and writes it to the drive over
 * the active protocol. BeforeExecute resets the outcome flag and defines the common file list.
 * DoExecute checks the bundled minizip tool against accepted hashes and checks firmware
 * compatibility before calling DownloadToDrive. DownloadToDrive fills DictionaryOfFileNameAndData
 * with routed file contents, serialises them into Conf.pck, zips that with two side files into
 * ConfPackage.cfg in a new temp folder, and sends the bytes as a file transfer. _transferStatus
 * carries the outcome to EndExecute, which updates configuration counters, may show a signature
 * notice and raises OnParameterChanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using ATS48PlusServicesCommon;
using CommonDtmShared;
using CommonDtmShared.DeviceConfigurationCountersImpl;
using RENLAVO.FM;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using DllCheckSumManager;
using FMP.FileTransfert;
using KernelInterfaces.Architecture;
using KernelInterfaces.Techno;
using ParametersManager.Valorizations.Attributes;
using DeviceBrick = RENLAVO.SysDev.Architecture.DeviceBrick;

namespace Ats48PlusProtocolServices.Download
{
  /// <summary>
  /// service used to download data.
  /// </summary>
  [DefaultService(true)]
  public class DownloadDriveService : ConfigurationTransferBaseService
  {
    private const string DownloadDeviceServiceId = "DownloadDevice";
    private const string CfgFileExtension = ".cfg";
    private const string PrdConfigPackCompatCfg = "PrdConfigPackCompat.cfg";
    private const string ConfPresetIni = "ConfPreset.ini";
    private const string ManifestMf = "MANIFEST.MF";
    private const string MiniZipExe = "minizip.exe";
    /// <summary>
    /// Cfg files that go under /Custom/ConfCmn and are left out of per-configuration copies. The
    /// list is created in BeforeExecute, so BeforeExecute must run before EncodeTheDataToDownload
    /// and BuildConfigDependentFiles.
    /// </summary>
    private List<string> _confCommonFiles;
    /// <summary>
    /// Set only by DownloadToDrive. It is reset in BeforeExecute so that a skipped or failed run
    /// never lets EndExecute update counters.
    /// </summary>
    private bool _transferStatus;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="serviceOwner"></param>
    public DownloadDriveService(IDeviceBrick serviceOwner)
      : base(DownloadDeviceServiceId, serviceOwner)
    {
    }

    /// <summary>
    /// Method executed before the download is executed.
    /// </summary>
    /// <returns>Returns true if the operation was successful else returns false.</returns>
    public override bool BeforeExecute()
    {
      _transferStatus = false;
      UpdateProgressDocument();
      UpdateCurrentOperationLabel(Properties.Resource.DownloadingParameters);
      _confCommonFiles = new List<string>
      {
        "CfgCommonNotFactVar.cfg", 
        "CfgCommonPrm.cfg", 
        "CfgParametersProtectionVar.cfg", 
        "CfgHmiConfigurationsNameVar.cfg", 
        "CfgBaseNotFactVar.cfg"
      };


      // The && short-circuits, so base.BeforeExecute runs only when the Ethernet service
      // preparation returns true.
      return BeforeExecuteEthernetService("DownloadEthernetService", null) && base.BeforeExecute();
    }

    /// <summary>
    /// Execute logic.
    /// </summary>
    /// <param name="arguments"></param>
    /// <returns></returns>
    protected override object[] DoExecute(params object[] arguments)
    {
      bool operationResult = false;
      var zipToolLocation = Path.Combine(kernel?.GetFullAbsoluteBinPath(string.Empty), MiniZipExe);
      if (!string.IsNullOrEmpty(zipToolLocation))
      {
        var dllCheckSumManager = new ValidateDllCheckSum();
        // The copied minizip is run only when its hash matches one of the accepted keys; otherwise
        // operationResult stays false.
        if (dllCheckSumManager.ValidateChecksum(zipToolLocation, Ats48PlusChecksumManager.Ats48PlusChecksumManager.PossibleExeHashKeys))
        {
          if (UploadCompatibilityHandlerObject.CheckForFirmwareCompatibility())
          {
            UpdateCurrentOperationLabel(Properties.Resource.DownloadingParameters);
            operationResult = DownloadToDrive();
          }

          // The label is cleared whether or not the compatibility check passed.
          UpdateCurrentOperationLabel(string.Empty);
        }
      }
      return new object[] {operationResult};
    }

    public override void EndExecute()
    {
      try
      {
        if (CurrentUcAttribute != null) // if attribute != null, only then counter values are set.
        {
          // Counters, the notice and the event all require a successful transfer.
          if (_transferStatus)
          {
            if (DeviceConfigStateCounterUtility.UpdateDeviceConfigCounters(DeviceBrickInstance,
              DeviceConfigStateCounterUtility.StateOperation.Download))
            {
              if (!SystemDeviceBrick.IsPS3FDT())
              {
                //Signature is reset after a Download and hence we need to inform the user.
                if (kernel != null && kernel.IsControlInterfacePlus)
                {
                  // GetFdtIdentification is called twice; an identification containing "Unity"
                  // selects the Unity-specific text.
                  var messageToDisplay =
                    GetFdtIdentification() != null && GetFdtIdentification().AsString().Contains("Unity")
                      ? Properties.Resource.Message_Download_Warn_Signature_Update_Unity_Message
                      : Properties.Resource.Message_Download_Warn_Signature_Update_Message;

                  var messageConf = new MsgConf(MsgIco.Information, MsgStyle.Ok, MsgBt.Ok,
                    Properties.Resource.Message_Title_Download_Status);

                  var messageToDisplayList = new List<string> {messageToDisplay};

                  (DeviceBrickInstance as DeviceBrick)?.functionManager.DisplayMessageDialogBox(
                    messageConf, messageToDisplayList);
                }
                // Raised for non-PS3 frames even when the signature dialog is skipped.
                NotifyToFdtOnParameterChanged();
              }
            }
          }
        }
      }
      catch (Exception)
      {
        // suppressed intentionally
      }
      finally
      {
        // The base end logic runs even if anything above throws.
        base.EndExecute();
      }
    }

    private void NotifyToFdtOnParameterChanged()
    {
      // The event is sent only when ValidateModification accepts a parameter-type change.
      if (ValidateModification(TypeOfDatasetChange.Parameter))
      {
        const string notificationText = "<OnParameterChanged />";
        kernel.ServicesManager.NotifyEvent("OnParameterChanged", notificationText);
      }
    }

    private bool DownloadToDrive()
    {
      bool downloadStatus = false;
      ProgressValue = 1;
      uint fileCounter = (uint) DictionaryOfFileNamesAndTheirVersion.Count;
      uint progCounter = 0;

      NotifyProgress(Properties.Resource.Message_Download_Data, fileCounter, progCounter);
      // Here the data is being prepared
      EncodeTheDataToDownload();
      // Integer division twice gives a quarter. For 9 files, 9/2 = 4 and then 4/2 = 2, so progress
      // reads 0, 2, 4 and finally 9 of 9.
      uint quartFileCounter = fileCounter / 2;
      quartFileCounter /= 2;
      NotifyProgress(Properties.Resource.Message_Download_Data, fileCounter, quartFileCounter);
      byte[] prmFileBody = PrepareConfPackageFile();
      progCounter = fileCounter / 2;
      NotifyProgress(Properties.Resource.Message_Download_Data, fileCounter, progCounter);

      // With a null or empty package nothing is sent, progress stays at half and false is
      // returned.
      if (prmFileBody != null && prmFileBody.Length > 0)
      {
        downloadStatus = DownloadConfPackageFile(prmFileBody);
        if (downloadStatus)
        {
          //Downloads the Ethernet configuration package which is downloaded using different rule.
          EndExecuteEtherNetService("DownloadEthernetService", null);
        }

        NotifyProgress(Properties.Resource.Message_Download_Data, fileCounter, fileCounter);
      }

      _transferStatus = downloadStatus;
      return downloadStatus;
    }

    /// <summary>
    /// This method prepares the dictionary that contains entire content to be transferred to drive. This generates the split configuration files that are part of conf package.
    /// It also generates other static files to be downloaded to drive.
    /// </summary>
    private void EncodeTheDataToDownload()
    {
      // The dictionary is reused across runs, so it is cleared to keep stale entries out of the
      // package. When it is created here it is a SortedDictionary, so package records follow key
      // order, not insertion order.
      if (DictionaryOfFileNameAndData == null)
        DictionaryOfFileNameAndData = new SortedDictionary<string, byte[]>();
      else
        DictionaryOfFileNameAndData.Clear();

      if (DictionaryOfFileNamesAndTheirVersion != null)
      {
        foreach (KeyValuePair<string, string> pair in DictionaryOfFileNamesAndTheirVersion)
        {
          string fileName;
          string fileVersion;
          string originalFileName;
          // The CommOptionCfg key keeps no .cfg extension, which lets the check below recognise
          // it.
          if (pair.Key.Equals("CommOptionCfg"))
          {
            fileName = pair.Key;
            fileVersion = pair.Value;
            originalFileName = pair.Key;
          }
          else
          {
            fileName = pair.Key + CfgFileExtension;
            fileVersion = pair.Value;
            originalFileName = pair.Key;
          }

          // Routing example: key CfgCommonPrm becomes /Custom/ConfCmn/CfgCommonPrm.cfg, while a
          // key Foo becomes /Custom/Conf0/Foo.cfg.
          if (_confCommonFiles.Contains(fileName))
          {
            fileName = "/Custom/ConfCmn/" + fileName;
          }
          else
          {
            // CommOptionCfg is handed, together with the shared dictionary, to the Ethernet
            // service, and continue skips the content lookup here.
            if (fileName.Equals("CommOptionCfg"))
            {
              object[] arguments = { DictionaryOfFileNameAndData, originalFileName, fileVersion };
              ExecuteEtherNetService("DownloadEthernetService", arguments);
              continue;
            }
            if (!fileName.Equals(PrdConfigPackCompatCfg) && !fileName.Equals(ConfPresetIni))
            {
              fileName = "/Custom/Conf0/" + fileName;
            }
          }

          // When a name repeats, the first entry wins.
          if (!DictionaryOfFileNameAndData.ContainsKey(fileName))
          {
            // The third argument is empty here, whereas BuildConfigDependentFiles passes the
            // target name.
            byte[] fileData = DeviceParameterModel.GetFileContent(originalFileName, fileVersion, "");
            if (fileData != null)
              DictionaryOfFileNameAndData.Add(fileName, fileData);
          }
        }

        // Execute the security service for not factory var cfg files
        ExecuteSecurityService("UploadSecurityServices");

        // Add Consistent.log file to the dictionary which tells firmware that this is valid configuration coming from Unity. 
        var fileCountData = new byte[] {0, 13};
        // These Add calls are unguarded, so any of these keys already in the dictionary makes Add
        // throw ArgumentException.
        DictionaryOfFileNameAndData.Add("/Custom/Conf0/Consistent.log", fileCountData);

        //Downloads the customization config based upon the hardware button state.
        DownLoadSavedConfigurationData(fileCountData);


        // Add the CfgBaseNotFactVar.cfg file as part of cfg common files.
        DictionaryOfFileNameAndData.Add("/Common/CfgBaseNotFactVar.cfg",
          new byte[] {0x00, 0x01, 0x07, 0x10, 0x00, 0x03, 0x00, 0x01, 0x00, 0x3D, 0x3C, 0x0F, 0x17});

        // Inserting manifest file all the time.
        byte[] manifestContent = Properties.Resource.MANIFEST;
        DictionaryOfFileNameAndData.Add(ManifestMf, manifestContent);
      }
    }

    private void DownLoadSavedConfigurationData(byte[] fileCountData)
    {
      DriveFunctionsUtility driveFunctionsUtility = new DriveFunctionsUtility();
      // Three offline device-state flags; each one independently adds a customised configuration
      // folder.
      var cusConf1Value = driveFunctionsUtility.ReadDeviceStateParamOffline(DeviceBrickInstance, "CusConf1Value");
      var cusConf2Value = driveFunctionsUtility.ReadDeviceStateParamOffline(DeviceBrickInstance, "CusConf2Value");
      var cusConf3Value = driveFunctionsUtility.ReadDeviceStateParamOffline(DeviceBrickInstance, "CusConf3Value");

      // Example: with only CusConf2Value true, just the /Custom/Conf2/ files and
      // /Custom/Conf2/Consistent.log are added.
      if (cusConf1Value)
      {
        BuildConfigDependentFiles("/Custom/Conf1/");
        const string conf1ConsistentKey = "/Custom/Conf1/Consistent.log";
        if (!DictionaryOfFileNameAndData.ContainsKey(conf1ConsistentKey))
        {
          DictionaryOfFileNameAndData.Add(conf1ConsistentKey, fileCountData);
        }
      }

      if (cusConf2Value)
      {
        BuildConfigDependentFiles("/Custom/Conf2/");
        const string conf2ConsistentKey = "/Custom/Conf2/Consistent.log";
        if (!DictionaryOfFileNameAndData.ContainsKey(conf2ConsistentKey))
        {
          DictionaryOfFileNameAndData.Add(conf2ConsistentKey, fileCountData);
        }
      }

      if (cusConf3Value)
      {
        BuildConfigDependentFiles("/Custom/Conf3/");
        const string conf3ConsistentKey = "/Custom/Conf3/Consistent.log";
        if (!DictionaryOfFileNameAndData.ContainsKey(conf3ConsistentKey))
        {
          DictionaryOfFileNameAndData.Add(conf3ConsistentKey, fileCountData);
        }
      } 
    }

    private void BuildConfigDependentFiles(string confName)
    {
      foreach (KeyValuePair<string, string> pair in DictionaryOfFileNamesAndTheirVersion)
      {
        var fileName = pair.Key + CfgFileExtension;
        var fileVersion = pair.Value;
        // Per-configuration copies leave out the compatibility file, CommOptionCfg and every
        // common file, so those exist once only.
        if (!fileName.Equals(PrdConfigPackCompatCfg) && !fileName.Equals("CommOptionCfg.cfg") &&
            !_confCommonFiles.Contains(fileName))
        {
          fileName = confName + fileName;

          if (!DictionaryOfFileNameAndData.ContainsKey(fileName))
          {
            // Unlike the Conf0 lookup, the full target name is passed as the third argument.
            // Example: confName /Custom/Conf2/ with key Foo gives /Custom/Conf2/Foo.cfg.
            var fileData = DeviceParameterModel.GetFileContent(pair.Key, fileVersion, fileName);
            if (fileData != null)
              DictionaryOfFileNameAndData.Add(fileName, fileData);
          }
        }
      }
    }

    private byte[] PrepareConfPackageFile()
    {
      byte[] tmpContentBytes = null;
      bool hasFailed = false;
      string miniZipFileName = null;
      bool buildPackageResult = false;
      string currentTempFolderPath = null;

      // Without a kernel no temp folder is made, currentTempFolderPath stays null and null is
      // returned.
      if (kernel != null)
      {
        string miniZipFilePath = kernel.GetFullAbsoluteBinPath("");

        //Create the temporary folder and copy the zip tool in that folder
        try
        {
          // A GUID-named folder under the system temp path keeps each call separate; any existing
          // folder of that name is deleted first.
          var tmpDictionaryPath = Path.Combine(Path.GetTempPath(),
            Guid.NewGuid().ToString());
          if (Directory.Exists(tmpDictionaryPath))
          {
            Directory.Delete(tmpDictionaryPath, true);
          }
          Directory.CreateDirectory(tmpDictionaryPath);
          currentTempFolderPath = tmpDictionaryPath;

          //Copy the exe
          string miniZipSourcePath = Path.Combine(miniZipFilePath, MiniZipExe);
          string miniZipTargetPath = Path.Combine(tmpDictionaryPath, MiniZipExe);

          // The tool is copied next to the files because the process runs with that folder as its
          // working directory.
          File.Copy(miniZipSourcePath, miniZipTargetPath, true);

          miniZipFileName = miniZipTargetPath;
        }
        catch (Exception)
        {
          // Any failure here makes the method return null without zipping.
          hasFailed = true;
        }
      }

      //Zip the files using the exe. Note: The zip tool is working in the Temp folder of the working folder.
      if (hasFailed == false && currentTempFolderPath != null)
      {
        var tempConfPackageFilePath = Path.Combine(currentTempFolderPath, "ConfPackage.cfg");
        var arguments = ProcessArguments(tempConfPackageFilePath, currentTempFolderPath);

        var tmpLstByte = new List<byte>();
        // Writes the content for each file to the stream.
        if (DictionaryOfFileNameAndData != null)
        {
          foreach (KeyValuePair<string, byte[]> pair in DictionaryOfFileNameAndData)
          {
            var filename = pair.Key;
            // Only these three names are also written as separate files for the zip.
            // PrdConfigPackCompat.cfg keeps its bare name in the record, while every other key
            // gets a leading slash.
            switch (pair.Key)
            {
              case PrdConfigPackCompatCfg:
                using (var fileStream = File.Create(Path.Combine(currentTempFolderPath ,pair.Key), pair.Value.Length))
                {
                    fileStream.Write(pair.Value, 0, pair.Value.Length);
                }
                break;

              case ConfPresetIni:
                using (var fileStream = File.Create(Path.Combine(currentTempFolderPath, pair.Key), pair.Value.Length))
                {
                  fileStream.Write(pair.Value, 0, pair.Value.Length);
                }
                filename = "/" + filename;
                break;

              case ManifestMf:
                using (var fileStream = File.Create(Path.Combine(currentTempFolderPath, pair.Key), pair.Value.Length))
                {
                  fileStream.Write(pair.Value, 0, pair.Value.Length);
                }
                filename = "/" + filename;
                break;

              default:
                filename = "/" + filename;
                break;
            }
            
            // Record layout: one length byte counting the name with its NUL, the ASCII name, the
            // size as 4 bytes reversed from BitConverter order (big endian on little-endian
            // hosts), then the data. Example: /A.cfg with 300 bytes gives 7, "/A.cfg\0", 00 00 01
            // 2C, then the 300 bytes.
            filename = filename + "\0";
            var encodedFileName = Encoding.ASCII.GetBytes(filename);
            var fileSize = BitConverter.GetBytes(pair.Value.Length);
            // Reversing in order to get the file size value as big endian at the end.
            Array.Reverse(fileSize);
            tmpLstByte.Add((byte) encodedFileName.Length);
            tmpLstByte.AddRange(encodedFileName);
            tmpLstByte.AddRange(fileSize);
            tmpLstByte.AddRange(pair.Value);
          }
        }

        // Conf.pck holds the concatenated records of every dictionary entry.
        using (var fileStream = File.Create(Path.Combine(currentTempFolderPath, "Conf.pck"), tmpLstByte.Count))
        {
            fileStream.Write(tmpLstByte.ToArray(), 0, tmpLstByte.Count);
        }

        string argumentsString = arguments.ToString().Trim();
        ProcessStartInfo processStartInfo = new ProcessStartInfo(miniZipFileName, argumentsString)
        {
          CreateNoWindow = true,
          RedirectStandardOutput = true,
          RedirectStandardError = true,
          RedirectStandardInput = true,
          UseShellExecute = false,
          WorkingDirectory = currentTempFolderPath
        };
        Process miniZipProcess = new Process();
        miniZipProcess.StartInfo = processStartInfo;
        // Stays -1 if Start throws, which leaves the package unbuilt.
        int commandExitCode = -1;
        using (Process myProccess = miniZipProcess)
        {
          //Delete the already existing file
          if (File.Exists(tempConfPackageFilePath))
            File.Delete(tempConfPackageFilePath);

          try
          {
            myProccess.Start();

            // Asynchronous reads drain the redirected pipes, so the child cannot block on a full
            // output buffer. The loop then polls for exit in 5 ms steps.
            myProccess.BeginErrorReadLine();
            myProccess.BeginOutputReadLine();
            while (!myProccess.HasExited)
              myProccess.WaitForExit(5);

            if (myProccess.HasExited)
            {
              commandExitCode = myProccess.ExitCode;
            }
          }
          catch (Exception)
          {
            // suppressed intentionally
          }
        }

        //Read the output file
        if (commandExitCode == 0)
        {
          buildPackageResult = true;
        }

        if (buildPackageResult)
          tmpContentBytes = File.ReadAllBytes(tempConfPackageFilePath);
      }

      return tmpContentBytes;
    }

    /// <summary>
    /// Prepare the arguments of the MiniZip process
    /// </summary>
    /// <param name="confPackageZippedFilePath"> Path of the new zipped conf package</param>
    /// <param name="confPackageParentPath"> Parent path of the conf package, we need that to give the right path of each file to zip</param>
    /// <returns>Returns the arguments</returns>
    private StringBuilder ProcessArguments(string confPackageZippedFilePath, string confPackageParentPath)
    {
      // Produces -1 -9 -j followed by the quoted zip path, PrdConfigPackCompat.cfg, MANIFEST.MF
      // and Conf.pck. The quotes keep temp paths with spaces intact.
      var processArgs = new StringBuilder();
      processArgs.AppendFormat("-1 ");
      processArgs.AppendFormat("-9 ");
      processArgs.AppendFormat("-j ");

      //Zip file path
      processArgs.AppendFormat("\"");
      processArgs.Append(confPackageZippedFilePath);
      processArgs.AppendFormat("\" ");

      //PrdConfigPackCompat file path
      var tmpFile = Path.Combine(confPackageParentPath, PrdConfigPackCompatCfg);
      processArgs.AppendFormat("\"");
      processArgs.Append(tmpFile);
      processArgs.AppendFormat("\" ");

      //Manifest file path
      tmpFile = Path.Combine(confPackageParentPath, ManifestMf);
      processArgs.AppendFormat("\"");
      processArgs.Append(tmpFile);
      processArgs.AppendFormat("\" ");

        //ConfPackageFile file path
        tmpFile = Path.Combine(confPackageParentPath, "Conf.pck");
        processArgs.AppendFormat("\"");
      processArgs.Append(tmpFile);
      processArgs.AppendFormat("\" ");

      return processArgs;
    }

    private bool DownloadConfPackageFile(byte[] bufferToDownload)
    {
      // Starts true; only a timeout or a failed transfer clears it.
      bool downloadResult = true;

      bool fileTransferResult = false;
      bool isTimeOut = false;
      string resultMessage = null;
      object[] fileTransferResponse = null;

      // Sends the zipped package in write mode to User:/Drive/Conf/ConfPackage.cfg on the drive.
      var fileTransferArguments = new FileTransferArgs
      {
        FileOpenMode = "w",
        FilePath = "User:/Drive/Conf/ConfPackage.cfg",
        OperationAborted = false,
        DataToTransfer = bufferToDownload
      };


      //Downloads the zipped Config package
      if (!ProtocolsManager.IsInTimeout())
      {
        fileTransferResponse = ProtocolsManager.ExecuteCommunicationService("DownloadFile",
          new object[] {fileTransferArguments});
      }
      else
      {
        isTimeOut = true;
      }

      // Element 0 is parsed as the success flag and element 1 is the error text. A null or shorter
      // response leaves fileTransferResult false.
      if (fileTransferResponse != null && fileTransferResponse.Length > 1)
      {
        bool.TryParse(fileTransferResponse[0].ToString(), out fileTransferResult);
        if (!fileTransferResult)
        {
          resultMessage = fileTransferResponse[1] as string;
        }
      }

      // Timeout is checked again after the transfer, so one that began during it also fails. In
      // that case the interruption dialog is shown instead of any error text.
      if (ProtocolsManager.IsInTimeout() || isTimeOut)
      {
        UploadCompatibilityHandlerObject?.DisplayModalDialogBox("TransferInterruptionDangerScreen", false, null);
        downloadResult = false;
      }
      else if (!fileTransferResult)
      {
        downloadResult = false;
        // An empty error text still gives false, but no dialog is shown.
        if (!string.IsNullOrEmpty(resultMessage))
        {
          // The UI culture is applied before the resource title is read, so the dialog uses that
          // language.
          var cultureInfo = kernel.ServicesManager.GetUICulture();
          if (cultureInfo != null)
          {
            Properties.Resource.Culture = cultureInfo;
          }

          var messageConf = new MsgConf(MsgIco.Error, MsgStyle.Ok, MsgBt.Ok,
            Properties.Resource.Message_Title_Download_Status);

          var messageToDisplay = new List<string> {resultMessage};


          ((DeviceBrick) DeviceBrickInstance).functionManager.DisplayMessageDialogBox(messageConf, messageToDisplay);
        }
      }

      return downloadResult;
    }
  }
}
