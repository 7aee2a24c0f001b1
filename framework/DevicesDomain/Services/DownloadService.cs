using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace DevicesDomain.Services
{
    /// <summary>
    /// Download: the frame's DownloadRequest (DownloadArgs invokeId). The system's download
    /// ("DownloadSystem") starts with the protocol locked, and its end is told to the technological
    /// layer as OnDownloadFinished (DownloadFinished invokeId success). Answers DownloadRet started.
    /// </summary>
    [DefaultService(true)]
    public class DownloadService : SynchronousService, IAsynchronousServiceLauncher
    {
        private readonly SystemDeviceBrick device;
        private string invokeId;

        public DownloadService(SystemDeviceBrick serviceOwner)
            : base("Download", serviceOwner)
        {
            device = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            invokeId = ServiceBuffers.ReadAttribute(arguments, "DownloadArgs", "invokeId");
            bool started = device.ProtocolsManager != null && device.AsynchronousServiceExists("DownloadSystem") && device.ProtocolsManager.LockProtocol();
            if (started)
            {
                device.ProtocolsManager.SetTimeoutFlag(false);
                device.ChangeUserActionsStateDuringTransfer(true);
                started = device.ExecuteAsynchronousDeviceService("DownloadSystem", this);
                if (!started)
                {
                    device.ChangeUserActionsStateDuringTransfer(false);
                    device.ProtocolsManager.ReleaseProtocolLock();
                }
            }
            return new object[] { ServiceBuffers.Write("DownloadRet", null, "started", started ? "true" : "false") };
        }

        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner owner, object[] result)
        {
            bool success = result != null && result.Length > 0 && result[0] is bool && (bool)result[0];
            device.ProtocolsManager.ReleaseProtocolLock();
            device.ChangeUserActionsStateDuringTransfer(false);
            kernel.ServicesManager.NotifyEvent("OnDownloadFinished", ServiceBuffers.Write("DownloadFinished", null, "invokeId", invokeId, "success", success ? "true" : "false"));
        }
    }
}
