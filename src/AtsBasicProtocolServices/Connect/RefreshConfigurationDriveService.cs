/*
 * Uploads the drive's configuration package, unpacks and decodes it, and stores each recognised
 * file in the drive parameter model as the "Refresh configuration Device" service. BeforeExecute
 * fetches the progress bar attributes and disables consistency on the parameter port. DoExecute
 * records the signature before upload and the unit-context argument, then runs
 * RefreshConfiguration. EndExecute re-enables consistency, validates the signature, updates the
 * counters and resets the status bar. These calls share _refreshSucceed, _currentUc and the
 * progress bar fields, so they must run in that order on one instance.
 */
using System;
using System.Collections.Generic;
using AtsBasicBaseProtocolService.Base;
using AtsBasicParameterManager;
using AtsBasicServicesCommon.ServicesHandlers;
using AtsBasicSystemServices;
using CommonDtmShared.DeviceConfigurationCountersImpl;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;
using FMP.FileTransfert;
using AtsBasicProtocolServices.Properties;
using AtsBasicServicesCommon.Utilities;
using ArchitectureLayer.Services;
using CommonDtmComponent.Handlers;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;

namespace AtsBasicProtocolServices.Connect
{
    /// <summary>
    /// This class implement the "Refresh configuration Device" service functionalities.
    /// </summary>
    /// 
    public class RefreshConfigurationDriveService : ConfigurationTransferAtlasService
    {

        /// <summary>
        /// ProgressBar Value Attribute on ControlPanel.
        /// </summary>
        private Int16Attribute _progressBarValueAttribute;

        /// <summary>
        /// ProgressBar rolling mode enable/disable attribute.
        /// </summary>
        private BooleanAttribute _progressBarRollingModeAttr;

        /// <summary>
        /// Parameters manager port of the drive parameter model.
        /// </summary>
        private readonly AtlasParametersManagerPort _atsBasicParameterManagerPort;

        /// <summary>
        /// status to check refresh operation succed.
        /// </summary>
        private bool _refreshSucceed = false;

        /// <summary>
        /// Set to true by every DoExecute; EndExecute updates the configuration counters only when
        /// this flag and _refreshSucceed are both true.
        /// </summary>
        private bool _isRefreshExecuted = true;

        /// <summary>
        /// Current UC number, if this service is executed in a UC.
        /// </summary>
        private string _currentUc = string.Empty;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceOwner"></param>
        public RefreshConfigurationDriveService(IDeviceBrick serviceOwner)
            : base("RefreshConfigurationDevice", serviceOwner)
        {
            const string paramModel = "#DEV#Drive#DeviceModule.CD.ParameterModel";
            // Looks up the drive parameter model under the domain-qualified path; when no such
            // element is registered, the port is still built, with null for both arguments.
            var paramModelElement = SystemDeviceBrick.Kernel.ElementsProvider.ContainsElement(SystemDeviceBrick.Kernel.DomainId + paramModel) ? SystemDeviceBrick.Kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(SystemDeviceBrick.Kernel.DomainId + paramModel) : null;
            _atsBasicParameterManagerPort = new AtlasParametersManagerPort(paramModelElement, paramModelElement);
        }

        #region ServiceMethods
        /// <summary>
        /// Method to be called before executing a service.
        /// </summary>
        /// <returns>True or False</returns>
        public override bool BeforeExecute()
        {
            bool ok = false;
            try
            {
                // The method returns this base result. If a later step throws, the exception is
                // swallowed and ok keeps this value; if the base call itself throws, ok stays
                // false.
                ok = base.BeforeExecute();
                UpdateProgressDocument();
                UpdateCurrentOperationLabel(Resource.RefreshingData);
                // Without the extra-data manager both progress bar fields stay null, and every
                // later use of them goes through ?., so progress updates are skipped.
                if (SystemDeviceBrick != null && SystemDeviceBrick.ExtraDataParametersManager != null)
                {
                    const string progressBarValAttribPath = "MDL#Environment|CFG#DTMStatusBar|PRM#ProgressAction_Area|ATB#progressBar.Value";
                    _progressBarValueAttribute = SystemDeviceBrick.ExtraDataParametersManager.GetElement(progressBarValAttribPath) as Int16Attribute;

                    const string progressBarAttPath = "MDL#Environment|CFG#DTMStatusBar|PRM#ProgressAction_Area|ATB#progressBar.UseRollingMode";
                    _progressBarRollingModeAttr =  SystemDeviceBrick.ExtraDataParametersManager.GetAttribute(progressBarAttPath) as BooleanAttribute;
                }
                // Consistency stays disabled through the upload and decode, and EndExecute
                // re-enables it before anything else.
                _atsBasicParameterManagerPort?.DisableConsistency();
            }
            catch (Exception)
            {

            }
            return ok;
        }

        /// <summary>
        /// Method to be called when service execution end.
        /// </summary>
        public override void EndExecute()
        {
            try
            {
                // Done first so the port is restored before signature validation or counter
                // updates run.
                _atsBasicParameterManagerPort?.EnableConsistency();
                bool isChecksumSmigValid = false;
                if (_refreshSucceed)
                {
                    // Compares against the signature captured by ReadSignatureBeforeUpload in
                    // DoExecute; when the refresh failed this is skipped and the flag stays false.
                    isChecksumSmigValid = ValidateDriveSignatureAfterUpload();
                }
                if (_isRefreshExecuted && _refreshSucceed)
                {
                    if (DeviceBrickInstance != null)
                    {
                        // Counters advance only when the refresh ran and succeeded, the device
                        // brick exists and the signature check passed.
                        if (isChecksumSmigValid)
                        {
                            DeviceConfigStateCounterUtility.UpdateDeviceConfigCounters(DeviceBrickInstance,DeviceConfigStateCounterUtility.StateOperation.Refresh);
                        }
                    }
                }
                UpdateCurrentOperationLabel(string.Empty);
                // Resets the bar to 0 and turns off the rolling mode that DoExecute switched on,
                // leaving the status bar idle.
                _progressBarValueAttribute?.ChangeFromString(this, "0", true);
                _progressBarRollingModeAttr?.ChangeFrom(this, false, true);
                EndExecuteSecurityService("UploadSecurityServices");
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs in finally, so base cleanup happens even when a step above throws.
                base.EndExecute();
            }
        }

        /// <summary>
        /// This method accomplishes the synchronous service executuin. This reads the attributes values
        /// from the device for all defined full parameters and writes these to the PC.
        /// </summary>
        /// <param name="arguments">Arguments</param>
        /// <returns>Returns boolean</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            try
            {
                // Cleared first, so an exception anywhere below reports false and EndExecute skips
                // validation and counters.
                _refreshSucceed = false;
                // Must come before the upload so that EndExecute has the earlier signature to
                // compare against.
                ReadSignatureBeforeUpload();
                const int index = 0;
                // A string first argument names the unit context. A null array, an empty array or
                // a non-string such as 5 gives an empty string, which later allows the success
                // notification.
                _currentUc = (arguments != null && arguments.Length > index) ? (arguments[index] as string) ?? string.Empty : string.Empty;
                _isRefreshExecuted = true;
                _progressBarRollingModeAttr?.ChangeFrom(this, true, true);
                _refreshSucceed = RefreshConfiguration();
            }
            catch(Exception)
            {
                
            }
            // The caller receives one boxed bool, e.g. { true } after a successful refresh.
            return new object[] { _refreshSucceed };
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// This methods uploads the configuration package from the device and decodes it.
        /// </summary>
        /// <returns>status of the operation</returns>
        private bool RefreshConfiguration()
        {
            var statusRefresh = false;
            const string synchroStatusParameter = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DtmSynchronized|ATB#value";
            SystemDeviceBrick.ExtraDataParametersManager.GetElement(synchroStatusParameter);
            NotifyProgress(Resource.RefreshingData, 0, 0);
            // Reads the package from its fixed device path in read mode.
            FileTransferArgs fileTransferArgs = new FileTransferArgs { FileOpenMode = "r", FilePath = @"User:/Drive/Conf/ConfPackage.cfg", OperationAborted = false };
            var fileBuffer = UploadConfPackageFile(fileTransferArgs);
            // The timestamp is updated whether or not the upload returned data.
            UpdateOperateTimeStampAttribute();
            // Only a non-empty buffer counts as success; unzipping and decoding fill the
            // dictionaries that EncodeData reads.
            if (fileBuffer != null && fileBuffer.Length > 0)
            {
                UnZipTheConfPackageFile(fileBuffer);
                DecodeThePckAndCompatibilityFiles();
                statusRefresh = true;
            }
            // Called even when nothing was uploaded; it acts only when both dictionaries are
            // non-null.
            EncodeData();
            NotifyIfRefreshSucceeded(statusRefresh);
            if (statusRefresh)
            {
                // The device name is copied into the model only after a successful refresh.
                new DeviceNameDataHandler(SystemDeviceBrick).UpdateDeviceNameToModel();
            }
            return statusRefresh;
        }

        /// <summary>
        /// This methods stores the uploaded file contents into the parameter model.
        /// </summary>
        private void EncodeData()
        {
            // One dictionary supplies file data and the other the version needed to store it. If
            // either is null, nothing is stored and the security service is not started.
            if (DictionaryOfFileNamesAndTheirVersion != null && DictionaryOfFileNameAndData != null)
            {
                foreach (KeyValuePair<string, byte[]> kvp in DictionaryOfFileNameAndData)
                {
                    string fileIdentifierInPm = null;
                    string fileContainerPathToStore = null;
                    string fileName = kvp.Key;
                    // Exact, case-sensitive match; the compatibility file uses one fixed name as
                    // both container and identifier.
                    if (fileName.Equals("PrdConfigPackCompat.cfg"))
                    {
                        fileContainerPathToStore = "PrdConfigPackCompat";
                        fileIdentifierInPm = "PrdConfigPackCompat";
                    }                   
                    else
                    {
                        // Other entries must be three-segment paths such as "OEM/Conf/Motor.cfg".
                        // The first segment must be Custom or OEM and the second must contain
                        // Conf, which gives container "OEM/Conf" and identifier "Motor", the text
                        // before the first dot. Entries like "Custom/Data/X.cfg" or
                        // "OEM/Conf/Sub/X.cfg" are skipped.
                        string[] splitterString = fileName.Split('/');
                        if (splitterString.Length == 3 && (splitterString[0].Equals("Custom") || splitterString[0].Equals("OEM")))
                        {
                            if (splitterString[1].Contains("Conf"))
                            {
                                fileContainerPathToStore = splitterString[0] + "/" + splitterString[1];
                                fileIdentifierInPm = splitterString[2].Split('.')[0];
                            }
                        }
                    }
                        
                    // A file is stored only when its identifier has a version entry; any other
                    // file is ignored.
                    if (fileIdentifierInPm != null && DictionaryOfFileNamesAndTheirVersion.ContainsKey(fileIdentifierInPm))
                    {
                        DeviceParameterModel.SetFileContent(fileIdentifierInPm, DictionaryOfFileNamesAndTheirVersion[fileIdentifierInPm], kvp.Value, fileContainerPathToStore, _currentUc);
                    }
                }
                // Started once, after all files are stored; EndExecute later calls
                // EndExecuteSecurityService with the same name.
                ExecuteSecurityService("UploadSecurityServices");
            }
        }
        /// <summary>
        /// Notify the user about the Refresh status.
        /// </summary>
        /// <param name="refreshSucceedStatus"></param>
        private void NotifyIfRefreshSucceeded(bool refreshSucceedStatus)
        {
            // Nothing is shown on failure or when running under a PS3 FDT host.
            if (refreshSucceedStatus && !SystemDeviceBrick.IsPS3FDT())
            {
                // Any non-empty _currentUc suppresses both the dialog and the information message.
                if (string.IsNullOrEmpty(_currentUc))// UC0 should not have the popup displayed
                {
                    // A non-null identification without "Unity" gets a modal OK dialog. A null
                    // identification, or one containing "Unity", gets an information-level
                    // notification through the services manager instead.
                    if (GetFdtIdentification() != null && !GetFdtIdentification().AsString().Contains("Unity"))
                    {
                        var messageDialog = new MsgConf(MsgIco.Info, MsgStyle.Modal, MsgBt.BtOK, Resource.Message_Title_Refresh_Status);
                        var mesgList = new List<string>()
                        {
                            Resource.Message_Refresh_SuccessFul
                        };
                        SystemDeviceBrick.FunctionManager.DisplayMessageDialogBox(messageDialog, mesgList);
                    }
                    else
                    {
                        kernel.ServicesManager.NotifyError(ErrorLevel.Information, Resource.Message_Refresh_SuccessFul);     
                    }
                }
            }
        }
        #endregion
    }
}
