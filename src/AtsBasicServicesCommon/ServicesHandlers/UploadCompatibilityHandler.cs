using ArchitectureLayer.Services;
using ArchitectureLayer;

using AtsBasicServicesCommon.Properties;

using CommonDtmServices.BaseTransferService.Utilities;

using RENLAVO.SysDev.Architecture;
using System;
using System.Collections.Generic;

using ParametersManager.Valorizations.Attributes;

using CommonParametersManager;

namespace AtsBasicServicesCommon.ServicesHandlers
{
    /// <summary>
    /// Checks the firmware compatibility of the device before an upload.
    /// </summary>
    public class UploadCompatibilityHandler
    {
        /// <summary>
        /// These strings are compared ordinally and case-sensitively. DRIVE_LESS has no case in
        /// ShowQuestionBox, so it passes with no dialog.
        /// </summary>
        private const string DriveSuprCmptMode = "DRIVE_SUP";
        private const string DriveLessCmptMode = "DRIVE_LESS";
        private const string DriveInconstCmptMode = "DRIVE_INCONSISTENT";
        private const string DeviceInconstCmptMode = "DEVICE_INCONSISTENT";
        private readonly IDtmParametersManagerPort _atsBasicParameterManagerPort;        
        private readonly SystemDeviceBrick _systemDeviceBrickInstance;

        public UploadCompatibilityHandler(SystemDeviceBrick systemDeviceBrick, IDtmParametersManagerPort parameterManagerPort)
        {
            _systemDeviceBrickInstance = systemDeviceBrick;
            _atsBasicParameterManagerPort = parameterManagerPort;
        }

        /// <summary>
        /// To get the Boolean value of Downgraded Communication from extra data parameter manager.
        /// </summary>
        /// <returns>the Boolean value of Downgraded Communication , false as default</returns>
        private bool GetDowngradedComAttributeValue()
        {
            bool retData = false;
            if (_systemDeviceBrickInstance != null)
            {
                string strInputAttribute = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";
                
                // This is a direct cast, so an element that is not an IAttribute throws.
                // CheckForFirmwareCompatibility then catches it and allows the upload.
                IAttribute attribute = (IAttribute)_systemDeviceBrickInstance.ExtraDataParametersManager?.GetElement(strInputAttribute);
                
                retData =  attribute is null ? false : attribute.AsBoolean();
            }
            return retData;
        }
     
        /// <summary>
        /// To get the Downgraded Communication Mode Attribute Value.
        /// </summary>
        /// <returns>the Downgraded Communication Mode Attribute Value, string.empty as default</returns>
        private string GetDowngradedModeAttributeValue()
        {
            string retData = string.Empty;

            if (_systemDeviceBrickInstance != null)
            {
                string strInputAttribute = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value";
                var attribute = 
                    _systemDeviceBrickInstance.ExtraDataParametersManager?.GetElement(strInputAttribute) as IAttribute;
                
                retData = attribute is null ? string.Empty : attribute.AsString();
            }
            return retData;
        }
        
        /// <summary>
        /// To get the Compatibility Mode Attribute Value.
        /// </summary>
        /// <returns>the Compatibility Mode Attribute Value,string.Empty as default</returns>
        private string GetCompatibilityMode()
        {
            string retData = string.Empty;
            if (_systemDeviceBrickInstance != null)
            {
                string strInputAttribute = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#CompatibilityMode|ATB#value";

                var attribute = 
                    _systemDeviceBrickInstance.ExtraDataParametersManager?.GetElement(strInputAttribute) as IAttribute;

                retData = attribute is null ? string.Empty : attribute.AsString();
            }
            return retData;
        }

        /// <summary>
        /// to check whether the Uploading is allowed on exact compatibility mode 
        /// </summary>
        /// <param name="compatibilityMode"> value of compatibilityMode</param>
        /// <returns>Allowed for Upload or NOT</returns>
        private bool ShowQuestionBox(string compatibilityMode)
        {
            bool retData = true; //Allowed for Upload as default value

            //For upload service show message box only in case of wrong device is connected. 
            //Don't show error box in any other case and exit from here.
            switch (compatibilityMode)
            {
                // For DRIVE_SUP and DEVICE_INCONSISTENT the dialog only warns. Its answer is not
                // read, and the upload stays allowed.
                case DriveSuprCmptMode:
                    IList<string> description1 = new List<string>();

                    description1.Add(Resource.FWCompatibilityStmtTitle);
                    description1.Add(Resource.FWCompatibility_Stmt_Upload_Avoidance_Supirior);

                    DialogBoxUtility.DialogBoxStyle style1 = DialogBoxUtility.DialogBoxStyle.OkCancelStyle;

                    DisplayModalDialogBox("CompatConfirmationId", true, new object[] { description1, style1 });
                    break;
                case DriveInconstCmptMode:
                    IList<string> description2 = new List<string>();

                    description2.Add(Resource.FWCompatibilityStmtTitle);
                    description2.Add(Resource.FWCompatibility_Stmt_Upload_Avoidance_Drive_Inconst);

                    DialogBoxUtility.DialogBoxStyle style2 = DialogBoxUtility.DialogBoxStyle.OkCancelStyle;

                    DisplayModalDialogBox("CompatConfirmationId", true, new object[] { description2, style2 });

                    // Only DRIVE_INCONSISTENT blocks the upload, whatever button the user presses.
                    retData = false;
                    break;
                case DeviceInconstCmptMode:
                    IList<string> description3 = new List<string>();

                    description3.Add(Resource.FWCompatibilityStmtTitle);
                    description3.Add(Resource.FWCompatibility_Stmt_Upload_Avoidance_Device_INCONST);

                    DialogBoxUtility.DialogBoxStyle style3 = DialogBoxUtility.DialogBoxStyle.OkCancelStyle;

                    DisplayModalDialogBox("CompatConfirmationId", true, new object[] { description3, style3 });
                    break;
            }
            return retData;
        }

        public int? DisplayModalDialogBox(string panelId, bool showBorder, params object[] userData)
        {
            int? retVal = null;
            try
            {
                // showBorder picks the bordered or borderless panel. A missing brick or
                // FunctionManager yields null, so the method returns null.
                object[] result = showBorder ?
                    (object[])(_systemDeviceBrickInstance)?.FunctionManager?.DisplayComplexDialogBox(panelId, userData)
                    : (object[])(_systemDeviceBrickInstance)?.FunctionManager?.DisplayComplexDialogBoxNoBorder(panelId, userData);
                if (result != null)
                {
                    // Only the first element is used. An empty result array throws, and the catch
                    // returns null.
                    retVal = Convert.ToInt32(result[0]);
                }
            }
            catch (Exception)
            {
            }
            return retVal;
        }

        /// <summary>
        /// to do check of the FW Compatibility for upload service
        /// </summary>
        /// <returns>true if condition is true after checking,otherwise false.</returns>
        public bool CheckForFirmwareCompatibility()
        {
            bool result = true;
            try
            {
                // Any exception below leaves result true, so a check that fails still allows the
                // upload.
                bool downgradedComValue = GetDowngradedComAttributeValue();
                string downgradedModeValue = GetDowngradedModeAttributeValue();

                //Don't allow user to Takeover/Upload parameters
                if (downgradedComValue == true && downgradedModeValue == "DOWNLOAD_ONLY")
                {
                    // Downgraded communication in DOWNLOAD_ONLY mode blocks the upload outright
                    // and reports an error, without reading the compatibility mode.
                    _systemDeviceBrickInstance?.Kernel?.ServicesManager?.NotifyError(ErrorLevel.Error, Properties.Resource.Erroe_Upload_Aborted_FW_Version);
                    result = false;
                }
                else
                {
                    // Dialogs appear only under downgraded communication, and never for NUTRAL,
                    // which must match the stored spelling exactly.
                    string compatibilityAttributeValue = GetCompatibilityMode();

                    //Show the message to user as per requirement
                    if (downgradedComValue == true && compatibilityAttributeValue != "NUTRAL")
                    {
                        if ((bool)ShowQuestionBox(compatibilityAttributeValue) == false)
                        {
                            result = false;
                        }
                    }

                    // The factory reset runs for DEVICE_INCONSISTENT whether or not communication
                    // is downgraded. It comes after any warning dialog, and the upload is still
                    // allowed.
                    if (compatibilityAttributeValue == "DEVICE_INCONSISTENT")
                    {
                        _atsBasicParameterManagerPort?.ResetToFactorySettings();
                    }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }
    }
}
