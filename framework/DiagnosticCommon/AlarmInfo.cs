namespace DiagnosticCommon
{
    /// <summary>An alarm of the drive as the diagnostic panels show it: its id, code, label and when it occurred.</summary>
    public class AlarmInfo
    {
        public string Id { get; set; }

        public string Code { get; set; }

        public string LongLabel { get; set; }

        public string Date { get; set; }

        public string TimeStamp { get; set; }

        public string ProbableCauseForAlarm { get; set; }

        /// <summary>Where the remedy of the alarm is told.</summary>
        public string TroubleshootSection { get; set; }
    }
}
