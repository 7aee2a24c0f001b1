/*
 * Maps the tab name given as the first argument to the panel service IDs to show on it: one
 * Ethernet panel for the protocol management tab and one for user management.
 */
using ArchitectureLayer.Architecture;
using CommonDtmServices.AdminTab;
using System;
using System.Collections.Generic;

namespace Ats48PlusSecurityServices.ProtocolManagement
{
    public class GetEthernetProtocolPanels : GetProtocolManagementPanelService
    {
        public GetEthernetProtocolPanels(IArchitectureElement serviceOwner) : base(serviceOwner)
        {
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            var servicesId = new List<string>();

            try
            {
                // Any other name leaves the list empty; so does a missing or null first argument,
                // because the thrown exception is caught. Either way the result is still a
                // one-element array.
                switch (arguments[0].ToString())
                {
                    case "AdminProtocolManagement":
                        servicesId.Add("EthernetProtocolManagementPanel");
                        break;

                    case "UserManagement":
                        servicesId.Add("EthernetChannelManagementPanel");
                        break;
                }
            }
            catch (Exception)
            { }
            return new object[] { servicesId };
        }
    }
}
