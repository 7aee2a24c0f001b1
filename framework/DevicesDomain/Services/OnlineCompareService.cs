using System.Linq;
using System.Threading;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;

namespace DevicesDomain.Services
{
    /// <summary>
    /// OnlineCompare: the frame's Compare while the DTM is online. 023's online compare
    /// ("OnlineRefreshCompareService") reads the drive's configuration in the use case "OnlineCompare",
    /// which marks each drive parameter whose value on the drive differs (IsDifferentFromValue); this
    /// waits for it and answers OnlineCompareResult: CompareResult result "different" or "identical",
    /// or CommunicationError errorType "notConnected" when the DTM is not synchronized with its drive.
    /// </summary>
    [DefaultService(true)]
    public class OnlineCompareService : SynchronousService, IAsynchronousServiceLauncher
    {
        private const string SynchronizedPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
        private readonly SystemDeviceBrick device;
        private readonly ManualResetEvent finished = new ManualResetEvent(false);

        public OnlineCompareService(SystemDeviceBrick serviceOwner)
            : base("OnlineCompare", serviceOwner)
        {
            device = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            finished.Reset();
            bool compared = device.ProtocolsManager?.GetActiveProtocol() != null
                && device.ExtraDataParametersManager.GetAttribute(SynchronizedPath)?.AsString() == "YES"
                && device.ExecuteAsynchronousDeviceService("OnlineRefreshCompareService", this)
                && finished.WaitOne();
            string result = !compared ? "<CommunicationError errorType=\"notConnected\"/>"
                : "<CompareResult result=\"" + (device.SubDevices.Values.Any(IsDifferent) ? "different" : "identical") + "\"/>";
            return new object[] { "<OnlineCompareResult>" + result + "</OnlineCompareResult>" };
        }

        /// <summary>Whether a parameter of the drive's RAM configuration is marked different from the drive.</summary>
        private static bool IsDifferent(IDeviceBrick drive)
        {
            var ram = drive.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration("RAM");
            return ram != null && ram.GetParameters().Any(parameter => (parameter.GetAttribute("IsDifferentFromValue") as IAttribute)?.AsBoolean() == true);
        }

        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner owner, object[] result)
        {
            finished.Set();
        }
    }
}
