/*
 * Specializes the certificate manager service for this device package; the constructor only sets
 * the inherited DTM identifier and the private and public certificate file names.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.SysDev.System.SecureCommunication;
using System.Reflection;

namespace BriraTix.Common
{
    [DefaultService(true)]
    public class LanratraCertificateManagerService : CertificateManagerService
    {
        /// <summary>
        /// Lanratra constructor of service Certificate Manager
        /// </summary>
        public LanratraCertificateManagerService(ArchitectureLayer.Architecture.IArchitectureElement serviceOwner) : base(serviceOwner)
        {
            _dtmIdentifier = Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".", "") + "04F32922-A428-439D-A46C-55A59E8A1D54";
            _privateCertFileName = "DTM_sigprivkey.bcert";
            _publicCertFileName = "DTM_sigpubkey.bcert";
        }
    }
}
