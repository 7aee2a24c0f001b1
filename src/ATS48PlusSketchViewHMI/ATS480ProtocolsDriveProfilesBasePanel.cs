/*
 * Protocols and drive profiles settings panel that sets its title from resources, builds the
 * inherited layout, and then limits the hold-up time input to the range the presenter reports.
 * Both bounds arrive as objects whose string form is cut at the first space and converted to
 * decimal before being passed to the range setter.
 */
using ATS48PlusSketchViewHMI.Properties;
using CommonDtmPanels.Ethernet.Settings;
using System;
using System.ComponentModel;

namespace ATS48PlusSketchViewHMI
{
    /// <summary>
    /// Class to Implement the Protocols and Drive Profiles Panel
    /// </summary>
    public class ATS480ProtocolsDriveProfilesBasePanel : CommonDtmPanels.Ethernet.Settings.ProtocolsDriveProfilesBasePanel
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public ATS480ProtocolsDriveProfilesBasePanel():base()
        {
            InitializeComponent();
        }

        public override void BuildLayout(string context)
        {
            
            label1.Text = Resource.ProtocolAndDeviceProfile;
            base.BuildLayout(context);
            object minToOut = _protocolDriveProfileHMIPresenter.GetTOutMinValue();
            object maxToOut = _protocolDriveProfileHMIPresenter.GetTOutMaxValue();
            // Only the text before the first space is parsed, so a value printed as "10 s" gives
            // 10; a null value gives 0, and text that is not a number under the current culture
            // throws FormatException.
            decimal minimumHoldTime = Convert.ToDecimal(minToOut?.ToString().Split(' ')?[0]);
            decimal maximumHoldTime = Convert.ToDecimal(maxToOut?.ToString().Split(' ')?[0]);
            SetRangeForHoldUpTime(minimumHoldTime, maximumHoldTime);

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ATS480ProtocolsDriveProfilesBasePanel));
            this.SuspendLayout();
            // 
            // ATS480ProtocolsDriveProfilesBasePanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Name = "ATS480ProtocolsDriveProfilesBasePanel";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
