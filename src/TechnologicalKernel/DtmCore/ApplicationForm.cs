using System;
using System.Windows.Forms;
using TechnologicalKernel.Functions;

namespace TechnologicalKernel.DtmCore
{
    /// <summary>The window of a DTM application started by the frame: it hosts the DTM's control for the function.</summary>
    internal class ApplicationForm : Form
    {
        /// <summary>The invocation that started the application.</summary>
        public string invokeId;

        /// <summary>True once the DTM closes the window itself.</summary>
        public bool closing;

        private HMIActiveX embeddedHMI;

        public void SetEmbeddedHMI(HMIActiveX hmi)
        {
            this.embeddedHMI = hmi;
            this.ClientSize = hmi.Size;
            hmi.Dock = DockStyle.Fill;
            this.Controls.Add(hmi);
        }

        /// <summary>True when the hosted control lets the window close.</summary>
        public bool CanClose()
        {
            return this.embeddedHMI == null || this.embeddedHMI.BeforeClose();
        }

        /// <summary>Closes the window from any thread.</summary>
        public void CloseApplicationForm()
        {
            this.closing = true;
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(this.Close));
            }
            else
            {
                this.Close();
            }
        }
    }
}
