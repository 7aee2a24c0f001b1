/*
 * Drives a connect/disconnect zone that has two buttons and a picture-box switch. Each user action
 * goes to the presenter as a synchronous set-info request, and connection and screen state come
 * back through get-info requests. CreateHMIPresenter builds the presenter once, and the presenter
 * then calls the public Set* methods and Initialize, most of which move onto the UI thread with
 * BeginInvoke before touching controls. The picture box's Tag string, "0" or "1", records which
 * way the switch last went, and clicking the picture box passes the click on to the matching
 * button. Zone enabling goes through ZoneBase's EnabledZone and AllowedZone, which combine the
 * zone's enabled and allowed flags.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DeviceView.ControlPanel.BaseZone;
using GUILibraryInterfaces.UIPresenter;
using DeviceView.ControlPanel.Properties;
using Label = System.Windows.Forms.Label;

namespace DeviceView.ControlPanel.ATVZones
{
    public class ATVActivateZone : ZoneBase
    {
        /// <summary>
        /// Read fresh from the presenter at the start of every Initialize call; only Initialize
        /// uses it.
        /// </summary>
        private bool isConnected;
        private bool serviceBackgroundRun;
        /// <summary>
        /// Typed callback that UpdateZoneButtons uses to re-post itself, with its bool argument,
        /// onto the UI thread.
        /// </summary>
        private delegate void UpdateZoneButtonsDelegate(bool state);

        #region Keys
        /// <summary>
        /// Info ids passed as the InfoId of the presenter's get and set requests.
        /// </summary>
        private const string COMMAND_CONNECT = "COMMAND_CONNECT";
        private const string COMMAND_DISCONNECT = "COMMAND_DISCONNECT";
        private const string STATE_IS_CONNECTED = "STATE_IS_CONNECTED";
        private const string STOP_BACKGROUND_SERVICE = "STOP_BACKGROUND_SERVICE";
        private const string IS_CONNECTED_STATUS = "IS_CONNECTED_STATUS";
        private const string SAFETY_DIALOG = "SAFETY_DIALOG";
        private const string SERVICE_BACKGROUND_RUN = "SERVICE_BACKGROUND_RUN";
        private const string ControlPanelDisableScreen = "ControlPanelDisableScreen";
        #endregion
        /// <summary>
        /// Starts with the zone disabled, the switch showing the disabled image and the disconnect
        /// button off, so nothing is usable until SetEnabledZone(true) is applied.
        /// </summary>
        public ATVActivateZone()
        {
            InitializeComponent();
            EnabledZone(false);
            pbControlSwitch.Image = Resources.ControlDisable;
            btnInactive.Enabled = false;
        }

        #region IZone
        /// <summary>
        /// Builds the presenter on the first call and caches it in zoneBasePresenter; later calls
        /// return that same instance whatever id they pass.
        /// </summary>
        public override HMIPresenter CreateHMIPresenter(string id)
        {
            return zoneBasePresenter ?? (zoneBasePresenter = new ATVActiveZonePresenter(id, this));
        }

        public override void Initialize()
        {
            // The status is fetched before the thread check, so a call from a worker thread sends
            // this request once there and again when the re-posted Initialize runs on the UI
            // thread. The cast needs a boolean response.
            isConnected = (bool)zoneBasePresenter.SendGetInfoRequest(IS_CONNECTED_STATUS);
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker) Initialize);
                return;
            }
            // When already connected, the connection is taken down in three steps: a disconnect
            // command, the connected state set to false, then the background-service stop request
            // with an empty string as its value.
            if (isConnected)
            {
                if (zoneBasePresenter != null)
                {
                    zoneBasePresenter.SendSetInfoRequest(COMMAND_DISCONNECT, true);
                    zoneBasePresenter.SendSetInfoRequest(STATE_IS_CONNECTED, false);
                }
                if (serviceBackgroundRun)
                {
                    serviceBackgroundRun = (bool)zoneBasePresenter.SendGetInfoRequest(SERVICE_BACKGROUND_RUN);
                }
                zoneBasePresenter.SendSetInfoRequest(STOP_BACKGROUND_SERVICE, "");
            }    
        }

        /// <summary>
        /// Moves to the UI thread, then lets ZoneBase.AllowedZone combine the allowed flag with the
        /// zone's enabled flag.
        /// </summary>
        public void SetAllowedZone(bool value)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => SetAllowedZone(value)));
                return;
            }
            AllowedZone(value);
        }

        /// <summary>
        /// Has no thread check, unlike the methods around it, so it must be called on the thread
        /// that owns the control.
        /// </summary>
        internal void SetInactiveBtnState(bool value)
        {
            btnInactive.Enabled = value;
        }
        /// <summary>
        /// Public entry for the presenter: re-posts itself to the UI thread and then applies the
        /// button states through UpdateZoneButtons.
        /// </summary>
        public void SetUpdateZoneButtons(bool value)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => SetUpdateZoneButtons(value)));
                return;
            }
            UpdateZoneButtons(value);
        }

        public void SetEnabledZone(bool value)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => SetEnabledZone(value)));
                return;
            }
            EnabledZone(value);
        }
        #endregion
        #region Control Events
        /// <summary>
        /// Connect path: the whole zone is disabled first, the connect command is sent, and then
        /// the disconnect button is re-enabled and the switch shows the enabled image.
        /// </summary>
        private void ActiveButton_Click(object sender, EventArgs e)
        {
            if (IsApplyButtonEnabled())
            {
                ButtonClickedEnabledState(btnActive, false);
                return;
            }
            EnabledZone(false);
            zoneBasePresenter.SendSetInfoRequest(COMMAND_CONNECT, true);
            btnInactive.Enabled = true;
            pbControlSwitch.Image = Resources.ControlEnable;
        }

        /// <summary>
        /// The result depends on the ControlPanelDisableScreen answer. If it is true, the zone is
        /// re-enabled, a disconnect command goes out, the switch shows the disabled image and the
        /// connect button becomes usable again. If it is false, no command is sent: btnInactive
        /// goes back to unpressed and enabled, and the switch returns to the enabled image with Tag
        /// "1". That undoes the flip pbControlSwitch_Click made before passing the click here, so
        /// the image and tag match again.
        /// </summary>
        private void InactiveButton_Click(object sender, EventArgs e)
        {
            if ((bool)zoneBasePresenter.SendGetInfoRequest(ControlPanelDisableScreen))
            {
                EnabledZone(true);
                zoneBasePresenter.SendSetInfoRequest(COMMAND_DISCONNECT, true);
                pbControlSwitch.Image = Resources.ControlDisable;
                btnActive.Enabled= true;
            }
            else
            {
                ButtonClickedEnabledState(btnInactive, false);
                pbControlSwitch.Image = Resources.ControlEnable;
                pbControlSwitch.Tag = "1";
            }
        }

        /// <summary>
        /// Copies a connection state onto the buttons. With state true, btnActive is drawn pressed
        /// and disabled, btnInactive unpressed and enabled, and the switch shows the enabled image;
        /// state false reverses all three.
        /// </summary>
        private void UpdateZoneButtons(bool state)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new UpdateZoneButtonsDelegate(UpdateZoneButtons), new object[] { state });
                return;
            }
            ButtonClickedEnabledState(btnActive, state);
            ButtonClickedEnabledState(btnInactive, !state);
            pbControlSwitch.Image = state ? Resources.ControlEnable : Resources.ControlDisable;
        }

        /// <summary>
        /// Tag "0" means the switch is off: it flips to "1" with the enabled image and passes the
        /// click to btnActive. Any other tag flips to "0" with the disabled image and passes the
        /// click to btnInactive. InitializeComponent sets the starting tag to "0".
        /// </summary>
        private void pbControlSwitch_Click(object sender, EventArgs e)
        {
            if (pbControlSwitch.Tag.ToString() == "0")
            {
                pbControlSwitch.Image = Resources.ControlEnable;
                pbControlSwitch.Tag = "1";

                btnActive.PerformClick();
            }
            else
            {
                pbControlSwitch.Image = Resources.ControlDisable;
                pbControlSwitch.Tag = "0";

                btnInactive.PerformClick();
            }
        }

        /// <summary>
        /// Text is cleared on every paint so that later paints show only the resource label that
        /// ButtonPaint draws centred, not the button's own caption.
        /// </summary>
        private void btnActive_Paint(object sender, PaintEventArgs e)
        {
            btnActive.Text = "";
            Button btn = sender as Button;
            ButtonPaint(btn, e, Resources.Label_Enable);
        }

        private void btnInactive_Paint(object sender, PaintEventArgs e)
        {
            btnInactive.Text = "";
            Button btn = sender as Button;
            ButtonPaint(btn, e, Resources.Label_Disable);
        }
        #endregion

        #region Designer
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ATVActivateZone));
            this.lblCommand = new System.Windows.Forms.Label();
            this.panelCommand = new System.Windows.Forms.Panel();
            this.btnActive = new System.Windows.Forms.Button();
            this.btnInactive = new System.Windows.Forms.Button();
            this.shapeContainer1 = new Microsoft.VisualBasic.PowerPacks.ShapeContainer();
            this.lineShapePartition = new Microsoft.VisualBasic.PowerPacks.LineShape();
            this.pbControlSwitch = new System.Windows.Forms.PictureBox();
            this.panelCommand.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbControlSwitch)).BeginInit();
            this.SuspendLayout();
            // 
            // lblCommand
            // 
            resources.ApplyResources(this.lblCommand, "lblCommand");
            this.lblCommand.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(98)))), ((int)(((byte)(100)))), ((int)(((byte)(105)))));
            this.lblCommand.Name = "lblCommand";
            // 
            // panelCommand
            // 
            this.panelCommand.Controls.Add(this.btnActive);
            this.panelCommand.Controls.Add(this.btnInactive);
            resources.ApplyResources(this.panelCommand, "panelCommand");
            this.panelCommand.Name = "panelCommand";
            // 
            // btnActive
            // 
            this.btnActive.BackColor = System.Drawing.Color.White;
            this.btnActive.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(127)))), ((int)(((byte)(0)))));
            resources.ApplyResources(this.btnActive, "btnActive");
            this.btnActive.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnActive.Name = "btnActive";
            this.btnActive.UseVisualStyleBackColor = true;
            this.btnActive.Click += new System.EventHandler(this.ActiveButton_Click);
            this.btnActive.Paint += new System.Windows.Forms.PaintEventHandler(this.btnActive_Paint);
            // 
            // btnInactive
            // 
            this.btnInactive.BackColor = System.Drawing.Color.White;
            this.btnInactive.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(127)))), ((int)(((byte)(0)))));
            resources.ApplyResources(this.btnInactive, "btnInactive");
            this.btnInactive.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnInactive.Name = "btnInactive";
            this.btnInactive.UseVisualStyleBackColor = true;
            this.btnInactive.Click += new System.EventHandler(this.InactiveButton_Click);
            this.btnInactive.Paint += new System.Windows.Forms.PaintEventHandler(this.btnInactive_Paint);
            // 
            // shapeContainer1
            // 
            resources.ApplyResources(this.shapeContainer1, "shapeContainer1");
            this.shapeContainer1.Name = "shapeContainer1";
            this.shapeContainer1.Shapes.AddRange(new Microsoft.VisualBasic.PowerPacks.Shape[] {
            this.lineShapePartition});
            this.shapeContainer1.TabStop = false;
            // 
            // lineShapePartition
            // 
            resources.ApplyResources(this.lineShapePartition, "lineShapePartition");
            this.lineShapePartition.Name = "lineShapePartition";
            // 
            // pbControlSwitch
            // 
            this.pbControlSwitch.Image = global::DeviceView.ControlPanel.Properties.Resources.ControlDisable;
            this.pbControlSwitch.InitialImage = global::DeviceView.ControlPanel.Properties.Resources.ControlDisable;
            resources.ApplyResources(this.pbControlSwitch, "pbControlSwitch");
            this.pbControlSwitch.Name = "pbControlSwitch";
            this.pbControlSwitch.TabStop = false;
            this.pbControlSwitch.Tag = "0";
            this.pbControlSwitch.Click += new System.EventHandler(this.pbControlSwitch_Click);
            // 
            // ATVActivateZone
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.pbControlSwitch);
            this.Controls.Add(this.panelCommand);
            this.Controls.Add(this.lblCommand);
            this.Controls.Add(this.shapeContainer1);
            resources.ApplyResources(this, "$this");
            this.Name = "ATVActivateZone";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Replace;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Replace;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Replace;
            this.panelCommand.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbControlSwitch)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private Label lblCommand;
        private Panel panelCommand;
        private Button btnActive;
        private Microsoft.VisualBasic.PowerPacks.ShapeContainer shapeContainer1;
        private Button btnInactive;
        private Microsoft.VisualBasic.PowerPacks.LineShape lineShapePartition;
        /// <summary>
        /// Tag holds the switch position as the string "0" or "1"; pbControlSwitch_Click and
        /// InactiveButton_Click keep it matched to the image.
        /// </summary>
        private PictureBox pbControlSwitch;
        #endregion
    }
}
