/*
 * Handles action requests from a help-information panel: picking a PDF through the function
 * manager's file dialog, starting a manual address built from a card reference, and copying a
 * chosen PDF over a help file path. InitializePresenter looks up the function manager and fills
 * the table of card references to manual references once. ReleasePresenter drops both and clears
 * the once-only flag, so a later initialization rebuilds the table. TreatCurrentExternalRequest
 * hands PerformActionRqst messages to PerformAction, which switches on the action id. The file
 * dialog depends on the function manager that initialization sets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using GUILibraryInterfaces.DialogBox;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace ATS48PlusDtmKernelPresenters.InformationTopologyPanel
{
    public class HelpDocumentBusinessPresenter : GUILibraryInterfaces.UIPresenter.PSDialogBoxGenericPresenter
    {
        #region Constants

        /// <summary>
        /// Identifier passed as the first FileDialogSettings argument when the PDF picker is shown.
        /// </summary>
        private const string OpenFileDialogue = "OpenFileDialog";
        #endregion Constants

        #region Fields

        /// <summary>
        /// Resolved in InitializePresenter and nulled in ReleasePresenter; while null,
        /// ShowOpenFileDialog returns null.
        /// </summary>
        private RENLAVO.FM.Architecture.FunctionsManagerBrick _functionManager;

        /// <summary>
        /// Maps a card reference to the manual reference appended to the download address;
        /// protected so that overrides of InitializeHelpFile or GetFieldbusManualUrl can read or
        /// fill it.
        /// </summary>
        protected Dictionary<string, string> _fieldbusReferenceAndHelpFileReferenceDict = null;
        /// <summary>
        /// Guards Initialize, whose Dictionary.Add calls would throw on duplicate keys if the table
        /// were filled twice without a release in between.
        /// </summary>
        private bool _initializedHelpReferences = false;
        #endregion Fields

        #region Override methods
        /// <summary>
        /// Perform any action upon the view
        /// </summary>
        /// <param name="request">the external request</param>
        public override UiResponseMessage TreatCurrentExternalRequest(UiRequestMessage request)
        {
            // Stays null for any request other than PerformActionRqst, or when PerformAction
            // throws, for example from File.Copy or a failed dialog result cast.
            UiResponseMessage response = null;

            try
            {
                if (request is PerformActionRqst)
                {
                    response = PerformAction(request as PerformActionRqst);
                }
            }
            catch (Exception)
            {
            }

            return response;
        }

        /// <summary>
        /// Initializes the presenter.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public override bool InitializePresenter(string id)
        {
            try
            {
                this.panelId = id;

                // The element name is the kernel domain id followed by a fixed function-module
                // suffix.
                string functionManagerName = this.kernel.DomainId + "#FunctionModule#FunctionModule.DD.UserFunctions";
                _functionManager = this.kernel.ElementsProvider.GetElement<RENLAVO.FM.Architecture.FunctionsManagerBrick>(functionManagerName);

                // The table is built only on the first initialization after construction or
                // release; repeated InitializePresenter calls reuse it.
                if (!_initializedHelpReferences)
                {
                    _initializedHelpReferences = InitializeHelpFile();
                }
            }
            catch (Exception)
            {
            }

            // Reached even when the lookup or table setup threw, so the base initialization always
            // runs.
            return base.InitializePresenter(id);
        }

        public override bool ReleasePresenter()
        {
            try
            {
                _functionManager = null;

                // The table is cleared and nulled only when it was built; the reset flag lets the
                // next InitializePresenter fill it again.
                if (_initializedHelpReferences)
                {
                    _fieldbusReferenceAndHelpFileReferenceDict.Clear();
                    _fieldbusReferenceAndHelpFileReferenceDict = null;
                    _initializedHelpReferences = false;
                }
            }
            catch (Exception)
            {
            }

            return base.ReleasePresenter();
        }
        #endregion Override methods

        #region Private methods

        /// <summary>
        /// Perform action.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>
        /// The response.
        /// </returns>
        private PerformActionRspExt PerformAction(PerformActionRqst request)
        {
            // Unknown action ids fall through the switch and return this response with only
            // ActionId set.
            var response = new PerformActionRspExt(this.panelId) { ActionId = request.ActionId };
            PerformActionRspExt genericResponse = response;
            string actionId = request.ActionId;

            if (actionId != null)
            {
                switch (actionId)
                {
                    case "LOCATE_HELP_DOCUMENT":
                        // A null or empty path, such as a dismissed dialog or a missing function
                        // manager, leaves Result unset.
                        string helpFilepath = ShowOpenFileDialog();
                        if (!String.IsNullOrEmpty(helpFilepath))
                        {
                            genericResponse.Result = helpFilepath;
                            // The caller receives the path wrapped in a one-element object array.
                            genericResponse.Result = new object[] { helpFilepath };
                        }
                        break;
                    case "LOCATE_HELP_IN_SE_WEBSITE":
                        {
                            // Arguments that are not a string reach the lookup as null, which
                            // yields the base download address.
                            string url = GetFieldbusManualUrl(request.Arguments as string);
                            bool ret = false;
                            try
                            {
                                // The address is handed to Process.Start, and Result is true only
                                // when that call does not throw.
                                Process.Start(url);
                                ret = true;
                            }
                            catch (Exception)
                            { }
                            genericResponse.Result = ret;
                        }
                        break;
                    case "COPY_TO_DTM_HELP_LOCATION":
                        // Expects exactly two elements: index 0 is the source PDF and index 1 is
                        // the destination path; any other shape leaves Result unset.
                        if (request.Arguments is object[] arguments && arguments.Length == 2)
                        {
                            bool success = CopyHelpFileToDtmLocation(arguments[1] as string, arguments[0] as string);
                            genericResponse.Result = success;
                        }
                        break;
                }
            }

            return genericResponse;
        }

        /// <summary>
        /// Shows the open file dialog.
        /// </summary>
        /// <returns></returns>
        private string ShowOpenFileDialog()
        {
            FileDialogSettings settings = new FileDialogSettings(OpenFileDialogue, Environment.GetFolderPath(Environment.SpecialFolder.Desktop), string.Empty, "PDF files(*.pdf)|*.pdf", false);
            object[] objects = _functionManager?.DisplayFileDialogBox(settings);
            // A path is read from the second element only when the first element equals 1.
            if (objects != null && (int)objects[0] == 1)
            {
                return ((FileDialogSettings)objects[1]).SelectedFile;
            }

            return null;
        }
        #endregion Private methods

        #region Private helper methods
        /// <summary>Fills the table of card references and their manuals; true when it is filled.</summary>
        protected virtual bool InitializeHelpFile()
        {
            // Derived classes may replace this with their own table setup; the base version
            // reports the flag that Initialize sets.
            Initialize();
            return _initializedHelpReferences;
        }

        /// <summary>
        /// Copy help file at selected location
        /// </summary>
        /// <param name="helpFilePathInHelpModel">Help file path at help model</param>
        /// <param name="helpFilePath">Help file path at dtm installed location</param>
        private bool CopyHelpFileToDtmLocation(string helpFilePathInHelpModel, string helpFilePath)
        {
            // The copy runs only when both paths are non-empty, the source ends in .pdf in any
            // letter case, and the destination's directory already exists; otherwise false is
            // returned without touching files.
            bool ret = false;
            // Check file parameters
            if (!string.IsNullOrEmpty(helpFilePathInHelpModel)
                && !string.IsNullOrEmpty(helpFilePath)
                && !string.IsNullOrEmpty(helpFilePath)
                && Path.GetExtension(helpFilePath.ToLower(CultureInfo.InvariantCulture)).Equals(".pdf".ToLower(CultureInfo.InvariantCulture))
                && Directory.Exists(new FileInfo(helpFilePathInHelpModel).DirectoryName))
            {
                // Overwrites an existing destination file. I/O exceptions are not caught here and
                // propagate to TreatCurrentExternalRequest, which then returns null.
                File.Copy(helpFilePath, helpFilePathInHelpModel, true);
                ret = true;
            }

            return ret;
        }

        protected virtual string GetFieldbusManualUrl(string helpContext)
        {
            // Returned unchanged for a null or empty context, or for a key that is not in the
            // table.
            string result = "https://www.vendor.example/ww/en/download/document/";

            if (!string.IsNullOrEmpty(helpContext))
            {
                // Only the text after the first '=' is used, so "a=b=c" selects "b". A context
                // without '=' is looked up as a whole.
                string[] strings1 = helpContext.Split(new[] { '=' });
                if (strings1.Length >= 2)
                {
                    if (!String.IsNullOrEmpty(strings1[1]) && strings1[1].Contains("::"))
                    {
                        // A value such as "b::c" is reduced to "c", so "a=b::c" looks up key "c".
                        // A value of "a=" leaves an empty key.
                        string[] strings2 = strings1[1].Split(new[] { "::" }, StringSplitOptions.None);
                        if (strings2.Length >= 2)
                        {
                            helpContext = strings2[1];
                        }
                    }
                    else
                    {
                        helpContext = strings1[1];
                    }
                }
                if (_fieldbusReferenceAndHelpFileReferenceDict != null && _fieldbusReferenceAndHelpFileReferenceDict.ContainsKey(helpContext))
                {
                    string manualReference = _fieldbusReferenceAndHelpFileReferenceDict[helpContext];
                    // A key mapped to an empty reference yields the shorter generic download
                    // address instead of the document prefix.
                    if ((manualReference != null) && (!String.IsNullOrEmpty(manualReference)))
                    {
                        result += _fieldbusReferenceAndHelpFileReferenceDict[helpContext];
                    }
                    else
                    {
                        result = "https://www.vendor.example/ww/en/download";
                    }
                }
            }

            return result;
        }

        private void Initialize()
        {
            if (!_initializedHelpReferences)
            {
                if (_fieldbusReferenceAndHelpFileReferenceDict == null)
                {
                    _fieldbusReferenceAndHelpFileReferenceDict = new Dictionary<string, string>();
                }

                // Every key maps to one of three manual references, and several card references
                // share the same manual.
                _fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A372x", "NNZ85540");
                _fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3720", "NNZ85540");
                _fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3721", "NNZ85540");
                _fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3607", "NNZ85542");
                _fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3608", "NNZ85543");
                _fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3618", "NNZ85543");
                _fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3628", "NNZ85543");

                _initializedHelpReferences = true;
            }
        }
        #endregion Private helper methods
    }
}
