/*
 * Supplies shared helpers for services that save or restore device backup files. The constructor
 * requires a DeviceBrick owner and resolves from it the parameters manager port, the functions
 * manager (looked up by the kernel's domain id) and the root system device. Derived services call
 * these helpers to show a wait dialog, remember the last folder used in file dialogs through
 * application settings, and show message boxes through the functions manager. Each helper catches
 * its own exceptions, so a failing dialog or settings store does not stop the caller.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using CommonDtmShared.Common;
using CommonParametersManager;
using RENLAVO.FM;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;
using GUILibraryInterfaces.DialogBox;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using System;
using System.Collections.Generic;
using System.IO;

namespace CommonDtmFunctions.ImportExport
{
    public abstract class BaseSaveRestoreFunctionService : FunctionService
    {
        protected readonly FunctionsManagerBrick FunctionManager;
        protected readonly DeviceBrick DeviceBrick;
        protected readonly DeviceBrick SystemDevice;
        /// <summary>
        /// Extension that RestoreBackupFileService compares, ignoring case, against the chosen file
        /// when validating it.
        /// </summary>
        protected string BackUpFileExtensionFormat => ".bki";
        protected readonly IDtmParametersManagerPort ParametersManagerPort;
        private const string FunctionManagerBrickPath = "#FunctionModule#FunctionModule.DD.UserFunctions";
        /// <summary>
        /// Created on first use by ShowWaitDialog and kept, so a later close acts on the same
        /// manager that launched the dialog.
        /// </summary>
        private CommonDtmShared.PleaseWaitDialogBox.PleaseDialogBoxManager _pleaseWaitDialogBoxMgr = null;

        /// <summary>
        /// The owner must be a DeviceBrick, because its ParametersManager and Kernel are read at
        /// once. The functions manager is looked up as the kernel's domain id followed by
        /// FunctionManagerBrickPath.
        /// </summary>
        protected BaseSaveRestoreFunctionService(string myFunctionModelId, string serviceId, IArchitectureElement serviceOwner)
            : base(myFunctionModelId, serviceId, serviceOwner)
        {
            DeviceBrick = serviceOwner as DeviceBrick;
            ParametersManagerPort = DeviceBrick.ParametersManager as IDtmParametersManagerPort;
            FunctionManager = DeviceBrick.Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(DeviceBrick.Kernel.DomainId + FunctionManagerBrickPath);
            // The root of the device tree; the wait dialog and the backup validator service are
            // both reached through it.
            SystemDevice = DeviceBrick.GetRootDevice() as DeviceBrick;
        }

        /// <summary>
        /// Any exception from creating, launching or closing the dialog is swallowed, so a UI
        /// failure does not break the save or restore flow that called it.
        /// </summary>
        protected void ShowWaitDialog(bool show)
        {
            try
            {
                if (_pleaseWaitDialogBoxMgr == null)
                {
                    _pleaseWaitDialogBoxMgr = new CommonDtmShared.PleaseWaitDialogBox.PleaseDialogBoxManager(SystemDevice);
                }
                if (show)
                {
                    _pleaseWaitDialogBoxMgr.LaunchWaitDialogBox();
                }
                else
                {
                    _pleaseWaitDialogBoxMgr.CloseWaitDialogBox();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Falls back to the user's Desktop whenever the stored folder is empty or no longer
        /// exists, and saves that fallback so later calls find a valid path. If saving throws, the
        /// value already assigned in memory is still returned.
        /// </summary>
        protected string GetCurrentDirectoryPath()
        {
            try
            {
                if (String.IsNullOrEmpty(Properties.Settings.Default.InitialDirectory) ||
                    !Directory.Exists(Properties.Settings.Default.InitialDirectory))
                {
                    Properties.Settings.Default.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    // Save writes the setting out and Reload reads it back, so the in-memory value
                    // matches what was stored.
                    Properties.Settings.Default.Save();
                    Properties.Settings.Default.Reload();
                }
            }
            catch (Exception)
            {
            }
            return Properties.Settings.Default.InitialDirectory;
        }

        protected void SetCurrentDirectoryPath(string path)
        {
            try
            {
                // Paths that differ only in letter case count as equal, so the settings are
                // rewritten only when the folder really changes.
                if (!String.Equals(Properties.Settings.Default.InitialDirectory, path, StringComparison.OrdinalIgnoreCase))
                {
                    Properties.Settings.Default.InitialDirectory = path;
                    Properties.Settings.Default.Save();
                    Properties.Settings.Default.Reload();
                }
            }
            catch (Exception)
            {
            }
        }

        protected MsgBt SetMessage(string message, string dialogTitle, global::RENLAVO.FM.MsgStyle msgStyle, global::RENLAVO.FM.MsgIco msgIco)
        {
            // Stays Btn_None when no functions manager was found or any step below throws.
            MsgBt response = MsgBt.Btn_None;
            try
            {
                // Setting the resource culture to the kernel's UI culture makes later Resource
                // string lookups use that culture.
                var currentCulture = ((Service)this).kernel.ServicesManager.GetUICulture();
                if (currentCulture != null)
                {
                    Properties.Resource.Culture = currentCulture;
                }
                // OK is the default button whatever button set msgStyle requests.
                MsgConf settings = new MsgConf
                {
                    defaultResultButton = MsgBt.Btn_OK,
                    buttonsList = msgStyle,
                    iconType = msgIco,
                    title = dialogTitle
                };
               
                if (FunctionManager != null)
                    response = FunctionManager.DisplayMessageDialogBox(settings,
                        new List<string> { message });
            }
            catch (Exception)
            {
            }

            return response;
        }

        
    }
}
