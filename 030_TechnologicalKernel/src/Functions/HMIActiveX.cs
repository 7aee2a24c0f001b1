using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using KernelInterfaces.Architecture;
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
        /// Binds the control to the DTM for this function call; true when a screen serves the
        /// function. Throws when the function call is not valid.
        /// </summary>
        public bool Init(string invokeId, string functionCall, DtmWrapper dtm)
        {
            this.InvokeId = invokeId;
            this.FunctionId = dtm.DecodeFunctionCall(functionCall).functionId;
            this.screenProvider = dtm.GetScreenProvider();
            string panelId;
            bool screenFound = this.screenProvider.LoadUseOfScreen(this.FunctionId, out panelId);
            this.PanelId = panelId;
            this.messenger = new COMConvertor(dtm);
            return screenFound;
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
