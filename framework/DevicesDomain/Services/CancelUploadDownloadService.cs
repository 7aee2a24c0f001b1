using System.Linq;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace DevicesDomain.Services
{
    /// <summary>
    /// CancelUploadDownload: stops the system's upload or download that runs; answers
    /// CancelUploadDownloadRet cancelled, false when none runs.
    /// </summary>
    [DefaultService(true)]
    public class CancelUploadDownloadService : SynchronousService
    {
        private static readonly string[] TransferServices = { "UploadServiceAsync", "UploadSystem", "DownloadSystem" };

        public CancelUploadDownloadService(SystemDeviceBrick serviceOwner)
            : base("CancelUploadDownload", serviceOwner)
        {
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            string[] running = TransferServices.Where(kernel.ServicesManager.IsRunning).ToArray();
            foreach (string serviceId in running)
            {
                kernel.ServicesManager.Stop(serviceId);
            }
            return new object[] { ServiceBuffers.Write("CancelUploadDownloadRet", null, "cancelled", running.Length > 0 ? "true" : "false") };
        }
    }
}
