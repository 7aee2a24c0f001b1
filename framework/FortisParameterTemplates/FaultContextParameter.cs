using ArchitectureLayer.Architecture;
using CommonParameterTemplates;
using ParametersManager.Descriptors.Parameters;

namespace FortisParameterTemplates
{
    /// <summary>
    /// A parameter of the drive's fault context: besides its value, the values it took at each
    /// 2 ms cycle before the fault, up to 20 ms, as they are displayed.
    /// </summary>
    public class FaultContextParameter : DeviceParameter
    {
        public FaultContextParameter(IParameterDescriptor parameterDescriptor, IKernel kernel)
            : base(parameterDescriptor, kernel)
        {
        }

        public string DisplayedVaue2ms { get; set; }

        public string DisplayedVaue4ms { get; set; }

        public string DisplayedVaue6ms { get; set; }

        public string DisplayedVaue8ms { get; set; }

        public string DisplayedVaue10ms { get; set; }

        public string DisplayedVaue12ms { get; set; }

        public string DisplayedVaue14ms { get; set; }

        public string DisplayedVaue16ms { get; set; }

        public string DisplayedVaue18ms { get; set; }

        public string DisplayedVaue20ms { get; set; }
    }
}
