using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;

namespace DevicesDomain.Services
{
    /// <summary>
    /// GetFunctions: GetFunctionsRet holding the functions provider's ProvidedFunctions for the
    /// operation phase of GetFunctionsArgs (every function when it names none).
    /// </summary>
    [DefaultService(true)]
    public class GetFunctionsService : SynchronousService
    {
        private readonly DeviceServicesBrick device;

        public GetFunctionsService(DeviceServicesBrick serviceOwner)
            : base("GetFunctions", serviceOwner)
        {
            device = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            string operationPhase = ServiceBuffers.ReadAttribute(arguments, "GetFunctionsArgs", "operationPhase");
            string functions = device.functionsProvider.GetFunctionsList(operationPhase);
            return new object[] { ServiceBuffers.Write("GetFunctionsRet", functions) };
        }
    }
}
