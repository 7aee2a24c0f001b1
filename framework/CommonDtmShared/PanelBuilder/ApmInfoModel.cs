namespace CommonDtmShared.PanelBuilder
{
    /// <summary>The registration record of an APM drive, as read from and written to Registration.txt.</summary>
    public class ApmInfoModel
    {
        public ApmRegistrationInfo RegistrationInfo { get; set; } = new ApmRegistrationInfo();
    }
}
