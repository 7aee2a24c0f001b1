/*
 * Fills the base presenter's lookup from fieldbus module references to help-document references
 * when asked to set up the help file. It reports success only when every entry is added.
 */
using System;
using System.Collections.Generic;
using CommonDtmPresenter.MyDevice.InformationTopology;

namespace ATS48PlusDtmKernelPresenters.InformationTopologyPanel
{
    public class Ats48PlusHelpDocumentBusinessPresenter : HelpDocumentBusinessPresenter
    {
        #region Override methods

        protected override bool InitializeHelpFile()
        {
            var isInitialized = false;

            try
            {
                if (_fieldbusReferenceAndHelpFileReferenceDict == null)
                {
                    _fieldbusReferenceAndHelpFileReferenceDict = new Dictionary<string, string>();
                }

                // Dictionary.Add throws on a key that is already present. If this method runs
                // again on a filled dictionary, the first Add throws, the catch swallows it, and
                // the method returns false without adding anything.
                _fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A372x", "NNZ85540");
                _fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3720", "NNZ85540");
                _fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3721", "NNZ85540");
                _fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3607", "NNZ85542");
                _fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3608", "NNZ85543");
                _fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3618", "NNZ85543");
                _fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3628", "NNZ85543");
                _fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3647", "");

                isInitialized = true;
            }
            catch (Exception)
            {
            }

            return isInitialized;
        }

        #endregion
    }
}
