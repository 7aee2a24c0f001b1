namespace CommonDtmInterfaces
{
    /// <summary>
    /// Enables or disables a list of the DTM's functions as the application states change.
    /// </summary>
    public interface IDeviceFunctionHandler : IHandler
    {
    }
}
