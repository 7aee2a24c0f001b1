namespace ScopeGUI.Architecture.ScopeModel
{
    /// <summary>How a scope samples: duration and rate, or one of the device's preset rates.</summary>
    public class SamplingData
    {
        public double Duration { get; set; }

        public double Rate { get; set; }

        public string PresetRate { get; set; }
    }
}
