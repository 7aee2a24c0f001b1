/*
 * Collects the ids of every parameter in SecurityPolicyConfiguration, and assigns each
 * security-policy parameter its communication slot on the way. InitializeHandler builds the list,
 * and GetSecurityParameters builds it on first request if it is still null. Without that
 * configuration, the list stays null.
 */
using System.Collections.Generic;
using ParametersManager.Architecture;

namespace AtsOptimumParameterManager.ParameterValueHandlers
{
    public class SecureParameterHandler : BaseHandler
    {
        private List<string> _securityParamList;

        public SecureParameterHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
        }

        public override void InitializeHandler()
        {
            InitializeSecurityParameters();
        }

        public List<string> GetSecurityParameters()
        {
            if (_securityParamList == null)
            {
                InitializeSecurityParameters();
            }

            return _securityParamList;
        }

        private void InitializeSecurityParameters()
        {
            var config = (GetDtmDeviceBrick()?.ParametersManager?.GetModel("DeviceParameters")
                ?.GetConfiguration("SecurityPolicyConfiguration"));
            if (config != null)
            {
                // Each call starts a new list, so calling InitializeHandler again rebuilds it
                // rather than appending to it.
                _securityParamList = new List<string>();

                foreach (var item in config.GetParameters())
                {
                    if (item is CommonParameterTemplates.CALSecurityPolicyParameters securityPolicyParam)
                    {
                        // Any id other than the two named cases falls through to MBPORT0.
                        switch (securityPolicyParam.Id)
                        {
                            case "SecurityPolicyPrmMbSl":
                                securityPolicyParam.SlotId = ArchitectureLayer.SecureCommunication.SlotId.MBAPPORT;
                                break;
                            case "SecurityPolicyPrmEmb":
                                securityPolicyParam.SlotId = ArchitectureLayer.SecureCommunication.SlotId.MBPORT3;
                                break;
                            default:
                                securityPolicyParam.SlotId = ArchitectureLayer.SecureCommunication.SlotId.MBPORT0;
                                break;
                        }
                    }

                    // Every parameter's id is added, including those that are not
                    // CALSecurityPolicyParameters and so get no slot.
                    _securityParamList?.Add(item.Id);
                }
            }
        }
    }
}
