/*
 * Resolves, from a system device brick, the parameter-manager ports and attributes used around
 * apply, download and online actions, and offers helpers built on them. The constructor stores the
 * brick, builds a device-name handler and calls Initialize, which looks up the device parameter
 * brick, the environment model port, the DTM parameter port and the synchronisation attribute by
 * paths prefixed with the kernel domain id. Most members read these fields through null checks and
 * fall back to a default when they are missing. A device name goes from eight PAN words, or a
 * given string, to the environment model, and many public methods swallow exceptions and return a
 * default.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using CommonParameterTemplates;
using CommonParametersManager;
using CommonDtmShared.DeviceConfigurationCountersImpl;
using RENLAVO.FM;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;
using FMP.FileTransfert;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Model;
using Ionic.Zip;
using Ionic.Zlib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using System.Security.Cryptography;

namespace ATVK2SystemServices.ServiceHelper
{
    public class ActionRequestHandler
    {
        public bool ProcessParametersHaveChanged;

        public List<IAttribute> ListofModifiedAttributesBeforeAction;

        /// <summary>
        /// Synchronized value attribute of the environment model, set by Initialize; IsOnline
        /// compares its string to "YES" and treats null as offline.
        /// </summary>
        private IAttribute _synchroModeAttr = null;

        /// <summary>
        /// Stays null when the element provider does not contain the parameter-model path, so every
        /// use goes through a null check.
        /// </summary>
        private ParametersManagerBrick _pmBrick = null;

        private IParametersManagerPort _environmentModel = null;

        /// <summary>
        /// Obtained with an "as" cast, so it is null when the brick is missing or its port is not
        /// an IDtmParametersManagerPort; DeviceParameterModel dereferences it without a check.
        /// </summary>
        private IDtmParametersManagerPort _k2ParametersManagerPort = null;

        /// <summary>
        /// Computed on each read; null when the brick or its extra-data parameters manager is null.
        /// </summary>
        public IAttribute ProcessParameterModAttr
        {
            get
            {
                return _systemDeviceBrick
                        ?.ExtraDataParametersManager
                        ?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ProcessParameterModified");
            }
        }

        private readonly DeviceBrick _systemDeviceBrick;
        private readonly DeviceNameDataHandler _deviceNameDataHandler;
        /// <summary>
        /// Appended to the kernel DomainId to form a full element path, so a domain id D gives
        /// "D#DEV#Drive#DeviceModule.DD.Device".
        /// </summary>
        private const string DeviceBrickPath = "#DEV#Drive#DeviceModule.DD.Device";

        /// <summary>
        /// Device Configuration state managment configuration name used in DeviceParameter model.
        /// </summary>
        public const string deviceStateManagementConfiguration = "DeviceConfigStateManagement";

        private IModel _deviceParameterModel;

        /// <summary>
        /// Lazily caches the "DeviceParameters" model on first read; a null result is not cached,
        /// so later reads try again.
        /// </summary>
        public IModel DeviceParameterModel
        {
            get { return _deviceParameterModel ?? (_deviceParameterModel = _k2ParametersManagerPort.GetModel("DeviceParameters")); }
        }

        /// <summary>
        /// The device brick containing data model
        /// </summary>
        public DeviceBrick DtmDeviceBrick
        {
            get
            {
                return _systemDeviceBrick
                    ?.Kernel
                    ?.ElementsProvider
                    ?.GetElement<DeviceBrick>(_systemDeviceBrick?.Kernel?.DomainId + DeviceBrickPath);
 
            }
        }

        /// <summary>
        /// DeviceConfigStatePrm parameter.
        /// </summary>
        private DeviceConfigStateParameters ConfigStateParameter
        {
            get
            {
                // The "as" cast yields null when the parameter is not a
                // DeviceConfigStateParameters. If GetConfiguration returns null, this line throws,
                // and both callers run it inside try blocks.
                return DeviceParameterModel.GetConfiguration(deviceStateManagementConfiguration).GetParameter("DeviceConfigStatePrm") as DeviceConfigStateParameters;
            }
        }
        /// <summary>
        /// Exceptions are swallowed, so a failure in the handler or in Initialize leaves the
        /// remaining fields null while the object is still returned and usable.
        /// </summary>
        public ActionRequestHandler(DeviceBrick systemDeviceBrick)
        {
            try
            {
                _systemDeviceBrick = systemDeviceBrick;
                // The "as" cast passes null to the handler when the brick is not a
                // SystemDeviceBrick.
                _deviceNameDataHandler = new DeviceNameDataHandler(_systemDeviceBrick as SystemDeviceBrick);
                Initialize();
            }
            catch (Exception)
            {
                // Added Empty catch block to remove CAT NC
            }
        }
        private void Initialize()
        {

            // With no brick, all resolved fields keep their null defaults.
            if (_systemDeviceBrick != null)
            {
                const string pmBrickPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";
                const string environmentModelPerPath = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
                const string synchroModePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";

                // The ContainsElement check keeps _pmBrick null instead of calling GetElement on
                // an absent path; the next-but-one line fetches the same path again and relies on
                // the null-conditional instead.
                _pmBrick = _systemDeviceBrick.Kernel.ElementsProvider.ContainsElement(_systemDeviceBrick.Kernel.DomainId + pmBrickPath) ? _systemDeviceBrick.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(_systemDeviceBrick.Kernel.DomainId + pmBrickPath) : null;
                _environmentModel = _systemDeviceBrick.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(_systemDeviceBrick.Kernel.DomainId + environmentModelPerPath)?.parameterManagerPort;
                _k2ParametersManagerPort = _systemDeviceBrick.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(_systemDeviceBrick.Kernel.DomainId + pmBrickPath)?.parameterManagerPort as IDtmParametersManagerPort;
                // Null when the environment model is missing or the element at that path is not an
                // IAttribute.
                _synchroModeAttr = _environmentModel?.GetElement(synchroModePath) as IAttribute;
            }


        }

       

        /// <summary>
        /// Each word is cast to short and split by BitConverter, which on a little-endian host puts
        /// the low byte at index 0. Adding index 1 first therefore emits the high byte first, and
        /// zero bytes are skipped. Example: 0x4142 gives bytes 0x41 then 0x42, "AB"; 0x4100 gives
        /// "A"; an all-zero array gives an empty string. Encoding.ASCII turns bytes above 0x7F into
        /// '?'.
        /// </summary>
        private string GetUintToString(ushort[] nameArray)
        {
            var resultBytes = new List<byte>();

            for (var i = 0; i < nameArray.Length; i++)
            {
                var byteSet = BitConverter.GetBytes((short)nameArray[i]);

                if (byteSet[1] != 0)
                    resultBytes.Add(byteSet[1]);
                if (byteSet[0] != 0)
                    resultBytes.Add(byteSet[0]);
            }

            return Encoding.ASCII.GetString(resultBytes.ToArray());
        }

        private void UpdateDeviceName(string name)
        {
            _deviceNameDataHandler?.UpdateDeviceNameToEnvModel(name);
        }

        /// <summary>
        /// Returns false whenever any link of the model, configuration, parameter or attribute
        /// chain is missing.
        /// </summary>
        private bool IsDriveInGatingOffMode()
        {
            var isDriveInGatingOff = false;

            IAttribute gatingAttribute = _pmBrick?.GetModel("DeviceParameters")
                                    ?.GetConfiguration("UIManagement")
                                    ?.GetParameter("GatingOffActivated")
                                    ?.GetAttribute("Value");
            if (gatingAttribute != null)
            {
                isDriveInGatingOff = gatingAttribute.AsBoolean();
            }

            return isDriveInGatingOff;
        }

        /// <summary>
        /// Returns true unless the drive is in gating-off mode and a modified parameter is blocked;
        /// then a warning dialog is shown and the result is false. Any exception, such as a null
        /// list in gating-off mode, also yields false.
        /// </summary>
        public bool IsApplyActionAllowed(List<IAttribute> modifiedParameters, CultureInfo cultureInfo)
        {
            var isApplyActionAllowed = true;

            try
            {
                if (IsDriveInGatingOffMode())
                {
                    //Check if any modified parameter is under ethernet advance group or its a mutable parameter.

                    var isModfiedParameterExist = false;

                    foreach (var parameter in modifiedParameters)
                    {

                        // A parameter is blocked when its parent's path is in the ethernet advance
                        // list or the port reports it as mutable; the first match ends the scan.
                        if (_k2ParametersManagerPort != null && ((_k2ParametersManagerPort.GetEthernetAdvanceList != null && _k2ParametersManagerPort.GetEthernetAdvanceList.Contains(parameter.Parent.Path)) || _k2ParametersManagerPort.IsMutableParameter(parameter)))
                        {
                            isModfiedParameterExist = true;
                            break;
                        }                       
                    }

                    // Without a function manager no dialog is shown and the action stays allowed,
                    // even when a blocked parameter was found.
                    if (_systemDeviceBrick?.functionManager != null && isModfiedParameterExist)
                    {

                        if(cultureInfo != null)
                        {
                            // Resources.Culture is static, so this changes the language of every
                            // later lookup through the resource class, not just this message.
                            ATVK2SystemServices.Properties.Resources.Culture = cultureInfo;
                        }

                        MsgConf messageBoxConfig = new MsgConf(MsgIco.IconWarning, MsgStyle.CancelIt, MsgBt.OK, Properties.Resources.LBL_APPLY_ACTION);
                        List<string> messageItems = new List<string>() { Properties.Resources.Message_ModificationNotAllowed };

                        _systemDeviceBrick.functionManager.DisplayMessageDialogBox(messageBoxConfig, messageItems);

                        isApplyActionAllowed = false;

                    }
                   
                }

            }
            catch (Exception)
            {
                isApplyActionAllowed = false;
            }

            return isApplyActionAllowed;
        }

        /// <summary>
        /// Downloads the specified file to the device.
        /// </summary>
        /// <param name="bufferToDownload">The file content.</param>
        /// <param name="filePath">The file.</param>
        public void DownloadEthernetFile(byte[] bufferToDownload, string filePath)
        {
            bool isSucess = false;
          
            try
            {
             

                FileTransferArgs args = new FileTransferArgs();

                args.FileOpenMode = "w";
                args.FilePath = filePath;
                args.OperationAborted = false;
                args.DataToTransfer = bufferToDownload;

                // The file is sent through the "DownloadFile" communication service in write mode.
                // A null brick or protocols manager yields a null result, which leads to the
                // failure path.
                object[] result = _systemDeviceBrick?.ProtocolsManager?.ExecuteCommunicationService("DownloadFile", new object[] { args });

                // Success is read from element 0 only when at least two elements come back;
                // shorter results leave isSucess false.
                if (result != null && result.Length > 1)
                {
                    // TryParse leaves false for text that is not "True" or "False"; a null element
                    // throws here and the catch shows the interruption screen.
                    bool.TryParse(result[0].ToString(), out isSucess);

                    if (!isSucess)
                    {
                        var errorCommand = result[1];
                    }

                }

                // On success, the buffer's MD5 signature is added to the configuration state, and
                // the device configuration counters are then updated with the DeviceFlash
                // operation on the DTM device brick.
                if (isSucess)
                {
                    if (ConfigStateParameter != null)
                    {
                        // Create a string of hex characters.
                        var hash = string.Empty;

                        var md5Hasher = MD5.Create();
                        // Create the hash value from the array of bytes.
                        var md5HashBytes = md5Hasher.ComputeHash(bufferToDownload);
                        // BitConverter.ToString gives uppercase hex pairs separated by hyphens, so
                        // the 16-byte MD5 becomes a 47-character string such as "0A-1B-…".
                        hash = BitConverter.ToString(md5HashBytes);

                        // Update Check Sum
                        DeviceConfigStateCounterUtility.UpdateOptionEthernetSignature(ConfigStateParameter, hash, DeviceConfigStateCounterUtility.StateOperation.Add);
                    }
                    //Update the counters when downloading configuration in .ethd
                    DeviceConfigStateCounterUtility.UpdateDeviceConfigCounters(_systemDeviceBrick?.Kernel?.ElementsProvider?.GetElement(_systemDeviceBrick?.Kernel?.DomainId + DeviceBrickPath) as DeviceBrick,
                                                                               DeviceConfigStateCounterUtility.StateOperation.DeviceFlash);
                }
                else
                {
                   // Shown without a border; the clicked button index is ignored.
                   DisplayModalDialogBox("TransferInterruptionDangerScreen", false);

                }

            }
            catch (Exception)
            {
                // The download did not complete normally; warn the user that the transfer was interrupted.
                try
                {
                    // Nested try, so a failure while showing the warning cannot escape the method.
                    DisplayModalDialogBox("TransferInterruptionDangerScreen", false);
                }
                catch (Exception)
                {
                    // The warning screen itself could not be shown.
                }
            }

        }

        public void ResetDeviceConfigurationCounter(IServiceOwner serviceOwner)
        {
            try
            {
                // When the owner is not an IDeviceBrick, device is null, isProtocolInactive is
                // false and nothing is reset.
                IDeviceBrick device = serviceOwner as IDeviceBrick;

                if(_k2ParametersManagerPort!=null)
                {
                    bool isProtocolInactive = ((device !=null) && (device.ProtocolsManager != null) && (device.ProtocolsManager.GetActiveProtocol() == null));

                    // Resets the configuration state only when the device has a protocols manager
                    // with no active protocol and the project has not been saved.
                    if (isProtocolInactive && !_k2ParametersManagerPort.IsSavedProject())
                    {
                        ConfigStateParameter?.ResetToDefaultValue();
                    }
                }
               
            }
            catch(Exception)
            {
                // Added Empty catch block to remove CAT NC
            }

        }

        /// <summary>
        /// Displays the specified modal dialog box.
        /// </summary>
        /// <param name="panelID">The panel identifier.</param>
        /// <param name="showBorder">if set to <c>true</c> [show border].</param>
        /// <param name="userData">The user data.</param>
        /// <returns>the index of the button clicked</returns>
        private int DisplayModalDialogBox(string panelID, bool showBorder, params object[] userData)
        {
            var result = 0;

            // Only the first FunctionsManagerBrick found is used, and the method returns 0 when
            // there is none.
            IList<FunctionsManagerBrick> functionsManagerBrick = _systemDeviceBrick?.Kernel?.ElementsProvider?.GetElements<FunctionsManagerBrick>();


            if (functionsManagerBrick != null && functionsManagerBrick.Count > 0)
            {
                FunctionsManagerBrick fmbrick = functionsManagerBrick[0];

                // Element 0 of the dialog's object array is cast to int as the clicked button
                // index.
                result = (int)(showBorder ? fmbrick.DisplayComplexDialogBox(panelID, userData)[0] :
                              fmbrick.DisplayComplexDialogBoxNoBorder(panelID, userData)[0]);

            }

            return result;
        }

        public bool IsBoardUsed(string boardType)
        {

            bool isBoardDetected = false;
            try
            {
                // Get the current board information from Device model
                var optionBoardName = _systemDeviceBrick?.ParametersManager?.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB1_Current|PRM#OB1_Identification|ATB#OB1_Name")?.AsString();

                // Prefix match using string.StartsWith, which is culture-sensitive and
                // case-sensitive: boardType "AB" matches "ABC1" but not "xAB". A null boardType
                // throws, the exception is caught and the result is false.
                if (optionBoardName != null && optionBoardName.StartsWith(boardType))
                {
                    isBoardDetected = true;
                }

            }
            catch (Exception)
            {
                // Added Empty catch block to remove CAT NC
            }

            return isBoardDetected;
        }

        /// <summary>
        /// set to false all the modified cv parameter true before going to offline
        /// </summary>
        /// <param name="listofParametersAfterAction"></param>
        /// <param name="listofParametersBeforeAction"></param>
        public void UpdateModifiedCvPropertyOfAttribute(List<IAttribute> listofParametersAfterAction, List<IAttribute> listofParametersBeforeAction)
        {
            try
            {
                string modifiedFS = "ModifiedFS";
                string modifiedCV = "ModifiedCV";
                string modifiedEx = "ModifiedEx";
                string value = "Value";

                //If list of modified parameter is zero and also modified parameter count before disconnecting is not zero than 
                if (listofParametersAfterAction != null && listofParametersAfterAction.Count == 0 && listofParametersBeforeAction != null)
                {
                    // Acts only when the after-action list is non-null and empty and a
                    // before-action list exists. Only attributes whose Id is "Value" and that are
                    // IExtendedAttribute are handled.
                    foreach (IAttribute modifiedAttribute in listofParametersBeforeAction)
                    {
                        if (modifiedAttribute != null && modifiedAttribute.Id.Equals(value))
                        {
                            IExtendedAttribute attributeNew = modifiedAttribute as IExtendedAttribute;

                            if (attributeNew != null)
                            {
                                IAttribute modifiedCVattribute = attributeNew.GetProperty(modifiedCV);

                                if (modifiedCVattribute != null)
                                {
                                    // ModifiedCV is cleared first, and it is read again below, so
                                    // once this change takes effect ModifiedEx equals ModifiedFS:
                                    // with FS true and CV true, CV becomes false and Ex true; with
                                    // FS false, Ex becomes false.
                                    modifiedCVattribute.ChangeFrom(this, false);
                                }

                                IAttribute modifiedFSattribute = attributeNew.GetProperty(modifiedFS);

                                IAttribute modifiedExattribute = attributeNew.GetProperty(modifiedEx);

                                // ModifiedEx is recomputed only when all three property attributes
                                // exist.
                                if (modifiedCVattribute != null && modifiedFSattribute != null && modifiedExattribute != null)
                                {
                                    modifiedExattribute.ChangeFrom(this, modifiedFSattribute.AsBoolean() || modifiedCVattribute.AsBoolean());
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception)
            {
                // Added Empty catch block to remove CAT NC

            }

        }

        public void ResetDeviceNameAsUserValueIsDiscarded()
        {
            // No null check or try here: when Initialize did not resolve _environmentModel, a
            // NullReferenceException reaches the caller. The attribute's current string is written
            // back through ChangeFrom with this handler as the source.
            IAttribute deviceNameAttribute = _environmentModel.GetElement("MDL#Environment|CFG#ProjectInformation|ATB#DeviceName") as IAttribute;

            if (deviceNameAttribute != null)
            {
                deviceNameAttribute.ChangeFrom(this, deviceNameAttribute.AsString());
            }
        }

        public bool IsOnline()
        {
            bool IsOnline = false;

            try
            {
                // Exact, case-sensitive comparison, so "yes" counts as offline; a missing
                // attribute also counts as offline.
                if (_synchroModeAttr != null && _synchroModeAttr.AsString() == "YES")
                    IsOnline = true;
            }
            catch (Exception)
            {
                // Added Empty catch block to remove CAT NC

            }

            return IsOnline;
        }

        public void NotifyToFDTOnParameterChanged()
        {
            // Raises "OnParameterChanged" with an empty XML element as payload; nothing happens if
            // the brick, kernel or services manager is null.
            _systemDeviceBrick?.Kernel?.ServicesManager?.NotifyEvent("OnParameterChanged", @"<OnParameterChanged/>");
        }

        /// <summary>
        /// update device name to environment model
        /// </summary>
        /// <param name="nameArray"></param>
        public void UpdateDeviceNameToEnvModel(ushort[] nameArray = null)
        {
            try
            {
                // With no array supplied, the name is built from the eight RAM parameters PAN0 to
                // PAN7. Missing attributes leave zeros that add no characters, and with no
                // _pmBrick the name becomes an empty string.
                if (nameArray == null)
                {
                    nameArray = new ushort[8];

                    if (_pmBrick != null)
                    {
                        for (int i = 0; i < 8; i++)
                        {
                            var panAttributePath = "MDL#DeviceParameters|CFG#RAM|PRM#PAN" + i + "|ATB#Value";
                            var panAttribute = _pmBrick.GetElement(panAttributePath) as IAttribute;
                            if (panAttribute != null)
                            {
                                // Unboxing requires the stored object to be exactly a ushort; any
                                // other boxed type throws and the catch skips the whole update.
                                nameArray[i] = (ushort)panAttribute.AsObject();
                            }
                        }
                    }
                }

                // Example: PAN0 = 0x4142, PAN1 = 0x4300 and the rest zero gives "ABC".
                var name = GetUintToString(nameArray);

                UpdateDeviceName(name);
            }
            catch (Exception)
            {
                // Added Empty catch block to remove CAT NC
            }
        }

        /// <summary>
        /// Use to update the device name after successfull communication.
        /// </summary>
        /// <param name="deviceName"></param>
        public void UpdateDeviceNameToEnvModel(string deviceName)
        {
            // Skips the word conversion, and unlike the array overload it does not catch
            // exceptions.
            UpdateDeviceName(deviceName);
        }

        /// <summary>
        /// Copies the attribute's Modified flag into the named property and returns ChangeFrom's
        /// result. The result is false when the attribute or property is null or an exception
        /// occurs.
        /// </summary>
        public bool SetAttributeProperty(IExtendedAttribute attribute, string propertyName)
        {
            var isPropertyUpdatedInGui = false;

            try
            {
                if (attribute != null)
                {
                    var propertyAttribute = attribute.GetProperty(propertyName);

                    if (propertyAttribute != null)
                    {
                        isPropertyUpdatedInGui = propertyAttribute.ChangeFrom(this, attribute.Modified);
                    }
                }
            }
            catch (Exception)
            {
                // Added Empty catch block to remove CAT NC
            }

            return isPropertyUpdatedInGui;
        }
    }
}
