/*
 * Reads three communication-mode attributes from the device brick's extra-data parameter tree and
 * turns them into a yes/no answer on whether an upload may go ahead. CheckForFirmwareCompatibility
 * is the entry point. It first reads the downgraded-communication flag and the downgraded mode.
 * Only when these don't block outright does it read the compatibility mode and possibly pass it to
 * ShowQuestionBox, which displays its message through DisplayModalDialogBox. The readers and the
 * dialog helper all use the SystemDeviceBrick given to the constructor, and each falls back to a
 * default when that brick is null.
 */
using System;
using CommonDtmServices.BaseTransferService.Utilities;
using CommonDtmServices.Properties;
using CommonParametersManager;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.FM;

namespace CommonDtmServices.BaseTransferService.ServicesHandlers
{
    /// <summary>
    /// Decides whether an upload may go ahead under the drive's current firmware compatibility
    /// state, and tells the user why when it may not.
    /// </summary>
    public class UploadCompatibilityHandler
    {
        /// <summary>
        /// Each path is a '|'-separated list of prefixed segments ending at the value attribute of
        /// a parameter under CommunicationMode, and is passed unchanged to GetElement.
        /// </summary>
        private readonly string compatibilityModeAttributePath =
            "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#CompatibilityMode|ATB#value";

        private readonly string downgradedModeAttributePath =
            "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value";

        private readonly string downGradeComAttributePath =
            "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";

        /// <summary>
        /// The first three modes each select a dialog in ShowQuestionBox, and DEVICE_INCONSISTENT
        /// also triggers the factory reset in CheckForFirmwareCompatibility.
        /// </summary>
        private const string DriveSuprCmptMode = "DRIVE_SUP";
        private const string DriveLessCmptMode = "DRIVE_LESS";
        private const string DriveInconstCmptMode = "DRIVE_INCONSISTENT";
        private const string DeviceInconstCmptMode = "DEVICE_INCONSISTENT";
        /// <summary>
        /// The panel id passed to DisplayModalDialogBox for every compatibility dialog.
        /// </summary>
        private const string CompatConfirmationId = "CompatConfirmationId";
        /// <summary>
        /// This literal spelling must match the value stored in the attribute, so it is compared
        /// exactly as written.
        /// </summary>
        private const string Natural = "NUTRAL";
        private const string DownloadOnly = "DOWNLOAD_ONLY";

        /// <summary>
        /// The reset call uses ?., so a null port only skips the factory reset.
        /// </summary>
        private readonly IDtmParametersManagerPort _dtmParameterManagerPort;

        /// <summary>
        /// Supplies the parameter tree, the function manager for dialogs and the kernel for error
        /// notification. When it is null, each reader returns its default and DisplayModalDialogBox
        /// returns null.
        /// </summary>
        private readonly SystemDeviceBrick _systemDeviceBrickInstance;
        /// <summary>
        /// Parametrized Constructor
        /// </summary>
        public UploadCompatibilityHandler(SystemDeviceBrick systemDeviceBrick, IDtmParametersManagerPort parameterManagerPort)
        {
            _systemDeviceBrickInstance = systemDeviceBrick;
            _dtmParameterManagerPort = parameterManagerPort;
        }

        private bool GetDowngradedComAttributeValue()
        {
            // Defaults to false, so a null brick, a null parameters manager or a missing element
            // all count as normal communication.
            bool isDowngradedCom = false;

            if (_systemDeviceBrickInstance != null)
            {
                // Unlike the other readers, this uses a direct cast. An element that is not an
                // IAttribute throws, and CheckForFirmwareCompatibility catches that while its
                // result is still true.
                IAttribute downGradeComAttribute =
                    (IAttribute)_systemDeviceBrickInstance.ExtraDataParametersManager?.GetElement(downGradeComAttributePath);
                isDowngradedCom = downGradeComAttribute?.AsBoolean() ?? false;
            }

            return isDowngradedCom;
        }

        private string GetDowngradedModeAttributeValue()
        {
            string downgradedMode = string.Empty;

            if (_systemDeviceBrickInstance != null)
            {
                IAttribute downGradeComAttribute =
                    _systemDeviceBrickInstance.ExtraDataParametersManager?.GetElement(downgradedModeAttributePath) as
                        IAttribute;
                // A null brick, manager, element or string value all yield an empty string, so the
                // caller can call Equals without a null check, and the empty value never matches
                // DOWNLOAD_ONLY.
                downgradedMode = downGradeComAttribute?.AsString() ?? string.Empty;
            }

            return downgradedMode;
        }

        private string GetCompatibilityMode()
        {
            string compatibilityMode = string.Empty;

            if (_systemDeviceBrickInstance != null)
            {
                IAttribute compatibilityModeAttribute =
                    _systemDeviceBrickInstance.ExtraDataParametersManager?.GetElement(compatibilityModeAttributePath) as
                        IAttribute;
                // An empty result is not NUTRAL, so with downgraded communication on it reaches
                // ShowQuestionBox, matches no case and leaves the upload allowed.
                compatibilityMode = compatibilityModeAttribute?.AsString() ?? string.Empty;
            }

            return compatibilityMode;
        }

        /// <summary>
        /// Shows an information dialog for known modes. Only DRIVE_INCONSISTENT returns false.
        /// DRIVE_SUP and DEVICE_INCONSISTENT only inform. Any other mode shows nothing and returns
        /// true.
        /// </summary>
        private bool ShowQuestionBox(string compatibilityMode)
        {
            bool isModalResultOK = true;
            DialogBoxUtility.DialogBoxStyle dialogBoxStyle;
            // The title and message go into this list, which is passed together with the style as
            // the two params elements of DisplayModalDialogBox.
            IList<string> stringList = new List<string>();

            switch (compatibilityMode)
            {
                case DriveSuprCmptMode:
                    {
                        stringList.Add(Resources.FWCompatibilityStmtTitle);
                        stringList.Add(Resources.FWCompatibility_Stmt_Upload_Avoidance_Supirior);
                        dialogBoxStyle = DialogBoxUtility.DialogBoxStyle.OK;
                        // The dialog's modal result is ignored. Here the outcome comes from
                        // isModalResultOK alone.
                        this.DisplayModalDialogBox(CompatConfirmationId, true, stringList, dialogBoxStyle);
                        break;
                    }
                case DriveInconstCmptMode:
                    {
                        stringList.Add(Resources.FWCompatibilityStmtTitle);
                        stringList.Add(Resources.FWCompatibility_Stmt_Upload_Avoidance_Drive_Inconst);
                        dialogBoxStyle = DialogBoxUtility.DialogBoxStyle.OK;
                        this.DisplayModalDialogBox(CompatConfirmationId, true, stringList, dialogBoxStyle);
                        // This is set after the dialog closes, so the user sees the reason before
                        // the upload is refused.
                        isModalResultOK = false;
                        break;
                    }
                case DeviceInconstCmptMode:
                    {
                        stringList.Add(Resources.FWCompatibilityStmtTitle);
                        stringList.Add(Resources.FWCompatibility_Stmt_Upload_Avoidance_Device_INCONST);
                        dialogBoxStyle = DialogBoxUtility.DialogBoxStyle.OK;
                        this.DisplayModalDialogBox(CompatConfirmationId, true, stringList, dialogBoxStyle);
                       
                        break;
                    }
                }
            return isModalResultOK;
        }

        /// <summary>
        /// Displays the given panel as a modal dialog box and returns its modal result
        /// </summary>
        public int? DisplayModalDialogBox(string panelId, bool showBorder, params object[] userData)
        {
            int? modalResult = null;
            try
            {
                // showBorder picks the bordered or borderless variant. Both are cast to an object
                // array whose first element holds the modal result, and a null brick or function
                // manager makes the whole expression null.
                var infoFdtModalResult = showBorder ?
                    (object[])this._systemDeviceBrickInstance?.FunctionManager?.DisplayComplexDialogBox(panelId, userData) :
                    (object[])this._systemDeviceBrickInstance?.FunctionManager?.DisplayComplexDialogBoxNoBorder(panelId, userData);

                // With no returned array, modalResult stays null. An empty array makes the index
                // throw, and the catch then returns null as well.
                if (infoFdtModalResult != null)
                {
                    // Modal result
                    modalResult = Convert.ToInt32(infoFdtModalResult[0]);
                }
            }
            catch (Exception ex)
            {

            }
            return modalResult;
        }

        /// <summary>
        /// Returns false when downgraded communication is set together with DOWNLOAD_ONLY, or when
        /// the dialog for the compatibility mode rejects the upload. An exception leaves the result
        /// true.
        /// </summary>
        public bool CheckForFirmwareCompatibility()
        {
            // Starts as allowed. Only the two refusal branches set it to false.
            var result = true;
            try
            {
                
                var downGradeComAttributeValue = GetDowngradedComAttributeValue();
                var downGradeModeAttributeValue = GetDowngradedModeAttributeValue();
                // For example, the flag true with the mode 'download_only' matches
                // case-insensitively, so a critical error is raised, the upload is refused and the
                // compatibility mode is never read. With the flag false this branch is skipped
                // whatever the mode is.
                if ((downGradeComAttributeValue) && downGradeModeAttributeValue.Equals(DownloadOnly, StringComparison.InvariantCultureIgnoreCase))
                {
                        this._systemDeviceBrickInstance?.Kernel.ServicesManager?.NotifyError(
                            ErrorLevel.Critical, Resources.Erroe_Upload_Aborted_FW_Version);
                        result           = false;
           
                }
                else
                {
                    // The compatibility mode is read only on this branch, after the DOWNLOAD_ONLY
                    // check has passed.
                    var compatibilityMode = GetCompatibilityMode();
                    // The dialog is shown only when downgraded communication is active and the
                    // mode is not NUTRAL.
                    if ((downGradeComAttributeValue) && !compatibilityMode.Equals(Natural, StringComparison.InvariantCultureIgnoreCase) && (!ShowQuestionBox(compatibilityMode)))
                    {
                        // Because && short-circuits, ShowQuestionBox runs only when both earlier
                        // tests hold. For example, with the flag true, DRIVE_SUP shows a dialog
                        // but keeps true, while DRIVE_INCONSISTENT shows one and gives false.
                        result = false;
                    }
                    // DEVICE_INCONSISTENT resets parameters to factory settings whether or not
                    // downgraded communication is set, and whatever the result is.
                    if (compatibilityMode.Equals(DeviceInconstCmptMode, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // This runs after any dialog, so for DEVICE_INCONSISTENT with the flag
                        // set, the user is informed first and the reset follows. It does not
                        // change the result.
                        _dtmParameterManagerPort?.ResetToFactorySettings();
                    }
                }
            }
            catch (Exception ex)
            {

            }
            // If an exception was thrown above, this returns whatever value result held at that
            // point.
            return result;
        }

    }
    }
