/*
 * Converts a device registration record between its text form and an ApmInfoModel, where rows are
 * split by line breaks and fields by '§'. PopulateApmModel parses the text held in a parameter
 * attribute into a model. UpdateDeviceRegistrationTextFile goes the other way: it checks the model
 * with ValidateSerialNumber, encodes it through the Prepare* helpers, stores the text back in the
 * registration attribute and sends it to the device as a file. The Prepare* helpers all append to
 * the shared RegistrationData builder, which EncodeRegistrationDataFromModel resets before calling
 * them. Serial checks either compare against a serial read from the control card or fall back to a
 * length check.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using RENLAVO.FM.Architecture;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using FMP.FileTransfert;
using CommonDtmShared.PanelBuilder;

namespace CommonPresenterHelper
{
    /// <summary>
    /// Apart from the injected collaborators, the only state is the public RegistrationData
    /// builder, and each encode rebuilds it.
    /// </summary>
    public class ApmRegistrationManager
    {
        // Separator used to combine fields
        private const char Separator = '§';

        // Registration file path
        private const string RegistrationFilePath = "Service:/Registration.txt";

        #region Private Fields
        private readonly ParametersManagerBrick m_ParametersManagerBrick;
        /// <summary>
        /// Used only to send the encoded registration file; reading the control-card serial goes
        /// through the device brick's own protocols manager instead.
        /// </summary>
        private readonly IProtocolsManagerPort m_ProtocolsManager;
        private readonly IAttribute m_AttributeReference;
        private readonly FunctionsManagerBrick m_FunctionManager;
        private readonly IDeviceBrick m_DeviceBrick;
        /// <summary>
        /// Chooses the check ValidateSerialNumber runs: true compares against the control-card
        /// serial, false only checks the serial number's length.
        /// </summary>
        private readonly bool m_ValidateSerialNumber;
        /// <summary>
        /// May be null; UpdateDeviceRegistrationTextInModel then skips pushing the encoded text.
        /// </summary>
        private readonly IExtendedAttribute m_apmRegistrationAttribute;
        /// <summary>
        /// Rebuilt by each encode; it holds the device, brick and BU rows without their label
        /// lines, and for panel and plant only the line breaks are added.
        /// </summary>
        public StringBuilder RegistrationData;
        #endregion

        #region generic parameters
        // Generic Parameters with their Corresponding Attributes names
        private const string USER_IDENTIFICATION_PATH = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#UID";
        /// <summary>
        /// Read with the UID path above only in ValidateSerialNumber: when both attributes are
        /// missing or empty, a serial mismatch is still accepted.
        /// </summary>
        private const string UNIQUE_CODE_PATH = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#Unique4Dig";
        /// <summary>
        /// Ten consecutive addresses read in this order; GetCtrlCardSerialNo concatenates their
        /// decoded characters in the same order to form the control-card serial.
        /// </summary>
        private readonly List<ushort> m_C1PxMbAddressList = new List<ushort>() {3410,
                                                                               3411,
                                                                               3412,
                                                                               3413,
                                                                               3414,
                                                                               3415,
                                                                               3416,
                                                                               3417,
                                                                               3418,
                                                                               3419};
        #endregion
        /// <summary>
        /// validateSerialNumber defaults to true, so the control-card comparison is used unless a
        /// caller opts out.
        /// </summary>
        public ApmRegistrationManager(IProtocolsManagerPort protocolsManager, IAttribute attributeReference, FunctionsManagerBrick functionManager, IDeviceBrick deviceBrick, ParametersManagerBrick parametersManagerBrick, IExtendedAttribute apmRegistrationAttribute, bool validateSerialNumber = true)
        {
            m_ProtocolsManager = protocolsManager;
            m_AttributeReference = attributeReference;
            m_FunctionManager = functionManager;
            m_DeviceBrick = deviceBrick;
            m_ParametersManagerBrick = parametersManagerBrick;
            m_ValidateSerialNumber = validateSerialNumber;
            m_apmRegistrationAttribute = apmRegistrationAttribute;
        }

        /// <summary>
        /// Returns a fresh model; when the attribute is missing, null or empty, the model comes
        /// back with only its default values.
        /// </summary>
        public ApmInfoModel PopulateApmModel()
        {
            ApmInfoModel Model = new ApmInfoModel();
            string apmRegistrationPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#RegistrationTxtData";
            var deviceData = m_ParametersManagerBrick.parameterManagerPort.GetAttribute(apmRegistrationPath);
            if (deviceData != null && deviceData.AsObject() != null && !string.IsNullOrEmpty(deviceData.AsObject().ToString()))
            {
                // Splits on Environment.NewLine, so rows must use the host's line break or they
                // stay joined in a single row.
                string[] arrayData = deviceData.AsObject().ToString().Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                string[] deviceInfoStrArr = null, OEMIntegratorStrArr = null, buDataArr = null, panelInfoStrArr = null, plantDetailsArr = null;

                // Row 0 is the device row and row 1 the brick row; with fewer than two rows
                // nothing is parsed.
                if (arrayData.Length >= 2)
                {
                    deviceInfoStrArr = arrayData[0].Split(Separator);
                    OEMIntegratorStrArr = arrayData[1].Split(Separator);
                    // The row count decides the meaning of the later rows: 3 means a BU row, 4
                    // means panel then plant, 5 means BU, panel, plant. Any other count, such as 2
                    // or 6, reads only the first two rows.
                    switch (arrayData.Length)
                    {
                        case 3:
                            buDataArr = arrayData[2].Split(Separator);
                            break;
                        case 4:
                            panelInfoStrArr = arrayData[2].Split(Separator);
                            plantDetailsArr = arrayData[3].Split(Separator);
                            break;
                        case 5:
                            buDataArr = arrayData[2].Split(Separator);
                            panelInfoStrArr = arrayData[3].Split(Separator);
                            plantDetailsArr = arrayData[4].Split(Separator);
                            break;
                        default:
                            break;
                    }

                    
                }

                // Needs at least 20 fields; a shorter device row leaves every device field at its
                // default, including Family.
                if (deviceInfoStrArr != null && deviceInfoStrArr.Length >= 20)
                {
                    Model.RegistrationInfo.DeviceInfo.SerialNo = deviceInfoStrArr[0];
                    Model.RegistrationInfo.DeviceInfo.Range = deviceInfoStrArr[1];
                    Model.RegistrationInfo.DeviceInfo.Brand = deviceInfoStrArr[2];
                    Model.RegistrationInfo.DeviceInfo.Reference = deviceInfoStrArr[3];
                    Model.RegistrationInfo.DeviceInfo.NoOfInverterBricks = deviceInfoStrArr[4];
                    Model.RegistrationInfo.DeviceInfo.FirmwareVersion = deviceInfoStrArr[5];
                    Model.RegistrationInfo.DeviceInfo.ManufacturedDate = deviceInfoStrArr[6];
                    Model.RegistrationInfo.DeviceInfo.DeviceType = deviceInfoStrArr[7];

                    Model.RegistrationInfo.OemIntegratorInfo.City = deviceInfoStrArr[8];
                    Model.RegistrationInfo.OemIntegratorInfo.CustomerName = deviceInfoStrArr[9];
                    Model.RegistrationInfo.OemIntegratorInfo.State = deviceInfoStrArr[10];
                    Model.RegistrationInfo.OemIntegratorInfo.Country = deviceInfoStrArr[11];
                    Model.RegistrationInfo.OemIntegratorInfo.Adress = deviceInfoStrArr[12];
                    Model.RegistrationInfo.OemIntegratorInfo.ZipCode = deviceInfoStrArr[13];
                    Model.RegistrationInfo.OemIntegratorInfo.UId = deviceInfoStrArr[14];
                    Model.RegistrationInfo.OemIntegratorInfo.UniqueCode = deviceInfoStrArr[15];
                    // bool.Parse accepts only True or False, ignoring case and surrounding spaces.
                    // Any other text throws, and nothing in this method catches it.
                    Model.RegistrationInfo.WarantyExtended = bool.Parse(deviceInfoStrArr[16]);
                    Model.RegistrationInfo.ApplicationType = deviceInfoStrArr[17];
                    Model.RegistrationInfo.MarketSegment = deviceInfoStrArr[18];
                    // Index 19 is Family; an empty value is read as "APMStandard".
                    if (deviceInfoStrArr.Length >= 20)
                    {
                        Model.RegistrationInfo.DeviceInfo.Family = string.IsNullOrEmpty(deviceInfoStrArr[19]) ? "APMStandard": deviceInfoStrArr[19];
                    } else
                    {
                        Model.RegistrationInfo.DeviceInfo.Family = "APMStandard"; 
                    }

                    // The industrial serial number is taken only when the row has exactly 21
                    // fields, which is the count PrepareFileData writes.
                    if (deviceInfoStrArr.Length == 21)
                    {
                        Model.RegistrationInfo.DeviceInfo.IndusSerialNo = deviceInfoStrArr[20];
                    }


                }

                List<BrickInfo> brickInformationList = null;
                if (OEMIntegratorStrArr != null && OEMIntegratorStrArr.Length > 0)
                {
                    // A blank brick row splits into one empty entry and leaves BrickInfoList null.
                    if (OEMIntegratorStrArr.Length == 1 && string.IsNullOrEmpty(OEMIntegratorStrArr[0]))
                    {
                        Model.RegistrationInfo.DeviceInfo.BrickInfoList = brickInformationList;
                    }
                    else
                    {
                        // The 1-based position of the brick, used to strip that brick's "PB<n>: "
                        // prefix from its serial.
                        int PowerBrickCount = 1;
                        brickInformationList = new List<BrickInfo>();
                        foreach (var brickInfo in OEMIntegratorStrArr)
                        {
                            // The test is on the first entry only: if it has no '|', every entry
                            // becomes an NA/NA brick, even entries that do contain '|'.
                            if (OEMIntegratorStrArr[0].Contains("|"))
                            {
                                string[] brickData = brickInfo.Split('|');
                                // An entry with fewer than two '|' parts is skipped, but
                                // PowerBrickCount still advances, so later bricks keep their
                                // position numbers.
                                if(brickData.Length >= 2)
                                {
                                    string brickRef = brickData[0];
                                    string brickSerialNumber = string.Empty;
                                    // Example: the second entry "R|PB2: 1234" gives serial "1234".
                                    // Entries with "SN:" lose that tag, and any other value is
                                    // kept as it is, which is the form PrepareInverterData writes.
                                    if (brickData[1].Contains("PB" + PowerBrickCount.ToString() + ": "))
                                    {
                                        brickSerialNumber = brickData[1].Replace("PB" + PowerBrickCount.ToString() + ": ", string.Empty);
                                    }
                                    else if (brickData[1].Contains("SN:"))
                                    {
                                        brickSerialNumber = brickData[1].Replace("SN:", string.Empty);
                                    }
                                    else
                                    {
                                        brickSerialNumber = brickData[1];
                                    }
                                    BrickInfo brick = new BrickInfo()
                                    {
                                        BrickReference = brickRef,
                                        BrickSerialNo = brickSerialNumber,
                                    };
                                    // AFE data is read only for the APMLowHarmonic family, and
                                    // only when the entry has exactly four parts:
                                    // reference|serial|AFE reference|AFE serial.
                                    if (Model.RegistrationInfo.DeviceInfo.Family == "APMLowHarmonic" && brickData.Length == 4)
                                    {
                                        brick.AfeModule = new AfeModuleInfo()
                                        {
                                            Reference = brickData[2],
                                            SerialNo = brickData[3],
                                        };
                                    }
                                    brickInformationList.Add(brick);
                                }
                                
                            }
                            else
                            {
                                BrickInfo brick = new BrickInfo()
                                {
                                    BrickReference = "NA",
                                    BrickSerialNo = "NA",
                                };
                                brickInformationList.Add(brick);
                            }
                            PowerBrickCount++;
                        }
                    }
                }
                // Assigned again for every path, so the list is null unless a non-blank brick row
                // was parsed.
                Model.RegistrationInfo.DeviceInfo.BrickInfoList = brickInformationList;


                // Only the first '§' entry of the BU row is used. IsBURequired is set as soon as
                // it contains '|', even when it has too few parts to build BUModuleInfo.
                if (buDataArr != null && buDataArr.Length > 0 && buDataArr[0].Contains("|"))
                {
                    Model.RegistrationInfo.DeviceInfo.IsBURequired = true;
                    string[] data = buDataArr[0].Split('|');
                    // Parts are module reference, module serial, power module reference, then one
                    // or two power module serials; a second serial is taken only when there are
                    // exactly five parts.
                    if (data.Length >= 4)
                    {
                        BUModuleInfo buModuleInfo = new BUModuleInfo();
                        buModuleInfo.Reference = data[0];
                        buModuleInfo.SerialNo = data[1];
                        buModuleInfo.BuPowerModuleReference = data[2];
                        buModuleInfo.BuPowerModuleSerialNo = new List<string> { data[3] };
                        if (data.Length == 5)
                        {
                            buModuleInfo.BuPowerModuleSerialNo.Add(data[4]);
                        }

                        Model.RegistrationInfo.DeviceInfo.BuModuleInfo = buModuleInfo;
                    }
                }


                // Panel and plant rows need at least two fields each; extra fields are ignored.
                if (panelInfoStrArr != null && panelInfoStrArr.Length >= 2)
                {
                    Model.RegistrationInfo.PanelInfo.PanelSerialNo = panelInfoStrArr[0];
                    Model.RegistrationInfo.PanelInfo.PanelCommRef = panelInfoStrArr[1];
                }

                if (plantDetailsArr != null && plantDetailsArr.Length >= 2)
                {
                    Model.RegistrationInfo.PlantDetails.PlantName = plantDetailsArr[0];
                    Model.RegistrationInfo.PlantDetails.PlantCode = plantDetailsArr[1];
                }
            }

            return Model;

        }

        /// <summary>
        /// Returns false for a null model, an undefined status or a failed serial check. When the
        /// model is already LIMP, nothing is written and the serial-check result is returned.
        /// </summary>
        public bool UpdateDeviceRegistrationTextFile(ApmInfoModel model, DeviceStatusDrive deviceStatus)
        {
            bool result = false;
            try
            {
                // Enum.IsDefined rejects cast integers that match no DeviceStatusDrive member.
                if (model != null && Enum.IsDefined(typeof(DeviceStatusDrive), deviceStatus))
                {
                    bool serNoMatch = ValidateSerialNumber(model);
                    result = serNoMatch;
                    object[] returnedValue = null;
                    string resultMessage = null;
                    if (serNoMatch)
                    {
                        if (!(model.RegistrationInfo.DeviceInfo.DeviceStatus.Equals(DeviceStatusModel.LIMP)))
                        {
                            // The model's status is checked, but the status written to the file is
                            // the deviceStatus argument.
                            var dataToWrite = EncodeRegistrationDataFromModel(model, deviceStatus);
                            var args = new FileTransferArgs();
                            args.FileOpenMode = "w";
                            args.FilePath = RegistrationFilePath;
                            args.OperationAborted = false;
                            args.DataToTransfer = dataToWrite;
                            // The attribute is updated before the transfer is tried, so it holds
                            // the new text even when the download fails or is skipped.
                            UpdateDeviceRegistrationTextInModel(dataToWrite);
                            // With no manager or during a timeout nothing is sent, and result
                            // stays true from the serial check.
                            if (m_ProtocolsManager != null && !m_ProtocolsManager.IsInTimeout())
                            {
                                returnedValue = m_ProtocolsManager.ExecuteCommunicationService("DownloadFile", new object[] { args });
                            }

                            // Only a reply with at least two elements changes result: element 0 is
                            // the success flag and element 1 the error text.
                            if (returnedValue != null && returnedValue.Length > 1)
                            {
                                // A first element that isn't a bool string parses to false, which
                                // counts as a failure.
                                bool.TryParse(returnedValue[0].ToString(), out result);
                                if (!result)
                                {
                                    resultMessage = returnedValue[1] as string;
                                }
                                else
                                {
                                    // Marking the model LIMP after a successful write makes later
                                    // calls on the same model skip writing.
                                    model.RegistrationInfo.DeviceInfo.DeviceStatus = DeviceStatusModel.LIMP;
                                }
                            }

                            if (!result && !string.IsNullOrEmpty(resultMessage))
                            {
                                Trace.WriteLine("FMP: DownloadREgistrationFile status : " + resultMessage);
                            }
                        }
                    }
                }

            }
            catch (Exception)
            {
            }

            // Exceptions are swallowed, so the value of result at the time of the throw is what
            // comes back.
            return result;
        }

        private void UpdateDeviceRegistrationTextInModel(byte[] bufferToWrite)
        {
            // Decodes with UTF-8, the same encoding EncodeRegistrationDataFromModel used.
            var registrationTxtData = System.Text.Encoding.UTF8.GetString(bufferToWrite);
            m_apmRegistrationAttribute?.ChangeFrom(this, registrationTxtData, true);
        }


        public bool ValidateSerialNumber(ApmInfoModel Model)
        {
            var result = false;
            try
            {
                if (m_ValidateSerialNumber)
                {
                    var ctrlCardSerialNo = GetCtrlCardSerialNo();
                    // Passes only when the control-card serial is non-empty and equals
                    // IndusSerialNo, and the model's Reference equals the reference attribute's
                    // string. A null Reference throws, and the catch turns that into false.
                    if (!string.IsNullOrEmpty(ctrlCardSerialNo) && !string.IsNullOrEmpty(Model.RegistrationInfo.DeviceInfo.IndusSerialNo) && ctrlCardSerialNo.Equals(Model.RegistrationInfo.DeviceInfo.IndusSerialNo) && m_AttributeReference != null && Model.RegistrationInfo.DeviceInfo.Reference.Equals(m_AttributeReference.AsString()))
                    {
                        result = true;
                    }
                    else
                    {
                        var userIdentificationNumberParameter = m_ParametersManagerBrick.parameterManagerPort.GetAttribute(USER_IDENTIFICATION_PATH);
                        var uniqueCodeParameter = m_ParametersManagerBrick.parameterManagerPort.GetAttribute(UNIQUE_CODE_PATH);
                        // When both UID and unique code are missing or empty, a mismatch is
                        // accepted without a dialog.
                        if ((userIdentificationNumberParameter == null || string.IsNullOrEmpty(userIdentificationNumberParameter.AsString())) && (uniqueCodeParameter == null || string.IsNullOrEmpty(uniqueCodeParameter.AsString())))
                        {
                            result = true;
                        }
                        else
                        {
                            result = false;
                            // Any other mismatch shows the serial-mismatch dialog and fails.
                            ShowInformationDialog("InformationDialog", Properties.Resource.IncorrectFileHeader, Properties.Resource.SerialNoMissmatchInfo, Properties.Resource.Critical_info);
                        }
                    }
                }
                else
                {
                    result = ValidateSerialNoLength(Model);
                }
            }
            catch (Exception)
            {
            }
            // Every true assignment is the last step of its branch, so any exception thrown inside
            // yields false.
            return result;
        }

        /// <summary>
        /// Returns null when id is not a string; otherwise the dialog's reply, cast to object[].
        /// </summary>
        public object ShowInformationDialog(object id, params object[] userData)
        {
            if (!(id is string dialogPage))
            {
                return null;
            }
            return (object[])m_FunctionManager.DisplayComplexDialogBoxNoBorder(dialogPage, userData);
        }

        public string GetCtrlCardSerialNo()
        {
            StringBuilder ctrlCardSerialNo = new StringBuilder();
            // Uses the device brick's own protocols manager, not m_ProtocolsManager. The ushort
            // addresses are boxed into an object array as the service arguments, and a null brick
            // or manager yields an empty serial.
            var result = m_DeviceBrick?.ProtocolsManager?.ExecuteCommunicationService("ReadParamsNonCons", m_C1PxMbAddressList.ConvertAll(item => (object)item).ToArray());
            // Decodes only a two-element reply whose first element is boolean true.
            if (result != null && result.Length == 2 && result[0] is bool && (bool)result[0])
            {
                var readVaribles = (ReadParamResult[])result[1];
                if (readVaribles != null)
                {
                    // Indexes the reply by the address count, so the reply array must hold at
                    // least ten entries; otherwise the exception reaches the caller.
                    for (int i = 0; i < m_C1PxMbAddressList.Count; i++)
                    {
                        byte[] bytes = BitConverter.GetBytes(readVaribles[i].value);
                        // Reversing makes the bytes run most significant first on a little-endian
                        // host. For a 4-byte value, 0x4142 becomes 00 00 41 42.
                        Array.Reverse(bytes, 0, bytes.Length);
                        if (readVaribles[i].type == eType.Word)
                        {
                            // A Word entry decodes the two bytes from offset 2; in the example
                            // above that gives "AB". Entries of any type other than Word or DWord
                            // add nothing.
                            ctrlCardSerialNo.Append(Encoding.ASCII.GetString(bytes, 2, 2));
                        }
                        else if (readVaribles[i].type == eType.DWord)
                        {
                            ctrlCardSerialNo.Append(Encoding.ASCII.GetString(bytes));
                        }
                    }
                }
            }
            // Strips trailing NUL characters left by zero bytes in the last registers.
            return ctrlCardSerialNo.ToString().TrimEnd('\0');
        }

        /// <summary>
        /// A null or empty serial fails without a dialog. A length from 14 to 20 inclusive passes,
        /// so 13 or 21 characters shows the invalid-serial dialog.
        /// </summary>
        private bool ValidateSerialNoLength(ApmInfoModel model)
        {
            bool result = false;
            string serialNo = model.RegistrationInfo.DeviceInfo.SerialNo;

            if (!string.IsNullOrEmpty(serialNo))
            {
                if (serialNo.Length >= 14 && serialNo.Length <= 20)
                {
                    result = true;
                }
                else
                {
                    ShowInformationDialog("InformationDialog", Properties.Resource.RecoveryFailed, Properties.Resource.SerialNoInvalid, Properties.Resource.Critical_info);
                }
            }

            return result;
        }

        private byte[] EncodeRegistrationDataFromModel(ApmInfoModel model, DeviceStatusDrive status)
        {
            string finalData = "";
            // The reset must come before the Prepare* calls, since they append to RegistrationData
            // and PrepareFileData would throw on a null builder.
            RegistrationData = new StringBuilder(string.Empty);
            string fileheaders = PrepareFileHeader();
            string fileDatas = PrepareFileData(model);
            string inverterdatas = PrepareInverterData(model);
            // Written layout: a "DeviceStatus§<status>" row, the header row, the data row,
            // "BrickData" with the brick row, then optional "BUOData" with the BU row, and panel
            // and plant blocks each preceded by their label.
            finalData = "DeviceStatus" + Separator + status.ToString() + "\r\n";
            finalData = finalData + fileheaders + "\r\n" + fileDatas + "\r\n" + inverterdatas;
            if (model?.RegistrationInfo?.DeviceInfo != null && model.RegistrationInfo.DeviceInfo.IsBURequired)
            {
                // This join uses Environment.NewLine, while the other rows are joined with "\r\n".
                finalData = finalData + Environment.NewLine + PrepareBuData(model);
            }
            if (model?.RegistrationInfo?.PanelInfo != null)
            {
                if (model?.RegistrationInfo?.PlantDetails != null)
                {
                    string panelData = PreparePanelData(model);
                    string plantData = PreparePlantData(model);
                    // Panel and plant are written together or not at all: if either builder
                    // returns empty, both are left out.
                    if (!string.IsNullOrEmpty(panelData) && !string.IsNullOrEmpty(plantData))
                    {
                        finalData = finalData + "\r\n" + panelData + "\r\n" + plantData;
                    }
                }
            }
            // Encoded as UTF-8 so that '§' and non-ASCII customer fields survive; the same bytes
            // are decoded again for the attribute.
            return System.Text.Encoding.UTF8.GetBytes(finalData);
        }

        /// <summary>
        /// The label "BUOData" is always emitted, and the data row is added only when at least one
        /// power module serial exists. The row is reference|serial|power module
        /// reference|serial..., the order PopulateApmModel reads back.
        /// </summary>
        private string PrepareBuData(ApmInfoModel model)
        {
            const string vl_delimiter = "|";

            StringBuilder strBuData = new StringBuilder();
            if (model != null)
            {
                strBuData.Append("BUOData");
                strBuData.Append("\r\n");
                // Only the line break goes to RegistrationData; the label line is kept out of it.
                RegistrationData.Append("\r\n");
                BUModuleInfo buModule = model.RegistrationInfo?.DeviceInfo?.BuModuleInfo;
                if (buModule?.BuPowerModuleSerialNo != null && buModule.BuPowerModuleSerialNo.Count > 0)
                {
                    strBuData.Append(buModule.Reference + vl_delimiter + buModule.SerialNo + vl_delimiter + buModule.BuPowerModuleReference);
                    RegistrationData.Append(buModule.Reference + vl_delimiter + buModule.SerialNo + vl_delimiter + buModule.BuPowerModuleReference);
                    foreach (var serialNumber in buModule.BuPowerModuleSerialNo)
                    {
                        strBuData.Append(vl_delimiter + serialNumber);
                        RegistrationData.Append(vl_delimiter + serialNumber);
                    }
                }
            }

            return strBuData.ToString();
        }

        private string PrepareFileHeader()
        {
            // Lists the same 21 column names, in the same order, that PrepareFileData writes and
            // PopulateApmModel reads by index; string.Join over a single value returns that value
            // unchanged.
            return "SerialNo" + Separator + "Range" + Separator + "Brand" + Separator + "Reference" + Separator + "NoOfPowerBricks" + Separator + "FirmwareVersion"
                  + Separator + "ManufacturedDate" + Separator + "DeviceType" + Separator + "City" + Separator + "CustomerName"
                  + Separator + "State" + Separator + "Country" + Separator + "Address" + Separator + "ZipCode" + Separator + "UId" + Separator + "uniqueCode" + Separator + "WarantyExtended"
                  + Separator + "ApplicationType" + Separator + "MarketSegment" + Separator + "Family" + Separator + string.Join("", "Industrial SerialNo");
        }

        /// <summary>
        /// Writes 21 '§'-separated fields with no trailing separator; a null model gives an empty
        /// row.
        /// </summary>
        private string PrepareFileData(ApmInfoModel model)
        {
            StringBuilder strFileData = new StringBuilder();
            if (model != null)
            {
                strFileData.Append(model.RegistrationInfo.DeviceInfo.SerialNo);
                strFileData.Append(Separator);
                strFileData.Append(model.RegistrationInfo.DeviceInfo.Range);
                strFileData.Append(Separator);
                strFileData.Append(model.RegistrationInfo.DeviceInfo.Brand);
                strFileData.Append(Separator);
                strFileData.Append(model.RegistrationInfo.DeviceInfo.Reference);
                strFileData.Append(Separator);
                strFileData.Append(model.RegistrationInfo.DeviceInfo.NoOfInverterBricks);
                strFileData.Append(Separator);
                strFileData.Append(model.RegistrationInfo.DeviceInfo.FirmwareVersion);
                strFileData.Append(Separator);
                strFileData.Append(model.RegistrationInfo.DeviceInfo.ManufacturedDate);
                strFileData.Append(Separator);
                strFileData.Append(model.RegistrationInfo.DeviceInfo.DeviceType);
                strFileData.Append(Separator);


                strFileData.Append(model.RegistrationInfo.OemIntegratorInfo.City);
                strFileData.Append(Separator);
                strFileData.Append(model.RegistrationInfo.OemIntegratorInfo.CustomerName);
                strFileData.Append(Separator);
                strFileData.Append(model.RegistrationInfo.OemIntegratorInfo.State);
                strFileData.Append(Separator);
                strFileData.Append(model.RegistrationInfo.OemIntegratorInfo.Country);
                strFileData.Append(Separator);
                strFileData.Append(model.RegistrationInfo.OemIntegratorInfo.Adress);
                strFileData.Append(Separator);
                strFileData.Append(model.RegistrationInfo.OemIntegratorInfo.ZipCode);
                strFileData.Append(Separator);
                strFileData.Append(model.RegistrationInfo.OemIntegratorInfo.UId);
                strFileData.Append(Separator);
                strFileData.Append(model.RegistrationInfo.OemIntegratorInfo.UniqueCode);
                strFileData.Append(Separator);
                // Append(bool) writes "True" or "False", which bool.Parse in PopulateApmModel
                // reads back.
                strFileData.Append(model.RegistrationInfo.WarantyExtended);
                strFileData.Append(Separator);
                strFileData.Append(model.RegistrationInfo.ApplicationType);
                strFileData.Append(Separator);
                strFileData.Append(model.RegistrationInfo.MarketSegment);
                strFileData.Append(Separator);
                strFileData.Append(model.RegistrationInfo.DeviceInfo.Family);
                strFileData.Append(Separator);
                // IndusSerialNo is the 21st field, which PopulateApmModel reads only when exactly
                // 21 fields are present.
                strFileData.Append(model.RegistrationInfo.DeviceInfo.IndusSerialNo);
            }
            // Only the data row, not the header, goes into RegistrationData.
            RegistrationData.Append(strFileData);
            return strFileData.ToString();
        }

        /// <summary>
        /// Bricks are joined by '§', each as reference|serial, with |AFE reference|AFE serial added
        /// for APMLowHarmonic bricks that have an AFE module. A null or empty list leaves just the
        /// "BrickData" label.
        /// </summary>
        private string PrepareInverterData(ApmInfoModel model)
        {
            const string vl_delimiter = "|";
            StringBuilder strInverterData = new StringBuilder();
            if (model != null)
            {
                strInverterData.Append("BrickData");
                strInverterData.Append("\r\n");
                RegistrationData.Append("\r\n");
                int index = 1;
                if (model.RegistrationInfo?.DeviceInfo?.BrickInfoList != null)
                {
                    foreach (var brick in model.RegistrationInfo.DeviceInfo.BrickInfoList)
                    {
                        strInverterData.Append(brick.BrickReference + vl_delimiter + brick.BrickSerialNo);
                        RegistrationData.Append(brick.BrickReference + vl_delimiter + brick.BrickSerialNo);
                        if (!string.IsNullOrEmpty(model.RegistrationInfo?.DeviceInfo?.Family) && model.RegistrationInfo.DeviceInfo.Family == "APMLowHarmonic" && brick.AfeModule != null)
                        {
                            strInverterData.Append(vl_delimiter + brick.AfeModule.Reference + vl_delimiter + brick.AfeModule.SerialNo);
                            RegistrationData.Append(vl_delimiter + brick.AfeModule.Reference + vl_delimiter + brick.AfeModule.SerialNo);
                        }

                        // Adds a separator after every brick except the last, so three bricks give
                        // "R1|S1§R2|S2§R3|S3".
                        if (index < model.RegistrationInfo.DeviceInfo.BrickInfoList.Count)
                        {
                            strInverterData.Append(Separator);
                            RegistrationData.Append(Separator);
                            index++;
                        }


                    }
                }
            }
            return strInverterData.ToString();
        }

        private string PreparePanelData(ApmInfoModel model)
        {
            StringBuilder strPanelData = new StringBuilder();
            if (model != null)
            {
                // Returns empty unless both serial and commercial reference are non-null, and an
                // empty result drops both panel and plant from the file.
                if (model.RegistrationInfo?.PanelInfo?.PanelSerialNo != null && model.RegistrationInfo.PanelInfo.PanelCommRef != null)
                {
                    strPanelData.Append("Panel Information");
                    strPanelData.Append("\r\n");
                    // Only a line break reaches RegistrationData; the panel values themselves are
                    // not added to it.
                    RegistrationData.Append("\r\n");
                    strPanelData.Append(model.RegistrationInfo.PanelInfo.PanelSerialNo);
                    strPanelData.Append(Separator);
                    strPanelData.Append(model.RegistrationInfo.PanelInfo.PanelCommRef);
                }
            }

            return strPanelData.ToString();
        }

        private string PreparePlantData(ApmInfoModel model)
        {
            StringBuilder strPlantData = new StringBuilder();
            if (model != null)
            {
                // Like the panel block, this needs both name and code to be non-null, or it
                // returns empty.
                if (model.RegistrationInfo?.PlantDetails?.PlantName != null && model.RegistrationInfo.PlantDetails.PlantCode != null)
                {
                    strPlantData.Append("Plant Details");
                    strPlantData.Append("\r\n");
                    // As with the panel, RegistrationData receives the line break but not the
                    // plant values.
                    RegistrationData.Append("\r\n");
                    strPlantData.Append(model.RegistrationInfo.PlantDetails.PlantName);
                    strPlantData.Append(Separator);
                    strPlantData.Append(model.RegistrationInfo.PlantDetails.PlantCode);
                }
            }

            return strPlantData.ToString();
        }
    }
}
