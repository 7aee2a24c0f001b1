using RENLAVO.SysDev.Architecture;

namespace KernelInterfaces
{
    /// <summary>The kernel's enumerations that the device services publish in the environment model.</summary>
    public static class KernelEnums
    {
        /// <summary>The connection status of a device, as the environment's ConnexionStatus holds it.</summary>
        public enum DeviceConnexionStatus : uint
        {
            Disconnected = EConnectionStatus.NotConnected,
            Connected = EConnectionStatus.Connected,
            Connecting = EConnectionStatus.Connecting
        }
    }
}
