/*
 * Profile password key decryption service whose constructor only sets the inherited DtmIdentifier,
 * built as the assembly version without dots followed by the same fixed GUID the certificate
 * manager uses.
 */
using CommonDtmServices.CyberSecurity;
using RENLAVO.SysDev.Architecture;
using System.Reflection;

namespace BriraTix.Common
{
    public class LanratraMVProfilePasswordKeyDecryptionService : ProfilePasswordKeyDecryptionService
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceOwner">device that owns this service</param>
        public LanratraMVProfilePasswordKeyDecryptionService(IDeviceBrick serviceOwner)
            : base(serviceOwner)
        {
            DtmIdentifier = Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".", "") + "04F32922-A428-439D-A46C-55A59E8A1D54";
        }
    }
}
