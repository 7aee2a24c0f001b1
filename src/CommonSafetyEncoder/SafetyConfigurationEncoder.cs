/*
 * Encodes the safety module's parameter set into a binary configuration image, and decodes such an
 * image back into the parameter model. The image holds a header, a first item with a version word,
 * a second item with one record per SafetyParameters parameter, and a third item with the safety
 * state and a CRC16, followed by CRC1, CRC2 and CRC32 slots. EncodeContent dispatches on a
 * use-case name: it can rebuild the image from the model, patch the validity and CRC slots, export
 * the stored bytes, or run a device validation sequence inside an open session. WriteInFile is the
 * import path: it writes values and CRCs from the file bytes into the model and may rebuild the
 * I/O assignments. Every encode or import entry point first calls FetchDeviceParameterModel. The
 * named-use-case EncodeContent and WriteInFile also call UpdatePositions, because the model
 * handles and tail offsets are instance fields that all later helpers read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using System.IO;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.ElementsProvider;
using ParametersManager.Architecture;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Descriptors.DataTypes.Mixed;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Files;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

using DriveTransportServices;
using CommonDtmShared;
using FM = RENLAVO.FM;
using SYS = RENLAVO.SysDev;
using CommonSafetyEncoder.Properties;
using System.Threading;
using CommonDtmShared.SafetyModule;
using static CommonDtmShared.UtilityClass;
using static CommonDtmShared.SafetyModule.SafetyModuleUtilityClass;


namespace CommonSafetyEncoder
{
    /// <summary>
    /// Keeps state between calls on one instance: the model handles, the file size and tail offsets
    /// set by UpdatePositions, and the crc2Available flag. Calls on the same instance are therefore
    /// not independent of each other.
    /// </summary>
    public class SafetyConfigurationEncoder : FileEncoder
    {
        /// <summary>
        /// Header words written at fixed positions: the object count at offset 0, the item count at
        /// offset 6, and the item ids at offset 8, at offset 14, and right after the last parameter
        /// record.
        /// </summary>
        protected ushort NumberOfObjects = 0x01;
        protected ushort NumberOfItems = 0x03;
        protected ushort FirstItemId = 0x01;
        protected ushort SecondItemId = 0x02;
        protected ushort ThirdItemId = 0x03;
        protected ushort ItemSizeIndex = 0x14;
        /// <summary>
        /// Offset 16 holds the second item's size. That item's data starts at offset 18 with the
        /// two-byte parameter count, and it is the span GetActualData extracts.
        /// </summary>
        protected ushort ItemConfigSizeIndex = 0x10;
        /// <summary>
        /// Offset 4 holds the object size, written as the second item size plus 22. The 22 covers
        /// the item count (2), the first item (6), the second item's id and size (4) and the third
        /// item (10).
        /// </summary>
        protected ushort ObjectSizeIndex = 0x04;
        /// <summary>
        /// Added to the service-reported data size to get SizeOfFile, and to the parsed length in
        /// GetEncodedContent. Changing it shifts every tail offset derived from SizeOfFile.
        /// </summary>
        public int HeaderAndCRCDataSize { get; set; } = 0x0C;
        /// <summary>
        /// Total image length. It stays 0x019E (414) until UpdatePositions replaces it. The last
        /// four bytes hold the CRC32, the two before them CRC2, and the two before those CRC1.
        /// </summary>
        public int SizeOfFile { get; private set; } = 0x019E;
        /// <summary>
        /// Both sizes are added once per parameter record in EncodedContent, together with the
        /// value length. They account for the two-byte index and the two-byte type descriptor of
        /// each record.
        /// </summary>
        private readonly ushort sizeOfNoOfParams = 0x02;
        private readonly ushort sizeOfParamIndex = 0x02;
        /// <summary>
        /// Offset of the state/validity byte, ten bytes before the end once UpdatePositions has
        /// run. Until then it keeps this initial value.
        /// </summary>
        public int DataValidityPosition { get; private set; } = 0x184;

        /// <summary>
        /// Appended to kernel.DomainId to find the drive's parameter manager. Its DeviceParameters
        /// model supplies the RAM parameters O3SV and HMIS.
        /// </summary>
        protected const string DeviceParametersModelPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        /// <summary>
        /// Appended to kernel.DomainId for the safety module's parameter manager.
        /// FetchDeviceParameterModel loads the safety fields only when this element exists.
        /// </summary>
        protected const string SafetyDeviceParametersModelPath = "#DEV#Drive$DEV#OB3#DeviceModule.CD.ParameterModel";

        /// <summary>
        /// Set by FetchDeviceParameterModel. SafetGrp's parameters, in enumeration order, form both
        /// the encoded records and the CRC16 input. SafetyCRCsGrp receives the validity and CRC
        /// values on import.
        /// </summary>
        protected IModel SafetydeviceParametersModel;
        protected IModel DeviceParametersModel;
        protected IConfiguration SafetGrp;
        protected IConfiguration SafetyCRCsGrp;
        protected IGroup InputAssignmentGroup;
        protected IGroup OutputAssignmentGroup;
        /// <summary>
        /// Set to true by EncodedContent when the stored image carries validity 3. Nothing in this
        /// class sets it back to false.
        /// </summary>
        private bool crc2Available = false;

        /// <summary>
        /// Ids read by GetValueForParamList; the list order is the insertion order of the
        /// dictionary it returns.
        /// </summary>
        private IList<string> assignmentParams = new List<string>() { "SC27", "SC28", "SC25", "SC22", "SC12", "SC56", "SC26" };

        /// <summary>
        /// Accepts every write, whatever the target file or data.
        /// </summary>
        public override bool CanWriteData(IFileContent fileToWriteOn, byte[] fileData)
        {
            return true;
        }


        #region Encoder and Decoder methods

        protected const string safetyDeviceModel = "DEV#Drive$DEV#OB3#DeviceModule.DD.Device";
        /// <summary>
        /// Second item size last read by GetActualData, stored as a side effect of each call.
        /// </summary>
        private int itemDataSize;

        private IParameter si7Parameter;

        /// <summary>
        /// Returns SC29's value as a single byte. It returns null when the safety model, the
        /// configuration, the parameter or its Value attribute is missing.
        /// </summary>
        public override byte[] EncodeContent(IFileContent fileToEncode)
        {
            FetchDeviceParameterModel();

            IExtendedAttribute sc29Attr = SafetydeviceParametersModel?.GetConfiguration("SafetyParameters")?.GetParameter("SC29")?.GetAttribute("Value") as IExtendedAttribute;
            if (sc29Attr != null)
            {
                // AsHexString is parsed in base 16, so "1F" becomes 0x1F. A value above 0xFF makes
                // Convert.ToByte throw.
                byte[] byteValue = new byte[] { Convert.ToByte(sc29Attr.AsHexString(), 16) };
                return byteValue;
            }

            return null;
        }

        public override byte[] EncodeContent(IFileContent fileToEncode, string confName)
        {
            // Passes an empty argument array, so UpdateValidityAndCRCs reached through this
            // overload writes CRC1 as zero and validity 1.
            return EncodeContent(fileToEncode, confName, new object[] { });
        }

        /// <summary>
        /// ValidateContent talks to the device and returns a one-byte status. The other names
        /// return image bytes, and most of them also store those bytes back into fileToEncode
        /// through UpdateEncodedContentIntoModel.
        /// </summary>
        public override byte[] EncodeContent(IFileContent fileToEncode, string confName, params object[] arguments)
        {
            FetchDeviceParameterModel();
            // Must run before any branch that reads SizeOfFile or DataValidityPosition, since both
            // depend on the current file's size as reported by the service.
            UpdatePositions(fileToEncode);

            SafetyModuleUtilityClass utilityClassMethod = new SafetyModuleUtilityClass();
            // Filled through ref parameters of GetSafetyConfigurationStatus: CRC1, CRC2, safety
            // state and a changed flag.
            bool verifyResult = false;
            ushort safetyCRC2 = 0;
            ushort crc1 = 0;
            ushort safstate = 0;
            bool isproofedhaschanged = false;
            byte[] retContent = null;

            if (confName.Equals("ValidateContent"))
            {
                // Polls every 500 ms until the state reads 1 or 2, or until about 10 seconds have
                // passed. The body always runs once, so the call takes at least 500 ms even when
                // the first reading succeeds; after ten seconds of failures, about twenty polls
                // will have run.
                int startTickCount = Environment.TickCount;
                do
                {
                    verifyResult = utilityClassMethod.GetSafetyConfigurationStatus(DeviceBrick, ref crc1, ref safetyCRC2, ref safstate, ref isproofedhaschanged);

                    Thread.Sleep(500);
                }
                while (!safstate.Equals((ushort)1) && !safstate.Equals((ushort)2) && ((10000 - (Environment.TickCount - startTickCount)) > 0));

                // State 1: refreshes HMIS, runs the readback service, validates, then records
                // validity 3 and the device CRCs in both the model and the stored image.
                if (safstate.Equals((ushort)1))
                {
                    try
                    {
                        // The first element of the session result must be true. If the session
                        // does not open, the block is skipped, yet the method still reports 1
                        // after the finally closes the session.
                        object[] sessionResult = DeviceBrick.ProtocolsManager.ExecuteCommunicationService("OpenSession");
                        if (sessionResult != null && (bool)sessionResult[0])
                        {
                            // HMIS is copied from the device into the RAM model before any dialog,
                            // so ValidateSafetyConfiguration shows the current value. A failed
                            // read arrives here as an empty string.
                            string HMISValueFromSIO = this.GetHMISValueFromDevice();

                            IExtendedAttribute HMISParam = this.DeviceParametersModel?.GetConfiguration("RAM")?.GetParameter("HMIS")?.GetAttribute("Value") as IExtendedAttribute;

                            if (HMISParam != null)
                            {
                                HMISParam.ChangeFrom(this, HMISValueFromSIO);
                            }

                            bool isSafetyReadbackServiceExecuted = false;
                            object[] valueAndShowMessage = this.ExecuteSafetyConfigurationReadback();
                            // Abort returns null, because retContent is still null at this point;
                            // the finally block still sends CloseSession.
                            if (valueAndShowMessage != null && valueAndShowMessage[0].Equals(SafetyTransferDialogBtnStatus.Abort))
                            {
                                return retContent;
                            }

                            // After a successful readback, the status is read again after 200 ms
                            // so that crc1 and safetyCRC2 reflect the device's state when they are
                            // passed to validation.
                            if (valueAndShowMessage != null && valueAndShowMessage[0].Equals(SafetyTransferDialogBtnStatus.OK))
                            {
                                isSafetyReadbackServiceExecuted = true;
                                Thread.Sleep(200);
                                utilityClassMethod.GetSafetyConfigurationStatus(DeviceBrick, ref crc1, ref safetyCRC2, ref safstate, ref isproofedhaschanged);
                            }

                            // A false result shows the failure message and returns { 0 }.
                            verifyResult = utilityClassMethod.ValidateSafetyConfigurtion(DeviceBrick, safetyCRC2, crc1);
                            if (!verifyResult)
                            {
                                FM.MsgConf msgConfig = new FM.MsgConf(FM.MsgIco.IcoInfo, FM.MsgStyle.StyleAppModal, FM.MsgBt.BtOK, Resource.SafetyConfValidationFailure);
                                List<string> message = new List<string>() { Resource.SafetyConfValidationFailure };
                                utilityClassMethod.DisplayMessageDialogBox(kernel, msgConfig, message);
                                return new byte[1];
                            }

                            // verifyResult is true here, so the result dialog is shown with the
                            // transformed CRC2.
                            ValidateSafetyConfiguration(utilityClassMethod, safetyCRC2, verifyResult, isSafetyReadbackServiceExecuted);

                            // Status is read once more, so the CRCs written to Safety_CRCs and
                            // into the image are the device's values after validation.
                            verifyResult = utilityClassMethod.GetSafetyConfigurationStatus(DeviceBrick, ref crc1, ref safetyCRC2, ref safstate, ref isproofedhaschanged);
                            // The model's DataValidity becomes 3, the value
                            // GetUpdatedEncodedContent writes into the image when CRC2 is
                            // non-zero.
                            SafetydeviceParametersModel?.GetConfiguration("Safety_CRCs")?.GetParameter("DataValidity")?.SetAttributeValue("Value", "3", true);
                            SafetydeviceParametersModel?.GetConfiguration("Safety_CRCs")?.GetParameter("CRC1")?.SetAttributeValue("Value", crc1.ToString(), true);
                            SafetydeviceParametersModel?.GetConfiguration("Safety_CRCs")?.GetParameter("CRC2")?.SetAttributeValue("Value", safetyCRC2.ToString(), true);

                            retContent = GetUpdatedEncodedContent(fileToEncode, new object[] { crc1, safetyCRC2 }); // store validity and CRC.
                            utilityClassMethod.UpdateEncodedContentIntoModel(fileToEncode, retContent); // update the file content with the updated one
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception from the device or model calls yields { 0 }.
                        return new byte[1];
                    }
                    finally
                    {
                        // Runs on every exit from the try block, including the early returns
                        // above.
                        DeviceBrick.ProtocolsManager.ExecuteCommunicationService("CloseSession");
                    }
                    // Any path that does not return early reports { 1 }; a caught exception
                    // reports { 0 }.
                    retContent = new byte[] { 1 };
                }
                else if (safstate.Equals((ushort)2))
                {
                    // State 2: the session only refreshes HMIS. The CRCs come from the model's
                    // Safety_CRCs values, not from the device.
                    try
                    {
                        object[] sessionResult = DeviceBrick.ProtocolsManager.ExecuteCommunicationService("OpenSession");
                        if (sessionResult != null && (bool)sessionResult[0])
                        {
                            string HMISValueFromSIO = this.GetHMISValueFromDevice();
                            IExtendedAttribute HMISParam = this.DeviceParametersModel?.GetConfiguration("RAM")?.GetParameter("HMIS")?.GetAttribute("Value") as IExtendedAttribute;

                            if (HMISParam != null)
                            {
                                HMISParam.ChangeFrom(this, HMISValueFromSIO);
                            }
                        }

                        // get CRC2 and CRC1 from file bcoz offline mode is in effect.
                        string crc2FromFile = SafetydeviceParametersModel?.GetConfiguration("Safety_CRCs")?.GetParameter("CRC2").GetAttributeValue("Value");
                        // An empty or "0" text keeps the zero default. TryParse reads the text
                        // under NumberStyles.Any, and a failed parse also leaves 0.
                        if (!string.IsNullOrEmpty(crc2FromFile) && !crc2FromFile.Equals("0"))
                        {
                            UInt16.TryParse(crc2FromFile, NumberStyles.Any, CultureInfo.InvariantCulture, out safetyCRC2);
                        }
                        string crc1FromFile = SafetydeviceParametersModel?.GetConfiguration("Safety_CRCs")?.GetParameter("CRC1").GetAttributeValue("Value");
                        if (!string.IsNullOrEmpty(crc1FromFile) && !crc1FromFile.Equals("0"))
                        {
                            UInt16.TryParse(crc1FromFile, NumberStyles.Any, CultureInfo.InvariantCulture, out crc1);
                        }

                        // verifyResult is the result of the last status call in the polling loop,
                        // so the dialog appears only if that call returned true.
                        ValidateSafetyConfiguration(utilityClassMethod, safetyCRC2, verifyResult);
                        retContent = GetUpdatedEncodedContent(fileToEncode, new object[] { crc1, safetyCRC2 }); // store validity and CRC.
                        utilityClassMethod.UpdateEncodedContentIntoModel(fileToEncode, retContent); // update the file content with the updated one
                        // Success reports { 1 }. A swallowed exception leaves retContent at its
                        // last value, which is null unless GetUpdatedEncodedContent had already
                        // returned.
                        retContent = new byte[] { 1 };

                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        DeviceBrick.ProtocolsManager.ExecuteCommunicationService("CloseSession");
                    }
                }
                else
                {
                    // Neither state appeared within the polling window.
                    retContent = new byte[] { 0 };
                }
                return retContent;
            }
            verifyResult = utilityClassMethod.GetSafetyConfigurationStatus(DeviceBrick, ref crc1, ref safetyCRC2, ref safstate, ref isproofedhaschanged);

            if (confName.Equals("SafetyTransfer"))
            {
                // Builds the image in the GetEncodedContent layout, whose length comes from the
                // first content element, and stores it.
                retContent = GetEncodedContent(fileToEncode);
                utilityClassMethod.UpdateEncodedContentIntoModel(fileToEncode, retContent);
            }
            else if (confName.Equals("ExportCFG"))
            {
                // Export proceeds only when the two password attributes match and the stored one
                // is non-empty. Otherwise the result is { 0 } and a warning is shown.
                if (IsDTMAndDevicePasswordEqual())
                {
                    string safetyCRC = SafetydeviceParametersModel?.GetConfiguration("Safety_CRCs")?.GetParameter("CRC2")?.GetAttributeValue("Value");
                    // With CRC2 null or "0", nothing is verified and the method returns null.
                    if (safetyCRC != null && !safetyCRC.Equals("0"))
                    {
                        retContent = utilityClassMethod.VerifyCRCValue(SafetydeviceParametersModel, "ExportUseCase", DeviceBrick);
                        // The first byte of VerifyCRCValue's result is checked against 1. Any
                        // other value shows the export warning, and that same array is still
                        // returned.
                        if (retContent[0] != 1)
                        {
                            utilityClassMethod.DisplayComplexDialogBox(kernel, "SafetyStoreToDeviceWarning", new object[] { Resource.ExportErrorHeader, Resource.ExportErrorHeader, Resource.ExportErrorDescription });
                        }
                    }
                }
                else
                {
                    retContent = new byte[] { 0 };
                    utilityClassMethod.DisplayComplexDialogBox(kernel, "SafetyStoreToDeviceWarning", new object[] { Resource.ExportErrorHeader, Resource.ExportErrorHeader, Resource.ExportErrorDescription });
                }
            }
            else if (confName.Equals("ExportCFGSafety"))
            {
                // Returns the stored image bytes without re-encoding them or storing anything.
                retContent = GetDataToExportAsItIs(fileToEncode);
            }
            else if (confName.Equals("UpdateValidityAndCRCs"))
            {
                // arguments carries CRC1 and then CRC2; both are patched into the stored image
                // with the matching validity byte and a fresh CRC32.
                retContent = GetUpdatedEncodedContent(fileToEncode, arguments);
                utilityClassMethod.UpdateEncodedContentIntoModel(fileToEncode, retContent); // update the file content with the updated one
            }
            else
            {
                // Any other name rebuilds the image from the model. The stored image comes back
                // unchanged instead if it has validity 3 and its parameter data is the same.
                retContent = EncodedContent(fileToEncode);
                utilityClassMethod.UpdateEncodedContentIntoModel(fileToEncode, retContent);
            }

            return retContent;
        }

        /// <summary>
        /// Maps the readback service's first result: false gives Abort and any other value gives
        /// OK. A missing service, a failed init, an empty result or an exception leaves Cancel.
        /// </summary>
        private object[] ExecuteSafetyConfigurationReadback()
        {
            object[] valueAndMessage = new object[1] { SafetyTransferDialogBtnStatus.Cancel };
            try
            {
                if (DeviceBrick != null && DeviceBrick.SynchronousServiceExists("SafetyConfigurationReadbackService")
                    && DeviceBrick.InitSynchronousDeviceService("SafetyConfigurationReadbackService"))
                {
                    object[] result = DeviceBrick.ExecuteSynchronousDeviceService("SafetyConfigurationReadbackService");
                    if (result != null && result.Length != 0)
                    {
                        valueAndMessage[0] = result[0].Equals(false) ? SafetyTransferDialogBtnStatus.Abort : SafetyTransferDialogBtnStatus.OK;
                    }
                }
            }
            catch (Exception)
            {

            }

            return valueAndMessage;
        }

        /// <summary>
        /// Reads the HMIS_RO index from the device and returns the first result's value as text. On
        /// a failed call, an unexpected reply shape or an exception it returns an empty string.
        /// </summary>
        private string GetHMISValueFromDevice()
        {
            try
            {
                object[] resultsFromSIO = DeviceBrick?.ProtocolsManager?.ExecuteCommunicationService("ReadParamsNonCons", (ushort)SafetyParameterIndexes.HMIS_RO);

                // The reply must be exactly two elements: a true success flag and a
                // ReadParamResult array.
                if (resultsFromSIO != null && resultsFromSIO.Length == 2 && resultsFromSIO[0] is bool && (bool)resultsFromSIO[0])
                {
                    DriveTransportTypes.ReadParamResult[] cpProperties = (DriveTransportTypes.ReadParamResult[])resultsFromSIO[1];
                    if (cpProperties != null && cpProperties.Length > 0)
                    {
                        return cpProperties[0].value.ToString();
                    }
                }
            }
            catch (Exception)
            {

            }

            return string.Empty;
        }

        /// <summary>
        /// Asks the safety files service for the named file's data size and derives SizeOfFile and
        /// DataValidityPosition from it. A null or empty content list leaves both unchanged.
        /// </summary>
        private void UpdatePositions(IFileContent fileToEncode)
        {
            int dataSize = 0;
            IList<FileContentElement> encodedContentElements = fileToEncode?.GetContent();
            string safetyServicesName = "SafetyFilesService";
            if (encodedContentElements != null && encodedContentElements.Count > 0)
            {
                if (DeviceBrick != null && DeviceBrick.SynchronousServiceExists(safetyServicesName)
                    && DeviceBrick.InitSynchronousDeviceService(safetyServicesName))
                {
                    object[] currentSyncReturn = DeviceBrick.ExecuteSynchronousDeviceService(safetyServicesName, fileToEncode.GetName());
                    DeviceBrick.EndSynchronousDeviceService(safetyServicesName);

                    if (currentSyncReturn != null && currentSyncReturn.Length > 0)
                        dataSize = (int)currentSyncReturn[0];
                }

                #region Need to update offset positions of the CRC + Validity data.
                // Example: a reported size of 402 gives SizeOfFile 414 and DataValidityPosition
                // 404. When the service is unavailable, dataSize stays 0, which gives 12 and 2.
                SizeOfFile = dataSize + HeaderAndCRCDataSize;
                DataValidityPosition = SizeOfFile - 10;
                #endregion
            }
        }

        /// <summary>
        /// Compares two password attributes of the system device module. It returns false when
        /// either attribute is missing or OB3_SM_DTM_PWD displays as empty; otherwise it returns an
        /// ordinal equality check of the two displayed values.
        /// </summary>
        private bool IsDTMAndDevicePasswordEqual()
        {
            bool retValue = false;
            string systemDeviceModuleBase = "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel";
            ParametersManagerBrick parametersManagerBrick = kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(kernel.DomainId + systemDeviceModuleBase);

            string sysDevFilePWDPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB3_Current|PRM#OB3_Identification|ATB#OB3_SM_DTM_DRV_PWD";

            string sysDevFilePWDOtherPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB3_Current|PRM#OB3_Identification|ATB#OB3_SM_DTM_PWD";

            IAttribute sysDevicePWD = parametersManagerBrick?.GetElement(sysDevFilePWDOtherPath) as IAttribute;
            IAttribute driveUIPWD = parametersManagerBrick?.GetElement(sysDevFilePWDPath) as IAttribute;
            if (sysDevicePWD != null && driveUIPWD != null)
            {
                if (string.IsNullOrEmpty(sysDevicePWD.AsDisplayedValue()))
                {
                    retValue = false;
                }
                else
                {
                    retValue = sysDevicePWD.AsDisplayedValue().Equals(driveUIPWD.AsDisplayedValue());
                }
            }

            return retValue;
        }

        /// <summary>
        /// Patches CRC1, CRC2 and the validity byte into the stored image and recomputes its CRC32.
        /// The result is always SizeOfFile bytes long.
        /// </summary>
        private byte[] GetUpdatedEncodedContent(IFileContent fileToEncode, object[] arguments)
        {
            // With SizeOfFile 414, CRC1 goes to bytes 406-407, CRC2 to 408-409, the CRC32 to
            // 410-413, and validity to 404.
            int offSet = SizeOfFile - 8;
            int offSet1 = SizeOfFile - 6;
            int offSet2 = SizeOfFile - 4;

            ushort crc1 = 0;
            ushort crc2 = 0;

            SafetyModuleUtilityClass utilityClassMethod = new SafetyModuleUtilityClass();

            // A non-empty array must hold at least two elements. Text that does not parse as a
            // ushort leaves that value 0.
            if (arguments != null && arguments.Length > 0)
            {
                ushort.TryParse(arguments[0].ToString(), out crc1);
                ushort.TryParse(arguments[1].ToString(), out crc2);
            }

            IList<FileContentElement> encodedContentElements = fileToEncode.GetContent();

            byte[] dataToWrite = new byte[SizeOfFile];
            if (encodedContentElements != null && encodedContentElements.Count > 0)
            {
                // Content element 2 holds the image as Base64, with "0" meaning none. Without it
                // the zero buffer is kept and only the CRC32 gets filled in.
                IAttribute fileContentElementAtrribute = encodedContentElements[2].GetAttribute();
                if (fileContentElementAtrribute != null && !fileContentElementAtrribute.AsString().Equals("0"))
                {
                    dataToWrite = Convert.FromBase64String(fileContentElementAtrribute.AsString());

                    // Each CRC passes through ReverseBytes before BitConverter produces its two
                    // bytes.
                    byte[] bytes = BitConverter.GetBytes(utilityClassMethod.ReverseBytes(crc1));
                    dataToWrite[offSet] = bytes[0];
                    dataToWrite[offSet + 1] = bytes[1];

                    // A non-zero CRC2 is written along with validity 3. A zero CRC2 keeps the
                    // stored CRC2 slot and sets validity 1.
                    if (crc2 > 0)
                    {
                        byte[] bytes1 = BitConverter.GetBytes(utilityClassMethod.ReverseBytes(crc2));
                        if (bytes1 != null && bytes1.Length > 0)
                        {
                            dataToWrite[offSet1] = bytes1[0];
                            dataToWrite[offSet1 + 1] = bytes1[1];
                        }

                        dataToWrite[DataValidityPosition] = 3;
                    }
                    else
                    {
                        dataToWrite[DataValidityPosition] = 1;
                    }
                }
            }

            byte[] resultingData = new byte[SizeOfFile];
            // Copies everything before the CRC32 slot, so the slot is zero while the checksum runs
            // over all SizeOfFile bytes. The decoded image must hold at least SizeOfFile - 4
            // bytes; extra bytes beyond SizeOfFile are dropped.
            Array.Copy(dataToWrite, resultingData, offSet2);
            byte[] bytesTemp = CRC32.ComputeCRC(resultingData);
            int j = 0;
            // The CRC32 bytes are stored in the reverse of the order ComputeCRC returns them.
            for (int i = bytesTemp.Length - 1; i >= 0; i--)
            {
                resultingData[offSet2 + j] = bytesTemp[i];
                j++;
            }

            return resultingData;
        }

        /// <summary>
        /// Returns the decoded stored image, or a zero-filled SizeOfFile buffer when element 2 is
        /// absent or "0".
        /// </summary>
        private byte[] GetDataToExportAsItIs(IFileContent fileToEncode)
        {
            IList<FileContentElement> encodedContentElements = fileToEncode.GetContent();

            byte[] dataToWrite = new byte[SizeOfFile];
            if (encodedContentElements != null && encodedContentElements.Count > 0)
            {
                IAttribute fileContentElementAtrribute = encodedContentElements[2].GetAttribute();
                if (fileContentElementAtrribute != null && !fileContentElementAtrribute.AsString().Equals("0"))
                {
                    dataToWrite = Convert.FromBase64String(fileContentElementAtrribute.AsString());
                }
            }
            return dataToWrite;
        }

        /// <summary>
        /// Concatenates the Value bytes of every SafetyParameters parameter in enumeration order.
        /// This stream is the CRC16 input, so reordering or adding parameters changes that CRC.
        /// </summary>
        private MemoryStream GetSafetyConfigToMemoryStream()
        {
            MemoryStream msToMemoryStream = new MemoryStream();
            if (SafetydeviceParametersModel != null && SafetGrp != null)
            {
                foreach (IParameter item in SafetGrp.GetParameters())
                {
                    foreach (var element in item.GetAttribute("Value").AsBytes())
                    {
                        msToMemoryStream.WriteByte(element);
                    }
                }
            }

            return msToMemoryStream;
        }

        /// <summary>
        /// Same layout as EncodedContent, but without comparing against the stored image and
        /// without writing the CRC16 into the model's CRC1.
        /// </summary>
        public byte[] GetEncodedContent(IFileContent fileToEncode)
        {
            byte[] srcConfigure = new byte[0];
            MemoryStream msToMemoryStream = GetSafetyConfigToMemoryStream();

            if (SafetydeviceParametersModel != null && SafetGrp != null)
            {
                int noOfParams = SafetGrp.GetParameters().Count;

                IList<FileContentElement> encodedContentElements = fileToEncode.GetContent();
                if (encodedContentElements != null && encodedContentElements.Count > 0)
                {
                    ushort fileVersion;
                    // The number parsed from content element 0, plus HeaderAndCRCDataSize, sets
                    // the buffer length. A missing or unparsable value gives 0 and a 12-byte
                    // buffer.
                    UInt16.TryParse(encodedContentElements[0]?.GetAttribute()?.AsDisplayedValue(), out fileVersion);

                    Byte[] dataToWrite = new Byte[fileVersion + HeaderAndCRCDataSize];
                    Byte[] dataToWrite1 = new Byte[fileVersion + HeaderAndCRCDataSize];
                    Byte[] srcConfigure1 = new Byte[0];
                    int indexOfArr1 = 0;
                    int i = 0;

                    byte[] bytesArr = BitConverter.GetBytes(NumberOfObjects);
                    dataToWrite[i] = bytesArr[0];
                    dataToWrite[i + 1] = bytesArr[1];
                    i += 2;

                    ushort safFileVersion;
                    // Offset 2 takes the number parsed from content element 1, or zero if it does
                    // not parse.
                    UInt16.TryParse(encodedContentElements[1].GetAttribute()?.AsString(), out safFileVersion);

                    byte[] bytesArr1 = BitConverter.GetBytes(safFileVersion);
                    dataToWrite[i] = bytesArr1[0];
                    dataToWrite[i + 1] = bytesArr1[1];
                    i += 2;

                    i += 2; // crc is updated after the read data is updated.

                    byte[] bytesArr2 = BitConverter.GetBytes(NumberOfItems);
                    dataToWrite[i] = bytesArr2[0];
                    dataToWrite[i + 1] = bytesArr2[1];
                    i += 2;

                    byte[] bytesArr3 = BitConverter.GetBytes(FirstItemId);
                    dataToWrite[i] = bytesArr3[0];
                    dataToWrite[i + 1] = bytesArr3[1];
                    i += 2;

                    // First item: id 1, size 2, then the two O3SV bytes at offset 12, which are
                    // left zero if the attribute is missing.
                    byte[] bytesArr4 = BitConverter.GetBytes((ushort)2);
                    dataToWrite[i] = bytesArr4[0];
                    dataToWrite[i + 1] = bytesArr4[1];
                    i += 2;


                    //safetyFileVersion
                    IExtendedAttribute safetyFileVersion = DeviceParametersModel.GetConfiguration("RAM").GetParameter("O3SV").GetAttribute("Value");
                    if (safetyFileVersion != null)
                    {
                        byte[] bytesArr5 = safetyFileVersion.AsBytes();
                        dataToWrite[i] = bytesArr5[0];
                        dataToWrite[i + 1] = bytesArr5[1];
                    }
                    i += 2;

                    ushort totalItemsSize = 0;
                    byte[] bytesArr6 = BitConverter.GetBytes(SecondItemId);
                    dataToWrite[i] = bytesArr6[0];
                    dataToWrite[i + 1] = bytesArr6[1];
                    i += 2;

                    i += 2; // update item size at the end i.e once the read params are updated.

                    // The second item size starts at 2 to cover the parameter count.
                    totalItemsSize += 2;
                    // Only the low byte of the count is written. A count above 255 makes
                    // byte.Parse throw OverflowException.
                    dataToWrite[i] = byte.Parse(noOfParams.ToString());
                    i += 2;

                    // Each record is an index (2 bytes), a type descriptor (2) and a value (2 or
                    // 4). A parameter without IndexA gets no index bytes.
                    foreach (IParameter item in SafetGrp.GetParameters())
                    {
                        IExtendedAttribute indexA = item.GetAttribute("IndexA");
                        if (indexA != null)
                        {
                            byte[] bytesArr5 = indexA.AsBytes();
                            dataToWrite[i] = bytesArr5[0];
                            dataToWrite[i + 1] = bytesArr5[1];

                            i += 2;
                        }

                        IExtendedAttribute valueExtendedAttribute = item.GetAttribute("Value") as IExtendedAttribute;
                        IDataType valueDataType = valueExtendedAttribute.DataType;
                        // In the descriptor, the low byte is the value length and the high byte
                        // the type code: 0 int16, 1 uint16, 2 int32, 3 uint32. An unrecognized
                        // type keeps code 0 and length 2.
                        byte varTypeUpperbit = 0; //VariableTypeIdentifierUpperByte 
                        byte varTypeLowerbit = 2;

                        if (valueDataType is Int16Type || valueDataType is EnumType<short> || valueDataType is MixedType<short>
                            || valueDataType is RegisterDataTypeTemplate<short>)
                        {
                            varTypeUpperbit = 0x00; //signed 
                        }
                        else if (valueDataType is UInt16Type || valueDataType is EnumType<ushort> || valueDataType is MixedType<ushort>
                            || valueDataType is RegisterDataTypeTemplate<ushort>)
                        {
                            varTypeUpperbit = 0x01; // unsigned 
                        }
                        else if (valueDataType is Int32Type || valueDataType is EnumType<int> || valueDataType is MixedType<int>
                            || valueDataType is RegisterDataTypeTemplate<int>)
                        {
                            varTypeUpperbit = 0x02; //signed
                            varTypeLowerbit = 0x04;
                        }
                        else if (valueDataType is UInt32Type || valueDataType is EnumType<uint> || valueDataType is MixedType<uint>
                            || valueDataType is RegisterDataTypeTemplate<uint>)
                        {
                            varTypeUpperbit = 0x03;  //unsigned
                            varTypeLowerbit = 0x04;
                        }

                        // An int32 or uint32 parameter adds 8 to the size, a 16-bit one adds 6.
                        totalItemsSize += (ushort)(4 + varTypeLowerbit);

                        dataToWrite[i] = varTypeLowerbit;
                        dataToWrite[i + 1] = varTypeUpperbit;
                        i += 2;

                        // Only the first two or four bytes of AsBytes are copied, and a shorter
                        // array throws.
                        Byte[] valueInBytes = valueExtendedAttribute.AsBytes();
                        if (valueInBytes != null && varTypeLowerbit.Equals((byte)4))
                        {
                            dataToWrite[i] = valueInBytes[0];
                            dataToWrite[i + 1] = valueInBytes[1];
                            dataToWrite[i + 2] = valueInBytes[2];
                            dataToWrite[i + 3] = valueInBytes[3];
                        }
                        else if (valueInBytes != null)
                        {
                            dataToWrite[i] = valueInBytes[0];
                            dataToWrite[i + 1] = valueInBytes[1];
                        }

                        Array.Copy(dataToWrite, i, dataToWrite1, indexOfArr1, varTypeLowerbit);
                        indexOfArr1 += varTypeLowerbit;
                        i += varTypeLowerbit;
                    }

                    //update the second Item Size here
                    byte[] bytesArr7 = BitConverter.GetBytes(totalItemsSize);
                    // Both sizes are written after the loop because they depend on every record;
                    // offsets 16 and 4 were skipped earlier for this reason.
                    dataToWrite[ItemConfigSizeIndex] = bytesArr7[0];
                    dataToWrite[ItemConfigSizeIndex + 1] = bytesArr7[1];

                    //update the total item size here item1 item2 item3
                    byte[] bytesArr8 = BitConverter.GetBytes((ushort)(totalItemsSize + 22));
                    dataToWrite[ObjectSizeIndex] = bytesArr8[0];
                    dataToWrite[ObjectSizeIndex + 1] = bytesArr8[1];


                    //item Type3 --hardware Nv safety Data
                    byte[] bytesArr9 = BitConverter.GetBytes(ThirdItemId);
                    // The third item follows the records: id 3, size 6, state 1, the CRC16, then
                    // two zero bytes.
                    dataToWrite[i] = bytesArr9[0];
                    dataToWrite[i + 1] = bytesArr9[1];
                    i += 2;

                    //itemSize
                    byte[] bytesArr10 = BitConverter.GetBytes(6);
                    // GetBytes(6) yields the four bytes of an int, and only the first two are
                    // written.
                    dataToWrite[i] = bytesArr10[0];
                    dataToWrite[i + 1] = bytesArr10[1];
                    i += 2;

                    //safetyState
                    dataToWrite[i] = 1;
                    dataToWrite[i + 1] = 0;
                    i += 2;

                    // The CRC16 covers the GetSafetyConfigToMemoryStream bytes, not the encoded
                    // records, and starts from an initial value taken from the safety model.
                    Crc16 safetComputCrc2 = new Crc16(new SafetyModuleUtilityClass().GetCrcInitValue(SafetydeviceParametersModel));
                    Byte[] safDataToBeSentToDtm = new Byte[indexOfArr1];
                    Array.Copy(dataToWrite1, 0, safDataToBeSentToDtm, 0, safDataToBeSentToDtm.Length);

                    byte[] bytesArr11 = BitConverter.GetBytes(safetComputCrc2.ComputeChecksum(msToMemoryStream.ToArray()));
                    dataToWrite[i] = bytesArr11[0];
                    dataToWrite[i + 1] = bytesArr11[1];
                    // Advancing by 4 leaves two zero bytes after the CRC16. That is the slot
                    // GetUpdatedEncodedContent later fills with CRC2.
                    i += 4;

                    //crc is calculated over complete file except for CRC value
                    srcConfigure = new byte[i + 4];
                    // The result is i + 4 bytes long. The four trailing zero bytes are part of the
                    // CRC32 input and are then overwritten with the checksum in reverse byte
                    // order.
                    Array.Copy(dataToWrite, srcConfigure, i);

                    byte[] bytesArr13 = CRC32.ComputeCRC(srcConfigure);
                    int j1 = 0;
                    for (int j = bytesArr13.Length - 1; j >= 0; j--)
                    {
                        srcConfigure[i + j1] = bytesArr13[j];
                        j1++;
                    }
                }
            }

            return srcConfigure;
        }

        /// <summary>
        /// Shows a dialog only when resultOfConfigPassword is true; otherwise it does nothing. The
        /// dialog text gets the transformed CRC2 in hexadecimal and an HMIS text.
        /// </summary>
        private void ValidateSafetyConfiguration(SafetyModuleUtilityClass utilityClass, ushort crc2, bool resultOfConfigPassword, bool isSafetyReadbackServiceExecuted = false)
        {
            bool isProfisafe = utilityClass.IsProfisafe(kernel);

            ushort toggledSafetyCRC2 = utilityClass.ReverseBytes(crc2);
            // Rotates the 16-bit value right by 7 and XORs 0xA81D. For example, 0x0080 rotates to
            // 0x0001 and becomes 0xA81C, shown as "A81C".
            int safetyCRC2 = (((toggledSafetyCRC2 >> 7) | (toggledSafetyCRC2 << 9)) ^ 0xA81D) & 0xFFFF;

            if (resultOfConfigPassword)
            {
                string hmis = DeviceParametersModel.GetConfiguration("RAM").GetParameter("HMIS").GetAttribute("Value").AsString();
                string resourceId = "SafetyValidationSteps";
                // When IsProfisafe is true, a completed readback shows the SC68 LongLabel in place
                // of HMIS in the activation dialog, and otherwise the store-to-device steps
                // dialog. When it is false, the SafetyValidationSteps dialog is used.
                if (isProfisafe)
                {
                    if (isSafetyReadbackServiceExecuted)
                    {
                        hmis = SafetydeviceParametersModel?.GetGroup("SafetyConfigParameters")?.GetParameter("SC68")?.GetAttribute("LongLabel")?.AsDisplayedValue();
                        resourceId = "SafetyValidationAndActivationResultDialog";
                    }
                    else
                    {
                        resourceId = "StoreToDeviceSafetyValidationSteps";
                    }
                }

                utilityClass.DisplayComplexDialogBox(kernel, resourceId, new object[] { safetyCRC2.ToString("X"), hmis });
            }
        }

        /// <summary>
        /// Rebuilds the image from SafetyParameters. It writes state 1, stores the new CRC16 as the
        /// model's CRC1 and returns the new bytes; models or content missing give an empty array.
        /// </summary>
        private byte[] EncodedContent(IFileContent fileToEncode)
        {
            byte[] prevFileData = new byte[SizeOfFile];

            IList<FileContentElement> encodedContentElements = fileToEncode.GetContent();

            byte[] srcConfigure = null;

            MemoryStream msToMemoryStream = new MemoryStream();
            ushort safetyCRC2 = 0;
            ushort crc1 = 0;
            ushort safSOAttr = 0;
            bool isspsslinkproofedhaschanged = false;

            // this is required to get lastloadedprod status and crc value from SIO.
            SafetyModuleUtilityClass utilityClassMethod = new SafetyModuleUtilityClass();

            if (encodedContentElements != null && encodedContentElements.Count > 0)
            {
                IAttribute fileContentElementAtrribute = encodedContentElements[2]?.GetAttribute();
                if (fileContentElementAtrribute != null && !fileContentElementAtrribute.AsString().Equals("0"))
                {
                    prevFileData = Convert.FromBase64String(fileContentElementAtrribute.AsString());

                    // Validity 3 marks an image that already carries CRC2. Its second-item data is
                    // kept for the comparison below.
                    if (prevFileData != null && prevFileData.Length > 0 && prevFileData[DataValidityPosition].Equals((byte)3))
                    {
                        crc2Available = true;
                        srcConfigure = GetActualData(prevFileData);
                    }
                }

                bool verifyResult = utilityClassMethod.GetSafetyConfigurationStatus(DeviceBrick, ref crc1, ref safetyCRC2, ref safSOAttr, ref isspsslinkproofedhaschanged);

                if (SafetydeviceParametersModel != null && SafetGrp != null)
                {
                    // Builds the CRC16 input the same way GetSafetyConfigToMemoryStream does.
                    foreach (IParameter item in SafetGrp.GetParameters())
                    {
                        foreach (var element in item.GetAttribute("Value").AsBytes())
                        {
                            msToMemoryStream.WriteByte(element);
                        }
                    }
                }
            }

            // The fixed 1000-byte buffer bounds the image; a longer layout throws
            // IndexOutOfRangeException.
            Byte[] dataToWrite = new Byte[1000];
            Byte[] dataToWrite1 = new Byte[0];
            Byte[] srcConfigure1 = new Byte[1000];
            Byte[] srcConfigure2 = new Byte[0];
            int j = 0;

            if (SafetydeviceParametersModel != null && SafetGrp != null)
            {
                int noOfParams = SafetGrp.GetParameters().Count;

                IList<FileContentElement> encodedContentElementsToBeEncoded = fileToEncode.GetContent();
                if (encodedContentElementsToBeEncoded != null && encodedContentElementsToBeEncoded.Count > 0)
                {
                    int i = 0;

                    byte[] bytesArr = BitConverter.GetBytes(NumberOfObjects);
                    dataToWrite[i] = bytesArr[0];
                    dataToWrite[i + 1] = bytesArr[1];
                    i += 2;

                    ushort safFileVersion;
                    UInt16.TryParse(encodedContentElementsToBeEncoded[1].GetAttribute()?.AsString(), out safFileVersion);

                    byte[] bytesArr1 = BitConverter.GetBytes(safFileVersion);
                    dataToWrite[i] = bytesArr1[0];
                    dataToWrite[i + 1] = bytesArr1[1];
                    i += 2;

                    i += 2; // crc is updated after the read data is updated.

                    byte[] bytesArr2 = BitConverter.GetBytes(NumberOfItems);
                    dataToWrite[i] = bytesArr2[0];
                    dataToWrite[i + 1] = bytesArr2[1];
                    i += 2;

                    byte[] bytesArr3 = BitConverter.GetBytes(FirstItemId);
                    dataToWrite[i] = bytesArr3[0];
                    dataToWrite[i + 1] = bytesArr3[1];
                    i += 2;

                    byte[] bytesArr4 = BitConverter.GetBytes((ushort)2);
                    dataToWrite[i] = bytesArr4[0];
                    dataToWrite[i + 1] = bytesArr4[1];
                    i += 2;

                    //safetyFileVersion
                    IExtendedAttribute safetyFileVersion = DeviceParametersModel.GetConfiguration("RAM").GetParameter("O3SV").GetAttribute("Value");
                    if (safetyFileVersion != null)
                    {
                        byte[] bytesArr5 = safetyFileVersion.AsBytes();
                        dataToWrite[i] = bytesArr5[0];
                        dataToWrite[i + 1] = bytesArr5[1];
                    }
                    i += 2;

                    ushort safSysParamSize = 0;

                    byte[] bytesArr6 = BitConverter.GetBytes(SecondItemId);
                    dataToWrite[i] = bytesArr6[0];
                    dataToWrite[i + 1] = bytesArr6[1];
                    i += 2;

                    i += 2;// update item size at the end i.e once the read params are updated.

                    safSysParamSize += 2;

                    dataToWrite[i] = byte.Parse(noOfParams.ToString());// updating the number of params in the second item
                    i += 2;

                    foreach (IParameter item in SafetGrp.GetParameters())
                    {
                        IExtendedAttribute indexA = item.GetAttribute("IndexA");
                        if (indexA != null)
                        {
                            byte[] bytesArr5 = indexA.AsBytes();
                            dataToWrite[i] = bytesArr5[0];
                            dataToWrite[i + 1] = bytesArr5[1];

                            i += 2;
                        }

                        IExtendedAttribute valueExtendedAttribute = item.GetAttribute("Value") as IExtendedAttribute;
                        IDataType valueDataType = valueExtendedAttribute.DataType;

                        byte varTypeUpperbit = 0x00; //VariableTypeIdentifierUpperByte 
                        byte varTypeLowerbit = 0x02;
                        if (valueDataType is Int16Type || valueDataType is EnumType<short> || valueDataType is MixedType<short>
                            || valueDataType is RegisterDataTypeTemplate<short>)//Int16Type
                        {
                            varTypeUpperbit = 0x00; //signed
                        }
                        else if (valueDataType is UInt16Type || valueDataType is EnumType<ushort> || valueDataType is MixedType<ushort>
                            || valueDataType is RegisterDataTypeTemplate<ushort>)//UInt16Type
                        {
                            varTypeUpperbit = 0x01;
                        }
                        else if (valueDataType is Int32Type || valueDataType is EnumType<int> || valueDataType is MixedType<int>
                            || valueDataType is RegisterDataTypeTemplate<int>)//Int32Type
                        {
                            varTypeUpperbit = 0x02;
                            varTypeLowerbit = 0x04;
                        }
                        else if (valueDataType is UInt32Type || valueDataType is EnumType<uint> || valueDataType is MixedType<uint>
                            || valueDataType is RegisterDataTypeTemplate<uint>)//UInt32Type
                        {
                            varTypeUpperbit = 0x03;
                            varTypeLowerbit = 0x04;
                        }

                        // Example: two uint16 parameters give 2 + 6 + 6 = 14, so offset 16 holds
                        // 14 and offset 4 holds 36.
                        safSysParamSize = (ushort)(safSysParamSize + sizeOfNoOfParams + sizeOfParamIndex + varTypeLowerbit);

                        dataToWrite[i] = varTypeLowerbit;
                        dataToWrite[i + 1] = varTypeUpperbit;
                        i += 2;

                        Byte[] valueInBytes = valueExtendedAttribute.AsBytes();
                        if (valueInBytes != null && varTypeLowerbit.Equals((byte)4))
                        {
                            dataToWrite[i] = valueInBytes[0];
                            dataToWrite[i + 1] = valueInBytes[1];
                            dataToWrite[i + 2] = valueInBytes[2];
                            dataToWrite[i + 3] = valueInBytes[3];
                        }
                        else if (valueInBytes != null)
                        {
                            dataToWrite[i] = valueInBytes[0];
                            dataToWrite[i + 1] = valueInBytes[1];
                        }

                        Array.Copy(dataToWrite, i, srcConfigure1, j, varTypeLowerbit);
                        j += varTypeLowerbit;
                        i += varTypeLowerbit;
                    }

                    //update the second Item Size here
                    byte[] bytesArr7 = BitConverter.GetBytes(safSysParamSize);
                    dataToWrite[ItemConfigSizeIndex] = bytesArr7[0];
                    dataToWrite[ItemConfigSizeIndex + 1] = bytesArr7[1];

                    //update the total item size here item1 item2 item3
                    byte[] bytesArr8 = BitConverter.GetBytes((ushort)(safSysParamSize + 22));
                    dataToWrite[ObjectSizeIndex] = bytesArr8[0];
                    dataToWrite[ObjectSizeIndex + 1] = bytesArr8[1];

                    byte[] bytesArr9 = BitConverter.GetBytes(ThirdItemId);
                    dataToWrite[i] = bytesArr9[0];
                    dataToWrite[i + 1] = bytesArr9[1];
                    i += 2;

                    byte[] bytesArr10 = BitConverter.GetBytes(6);
                    dataToWrite[i] = bytesArr10[0];
                    dataToWrite[i + 1] = bytesArr10[1];
                    i += 2;

                    // Both branches write state 1. The validity-3 branch first returns the stored
                    // image when the parameter data is unchanged, which keeps its CRC2 and
                    // validity byte.
                    if (crc2Available)
                    {
                        if (srcConfigure != null)
                        {
                            // GetActualData reads the size at offset 16, already written above, so
                            // both arrays cover the count plus the records.
                            byte[] currentData = GetActualData(dataToWrite);
                            if (srcConfigure.SequenceEqual(currentData))
                            {
                                return prevFileData;
                            }
                        }

                        dataToWrite[i] = 1;
                        dataToWrite[i + 1] = 0;
                        i += 2;
                    }
                    else
                    {
                        dataToWrite[i] = 1;
                        dataToWrite[i + 1] = 0;
                        i += 2;
                    }

                    Crc16 safetComputCrc2 = new Crc16(utilityClassMethod.GetCrcInitValue(SafetydeviceParametersModel));
                    dataToWrite1 = new Byte[j];
                    Array.Copy(srcConfigure1, 0, dataToWrite1, 0, dataToWrite1.Length);

                    // The CRC16 is also stored as CRC1 in the Safety_CRCs configuration of the
                    // model.
                    ushort crc2FromSafety = safetComputCrc2.ComputeChecksum(msToMemoryStream.ToArray());
                    IParameter safetyCRC1 = SafetydeviceParametersModel?.GetConfiguration("Safety_CRCs")?.GetParameter("CRC1");
                    safetyCRC1?.SetAttributeValue("Value", crc2FromSafety.ToString(), true);
                    byte[] bytesArr11 = BitConverter.GetBytes(crc2FromSafety);
                    dataToWrite[i] = bytesArr11[0];
                    dataToWrite[i + 1] = bytesArr11[1];
                    i += 4;

                    // Same CRC32 tail as in GetEncodedContent: four zero bytes are included in the
                    // checksum, then overwritten with it in reverse order.
                    srcConfigure2 = new byte[i + 4];
                    Array.Copy(dataToWrite, srcConfigure2, i);
                    byte[] crcBytes = CRC32.ComputeCRC(srcConfigure2);
                    int j1 = 0;
                    for (int k = crcBytes.Length - 1; k >= 0; k--)
                    {
                        srcConfigure2[i + j1] = crcBytes[k];
                        j1++;
                    }
                }
            }
            return srcConfigure2;
        }
        #endregion

        /// <summary>
        /// Resolved again on every access from kernel.DomainId and a fixed path, so each use
        /// performs a fresh element lookup.
        /// </summary>
        private SYS.Architecture.DeviceBrick DeviceBrick
        {
            get
            {
                string safetyBrickName = kernel.DomainId + "#DEV#Drive$DEV#OB3#DeviceModule.DD.Device";
                var safetyBrick = kernel.ElementsProvider.GetElement<RENLAVO.SysDev.Architecture.DeviceBrick>(safetyBrickName);
                return safetyBrick;
            }
        }

        /// <summary>
        /// Always refreshes DeviceParametersModel. The safety model and the four handles taken from
        /// it are refreshed only when the safety parameter manager exists; otherwise they keep
        /// earlier values, which are null on first use.
        /// </summary>
        private void FetchDeviceParameterModel()
        {
            DeviceParametersModel = kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(kernel?.DomainId +
                DeviceParametersModelPath)?.GetModel("DeviceParameters");
            if (kernel?.ElementsProvider?.ContainsElement(kernel?.DomainId + SafetyDeviceParametersModelPath) == true)
            {
                SafetydeviceParametersModel = kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(kernel?.DomainId + SafetyDeviceParametersModelPath)?.GetModel("DeviceParameters");
                SafetGrp = SafetydeviceParametersModel?.GetConfiguration("SafetyParameters");
                SafetyCRCsGrp = SafetydeviceParametersModel?.GetConfiguration("Safety_CRCs");
                InputAssignmentGroup = SafetydeviceParametersModel?.GetGroup("SafetyFunctionGroup_Direct");
                OutputAssignmentGroup = SafetydeviceParametersModel?.GetGroup("SafetyOutputGroup_Integrated");
            }
        }

        //This method is called when importing cfg file
        public override void WriteInFile(IFileContent fileToEncode, byte[] fileData, string configName, string currentUsecase)
        {
            // Reloads the model handles and the file offsets before decoding, since the CRC slots
            // are located through DataValidityPosition.
            FetchDeviceParameterModel();
            UpdatePositions(fileToEncode);

            // Maps IndexA text to its parameter; when IndexA values repeat, the first parameter
            // wins.
            IDictionary<string, IParameter> paramHashTable = new Dictionary<string, IParameter>();
            SafetyModuleUtilityClass utilityClassMethod = new SafetyModuleUtilityClass();
            if (fileToEncode != null && fileData != null && fileData.Length > 0)
            {
                // The raw bytes are stored into the file content before decoding, so they are kept
                // even when decoding stops early.
                utilityClassMethod.UpdateEncodedContentIntoModel(fileToEncode, fileData);
                byte[] dataAfterlisting = GetActualData(fileData);


                if (dataAfterlisting != null && dataAfterlisting.Length > 0)
                {
                    int j = 0;
                    // Values and CRCs are loaded only when the count at the start of the second
                    // item equals the number of SafetyParameters parameters. A mismatch skips
                    // straight to the state check below.
                    if (BitConverter.ToUInt16(new byte[] { dataAfterlisting[j], dataAfterlisting[j + 1] }, 0) == SafetGrp.GetParameters().Count)
                    {
                        j += 2;

                        foreach (IParameter item in SafetGrp.GetParameters())
                        {
                            if (!paramHashTable.ContainsKey(item.GetAttribute("IndexA").AsString()))
                            {
                                paramHashTable.Add(item.GetAttribute("IndexA").AsString(), item);
                            }
                        }

                        // Reads one record per map entry. An index missing from the map ends the
                        // loop and leaves the remaining parameters unchanged.
                        for (int i = 0; i < paramHashTable.Count; i++)
                        {
                            ushort index = BitConverter.ToUInt16(new byte[] { dataAfterlisting[j], dataAfterlisting[j + 1] }, 0);
                            j += 2;

                            // The lookup uses the index's decimal text: on a little-endian host,
                            // bytes 0x05 0x01 give 261 and the key "261". IndexA's AsString must
                            // produce that same text.
                            if (!paramHashTable.TryGetValue(index.ToString(CultureInfo.InvariantCulture), out IParameter paramForTesting))
                            {
                                break;
                            }

                            // The descriptor holds the length in its low byte and the type code in
                            // its high byte, the order the encoders write.
                            byte dataType = dataAfterlisting[j + 1];
                            byte dataLength = dataAfterlisting[j];
                            j += 2;

                            // Only the four type/length pairs the encoders produce are decoded.
                            // Any other pair leaves j pointing at the value bytes.
                            if (dataType == 0 && dataLength == 2)
                            {
                                paramForTesting.GetAttribute("Value").ChangeFrom(this, FromByteToInt16(dataAfterlisting[j], dataAfterlisting[j + 1]));
                                j += 2;
                            }
                            else if (dataType == 1 && dataLength == 2)
                            {
                                paramForTesting.GetAttribute("Value").ChangeFrom(this, FromByteTo16(dataAfterlisting[j], dataAfterlisting[j + 1]));
                                j += 2;
                            }
                            else if (dataType == 2 && dataLength == 4)
                            {
                                paramForTesting.GetAttribute("Value").ChangeFrom(this, FromByteToInt32(dataAfterlisting[j], dataAfterlisting[j + 1], dataAfterlisting[j + 2], dataAfterlisting[j + 3]));
                                j += 4;
                            }
                            else if (dataType == 3 && dataLength == 4)
                            {
                                paramForTesting.GetAttribute("Value").ChangeFrom(this, FromByteTo32(dataAfterlisting[j], dataAfterlisting[j + 1], dataAfterlisting[j + 2], dataAfterlisting[j + 3]));
                                j += 4;
                            }
                        }

                        // CRC parameters are read from consecutive two-byte slots starting at
                        // DataValidityPosition, in the group's enumeration order. Every id except
                        // DataValidity goes through ReverseBytes.
                        int crcDataPos = DataValidityPosition;
                        foreach (IParameter item in SafetyCRCsGrp.GetParameters())
                        {
                            ushort valToBeSet = FromByteTo16(fileData[crcDataPos], fileData[crcDataPos + 1]);
                            if (!item.Id.Equals("DataValidity")) // Reverse the order of data for CRC and cacculated CRC
                            {
                                valToBeSet = utilityClassMethod.ReverseBytes(valToBeSet);
                            }

                            item.SetAttributeValue("Value", valToBeSet.ToString(), true);
                            crcDataPos = crcDataPos + 2;
                        }
                    }

                    ushort safetyCRC2 = 0;
                    ushort safSOAttr = 0;
                    ushort safetyPolicyState = 0;
                    bool isspsslinkproofedhaschanged = false;

                    // In this call the policy state comes from the third ref argument. Only state
                    // 3 clears the I/O assignments and rebuilds the SIOParams values from the
                    // input and output groups.
                    utilityClassMethod.GetSafetyConfigurationStatus(DeviceBrick, ref safetyCRC2, ref safSOAttr, ref safetyPolicyState, ref isspsslinkproofedhaschanged);
                    if (safetyPolicyState.Equals((ushort)3))
                    {
                        utilityClassMethod.ClearIoAssignments(SafetydeviceParametersModel);
                        IDictionary<string, IParameter> params1 = InputAssignmentGroup?.GetParametersByLocalId();
                        IConfiguration safetyConfigSIO = SafetydeviceParametersModel?.GetConfiguration("SIOParams");
                        IParameter safetyConfigSIOParamToBeUpdated = null;

                        if (params1 != null)
                        {
                            foreach (var item in params1)
                            {
                                // SC13 is handled separately: its displayed value goes to SI7 when
                                // its persisted hex value is not "0".
                                if (item.Key.Equals("SC13"))
                                {
                                    safetyConfigSIOParamToBeUpdated = safetyConfigSIO?.GetParameter("SI7");
                                    if (!item.Value.GetAttribute("Value").PersistedValueAsHexString().Equals("0") && safetyConfigSIOParamToBeUpdated != null)
                                    {
                                        safetyConfigSIOParamToBeUpdated.SetAttributeValue("Value", item.Value.GetAttribute("Value").AsDisplayedValue());
                                    }
                                    continue;
                                }
                                // The other input entries are inverted: the entry's value names
                                // the SIOParams parameter, and the entry's local id becomes that
                                // parameter's value.
                                if (item.Value.GetAttribute("Value").AsHexString() != "0")
                                {
                                    safetyConfigSIOParamToBeUpdated = safetyConfigSIO?.GetParameter(item.Value.GetAttribute("Value").AsString());
                                    safetyConfigSIOParamToBeUpdated?.SetAttributeValue("Value", item.Key, true);
                                }
                            }
                        }

                        IDictionary<string, IParameter> params2 = OutputAssignmentGroup?.GetParametersByLocalId();
                        if (params2 != null)
                        {
                            foreach (var item in params2)
                            {
                                // Output entries map directly: the SIOParams parameter named by
                                // the local id receives the entry's displayed value.
                                if (item.Value.GetAttribute("Value").AsHexString() != "0")
                                {
                                    safetyConfigSIOParamToBeUpdated = safetyConfigSIO?.GetParameter(item.Key);
                                    safetyConfigSIOParamToBeUpdated?.SetAttributeValue("Value", item.Value?.GetAttribute("Value")?.AsDisplayedValue(), true);
                                }
                            }
                        }
                    }
                }
            }
        }

        #region Helper Methods

        /// <summary>
        /// Returns a hex value for each id in assignmentParams, or "0" when ParameterVisible is
        /// false. A missing parameter throws.
        /// </summary>
        private IDictionary<string, string> GetValueForParamList()
        {
            IDictionary<string, string> retValue = new Dictionary<string, string>();
            IConfiguration safetyConfigModel = SafetydeviceParametersModel?.GetConfiguration("SafetyParameters");
            if (safetyConfigModel != null)
            {
                foreach (string paramName in assignmentParams)
                {
                    string value = "0";
                    if (safetyConfigModel.GetParameter(paramName).GetAttribute("ParameterVisible").AsBoolean())
                    {
                        value = safetyConfigModel.GetParameter(paramName).GetAttribute("Value").AsHexString();
                    }

                    retValue.Add(paramName, value);
                }
            }

            return retValue;
        }

        /// <summary>
        /// Returns the second item's data, meaning the count plus the records, using the size at
        /// offset 16. For example, size bytes 0x0E 0x00 copy 14 bytes from offset 18. The input
        /// must hold at least 18 + size bytes, or Array.Copy throws.
        /// </summary>
        private byte[] GetActualData(byte[] fileData)
        {
            byte[] newData = new byte[0];
            if (fileData != null && fileData.Length > 0)
            {
                itemDataSize = BitConverter.ToUInt16(new byte[] { fileData[ItemConfigSizeIndex], fileData[ItemConfigSizeIndex + 1] }, 0);
                newData = new byte[itemDataSize];
                Array.Copy(fileData, ItemConfigSizeIndex + 2, newData, 0, itemDataSize);
            }

            return newData;
        }

        /// <summary>
        /// Returns the six bytes starting at DataValidityPosition: the validity slot, then CRC1,
        /// then CRC2.
        /// </summary>
        private byte[] GetCRCData(byte[] fileData)
        {
            byte[] newData = new byte[0];
            if (fileData != null && fileData.Length > 0)
            {
                newData = new byte[6];
                Array.Copy(fileData, DataValidityPosition, newData, 0, 6);
            }

            return newData;
        }
        #endregion
    }

}
