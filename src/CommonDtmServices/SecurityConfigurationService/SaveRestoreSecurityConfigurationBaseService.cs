/*
 * Provides the shared plumbing for saving and restoring the security configuration file. The
 * constructor resolves the function manager and the root system device from the owning device
 * brick. DtmDeviceBrick resolves the drive device brick lazily, and GetSecurityFilePath reads the
 * device-side file path from its parameters. Subclasses combine these with the file-dialog start
 * folder, the wait dialog and the result message box. Each of those helpers swallows its own
 * exceptions and returns an empty value or does nothing. The base DoExecute only returns false, so
 * subclasses override it.
 */
using ArchitectureLayer.Services;
using CommonDtmShared.Common;
using RENLAVO.FM.Architecture;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using System;
using System.IO;
using System.Collections.Generic;
using CommonDtmShared.PleaseWaitDialogBox;
using GUILibraryInterfaces.DialogBox;

namespace CommonDtmServices.SecurityConfigurationService
{
    public abstract class SaveRestoreSecurityConfigurationBaseService : SynchronousService
    {
        private const string FunctionManagerBrickPath = "#FunctionModule#FunctionModule.DD.UserFunctions";
        protected PleaseDialogBoxManager pleaseWaitDialogBoxMgr;
        protected SystemDeviceBrick systemDevice;
        private IDeviceBrick _IDeviceBrick;
        private DeviceBrick _dtmDeviceBrick;
        protected FunctionsManagerBrick functionManager;

        /// <summary>
        /// Subclasses can override this name and the next one to read the path from another
        /// configuration or parameter; GetSecurityFilePath uses both.
        /// </summary>
        protected virtual string SecurityFileConfiguration
        {
            get
            {
                return "SecurityFilePathConfiguration";
            }
        }

        protected virtual string SecurityFilePathParameter
        {
            get
            {
                return "Security_File_Path";
            }
        }


        public DeviceBrick DtmDeviceBrick
        {
            get
            {
                // The brick is resolved on first access and cached. A null result is looked up
                // again on each later access, because the check is against null.
                if (_dtmDeviceBrick == null)
                {
                    // Null when the owner is not an IDeviceBrick or has no kernel.
                    _dtmDeviceBrick = _IDeviceBrick?.Kernel?.ElementsProvider.GetElement<DeviceBrick>(_IDeviceBrick.Kernel.DomainId + "#DEV#Drive#DeviceModule.DD.Device");
                }

                return _dtmDeviceBrick;
            }
        }

        protected SaveRestoreSecurityConfigurationBaseService(string serviceId, IServiceOwner serviceOwner) : base(serviceId, serviceOwner)
        {
            // The owner must be an IDeviceBrick; otherwise the next line dereferences null and
            // construction throws.
            _IDeviceBrick = serviceOwner as IDeviceBrick;
            functionManager = _IDeviceBrick.Kernel?.ElementsProvider.GetElement<FunctionsManagerBrick>(_IDeviceBrick.Kernel.DomainId + FunctionManagerBrickPath);
            // systemDevice is null when the root device is not a SystemDeviceBrick, so users of it
            // check for null first.
            systemDevice = _IDeviceBrick?.GetRootDevice() as SystemDeviceBrick;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            return new object[] { false };
        }

        protected void ShowWaitDialog(bool show)
        {
            try
            {
                // The manager is created once and reused, so a later close call reaches the dialog
                // that an earlier call launched.
                if (pleaseWaitDialogBoxMgr == null)
                {
                    pleaseWaitDialogBoxMgr = new PleaseDialogBoxManager(_IDeviceBrick as DeviceBrick);
                }
                if (show)
                {
                    pleaseWaitDialogBoxMgr.LaunchWaitDialogBox();
                }
                else
                {
                    pleaseWaitDialogBoxMgr.CloseWaitDialogBox();
                }
            }
            catch (Exception)
            {
                //Exception do not have operation              
            }
        }

        protected string GetSecurityFilePath()
        {
            string securityFilePath = string.Empty;
            try
            {
                // Each step is null-conditional, so a missing model, configuration or parameter
                // leaves the path empty or null; callers test it with IsNullOrEmpty.
                IConfiguration cfg = DtmDeviceBrick?.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration(SecurityFileConfiguration);
                if (cfg != null)
                {
                    securityFilePath = cfg.GetParameter(SecurityFilePathParameter)?.GetAttribute("Value")?.AsString();
                }
            }
            catch (Exception)
            {
                //Exception do not have operation
            }
            return securityFilePath;
        }

        protected void DisplayMessage(bool isSuccess, string displayMessage, string displayMessageTitle)
        {
            try
            {
                // The icon shows success or failure, and the title and the single message line
                // come from the caller.
                var msgConf = new MsgConf(isSuccess ? MsgIco.Msg1_Ok : MsgIco.Msg3_Nok, MsgStyle.Msg1_Information, MsgBt.MsgB3_YesNo, displayMessageTitle);
                functionManager?.DisplayMessageDialogBox(msgConf, new List<string> { displayMessage });
            }
            catch (Exception)
            {
                //Exception do not have operation              
            }
        }

        /// <summary>
        /// Gets the current directory path.
        /// If Directory for operation is not defined - by default desktop is defined. 
        /// </summary>
        /// <returns>Directory path value.</returns>
        protected string GetCurrentDirectoryPath()
        {
            string dirPath = string.Empty;
            try
            {
                // A blank or no-longer-existing saved folder is replaced by the desktop and saved,
                // so later dialogs open there.
                if (string.IsNullOrEmpty(Properties.Settings.Default.SecurityFileInitialDirectory) || !Directory.Exists(Properties.Settings.Default.SecurityFileInitialDirectory))
                {
                    Properties.Settings.Default.SecurityFileInitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    Properties.Settings.Default.Save();
                    // Reload rereads the stored settings, so the value read next is the persisted
                    // one.
                    Properties.Settings.Default.Reload();
                }
                dirPath = Properties.Settings.Default.SecurityFileInitialDirectory;

            }
            catch (Exception)
            {
                //Exception do not have operation
            }
            // Empty only when reading or saving the settings throws.
            return dirPath;
        }
    }
}
