namespace ATVK2ServicesCommon.PumpProtection
{
    /// <summary>A pump protection parameter shown on the pump protection page: its code and its value.</summary>
    public class PumpProtectionInfo
    {
        public string ParameterCode { get; set; }

        public string Value { get; set; }
    }
}
