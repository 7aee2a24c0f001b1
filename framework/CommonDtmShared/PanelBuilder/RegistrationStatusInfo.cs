namespace CommonDtmShared.PanelBuilder
{
    /// <summary>
    /// The registration state of an APM drive that a business presenter sends to its screen
    /// ("SET_REGISTRATION_STATUS"): whether the screen shows it, the drive's status and the
    /// registered four-digit code.
    /// </summary>
    public class RegistrationStatusInfo
    {
        public bool ShowRegistraionStatus { get; set; }
        public DeviceStatusDrive DeviceStatus { get; set; }
        public string Unique4DigitCode { get; set; }
    }
}
