namespace AtsOptimumDtm.ServiceModule.Services
{
    using CommonDtmPresenter.Services.ParameterExport;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Parameters;
    using System;

    /// <summary>
    /// This class is for Reduced Export View (Script Generator) Management Tasks
    /// </summary>
    /// <seealso cref="ParameterExportControlPresenter" />
    public class DriveScriptGeneratorPresenter :ParameterExportControlPresenter
    {
        /// <summary>
        /// O1CtAttribute
        /// </summary>
        private IAttribute m_O1CtAttribute;
       
        /// <summary>
        /// Initializes the presenter.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public override bool InitializePresenter(string id)
        {
            // The base call runs first because ramConfiguration is read right after it; its result
            // is ignored and true is always returned.
            base.InitializePresenter(id);

            if (this.ramConfiguration != null)
            {
                // O1CT holds the fitted option card type; only the value "ADV" enables option card
                // settings in the export view.
                IParameter o1CtParam = this.ramConfiguration.GetParameter("O1CT");
                if (o1CtParam != null)
                {
                    m_O1CtAttribute = o1CtParam.GetAttribute("Value");
                    if (m_O1CtAttribute != null)
                    {
                        // The handler keeps the option control in step with later card changes;
                        // the same attribute instance is unsubscribed in ReleasePresenter, so
                        // m_O1CtAttribute must not be replaced in between.
                        m_O1CtAttribute.ValueChanged += this.O1ctAttribute_ValueChanged;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Releases the presenter.
        /// </summary>
        /// <returns></returns>
        public override bool ReleasePresenter()
        {
            if (m_O1CtAttribute != null)
            {
                // Unsubscribing before the base release stops the attribute from keeping this
                // presenter alive or calling it after release.
                m_O1CtAttribute.ValueChanged -= this.O1ctAttribute_ValueChanged;
            }

            return base.ReleasePresenter();
        }

        /// <summary>
        /// Gets the modified node.
        /// </summary>
        /// <returns></returns>
        public override string GetModifiedNode()
        {
            return "MDL#ExtraDataPM|GRP#ParametersList|GRP#ParametersList.TVMenu|GRP#ParametersList.TVMenu.AtlasOptimumNode|GRP#ParametersList.TVMenu.ModifiedNode";
        }

        /// <summary>
        /// Determines whether [is option present].
        /// </summary>
        public override bool IsOptionPresent()
        {
            bool found = false;

            // The comparison ignores case, so "adv" and "Adv" also count; a missing attribute or
            // any other value means no option card.
            if (m_O1CtAttribute != null && string.Equals(m_O1CtAttribute.AsString(), "ADV", System.StringComparison.OrdinalIgnoreCase))
            {
                found = true;
            }

            return found;
        }

        /// <summary>
        /// Gets the node path for the embedded io
        /// </summary>
        public override string GetEmbeddedIONode()
        {
            return "MDL#ExtraDataPM|GRP#ParametersList|GRP#ParametersList.TVMenu|GRP#ParametersList.TVMenu.AtlasOptimumNode|GRP#ParametersList.TVMenu.CommunicationNode|GRP#ParametersList.TVMenu.PortEmbeddedEthernetNode|GRP#ParametersList.TVMenu.ProtocolsAndProfiles";
        }

        /// <summary>
        /// Gets the device properties node path for the option card io
        /// </summary>
        public override string GetOptionIONode()
        {
            return "MDL#ExtraDataPM|GRP#ParametersList|GRP#ParametersList.TVMenu|GRP#ParametersList.TVMenu.AtlasOptimumNode|GRP#ParametersList.TVMenu.CommunicationNode|GRP#ParametersList.TVMenu.EthernetOptionNode|GRP#ParametersList.TVMenu.ComProtocolsAndProfiles";
        }

        /// <summary>
        /// Gets the extra data ob1 parameter model path.
        /// </summary>
        /// <returns></returns>
        protected override string GetExtraDataOB1ParameterModelPath()
        {
            // The {0} placeholder is filled by the caller, presumably with the domain id, as in
            // the diagnostic services path template.
            return "{0}#DEV#Drive$DEV#OB1#DeviceModule.CD.ExtraData.ParameterModel";
        }

        /// <summary>
        /// O1ct Attribute Changed, to handle Optioncard Pamameters in Property Grid
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="attribute">The attribute.</param>
        private void O1ctAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            bool found = false;
            // Uses the same "ADV" test as IsOptionPresent so the initial state and later updates
            // agree.
            if (attribute != null && string.Equals(attribute.AsString(), "ADV", StringComparison.OrdinalIgnoreCase))
            {
                found = true;
            }

            this.UpdateOptionControl(found);
        }
    }
}
