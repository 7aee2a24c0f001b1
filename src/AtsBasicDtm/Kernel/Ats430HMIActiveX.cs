/*
 * Declares the COM-visible user control registered under the Guid and ProgId that
 * AtsBasicDtmKernel.GetActiveXGuid and GetActiveXProgId return. The constructor only sets the
 * control's name and a fixed 1419×844 size, and Dispose releases the component container before
 * the base control.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TechnologicalKernel.Functions;
using System.Runtime.InteropServices.ComTypes;
using TechnologicalKernel.DtmCore;

namespace AtsBasicDtm.Kernel
{
    [Guid("E5740B0B-AE04-43CA-9BDE-30AAE1D93E16")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.ActiveX")]
    public class Ats430HMIActiveX : HMIActiveX
    {
        private System.ComponentModel.IContainer components = null;

        public Ats430HMIActiveX()
        {
            // Layout is suspended while Name and Size are set, so the control lays itself out
            // once, when ResumeLayout(false) runs without forcing an immediate pass.
            this.SuspendLayout();
            // 
            // Ats430HMIActiveX
            // 
            this.Name = "ATS430HMIActiveX";
            this.Size = new System.Drawing.Size(1419, 844);
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // BasicHMIActiveX
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Name = "BasicHMIActiveX";
            this.Size = new System.Drawing.Size(1502, 545);
            this.ResumeLayout(false);

        }
    }
}
