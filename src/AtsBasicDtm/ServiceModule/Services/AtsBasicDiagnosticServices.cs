/*
 * Shows and activates the services tab when tab pages are activated, and keeps an applicative
 * "service authenticate" state attribute in step with it. ActivateTabPages finds the parameter
 * model brick for the kernel's domain, looks up both state attributes in it and sets the
 * authenticate state to true after showing the tab. It subscribes once to the last-removed-tab
 * attribute. When that attribute reports the services tab, the handler sets the authenticate state
 * back to false and clears the attribute.
 */
using System;
using ArchitectureLayer.Services;
using ArchitectureLayer.Configuration;
using ArchitectureLayer.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Architecture;
using CommonDtmFunctions.DiagnosticServices;
using AtsBasicServicesCommon.Utilities;
using AtsBasicServicesCommon;

namespace AtsBasicDtm.ServiceModule.Services
{
    public class AtsBasicDiagnosticServices : DiagnosticServices
    {
        /// <summary>
        /// {0} is replaced with the kernel's DomainId to build the element path of the parameter
        /// model brick.
        /// </summary>
        private const string EXTRADATA_PARAMETERMODEL_PATH = "{0}#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private const string SERVICE_AUTHENTICATE_STATE = "MDL#Environment|CFG#ApplicativeStates|PRM#IsServiceAuthenticate_State|ATB#value";
        private const string LASTREMOVED_TABPAGE_ATTB_PATH = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#LastRemovedTab";

        /// <summary>
        /// Tab pages constant
        /// </summary>
        private const String SERVICES_TAB_PAGE = "ServicesTabPage";
        private const String DEV_SERVICES = "DEV#Drive$DEV#Services";
        private const String TAB_ACTIVATETAB = "DeviceView.TabsPanel.ActivateTab";

        private IAttribute _serviceAuthenticateState;
        private IAttribute _lastRemovedAttb;

        /// <summary>
        /// Service constructor
        /// </summary>
        /// <param name="serviceOwner">The element owner of the service</param>
        public AtsBasicDiagnosticServices(IArchitectureElement serviceOwner) : base(serviceOwner)
        {
        }

        /// <summary>
        /// Acts only when the removed tab is the services tab; other tab names and a null attribute
        /// are ignored.
        /// </summary>
        private void LastRemoveTabChanged(object sender, IAttribute attribute)
        {
            if (attribute != null && attribute.AsString() == SERVICES_TAB_PAGE)
            {
                // May still be null if ActivateTabPages has not run or did not find the attribute,
                // hence the null-conditional call.
                _serviceAuthenticateState?.ChangeFrom(this, false, true);
                // Resets the attribute to an empty string so it no longer holds the services tab
                // name.
                attribute.ChangeFrom(this, string.Empty, true);
            }
        }

        protected override void ActivateTabPages()
        {
            
            if (kernel != null)
            {
                environmentPM = kernel.ElementsProvider?
                                      .GetElement<ParametersManagerBrick>(string.Format(EXTRADATA_PARAMETERMODEL_PATH, kernel.DomainId));

                // Subscribes only on the first successful lookup, so repeated activations do not
                // attach the handler more than once.
                if (_lastRemovedAttb == null)
                {
                    _lastRemovedAttb = environmentPM?.GetElement(LASTREMOVED_TABPAGE_ATTB_PATH) as IAttribute;
                    if (_lastRemovedAttb != null)
                    {
                        _lastRemovedAttb.ValueChanged += LastRemoveTabChanged;
                    }
                }

                // Unlike the last-removed attribute, this one is looked up again on every
                // activation.
                _serviceAuthenticateState = environmentPM?.GetElement(SERVICE_AUTHENTICATE_STATE) as IAttribute;
                // The tab is made visible before it is activated.
                kernel.ServicesManager?.ExecuteInternalService("DeviceView.TabsPanel.ChangeVisibilityOfTab", DEV_SERVICES, SERVICES_TAB_PAGE, true);
                kernel.ServicesManager?.ExecuteInternalService(TAB_ACTIVATETAB, DEV_SERVICES, SERVICES_TAB_PAGE);
                // Set to true only after the tab has been shown and activated;
                // LastRemoveTabChanged reverses it.
                _serviceAuthenticateState?.ChangeFrom(this, true, true);
            }
        }


    }
}
