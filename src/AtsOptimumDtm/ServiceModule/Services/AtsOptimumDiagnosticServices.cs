namespace AtsOptimumDtm.ServiceModule.Services
{
    #region Using
    using ArchitectureLayer.Architecture;
    using ArchitectureLayer.Services;
    using CommonDtmFunctions.DiagnosticServices;
    using ParametersManager.Architecture;
    using ParametersManager.Valorizations.Attributes;
    #endregion Using

    /// <summary>
    /// Class managing Diagnostic Services
    /// </summary>
    /// <seealso cref="CommonDtmFunctions.DiagnosticServices.DiagnosticServices" />
    public class AtsOptimumDiagnosticServices : DiagnosticServices
    {
        /// <summary>
        /// Template of the extra data parameter model path
        /// </summary>
        private const string EXTRADATA_PARAMETERMODEL_PATH = "{0}#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        /// <summary>
        /// Service authenticate(password) attribute
        /// </summary>
        private const string SERVICE_AUTHENTICATE_STATE = "MDL#Environment|CFG#ApplicativeStates|PRM#IsServiceAuthenticate_State|ATB#value";

        /// <summary>
        /// LastRemovedTabPage Attribute path
        /// </summary>
        private const string LASTREMOVED_TABPAGE_ATTB_PATH = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#LastRemovedTab";

        /// <summary>
        /// Tab page description of Service deviceView - resource string
        /// </summary>
        private const string SERVICES_TAB_PAGE = "ServicesTabPage";

        /// <summary>
        /// DEV#Drive$DEV#Services - Tab path from Tabs collection
        /// </summary>
        private const string DEV_SERVICES = "DEV#Drive$DEV#Services";

        /// <summary>
        /// "DeviceView.TabsPanel.ActivateTab" - Active Tab service
        /// </summary>
        private const string TAB_ACTIVATETAB = "DeviceView.TabsPanel.ActivateTab";

        #region Private Fields

        /// <summary>
        /// value field of ServiceAuthenticateState
        /// </summary>
        private IAttribute _serviceAuthenticateState = null;

        /// <summary>
        /// Attribute LastRemovedTab for Deactiavte Services page 
        /// </summary>
        private IAttribute _lastRemovedAttb = null;
        #endregion Private fields

        /// <summary>
        /// Initializes a new instance of the <see cref="AtsOptimumDiagnosticServices"/> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public AtsOptimumDiagnosticServices(IArchitectureElement serviceOwner) : base(serviceOwner)
        {
        }

        #region Private Methods

        /// <summary>
        /// Last Removed TabPage change from Tabvisibility service/Deactivate service - Managing password after Tabpagearse
        /// </summary>
        /// <param name="sender">Called from EventArgs</param>
        /// <param name="attribute">param</param>
        private void LastRemoveTabChanged(object sender, IAttribute attribute)
        {
            // Called whenever LastRemovedTab changes, including the reset to empty made below, so
            // the handler must ignore values other than the services tab name.
            if (attribute != null)
            {
                // set false if tab page is services
                if (attribute.AsString() == SERVICES_TAB_PAGE)
                {
                    // If user leaving service tab without closing it from close buttton, it will be still in authenticating state.  Restled after leaving such tab.
                    _serviceAuthenticateState?.ChangeFrom(this, false);

                    // reset LastremovedTabpage attibute to empty.
                    attribute.ChangeFrom(this, string.Empty);
                }
            }
        }

        #endregion Private Methods

        /// <summary>
        /// Method to Create Services Tab page, attributes and services
        /// </summary>
        protected override void ActivateTabPages()
        {
            if (kernel != null)
            {
                // The parameter model path is built per domain, e.g. domain "D1" gives
                // "D1#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel".
                environmentPM = kernel.ElementsProvider?.GetElement<ParametersManagerBrick>(
                    string.Format(EXTRADATA_PARAMETERMODEL_PATH, kernel.DomainId));

                // attributes to be null at first and do not register it  during second time
                if (_lastRemovedAttb == null)
                {
                    // Subscribing only while the field is null keeps repeated activations from
                    // adding the handler twice, which would run the reset twice per removal.
                    _lastRemovedAttb = environmentPM?.GetElement(LASTREMOVED_TABPAGE_ATTB_PATH) as IAttribute;
                    if (_lastRemovedAttb != null)
                    {
                        _lastRemovedAttb.ValueChanged += LastRemoveTabChanged;
                    }
                }

                // Looked up on every activation, unlike the LastRemovedTab attribute, so it
                // follows the current parameter model; it stays null if the model or path is
                // missing.
                _serviceAuthenticateState = environmentPM?.GetElement(SERVICE_AUTHENTICATE_STATE) as IAttribute;

                // Active servicesTab. Changed visitIbility service as attributes is null at the first time
                kernel.ServicesManager?.ExecuteInternalService(
                    "DeviceView.TabsPanel.ChangeVisibilityOfTab",
                        new object[]
                        {
                           DEV_SERVICES,
                           SERVICES_TAB_PAGE,
                           true,
                        });
                // The tab is made visible before it is activated, since activation targets the tab
                // shown in the tabs panel.
                kernel.ServicesManager?.ExecuteInternalService(TAB_ACTIVATETAB, new object[] { DEV_SERVICES, SERVICES_TAB_PAGE });

                // Set to true last, after the tab is shown and activated; leaving the tab later
                // sets it back to false through LastRemoveTabChanged.
                _serviceAuthenticateState?.ChangeFrom(this, true);
            }
        }
    }
}
