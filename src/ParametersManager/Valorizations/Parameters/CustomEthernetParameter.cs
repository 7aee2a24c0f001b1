namespace ParametersManager.Valorizations.Parameters
{
    using ArchitectureLayer.Architecture;
    using ParametersManager.Descriptors.Parameters;

    /// <summary>
    /// A custom parameter holding an Ethernet setting (address, mask, gateway, mode), whose "Value"
    /// the parameter grids follow.
    /// </summary>
    public class CustomEthernetParameter : CustomParameter
    {
        public CustomEthernetParameter(IParameterDescriptor parameterDescriptor, IKernel kernel)
            : base(parameterDescriptor, kernel)
        {
        }
    }
}
