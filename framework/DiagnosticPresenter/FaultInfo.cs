using System.Collections.Generic;

namespace DiagnosticPresenter
{
    /// <summary>A fault of the drive as the fault history shows it, with the parameters recorded when it occurred.</summary>
    public class FaultInfo
    {
        public string Id { get; set; }

        public string Code { get; set; }

        public string LongLabel { get; set; }

        public string TimeStamp { get; set; }

        public string ModuleId { get; set; }

        public string ProbableCauseForFault { get; set; }

        public string TroubleshootSection { get; set; }

        public List<FaultParameters> ParameterList { get; set; }

        /// <summary>One parameter recorded with the fault.</summary>
        public class FaultParameters
        {
            public string Code { get; set; }

            public string Label { get; set; }

            public string Value { get; set; }
        }
    }
}
