/*
 * Points the inherited admin-tab password-policy handling at one fixed security-policy parameter
 * path, returned by the overridden SecurityPolicyParameterPath property.
 */
using CommonDtmPresenter.AdminTab;
namespace AtsBasicDrivePanelPresenters
{
    public class AtsBasicAdminTabPasswordPolicyManagement : AdminTabPasswordPolicyManagement
    {
        protected override string SecurityPolicyParameterPath
        {
            get { return PasswordSecurityPolicyPath; }
        }

        private const string PasswordSecurityPolicyPath =
            "MDL#DeviceParameters|CFG#SecurityPolicyConfiguration|PRM#SecurityPolicyPrmMbSl";
    }
}
