/*
 * Shows a heading, a message and a link, and records which command-bar button the user pressed.
 * SetUserData fills the two labels and chooses the set of buttons, and BuildLayout presets the
 * result to Cancel. A button click records the result and closes the dialog. A click on the link
 * looks up the user's default browser in the registry and a release notes file under Program
 * Files. It then starts the browser with the file URI, or lets the shell open the URI if no usable
 * browser path was found.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using GUILibraryInterfaces.Common.PropertyModel;
using GUILibraryInterfaces.DialogBox;
using CommonDtmServices.BaseTransferService.Dialogs;
using CommonDtmServices.BaseTransferService.Utilities;
using Microsoft.Win32;

namespace BelroRa.Common.CompatibilityDialogBoxes
{
    public partial class CompatHyperlinkConfirmDialogBox : PSDialogBoxGeneric
    {
        public CompatHyperlinkConfirmDialogBox()
        {
            InitializeComponent();
            // The handler can only be attached after InitializeComponent, because commandBar is
            // created there.
            commandBar.ButtonClickedEvent += new CompatibilityCommandBar.CommandBarActionHandler(OnButtonClicked);
        }
        
        public override void SetUserData(params object[] userData)
        {
            base.SetUserData(userData);

            // userData[0] should be a list of strings and userData[1] a boxed DialogBoxStyle. The
            // cast on userData[1] throws if it holds any other type.
            if (userData != null && userData.Length >= 2)
            {
                var confirmArgs = userData[0] as IList<string>;
                DialogBoxStyle = (DialogBoxUtility.DialogBoxStyle)userData[1];

                //Set Message values
                if (null != confirmArgs && confirmArgs.Count >= 2)
                {
                    // The first string becomes the heading and the second the message. A list with
                    // fewer than two strings leaves both labels unchanged.
                    lblHeading.Text = confirmArgs[0];
                    lblMessage.Text = confirmArgs[1];
                }
            }
        }


        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            // Result[0] starts as Cancel, so closing the dialog without pressing a button reports
            // Cancel.
            Result[0] = DialogBoxUtility.DialogBoxResult.Cancel;
        }

        private void lnkLabelLimitation_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var defaultBrowserPath = GetSystemDefaultBrowser();
            var Uri = GetReleaseNotesUri();

            // The browser is started directly only when a path was found and is not the "ERROR"
            // text that GetSystemDefaultBrowser returns on an exception. If the release notes file
            // is missing, the URI is empty and nothing is launched.
            if (!string.IsNullOrEmpty(defaultBrowserPath) && !defaultBrowserPath.StartsWith("ERROR") && !string.IsNullOrEmpty(Uri))
            {
                // Passing the name of the browser executable as 1st arg,
                // and the URL as 2nd.
                System.Diagnostics.Process.Start(defaultBrowserPath, Uri);
            }
            else if (!string.IsNullOrEmpty(Uri))
            {
                // Invoking this way means that the OS simply
                // opens the URL as if the user typed it into Explorer.
                System.Diagnostics.Process.Start(Uri);
            }
        }

        private string GetReleaseNotesUri()
        {
            // If the PROGRAMFILES(X86) environment variable is absent, the ProgramFiles special
            // folder is used instead.
            var releaseNotePath = Environment.GetEnvironmentVariable("PROGRAMFILES(X86)") ??
                                  Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            releaseNotePath += @"\Common Files\Zallanex Electric Shared\Altivar9xxDTMLibrary\ReleaseNotes\ReleaseNotes.EN.htm";

            if (File.Exists(releaseNotePath))
            {
                releaseNotePath += @"#Limitations_Section";
                // The fragment is added before the Uri is built, so it is parsed as the page
                // anchor. AbsoluteUri returns the escaped file URI, for example with spaces
                // written as %20.
                return (new Uri("File://" + releaseNotePath)).AbsoluteUri;
            }

            return string.Empty;
        }

        private string GetAssemblyVersion()
        {
            // Returns the FileVersion string of the file holding the executing assembly.
            var fileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            return fileVersion?.FileVersion;
        }

        private string GetSystemDefaultBrowser()
        {
            // Reads the ProgId of the user's chosen http handler. Any missing key or value gives a
            // null ProgId instead of throwing.
            var progId = Registry.CurrentUser?
                                 .OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice", false)?
                                 .GetValue("ProgId")?
                                 .ToString();

            // The ProgId names a class under HKEY_CLASSES_ROOT, whose shell\open\command default
            // value holds the launch command line.
            var path = progId + @"\shell\open\command";
            var defaultBrowserPath = "";

            try
            {
                using (var key = Registry.ClassesRoot.OpenSubKey(path))
                {
                    // A missing command key gives an empty string, which the link handler treats
                    // as no browser.
                    if (key == null) return "";

                    // Lowercasing and removing quotes makes the ".exe" search work on a command
                    // such as "C:\App\b.exe" -- "%1". That becomes c:\app\b.exe -- %1, which is
                    // then cut just after ".exe" to c:\app\b.exe.
                    path = key.GetValue(null).ToString().ToLower().Replace("\"", "");
                    if (!path.EndsWith(".exe"))
                        defaultBrowserPath = path.Substring(0, path.LastIndexOf(".exe", StringComparison.Ordinal) + ".exe".Length);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are turned into a message starting with "ERROR", which the link
                // handler checks for.
                defaultBrowserPath = $"ERROR: An exception of type: {ex.GetType()} " +
                                     $"occurred in method: {ex.TargetSite} " +
                                     $"in the following module: {GetType()}";
            }

            return defaultBrowserPath;
        }

        [Description("Predefined DialogResult Box")]
        public DialogBoxUtility.DialogBoxStyle DialogBoxStyle
        {
            get
            {
                return commandBar.DialogBoxStyle;
            }
            set
            {
                commandBar.DialogBoxStyle = value;
            }
        }

        protected void OnButtonClicked(object sender, int result)
        {
            // The pressed value is kept as is; only OK is rewritten through ValidateDialog as the
            // enum value. The dialog then always closes.
            Result[0] = result;
            if (result == (int)DialogBoxUtility.DialogBoxResult.OK)
            {
                ValidateDialog(DialogBoxUtility.DialogBoxResult.OK);
            }

            CloseDialogBox();
        }

        protected void ValidateDialog(DialogBoxUtility.DialogBoxResult result)
        {
            Result[0] = result;
        }
    }
}
