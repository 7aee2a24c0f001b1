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

        /// <summary>The parameters recorded with the current fault, with their samples every 2 ms up to 20 ms.</summary>
        public List<CurrentFaultParameters> currentFaultParametersList { get; set; }

        /// <summary>One parameter recorded with the fault.</summary>
        public class FaultParameters
        {
            public string Code { get; set; }

            public string Label { get; set; }

            public string Value { get; set; }
        }
    
        /// <summary>One parameter recorded with the current fault, with the values sampled after it.</summary>
        public class CurrentFaultParameters : FaultParameters
        {
            public string Value2ms { get; set; }

            public string Value4ms { get; set; }

            public string Value6ms { get; set; }

            public string Value8ms { get; set; }

            public string Value10ms { get; set; }

            public string Value12ms { get; set; }

            public string Value14ms { get; set; }

            public string Value16ms { get; set; }

            public string Value18ms { get; set; }

            public string Value20ms { get; set; }
        }
    }
}
