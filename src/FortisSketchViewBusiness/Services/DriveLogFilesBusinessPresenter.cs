/*
 * Exports diagnostic data from a connected drive into files on the PC. Requests from the sketch
 * arrive through TreatCurrentRequest: info requests report connection state, and action requests
 * start an export with an output file path as argument. An export uploads raw files from the drive
 * into the temp folder through the protocols manager's "UploadFile" communication service. It then
 * reads and deletes them, decodes them with decoders built on m_DeviceBrick's parameters manager,
 * writes text, CSV, PDF or Excel output, and shows a result message box. Connection state comes
 * from _synchronizedAttribute compared with "YES", and ReleasePresenter detaches its change
 * handler.
 */
using System.Collections.Generic;
using GUIDeviceLibrary.SketchView;
using System.Xml;
using ParametersManager.ParametersModel;
using ParametersManager.Valorizations.Attributes;
using System.IO;
using ParametersManager.ParametersModel.FixedValues;
using RENLAVO.SysDev.Architecture;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;
using System;
using FortisParametersManager.Architecture;
using ArchitectureLayer.Architecture;
using ParametersManager.Architecture;
using RENLAVO.FM;
using RENLAVO.FM.Architecture;
using Syncfusion.XlsIO;
using ParametersManager.ParametersModel.CoreElements;
using System.Text;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Linq;
using System.Threading;
using DiagnosticCommon.FaultInfo;
using FortisSketchViewBusiness.Properties;
using System.Drawing;
using FortisSketchViewCommon;
using RENLAVO.ProtMgr.Architecture;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Xml.Serialization;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using FortisSketchViewCommon.Pdf;
using FMP.FileTransfert;

namespace FortisSketchViewBusiness.Services
{
    /// <summary>
    /// Presenter exporting the drive log files
    /// </summary>
    public class DriveLogFilesBusinessPresenter : SketchViewBaseBusinessPresenter
    {
        #region member variables

        //Attribute from synchronized
        private const string SynchronizedAttributeEnumYesId = "YES";
        /// <summary>
        /// DRIVE is one of the two device ids that GetDevice matches.
        /// </summary>
        private const string DEV = "DEV#";
        private const string DRIVE = "Drive";

        private const string ExtraDataPMFullId = "FORTIS#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private const string SynchronizedAttributeParametersManagerPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";

        //Drive files (location on the drive)
        private const string ExtendedErrorHistoryFilePath = @"Proc:/Drive/RawLog/Fault.raw";
        /// <summary>
        /// The logging file and the fault file below are both uploaded by ExportServiceLogFile, and
        /// output is written if either of them decodes.
        /// </summary>
        private const string ServiceLoggingFilePath = @"Service:/LoggingFile.raw";
        private const string ServiceErrorsFilePath = @"Proc:/Drive/RawLog/ServiceFault.raw";

        //In Export service log data folder path
        private const string DATA_FOLDERPATH = @".\data\Drive.V1\Device";
        /// <summary>
        /// Resolved to an absolute path through kernel.GetFullAbsoluteDataPath in WritePdfFile,
        /// where this one stylesheet turns both the logging XML and the error XML into HTML.
        /// </summary>
        private const string DRIVE_SERVICE_LOG_XSL = @"Schemas/Nera/Diagnostics/DriveServiceLog.xsl";
        /// <summary>
        /// The extension constants are compared with the lower-cased result of Path.GetExtension,
        /// so "Report.PDF" matches FILE_EXT_PDF.
        /// </summary>
        private const string FILE_EXT_XLS = ".xls";
        private const string FILE_EXT_CSV = ".csv";
        private const string FILE_EXT_PDF = ".pdf";
        private const string FILE_EXT_TXT = ".txt";

        //File Service id
        private const string UploadFileServiceId = "UploadFile";

        //fields
        private IAttribute _synchronizedAttribute;
        /// <summary>
        /// Device and parameter-model references held by the presenter.
        /// </summary>
        private DeviceBrick _systemBrick;
        /// <summary>
        /// Each decoder in the export methods is built from this brick's ParametersManager.
        /// </summary>
        private IDeviceBrick m_DeviceBrick;
        private ParametersManagerBrick _extraPMBrick;
        /// <summary>
        /// UploadFile returns false without calling any service when this is null or reports a
        /// timeout.
        /// </summary>
        private IProtocolsManagerPort _protocolsManager;
        /// <summary>
        /// Written by CreatePdfDoc on the worker thread and read by WritePdfFile after Join, so it
        /// carries the PDF outcome back across threads.
        /// </summary>
        private bool workDone;

        /// <summary>
        /// Chooses the success or failure text in DisplayResultMessage; the numeric values are not
        /// read anywhere in this class.
        /// </summary>
        private enum ExportOption
        {
            ErrorHistory = 1,
            ServiceLog = 2,
            ExtendedErrorHistory = 3
        }
        #endregion

        #region SketchViewBaseBusinessPresenter members

        /// <summary>
        /// Release presenter.
        /// </summary>
        /// <returns>True if release is ok</returns>
        public override bool ReleasePresenter()
        {
            //Unsubscribe event of local attribute.
            if (_synchronizedAttribute != null)
            {
                // Detaching the handler keeps the attribute from raising IsOnline events into a
                // presenter that has been released.
                _synchronizedAttribute.ValueChanged -= _synchronizedAttribute_ValueChanged;
            }
            return base.ReleasePresenter();
        }

        /// <summary>
        /// Serves a request sent by the sketch and returns the specific response items to be handled by the sketch.
        /// </summary>
        /// <param name="request">the request</param>
        /// <returns>the response</returns>
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            // Stays null for every request this presenter does not handle, and that null is
            // returned to the caller.
            UiResponseMessage response = null;
            GetInfoRqst getInfoRequest;
            // A GetInfoRqst whose InfoId is "IsPS3FDT" is answered by the base class, and any
            // other non-null id goes to the local GetInfoIdValue. A null InfoId fails both tests
            // and gives a null response.
            if ((request != null) && (getInfoRequest = request as GetInfoRqst) != null)
            {
                if ((getInfoRequest.InfoId != null) && (getInfoRequest.InfoId != "IsPS3FDT"))
                {
                    response = GetInfoIdValue(getInfoRequest.InfoId);
                }
                else if (getInfoRequest.InfoId == "IsPS3FDT")
                {
                    response = base.GetInfoIdValue(getInfoRequest.InfoId);
                }
            }
            else
            {
                // Reached for every request that is not a GetInfoRqst, including a null request,
                // which the "as" cast turns into a null action request.
                PerformActionRqst actionRqst;

                if ((actionRqst = request as PerformActionRqst) != null)
                {
                    response = ExecuteAction(actionRqst.ActionId, actionRqst.Arguments);
                }
            }

            return response;
        }

        /// <summary>
        /// Retrieves the value of the specified infoId.
        /// </summary>
        /// <param name="infoId">the infoId</param>
        /// <returns>the UiResponseMessage containing the result</returns>
        private UiResponseMessage GetInfoIdValue(string infoId)
        {
            // An empty id gets no response object at all, rather than a response with an empty
            // value.
            if (string.IsNullOrEmpty(infoId))
            {
                return null;
            }

            var getInfoResponse = new GetInfoRsp(this.panelId) { InfoId = infoId };

            // Only "IsConnected" is given a value; any other id returns a response with InfoId set
            // and Value left unset.
            if (infoId == "IsConnected")
            {
                getInfoResponse.Value = IsConnected();
            }

            return getInfoResponse;
        }
        
        private PerformActionRspExt ExecuteAction(string actionId, object arguments)
        {
            PerformActionRspExt response = new PerformActionRspExt(this.panelId)
            {
                ActionId = actionId
            };

            bool execResult = false;

            // An unknown action id, or an argument that is not a string, leaves execResult false
            // and shows no message. Both export methods display their own message box before
            // returning.
            switch (actionId)
            {
                case "ExportServiceLogFile":
                    if (arguments is string)
                        execResult = ExportServiceLogFile(arguments as string);
                    break;
                case "ExportExtendedErrorHistory":
                    if (arguments is string)
                        execResult = ExportExtendedErrorHistoryFile(arguments as string);
                    break;
            }

            // Success carries the export outcome, while Result is given the same text on every
            // path.
            response.Success = execResult;
            response.Result = "Successful";

            return response;
        }

        /// <summary>
        /// Display result message at the end of export.
        /// </summary>
        /// <param name="execResult">True if export was Ok</param>
        /// <param name="filePath">filepath</param>
        /// <param name="exportOption">Export option</param>
        /// <returns>True if ok</returns>
        private bool DisplayResultMessage(bool execResult, string filePath, ExportOption exportOption)
        {
            // On success the message is the resource prefix followed by the output path, e.g.
            // EXPORT_SERVICELOG_SUCCESSFUL followed by "C:\out\log.txt"; on failure no path is
            // added.
            List<string> msg = new List<string>();
            if (execResult)
            {
                switch (exportOption)
                {
                    case ExportOption.ServiceLog:
                        msg.Add(Resource.EXPORT_SERVICELOG_SUCCESSFUL + filePath);
                        break;
                    case ExportOption.ExtendedErrorHistory:
                        msg.Add(Resource.EXPORT_EXTERROR_SUCCESSFUL + filePath);
                        break;
                    case ExportOption.ErrorHistory:
                        //For now this option is not realized
                        msg.Add(Resource.NOT_IMPLEMENTED);
                        break;
                }
            }
            else
            {
                switch (exportOption)
                {
                    case ExportOption.ServiceLog:
                        msg.Add(Resource.EXPORT_SERVICELOG_UNSUCCESSFUL);
                        break;
                    case ExportOption.ExtendedErrorHistory:
                        msg.Add(Resource.EXPORT_EXTERROR_UNSUCCESSFUL);
                        break;
                    case ExportOption.ErrorHistory:
                        //For now this option is not realized
                        msg.Add(Resource.NOT_IMPLEMENTED);
                        break;
                }
            }

            // Info dialog with a single OK button, shown through the functions manager brick
            // looked up by its id. The return is true only when the dialog answers ButtonOk, and
            // both export methods discard it.
            MsgConf msgConf = new MsgConf();
            msgConf.buttonsList = MsgStyle.Ok;
            msgConf.iconType = MsgIco.Info;
            msgConf.title = Resource.EXPORT_MSG_BOX_TITLE;
            msgConf.defaultResultButton = MsgBt.ButtonOk;
            var res = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>("FORTIS#FunctionModule#FunctionModule.DD.UserFunctions").DisplayMessageDialogBox(msgConf, msg);

            return res == MsgBt.ButtonOk;
        }

        #endregion

        /// <summary>
        /// Method to get IDeviceBrick instance.
        /// </summary>
        /// <param name="iKernel">architecture layer kernel</param>
        /// <param name="deviceId">device Id</param>
        private IDeviceBrick GetDevice(IKernel iKernel, string deviceId)
        {
            // Scans every DeviceBrick and keeps the last one whose id is "DEV#Drive" or "Drive";
            // the deviceId argument plays no part. With no match, a newly constructed DeviceBrick
            // is returned instead of null.
            IList<DeviceBrick> devicess = iKernel.ElementsProvider.GetElements<DeviceBrick>();
            DeviceBrick deviceRef = new DeviceBrick();

            //Now we choose which device we want to reach according to its device ID
            foreach (DeviceBrick currentDevice in devicess)
            {
                if (currentDevice.DeviceId == "DEV#Drive" || currentDevice.DeviceId == DRIVE)
                {
                    deviceRef = currentDevice;
                }
            }
            return deviceRef;
        }

        /// <summary>
        /// Check if target is connected
        /// </summary>
        /// <returns></returns>
        private bool IsConnected()
        {
            // True only when the attribute exists and its string form equals "YES" exactly; the
            // ordinal comparison means "yes" gives false.
            bool isConnected = false;
            if (_synchronizedAttribute != null)
            {
                isConnected = _synchronizedAttribute.AsString().Equals(SynchronizedAttributeEnumYesId);
            }
            return isConnected;
        }

        /// <summary>
        /// Gets the service log file.
        /// </summary>
        /// <param name="filePath">Output file path for exported data</param>
        /// <returns>True if service log file is exported</returns>
        private bool ExportServiceLogFile(string filePath)
        {

            // The two raw files are decoded separately, and output is produced when at least one
            // of them decodes.
            bool execResult = false;
            IList<DiagnosticLogParameter> diagLogDataList = new List<DiagnosticLogParameter>();
            IList<ErrorData> errorDataList = new List<ErrorData>();
            // Fixed temp file names, so a later export overwrites the previous upload in the temp
            // folder.
            string loggingFilePath = Path.Combine(Path.GetTempPath(), "LoggingFile.raw");
            string serviceErrorFilePath = Path.Combine(Path.GetTempPath(), "ServiceFault.raw");

            //use RPC to copy file from Drive to PC
            bool success1 = UploadFileFromDrive(ServiceLoggingFilePath, loggingFilePath);
            // The second upload is tried whatever the first returned, so one missing file does not
            // stop the other from being exported.
            bool success2 = UploadFileFromDrive(ServiceErrorsFilePath, serviceErrorFilePath);
            bool decoded1 = false;
            bool decoded2 = false;

            //Decoded ServiceLogging.raw
            if (success1)
            {
                try
                {
                    // The bytes are held in memory and the temp file is deleted before decoding,
                    // so a failed decode does not leave the upload behind.
                    byte[] dataLogging = File.ReadAllBytes(loggingFilePath);
                    File.Delete(loggingFilePath);
                    ServiceLoggingDataDecoder binDecoder = new ServiceLoggingDataDecoder(this.m_DeviceBrick.ParametersManager, this.kernel);
                    binDecoder.BinaryData = dataLogging;
                    // When Decode returns false, the list stays the empty one created above and
                    // decoded1 stays false.
                    if (binDecoder.Decode())
                    {
                        diagLogDataList = binDecoder.DiagnosticLogParametersData;
                        decoded1 = true;
                    }

                }
                catch (FileNotFoundException) { }
            }

            //Decoded ServiceFault.raw
            if (success2)
            {
                try
                {
                    byte[] dataErrors = File.ReadAllBytes(serviceErrorFilePath);
                    File.Delete(serviceErrorFilePath);
                    ServiceFaultsDecoder binDecoder = new ServiceFaultsDecoder(this.m_DeviceBrick.ParametersManager, this.kernel);
                    binDecoder.BinaryData = dataErrors;
                    if (binDecoder.Decode())
                    {
                        errorDataList = binDecoder.ServiceErrorData;
                        decoded2 = true;
                    }
                }
                catch (FileNotFoundException) { }

            }

            // With only one file decoded, the other list is empty. For example, if only faults
            // decode, a .txt export prints NOT_AVAILABLE under the logging header and then lists
            // the errors.
            if (decoded1 || decoded2)
            {
                execResult = WriteServiceDataLogging(filePath, diagLogDataList,errorDataList);
            }
            // The message is shown for both success and failure; execResult is false also when the
            // output extension is not .txt, .csv or .pdf.
            DisplayResultMessage(execResult, filePath, ExportOption.ServiceLog);
            return execResult;
        }

        /// <summary>
        /// Exports the last extended error history file.        
        /// </summary>
        /// <param name="filePath">Output directory path for exported data</param>
        /// <returns>True if file is exported or False</returns>
        private bool ExportExtendedErrorHistoryFile(string filePath)
        {
            bool execResult = false;

            // Fixed temp name for the uploaded fault file; it is deleted once its bytes are read.
            string drivePathErrContextFile = Path.Combine(Path.GetTempPath(), @"Fault.raw");

            //use RPC to copy file from Drive to PC
            execResult = UploadFileFromDrive(ExtendedErrorHistoryFilePath, drivePathErrContextFile);

            // A failed upload skips decoding and leaves execResult false, which yields the failure
            // message.
            if (execResult)
            {
                try
                {
                    //Decode the uploaded data
                    byte[] encodedErrorContexts = File.ReadAllBytes(drivePathErrContextFile);
                    File.Delete(drivePathErrContextFile);

                    ExtendedErrorHistoryDecoder errContext = new ExtendedErrorHistoryDecoder(this.m_DeviceBrick.ParametersManager, this.kernel);
                    errContext.BinaryData = encodedErrorContexts;
                    // The Decode result is ignored here, so the Excel file is written from whatever
                    // the decoder holds, even after a failed decode. An exception while reading the
                    // upload or writing the workbook reports a failed export.
                    errContext.Decode();
                    IList<ExtendedErrorHistory> errorContextDataList = errContext.ExtendedErrorContext;


                    // Output is always Excel. "errors.XLS" is kept as it is, while "errors.csv"
                    // becomes "errors.xls" and "errors" becomes "errors.xls", and the changed path
                    // is the one shown in the message.
                    string extension = Path.GetExtension(filePath);
                    if (extension != null)
                    {
                        if (extension.ToLower() == FILE_EXT_XLS)
                        {
                            // Write the data into file
                            WriteToExcel(errorContextDataList, filePath);
                        }
                        else
                        {
                            filePath = Path.ChangeExtension(filePath, FILE_EXT_XLS);
                            WriteToExcel(errorContextDataList, filePath);
                        }
                    }
                }
                catch (Exception)
                {
                    execResult = false;
                }
            }
            DisplayResultMessage(execResult, filePath, ExportOption.ExtendedErrorHistory);
            return execResult;
        }

        /// <summary>
        /// Upload file from drive
        /// </summary>
        /// <param name="filePath">File path on drive</param>
        /// <param name="saveFilePath">file path for upload to be saved</param>
        /// <returns>True if operation is ok</returns>
        private bool UploadFile(string filePath, string saveFilePath)
        {
            // The result is true only after the returned bytes have been written to saveFilePath.
            bool execResult = false;
            if (_protocolsManager != null && !_protocolsManager.IsInTimeout())
            {
                string message = null;
                // The drive path is sent in a FileTransferArgs with open mode "r", as the single
                // argument of the UploadFile service.
                FileTransferArgs fileMetaData = new FileTransferArgs { FileOpenMode = "r", FilePath = filePath, OperationAborted = true };
                // The service result is read by position: element 0 is a success flag, element 1
                // the file bytes, and element 2 a message text used when the bytes are missing.
                object[] serviceResult = _protocolsManager.ExecuteCommunicationService(UploadFileServiceId, new object[] { fileMetaData });
                if (serviceResult != null && serviceResult.Length > 0)
                {
                    bool result;
                    // The flag is parsed from its string form, so "True" or "true" count as
                    // success while "1" or an unparsable value leave result false.
                    bool.TryParse(serviceResult[0].ToString(), out result);
                    if (result)
                    {
                        // Any exception here, including from indexing the result array, reaches
                        // UploadFileFromDrive, which turns it into false.
                        byte[] ackFileData = serviceResult[1] as byte[];
                        if (ackFileData == null)
                        {
                            result = false;
                            message = serviceResult[2] as string;
                        }
                        else
                        {
                            // The file at saveFilePath is replaced by the uploaded bytes.
                            File.WriteAllBytes(saveFilePath, ackFileData);
                            execResult = true;
                        }
                    }
                }
            }
            return execResult;
        }

        /// <summary>
        /// Uploads file from drive
        /// </summary>
        /// <param name="sourceFilePath">source file path</param>
        /// <param name="destinationFilePath">destination file path</param>
        /// <returns></returns>
        private bool UploadFileFromDrive(string sourceFilePath, string destinationFilePath)
        {
            // Copy
            bool result = false;
            // Exceptions from the upload are swallowed, so callers only ever see true or false.
            try
            {
                // When offline, the drive is not contacted and the result stays false.
                if (IsOnline)
                {
                    result = UploadFile(sourceFilePath, destinationFilePath);
                }
            }
            catch (Exception) { }

            return result;
        }

        /// <summary>
        /// Write error context data into excel sheet
        /// </summary>
        /// <param name="errorContextData">data from  error context list</param>
        /// <param name="filePath">file path</param>
        void WriteToExcel(IList<ExtendedErrorHistory> errorContextData, string filePath)
        {
            // Layout: row 1 holds the green title merged over 15 columns, row 2 is blank, and row
            // 3 holds the 15 gray column headers. Each entry then takes a summary row, a gray
            // "parameters" row, one row per context parameter and a green separator row. With two
            // entries of three parameters each, entry one fills rows 4 to 9 and entry two fills
            // rows 10 to 15.
            using (ExcelEngine excelEngine = new ExcelEngine())
            {
                // Create(1) gives a workbook with one worksheet, which is reached as index 0.
                IWorkbook workBook = excelEngine.Excel.Workbooks.Create(1);

                // First sheet
                IWorksheet sheets = workBook.Worksheets[0];
                sheets.Name = Resource.EXTENDED_ERROR_HISTORY;

                int row = 1;
                int col = 1;
                //Header
                AddCell(sheets, 1, 1, Resource.EXTENDED_ERROR_HISTORY, true, Color.LimeGreen);
                sheets.Range[1, 1, 1, 15].Merge();
                row++;
                AddCell(sheets, row, 1, "", true);
                sheets.Range[row, 1, 2, 15].Merge();

                row++;
                AddCell(sheets, row, col++, Resource.CODE, true);
                AddCell(sheets, row, col++, Resource.LONG_LABEL, true);
                AddCell(sheets, row, col++, Resource.DATE, true);
                AddCell(sheets, row, col++, Resource.TIME, true);
                AddCell(sheets, row, col++, Resource.VALUE, true);
                AddCell(sheets, row, col++, Resource.VALUE_2MS, true);
                AddCell(sheets, row, col++, Resource.VALUE_4MS, true);
                AddCell(sheets, row, col++, Resource.VALUE_6MS, true);
                AddCell(sheets, row, col++, Resource.VALUE_8MS, true);
                AddCell(sheets, row, col++, Resource.VALUE_10MS, true);
                AddCell(sheets, row, col++, Resource.VALUE_12MS, true);
                AddCell(sheets, row, col++, Resource.VALUE_14MS, true);
                AddCell(sheets, row, col++, Resource.VALUE_16MS, true);
                AddCell(sheets, row, col++, Resource.VALUE_18MS, true);
                // The last header cell uses col without incrementing it, landing on column 15, the
                // same width the merges and colored ranges use.
                AddCell(sheets, row, col, Resource.VALUE_20MS, true);
                sheets.Range[row, 1, row, 15].CellStyle.Color = Color.LightGray;

                //Fill with data
                int index = 1;
                foreach (ExtendedErrorHistory extendedErrorHistoryObj in errorContextData)
                {
                    //What do we write :
                    //code, label, date, time
                    row++;
                    col = 1;
                    AddCell(sheets, row, col++, extendedErrorHistoryObj.Code, true);
                    AddCell(sheets, row, col++, extendedErrorHistoryObj.LongLabel, true);
                    AddCell(sheets, row, col++, extendedErrorHistoryObj.OccuredDate, true);
                    AddCell(sheets, row, col++, extendedErrorHistoryObj.OccuredTime, true);
                    // Columns 5 to 15, which hold the sampled values on parameter rows, are merged
                    // into one blank block on the entry's summary row.
                    sheets.Range[row, 5, row, 15].Merge();

                    //What do we write
                    //Parameter Code, Description, Value(the rest until 20ms)
                    row++;
                    sheets.Range[row, 1].Text = Resource.PARAMETERS;
                    sheets.Range[row, 1, row, 15].Merge();
                    sheets.Range[row, 1, row, 15].CellStyle.Color = Color.LightGray;

                    foreach (KeyValuePair<string, CurrentFaultParameters> currentFaultParameters in extendedErrorHistoryObj.contextParameterAndValuesDict)
                    {
                        row++;
                        col = 1;
                        // The code gets the 1-based entry index appended in uppercase hex, so
                        // parameter "P12" in the eleventh entry is written as "P12B".
                        AddCell(sheets, row, col++, currentFaultParameters.Value.Code + index.ToString("X"), false);
                        AddCell(sheets, row, col, currentFaultParameters.Value.Label, false);
                        // Column is 2 after the label; adding 3 skips columns 3 and 4, so Value
                        // lands in column 5 under the VALUE header and Value20ms in column 15.
                        col = col + 3;
                        AddCell(sheets, row, col++, currentFaultParameters.Value.Value, false);
                        AddCell(sheets, row, col++, currentFaultParameters.Value.Value2ms, false);
                        AddCell(sheets, row, col++, currentFaultParameters.Value.Value4ms, false);
                        AddCell(sheets, row, col++, currentFaultParameters.Value.Value6ms, false);
                        AddCell(sheets, row, col++, currentFaultParameters.Value.Value8ms, false);
                        AddCell(sheets, row, col++, currentFaultParameters.Value.Value10ms, false);
                        AddCell(sheets, row, col++, currentFaultParameters.Value.Value12ms, false);
                        AddCell(sheets, row, col++, currentFaultParameters.Value.Value14ms, false);
                        AddCell(sheets, row, col++, currentFaultParameters.Value.Value16ms, false);
                        AddCell(sheets, row, col++, currentFaultParameters.Value.Value18ms, false);
                        AddCell(sheets, row, col++, currentFaultParameters.Value.Value20ms, false);
                    }
                    // The separator row after the parameters gets no text, only the merge and the
                    // green fill.
                    row++;
                    index++;

                    sheets.Range[row, 1, row, 15].Merge();
                    sheets.Range[row, 1, row, 15].CellStyle.Color = Color.LimeGreen;
                }

                // Borders and column widths are applied to the used range after all rows exist, so
                // they cover the whole table.
                sheets.IsGridLinesVisible = false;


                sheets.UsedRange.BorderAround(ExcelLineStyle.Thin);
                sheets.UsedRange.AutofitColumns();
                sheets.UsedRange.IgnoreErrorOptions = (ExcelIgnoreError.All);
                sheets.UsedRange.BorderInside(ExcelLineStyle.Thin);

                // Exceptions from building or saving the workbook propagate to
                // ExportExtendedErrorHistoryFile, which reports them as a failed export.
                workBook.SaveAs(filePath);

                workBook.Close();
            }
        }
        /// <summary>
        /// Add the text to the specific cell
        /// </summary>
        /// <param name="sheets">Excel worksheet</param>
        /// <param name="row">Row Id</param>
        /// <param name="col">Col Id</param>
        /// <param name="text">Text to display</param>
        /// <param name="isBold">is Bold style or not</param>
        /// <param name="color">Cell color</param>
        void AddCell(IWorksheet sheets, int row, int col, string text, bool isBold, Color color)
        {
            // This overload also fills the cell with a background color, and is used for the title
            // cell.
            sheets.Range[row, col].Text = text;
            sheets.Range[row, col].CellStyle.Font.Bold = isBold;
            sheets.Range[row, col].CellStyle.Color = color;
        }
        /// <summary>
        /// Add the text to the specific cell
        /// </summary>
        /// <param name="sheets">Excel worksheet</param>
        /// <param name="row">Row Id</param>
        /// <param name="col">Col Id</param>
        /// <param name="text">Text to display</param>
        /// <param name="isBold">is Bold style or not</param>
        void AddCell(IWorksheet sheets, int row, int col, string text, bool isBold)
        {
            //prevent empty or null text
            if (string.IsNullOrEmpty(text))
            {
                // A null or empty text is written as an empty string, so every addressed cell gets
                // its style applied.
                text = "";
            }

            sheets.Range[row, col].Text = text;
            sheets.Range[row, col].CellStyle.Font.Bold = isBold;
        }

        /// <summary>
        /// Pushes an "IsOnline" event to the HMI on every change of the synchronized attribute. The
        /// value is true only when the new string is "YES", and a null attribute gives false.
        /// </summary>
        void _synchronizedAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            // The attribute that raised the event is read, so a change is reported without
            // querying _synchronizedAttribute.
            bool attributeValueEnum = attribute != null ? (attribute.AsString() == SynchronizedAttributeEnumYesId) : false;

            //notify HMI event occured
            EventInfo iInfoEvent = new EventInfo(this.panelId)
            {
                InfoId = "IsOnline",
                Value = attributeValueEnum
            };

            NotifyHMIEventOccured(new UiEventMessage[] { iInfoEvent });
        }

        /// <summary>
        /// Write Service Data Logging file to the curretn folder
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="diagLogData">Diagnostic Result data</param>
        /// <param name="errorContextData">Errors Data</param>
        private bool WriteServiceDataLogging(string fileName, IList<DiagnosticLogParameter> diagLogData, IList<ErrorData> errorContextData)
        {
            // The format is chosen from the file extension alone.
            bool result = false;
            string extension = Path.GetExtension(fileName);
            if (extension != null)
            {
                // Lower-casing makes the match case-insensitive. Any other extension, such as
                // ".xls", writes nothing and returns false, which shows the failure message.
                switch (extension.ToLower())
                {
                    case FILE_EXT_TXT:
                        result = WriteTextFile(fileName, diagLogData, errorContextData);
                        break;
                    case FILE_EXT_CSV:
                        result = WriteCsvFile(fileName, diagLogData, errorContextData);
                        break;
                    case FILE_EXT_PDF:
                        result = WritePdfFile(fileName, diagLogData, errorContextData);
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// IWrite PDF format data
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="diagLogData">Diagnostic logging data</param>
        /// <param name="errorContextData">Diagnostic error Data</param>
        private bool WritePdfFile(string fileName, IList<DiagnosticLogParameter> diagLogData, IList<ErrorData> errorContextData)
        {
            string serviceLogHtml;
            bool result = true;
            //Create html model of service log
            string appPath = kernel.GetFullAbsoluteDataPath(null, DRIVE_SERVICE_LOG_XSL);
            string logInFolderPath = kernel.GetFullAbsoluteDataPath(null, DATA_FOLDERPATH);

            // Fixed temp names for the intermediate XML and HTML files; the finally block below
            // deletes them.
            string logInPath = Path.Combine(Path.GetTempPath(), @"XmlServiceDataLog.xml");
            string errorPath = Path.Combine(Path.GetTempPath(), @"XmlLast500Error.xml");
            string tempServiceDataFilePath = Path.Combine(Path.GetTempPath(), @"HtmlServiceDataLog.html");
            string tempErrorLogFilePath = Path.Combine(Path.GetTempPath(), @"HtmlLast500Error.html");

            try
            {
                try
                {
                    //For each data contained by Service logging, create an XML output
                    XmlSerializer serializer = new XmlSerializer(typeof(List<DiagnosticLogParameter>));

                    //Serialization
                    using (TextWriter logIn = new StreamWriter(logInPath))
                    {
                        // Access rules are added after the StreamWriter has created the file,
                        // since there is no file to change before that.
                        SetPermissionForResource(logInPath);
                        // Serialize the entire collection.
                        serializer.Serialize(logIn, (diagLogData.ToList()));
                        logIn.Close();
                    }

                    XmlSerializer serializerErr = new XmlSerializer(typeof(List<ErrorData>));
                    using (TextWriter err = new StreamWriter(errorPath))
                    {
                        SetPermissionForResource(errorPath);
                        serializerErr.Serialize(err, errorContextData.ToList());
                        err.Close();
                    }

                    // The stylesheet is loaded once and applied to both XML files.
                    XslCompiledTransform myXslTran = new XslCompiledTransform();
                    myXslTran.Load(appPath);

                    //Create the two HTML pages from XML
                    //View the whole log file
                    using (XmlTextWriter myWriter = new XmlTextWriter(tempServiceDataFilePath, null))
                    {
                        // Each transform reads one serialized list and writes one standalone HTML
                        // page.
                        XPathDocument myXPathDoc = new XPathDocument(logInPath);
                        myXslTran.Transform(myXPathDoc, null, myWriter, new XmlUrlResolver());
                        myWriter.Close();
                    }

                    //View the 500 last errors log file
                    using (XmlTextWriter myWriter = new XmlTextWriter(tempErrorLogFilePath, null))
                    {
                        XPathDocument myXPathDoc = new XPathDocument(errorPath);
                        myXslTran.Transform(myXPathDoc, null, myWriter, new XmlUrlResolver());
                        myWriter.Close();
                    }

                    myXslTran = null;
                    serializer = null;
                    serializerErr = null;

                    //Keep the whole content in a single output file
                    using (StreamReader sr = new StreamReader(tempServiceDataFilePath))
                    {
                        // The two HTML pages are joined into one string, logging data first and
                        // errors second, so a single PDF holds both.
                        serviceLogHtml = sr.ReadToEnd();
                        sr.Close();
                    }
                    using (StreamReader sr = new StreamReader(tempErrorLogFilePath))
                    {
                        String ext = sr.ReadToEnd();
                        sr.Close();
                        serviceLogHtml += ext;
                    }

                    //reinitialize work done
                    workDone = false;

                    // CreatePdfDoc runs on a dedicated single-threaded-apartment thread, and Join
                    // blocks this call until it ends. The result is then taken from workDone,
                    // which is set by that thread.
                    Thread thread = new Thread(t =>
                    {
                        CreatePdfDoc(serviceLogHtml, fileName);
                    });
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                    thread.Join();

                    result = workDone;

                }
                catch (Exception)
                {
                    // Any failure in serializing, transforming, reading or starting the thread
                    // reports the PDF export as failed.
                    result = false;
                }
                finally
                {
                    //Delete all the temporary files used
                    File.Delete(logInPath);
                    // Runs on success and on failure, so the intermediate files do not remain in
                    // the temp folder. An exception raised while deleting is swallowed by the
                    // outer catch, and result keeps its value.
                    File.Delete(errorPath);
                    File.Delete(tempServiceDataFilePath);
                    File.Delete(tempErrorLogFilePath);
                }
            }
            catch (Exception) { }
            return result;
        }

        /// <summary>
        /// workDone becomes true only when converting and saving finish without an exception; a
        /// failure leaves it false for WritePdfFile to read.
        /// </summary>
        private void CreatePdfDoc(string html, string fileName)
        {
            //reinitialize work done
            workDone = false;

            PdfDocument document = null;
            // The HTML-to-PDF conversion sits inside the try, so a failure there just leaves
            // workDone false.
            try
            {
                // The combined HTML is handed to the converter through PdfSettings, and the
                // document it returns is saved to the requested path.
                document = new HtmlToPdfConverter(new PdfSettings(html)).GetDocument();
                //Save 
                document?.Save(fileName);

                //done
                workDone = true;
            }
            catch (Exception) { }
        }


        /// <summary>
        /// IWrite CSV format data
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="diagLogData">Diagnostic logging data</param>
        /// <param name="errorContextData">Diagnostic error Data</param>
        private bool WriteCsvFile(string fileName, IList<DiagnosticLogParameter> diagLogData, IList<ErrorData> errorContextData)
        {
            // False is returned when an IOException occurs while the file is opened or written.
            bool result = false;
            try
            {
                // The file is opened in overwrite mode, not append mode, and written as UTF-8.
                using (TextWriter tw = new StreamWriter(fileName, false, Encoding.UTF8))
                {
                    // Users are given read and write access on the new file; a failure here is
                    // ignored and writing continues.
                    SetPermissionForResource(fileName);
                    tw.WriteLine(Resource.SERVICE_DATA_LOGGING_HEADER);
                    tw.WriteLine("---------------------------------------------------------");
                    tw.WriteLine($"{Resource.PARAMETER},{Resource.LONG_LABEL},{Resource.VALUE}");
                    tw.WriteLine("---------------------------------------------------------");
                    foreach (DiagnosticLogParameter data in diagLogData)
                    {
                        // One line per logging parameter, its fields joined with commas as they
                        // are, without quoting.
                        tw.WriteLine($"{data.Code},{data.LongLabel},{data.Value}");
                    }

                    tw.WriteLine();
                    tw.WriteLine("---------------------------------------------------------");

                    tw.WriteLine();

                    tw.WriteLine(Resource.ERRORS_HEADER);
                    tw.WriteLine("---------------------------------------------------------");
                    tw.WriteLine($"{Resource.CODE},{Resource.LONG_LABEL},{Resource.DATE},{Resource.TIME}");

                    tw.WriteLine("---------------------------------------------------------");
                    // The error section follows a blank line, a dashed rule and another blank
                    // line, with its own header row.
                    foreach (ErrorData data in errorContextData)
                    {
                        tw.WriteLine($"{data.Code},{data.LongLabel},{data.OccuredDate},{data.OccuredTime}");
                    }

                    tw.WriteLine();
                    tw.Close();

                    result = true;
                }

            }
            catch (IOException)
            {
            }
            return result;
        }

        /// <summary>
        /// IWrite text format data
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="diagLogData">Diagnostic logging data</param>
        /// <param name="errorContextData">Diagnostic error Data</param>
        private bool WriteTextFile(string fileName, IList<DiagnosticLogParameter> diagLogData, IList<ErrorData> errorContextData)
        {
            bool result = false;
            try
            {
                // The file is overwritten, and any exception while writing makes the method return
                // false.
                using (TextWriter tw = new StreamWriter(fileName))
                {
                    SetPermissionForResource(fileName);
                    tw.WriteLine(Resource.SERVICE_DATA_LOGGING_HEADER);
                    tw.WriteLine("-----------------------------------------------------------------------------------------------------------------------------");
                    // The format widths pad the columns: -12 and -90 left-align in 12 and 90
                    // characters, and 12 right-aligns. With the "\n" inside the string plus
                    // WriteLine, every row is followed by a blank line.
                    string row = $"{Resource.PARAMETER,-12}{Resource.LONG_LABEL,-90}{Resource.VALUE,12}\n";
                    tw.WriteLine(row);
                    tw.WriteLine("-----------------------------------------------------------------------------------------------------------------------------");

                    // The logging section prints NOT_AVAILABLE when the list is null or empty,
                    // while the error section below has no such check.
                    if (diagLogData == null || diagLogData.Count == 0)
                    {
                        tw.WriteLine(Resource.NOT_AVAILABLE);
                    }
                    else
                    {
                        foreach (DiagnosticLogParameter data in diagLogData)
                        {
                            var logRow = $"{data.Code,-12}{data.LongLabel,-90}{data.Value,12}\n";
                            tw.WriteLine(logRow);
                        }
                    }
                    tw.WriteLine();
                    tw.WriteLine("_____________________________________________________________________________________________________________________________");
                    tw.WriteLine();

                    tw.WriteLine(Resource.ERRORS_HEADER);
                    tw.WriteLine("-----------------------------------------------------------------------------------------------------------------------------");
                    // The error table uses its own widths: code 12 left-aligned, label 75
                    // left-aligned, date 20 and time 12 right-aligned.
                    row = $"{Resource.CODE,-12}{Resource.LONG_LABEL,-75}{Resource.DATE,20}{Resource.TIME,12}\n";
                    tw.WriteLine(row);
                    tw.WriteLine("-----------------------------------------------------------------------------------------------------------------------------");
                    foreach (ErrorData data in errorContextData)
                    {
                        var logRow = $"{data.Code,-12}{data.LongLabel,-75}{data.OccuredDate,20}{data.OccuredTime,12}\n";
                        tw.WriteLine(logRow);
                    }
                    tw.WriteLine();
                    tw.Close();
                    result = true;
                }
            }
            catch (Exception)
            {
            }
            return result;
        }
        /// <summary>
        /// Method to set permission for the file passed as input
        /// </summary>
        /// <param name="filepath"> file path</param>
        private void SetPermissionForResource(string filepath)
        {
            // Allow rules for reading and writing are added for the "Users" group. Any failure is
            // swallowed, so an export never fails because of permissions set here.
            try
            {
                FileInfo dInfo = new FileInfo(filepath);
                FileSecurity fSecurity = dInfo.GetAccessControl();
                fSecurity.AddAccessRule(new FileSystemAccessRule("Users", FileSystemRights.ReadAndExecute, AccessControlType.Allow));
                fSecurity.AddAccessRule(new FileSystemAccessRule("Users", FileSystemRights.Write, AccessControlType.Allow));
                dInfo.SetAccessControl(fSecurity);
            }

            catch (Exception) { }
        }

    }
}
