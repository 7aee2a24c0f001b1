/*
 * Shows an autotune zone whose two buttons each send a fixed command path to the presenter as a
 * set-info request with value true. The presenter drives it through three methods.
 * SetUpdateZoneButtons sets the zone's enabled flag and then the buttons. ChangeZoneState sets the
 * buttons directly from a fault-or-running flag. SetAutotuneAllowedStatus sets the allowed flag
 * held by ZoneBase. A static isInFault flag, shared by every instance, can keep the buttons off
 * during SetUpdateZoneButtons.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DeviceView.ControlPanel.BaseZone;
using DeviceView.ControlPanel.Properties;
using GUILibraryInterfaces.UIPresenter;
using ContentAlignment = System.Drawing.ContentAlignment;
using Label = System.Windows.Forms.Label;

namespace DeviceView.ControlPanel.ATVZones
{
    public class ATVAutotuneZone : ZoneBase
    {
        /// <summary>
        /// Static, so one value covers all instances. Only AskToChangeAutotuneButtonState reads it,
        /// and ChangeZoneState's parameter of the same name does not write it.
        /// </summary>
        internal static bool isInFault;
        /// <summary>
        /// Starts disabled; the zone stays unusable until SetUpdateZoneButtons(true) runs while the
        /// zone is allowed.
        /// </summary>
        public ATVAutotuneZone()
        {
            InitializeComponent();
            EnabledZone(false);
        }

        #region Overrides

        public override void Initialize() { }

        public override HMIPresenter CreateHMIPresenter(string id)
        {
            return zoneBasePresenter ?? (zoneBasePresenter = new ATVAutotuneZonePresenter(id, this));
        }

        /// <summary>
        /// Example: with value true and the zone allowed, EnabledZone turns the zone on, and both
        /// buttons follow true unless isInFault is set. With false, the zone goes off and the
        /// buttons keep their own Enabled values, because AskToChangeAutotuneButtonState acts only
        /// while the zone is enabled.
        /// </summary>
        public void SetUpdateZoneButtons(bool value)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker) (() => SetUpdateZoneButtons(value)));
                return;
            }
            EnabledZone(value);
            AskToChangeAutotuneButtonState(value);
        }

        /// <summary>
        /// Button changes are skipped entirely while the zone itself is disabled. A fault forces
        /// both buttons off even when value is true.
        /// </summary>
        private void AskToChangeAutotuneButtonState(bool value)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => AskToChangeAutotuneButtonState(value)));
                return;
            }

            if (Enabled)
            {
                if (isInFault == false)
                {
                    btnAutotune.Enabled = value;
                    btnAutoTuneClr.Enabled = value;
                }
                else
                {
                    btnAutotune.Enabled = false;
                    btnAutoTuneClr.Enabled = false;
                }
            }
        }

        /// <summary>
        /// The parameter hides the static field, so only the passed flag is used: false enables
        /// both buttons and true disables both, with no check of the zone's own Enabled state.
        /// </summary>
        public void ChangeZoneState(bool isInFault)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => ChangeZoneState(isInFault)));
                return;
            }
            if (isInFault == false)
            {
                btnAutotune.Enabled = true;
                btnAutoTuneClr.Enabled = true;
            }
            else
            {
                btnAutotune.Enabled = false;
                btnAutoTuneClr.Enabled = false;
            }
        }

        /// <summary>
        /// AllowedZone moves to the UI thread itself, so no thread check is needed here.
        /// </summary>
        public void SetAutotuneAllowedStatus(bool value)
        {
            AllowedZone(value);
        }
        #endregion
        #region Event handlers
        /// <summary>
        /// The whole command path is the InfoId and true is its value; the returned response is not
        /// used.
        /// </summary>
        private void btnAutotune_Click(object sender, EventArgs e)
        {
            zoneBasePresenter.SendSetInfoRequest("MDL#Environment|CFG#ATVCommandState|PRM#Command_Autotune|ATB#command.state", true);
        }

        private void btnAutoTuneClr_Click(object sender, EventArgs e)
        {
            zoneBasePresenter.SendSetInfoRequest("MDL#Environment|CFG#ATVCommandState|PRM#Command_Autotune_CLR|ATB#command.state", true);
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ATVAutotuneZone));
            this.controlsPanel = new System.Windows.Forms.Panel();
            this.rectangleShapeStatus = new Microsoft.VisualBasic.PowerPacks.RectangleShape();
            this.shapeContainer1 = new Microsoft.VisualBasic.PowerPacks.ShapeContainer();
            this.lblAutotune = new System.Windows.Forms.Label();
            this.btnAutotune = new System.Windows.Forms.Button();
            this.btnAutoTuneClr = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // controlsPanel
            // 
            resources.ApplyResources(this.controlsPanel, "controlsPanel");
            this.controlsPanel.Name = "controlsPanel";
            // 
            // rectangleShapeStatus
            // 
            resources.ApplyResources(this.rectangleShapeStatus, "rectangleShapeStatus");
            this.rectangleShapeStatus.BackColor = System.Drawing.Color.White;
            this.rectangleShapeStatus.Name = "rectangleShapeStatus";
            // 
            // shapeContainer1
            // 
            resources.ApplyResources(this.shapeContainer1, "shapeContainer1");
            this.shapeContainer1.Name = "shapeContainer1";
            this.shapeContainer1.Shapes.AddRange(new Microsoft.VisualBasic.PowerPacks.Shape[] {
            this.rectangleShapeStatus});
            this.shapeContainer1.TabStop = false;
            // 
            // lblAutotune
            // 
            this.lblAutotune.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.lblAutotune, "lblAutotune");
            this.lblAutotune.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(98)))), ((int)(((byte)(100)))), ((int)(((byte)(105)))));
            this.lblAutotune.Name = "lblAutotune";
            // 
            // btnAutotune
            // 
            resources.ApplyResources(this.btnAutotune, "btnAutotune");
            this.btnAutotune.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnAutotune.Name = "btnAutotune";
            this.toolTip1.SetToolTip(this.btnAutotune, resources.GetString("btnAutotune.ToolTip"));
            this.btnAutotune.UseVisualStyleBackColor = true;
            this.btnAutotune.Click += new System.EventHandler(this.btnAutotune_Click);
            // 
            // btnAutoTuneClr
            // 
            resources.ApplyResources(this.btnAutoTuneClr, "btnAutoTuneClr");
            this.btnAutoTuneClr.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnAutoTuneClr.Name = "btnAutoTuneClr";
            this.toolTip1.SetToolTip(this.btnAutoTuneClr, resources.GetString("btnAutoTuneClr.ToolTip"));
            this.btnAutoTuneClr.UseVisualStyleBackColor = true;
            this.btnAutoTuneClr.Click += new System.EventHandler(this.btnAutoTuneClr_Click);
            // 
            // ATVAutotuneZone
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.btnAutoTuneClr);
            this.Controls.Add(this.btnAutotune);
            this.Controls.Add(this.lblAutotune);
            this.Controls.Add(this.shapeContainer1);
            resources.ApplyResources(this, "$this");
            this.Name = "ATVAutotuneZone";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Replace;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Replace;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Replace;
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel controlsPanel;
        private Microsoft.VisualBasic.PowerPacks.RectangleShape rectangleShapeStatus;
        private Microsoft.VisualBasic.PowerPacks.ShapeContainer shapeContainer1;
        private Label lblAutotune;
        private Button btnAutotune;
        private Button btnAutoTuneClr;
        private ToolTip toolTip1;
        #endregion
    }
}
