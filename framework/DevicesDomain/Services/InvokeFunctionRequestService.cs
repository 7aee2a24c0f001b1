using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;

namespace DevicesDomain.Services
{
    /// <summary>
    /// InvokeFunctionRequest: runs the service of the function of InvokeFunctionArgs (its DTM
    /// function id) when the function is listed and enabled in the operation phase, and answers
    /// InvokeFunctionRequestRet started. A FunctionFinished event (FunctionFinishedArgs functionId,
    /// success) follows once the service ended: at once for a synchronous one, at the end of its
    /// run for an asynchronous one, which failed when its run gave no result or a first result false.
    /// </summary>
    [DefaultService(true)]
    public class InvokeFunctionRequestService : SynchronousService, IAsynchronousServiceLauncher
    {
        private readonly DeviceServicesBrick device;
        private readonly Dictionary<string, string> runningFunctions = new Dictionary<string, string>();

        public InvokeFunctionRequestService(DeviceServicesBrick serviceOwner)
            : base("InvokeFunctionRequest", serviceOwner)
        {
            device = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            string functionId = ServiceBuffers.ReadAttribute(arguments, "InvokeFunctionArgs", "functionId");
            string operationPhase = ServiceBuffers.ReadAttribute(arguments, "InvokeFunctionArgs", "operationPhase");
            XmlDocument functions = new XmlDocument();
            functions.LoadXml(device.functionsProvider.GetFunctionsList(operationPhase));
            XmlElement function = functions.GetElementsByTagName("Function").Cast<XmlElement>().FirstOrDefault(f => f.GetAttribute("functionId") == functionId);
            bool enabled;
            bool started = false;
            if (function != null && bool.TryParse((function["Status"]?.GetAttribute("enabled")), out enabled) && enabled)
            {
                string serviceId = device.functionsProvider.GetFunctionService(int.Parse(functionId, CultureInfo.InvariantCulture));
                bool asynchronous = kernel.ServicesManager.AsynchronousServiceRegistered(serviceId);
                lock (runningFunctions)
                {
                    runningFunctions[serviceId] = functionId;
                }
                started = device.functionsProvider.ExecuteFunctionId(function.GetAttribute("name"), this);
                if (!started)
                {
                    lock (runningFunctions)
                    {
                        runningFunctions.Remove(serviceId);
                    }
                }
                else if (!asynchronous)
                {
                    NotifyFunctionFinished(serviceId, true);
                }
            }
            return new object[] { ServiceBuffers.Write("InvokeFunctionRequestRet", null, "started", started ? "true" : "false") };
        }

        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
        {
            NotifyFunctionFinished(serviceId, result != null && (result.Length == 0 || !false.Equals(result[0])));
        }

        private void NotifyFunctionFinished(string serviceId, bool success)
        {
            string functionId;
            lock (runningFunctions)
            {
                if (!runningFunctions.TryGetValue(serviceId, out functionId))
                {
                    return;
                }
                runningFunctions.Remove(serviceId);
            }
            kernel.ServicesManager.NotifyEvent("FunctionFinished", ServiceBuffers.Write("FunctionFinishedArgs", null, "functionId", functionId, "success", success ? "true" : "false"));
        }
    }
}
