using SecurityFileEncoder.SecurityPolicyFileEncoder;
using ArchitectureLayer.SecureCommunication;
using ParametersManager.Valorizations.Parameters;
using CommonParameterTemplates;

namespace SecurityFileEncoder.SecurityPolicyFileEncoderForProfinetV2
{
    /// <summary>
    /// Parameters encoder for Security Policy file specific for Profinet V2
    /// </summary>
    public class SecurityPolicyFileEncoderForProfinetV2 : SecurityEncoderBase
    {
        /// <summary>
        /// Security Policy SecurityLevel Parameter Manager Absolute Path
        /// </summary>
        protected override string SecurityPolicyParameterPath => "MDL#DeviceParameters|CFG#SecurityPolicyConfiguration|PRM#SecurityPolicyPrmOption";

        /// <summary>
        /// Slot Id
        /// </summary>
        protected override SlotId SlotId => SlotId.SecurityPolicy;

        /// <summary>
        /// Get Security Policy CAL Parameter
        /// </summary>
        /// <returns>Security Policy CAL Parameter</returns>
        protected override CALSecurityPolicyParameters GetSecurityPolicyCustomParameter()
        {
            var parameter = base.GetSecurityPolicyCustomParameter();
            // Only a history of exactly 5 is rewritten to 1; every other value passes through
            // unchanged.
            if (parameter.PasswordHistory == 5)
            {
                // The value goes in through the attribute setter as the string "1", so the typed
                // PasswordHistory property is not assigned directly.
                parameter.SetAttributeValue("PasswordHistory", 1.ToString());
            }
            // Runs even when PasswordHistory was not 5, so changes staged by the base
            // implementation are applied as well.
            parameter.ApplyAttributeChanges();
            return parameter;
        }
    }
}
