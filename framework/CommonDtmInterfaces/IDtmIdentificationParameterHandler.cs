namespace CommonDtmInterfaces
{
    /// <summary>
    /// Updates the identification parameters of the device.
    /// </summary>
    public interface IDtmIdentificationParameterHandler : IHandler
    {
    }
}
