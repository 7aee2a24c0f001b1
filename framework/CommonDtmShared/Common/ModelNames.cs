namespace CommonDtmShared.Common
{
    /// <summary>The ids of the models a device's parameters manager holds.</summary>
    public static class ModelNames
    {
        public const string DeviceParametersModelName = "DeviceParameters";
    }
}
