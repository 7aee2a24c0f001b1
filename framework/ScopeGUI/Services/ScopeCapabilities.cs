namespace ScopeGUI.Services
{
    /// <summary>What the device's slow or fast scope supports.</summary>
    public class ScopeCapabilities
    {
        public bool ScopeTypeSupported { get; set; }

        public bool CaptureDataSupported { get; set; }

        public bool ForceTriggerSupported { get; set; }

        public bool TriggerDisableSupported { get; set; }

        public bool RemainingTimeSupported { get; set; }

        public bool PerformanceCursorSupported { get; set; }
    }
}
