/*
 * Maps option-board references to help-document references, and picks a product page URL for two
 * specific references while falling back to the base presenter's URL otherwise. InitializeHelpFile
 * fills the shared dictionary through AddHelpReference, which keeps the first value given for any
 * key.
 */
using System;
using ATS48PlusDtmKernelPresenters.InformationTopologyPanel;
using System.Collections.Generic;

namespace ATVK2DtmKernelPresenters.MyDevice.Help
{
    public class Atvk2HelpDocumentBusinessPresenter : HelpDocumentBusinessPresenter
    {
        /// <summary>
        /// Returns false only when an exception is thrown while filling the table. The dictionary
        /// is created on the first call and reused afterwards, so a later call adds nothing new
        /// because existing keys are skipped.
        /// </summary>
        protected override bool InitializeHelpFile()
        {
            var Ok = false;
            try
            {
                if (_fieldbusReferenceAndHelpFileReferenceDict == null)
                {
                    _fieldbusReferenceAndHelpFileReferenceDict = new Dictionary<string, string>();
                }

                AddHelpReference(ref _fieldbusReferenceAndHelpFileReferenceDict, "VW3A3720", "JPS89288");
                AddHelpReference(ref _fieldbusReferenceAndHelpFileReferenceDict, "VW3A3647", "JPS89287");
                AddHelpReference(ref _fieldbusReferenceAndHelpFileReferenceDict, "VW3A3726", "JPS89285");
                AddHelpReference(ref _fieldbusReferenceAndHelpFileReferenceDict, "VW3A3204", "");

                Ok = true;
            }
            catch (Exception)
            {
            }

            return Ok;
        }

        protected override string GetFieldbusManualUrl(string helpContext)
        {
            var fieldbusManualUrl = base.GetFieldbusManualUrl(helpContext);
            // The checks are substring and case-sensitive. A context containing both references
            // gets the first one's page, and a context matching neither keeps the base result.
            if (helpContext.Contains("VW3A3203"))
            {
                fieldbusManualUrl = "https://www.manufacturer.example/ww/en/product/VW3A3203/extended-i-o-module-discrete-6i-2o-analog-2i/";
            }
            else if (helpContext.Contains("VW3A3204"))
            {
                fieldbusManualUrl = "https://www.manufacturer.example/ww/en/product/VW3A3204/extended-relay-module-3-relays/";
            }

            return fieldbusManualUrl;
        }

        private void AddHelpReference(ref Dictionary<string, string> HelpReferenceDictionary, string OptionBoardReference, string helpDocumentUrl)
        {
            if (HelpReferenceDictionary != null && !HelpReferenceDictionary.ContainsKey(OptionBoardReference))
            {
                HelpReferenceDictionary.Add(OptionBoardReference, helpDocumentUrl);
            }
        }
    }
}
