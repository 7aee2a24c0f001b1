/*
 * Collects the ids of the parameters in the DTM device's SecurityPolicyConfiguration. For
 * parameters of type CALSecurityPolicyParameters, it also assigns a slot chosen from the parameter
 * id. The list is built in InitializeHandler, or lazily on the first GetSecurityParameters call if
 * it is still null.
 */
using ArchitectureLayer.SecureCommunication;
using CommonParameterTemplates;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using System.Collections.Generic;

namespace AtsBasicParameterManager.ParameterValueHandlers
{
    /// <summary>
    /// Security Parameter Handler class.
    /// </summary>
    public class SecureParameterHandler : BaseHandler
    {
        /// <summary>
        /// Stays null until the security configuration is found.
        /// </summary>
        private List<string> _securityParamList;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="pmBrick">Parameter Manager Brick object.</param>
        public SecureParameterHandler(ParametersManagerBrick pmBrick)
            : base(pmBrick)
        {
        }

        /// <summary>
        /// Initializes the handler.
        /// </summary>
        public override void InitializeHandler()
        {
            InitializeSecurityParameters();
        }

        /// <summary>
        /// Gets the security parameter list.
        /// </summary>
        /// <returns>Security parameter list.</returns>
        public List<string> GetSecurityParameters()
        {
            // If the configuration is absent, the field stays null, so each call retries the
            // lookup and returns null.
            if (_securityParamList == null)
            {
                InitializeSecurityParameters();
            }

            return _securityParamList;
        }

        /// <summary>
        /// Initializes the security parameters.
        /// </summary>
        private void InitializeSecurityParameters()
        {
            var secConfig = this.GetDtmDeviceBrick()?.ParametersManager?.GetModel("DeviceParameters")
                ?.GetConfiguration("SecurityPolicyConfiguration");

            if (secConfig != null)
            {
                // A rebuild replaces the list rather than appending, so ids are not duplicated
                // across initializations.
                _securityParamList = new List<string>();
                foreach (var param in secConfig.GetParameters())
                {
                    if (param != null)
                    {
                        var secureParam = param as CALSecurityPolicyParameters;
                        if (secureParam != null)
                        {
                            // SecurityPolicyPrmOption maps to Option_Board and
                            // SecurityPolicyPrmMbSl maps to Mother_Board. Any other id gets
                            // Invalid.
                            switch (secureParam.Id)
                            {
                                case "SecurityPolicyPrmOption":
                                    secureParam.SlotId = SlotId.Option_Board;
                                    break;
                                case "SecurityPolicyPrmMbSl":
                                    secureParam.SlotId = SlotId.Mother_Board;
                                    break;
                                default:
                                    secureParam.SlotId = SlotId.Invalid;
                                    break;
                            }
                        }

                        // Every non-null parameter's id is added, whether or not it is a
                        // CALSecurityPolicyParameters.
                        _securityParamList.Add(param.Id);
                    }
                }
            }
        }

    }
}
