/*
 * Gathers Ethernet settings for a communication option and decides whether a configuration upload
 * may go ahead. EthernetInfoHandler fills an EthernetInfo in one of two ways: from project
 * parameters in a configuration, or from a live ReadObjects request to the device. In both cases
 * the device name comes from a DeviceNameDataHandler built once per handler, and the handler also
 * returns the option's three file paths. UploadCompatibilityHandler reads downgraded-communication
 * and compatibility-mode values from the device brick's extra-data parameters. From these it may
 * refuse the upload, show a modal OK message, or reset parameters to factory settings through the
 * parameter manager port.
 */
using System;
using System.Collections.Generic;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Configurations;
using CommonDtmShared.Ethernet;
using ParametersManager.Valorizations.Attributes;
using ATS48PlusServicesCommon;
using System.Windows.Forms;
using DriveTransportServices.DriveTransportTypes;
using Ats48PlusSystemServices;
using ParametersManager.Valorizations.Parameters;
using RENLAVO.ProtMgr.Architecture;
using CommonDtmServices.BaseTransferService.ServicesHandlers;

namespace ATS48PlusServicesCommon
{
    /// <summary>
    /// a class to handle all implementations for ethernet info. 
    /// Please implement all kind of ethernet info information handling in the class called "EthernetInfoHandler".
    /// Here create an object for the class "EthernetInfoHandler" and merely call the methods here. 
    /// </summary>
    public class EthernetInfoHandler
    {
        /// <summary>
        /// Built once from the constructor's SystemDeviceBrick. The project path asks it for the
        /// model's name and the device path asks the device.
        /// </summary>
        DeviceNameDataHandler deviceNameDataHandler;

        public EthernetInfoHandler(SystemDeviceBrick systemDeviceBrick)
        {
            this.deviceNameDataHandler = new DeviceNameDataHandler(systemDeviceBrick);
        }

        /// <summary>
        /// Copies option settings from the configuration into a new EthernetInfo. IM10 supplies the
        /// IP mode, both as its raw short and as its displayed label. The IC1x, IM1x and IG1x
        /// groups each supply four octet strings, for address, mask and gateway.
        /// </summary>
        public EthernetInfo GetOptionEthernetInfoFromProject(IConfiguration ramConfiguration)
        {
            EthernetInfo currentEthernetInfo = new EthernetInfo();
            // Any exception stops the filling and is swallowed. Fields set before it keep their
            // values, the rest keep a new EthernetInfo's defaults, and the object is still
            // returned.
            try
            {
                currentEthernetInfo.DeviceName = deviceNameDataHandler.GetDeviceNameFromModel();

                IExtendedAttribute currentIpMode = ramConfiguration.GetParameter("IM10").GetAttribute("Value");
                currentEthernetInfo.IPMode = (short)currentIpMode.AsObject();
                currentEthernetInfo.IPModeLabel = currentIpMode.AsDisplayedValue();

                string firstByte = ramConfiguration.GetParameter("IC11").GetAttribute("Value").AsString();
                string secondByte = ramConfiguration.GetParameter("IC12").GetAttribute("Value").AsString();
                string thirdByte = ramConfiguration.GetParameter("IC13").GetAttribute("Value").AsString();
                string fourthByte = ramConfiguration.GetParameter("IC14").GetAttribute("Value").AsString();
                currentEthernetInfo.IPAddess = string.Format("{0}.{1}.{2}.{3}", firstByte, secondByte, thirdByte, fourthByte);

                firstByte = ramConfiguration.GetParameter("IM11").GetAttribute("Value").AsString();
                secondByte = ramConfiguration.GetParameter("IM12").GetAttribute("Value").AsString();
                thirdByte = ramConfiguration.GetParameter("IM13").GetAttribute("Value").AsString();
                fourthByte = ramConfiguration.GetParameter("IM14").GetAttribute("Value").AsString();
                currentEthernetInfo.SubnetMask = string.Format("{0}.{1}.{2}.{3}", firstByte, secondByte, thirdByte, fourthByte);

                firstByte = ramConfiguration.GetParameter("IG11").GetAttribute("Value").AsString();
                secondByte = ramConfiguration.GetParameter("IG12").GetAttribute("Value").AsString();
                thirdByte = ramConfiguration.GetParameter("IG13").GetAttribute("Value").AsString();
                fourthByte = ramConfiguration.GetParameter("IG14").GetAttribute("Value").AsString();
                currentEthernetInfo.Gateway = string.Format("{0}.{1}.{2}.{3}", firstByte, secondByte, thirdByte, fourthByte);

            }
            catch (Exception)
            {

            }
            return currentEthernetInfo;
        }

        /// <summary>
        /// Returns three strings: the option file path under Proc:/Mod/, the encoder name, and the
        /// configuration signature path under Proc:/Mod/.
        /// </summary>
        public string[] GetAdvEthernetFilesInfo(IConfiguration etherNetFileRelatedParameters)
        {
            string targetFileName = string.Empty;
            string encoderFileName = string.Empty;
            string configFilePath = string.Empty;
            if (etherNetFileRelatedParameters != null)
            {
                IParameter encoderNameParameter = etherNetFileRelatedParameters.GetParameter("ADV_BOARD_EncoderFile_Name");
                if (encoderNameParameter != null)
                {
                    encoderFileName = encoderNameParameter.GetAttribute("Value").AsString();
                }
                IParameter targetFileNameParameter = etherNetFileRelatedParameters.GetParameter("ADV_BOARD_File_Path");
                if (targetFileNameParameter != null)
                {
                    targetFileName = targetFileNameParameter.GetAttribute("Value").AsString();
                }
                configFilePath = "Conf/A/ADV/IPCL/Config.sig";
                encoderFileName = "CommOptionCfg";
            }
            // A null configuration gives {"Proc:/Mod/", "", "Proc:/Mod/"}. A configuration whose
            // ADV_BOARD_File_Path is "X" gives {"Proc:/Mod/X", "CommOptionCfg",
            // "Proc:/Mod/Conf/A/ADV/IPCL/Config.sig"}.
            string[] fileInfos = { "Proc:/Mod/" + targetFileName, encoderFileName, "Proc:/Mod/" + configFilePath };
            return fileInfos;
        }
        /// <summary>
        /// Reads the settings from the device by sending object entry 0x0302 to the ReadObjects
        /// service. If the manager is null or in timeout, or the reply has another shape, only
        /// DeviceName is set. ramConfiguration is used only to label the IP mode byte.
        /// </summary>
        public EthernetInfo GetOptionEthernetInfoFromDevice(IDeviceBrick deviceBrick, IConfiguration ramConfiguration)
        {
            EthernetInfo currentEthernetInfo = new EthernetInfo();
            currentEthernetInfo.DeviceName = deviceNameDataHandler.GetDeviceNameFromDevice();

            // optionnal ethernet config not codified in "CommonParameterTemplates\\CommunocationConf\\1.0.0", so use read service to get the data
            ushort ObjEntryConfigCommOptionIpAddress = 0x0302; 
            if (deviceBrick.ProtocolsManager != null && !deviceBrick.ProtocolsManager.IsInTimeout())
            {
                object[] currentParameters = new object[] { ObjEntryConfigCommOptionIpAddress };
                object[] readObjectsServiceReturns = deviceBrick.ProtocolsManager.ExecuteCommunicationService("ReadObjects", currentParameters);
                if (readObjectsServiceReturns != null)
                {
                    // The reply is used only when it has exactly two elements, a bool followed by
                    // a ReadObjectResult array, and only the first result is read.
                    if ((readObjectsServiceReturns.Length == 2) && (readObjectsServiceReturns[0] is bool) && (readObjectsServiceReturns[1] is ReadObjectResult[]))
                    {
                        ReadObjectResult[] readObjectResults = (ReadObjectResult[])readObjectsServiceReturns[1];
                        if (readObjectResults.Length >= 1)
                        {
                            currentEthernetInfo.IPMode = readObjectResults[0].value?[0] ?? 0;
                            byte[] readResults = readObjectResults[0].value;
                            if (readResults != null)
                            {
                                // The result's bytes hold the IP mode at 0, then four bytes each
                                // for address (1 to 4), mask (5 to 8) and gateway (9 to 12), so 13
                                // bytes are read. A null value array gives IP mode 0 and nothing
                                // else.
                                currentEthernetInfo.IPModeLabel = getIPMode(readResults[0], ramConfiguration.GetParameter("IM10").GetAttribute("Value"));
                                currentEthernetInfo.IPAddess = getIp(readResults, 1);
                                currentEthernetInfo.SubnetMask = getIp(readResults, 5);
                                currentEthernetInfo.Gateway = getIp(readResults, 9);
                            }
                        }
                    }
                }
            }
            return currentEthernetInfo;
        }

        private static string getIp(byte[] data, int ipAddressIndex)
        {
            UInt16 currentByte = data[ipAddressIndex];
            UInt16 nextByte = data[ipAddressIndex + 1];
            UInt16 thirdByte = data[ipAddressIndex + 2];
            UInt16 fourthByte = data[ipAddressIndex + 3];

            return (currentByte.ToString() + "." + nextByte.ToString() + "." + thirdByte.ToString() + "." + fourthByte.ToString());
        }

        /// <summary>
        /// Turns a raw IP mode byte into the label IM10's data type displays for that value. With a
        /// null attribute, or a DataType that is not the ParametersManager type, it returns the
        /// fixed-address resource label.
        /// </summary>
        private static string getIPMode(byte data, IAttribute relatedAttribute)
        {
            string ipModeLabel = Properties.Resource.IpModeFixedAddress;
            if (relatedAttribute != null)
            {
                ParametersManager.Descriptors.DataTypes.DataType currentType = relatedAttribute.DataType as ParametersManager.Descriptors.DataTypes.DataType;
                if (currentType != null)
                {
                    // A temporary attribute is made from IM10's type and value string and given
                    // the type's range. The device byte is then set into it, so the type's own
                    // mapping produces the label.
                    ParametersManager.Valorizations.Attributes.Attribute currentAttribute = currentType.InstantiateAttribute("temp", false, relatedAttribute.AsString());
                    currentAttribute.UpdateRange(currentType.GetRange());
                    currentAttribute.ChangeFrom(null, data, true);
                    ipModeLabel = currentAttribute.AsDisplayedValue();
                }
            }
            return ipModeLabel;
        }
    }

    /// <summary>
    /// A class to check the compatibility between device and drive, implement all implementation details in this class
    /// and create an object for this class and call the methods here.
    /// </summary>
    public class UploadCompatibilityHandler
    {
        /// <summary>
        /// Compared with the CompatibilityMode value read from extra data. ShowQuestionBox switches
        /// on three of these, and CheckForFirmwareCompatibility tests DEVICE_INCONSISTENT for the
        /// reset.
        /// </summary>
        const string DriveSuprCmptMode = "DRIVE_SUP";
        const string DriveLessCmptMode = "DRIVE_LESS";
         const string DriveInconstCmptMode = "DRIVE_INCONSISTENT";
         const string DeviceInconstCmptMode = "DEVICE_INCONSISTENT";

        private readonly CommonParametersManager.IDtmParametersManagerPort _ats48PlusParameterManagerPort;

        /// <summary>
        /// When this is null, the three state getters return false or empty, so
        /// CheckForFirmwareCompatibility acts on nothing and returns true.
        /// </summary>
        private readonly SystemDeviceBrick _systemDeviceBrickInstance;

        public UploadCompatibilityHandler(SystemDeviceBrick systemDeviceBrick, CommonParametersManager.IDtmParametersManagerPort parameterManagerPort)
        {
            _systemDeviceBrickInstance = systemDeviceBrick;
            _ats48PlusParameterManagerPort = parameterManagerPort;
        }


        /// <summary>
        /// Returns false when the upload must not proceed. If DowngradedCom is true and
        /// DowngradedMode is DOWNLOAD_ONLY, it reports a medium-level error and refuses.
        /// </summary>
        public bool CheckForFirmwareCompatibility()
        {
            var compatibility = true;
            var downGradedAttribute = GetDowngradedComAttributeValue();
            var downGradeMode = GetDowngradedModeAttributeValue();

            if (downGradedAttribute && downGradeMode == "DOWNLOAD_ONLY")
            { /* condition added to prevent upload of a downloaded drive FW version */
                _systemDeviceBrickInstance?.Kernel.ServicesManager.NotifyError(ArchitectureLayer.Services.ErrorLevel.ErrorLevelMediumII, Properties.Resource.Erroe_Upload_Aborted_FW_Version);
                compatibility = false;
            }
            else
            {
                var compatibilityMode = GetCompatibilityMode();
                // A message appears only when DowngradedCom is true and the mode is not "NUTRAL".
                // Of the modes that show a message, only DRIVE_INCONSISTENT makes the result
                // false.
                if (downGradedAttribute && compatibilityMode != "NUTRAL")
                {
                    if (!ShowQuestionBox(compatibilityMode))
                    {
                        compatibility = false;
                    }
                }
                // The reset runs whenever the mode is DEVICE_INCONSISTENT, even when DowngradedCom
                // is false and no message was shown, and it does not change the result.
                if (compatibilityMode == DeviceInconstCmptMode)
                {
                    _ats48PlusParameterManagerPort?.ResetToFactorySettings();
                }
            }
            return compatibility;
        }

        /// <summary>
        /// Reads the element by its '|'-separated path in the extra-data parameters. A missing
        /// element or a null brick gives false, and the two string getters below give an empty
        /// string instead.
        /// </summary>
        private bool GetDowngradedComAttributeValue()
        {
            var compatibilityMode = false;
            if (_systemDeviceBrickInstance != null)
            {
                const string path = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";
                IAttribute currentAttribute = (IAttribute)_systemDeviceBrickInstance?.ExtraDataParametersManager.GetElement(path);
                compatibilityMode = (currentAttribute != null ? currentAttribute.AsBoolean() : false);
            }
            return compatibilityMode;
        }

        private string GetDowngradedModeAttributeValue()
        {
            var downGradeMode = string.Empty;
            if (_systemDeviceBrickInstance != null)
            {
                const string path = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value";
                IAttribute compatibilitymode = _systemDeviceBrickInstance?.ExtraDataParametersManager.GetElement(path) as IAttribute;
                downGradeMode = (compatibilitymode != null ? compatibilitymode.AsString() : string.Empty);
            }
            return downGradeMode;
        }

        private string GetCompatibilityMode()
        {
            var compatibilityMode = string.Empty;
            if (_systemDeviceBrickInstance != null)
            {
                const string path = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#CompatibilityMode|ATB#value";
                IAttribute compatibilitymode = _systemDeviceBrickInstance?.ExtraDataParametersManager.GetElement(path) as IAttribute;
                compatibilityMode = (compatibilitymode != null ? compatibilitymode.AsString() : string.Empty);
            }
            return compatibilityMode;
        }

        /// <summary>
        /// Shows a modal OK message, a title plus a mode text, and returns whether upload may
        /// continue. DRIVE_SUP and DEVICE_INCONSISTENT return true after the message and
        /// DRIVE_INCONSISTENT returns false. Any other mode, DRIVE_LESS included, shows nothing and
        /// returns true.
        /// </summary>
        private bool ShowQuestionBox(string compatibilityMode)
        {
            var showStmt = true;
            DialogBoxUtility.DialogBoxStyle style;
            IList<string> userDatapanel3 = new List<string>();
            switch (compatibilityMode)
            {
                case DriveSuprCmptMode:
                    userDatapanel3.Add(ATS48PlusServicesCommon.Properties.Resource.FWCompatibilityStmtTitle);
                    userDatapanel3.Add(ATS48PlusServicesCommon.Properties.Resource.FWCompatibility_Stmt_Upload_Avoidance_Supirior);
                    style = DialogBoxUtility.DialogBoxStyle.OK;
                    // The params array becomes {userDatapanel3, style}, so the panel gets the text
                    // list first and the style second. The returned int is ignored.
                    DisplayModalDialogBox("CompatConfirmationId", true, userDatapanel3, style);
                    break;
                case DriveInconstCmptMode:
                    userDatapanel3.Add(ATS48PlusServicesCommon.Properties.Resource.FWCompatibilityStmtTitle);
                    userDatapanel3.Add(ATS48PlusServicesCommon.Properties.Resource.FWCompatibility_Stmt_Upload_Avoidance_Drive_Inconst);
                    style = DialogBoxUtility.DialogBoxStyle.OK;
                    DisplayModalDialogBox("CompatConfirmationId", true, userDatapanel3, style);
                    showStmt = false;
                    break;
                case DeviceInconstCmptMode:
                    userDatapanel3.Add(ATS48PlusServicesCommon.Properties.Resource.FWCompatibilityStmtTitle);
                    userDatapanel3.Add(ATS48PlusServicesCommon.Properties.Resource.FWCompatibility_Stmt_Upload_Avoidance_Device_INCONST);
                    style = DialogBoxUtility.DialogBoxStyle.OK;
                    DisplayModalDialogBox("CompatConfirmationId", true, userDatapanel3, style);
                    break;
            }
            return showStmt;
        }

        /// <summary>
        /// Opens the panel by id, with a border or without one, and returns the first element of
        /// the result. The (int) cast needs that element to be a boxed int.
        /// </summary>
        public int DisplayModalDialogBox(string panelId, bool showBorder, params object[] userData)
        {
            return showBorder ? (int)_systemDeviceBrickInstance.FunctionManager.DisplayComplexDialogBox(panelId, userData)[0] :
                (int)_systemDeviceBrickInstance.FunctionManager.DisplayComplexDialogBoxNoBorder(panelId, userData)[0];
        }
    }
}
