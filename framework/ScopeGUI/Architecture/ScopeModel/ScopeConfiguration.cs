using System;
using System.Collections.Generic;
using System.Linq;
using ScopeCommon;
using ScopeGUI.Services;
using Syncfusion.XlsIO;

namespace ScopeGUI.Architecture.ScopeModel
{
    /// <summary>
    /// The scope's state for one device: a slow and a fast scope of the same channel count, one
    /// channel link per channel with its traces, and the trigger choices the device offers.
    /// </summary>
    public class ScopeConfiguration : IScopeConfiguration
    {
        public ScopeConfiguration(string dtmId, string usedDevices, int channelCount, int tracesPerChannel, string[] standardConditionIds, string[] expertConditionIds)
        {
            DtmId = dtmId;
            UsedDevices = usedDevices;
            SlowScope = new Scope(channelCount, standardConditionIds, expertConditionIds);
            FastScope = new Scope(channelCount, standardConditionIds, expertConditionIds);
            for (int channel = 1; channel <= channelCount; channel++)
            {
                ChannelData link = new ChannelData("Channel" + channel);
                for (int trace = 1; trace <= tracesPerChannel; trace++)
                {
                    link.Traces.Add(new TraceData(link.Id + "Trace" + trace, this));
                }
                ChannelLinkList.Add(link);
                TraceDataList.AddRange(link.Traces);
            }
        }

        public string DtmId { get; }

        public string UsedDevices { get; set; }

        public ScopeType ActiveScopeType { get; set; } = ScopeType.Slow;

        public Scope ActiveScope
        {
            get { return ActiveScopeType == ScopeType.Fast ? FastScope : SlowScope; }
        }

        public Scope SlowScope { get; }

        public Scope FastScope { get; }

        public TraceDisplayType ActiveDisplayType { get; set; } = TraceDisplayType.Time;

        public FftSettings FftSetting { get; set; } = new FftSettings(null);

        public bool KeepTrace { get; set; }

        public List<ChannelData> ChannelLinkList { get; } = new List<ChannelData>();

        public List<TraceData> TraceDataList { get; } = new List<TraceData>();

        public List<EnumDataObject> FmkTriggerModeList { get; } = new List<EnumDataObject>();

        public List<EnumDataObject> FmkTriggerConditionTypeList { get; } = new List<EnumDataObject>();

        public List<EnumDataObject> FmkTriggerMultiConditionLinksList { get; } = new List<EnumDataObject>();

        /// <summary>
        /// Loads the traces of a file ExportTraceData wrote into the traces of the same ids, as
        /// imported traces. A file of another device loads nothing and gives false.
        /// </summary>
        public bool ImportTrace(string fileName)
        {
            using (ExcelEngine engine = new ExcelEngine())
            {
                IWorksheet sheet = engine.Excel.Workbooks.Open(fileName).Worksheets[0];
                if (sheet.Range[ExportTraceData.DtmIdRow, 2].Text != DtmId)
                {
                    return false;
                }
                int lastRow = sheet.UsedRange.LastRow;
                for (int column = 1; !string.IsNullOrEmpty(sheet.Range[ExportTraceData.HeaderRow, column].Text); column += 2)
                {
                    TraceData trace = TraceDataList.FirstOrDefault(t => t.Id == sheet.Range[ExportTraceData.HeaderRow, column].Text);
                    if (trace == null)
                    {
                        throw new InvalidScopeConfigFileException();
                    }
                    trace.TimeData = new Dictionary<double, double>();
                    for (int row = ExportTraceData.HeaderRow + 2; row <= lastRow && !string.IsNullOrEmpty(sheet.Range[row, column].Text); row++)
                    {
                        trace.TimeData[sheet.Range[row, column].Number] = sheet.Range[row, column + 1].Number;
                    }
                    trace.Data = new Dictionary<double, double>(trace.TimeData);
                    trace.Type = TraceType.Imported;
                }
                return true;
            }
        }

        /// <summary>Points each channel's next recording past the traces it holds, so kept traces are not overwritten.</summary>
        public void ReconfigureKeepTrace()
        {
            foreach (ChannelData channel in ChannelLinkList)
            {
                channel.ActiveTrace = Math.Min(channel.Traces.Count(t => t.Type != TraceType.None), channel.Traces.Count - 1);
            }
        }

        /// <summary>Points each channel's next recording at its first trace.</summary>
        public void ResetNextActiveTrace()
        {
            foreach (ChannelData channel in ChannelLinkList)
            {
                channel.ActiveTrace = 0;
            }
        }
    }
}
