namespace CommonDtmInterfaces.Handlers
{
    /// <summary>
    /// Handles the communication of the device over its serial port.
    /// </summary>
    public interface IDtmSerialPortCommunicationHandler : IHandler
    {
    }
}
