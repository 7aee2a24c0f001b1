/*
 * Specializes SecurityEncoderBase for the advanced slot by overriding two properties, a fixed
 * policy parameter path and the Advanced slot id.
 */
#region Include directives

using SecurityFileEncoder.SecurityPolicyFileEncoder;

#endregion

namespace AdvancedSecurityPolicyFileEncoder
{
    public class AdvancedSecurityPolicyFileEncoder: SecurityEncoderBase
    {
        protected override string SecurityPolicyParameterPath
        {
            // The same constant string comes back on every read, made of '|'-separated segments.
            get { return "MDL#DeviceParameters|CFG#SecurityPolicyConfiguration|PRM#SecurityPolicyPrmDpac"; }
        }

        protected override ArchitectureLayer.SecureCommunication.SlotId SlotId
        {
            get { return ArchitectureLayer.SecureCommunication.SlotId.Advanced; }
        }
    }
}
