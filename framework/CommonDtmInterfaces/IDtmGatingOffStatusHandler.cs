namespace CommonDtmInterfaces
{
    /// <summary>
    /// Follows whether gating off is activated on the device.
    /// </summary>
    public interface IDtmGatingOffStatusHandler : IHandler
    {
        bool GatingOffActivated { get; }
    }
}
