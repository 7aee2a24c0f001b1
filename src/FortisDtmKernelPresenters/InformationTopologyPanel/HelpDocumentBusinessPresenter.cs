/*
 * Handles a help panel's action requests: picking a help file with a dialog, opening an online
 * fieldbus manual in the shell, and copying a chosen PDF over a target help path.
 * TreatCurrentExternalRequest passes only PerformActionRqst messages to PerformAction, which
 * dispatches on the action id string. InitializePresenter fetches the functions-manager brick that
 * the file dialog needs and fills the reference-to-document dictionary once. ReleasePresenter
 * drops both and resets the flag, so the next InitializePresenter rebuilds the dictionary.
 * GetFieldbusManualUrl reads that dictionary, so before initialization or after release it returns
 * base addresses with nothing appended.
 */
using RENLAVO.FM;
using RENLAVO.FM.Architecture;
using GUILibraryInterfaces.DialogBox;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using UIMessagesLibrary.UISpecificMessages;
using FortisDtmKernelPresenters.Properties;

namespace FortisDtmKernelPresenters.InformationTopologyPanel
{
    public class HelpDocumentBusinessPresenter : PSDialogBoxGenericPresenter
    {
        #region Constants
        /// <summary>
        /// Action ids matched in PerformAction's switch. A request with any other id gets a
        /// response whose Result is never set.
        /// </summary>
        private const string LOCATE_HELP_DOCUMENT = "LOCATE_HELP_DOCUMENT";
        private const string LOCATE_HELP_IN_SE_WEBSITE = "LOCATE_HELP_IN_SE_WEBSITE";
        private const string COPY_TO_DTM_HELP_LOCATION = "COPY_TO_DTM_HELP_LOCATION";
        /// <summary>
        /// Passed to GetElement as a complete path, with no domain id prefixed.
        /// </summary>
        private const string FUNCTION_BRICK_PATH = "FORTIS#FunctionModule#FunctionModule.DD.UserFunctions";
        private const string DTM_HELP_RELATIVE_PATH = @"Help\Dtm\1033";
        private const string OPENFILE_DAILOG = "OpenFileDialog";
        #endregion

        #region Private members
        private FunctionsManagerBrick functionManager;
        /// <summary>
        /// Maps a parsed fieldbus reference to a suffix appended to the manual address. It is null
        /// until Initialize runs and again after ReleasePresenter; GetFieldbusManualUrl checks for
        /// null before using it.
        /// </summary>
        private Dictionary<string, string> fieldbusReferenceAndHelpFileReferenceDict;
        /// <summary>
        /// Guards the filling step: Dictionary.Add throws on a duplicate key, so filling twice
        /// without clearing would fail.
        /// </summary>
        private bool initializedHelpReferences = false;
        #endregion

        #region PSDialogBoxGenericPresenter Members
        /// <summary>
        /// Any request other than a PerformActionRqst gets a null response from this presenter.
        /// </summary>
        public override UiResponseMessage TreatCurrentExternalRequest(UiRequestMessage request)
        {
            UiResponseMessage response = null;
            if (request is PerformActionRqst)
            {
                response = this.PerformAction(request as PerformActionRqst);
            }
            return response;
        }
        #endregion

        #region BusinessPresenter Members
        public override bool InitializePresenter(string id)
        {
            base.panelId = id;
            // Looked up on every initialization. If it comes back null, ShowOpenFileDialog returns
            // null and LOCATE_HELP_DOCUMENT leaves Result unset.
            this.functionManager = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(FUNCTION_BRICK_PATH);
            if (!this.initializedHelpReferences)
            {
                this.Initialize();
            }
            return base.InitializePresenter(id);
        }

        public override bool ReleasePresenter()
        {
            this.functionManager = null;
            if (this.initializedHelpReferences)
            {
                // Clearing, nulling and resetting the flag together let a later
                // InitializePresenter rebuild the map without duplicate-key errors.
                fieldbusReferenceAndHelpFileReferenceDict.Clear();
                fieldbusReferenceAndHelpFileReferenceDict = null;
                initializedHelpReferences = false;
            }
            return base.ReleasePresenter();
        }
        #endregion

        /// <summary>
        /// Builds a response tagged with the panel id and the request's action id, then fills
        /// Result according to the action. LOCATE_HELP_DOCUMENT gives a one-element array holding
        /// the chosen path. LOCATE_HELP_IN_SE_WEBSITE gives a bool for the browser launch, and
        /// COPY_TO_DTM_HELP_LOCATION gives a bool for the copy.
        /// </summary>
        private PerformActionRspExt PerformAction(PerformActionRqst request)
        {
            PerformActionRspExt performActionRspExt = new PerformActionRspExt(base.panelId);
            performActionRspExt.ActionId = request.ActionId;
            PerformActionRspExt response = performActionRspExt;

            if (request != null)
            {
                switch (request.ActionId)
                {
                    case LOCATE_HELP_DOCUMENT:
                        string filePath = this.ShowOpenFileDialog();
                        // A cancelled dialog or an empty path leaves Result unset rather than
                        // false.
                        if (!string.IsNullOrEmpty(filePath))
                        {
                            response.Result = new object[] { filePath };
                        }
                        break;
                    case LOCATE_HELP_IN_SE_WEBSITE:
                        // Arguments must be a string for parsing; anything else becomes null, and
                        // the base address is then opened.
                        string helpContext = request.Arguments as string;
                        string url = this.GetFieldbusManualUrl(helpContext);
                        bool isSucceed = false;
                        try
                        {
                            // Process.Start hands the address to the shell. Any exception is
                            // swallowed and surfaces only as Result false.
                            Process.Start(url);
                            isSucceed = true;
                        }
                        catch (Exception)
                        {
                        }
                        response.Result = isSucceed;
                        break;
                    case COPY_TO_DTM_HELP_LOCATION:
                        // Expects exactly two entries: index 0 is the source file and index 1 the
                        // destination in the help model. Any other shape leaves Result unset and
                        // opens nothing.
                        object[] paths = request.Arguments as object[];
                        if (paths != null && paths.Length == 2)
                        {
                            string helpFilePathInHelpModel = paths[1] as string;
                            // The destination comes first in this call and the source second, the
                            // reverse of their order in the array.
                            bool isSucceed2 = this.CopyHelpFileToDtmLocation(helpFilePathInHelpModel, paths[0] as string);
                            response.Result = isSucceed2;
                            // The target PDF is opened even if the copy failed, as long as it
                            // exists and its path ends in the PDF extension. An error in
                            // Process.Start here is not caught.
                            if (HasPdfExtension(helpFilePathInHelpModel) && File.Exists(helpFilePathInHelpModel))
                            {
                                Process.Start(helpFilePathInHelpModel);
                            }
                        }
                        break;
                }
            }
            return response;
        }

        /// <summary>
        /// Shows an open-file dialog rooted at the desktop through the functions manager. The
        /// returned array holds the DialogBoxResult at index 0 and the updated settings at index 1.
        /// Null is returned on cancel, on a null array, or when no manager is set.
        /// </summary>
        private string ShowOpenFileDialog()
        {
            FileDialogSettings fileDialogSettings = new FileDialogSettings("OpenFileDialog", Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "", Properties.Resources.FILEPATH_EXTENSION, false);
            if (this.functionManager != null)
            {
                object[] returnedValue = this.functionManager.DisplayFileDialogBox(fileDialogSettings);
                if (returnedValue != null && (DialogBoxResult)returnedValue[0] == DialogBoxResult.OK)
                {
                    return ((FileDialogSettings)returnedValue[1]).SelectedFile;
                }
            }
            return null;
        }

        /// <summary>
        /// Copies helpFilePath onto helpFilePathInHelpModel and overwrites an existing file. Both
        /// paths must be non-empty and end in the PDF extension, and the destination folder must
        /// already exist. Otherwise, or if File.Copy throws, it returns false.
        /// </summary>
        private bool CopyHelpFileToDtmLocation(string helpFilePathInHelpModel, string helpFilePath)
        {
            bool isSuccessCopy = false;
            if (string.IsNullOrEmpty(helpFilePathInHelpModel) || string.IsNullOrEmpty(helpFilePath))
            {
                return isSuccessCopy;
            }
            if (!HasPdfExtension(helpFilePath) || !HasPdfExtension(helpFilePathInHelpModel))
            {
                return isSuccessCopy;
            }
            try
            {
                FileInfo fileInfo = new FileInfo(helpFilePathInHelpModel);
                // A missing destination folder is not created. The copy is skipped, and false is
                // returned.
                if (Directory.Exists(fileInfo.DirectoryName))
                {
                    File.Copy(helpFilePath, helpFilePathInHelpModel, true);
                    isSuccessCopy = true;
                }
            }
            catch (Exception)
            {
                isSuccessCopy = false;
            }
            return isSuccessCopy;
        }

        /// <summary>
        /// Lower-cases both sides with the invariant culture, so "Manual.PDF" and "manual.pdf" give
        /// the same answer. A path with no extension yields an empty string and does not match.
        /// </summary>
        private static bool HasPdfExtension(string path)
        {
            return !string.IsNullOrEmpty(path)
                && string.Equals(Path.GetExtension(path.ToLower(CultureInfo.InvariantCulture)),
                                 Resources.PDF_EXTENSTION.ToLower(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Reduces the help context to a reference. The text between the first and second '=' is
        /// taken, and if it holds "::", the part after the first "::" replaces it. Example:
        /// "a=b::X1" gives "X1", "a=X1" gives "X1", and "X1" with no '=' is used whole. "a=" gives
        /// an empty reference, which matches nothing and keeps the first base address.
        /// </summary>
        private string GetFieldbusManualUrl(string helpContext)
        {
            string fieldbusManualUrl = "https://www.vendor.example/ww/en/download/document/";
            if (!string.IsNullOrEmpty(helpContext))
            {
                string[] helpContexts = helpContext.Split(new char[]
                {
                    '='
                });
                if (helpContexts.Length >= 2)
                {
                    if (!string.IsNullOrEmpty(helpContexts[1]) && helpContexts[1].Contains("::"))
                    {
                        string[] separators = new string[]
                        {
                            "::"
                        };
                        string[] relativePath = helpContexts[1].Split(separators, StringSplitOptions.None);
                        if (relativePath.Length >= 2)
                        {
                            helpContext = relativePath[1];
                        }
                    }
                    else
                    {
                        helpContext = helpContexts[1];
                    }
                }
                // The group a reference belongs to selects the base address. A reference in no
                // group keeps the address set at the top.
                if (helpContext.Equals("VW3A3607") || helpContext.Equals("VW3A3609") || helpContext.Equals("VW3A3627") || helpContext.Equals("VW3A3647") || helpContext.Equals("VW3A3608") || helpContext.Equals("VW3A3618") || helpContext.Equals("VW3A3628") || helpContext.Equals("VW3A3601") || helpContext.Equals("VW3A3619"))
                {
                    fieldbusManualUrl = "https://www.vendor.example/ww/en/download/document/";
                }
                else if (helpContext.Equals("VW3A3424") || helpContext.Equals("VW3A3422") || helpContext.Equals("VW3A3420") || helpContext.Equals("VW3A3423") || helpContext.Equals("VW3A3203") || helpContext.Equals("VW3A3204"))
                {
                    fieldbusManualUrl = "https://www.vendor.example/en/product/";
                }
                else if (helpContext.Equals("VW3A3530D"))
                {
                    fieldbusManualUrl = "https://www.vendor.example/ww/en/download/document/NNZ13577/";
                }
                else if (helpContext.Equals("VW3A3807"))
                {
                    fieldbusManualUrl = "https://www.vendor.example/ww/en/download/document/BRU32662/";
                }
                // The dictionary suffix is appended only when the final reference is a key.
                // VW3A3530D has no entry, so its address is returned unchanged, and
                // "EmbeddedEthernet" gets its suffix on the initial base.
                if (this.fieldbusReferenceAndHelpFileReferenceDict != null && this.fieldbusReferenceAndHelpFileReferenceDict.ContainsKey(helpContext))
                {
                    fieldbusManualUrl += this.fieldbusReferenceAndHelpFileReferenceDict[helpContext];
                }
            }
            return fieldbusManualUrl;
        }

        /// <summary>
        /// Fills the reference map once per initialization cycle. The flag check repeats the
        /// caller's, so a second direct call adds nothing.
        /// </summary>
        private void Initialize()
        {
            if (!this.initializedHelpReferences)
            {
                if (this.fieldbusReferenceAndHelpFileReferenceDict == null)
                {
                    this.fieldbusReferenceAndHelpFileReferenceDict = new Dictionary<string, string>();
                }
                // Keys must stay unique because Add throws on a duplicate; several keys may share
                // one value.
                this.fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3720", "EAV64328");
                this.fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3607", "NHA80941");
                this.fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3609", "NHA80942");
                this.fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3627", "NHA80943");
                this.fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3647", "BQT46620");
                this.fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3608", "NHA80945");
                this.fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3618", "NHA80945");
                this.fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3628", "NHA80945");
                this.fieldbusReferenceAndHelpFileReferenceDict.Add("EmbeddedEthernet", "NHA80940");
                this.fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3601", "NHA80946");
                this.fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3619", "PHA99693");
                this.fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3424", "VW3A3424");
                this.fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3422", "VW3A3422");
                this.fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3420", "VW3A3420");
                this.fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3423", "VW3A3423");
                this.fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3203", "VW3A3203");
                this.fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3204", "VW3A3204");
                this.fieldbusReferenceAndHelpFileReferenceDict.Add("VW3A3807", "BRU32662");

                this.initializedHelpReferences = true;
            }
        }
    }
}
