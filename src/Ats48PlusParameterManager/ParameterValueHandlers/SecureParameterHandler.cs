/*
 * Collects the ids of every parameter in the DTM device's SecurityPolicyConfiguration. On the way,
 * each CALSecurityPolicyParameters instance is tagged with its slot. The list is built in
 * InitializeHandler, and GetSecurityParameters builds it on demand while it is still null.
 */
using System.Collections.Generic;
using ArchitectureLayer.SecureCommunication;
using CommonParameterTemplates;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using IModel = ParametersManager.Valorizations.Model.IModel;

namespace Ats48PlusParameterManager.ParameterValueHandlers
{
    public class SecureParameterHandler :  BaseHandler
    {
        private List<string> _securityParamList = null;
        public SecureParameterHandler(ParametersManagerBrick pmBrick) : base(pmBrick) { }

        public override void InitializeHandler()
        {
            InitializeSecurityParameters();
        }
        public List<string> GetSecurityParameters()
        {
            // When the configuration is missing, the list stays null and is returned as null, and
            // each call tries again.
            if ( _securityParamList == null ) InitializeSecurityParameters();
            return _securityParamList;
        }

        private void InitializeSecurityParameters()
        {
            var currConfig = GetDtmDeviceBrick()?.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration("SecurityPolicyConfiguration");
            if (currConfig != null)
            {
                // A fresh list is created on each run, so reinitialising replaces the ids instead
                // of appending duplicates.
                _securityParamList = new List<string>();
                foreach(var param in currConfig.GetParameters())
                {
                    if(param != null)
                    { 
                        if(param is CALSecurityPolicyParameters t)
                        {
                            // The slot follows the id: the option-board id and the Modbus serial
                            // id get their own slots, and every other id gets NotDefined.
                            switch(t.Id)
                            {
                                case "SecurityPolicyPrmOption":
                                    t.SlotId = SlotId.OptionBoard;
                                    break;
                                case "SecurityPolicyPrmMbSl":
                                    t.SlotId = SlotId.Modbus;
                                    break;
                                default:
                                    t.SlotId = SlotId.NotDefined;
                                    break;
                            }
                        }
                        // Every non-null parameter's id is listed, whether or not it is a security
                        // policy parameter.
                        _securityParamList.Add(param.Id);
                    }
                }
            }
        }
    }
}
