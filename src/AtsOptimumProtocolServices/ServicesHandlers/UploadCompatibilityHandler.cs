/*
 * Decides whether a transfer may go ahead, based on three communication-mode attributes read from
 * the system device's extra-data parameter manager, and shows the matching dialogs.
 * CheckForFirmwareCompatibility blocks with an error when downgraded communication is on and the
 * downgraded mode is "DOWNLOAD_ONLY". Otherwise, when downgraded communication is on and the
 * compatibility mode is not "NUTRAL", it shows a per-mode message. Device-inconsistent mode also
 * resets factory settings. DisplayModalDialogBox is public so callers can show other panels
 * through the same function manager.
 */
using System;
using System.Collections.Generic;
using CommonDtmServices.BaseTransferService.Utilities;
using CommonDtmServices;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;
using CommonParametersManager;

namespace AtsOptimumProtocolServices.ServicesHandlers
{
    public class UploadCompatibilityHandler
    {
        #region Private Variables
        private readonly IDtmParametersManagerPort _atsOptimumParameterManagerPort;
        private readonly SystemDeviceBrick _systemDeviceBrickInstance;
        private const string DriveSuprCmptMode = "DRIVE_SUP";
        private const string DriveLessCmptMode = "DRIVE_LESS";
        private const string DriveInconstCmptMode = "DRIVE_INCONSISTENT";
        private const string DeviceInconstCmptMode = "DEVICE_INCONSISTENT";
        private const string CompatConfirmationId = "CompatConfirmationId";
        private readonly string compatibilityModeAttributePath = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#CompatibilityMode|ATB#value";
        private readonly string downgradedModeAttributePath = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value";
        private readonly string downGradeComAttributePath = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";
        #endregion

        #region Public Methods
        public UploadCompatibilityHandler(SystemDeviceBrick systemDeviceBrick, IDtmParametersManagerPort parameterManagerPort)
        {
            _systemDeviceBrickInstance = systemDeviceBrick;
            _atsOptimumParameterManagerPort = parameterManagerPort;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// A missing brick, manager or attribute reads as false.
        /// </summary>
        private bool GetDowngradedComAttributeValue()
        {
            var downgradedCom = false;
            if (_systemDeviceBrickInstance != null)
            {
                var attribute = (IAttribute)_systemDeviceBrickInstance.ExtraDataParametersManager?.GetElement(downGradeComAttributePath);
                downgradedCom = attribute?.AsBoolean() ?? false;
            }
            return downgradedCom;
        }

        /// <summary>
        /// A missing source reads as an empty string, which never matches "DOWNLOAD_ONLY".
        /// </summary>
        private string GetDowngradedModeAttributeValue()
        {
            var downgradedMode = string.Empty;
            if (_systemDeviceBrickInstance != null)
            {
                var attribute = _systemDeviceBrickInstance.ExtraDataParametersManager?.GetElement(downgradedModeAttributePath) as IAttribute;
                downgradedMode = attribute != null ? attribute.AsString() : string.Empty;
            }
            return downgradedMode;
        }

        /// <summary>
        /// An empty mode is not "NUTRAL", so with downgraded communication on it reaches
        /// ShowQuestionBox. There it matches no case and proceeds.
        /// </summary>
        private string GetCompatibilityMode()
        {
            var compatibilityMode = string.Empty;
            if (_systemDeviceBrickInstance != null)
            {
                var attribute = _systemDeviceBrickInstance.ExtraDataParametersManager?.GetElement(compatibilityModeAttributePath) as IAttribute;
                compatibilityMode = attribute != null ? attribute.AsString() : string.Empty;
            }
            return compatibilityMode;
        }

        /// <summary>
        /// Only DRIVE_INCONSISTENT returns false. DRIVE_SUP and DEVICE_INCONSISTENT show an OK
        /// message and proceed, and any other value shows nothing. The dialog's answer is not read.
        /// </summary>
        private bool ShowQuestionBox(string compatibilityMode)
        {
            var proceedToUpload = true;
            IList<string> messageToDisplay = new List<string>();
            switch (compatibilityMode)
            {
                case DriveSuprCmptMode:
                    messageToDisplay.Add(CommonDtmServices.Properties.Resources.FWCompatibilityStmtTitle);
                    messageToDisplay.Add(CommonDtmServices.Properties.Resources.FWCompatibility_Stmt_Upload_Avoidance_Supirior);
                    // A switch shares one scope across its sections, so later cases assign this
                    // variable without redeclaring it.
                    var dialogBoxStyle = DialogBoxUtility.DialogBoxStyle.MessageOk;
                    DisplayModalDialogBox(CompatConfirmationId, true,
                    new object[] { messageToDisplay, dialogBoxStyle });
                    break;
                case DriveInconstCmptMode:
                    messageToDisplay.Add(CommonDtmServices.Properties.Resources.FWCompatibilityStmtTitle);
                    messageToDisplay.Add(CommonDtmServices.Properties.Resources.FWCompatibility_Stmt_Upload_Avoidance_Drive_Inconst);
                    dialogBoxStyle = DialogBoxUtility.DialogBoxStyle.MessageOk;
                    DisplayModalDialogBox(CompatConfirmationId, true, new object[] { messageToDisplay, dialogBoxStyle });
                    proceedToUpload = false;
                    break;
                case DeviceInconstCmptMode:
                    messageToDisplay.Add(CommonDtmServices.Properties.Resources.FWCompatibilityStmtTitle);
                    messageToDisplay.Add(CommonDtmServices.Properties.Resources.FWCompatibility_Stmt_Upload_Avoidance_Device_INCONST);
                    dialogBoxStyle = DialogBoxUtility.DialogBoxStyle.MessageOk;
                    DisplayModalDialogBox(CompatConfirmationId, true,
                    new object[] { messageToDisplay, dialogBoxStyle });
                    break;
            }
            return proceedToUpload;
        }

        /// <summary>
        /// showBorder selects the bordered or borderless dialog call. The first element of the
        /// returned array becomes the result. A missing function manager, a null return or any
        /// exception, such as an empty array, yields null.
        /// </summary>
        public int? DisplayModalDialogBox(string panelId, bool showBorder, params object[] userData)
        {
            int? result = null;
            try
            {
                var retValue = showBorder ? (object[])_systemDeviceBrickInstance?.FunctionManager?.DisplayComplexDialogBox(panelId, userData) :
                    (object[])_systemDeviceBrickInstance?.FunctionManager?.DisplayComplexDialogBoxNoBorder(panelId, userData);
                if (retValue != null)
                {
                    result = Convert.ToInt32(retValue[0]);
                }
            }
            catch (Exception)
            {
            }

            return result;
        }
        #endregion

        #region Public Method
        public bool CheckForFirmwareCompatibility()
        {
            var canProceedWithoutPageChange = true;
            try
            {

                var downgradedCom = GetDowngradedComAttributeValue();
                var downgradedMode = GetDowngradedModeAttributeValue();
                // DOWNLOAD_ONLY blocks before the compatibility mode is even read.
                if (downgradedCom && downgradedMode == "DOWNLOAD_ONLY")
                {
                    _systemDeviceBrickInstance?.Kernel.ServicesManager?.NotifyError(ArchitectureLayer.Services.ErrorLevel.Blocking, CommonDtmServices.Properties.Resources.Erroe_Upload_Aborted_FW_Version);
                    canProceedWithoutPageChange = false;
                }
                else
                {
                    var compatibilityMode = GetCompatibilityMode();
                    if (downgradedCom && compatibilityMode != "NUTRAL")
                    {
                        var proceedToUpload = ShowQuestionBox(compatibilityMode);
                        if (!proceedToUpload)
                        {
                            canProceedWithoutPageChange = false;
                        }
                    }

                    // The reset runs for DEVICE_INCONSISTENT even when downgraded communication is
                    // off. When it is on, the informational dialog is shown first.
                    if (compatibilityMode == DeviceInconstCmptMode)
                    {
                        _atsOptimumParameterManagerPort?.ResetToFactorySettings();
                    }
                }
            }
            catch (Exception)
            {
            }

            // An exception leaves the result at true unless it had already been set to false.
            return canProceedWithoutPageChange;
        }
        #endregion
    }
}
