using ParametersManager.Valorizations.Files;

namespace SecurityFileEncoder.SecurityPolicyFileEncoder
{
    /// <summary>
    /// Supplies the parameter path; the file layout and parsing come from SecurityEncoderBase.
    /// </summary>
    public class SecurityPolicyFileEncoder : SecurityEncoderBase
    {
        /// <summary>
        /// A default parameter Path to get the customparameter.
        /// </summary>
        protected override string SecurityPolicyParameterPath
        {
            // Must resolve to a CALSecurityPolicyParameters element, or encoding falls back to the
            // template.
            get { return "MDL#DeviceParameters|CFG#SecurityPolicyConfiguration|PRM#SecurityPolicyPrm"; }
        }
    }
}
