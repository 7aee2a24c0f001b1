/*
 * Builds a ports view that shows a device image panel holding two port status controls, with model
 * ids "OS" and "NET". Both start inactive and in edit mode, and sizes and positions come from the
 * resource file.
 */
using CommonDtmPanels.AdminTab.PortsAndService;
using System.Drawing;
using System.Windows.Forms;


namespace AtsBasicDrivePanels.PortsAndServices
{
    public class AtsBasicDevicePortsDtmBaseSketchView : DevicePortsDtmBaseSketchView
    {
        // components
        private System.ComponentModel.IContainer components;

        //Members
        private Panel deviceImageHolderPanel;

        private CommonDtmControls.PortsAndService.PortStatusControl serialControl;
        private CommonDtmControls.PortsAndService.PortStatusControl serialOpenStyle;

        //Constructor
        public AtsBasicDevicePortsDtmBaseSketchView()
        {
            InitializeComponent();
        }

        //Dispose managed and unmanaged code
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both port controls are added to the image holder panel rather than to the view, so their
        /// resource positions are relative to that panel.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AtsBasicDevicePortsDtmBaseSketchView));
            this.deviceImageHolderPanel = new System.Windows.Forms.Panel();
            this.serialOpenStyle = new CommonDtmControls.PortsAndService.PortStatusControl();
            this.serialControl = new CommonDtmControls.PortsAndService.PortStatusControl();
            this.deviceImageHolderPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // deviceImageHolderPanel
            // 
            this.deviceImageHolderPanel.BackColor = System.Drawing.Color.Transparent;
            this.deviceImageHolderPanel.BackgroundImage = global::AtsBasicDrivePanels.Properties.Resources.Ats430DeviceImage;
            resources.ApplyResources(this.deviceImageHolderPanel, "deviceImageHolderPanel");
            this.deviceImageHolderPanel.Controls.Add(this.serialOpenStyle);
            this.deviceImageHolderPanel.Controls.Add(this.serialControl);
            this.deviceImageHolderPanel.Name = "deviceImageHolderPanel";
            // 
            // serialOpenStyle
            // 
            this.serialOpenStyle.BackColor = System.Drawing.Color.Transparent;
            this.serialOpenStyle.Cursor = System.Windows.Forms.Cursors.Hand;
            this.serialOpenStyle.EditBackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.serialOpenStyle.EditImage = global::AtsBasicDrivePanels.Properties.Resources.Pencil_Image;
            this.serialOpenStyle.EditImagePanelDockStyle = System.Windows.Forms.DockStyle.Fill;
            this.serialOpenStyle.IsOptionModule = false;
            this.serialOpenStyle.IsPortActive = false;
            this.serialOpenStyle.IsPortInEditMode = true;
            resources.ApplyResources(this.serialOpenStyle, "serialOpenStyle");
            this.serialOpenStyle.Name = "serialOpenStyle";
            this.serialOpenStyle.PortModelId = "OS";
            this.serialOpenStyle.PortName = "-";
            this.serialOpenStyle.RegionColor = System.Drawing.Color.White;
            // 
            // serialControl
            // 
            resources.ApplyResources(this.serialControl, "serialControl");
            this.serialControl.BackColor = System.Drawing.Color.Transparent;
            this.serialControl.Cursor = System.Windows.Forms.Cursors.Hand;
            this.serialControl.EditBackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.serialControl.EditImage = global::AtsBasicDrivePanels.Properties.Resources.Pencil_Image;
            this.serialControl.EditImagePanelDockStyle = System.Windows.Forms.DockStyle.Fill;
            this.serialControl.IsOptionModule = false;
            this.serialControl.IsPortActive = false;
            this.serialControl.IsPortInEditMode = true;
            this.serialControl.Name = "serialControl";
            this.serialControl.PortModelId = "NET";
            this.serialControl.PortName = "-";
            this.serialControl.RegionColor = System.Drawing.Color.White;
            // 
            // AtsBasicDevicePortsDtmBaseSketchView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.deviceImageHolderPanel);
            this.Name = "AtsBasicDevicePortsDtmBaseSketchView";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.DIRECT;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.DIRECT;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.DIRECT;
            this.deviceImageHolderPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
