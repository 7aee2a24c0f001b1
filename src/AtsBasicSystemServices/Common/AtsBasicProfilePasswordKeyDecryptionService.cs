using System.Reflection;
using CommonDtmServices.CyberSecurity;
using RENLAVO.SysDev.Architecture;

namespace AtsBasicSystemServices.Common
{
    /// <summary>
    /// Get the encrypted password and its secure symmetric key services.
    /// </summary>
    public class AtsBasicProfilePasswordKeyDecryptionService : ProfilePasswordKeyDecryptionService
    {
        /// <summary>
        /// The DTM unique identifier version of the module.
        /// </summary>
        private const string Identifier = "9536E1BE-216A-4BF9-96B2-730A4DBE29F5";

        /// <summary>
        /// Initializes a new instance of the <see cref="AtsBasicProfilePasswordKeyDecryptionService" /> class.
        /// </summary>
        /// <param name="serviceOwner">Service owner.</param>
        public AtsBasicProfilePasswordKeyDecryptionService(IDeviceBrick serviceOwner)
            : base(serviceOwner)
        {
            // Built like the module identity in the certificate service, so both derive the same
            // identifier for a given assembly version.
            this.DtmIdentifier = Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".", string.Empty) +
                             Identifier;
        }
    }
}
