using ATS48PlusSketchViewHMI.Properties;
using CommonDtmPanels.Ethernet.Settings;
using System.ComponentModel;

namespace ATS48PlusSketchViewHMI
{
    /// <summary>
    /// Class to Implement the DriveIO Profile Panel
    /// </summary>
    public class ATS480DriveIOProfilePanel : CommonDtmPanels.Ethernet.Settings.DriveIOProfilePanel
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public ATS480DriveIOProfilePanel():base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the shared Ethernet I/O profile layout, then relabels it with this device's
        /// resource strings.
        /// </summary>
        public override void BuildLayout(string context)
        {
            
            // The base call comes first because the labels set below would otherwise be
            // overwritten when the base builds its layout.
            base.BuildLayout(context);
            // These texts replace whatever the base assigned, so they must stay after the base
            // call.
            lblInput.Text = Resource.COMMUNICATION_IN;
            lblOutput.Text = Resource.COMMUNICATION_OUT;
            DeviceIOProfileLabel.Text = Resource.IOProfileHeader;
            
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is only created by designer code, so it may still be null
            // here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ATS480DriveIOProfilePanel));
            this.SuspendLayout();
            // 
            // ATS480DriveIOProfilePanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Name = "ATS480DriveIOProfilePanel";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }
        #endregion
    }
}
