namespace CommonDtmShared.FactorySettings
{
    /// <summary>What a factory settings customisation achieved on the drive and in the project.</summary>
    public class FactorySettingCustomizationServiceResult
    {
        public bool SuccessfulOnline { get; set; }

        public bool SuccessfulOffline { get; set; }
    }
}
