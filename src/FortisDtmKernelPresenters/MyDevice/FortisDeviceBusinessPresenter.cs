/*
 * Extends the device panel presenter with a topology export and an MCE-family query.
 * InitializePresenter looks up the functions-manager and system-device bricks under the kernel's
 * domain id and keeps the drive-family attribute from the device parameters. TreatCurrentRequest
 * handles only the "ExportTopology" action and the "IsMCEFamily" info request itself and passes
 * everything else to the base. The export asks for a path through a save dialog seeded with the
 * device reference and gathers characteristics and structure through ReadTopology. It then writes
 * an .xls workbook or a .txt file chosen by extension and reports the result in a message box.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using UIMessagesLibrary.UISpecificMessages;
using GUIDeviceLibrary.MyDevice;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using KernelInterfaces.Techno;
using System.IO;
using RENLAVO.FM;
using RENLAVO.FM.Architecture;
using Syncfusion.XlsIO;
using GUILibraryInterfaces.DialogBox;
using RENLAVO.SysDev.Architecture;
using System.Security.AccessControl;
using FortisDtmKernelPresenters.Helpers;

namespace FortisDtmKernelPresenters.MyDevice
{
    ///////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// The class <see cref="FortisDeviceBusinessPresenter"/>.
    /// </summary>
    ///////////////////////////////////////////////////////////////////////////////
    public class FortisDeviceBusinessPresenter : MyDeviceBusinessPresenter
    {
        #region Constants
        private const string FILE_EXT_XLS = ".xls";
        private const string FILE_EXT_TXT = ".txt";
        /// <summary>
        /// Appended to kernel.DomainId at lookup, so the brick is found within the current domain.
        /// </summary>
        private const string FUNCTION_BRICK_PATH = "#FunctionModule#FunctionModule.DD.UserFunctions";
        /// <summary>
        /// Attribute path read from the system device's parameters manager. Its string value is
        /// what IsMCEDrive tests.
        /// </summary>
        private const string DRIVE_FAMILY_PATH = "MDL#Topology|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Family";
        private const string SYSTEM_DEVICE_PATH = "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";
        #endregion
        #region Private members
        /// <summary>
        /// Stays null if the system device or its parameters manager is missing, and IsMCEDrive
        /// then reports the drive as MCE.
        /// </summary>
        private IAttribute deviceFamily;
        /// <summary>
        /// Kept across re-initializations: it is looked up only while null, and ReleasePresenter
        /// does not clear it.
        /// </summary>
        protected SystemDeviceBrick systemDevice;
        /// <summary>
        /// Needed for both the save dialog and the result message. When it is null, no path is
        /// returned, so nothing is written and no message is shown.
        /// </summary>
        private FunctionsManagerBrick functionManager;
        #endregion

        #region BusinessPresenter Members
        public override bool InitializePresenter(string id)
        {
            this.panelId = id;
            // get function moduler brick
            this.functionManager = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(kernel.DomainId + FUNCTION_BRICK_PATH);
            // get system device brick
            if (this.systemDevice == null)
            {
                // Fetched as a DeviceBrick and cast with "as". A brick of another type leaves
                // systemDevice null, and the next initialization tries the lookup again.
                SystemDeviceBrick syst = kernel.ElementsProvider.GetElement<DeviceBrick>(kernel.DomainId + SYSTEM_DEVICE_PATH) as SystemDeviceBrick;
                if (syst != null)
                {
                    this.systemDevice = syst;
                }
            }
            // collect device family
            if (systemDevice?.ParametersManager != null)
            {
                // collect device family
                this.deviceFamily = systemDevice.ParametersManager.GetAttribute(DRIVE_FAMILY_PATH);
            }
            return base.InitializePresenter(id);
        }

        public override bool ReleasePresenter()
        {
            return base.ReleasePresenter();
        }
        #endregion

        #region UiServicesHandler Members
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            UiResponseMessage res = null;
            if (request is PerformActionRqst performActionRequest)
            {
                if (performActionRequest.ActionId == "ExportTopology")
                {
                    res =  ExecuteAction(performActionRequest.ActionId, performActionRequest.Arguments);
                }
                else
                {
                    res = base.TreatCurrentRequest(request);
                }
            }
            else if (request is GetInfoRqst getInfoRequest)
            {
                if (getInfoRequest.InfoId == "IsMCEFamily")
                {
                    // The attribute object was fetched at initialization, but its string value is
                    // read again on each request.
                    res = new GetInfoRsp(this.panelId) { InfoId = getInfoRequest.InfoId, Value = IsMCEDrive() };
                }
                else
                {
                    res = base.TreatCurrentRequest(request);
                }
            }
            else
            {
                res = base.TreatCurrentRequest(request);
            }
            return res;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Builds a GetInfoRsp for the given info id whose Value is the reference read by a fresh
        /// ReadTopology.
        /// </summary>
        private UiResponseMessage GetReference(string infoId)
        {
            // Mandatory
            GetInfoRsp result = new GetInfoRsp(this.panelId)
            {
                InfoId = infoId
            };
            ReadTopology readTopolgy = new ReadTopology(kernel);
            result.Value = readTopolgy.GetReference();
            return result;
        }

        /// <summary>
        /// Success stays false unless a path was chosen and the chosen writer reported success. A
        /// cancelled dialog returns false without showing any message.
        /// </summary>
        private PerformActionRspExt ExecuteAction(string actionId, object arguments)
        {
            PerformActionRspExt response = new PerformActionRspExt(this.panelId);
            response.ActionId = actionId;
            bool execResult = false;

            switch (actionId)
            {
                case "ExportTopology":

                    ReadTopology readTopolgy = new ReadTopology(kernel);
                    // When the reference is non-empty, it becomes the dialog's default file name.
                    string reference = readTopolgy.GetReference();
                    string filePath = this.ShowSaveFileDialog(reference);

                    if (!string.IsNullOrEmpty(filePath))
                    {
                        //Read Topology data
                        FortisTopologyInformation topologyInfo = this.GetTopologyData();
                        execResult = this.ExportTopologyToFile(filePath, topologyInfo);
                    }
                    break;
            }

            response.Success = execResult;
            return response;
        }

        /// <summary>
        /// Uses the functions manager's dialog with the desktop as the start folder and the export
        /// extensions as the filter. Index 0 of the returned array is the DialogBoxResult, and
        /// index 1 is the settings object carrying SelectedFile. Null is returned on cancel or when
        /// no manager exists.
        /// </summary>
        private string ShowSaveFileDialog(string reference)
        {
            string fileName = string.Empty;
            if (!string.IsNullOrEmpty(reference))
            {
                fileName = reference;
            }

            FileDialogSettings fileDialogSettings = new FileDialogSettings("SaveFileDialog",
                                    Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                                    fileName, Properties.Resources.FILEPATH_EXTENSION_EXPORT, false);

            if (this.functionManager != null)
            {
                object[] returnedValue = this.functionManager.DisplayFileDialogBox(fileDialogSettings);
                if (returnedValue != null && ((DialogBoxResult)returnedValue[0]) == DialogBoxResult.OK)
                {
                    return ((FileDialogSettings)returnedValue[1]).SelectedFile;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a new ReadTopology on each call, so the data reflects the topology at export
        /// time. Either section may come back null, and each writer checks for that.
        /// </summary>
        private FortisTopologyInformation GetTopologyData()
        {
            FortisTopologyInformation topologyInfo = new FortisTopologyInformation();
            ReadTopology readTopolgy = new ReadTopology(kernel);

            topologyInfo.DeviceCharacteristics = readTopolgy.GetCharacteristics();
            topologyInfo.DeviceStructure = readTopolgy.GetStructure();

            return topologyInfo;
        }

        /// <summary>
        /// Defaults to true. Only an attribute whose string equals "Standard" exactly,
        /// case-sensitive, makes it false, so a missing attribute counts as MCE.
        /// </summary>
        private bool IsMCEDrive()
        {
            bool isMceFamily = true;
            if ((this.deviceFamily != null) && (this.deviceFamily.AsString().Equals("Standard")))
            {
                isMceFamily = false;
            }

            return isMceFamily;
        }

        #region Export Topology

        /// <summary>
        /// Picks the writer by the lower-cased extension, so "Topo.XLS" goes to WriteToExcel and
        /// "Topo.Txt" to WriteToTextFile. Any other extension, including none, writes nothing and
        /// returns false. Only the local copy of the path is switched to .xls.
        /// </summary>
        private bool ExportTopologyToFile(string filePath, FortisTopologyInformation topologyInfo)
        {
            bool execResult = false;
            string extention = System.IO.Path.GetExtension(filePath);

            if (extention != null)
            {
                switch (extention.ToLower())
                {
                    case FILE_EXT_XLS:
                        execResult = this.WriteToExcel(filePath, topologyInfo);
                        break;
                    case FILE_EXT_TXT:
                        execResult = this.WriteToTextFile(filePath, topologyInfo);
                        break;
                    default:
                        //default to .xls
                        filePath = Path.ChangeExtension(filePath, FILE_EXT_XLS);
                        execResult = false;
                        break;
                }

                // Shown after every write attempt, successful or not, once a path has been chosen.
                this.DisplayResultMessage(execResult, filePath);
            }

            return execResult;
        }

        /// <summary>
        /// Builds one message line: the success text followed by the path, or the failure text
        /// alone. It shows a Yes/No information box defaulting to No and returns true only when the
        /// user answers Yes. Without a functions manager, nothing is shown and false is returned.
        /// </summary>
        private bool DisplayResultMessage(bool execResult, string filePath)
        {
            bool openResultFile = false;
            //Display information message
            MsgConf messageConf = default(MsgConf);
            List<string> messageLines = new List<string>();
            if (execResult)
            {
                messageLines.Add(Properties.Resources.EXPORT_TOPOLOGY_SUCCESSFUL + filePath);
            }
            else
            {
                messageLines.Add(Properties.Resources.EXPORT_TOPOLOGY_UNSUCCESSFUL);
            }
            if(this.functionManager != null)
            {
                messageConf.buttonsList = MsgStyle.YesNo;
                messageConf.iconType = MsgIco.Information;
                messageConf.title = Properties.Resources.EXPORT_MSG_BOX_TITLE;
                messageConf.defaultResultButton = MsgBt.No;

                openResultFile = this.functionManager.DisplayMessageDialogBox(messageConf, messageLines) == MsgBt.Yes;
            }

            return openResultFile;
        }

        /// <summary>
        /// Overload that also sets the cell background colour; it is used for the title and section
        /// headers.
        /// </summary>
        private void AddCell(IWorksheet sheets, int row, int col, string text, bool isBold, Color color)
        {
            sheets.Range[row, col].Text = text;
            sheets.Range[row, col].CellStyle.Font.Bold = isBold;
            sheets.Range[row, col].CellStyle.Color = color;
        }

        /// <summary>
        /// Sets only the text and the boldness, leaving colour unchanged; null text is replaced
        /// before assignment.
        /// </summary>
        private void AddCell(IWorksheet sheets, int row, int col, string text, bool isBold)
        {
            if (string.IsNullOrEmpty(text))
            {
                //The range column is deleted during export if the value is null, so we should assign a value.
                text = "";
            }
            sheets.Range[row, col].Text = text;
            sheets.Range[row, col].CellStyle.Font.Bold = isBold;
        }

        /// <summary>
        /// Reports success only when the characteristics section was written. A structure-only
        /// export returns false even when the file is saved. An IOException during save makes it
        /// return false.
        /// </summary>
        private bool WriteToExcel(string filePath, FortisTopologyInformation topologyInfo)
        {
            // Rows advance through i and columns through j, both 1-based as the worksheet ranges
            // expect.
            bool execResult = false;
            //Instantiate the spreadsheet creation engine.
            using (ExcelEngine excelEngine = new ExcelEngine())
            {
                //Instantiate the excel application object.
                IApplication application = excelEngine.Excel;
                //A new workbook is created.[Equivalent to creating a new workbook in MS Excel]
                //The new workbook will have 1 worksheets
                IWorkbook workbook = application.Workbooks.Create(1);
                //The first worksheet object in the worksheets collection is accessed.
                IWorksheet sheet = workbook.Worksheets[0];
                //set the sheet name
                sheet.Name = Properties.Resources.EXPORT_TOPOLOGY_HEADER;

                //initialize row and col index
                int i = 1, j = 1;
                //Add section header
                this.AddCell(sheet, 1, 1, Properties.Resources.EXPORT_TOPOLOGY_HEADER, true, Color.LimeGreen);
                // The title spans columns 1 to 6 of row 1. Six matches the column count of the
                // structure table.
                sheet.Range[1, 1, 1, 6].Merge();
                i++; // increase row index

                //Add empty row
                this.AddCell(sheet, i, 1, "", true);
                // Row 2 stays blank as a spacer. Since i is 2 here, this merges row 2 across
                // columns 1 to 6.
                sheet.Range[i, 1, 2, 6].Merge();
                i++;
                

                // check if characteristics section is not empty
                if (topologyInfo.DeviceCharacteristics != null)
                {
                    // The characteristics header goes on row 3 with a grey fill.
                    this.AddCell(sheet, i, 1, Properties.Resources.CHARACTERISTICS, true, Color.LightGray);
                    sheet.Range[i, 1, i, 6].Merge();
                    i++;

                    // Each label goes in column 1 and its value in column 2. The post-increment on
                    // the value call moves to the next row, so the six pairs fill rows 4 to 9 and
                    // leave i at 10.
                    this.AddCell(sheet, i, j, Properties.Resources.REFERENCE, false);
                    this.AddCell(sheet, i++, j + 1, topologyInfo.DeviceCharacteristics.Reference, false);
                    this.AddCell(sheet, i, j, Properties.Resources.HARDWARE_TYPE, false);
                    this.AddCell(sheet, i++, j + 1, topologyInfo.DeviceCharacteristics.HardwareType, false);
                    this.AddCell(sheet, i, j, Properties.Resources.SUPPLY_VOLTAGE, false);
                    this.AddCell(sheet, i++, j + 1, topologyInfo.DeviceCharacteristics.Voltage, false);
                    this.AddCell(sheet, i, j, Properties.Resources.NOMINAL_POWER, false);
                    this.AddCell(sheet, i++, j + 1, topologyInfo.DeviceCharacteristics.Power, false);
                    this.AddCell(sheet, i, j, Properties.Resources.NOMINAL_CURRENT, false);
                    this.AddCell(sheet, i++, j + 1, topologyInfo.DeviceCharacteristics.Current, false);
                    this.AddCell(sheet, i, j, Properties.Resources.DEVICE_NAME, false);
                    this.AddCell(sheet, i++, j + 1, topologyInfo.DeviceCharacteristics.DeviceName, false);
                    execResult = true;
                }

                //Merge cells for whole row
                sheet.Range[i, 1, i, 6].Merge();

                // check if device structure section is not empty
                if (topologyInfo.DeviceStructure != null)
                {
                    // Steps past the merged row, writes the structure header, steps back to merge
                    // that row across six columns, then moves forward again. With characteristics
                    // present, the header lands on row 11 and the column titles on row 12. Without
                    // them, the header is on row 4 and the titles on row 5.
                    i++;
                    this.AddCell(sheet, i++, 1, Properties.Resources.STRUCTURE, true, Color.LightGray);
                    //Merge cells for whole row
                    sheet.Range[--i, 1, i, 6].Merge();
                    i++;
                    j = 1;

                    this.AddCell(sheet, i, j++, Properties.Resources.CARD, true);
                    this.AddCell(sheet, i, j++, Properties.Resources.REFERENCE, true);
                    this.AddCell(sheet, i, j++, Properties.Resources.SERIAL_NUMBER, true);
                    this.AddCell(sheet, i, j++, Properties.Resources.FIELDBUS, true);
                    this.AddCell(sheet, i, j++, Properties.Resources.ADDRESS, true);
                    this.AddCell(sheet, i, j++, Properties.Resources.VERSION, true);

                    //Add data Cells
                    foreach (DeviceStructure structElement in topologyInfo.DeviceStructure)
                    {
                        // Each element takes the next row, filling columns 1 to 6 in the same
                        // order as the column titles.
                        j = 1;
                        i++;
                        this.AddCell(sheet, i, j++, structElement.Card, false);
                        this.AddCell(sheet, i, j++, structElement.Reference, false);
                        this.AddCell(sheet, i, j++, structElement.SerialNumber, false);
                        this.AddCell(sheet, i, j++, structElement.FieldBus, false);
                        this.AddCell(sheet, i, j++, structElement.Address, false);
                        this.AddCell(sheet, i, j++, structElement.Version, false);

                    }
                }

                //remove gridlines from worksheet.
                sheet.IsGridLinesVisible = false;

                //Set border around the used range
                sheet.UsedRange.BorderAround(ExcelLineStyle.Thin);
                // Runs after all cells are filled, so the column widths fit the final content.
                sheet.UsedRange.AutofitColumns();

                sheet.UsedRange.IgnoreErrorOptions = ExcelIgnoreError.All;
                sheet.UsedRange.BorderInside(ExcelLineStyle.Thin);

                // Only IOException is turned into a false result here. Close runs after a caught
                // IOException, and the using block disposes the engine in either case.
                try
                {
                    //Saving the workbook to disk.
                    workbook.SaveAs(filePath);
                }
                catch (IOException)
                {
                    execResult = false;
                }

                workbook.Close();
            }


            return execResult;
        }

        /// <summary>
        /// Any exception makes this return false, possibly leaving a partly written file.
        /// </summary>
        private bool WriteToTextFile(string filePath, FortisTopologyInformation topologyInfo)
        {
            bool execResult = false;
            try
            {
                string line = "";
                using (TextWriter tw = new System.IO.StreamWriter(filePath))
                {
                    // Runs after StreamWriter has created or truncated the file, so the file
                    // exists for GetAccessControl. Any failure inside is swallowed, and the write
                    // continues.
                    this.SetPermissionForResource(filePath);

                    tw.WriteLine(Properties.Resources.EXPORT_TOPOLOGY_HEADER);
                    tw.WriteLine("-----------------------------------------------------------------------------------------------------------------------------");
                    tw.WriteLine();

                    // Only when both sections are null is a "not available" line written. If only
                    // one is null, its data is left out.
                    if ((topologyInfo.DeviceStructure == null) && (topologyInfo.DeviceCharacteristics == null))
                    {
                        tw.WriteLine(Properties.Resources.NOT_AVAILABLE);
                    }
                    else
                    {
                        #region Characteristics
                        if (topologyInfo.DeviceCharacteristics != null)
                        {
                            tw.WriteLine(Properties.Resources.CHARACTERISTICS);
                            tw.WriteLine("_____________________________________________________________________________________________________________________________");

                            // Left-aligns the label in 25 characters and the value in 20. The "\n"
                            // in the format plus WriteLine leaves a blank line after each row.
                            line = String.Format("{0,-25}{1,-20}\n",
                                            Properties.Resources.REFERENCE,
                                            topologyInfo.DeviceCharacteristics.Reference);
                            tw.WriteLine(line);

                            line = String.Format("{0,-25}{1,-20}\n",
                                            Properties.Resources.HARDWARE_TYPE,
                                            topologyInfo.DeviceCharacteristics.HardwareType);
                            tw.WriteLine(line);

                            line = String.Format("{0,-25}{1,-20}\n",
                                            Properties.Resources.SUPPLY_VOLTAGE,
                                            topologyInfo.DeviceCharacteristics.Voltage);
                            tw.WriteLine(line);

                            line = String.Format("{0,-25}{1,-20}\n",
                                            Properties.Resources.NOMINAL_POWER,
                                            topologyInfo.DeviceCharacteristics.Power);
                            tw.WriteLine(line);

                            line = String.Format("{0,-25}{1,-20}\n",
                                            Properties.Resources.NOMINAL_CURRENT,
                                            topologyInfo.DeviceCharacteristics.Current);
                            tw.WriteLine(line);

                            line = String.Format("{0,-25}{1,-20}\n",
                                            Properties.Resources.DEVICE_NAME,
                                            topologyInfo.DeviceCharacteristics.DeviceName);
                            tw.WriteLine(line);
                            tw.WriteLine();
                            tw.WriteLine();
                        }

                        #endregion

                        #region DeviceStructure
                        // The structure heading and column titles are written whenever the
                        // characteristics exist, even when the structure list is null. In that
                        // case the empty-list fallback produces no rows.
                        tw.WriteLine(Properties.Resources.STRUCTURE);
                        tw.WriteLine("_____________________________________________________________________________________________________________________________");

                        // Column widths are 25, 25, 20, 20, 20 and 20 characters, left-aligned,
                        // matching the data rows below.
                        string header = String.Format("{0,-25}{1,-25}{2,-20}{3,-20}{4,-20}{5,-20}\n",
                                        Properties.Resources.CARD, Properties.Resources.REFERENCE, Properties.Resources.SERIAL_NUMBER,
                                        Properties.Resources.FIELDBUS, Properties.Resources.ADDRESS, Properties.Resources.VERSION);
                        tw.WriteLine(header);
                        tw.WriteLine("_____________________________________________________________________________________________________________________________");

                        foreach (DeviceStructure element in topologyInfo.DeviceStructure ?? new List<DeviceStructure>())
                        {
                            string elementLine = String.Format("{0,-25}{1,-25}{2,-20}{3,-20}{4,-20}{5,-20}\n",
                                             element.Card, element.Reference, element.SerialNumber,
                                            element.FieldBus, element.Address, element.Version);
                            tw.WriteLine(elementLine);
                        }
                        #endregion
                    }

                    tw.WriteLine();
                    // The writer is closed before success is recorded; the disposal at the end of
                    // the using block then has nothing left to flush.
                    tw.Close();
                    execResult = true;
                }
            }
            catch (Exception)
            {

            }
            return execResult;
        }

        /// <summary>
        /// Adds two allow rules for the local "Users" group, read-and-execute and write, and writes
        /// the updated ACL back to the file. Any exception, such as lacking the right to change the
        /// ACL, ends the method without a result.
        /// </summary>
        private void SetPermissionForResource(string filepath)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(filepath);
                FileSecurity fileSecurity = fileInfo.GetAccessControl();

                fileSecurity.AddAccessRule(new FileSystemAccessRule("Users", FileSystemRights.ReadAndExecute, AccessControlType.Allow));
                fileSecurity.AddAccessRule(new FileSystemAccessRule("Users", FileSystemRights.Write, AccessControlType.Allow));

                fileInfo.SetAccessControl(fileSecurity);
            }
            catch (Exception)
            {
                return;
            }
        }
        #endregion
        #endregion

    }
}
