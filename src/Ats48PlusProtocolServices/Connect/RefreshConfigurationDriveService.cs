/*
 * Refreshes the local configuration from the drive by reading the packed configuration file and
 * storing each entry it contains in the device parameter model. BeforeExecute prepares the
 * progress display and disables consistency checking. DoExecute resets the run state and calls
 * RefreshConfiguration, which may stop early after checking whether an upload is needed; otherwise
 * it uploads, unpacks and decodes the package, then routes each file by its path. EndExecute reads
 * the flags DoExecute left behind to decide on signature validation and counter updates, then
 * resets the progress display. The framework must call these three methods in that order for the
 * shared fields to hold meaningful values.
 */
namespace Ats48PlusProtocolServices.Connect
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ArchitectureLayer.Services;
    using RENLAVO.FM;
    using RENLAVO.SysDev.Architecture;
    using RENLAVO.SysDev.System;
    using FMP.FileTransfert;
    using ATS48PlusServicesCommon;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Configurations;
    using CommonDtmShared.DeviceConfigurationCountersImpl;

    /// <summary>
    /// This class defines the service that refreshes the configuration from the drive
    /// </summary>
    public class RefreshConfigurationDriveService : ConfigurationTransferBaseService
    {
        /// <summary>
        /// Set only by DoExecute. EndExecute reads it to decide whether to validate the drive
        /// signature and update the configuration counters.
        /// </summary>
        private bool _refreshSucceed;
        private const string ServiceId = "RefreshConfigurationDevice";

        /// <summary>
        /// Cleared when RefreshConfiguration returns early without uploading. EndExecute can then
        /// skip the counter update even though the equal-data early return reports success.
        /// </summary>
        private bool _isRefreshExecuted = true;

        /// <summary>
        /// Holds the first argument of DoExecute when it is a string. A non-empty value is passed
        /// to SetFileContent and suppresses the success message at the end of RefreshConfiguration.
        /// </summary>
        private string _currentUc = string.Empty;

        /// <summary>
        /// Both progress-bar attributes are looked up in BeforeExecute. They stay null when the
        /// extra-data manager is absent or a path does not resolve, which is why each use goes
        /// through a null-conditional call.
        /// </summary>
        Int16Attribute _progressBarValueAttribute;
        BooleanAttribute _progressBarRollingModeAttr;

        /// <summary>
        /// Initializes a new instance of the <see cref="RefreshConfigurationDriveService"/> class.
        /// </summary>
        /// <param name="serviceOwner">A reference to the protocol instance owning this service.</param>
        public RefreshConfigurationDriveService(IDeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
        }

        /// <summary>
        /// This method is called just before run method.
        /// </summary>
        /// <returns>True or False</returns>
        public override bool BeforeExecute()
        {
            bool beforeRun = false;

            try
            {
                beforeRun = base.BeforeExecute();

                /* Update Progress document */
                this.UpdateProgressDocument();

                this.UpdateCurrentOperationLabel(Properties.Resource.RefreshingData);

                if (this.SystemDeviceBrick?.ExtraDataParametersManager != null)
                {
                    /* Get Progress bar properties of progressbar (Value and RollingMode)*/
                    string progressBarAttributesPath = "MDL#Environment|CFG#DTMStatusBar|PRM#ProgressAction_Area|ATB#progressBar.Value";
                    this._progressBarValueAttribute = this.SystemDeviceBrick.ExtraDataParametersManager.GetElement(progressBarAttributesPath) as Int16Attribute;

                    string progressBarRollingModeAttrPath =
                        "MDL#Environment|CFG#DTMStatusBar|PRM#ProgressAction_Area|ATB#progressBar.UseRollingMode";
                    this._progressBarRollingModeAttr =
                        this.SystemDeviceBrick.ExtraDataParametersManager.GetAttribute(progressBarRollingModeAttrPath) as BooleanAttribute;
                }

                // Paired with EnableConsistency at the start of EndExecute, so consistency stays
                // off for the whole transfer.
                this.Ats48PlusParameterManagerPort?.DisableConsistency();
            }
            catch (Exception ex)
            {
            }

            return beforeRun;
        }

        /// <summary>
        /// This method is called just after the execution of the run method
        /// </summary>
        public override void EndExecute()
        {
            try
            {

                this.Ats48PlusParameterManagerPort?.EnableConsistency();

                bool isDeviceConfigurationPerfect = false;

                // The drive signature is only validated after a successful refresh; otherwise the
                // configuration is treated as not perfect.
                if (this._refreshSucceed)
                {
                    isDeviceConfigurationPerfect = this.ValidateDriveSignatureAfterUpload();
                }

                /* Update the device configuration counters*/
                if (this._isRefreshExecuted && this._refreshSucceed && (this.DeviceBrickInstance != null))
                {
                    // The DeviceWrite counter update needs a refresh that actually uploaded,
                    // succeeded and produced a perfect signature.
                    if (isDeviceConfigurationPerfect)
                    {
                        DeviceConfigStateCounterUtility.UpdateDeviceConfigCounters(
                        this.DeviceBrickInstance,
                        DeviceConfigStateCounterUtility.StateOperation.DeviceWrite);
                    }
                }

                // Clears the label, sets the progress value to 0 and turns off the rolling mode
                // that DoExecute switched on.
                this.UpdateCurrentOperationLabel(string.Empty);

                this._progressBarValueAttribute?.ChangeFromString(this, "0");
                this._progressBarRollingModeAttr?.ChangeFrom(this, false);
                this.EndExecuteSecurityService("UploadSecurityServices");

            }
            catch (Exception ex)
            {
            }
            finally
            {
                // Running base.EndExecute in finally means it still runs when one of the cleanup
                // steps above throws.
                base.EndExecute();
            }
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            try
            {
                // Reset before each run so that a run ending in an exception reports false.
                this._refreshSucceed = false;
                // The signature is read before anything changes. EndExecute calls
                // ValidateDriveSignatureAfterUpload only after a successful refresh.
                this.ReadSignatureBeforeUpload();

                // For arguments {"UC1"} the value is "UC1". A null array, an empty array or a
                // non-string first element gives an empty string.
                this._currentUc = (arguments != null) && (arguments.Length > 0) && (arguments[0] is string) ? arguments[0] as string : string.Empty;

                this._isRefreshExecuted = true;

                this._progressBarRollingModeAttr?.ChangeFrom(this, true);

                this._refreshSucceed = this.RefreshConfiguration();
            }

            catch (Exception err)
            {
            }
            return new object[] { this._refreshSucceed };
        }

        /// <summary>
        /// Gets filename and their content from Product Conf packages
        /// </summary>
        /// <returns>result</returns>
        private bool RefreshConfiguration()
        {
            bool result = false;

            string ddiEventsAttrPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DtmSynchronized|ATB#value";
            IAttribute ddiEventsAttr = this.SystemDeviceBrick.ExtraDataParametersManager.GetElement(ddiEventsAttrPath) as IAttribute;

            // The upload check is skipped when the DtmSynchronized value is "SYNC". A missing
            // attribute yields null, which differs from "SYNC", so the check runs in that case.
            if (ddiEventsAttr?.AsString() != "SYNC")
            {
                // A false result makes the method return true without uploading anything. On PS3
                // FDT it first shows the equal-data warning, as a modal dialog when the FDT
                // identification exists and lacks "Unity", and otherwise as an info-level
                // notification.
                if (!this.ValidateUploadRefresh(out bool UcChanged))
                {
                    if (this.SystemDeviceBrick.IsPS3FDT())
                    {
                        if (this.GetFdtIdentification() != null && !this.GetFdtIdentification().AsString().Contains("Unity"))
                        {
                            MsgConf msgConf = new MsgConf(MsgIco.Warning, MsgStyle.Modal, MsgBt.Ok, Properties.Resource.Message_Title_Refresh_Status);
                            List<string> message = new List<string>() { Properties.Resource.Message_Refresh_Warn_EqualData };
                            this.SystemDeviceBrick.FunctionManager.DisplayMessageDialogBox(msgConf, message);
                        }
                        else
                        {
                            this.kernel.ServicesManager.NotifyError(ArchitectureLayer.Services.ErrorLevel.ErrLvlInf, Properties.Resource.Message_Refresh_Warn_EqualData);
                        }
                    }

                    this._isRefreshExecuted = false;
                    return true;
                }

                // A changed UC makes the method return false without uploading, so EndExecute
                // neither validates nor updates counters.
                if (UcChanged)
                {
                    this._isRefreshExecuted = false;
                    return false;
                }
            }

            this.NotifyProgress(Properties.Resource.RefreshingData, 0, 0);
            FileTransferArgs fileTransfertArgs = new FileTransferArgs
            {
                FileOpenMode = "r",
                FilePath = "User:/Drive/Conf/ConfPackage.cfg",
                OperationAborted = false
            };

            // Reads the package through a read-mode request for the fixed drive path. The
            // operation timestamp is updated right after, whatever the outcome.
            byte[] fileContentBytes = this.UploadConfPackageFile(fileTransfertArgs);
            this.UpdateOperateTimeStampAttribute();

            // result becomes true only when the upload returned data. With null or empty bytes the
            // dictionary loop below still runs on whatever the dictionaries currently hold.
            if (fileContentBytes != null && fileContentBytes.Length > 0)
            {
                this.UnZipTheConfPackageFile(fileContentBytes);
                this.DecodeThePckAndCompatibilityFiles();

                result = true;
            }

            if (this.DictionaryOfFileNamesAndTheirVersion != null && this.DictionaryOfFileNameAndData != null)
            {
                // Each entry is routed by its slash-separated name. "PrdConfigPackCompat.cfg" is
                // stored under location and name "PrdConfigPackCompat". "Custom/Conf/Foo.cfg"
                // gives location "Custom/Conf" and name "Foo". "Modules/a/b/ADV/c/Config.eth" is
                // handed to the Ethernet upload service and is not stored.
                foreach (KeyValuePair<string, byte[]> kvp in this.DictionaryOfFileNameAndData)
                {
                    string saveFileName = null;
                    string location = null;
                    string fileName = kvp.Key;
                    string[] splitFileName = fileName.Split('/');

                    if (fileName.Equals("PrdConfigPackCompat.cfg"))
                    {
                        location = "PrdConfigPackCompat";
                        saveFileName = "PrdConfigPackCompat";
                    }
                    else if (splitFileName[0].Equals("Custom") || splitFileName[0].Equals("OEM"))
                    {
                        // Custom and OEM entries are kept only when the second segment contains
                        // "Conf" and there are exactly three segments.
                        if (splitFileName[1].Contains("Conf") && splitFileName.Length == 3)
                        {
                            location = splitFileName[0] + "/" + splitFileName[1];
                            saveFileName = splitFileName[2].Split('.')[0];
                        }
                    }
                    else if (splitFileName[0].Equals("Modules") && (splitFileName.Length > 3))
                    {
                        if (splitFileName[3].Equals("ADV") && (splitFileName.Length > 5) && splitFileName[5].Equals("Config.eth"))
                        {
                            object[] parameters = new object[] { kvp.Value };
                            this.ExecuteEtherNetService("UploadRefreshEthernetService", parameters);
                        }
                    }
                    // An entry is stored only when a version is known for its name; entries with
                    // no save name are dropped.
                    if ((saveFileName != null) && this.DictionaryOfFileNamesAndTheirVersion.ContainsKey(saveFileName))
                    {

                        this.DeviceParameterModel.SetFileContent(saveFileName, this.DictionaryOfFileNamesAndTheirVersion[saveFileName], kvp.Value, location, this._currentUc);
                    }
                }

                // Started after all files are stored. EndExecute calls EndExecuteSecurityService
                // with the same service id.
                this.ExecuteSecurityService("UploadSecurityServices");

                // The success message appears only for a real upload, outside PS3 FDT, and when no
                // UC was given.
                if (result && !this.SystemDeviceBrick.IsPS3FDT() && string.IsNullOrEmpty(this._currentUc))
                {
                    if (this.GetFdtIdentification() != null && !this.GetFdtIdentification().AsString().Contains("Unity"))
                    {
                        MsgConf msgConf = new MsgConf(MsgIco.Information, MsgStyle.Modal, MsgBt.Ok, Properties.Resource.Message_Title_Refresh_Status);
                        List<string> message = new List<string>() { Properties.Resource.Message_Refresh_SuccessFul };
                        this.SystemDeviceBrick.FunctionManager.DisplayMessageDialogBox(msgConf, message);
                    }
                    else
                    {
                        this.kernel.ServicesManager.NotifyError(ArchitectureLayer.Services.ErrorLevel.ErrLvlMsg, Properties.Resource.Message_Refresh_SuccessFul);
                    }
                }

            }

            // The device name is pushed to the environment model only when package data was
            // received.
            if (result)
            {
                this.UpdateDeviceNameToEnvModel();
            }
            return result;
        }
    }
}
