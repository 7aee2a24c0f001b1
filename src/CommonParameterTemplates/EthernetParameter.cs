using ArchitectureLayer.Architecture;
using ParametersManager.Descriptors.Parameters;
using ParametersManager.Valorizations.Parameters;

namespace CommonParameterTemplates
{
    /// <summary>
    /// Template for an Ethernet setting (address, mask, gateway, mode): its attributes, "Value"
    /// among them, come from the model file's descriptor.
    /// </summary>
    public class EthernetParameter : CustomEthernetParameter
    {
        public EthernetParameter(IParameterDescriptor parameterDescriptor, IKernel kernel)
            : base(parameterDescriptor, kernel)
        {
        }
    }
}
