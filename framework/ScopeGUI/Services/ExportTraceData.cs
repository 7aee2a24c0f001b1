using System.Collections.Generic;
using ScopeCommon;
using ScopeGUI.Architecture.ScopeModel;
using Syncfusion.XlsIO;

namespace ScopeGUI.Services
{
    /// <summary>
    /// Writes the traces in use to a spreadsheet: the domain, DTM and used devices on top, then
    /// for each trace two columns headed by its id and type, time against value.
    /// </summary>
    public static class ExportTraceData
    {
        public const int DtmIdRow = 2;
        public const int HeaderRow = 5;

        public static void WriteFile(string domainId, string dtmId, string usedDevices, List<TraceData> traces, string fileName)
        {
            using (ExcelEngine engine = new ExcelEngine())
            {
                IWorkbook workbook = engine.Excel.Workbooks.Create(1);
                IWorksheet sheet = workbook.Worksheets[0];
                sheet.Name = "Traces";
                sheet.Range[1, 1].Text = "Domain";
                sheet.Range[1, 2].Text = domainId;
                sheet.Range[DtmIdRow, 1].Text = "DtmId";
                sheet.Range[DtmIdRow, 2].Text = dtmId;
                sheet.Range[DtmIdRow + 1, 1].Text = "UsedDevices";
                sheet.Range[DtmIdRow + 1, 2].Text = usedDevices;
                int column = 1;
                foreach (TraceData trace in traces)
                {
                    if (trace.Type == TraceType.None)
                    {
                        continue;
                    }
                    sheet.Range[HeaderRow, column].Text = trace.Id;
                    sheet.Range[HeaderRow, column + 1].Text = trace.Type.ToString();
                    sheet.Range[HeaderRow + 1, column].Text = "Time";
                    sheet.Range[HeaderRow + 1, column + 1].Text = "Value";
                    sheet.Range[HeaderRow, column, HeaderRow + 1, column + 1].CellStyle.Font.Bold = true;
                    int row = HeaderRow + 2;
                    foreach (KeyValuePair<double, double> point in trace.TimeData.Count > 0 ? trace.TimeData : trace.Data)
                    {
                        sheet.Range[row, column].Number = point.Key;
                        sheet.Range[row++, column + 1].Number = point.Value;
                    }
                    column += 2;
                }
                workbook.SaveAs(fileName);
                workbook.Close();
            }
        }
    }
}
