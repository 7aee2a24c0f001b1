namespace CommonDtmServices.SecureConnectMngService
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using ArchitectureLayer.SecureCommunication;
  using ArchitectureLayer.Services;
  using RENLAVO.FM;
  using RENLAVO.SysDev.Architecture;
  using RENLAVO.SysDev.System.SecureCommunication;
  using FMP.FileTransfert;
  using ParametersManager.Valorizations.Attributes;
  using Tools.CyberSecurity;

  /// <summary>
  /// To control authorize connection
  /// </summary>
  public class SecureConnectManagerServiceExt : SecureConnectManagerService
  {
    private readonly SystemDeviceBrick _systemDevice;
    private readonly IDeviceBrick _ownerDeviceBrick;
    private IAttribute _serviceAuthenticator;
    private IAttribute isLoginSuccessfulAttribute;

    /// <summary>
    /// Secure connect manager service ID.
    /// </summary>
    private const string SecureConnectManagerService = "SecureConnectManagerService";

    /// <summary>
    /// The security profiles option.
    /// </summary>
    private const string SecurityProfilesOption = "SecurityProfiles";

    /// <summary>
    /// The load from backup image file option.
    /// </summary>
    private const string LoadFromBkiOption = "BkiFile";

    /// <summary>
    /// System use notification banner policy service id.
    /// </summary>
    private const string SystemUseNotificationBannerPolicyServiceId = "SystemUseNotificationBannerPolicyService";

    /// <summary>
    /// Get content for the banner policy service id.
    /// </summary>
    private const string GetContentForBannerPolicyServiceId = "GetContentForBannerPolicy";

    /// <summary>
    /// Service authenticate IPRM path.
    /// </summary>
    private const string ServiceAuthenticatorAtbPath = "MDL#Environment|CFG#ApplicativeStates|PRM#IsServiceAuthenticate_State|ATB#value";

    /// <summary>
    /// Is login successful attribute path.
    /// </summary>
    private const string IsLoginSuccessfulAttributePath = "MDL#Environment|CFG#AdditionnalStates|CFG#ProtectionStates|ATB#IsLoginSuccessful";

    /// <summary>
    /// Back up file extension format.
    /// </summary>
    private const string BackUpFileExtensionFormat = ".bki";

    /// <summary>
    /// Backup image file validator service.
    /// </summary>
    private const string BackupImageFileValidatorService = "BackupImageFileValidator";

    private bool _setDataTimeToDevice;

    /// <summary>
    /// Gets the device location.
    /// </summary>
    protected virtual string DeviceLocation => "User:/Drive/Conf/SecurityPolicy.secp";

    /// <summary>
    /// Dialogue cancel.
    /// </summary>
    private readonly string _dialogueCancel = "0";
    /// <summary>
    /// Dialogue accepted.
    /// </summary>
    private readonly string _dialogueAccepted = "1";
    /// <summary>
    /// The user type.
    /// </summary>
    private readonly string _userType = string.Empty;

    /// <summary>
    /// Initializes a new instance of the <see cref="SecureConnectManagerServiceExt"/> class.
    /// </summary>
    /// <param name="serviceOwner">The service owner.</param>
    public SecureConnectManagerServiceExt(IServiceOwner serviceOwner)
      : base(serviceOwner)
    {
      // Either cast can yield null, and every member that uses these fields must allow for that.
      _systemDevice = serviceOwner as SystemDeviceBrick;
      _ownerDeviceBrick = serviceOwner as IDeviceBrick;
      InitializeAttributes();
    }

    /// <summary>
    /// Overridden to start FPU if needed during driver start up sequence.
    /// </summary>
    /// <param name="skipSecureConnectCheck">Skip Secure Connect Check.</param>
    /// <returns>Whether check is completed or not.</returns>
    protected override bool CompleteConnectLoginSequence(bool skipSecureConnectCheck = false)
    {
      bool isSuccess = false;
      try
      {
        // FPU dialogs run only once the base sequence succeeds. Any exception thrown by the
        // dialogs, file access or services lands in the catch below and yields false.
        if (base.CompleteConnectLoginSequence(skipSecureConnectCheck))
        {
          isSuccess = FpuValidator();
        }
      }
      catch (Exception)
      {
      }
      return isSuccess;
    }

    /// <summary>
    /// Override banner logic to provide customized data.
    /// </summary>
    /// <returns>Returns customized banner data.</returns>
    protected override SystemUseNotificationDataModel GetCustomBannerUserData()
    {
      return GetCustomBannerPolicy();
    }

    /// <summary>
    /// Overridden to detect device service authentication state.
    /// </summary>
    /// <returns>Whether authentication completed or not.</returns>
    protected override bool CheckForUserAuthentication()
    {
      bool isSuccess = false;
      try
      {
        // When the service-authentication attribute is set, the base user check is skipped and the
        // user counts as authenticated.
        if (_serviceAuthenticator != null && _serviceAuthenticator.AsBoolean())
        {
          isSuccess = true;
        }
        else
        {
          isSuccess = base.CheckForUserAuthentication();
        }

        // The login indicator is rewritten on every check, so it always mirrors the latest result,
        // including false.
        if (isLoginSuccessfulAttribute != null)
        {
          isLoginSuccessfulAttribute.ChangeFrom(this, isSuccess);
        }
      }
      catch (Exception)
      {
      }
      return isSuccess;
    }

    /// <summary>
    /// Overridden to detect device service authentication state 
    /// to disable identification when it is off.
    /// </summary>
    /// <returns>Whether login completed or not.</returns>
    protected override bool DoNamaste()
    {
      // The base login always runs first; the attribute is only inspected when that login failed.
      bool isSuccess = base.DoNamaste();
      try
      {
        if (!isSuccess && _serviceAuthenticator != null && _serviceAuthenticator.AsBoolean())
        {
          // Service access was requested but login failed, so the user is warned. Clearing the
          // flag makes later checks fall back to the base logic.
          _systemDevice?.functionManager.DisplayMessageDialogBox(new MsgConf(MsgIco.Info, MsgStyle.None, MsgBt.Ok, Properties.Resources.Service_Tab_Access_Warning_Title), new List<string> { Properties.Resources.Service_Tab_Access_Warning_Msg });
          _serviceAuthenticator.ChangeFrom(this, false);
        }
      }
      catch (Exception)
      {
      }
      return isSuccess;
    }

    /// <summary>
    /// Overridden to detect device service authentication state.
    /// </summary>
    /// <returns>Whether secure connection is required or not.</returns>
    protected override bool CheckSecureConnectionRequired()
    {
      bool isSuccess = false;
      try
      {
        // Service authentication forces a secure connection; otherwise the base decides. Any
        // exception yields false.
        if (_serviceAuthenticator != null && _serviceAuthenticator.AsBoolean())
        {
          isSuccess = true;
        }
        else
        {
          isSuccess = base.CheckSecureConnectionRequired();
        }
      }
      catch (Exception)
      {
      }
      return isSuccess;
    }

    /// <summary>
    /// Overridden to light off the authentication indicator.
    /// </summary>
    /// <returns>Whether logout is successful or not.</returns>
    protected override bool ManageLogoutDisconnect()
    {
      // The indicator is cleared before the base logout and whatever that logout returns.
      if (isLoginSuccessfulAttribute != null)
      {
        isLoginSuccessfulAttribute.ChangeFrom(this, false);
      }
      return base.ManageLogoutDisconnect();
    }

    /// <summary>
    /// Start license activation process during Connect sequence if needed.
    /// </summary>
    private bool LaunchFpuDialogSequence(bool isSuccess)
    {
      object[] location = _systemDevice.FunctionManager.DisplayComplexDialogBoxNoBorder("FPUMainLauncherDialog", _systemDevice.IsPS3FDT());

      if (location != null && location.Length != 0)
      {
        object[] result = location[0] as object[];

        if (result != null)
        {
          string userInput = result[0] as string;
          if (userInput != null)
          {
            // Read before branching so both the profile option and the backup option honour the
            // user's date/time choice.
            IsSystemDateTimeUpdateRequired(result);

            if (userInput == SecurityProfilesOption)
            {
              object[] registrationResult = _systemDevice.FunctionManager.DisplayComplexDialogBoxNoBorder("FPULauncherDialog", _systemDevice.IsPS3FDT());

              if (registrationResult[0] != null && registrationResult.Length != 0)
              {
                object[] resultArray = registrationResult[0] as object[];
                if (resultArray != null)
                {
                  // Only a ProfileType selection leads to registration; any other value leaves
                  // isSuccess unchanged.
                  object userSelectionObject = resultArray[0];

                  if (userSelectionObject is ProfileType)
                  {
                    ProfileType profileType = (ProfileType)userSelectionObject;
                    isSuccess = UserRegistration(profileType, resultArray);
                  }
                }
                else
                {
                  if (registrationResult[0].ToString() == _dialogueCancel)
                  {
                    // Cancelling the registration dialog reopens the main dialog recursively,
                    // carrying the current result through.
                    isSuccess = LaunchFpuDialogSequence(isSuccess);
                  }
                }
              }
            }
            else if (userInput == LoadFromBkiOption)
            {
              string deviceLocation = result[1] as string;

              if (deviceLocation != null)
              {
                // This option writes the backup image path, while the BackupImage profile type
                // below writes the security policy path.
                isSuccess = PrepareAndPushSelectedFile(deviceLocation, "User:/Drive/Conf/BackupImage.bki");
                FileRestoreSuccessMessage(isSuccess);
                // Validation runs only if the push succeeded. The success message appears only on
                // success; the final status is always shown.
                isSuccess = ValidateSecurityProfileSetAndManageSession(isSuccess);
                NotifyFpuStatus(isSuccess);
              }
            }
          }
        }

        // On cancel only a message is shown; the result stays as passed in.
        if (location[0].ToString() == _dialogueCancel)
        {
          MsgConf msgConf = new MsgConf(MsgIco.Info, MsgStyle.None, MsgBt.Ok, Properties.Resources.Initial_Setup_Title);
          _systemDevice?.functionManager.DisplayMessageDialogBox(msgConf, new List<string> { Properties.Resources.Cancel_Action });
        }
      }

      return isSuccess;
    }

    /// <summary>
    /// Manages first port open dialogs if the device is in ROOT mode.
    /// </summary>
    /// <returns>A value indicating whether this is first port open case or not.</returns>
    private bool FpuValidator()
    {
      bool isFpuDone = false;
      // Reset on every run so a date/time choice from an earlier dialog pass never carries over.
      _setDataTimeToDevice = false;
      if (IsDeviceInRootState())
      {
        if (_systemDevice != null)
        {
          isFpuDone = LaunchFpuDialogSequence(false);
        }
      }
      else
      {
        // A device not in root state needs no first-port-open setup and counts as done. A root
        // device with no system device brick yields false.
        isFpuDone = true;
      }

      return isFpuDone;
    }

    /// <summary>
    /// Sets whether to update firstPortOpen date time from Local to 'User:/Drive/Conf/SecurityPolicy.secp' file on controller.
    /// </summary>
    private void IsSystemDateTimeUpdateRequired(object[] userSelection)
    {
      bool isDateTimeUpdateRequired;
      // The last dialog entry carries the date/time choice. If it is not a bool, the flag keeps
      // its value, false after FpuValidator's reset.
      object userSelectionObject = userSelection[userSelection.Length - 1];

      if (userSelectionObject is bool)
      {
        isDateTimeUpdateRequired = (bool)userSelectionObject;
        _setDataTimeToDevice = isDateTimeUpdateRequired;
      }
    }

    /// <summary>
    /// Handles registration of user as per the selected user type.
    /// </summary>
    private bool UserRegistration(ProfileType profileType, object[] userSelection)
    {
      bool isSuccess = false;
      switch (profileType)
      {
        case ProfileType.LocalStandard:
          object[] result = _systemDevice.FunctionManager.DisplayComplexDialogBoxNoBorder("FPUUserProfileCreation", _systemDevice.IsPS3FDT());
          isSuccess = StandardUserTypeRegistrationAndValidation(result);
          break;

        case ProfileType.Essential:
          // A null FunctionManager gives a null result, which the validation step treats as
          // failure.
          object[] essentialWarningResult = _systemDevice.FunctionManager?.DisplayComplexDialogBoxNoBorder("CALPasswordAccessMgmtSafetyScreenDialog");
          isSuccess = EssentialUserTypeRegistrationAndValidation(essentialWarningResult);
          break;

        case ProfileType.BackupImage:

          // Requires entry 0 to be the BackupImage profile type and entry 1 a local file path;
          // otherwise the result is false.
          if (userSelection != null && userSelection.Length >= 2)
          {
            string deviceLocation = userSelection[1] as string;

            if (deviceLocation != null)
            {
              object profileTypeObject = userSelection[0];
              if (profileTypeObject is ProfileType && (ProfileType)profileTypeObject == ProfileType.BackupImage)
              {
                // The clock sync must happen before the push and only happens when the user asked
                // for it.
                SyncSystemAndDeviceDateTime();
                isSuccess = PrepareAndPushSelectedFile(deviceLocation, "User:/Drive/Conf/SecurityPolicy.secp");
                FileRestoreSuccessMessage(isSuccess);
                isSuccess = ValidateSecurityProfileSetAndManageSession(isSuccess);
                NotifyFpuStatus(isSuccess);
              }
            }
          }

          break;
        default:
          break;
      }

      return isSuccess;
    }

    /// <summary>
    /// Confirming we are succeed to restore backup file.
    /// </summary>
    private void FileRestoreSuccessMessage(bool isFpuSuccess)
    {
      if (isFpuSuccess)
      {
        MsgConf msgConf = new MsgConf(MsgIco.Info, MsgStyle.None, MsgBt.Ok, Properties.Resources.StringSuccess);
        _systemDevice?.functionManager.DisplayMessageDialogBox(msgConf, new List<string> { Properties.Resources.StoreBackupSuccessful });
      }
    }

    /// <summary>
    /// Essential users have the user type set to administrator and profile set to essential.
    /// </summary>
    private bool EssentialUserTypeRegistrationAndValidation(object[] essentialWarningResult)
    {
      bool isSuccess = false;
      if (essentialWarningResult != null && essentialWarningResult.Length != 0)
      {
        if (essentialWarningResult[0].ToString() == _dialogueCancel)
        {
          // Cancelling restarts the whole validator, which resets the date/time flag and
          // re-queries the root state.
          isSuccess = FpuValidator();
        }
        else if (essentialWarningResult[0].ToString() == _dialogueAccepted)
        {
          SecurityPolicy securityPolicy = new SecurityPolicy
          {
            ProfileType = ProfileType.Essential,
            IterationCount = 0x1000
          };

          isSuccess = RegisterUser(securityPolicy);
        }
      }

      return isSuccess;
    }

    /// <summary>
    /// Standard user have the user type operator, and a user has the right to write in the device.
    /// </summary>
    private bool StandardUserTypeRegistrationAndValidation(object[] registrationResult)
    {
      bool isSuccess = false;
      // A cancel reply restarts the validator. A reply whose first entry is not a SecurityPolicy
      // registers nothing and returns false.
      if (registrationResult != null && registrationResult.Length != 0 && registrationResult[0].ToString() == _dialogueCancel)
      {
        isSuccess = FpuValidator();
      }
      else if (registrationResult != null)
      {
        SecurityPolicy result = registrationResult[0] as SecurityPolicy;
        if (result != null)
        {
          isSuccess = RegisterUser(result);
        }
      }

      return isSuccess;
    }

    /// <summary>
    /// Common user registration logic as per the selected user type.
    /// </summary>
    private bool RegisterUser(SecurityPolicy registrationResult)
    {
      bool isSuccess = false;
      // Device time is set before the profile is written, only when the user chose it.
      SyncSystemAndDeviceDateTime();
      isSuccess = SetSecurityProfile(registrationResult);
      // The profile is set first and the session is checked and renewed only if that worked. The
      // final status is always shown.
      isSuccess = ValidateSecurityProfileSetAndManageSession(isSuccess);
      NotifyFpuStatus(isSuccess);
      return isSuccess;
    }    

    /// <summary>
    /// Publish a result success or failure.
    /// </summary>
    private void NotifyFpuStatus(bool isFpuSuccess)
    {
      string header = Properties.Resources.SecurityConfigurationHeader;
      string result = isFpuSuccess ? Properties.Resources.Completed : Properties.Resources.Failed;

      MsgConf msgConf = new MsgConf(isFpuSuccess ? MsgIco.Info : MsgIco.Stop, MsgStyle.None, MsgBt.Ok, header);
      List<string> rstList = new List<string> { header + " " + result };
      _systemDevice.FunctionManager.DisplayMessageDialogBox(msgConf, rstList);
    }

    /// <summary>
    /// Validate FPU done.
    /// </summary>
    private bool ValidateSecurityProfileSetAndManageSession(bool isFpuSuccess)
    {
      bool isValidationSuccessfull = false;
      if (isFpuSuccess)
      {
        // Up to 20 polls with a 500 ms pause after each miss, so a profile that never appears
        // blocks the calling thread for about 10 s.
        int retry = 20;
        bool isCreationSuccessful = false;
        do
        {
          isCreationSuccessful = ValidateIfSecurityProfileIsSetPostFpu();
          if (!isCreationSuccessful)
          {
            retry--;
            System.Threading.Thread.Sleep(500);
          }
        }
        while (!isCreationSuccessful && retry > 0);

        if (isCreationSuccessful)
        {
          // The session is renewed only after the device confirms that a profile exists.
          isValidationSuccessfull = CreateNewCalSessionPostSuccessfulInitialSetup();
        }
      }

      return isValidationSuccessfull;
    }

    /// <summary>
    /// Create new CAL session post ISF validation completion.
    /// </summary>
    private bool CreateNewCalSessionPostSuccessfulInitialSetup()
    {
#pragma warning disable IDE0059
      bool isSecureDisconnectDone = false;
#pragma warning restore IDE0059
      bool isSuccess = false;
      if (kernel.ServicesManager.SynchronousServiceRegistered(SecureConnectManagerService))
      {
        // Login is attempted only after the disconnect reports true; a missing or non-bool reply
        // at either step counts as failure.
        object[] resultsSecureDisconnect = kernel.ServicesManager.ExecuteInternalService(SecureConnectManagerService, "SecureDisconnect");
        if (resultsSecureDisconnect != null && resultsSecureDisconnect.Length != 0 && resultsSecureDisconnect[0] is bool)
        {
          isSecureDisconnectDone = (bool)resultsSecureDisconnect[0];
          if (isSecureDisconnectDone)
          {
            object[] resultsLogin = kernel.ServicesManager.ExecuteInternalService(SecureConnectManagerService, "FullLogin");
            isSuccess = resultsLogin != null && resultsLogin.Length != 0 && resultsLogin[0] is bool && (bool)resultsLogin[0];
          }
        }
      }

      return isSuccess;
    }

    /// <summary>
    /// Validates if Security profile is set post FPU.
    /// </summary>
    private bool ValidateIfSecurityProfileIsSetPostFpu()
    {
      bool isSuccess = false;
      object[] isCreationSuccessful = _ownerDeviceBrick.ProtocolsManager.ExecuteCommunicationService("GetSecurityChannelPolicy");
      if (isCreationSuccessful != null && isCreationSuccessful.Length != 0 && isCreationSuccessful[0] != null)
      {
        object securityState = isCreationSuccessful[0];
        if (securityState is LoginCredentialInfo.SecurityState)
        {
          LoginCredentialInfo.SecurityState checkForProfileAvailability = (LoginCredentialInfo.SecurityState)securityState;
          // Any security state other than NoSavedProfile counts as the profile being set.
          isSuccess = checkForProfileAvailability != LoginCredentialInfo.SecurityState.NoSavedProfile;
        }
      }

      return isSuccess;
    }

    /// <summary>
    /// Validates the device.
    /// </summary>
    private bool IsDeviceInRootState()
    {
      CredentialRules userSecurityPolicy = null;
      if (_ownerDeviceBrick != null)
      {
        object[] response = _ownerDeviceBrick.ProtocolsManager.ExecuteCommunicationService("GetSecurityUserPolicyWithUserRole");
        if (response != null && response.Length != 0)
        {
          CredentialRules result = response[0] as CredentialRules;
          if (result != null)
          {
            userSecurityPolicy = result;
          }
        }
      }

      // False when there is no owner, no reply, or no CredentialRules in the reply, so
      // FpuValidator then treats setup as already done.
      return userSecurityPolicy != null && userSecurityPolicy.UserRole == UserRole.RootUser;
    }

    /// <summary>
    /// Set a new user specific security profile onto the device
    /// using <see cref="SecurityPolicy"/> form.
    /// </summary>
    private bool SetSecurityProfile(SecurityPolicy securityPolicy)
    {
      bool completedSuccessfully = false;

      object[] completed = _ownerDeviceBrick?.ProtocolsManager?.ExecuteCommunicationService("SetSecurityProfile", securityPolicy);
      if (completed != null && completed.Length != 0)
      {
        object actionCompleted = completed[0];
        if (actionCompleted is bool)
        {
          bool isActionCompleted = (bool)actionCompleted;
          completedSuccessfully = isActionCompleted;
        }
      }

      return completedSuccessfully;
    }

    /// <summary>
    /// Synchronize Device and system time.
    /// </summary>
    private void SyncSystemAndDeviceDateTime()
    {
      if (_setDataTimeToDevice && _systemDevice != null && _systemDevice.SynchronousServiceExists("DeviceDateTimeDataService"))
      {
        // Local current time and local time zone are sent together; the first entry names the
        // operation within the date/time service.
        object[] argsToSettingDateTime = new object[] { "SetDeviceTimeWithUTC", DateTime.Now, TimeZoneInfo.Local };
        _systemDevice.ExecuteSynchronousDeviceService("DeviceDateTimeDataService", argsToSettingDateTime);
      }
    }

    /// <summary>
    /// Read the file, validate and copy to device.
    /// </summary>
    private bool PrepareAndPushSelectedFile(string filePath, string deviceLocation)
    {
      bool isSuccess = false;
      // A missing or unreadable file throws here before validation, ending the whole connect
      // sequence as failed.
      byte[] dtmStreamData = File.ReadAllBytes(filePath);

      if (ValidateBackupImageFile(filePath, dtmStreamData))
      {
        FileTransferArgs fileTransferArgs = new FileTransferArgs
        {
          FileOpenMode = "w",
          FilePath = deviceLocation,
          OperationAborted = false,
          DataToTransfer = dtmStreamData
        };

        // The upload counts as success only if the device has also left root state afterwards.
        isSuccess = UploadSecurityFile(fileTransferArgs) && !IsDeviceInRootState();
      }

      return isSuccess;
    }

    /// <summary>
    /// Validate the controller image file after the user has selected.
    /// </summary>
    private bool ValidateBackupImageFile(string selectedFilePath, byte[] dtmStreamData)
    {
      // The validator service is consulted only for an existing .bki file with data when the
      // service exists. In every other case the file passes as valid.
      bool isCorrectFile = true;
      FileInfo selectedFileInfo = new FileInfo(selectedFilePath);
      if (selectedFileInfo.Exists && selectedFileInfo.Extension.Equals(BackUpFileExtensionFormat, StringComparison.InvariantCultureIgnoreCase)
         && _systemDevice.SynchronousServiceExists(BackupImageFileValidatorService) && dtmStreamData.Length != 0)
      {
        bool fromFPU = true;
        object[] validatorArgs = _systemDevice.ExecuteSynchronousDeviceService(BackupImageFileValidatorService, new object[] { dtmStreamData, fromFPU });
        if (validatorArgs != null && validatorArgs.Length >= 1)
        {
          object result = validatorArgs[0];
          if (result is bool)
          {
            bool validatorResult = (bool)result;
            isCorrectFile = validatorResult;
          }
        }
      }

      return isCorrectFile;
    }

    /// <summary>
    /// Performs upload of the User selected file onto the device.
    /// </summary>
    private bool UploadSecurityFile(FileTransferArgs fileTransferArgs)
    {
      bool isSuccess = false;

      // We have here to execute the service while ignoring the possible protocol timeout, because here we manage
      // a pop-up display which may be displayed longer than the standard communication timeout.
      object[] response = null;
      // The download runs only when the protocol is not in timeout; a null protocols manager also
      // skips it and yields false.
      if (_systemDevice.protocolsManager?.IsInTimeout() == false)
      {
        response = _systemDevice.protocolsManager?.ExecuteCommunicationService("DownloadFile", fileTransferArgs);
      }

      // At least two reply entries are required, though only the first is read. It is parsed as
      // text, so "True" and "False" are accepted and anything else gives false.
      if (response != null && response.Length >= 2)
      {
        bool.TryParse(response[0].ToString(), out isSuccess);
      }

      return isSuccess;
    }

    /// <summary>
    /// Get banner policy content user data.
    /// </summary>
    /// <returns> It returns banner policy content user data.</returns>
    private SystemUseNotificationDataModel GetCustomBannerPolicy()
    {
      SystemUseNotificationDataModel systemUseNotification = new SystemUseNotificationDataModel();
      // No reply gives an empty model, a null first entry gives null, and an entry of another type
      // gives the empty model.
      object[] result = kernel?.ServicesManager.ExecuteInternalService(SystemUseNotificationBannerPolicyServiceId, GetContentForBannerPolicyServiceId);
      if (result != null && result.Length != 0)
      {
        SystemUseNotificationDataModel systemUseNotificationDataModelObject = result[0] as SystemUseNotificationDataModel;
        if (systemUseNotificationDataModelObject != null)
        {
          systemUseNotification = systemUseNotificationDataModelObject;
        }
        else if (result[0] == null)
        {
          systemUseNotification = null;
        }
      }

      return systemUseNotification;
    }

    /// <summary>
    /// Initializes the attributes of this orchestrator.
    /// </summary>
    private void InitializeAttributes()
    {
      // Both attributes stay null when the owner is not a SystemDeviceBrick; each use checks for
      // null.
      _serviceAuthenticator = _systemDevice?.ExtraDataParametersManager.GetAttribute(ServiceAuthenticatorAtbPath);
      isLoginSuccessfulAttribute = _systemDevice?.ExtraDataParametersManager?.GetAttribute(IsLoginSuccessfulAttributePath);
    }
  }
}
