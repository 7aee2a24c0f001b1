using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using KernelInterfaces.Architecture;
using GUILibraryInterfaces.BaseClassContainer;
using KernelInterfaces.Techno;
using TechnologicalKernel.DtmCore;

namespace TechnologicalKernel.Functions
{
    /// <summary>
    /// The base of a DTM's ActiveX control: the frame (or the DTM's own application window)
    /// creates it for a function call and initialises it with the DTM. It finds the screen that
    /// serves the function and gives the screen's presenters the DTM's UI messaging.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class HMIActiveX : UserControl
    {
        private IScreenProvider screenProvider;
        private COMConvertor messenger;

        /// <summary>The invocation the control was opened for.</summary>
        public string InvokeId { get; private set; }

        /// <summary>The DTM function the control shows.</summary>
        public string FunctionId { get; private set; }

        /// <summary>The screen that serves the function; empty when none does.</summary>
        public string PanelId { get; private set; }

        /// <summary>The UI messaging through which the screen's presenters reach the DTM.</summary>
        public IAKUIMessaging UIMessenger
        {
            get { return this.messenger; }
        }

        /// <summary>
        /// Binds the control to the DTM for this function call (or, for a dialog control, the call
        /// of its panel id); true when a screen serves it. Throws when the function call is not valid.
        /// </summary>
        public bool Init(string invokeId, string functionCall, DtmWrapper dtm)
        {
            this.InvokeId = invokeId;
            this.FunctionId = dtm.DecodeFunctionCall(functionCall).functionId;
            this.screenProvider = dtm.GetScreenProvider();
            string panelId;
            bool screenFound = this.screenProvider.LoadUseOfScreen(this.FunctionId, out panelId);
            // A dialog's function call names its panel: the key of the DTM's panel map whose control this is.
            string dialogProgId = screenFound || this.FunctionId == null ? null : dtm.GetActiveXProgIdForPanel(this.FunctionId);
            if (dialogProgId != null && dialogProgId != dtm.GetActiveXProgId() && dialogProgId == Marshal.GenerateProgIdForType(this.GetType()))
            {
                panelId = this.FunctionId;
                screenFound = true;
            }
            this.PanelId = panelId;
            this.messenger = new COMConvertor(dtm);
            return screenFound && this.ShowScreen(dtm);
        }

        /// <summary>The panel the control shows; null before Init or when no panel could be created.</summary>
        public PanelContainer Screen { get; private set; }

        /// <summary>
        /// Creates the registered panel of the function's screen, docks it, gives it the function
        /// as its user data and builds its layout. A panel that cannot be created is reported
        /// through the DTM's error path and the control stays empty.
        /// </summary>
        private bool ShowScreen(DtmWrapper dtm)
        {
            try
            {
                this.Screen = this.screenProvider.CreateScreen(this.PanelId) as PanelContainer;
            }
            catch (Exception exception)
            {
                dtm.NotifyError(ErrorLevel.Mild, "The screen '" + this.PanelId + "' cannot be created: " + exception.Message);
            }
            if (this.Screen == null)
            {
                return false;
            }
            this.Screen.Dock = DockStyle.Fill;
            this.Controls.Add(this.Screen);
            this.Screen.SetUserData(this.FunctionId);
            this.Screen.BuildLayout(this.PanelId);
            return true;
        }

        /// <summary>Asks the DTM whether the screen may close now.</summary>
        public bool BeforeClose()
        {
            return this.screenProvider == null || this.screenProvider.BeforeCloseHMI();
        }

        /// <summary>Leaves the DTM's UI messaging and tells the frame the control is released.</summary>
        public void PrepareToRelease()
        {
            if (this.messenger != null)
            {
                this.messenger.Dispose();
                this.messenger = null;
            }
            if (this.Screen != null)
            {
                this.Screen.DestroyLayout();
                this.Screen.Dispose();
                this.Screen = null;
            }
            if (this.screenProvider != null)
            {
                this.screenProvider.OnHmiRelease(this.InvokeId);
                this.screenProvider = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.PrepareToRelease();
            }
            base.Dispose(disposing);
        }
    }
}
