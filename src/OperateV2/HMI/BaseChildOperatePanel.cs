/*
 * Base WinForms panel that shows a header, a sub-header with add and modified icons, and a
 * vertical scrolling list of parameter controls, all driven by a ChildOperatePanelHmiPresenter.
 * BuildLayout fills the two titles from presenter queries. Subclasses build controls and hand them
 * to PopulateControls or AddParameterControl, and the presenter calls RemoveParamControl,
 * UpdateParameterControl and the visibility hook when backend events arrive. ParameterControls
 * maps parameter keys to their controls and has to stay in step with the children of
 * flowLayoutPanel1. Most entry points that touch controls check InvokeRequired first and re-post
 * themselves to the UI thread, so the presenter may call them from any thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.Common.PropertyModel;
using GUILibraryInterfaces.FunctionalPanel;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using Operate.Common;

namespace OperateV2.HMI
{
    public class BaseChildOperatePanel : FunctionalPanel
    {
        public BaseChildOperatePanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the header and then the sub-header after the base layout. Both read from
        /// hmiPresenter through a cast, so it must already hold a ChildOperatePanelHmiPresenter;
        /// CreateHMIPresenter stores one.
        /// </summary>
        public override void BuildLayout(String context)
        {
            try
            {
                base.BuildLayout(context);
                SetHeaderTitle();
                SetSubTitle();
            }
            catch (Exception ex)
            {
            }
        }

        public override HMIPresenter CreateHMIPresenter(string id)
        {
            // Created once and reused, so later calls return the stored presenter and ignore id.
            // Subclasses override this to install a derived presenter that their own casts rely
            // on.
            return hmiPresenter ?? (hmiPresenter = new ChildOperatePanelHmiPresenter(id, this));
        }

        /// <summary>
        /// Replaces the parameter controls shown on UI.
        /// </summary>
        /// <param name="parameterControls"></param>
        protected void PopulateControls(Control[] parameterControls)
        {
            try
            {
                if (InvokeRequired)
                {
                    // Posted asynchronously, so the caller returns before the controls are
                    // swapped.
                    BeginInvoke(new MethodInvoker(() => { PopulateControls(parameterControls); }));
                }
                else
                {
                    // Suspending layout around Clear and AddRange gives one layout pass for the
                    // whole batch instead of one per control. ResumeLayout(false) followed by
                    // PerformLayout then applies it once.
                    flowLayoutPanel1.SuspendLayout();
                    flowLayoutPanel1.Controls.Clear();

                    flowLayoutPanel1.Controls.AddRange(parameterControls);

                    flowLayoutPanel1.ResumeLayout(false);
                    flowLayoutPanel1.PerformLayout();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Updates the parameter human machine interface control.
        /// </summary>
        /// <param name="controlInfo">The control information.</param>
        public virtual void UpdateParameterControl(ParamControlInfo controlInfo)
        {
        }

        /// <summary>
        /// Visibility Change
        /// </summary>
        /// <param name="parameterId"></param>
        /// <param name="isHidden"></param>
        internal virtual void HideOrShowControlOnParameterVisibilityChanged(string parameterId, bool isHidden)
        {
            try
            {
                if (InvokeRequired)
                {
                    // Invoke, unlike the BeginInvoke used elsewhere in this class, blocks the
                    // calling thread until the UI thread has applied the change.
                    Invoke(new MethodInvoker(() =>
                        {
                            HideOrShowControlOnParameterVisibilityChanged(parameterId, isHidden);
                        }));
                }
                else
                {
                    Control panelControl;
                    // Unknown ids are ignored. isHidden true sets Visible to false, and false
                    // shows the control again.
                    if (ParameterControls.TryGetValue(parameterId, out panelControl))
                    {
                        panelControl.Visible = !isHidden;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Hook for subclasses. It receives the map carried by an ApplyGatingOffStatus event and
        /// does nothing here.
        /// </summary>
        internal virtual void ApplyGatingOffStatus(Dictionary<string, ParamControlInfo> dictParameterControlInfo)
        { }

        /// <summary>
        /// get information of requested parameter AND invokes 'AddParameterControl' method
        /// Sub classes should call base.AddParameter() methode and then pass requested info 
        /// into 'GetParameterControl'. This child class step  retuns control instance
        /// for requested information AND pass retured control instance into 'AddParameterControl' method.
        /// 'AddParameterControl' is responsible to add control into panel.
        /// </summary>
        /// <param name="controlInfo"></param>
        public virtual void AddParameter(ParamControlInfo controlInfo)
        { }


        /// <summary>
        /// Removes the parameter control with specific id from child panel.
        /// Public wrapper Methode
        /// </summary>
        /// <param name="parameterId">The identifier.</param>
        public void RemoveParamControl(string parameterId)
        {
            try
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(() =>
                        {
                            RemoveParamControl(parameterId);
                        }
                        ));
                    // The posted call repeats every check below on the UI thread.
                    return;
                }

                // Nothing can be removed before a subclass has created the map, and ids that are
                // not in it are ignored.
                if (ParameterControls == null)
                {
                    return;
                }

                Control parameterControl;
                ParameterControls.TryGetValue(parameterId, out parameterControl);
                if (parameterControl == null)
                {
                    return;
                }
                // Flag shared with subclasses. It is raised for the duration of the removal.
                SuspendControlsEvent = true;

                //UI Control remove events before removing
                UnRegisterControlEvents(parameterControl);

                // Handlers come off in the step before this one, before the control leaves the
                // panel and is disposed, so the row can no longer call back into this panel.
                flowLayoutPanel1.Controls.Remove(parameterControl);
                // The dictionary and the panel are updated together to keep them in step. The
                // control is disposed last, once it is no longer parented.
                ParameterControls.Remove(parameterId);
                parameterControl.Dispose();
                SuspendControlsEvent = false;

                // Display modified icon after removing a control.
                SetGroupModifiedIconVisibility(true);
            }
            catch (Exception ex)
            {
                // Unlike the other entry points in this class, a failure is written to the console
                // and rethrown to the caller.
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// UI Control remove Registered events
        /// </summary>
        /// <param name="parameterControl"></param>
        internal virtual void UnRegisterControlEvents(Control parameterControl)
        {
        }

        /// <summary>
        /// Add parameter control to vertical flowlayout
        /// </summary>
        /// <param name="parameterControl">The parameter control.</param>
        protected void AddParameterControl(Control parameterControl)
        {
            try
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(() => { AddParameterControl(parameterControl); }));
                    return;
                }

                // Left set after the add. OnPicBoxAddParameterClick is the method that clears it.
                SuspendControlsEvent = true;

                flowLayoutPanel1.SuspendLayout();
                flowLayoutPanel1.Controls.Add(parameterControl);
                flowLayoutPanel1.ResumeLayout(false);
                flowLayoutPanel1.PerformLayout();

                // The pencil icon starts hidden and marks that the group's contents have changed.
                // This class only ever sets it visible.
                SetGroupModifiedIconVisibility(true);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Swaps the add icon from any thread.
        /// </summary>
        protected void SetAddIconImage(Image image)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => { SetAddIconImage(image); }));
                return;
            }

            picBoxAddParameter.Image = null;
            picBoxAddParameter.Image = image;
        }

        private void SetSubTitle()
        {
            // The sub-header text comes from a synchronous presenter query. A null or empty text
            // leaves the label blank instead of hiding the row, unlike the header.
            var subTitle = ((ChildOperatePanelHmiPresenter)hmiPresenter).GetSubPanelHeader("GetSubPanelHeader");

            if (lblSubPanelHeader.InvokeRequired)
                {
                    lblSubPanelHeader.BeginInvoke((MethodInvoker)(() =>
                        {
                            lblSubPanelHeader.Text = subTitle;
                        }));
                    return;
                }
            lblSubPanelHeader.Text = subTitle;
        }

        private void SetGroupModifiedIconVisibility(bool isVisible)
        {
            picBoxGroupModified.Visible = isVisible;
        }

        private void SetHeaderTitle()
        {
            var panelHeader = ((ChildOperatePanelHmiPresenter)hmiPresenter).GetPanelHeader("GetPanelHeader");

            // A null or empty header hides the whole header strip. This method never makes it
            // visible again.
            if (string.IsNullOrEmpty(panelHeader))
            {
                pnlHeader.Visible = false;
            }
            else
            {
                lblHeader.Text = panelHeader;
            }
        }


        #region EVENTS

        /// <summary>
        /// Reports the current on-screen parameter order back to the presenter.
        /// </summary>
        protected virtual void OnPicBoxAddParameterClick(object sender, EventArgs e)
        {
            // Ignored while modification is not allowed.
            if (!AllowModification)
            {
                return;
            }

            // Walks the panel's children in display order and looks each one up by reference in
            // ParameterControls, so the list follows the screen order and skips children that are
            // not parameter controls. Example: the panel shows c then a and the map is {A: a, C:
            // c}, which gives [C, A]. The cost grows as children times map size.
            var parameterListInOrder = new List<string>();
            foreach (var panelControl in flowLayoutPanel1.Controls)
            {
                foreach (var parameterControl in ParameterControls)
                {
                    if (!panelControl.Equals(parameterControl.Value)) continue;
                    parameterListInOrder.Add(parameterControl.Key);
                    break;
                }
            }
            ((ChildOperatePanelHmiPresenter)hmiPresenter).AddOrRemoveParameters(parameterListInOrder);

            SuspendControlsEvent = false;
        }

        #endregion


        #region WINDOWS FORM DESIGNER SEGMENT


        /// <summary>
        /// Keyed by parameter code in MonitoringPanel. It stays null until a subclass assigns it.
        /// </summary>
        protected Dictionary<string, Control> ParameterControls;
        /// <summary>
        /// Set while controls are added or removed. This class writes it but never reads it.
        /// </summary>
        protected bool SuspendControlsEvent;

        #endregion

        #region WFD

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(Boolean disposing)
        {
            // Designer components are released only on an explicit dispose, not from the finalizer
            // path.
            if (disposing && components != null)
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
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.lblHeader = new System.Windows.Forms.Label();
            this.pnlSubPanelHeader = new System.Windows.Forms.Panel();
            this.picBoxAddParameter = new System.Windows.Forms.PictureBox();
            this.picBoxGroupModified = new System.Windows.Forms.PictureBox();
            this.lblSubPanelHeader = new System.Windows.Forms.Label();
            this.pnlLineDisplay = new System.Windows.Forms.Panel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.pnlHeader.SuspendLayout();
            this.pnlSubPanelHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picBoxAddParameter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picBoxGroupModified)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlHeader
            // 
            this.pnlHeader.AutoSize = true;
            this.pnlHeader.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlHeader.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.pnlHeader.Controls.Add(this.lblHeader);
            this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Padding = new System.Windows.Forms.Padding(3);
            this.pnlHeader.Size = new System.Drawing.Size(720, 34);
            this.pnlHeader.TabIndex = 0;
            // 
            // lblHeader
            // 
            this.lblHeader.AutoSize = true;
            this.lblHeader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblHeader.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHeader.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(61)))), ((int)(((byte)(205)))), ((int)(((byte)(88)))));
            this.lblHeader.Location = new System.Drawing.Point(3, 3);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(63, 28);
            this.lblHeader.TabIndex = 0;
            this.lblHeader.Text = "label1";
            // 
            // pnlSubPanelHeader
            // 
            this.pnlSubPanelHeader.AutoSize = true;
            this.pnlSubPanelHeader.Controls.Add(this.picBoxAddParameter);
            this.pnlSubPanelHeader.Controls.Add(this.picBoxGroupModified);
            this.pnlSubPanelHeader.Controls.Add(this.lblSubPanelHeader);
            this.pnlSubPanelHeader.Controls.Add(this.pnlLineDisplay);
            this.pnlSubPanelHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlSubPanelHeader.Location = new System.Drawing.Point(0, 34);
            this.pnlSubPanelHeader.Margin = new System.Windows.Forms.Padding(0);
            this.pnlSubPanelHeader.Name = "pnlSubPanelHeader";
            this.pnlSubPanelHeader.Padding = new System.Windows.Forms.Padding(4);
            this.pnlSubPanelHeader.Size = new System.Drawing.Size(720, 35);
            this.pnlSubPanelHeader.TabIndex = 1;
            // 
            // picBoxAddParameter
            // 
            this.picBoxAddParameter.Image = global::OperateV2.HMI.Properties.Resources.Add_Green;
            this.picBoxAddParameter.Location = new System.Drawing.Point(513, 5);
            this.picBoxAddParameter.Name = "picBoxAddParameter";
            this.picBoxAddParameter.Padding = new System.Windows.Forms.Padding(4);
            this.picBoxAddParameter.Size = new System.Drawing.Size(25, 23);
            this.picBoxAddParameter.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picBoxAddParameter.TabIndex = 3;
            this.picBoxAddParameter.TabStop = false;
            this.picBoxAddParameter.Click += new System.EventHandler(this.OnPicBoxAddParameterClick);
            // 
            // picBoxGroupModified
            // 
            this.picBoxGroupModified.Image = global::OperateV2.HMI.Properties.Resources.pencil;
            this.picBoxGroupModified.Location = new System.Drawing.Point(544, 5);
            this.picBoxGroupModified.Name = "picBoxGroupModified";
            this.picBoxGroupModified.Padding = new System.Windows.Forms.Padding(4);
            this.picBoxGroupModified.Size = new System.Drawing.Size(25, 23);
            this.picBoxGroupModified.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picBoxGroupModified.TabIndex = 2;
            this.picBoxGroupModified.TabStop = false;
            this.picBoxGroupModified.Visible = false;
            // 
            // lblSubPanelHeader
            // 
            this.lblSubPanelHeader.AutoSize = true;
            this.lblSubPanelHeader.Font = new System.Drawing.Font("Segoe UI Semibold", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSubPanelHeader.ForeColor = System.Drawing.Color.DimGray;
            this.lblSubPanelHeader.Location = new System.Drawing.Point(36, 4);
            this.lblSubPanelHeader.Name = "lblSubPanelHeader";
            this.lblSubPanelHeader.Size = new System.Drawing.Size(53, 23);
            this.lblSubPanelHeader.TabIndex = 0;
            this.lblSubPanelHeader.Text = "label1";
            // 
            // pnlLineDisplay
            // 
            this.pnlLineDisplay.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.pnlLineDisplay.Location = new System.Drawing.Point(7, 15);
            this.pnlLineDisplay.Name = "pnlLineDisplay";
            this.pnlLineDisplay.Size = new System.Drawing.Size(500, 4);
            this.pnlLineDisplay.TabIndex = 1;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoScroll = true;
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 69);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(720, 435);
            this.flowLayoutPanel1.TabIndex = 2;
            this.flowLayoutPanel1.WrapContents = false;
            // 
            // BaseChildOperatePanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.pnlSubPanelHeader);
            this.Controls.Add(this.pnlHeader);
            this.Name = "BaseChildOperatePanel";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.NA;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.NA;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.NA;
            this.Size = new System.Drawing.Size(720, 504);
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            this.pnlSubPanelHeader.ResumeLayout(false);
            this.pnlSubPanelHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picBoxAddParameter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picBoxGroupModified)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private IContainer components;
        private Panel pnlHeader;
        private Label lblHeader;
        private Panel pnlSubPanelHeader;
        private Label lblSubPanelHeader;
        private Panel pnlLineDisplay;
        /// <summary>
        /// Runs top-down without wrapping and with auto-scroll, so the parameter controls stack in
        /// one vertical column below the two headers.
        /// </summary>
        private FlowLayoutPanel flowLayoutPanel1;
        /// <summary>
        /// Hidden until a parameter control is added or removed.
        /// </summary>
        private PictureBox picBoxGroupModified;
        private PictureBox picBoxAddParameter;

        #endregion
    }
}
