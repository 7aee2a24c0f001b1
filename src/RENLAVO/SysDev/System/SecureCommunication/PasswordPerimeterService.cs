/*
 * Reports the minimum password length as a PasswordPerimeter. DoExecute asks the internal
 * "SecureConnectManagerService" for the secure user policy through GetCredentialRules and uses its
 * MinimumLength, falling back to a fixed default.
 */
using RENLAVO.SysDev.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.System.SecureCommunication;
using Tools.CyberSecurity;

namespace RENLAVO.SysDev.System.SecureCommunication
{
	public class PasswordPerimeterService : SynchronousService
	{
		private const string ServiceId = "PasswordPerimeterService";

		public PasswordPerimeterService(IServiceOwner serviceOwner)
		: base(ServiceId, serviceOwner)
		{
		}
		protected override object[] DoExecute(params object[] arguments)
		{
            // The default of 8 is kept when no policy comes back or fetching it throws; a policy
            // with MinimumLength 12 gives a perimeter of 12.
            var passwordLenght = 8;
            try
            {
                // Get credential rules
                var credRules = GetCredentialRules();
                if (credRules != null)
                {
                    passwordLenght = credRules.MinimumLength;
                }
            }
            catch (global::System.Exception)
            {
            }

			return new object[] { new PasswordPerimeter(passwordLenght) };
		}

        /// <summary>
        /// Gets credential rules.
        /// </summary>
        /// <returns>Credential rules</returns>
        private Tools.CyberSecurity.CredentialRules GetCredentialRules()
        {
            Tools.CyberSecurity.CredentialRules credentialRules = null;

            // The first result element must be a CredentialRules object; no result, an empty array
            // or another type gives null.
            object[] result = kernel.ServicesManager.ExecuteInternalService(
                "SecureConnectManagerService",
                new object[] { "GetSecureUserPolicy" });

            if (result != null && result.Length > 0)
            {
                var data = result[0];
                var userPolicy = data as Tools.CyberSecurity.CredentialRules;

                if (userPolicy != null)
                {
                    credentialRules = userPolicy;
                }
            }

            return credentialRules;
        }
	}
}
