/*
 * Sets the DPAC-specific security policy parameter path for the inherited option-module password
 * access management presenter.
 */
using CommonDtmPresenter.Ethernet.Settings;

namespace FortisSketchViewBusiness.ParameterList
{
    public class DpacModulePwdAccessManagementPresenter : OptionModulePwdAccessManagementPresenter
    {
        #region Properties

        protected override string SecurityPolicyParameterPath => "MDL#DeviceParameters|CFG#SecurityPolicyConfiguration|PRM#SecurityPolicyPrmDpac";

        #endregion
    }

}
