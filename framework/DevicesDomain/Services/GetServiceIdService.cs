using System.Globalization;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;

namespace DevicesDomain.Services
{
    /// <summary>
    /// GetServiceId: GetServiceIdRet with the id of the service that runs the function of
    /// GetServiceIdArgs functionId (its DTM function id); no serviceId for an unknown function.
    /// </summary>
    [DefaultService(true)]
    public class GetServiceIdService : SynchronousService
    {
        private readonly DeviceServicesBrick device;

        public GetServiceIdService(DeviceServicesBrick serviceOwner)
            : base("GetServiceId", serviceOwner)
        {
            device = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            int functionId;
            string serviceId = null;
            if (int.TryParse(ServiceBuffers.ReadAttribute(arguments, "GetServiceIdArgs", "functionId"), NumberStyles.Integer, CultureInfo.InvariantCulture, out functionId))
            {
                serviceId = device.functionsProvider.GetFunctionService(functionId);
            }
            return new object[] { ServiceBuffers.Write("GetServiceIdRet", null, "serviceId", serviceId) };
        }
    }
}
