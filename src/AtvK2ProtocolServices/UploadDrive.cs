using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using AtvK2BaseProtocolService;
using AtvK2ProtocolServices.Common;
using CommonDtmParameters.CommonDtmParametersManagerModule.Protocols;
using CommonDtmParameters.CommonDtmParametersManagerModule.Valorizations.Parameters;
using CommonDtmServices.BaseTransferService.ServicesHandlers;
using CommonDtmShared;
using CommonDtmShared.DeviceConfigurationCountersImpl;
using CommonDtmShared.WeakEventHelpers;
using CommonParametersManager;
using DD.BP.Architecture.DeviceBrickManager;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;
using ELTChecksumManager.ChecksumManager.DllChecksumInterface;
using EltChecksumManager.ErrorManager.ChecksumCheckError;
using FMP.FileTransfert;
using KernelInterfaces.Architecture;
using K2DtmWeakEventHelper;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;


namespace AtvK2ProtocolServices
{
  /// <summary>
  /// Upload the parameters from Altivar
  /// </summary>
  [DefaultServiceAttribute(true)]  
  public class UploadDrive : ConfigurationTransferK2Service
  {
    /// <summary>
    /// Defines whether upload is succeed or not
    /// </summary>
    private bool _uploadSucceed;

    /// <summary>
    /// No of files to be uploaded.
    /// </summary>
    private uint _dictionaryOfFileNamesAndTheirVersionCount;

    /// <summary>
    /// Refresh Executed flag.
    /// </summary>
    private bool _isRefreshExecuted = true;

    /// <summary>
    /// Connect Mode.
    /// </summary>
    private string _connectMode;

    /// <summary>
    /// Reference to ParamterManagerPort for this device
    /// </summary>
    private K2ParametersManager.K2ParametersManagerPort _athK2ParameterManagerPort;

    /// <summary>
    /// Reference to UploadVersionCompatibilityHandler for this device
    /// </summary>
    private UploadCompatibilityHandler _uploadCompatibilityHandlerObject;

    /// <summary>
    /// For 3 bytes of data received from the drive.
    /// </summary>
    private const int _resultLengthThree = 3;

    /// <summary>
    /// For 6 bytes of data received from the drive.
    /// </summary>
    private const int _resultLengthSix = 6;

    /// <summary>
    /// For 1 bytes of data received from the drive.
    /// </summary>
    private const int _resultLengthOne = 1;

    /// <summary>
    /// Parameter group to be updated after device upload 
    /// </summary>
    private const string PARAMETER_VALUES_TO_UPDATE_FROM_DRIVE_GROUP = "ParameterValuesToUpdateFromDrive";

    /// <summary>
    /// Initializes a new instance of the UploadDrive class.
    /// </summary>
    /// <param name="serviceOwner">Device brick Instance</param>
    public UploadDrive(IDeviceBrick serviceOwner)
      : base("UploadDevice", serviceOwner)
    {
     Initialize();
    }

    #region private methods

    /// <summary>
    /// Reads the configuration from the drive and load the same as an EDS.
    /// </summary>
    /// <param name="arguments">Additional argument.</param>
    /// <returns>A boolean to specify if the update of the parameters has suceeded or not.</returns>
    protected override object[] DoExecute(params object[] arguments)
    {
      // Any exception from the compatibility check or the load is swallowed here, so callers only
      // ever see the false that was set at the start.
      try
      {
        // Both flags are reset on every run because EndExecute reads them to decide on counters
        // and post-upload work; stale values from a previous upload would be reused otherwise.
        _uploadSucceed = false;
        _isRefreshExecuted = true;
        // The signature is read before the compatibility check so that
        // ValidateDriveSignatureAfterUpload has a reference to compare against in EndExecute.
        ReadSignatureBeforeUpload();
        // A null compatibility handler is treated like an incompatible firmware: nothing is loaded
        // and the result stays false.
        if (_uploadCompatibilityHandlerObject != null && _uploadCompatibilityHandlerObject.CheckForFirmwareCompatibility())
        {
          _connectMode = CurrentUcAttribute?.AsString();
          DeviceStatusHandler deviceStatusHandler = new DeviceStatusHandler(DeviceBrickInstance, SystemDeviceBrick);
          bool isSecondSession = deviceStatusHandler.IsSecondSession();
          // The device name is pushed to the environment model only for an online second session;
          // every other mode loads the same way but skips that step.
          if (kernel?.DtmMode == DtmMode.Online && isSecondSession)
          {
            UpdateCurrentOperationLabel(Properties.Resources.UploadParameters);

            _uploadSucceed = LoadFromDevice();

            if (_uploadSucceed)
            {
              // Update the device name in the environment model.
              UpdateDeviceNameToEnvModel();
            }
          }
          else
          {
            _uploadSucceed = LoadFromDevice();
          }
        }
      }
      catch (Exception)
      {
      }

      // The single element is always a bool, false unless LoadFromDevice completed.
      return new object[1] { _uploadSucceed };
    }

    /// <summary>
    /// Carry out the operations before StartUpload.
    /// </summary>
    /// <returns>
    /// The method returns a Boolean value true on successful execution.
    /// </returns>
    public override bool BeforeExecute()
    {
      var returnValue = false;

      try
      {
        UpdateProgressDocument();

        // Update the current operation label.
        UpdateCurrentOperationLabel(Properties.Resources.UploadingParameters);

        // Consistency checks stay disabled for the whole transfer and are re-enabled in
        // EndExecute, so the two calls must remain paired.
        _athK2ParameterManagerPort?.DisableConsistency();

        this.BeforeExecuteEthernetService("AdvancedEthernetService");

        returnValue = true;
      }
      catch (Exception)
      {
      }
      finally
      {
        // The base step runs even when the local steps throw, but the return value still reports
        // false in that case.
        base.BeforeExecute();
      }

      return returnValue;
    }

    /// <summary>
    /// Performs the required end process, if any.
    /// </summary>
    public override void EndExecute()
    {
      try
      {
        IAttribute isUploadInProgressAttribute = SystemDeviceBrick?.ExtraDataParametersManager?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#UploadInProgress");
        // The in-progress flag is set before the post-upload work and cleared after it, so
        // listeners see the whole post-processing as part of the upload.
        isUploadInProgressAttribute?.ChangeFrom(this, true, true);

        _athK2ParameterManagerPort?.EnableConsistency();

        bool driveSignatureStatus = false;

        if (_uploadSucceed)
        {
          // The signature is compared only after a successful load; a failed upload never touches
          // the counters.
          driveSignatureStatus = ValidateDriveSignatureAfterUpload();

          // Update device status Counter on success.
          if (_isRefreshExecuted && DeviceBrickInstance != null && driveSignatureStatus)
          {
            // Update refresh counter.
            DeviceConfigStateCounterUtility.UpdateDeviceConfigCounters(DeviceBrickInstance,
                                                                       DeviceConfigStateCounterUtility.StateOperation.AddWriteSuccess);
          }

          // Post upload operations which updates specific parameters states
          ReadParamsUtility readParamsUtility = new ReadParamsUtility();
          // PostUpload runs on any successful upload, including the case where the refresh was
          // skipped because the data already matched.
          readParamsUtility.PostUpload(DeviceBrickInstance, PARAMETER_VALUES_TO_UPDATE_FROM_DRIVE_GROUP, string.Empty);
        }

        // Update the current operation label.
        UpdateCurrentOperationLabel(Properties.Resources.CheckingDriveStatus);

        // Clear the current operation label.
        UpdateCurrentOperationLabel(string.Empty);

        // This reset is skipped if anything above throws, leaving the flag set to true.
        isUploadInProgressAttribute?.ChangeFrom(this, false, true);

        this.EndExecuteSecurityService("UploadSecurityServices");
      }
      catch (Exception)
      {
      }
      finally
      {
        // Runs even when the cleanup above throws, so the base class always finishes the
        // operation.
        base.EndExecute();
      }
    }

    /// <summary>
    /// Load the configuration details from Drive using Ethernet Service
    /// </summary>
    /// <returns>Returns true if successfully loads the configuration else false</returns>
    private bool LoadFromDevice()
    {
      _uploadSucceed = false;

      ProgressValue = 1;

      var userCancellationStatus = false;
      // Defaults mean: with no usable answer from the ethernet service, the upload proceeds as a
      // normal refresh that was not cancelled.
      var continueWithRefreshFlag = true;

      // Execute ethernet service
      if (!userCancellationStatus)
      {
        var result = this.ExecuteEtherNetService("AdvancedEthernetService", "ValidateUploadRefresh") as object[];
        if (result != null)
        {
          if (result.Length >= 2)
          {
            // Both elements must be bools; any other shape keeps the defaults instead of failing.
            if (result[0] is bool && result[1] is bool)
            {
              continueWithRefreshFlag = (bool)result[0];
              userCancellationStatus = (bool)result[1];
            }
          }
        }
      }

      _uploadSucceed = ValidateSignature(userCancellationStatus, continueWithRefreshFlag);
      return _uploadSucceed;
    }

    /// <summary>
    /// Validate the signature
    /// </summary>
    /// <param name="userCancelled">is boolean value </param>
    /// <param name="continueWithRefresh">is bool value</param>
    /// <returns>returns boolean value</returns>
    private bool ValidateSignature(bool userCancelled, bool continueWithRefresh)
    {
      _uploadSucceed = false;

      // Not cancelled but not continuing means the drive data already matches, so the warning is
      // shown and the upload counts as successful without reading files.
      if (!userCancelled && !continueWithRefresh)
      {
        ShowWarningMessage();

        // Switch off Refresh.
        _isRefreshExecuted = false;
        _uploadSucceed = true;
      }
      else if (userCancelled)
      {
        // A user cancellation always reports failure and suppresses the counter update.
        _isRefreshExecuted = false;
        _uploadSucceed = false;
      }
      else
      {
        // upload the files.
        string uploadFailedOrStackTrace = string.Empty;
        // _uploadSucceed is set inside UploadOperation; an exception there or in the encoders
        // resets it to false.
        try
        {
          // Upload the conf package.
          uploadFailedOrStackTrace = UploadOperation(uploadFailedOrStackTrace);

          // Invoking file encoders.
          InvokingFileEncoders(ref uploadFailedOrStackTrace);
        }
        catch (Exception)
        {
          _uploadSucceed = false;
        }
      }

      return _uploadSucceed;
    }


    /// <summary>
    /// Invokes the file encoders
    /// </summary>
    /// <param name="fileFailedArea">Reference of fileFailedArea.</param>
    private void InvokingFileEncoders(ref string fileFailedArea)
    {
      // Load the configuration.
      if (this.DictionaryOfFileNameAndData != null)
      {
        foreach (var kvp in this.DictionaryOfFileNameAndData)
        {
          // Files name like (Custom/Conf/Config0/CmdCFG.ini)
          string partitionName = null;
          string confFileType = null;

          string fileNameWithPartition = kvp.Key;
          fileFailedArea = fileNameWithPartition;
          // The compatibility file sits at the package root, so it uses its own name as both file
          // type and partition instead of a path split.
          if (fileNameWithPartition.Equals("PrdConfigPackCompat.cfg"))
          {
            confFileType = "PrdConfigPackCompat";
            partitionName = "PrdConfigPackCompat";
          }
          else
          {
            var split = fileNameWithPartition.Split('/');

            // File name.
            if ((split[0].Equals("Custom", StringComparison.InvariantCultureIgnoreCase)
                                  || split[0].Equals("OEM", StringComparison.InvariantCultureIgnoreCase))
                                 && (split[1].Contains("Conf") && split.Length >= 3))
            {
              // For "Custom/Conf/Config0/CmdCFG.ini" the partition is "Custom/Conf" and the file
              // type is "Config0".
              partitionName = split[0] + "/" + split[1];
              confFileType = split[2].Split('.')[0];
            }

            // Module paths need at least six segments, for example Modules/a/b/ADV/c/Config.eth,
            // before indexes 3 and 5 are read.
            if (split[0].Equals("Modules", StringComparison.InvariantCultureIgnoreCase) && split.Length >= 6)
            {
              if (split[3].Equals("ADV") && split[5].Equals("Config.eth"))
              {
                this.ExecuteEtherNetService("AdvancedEthernetService", "UploadRefreshEthernet", "CommOptionCfg", kvp.Value);
              }
            }
          }

          // Fill The Parameter Model
          string filename;
          // Only file types listed in DictionaryOfFileNamesAndTheirVersion are loaded into the
          // model; other files in the package are ignored.
          if (confFileType != null && this.DictionaryOfFileNamesAndTheirVersion.TryGetValue(confFileType, out filename))
          {
            this.DeviceParameterModel.SetFileContent(confFileType, filename, kvp.Value, partitionName, CurrentUcAttribute.AsString());
          }

          // Cleared after each file so a failure report names only the file being processed at
          // that moment.
          fileFailedArea = string.Empty;
        }
      }

      this.ExecuteSecurityService("UploadSecurityServices");
      // Reported as total of total, so the progress bar ends full even when fewer files were
      // matched.
      this.NotifyProgress(Properties.Resources.UploadingConfigData, _dictionaryOfFileNamesAndTheirVersionCount, _dictionaryOfFileNamesAndTheirVersionCount);
    }

    /// <summary>
    /// Shows Warning Message.
    /// </summary>
    private void ShowWarningMessage()
    {
      // Outside a PS3 FDT frame the equal-data warning is not shown at all.
      if (SystemDeviceBrick.IsPS3FDT())
      {
        if (GetFdtIdentification() != null && GetFdtIdentification().AsString().Contains("Unity"))
        {
          MsgConf messageDialogConfigObj = new MsgConf(MsgIco.Warning, MsgStyle.Normal, MsgBt.OK, Properties.Resources.Message_Title_Upload_Status);
          var messageText = new List<string> { Properties.Resources.Message_Refresh_Warn_EqualData };
          SystemDeviceBrick.FunctionManager.DisplayMessageDialogBox(messageDialogConfigObj, messageText);
        }
        else
        {
          kernel.ServicesManager.NotifyError(ErrorLevel.NonBlockingError, Properties.Resources.Message_Refresh_Warn_EqualData);
        }
      }
    }

    /// <summary>
    /// Performs the configuration upload operation
    /// </summary>
    /// <param name="failedArea">reference to failed Area</param>
    /// <returns>Returns the string value</returns>
    private string UploadOperation(string failedArea)
    {
      // Add count of parameters to ParameterValues. The total number of files will be
      // equal to the number of parameters to be read.
      this._dictionaryOfFileNamesAndTheirVersionCount = Convert.ToUInt32(DictionaryOfFileNamesAndTheirVersion.Count);

      // Update the timestamp.
      this.UpdateOperateTimeStampAttribute();

      // The file count must be set before this call because the progress thread started inside it
      // divides by it.
      byte[] confFileContent = UploadConfPackageFile("User:/Drive/Conf/ConfPackage.cfg");

      // An empty or missing package leaves _uploadSucceed unchanged, which is false when called
      // from ValidateSignature.
      if (confFileContent != null && confFileContent.Length > 0)
      {
        // failedArea is updated before each step so the returned value names the step that was
        // running when an exception escaped.
        failedArea = "ConfPackage.cfg";
        this.UnZipTheConfPackageFile(confFileContent);

        // Decode the pck and compatibility files.
        failedArea = "DecodeThePckAndCompatibilityFiles";
        this.DecodeThePckAndCompatibilityFiles();

        failedArea = string.Empty;
        _uploadSucceed = true;
      }

      return failedArea; ;
    }

    /// <summary>
    /// To get the Message for stackTrace
    /// </summary>
    /// <param name="stackTrace">is stack Trace value</param>
    /// <param name="failedArea">is the value of failed area</param>
    /// <returns>returns string value</returns>
    private string GetMoreInformationMessage(string stackTrace, string failedArea)
    {
      // The list always starts with the generic read-error text and then every file name from the
      // package, one per line.
      string moreInformationMessage = this.FailedReadingFilePath ? Properties.Resources.ErrorReadingFilePath : Properties.Resources.ErrorReadingFile;
      if (this.DictionaryOfFileNameAndData != null)
      {
        foreach (var kvp in this.DictionaryOfFileNameAndData)
        {
          moreInformationMessage = moreInformationMessage + kvp.Key + "\n";
        }

        if (failedArea != null && !failedArea.Equals(string.Empty))
        {
          moreInformationMessage = moreInformationMessage + "\n" + Properties.Resources.Failed_Area + failedArea + "\n";
        }
      }

      moreInformationMessage = moreInformationMessage + "\n" + Properties.Resources.Stack_Trace + "\n" + stackTrace;

      return moreInformationMessage;
    }

    /// <summary>
    /// Read the ConfPackage based on the Input File Arguments
    /// </summary>
    /// <param name="confPackageFilePath">Specifies the File Read Operation File Arguments</param>
    /// <returns>Returns a generic Array of byte with the FileContent</returns>
    private byte[] UploadConfPackageFile(string confPackageFilePath)
    {
      FileTransferArgs taskStatus = new FileTransferArgs { FileOpenMode = "r", FilePath = confPackageFilePath, OperationAborted = false };

      // The status thread loops until UploadFileExecutionCompleted is set by the base transfer, so
      // that flag must end up true even on failure or the thread keeps running.
      Thread statusThread = new Thread(NotifyUploadProgressStatus);
      statusThread.Start(taskStatus);
      return base.UploadConfPackageFile(taskStatus);
    }

    /// <summary>
    /// Notify Progress status
    /// </summary>
    /// <param name="args">FileTransferArgs object</param>
    private void NotifyUploadProgressStatus(object args)
    {
      var taskStatus = args as FileTransferArgs;
      if (taskStatus != null)
      {
        while (!this.UploadFileExecutionCompleted)
        {
          // Progress is scaled by bytes transferred over 2759; with 10 files and 1000 bytes this
          // gives 10 * 1000 / 2759 = 3 files.
          var numberOfFileProcessed = this._dictionaryOfFileNamesAndTheirVersionCount * taskStatus.NumberOfByteTransferred / 2759;
          this.NotifyProgress(Properties.Resources.UploadingConfigData, _dictionaryOfFileNamesAndTheirVersionCount, Convert.ToUInt32(numberOfFileProcessed));
        }
      }
    }

    /// <summary>
    /// Initialize method of Service
    /// </summary>
    private void Initialize()
    {
      string pmElementId = SystemDeviceBrick.Kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel";

      ParametersManager.Architecture.ParametersManagerBrick atvK2ParameterManagerBrick = (SystemDeviceBrick.Kernel.ElementsProvider.ContainsElement(pmElementId)
                                                        ? SystemDeviceBrick.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(pmElementId) : null);

      // The port is created even when the brick was not found, in which case both arguments are
      // null.
      this._athK2ParameterManagerPort = new K2ParametersManager.K2ParametersManagerPort(atvK2ParameterManagerBrick, atvK2ParameterManagerBrick);
      this._uploadCompatibilityHandlerObject = new UploadCompatibilityHandler(SystemDeviceBrick, _athK2ParameterManagerPort);
    }

    #endregion
  }
}
