using CommonDtmPresenter.AdminTab;
using CommonParameterTemplates;

namespace Ats48PlusDrivePanelPresenters.AdminOptions
{
    /// <summary>
    /// Represents a class that manages password policy in the admin tab.
    /// </summary>
    public class PasswordPolicyBusinessPresenter : AdminTabPasswordPolicyManagement
    {
        /// <summary>
        /// Retrieves the security channel state.
        /// </summary>
        /// <returns>True if the security channel is active; otherwise, false.</returns>
        protected override bool GetSecurityChannelState()
        {
            // True when any channel's policy has security enabled; an empty list gives false.
            bool isSecurityChannelActive = false;
            foreach (CALSecurityPolicyParameters securityPolicyParameter in this.securityPolicyParametersList)
            {
                if (securityPolicyParameter.SecurityEnabled)
                {
                    isSecurityChannelActive = true;
                    break;
                }
            }
            return isSecurityChannelActive;
        }
    }
}
