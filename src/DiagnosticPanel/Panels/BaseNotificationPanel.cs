/*
 * A WinForms notification panel that lists notification controls in a flow layout, with a header,
 * a parameter table for the selected notification and a progress indicator. BuildLayout runs once
 * per layout cycle, guarded by isInitialized, and DestroyLayout resets that guard and tears the
 * list down. Subclasses fill the panel through AddControl or AddControls, which wire each
 * control's SelectionChanged and ProbableCauseMouseHovered events and keep the Notifications list
 * in step with flowLayoutPanel. A selection recolours every notification and asks the
 * BaseNotificationPanelPresenter made in CreateHMIPresenter for that notification's context
 * parameters. Most public setters marshal onto the UI thread with BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DiagnosticPanel.Properties;
using GUILibrary.Controls.WindowsForms.CollapsablePanel;
using HMIDeviceLibrary.SketchView;
using GUILibraryInterfaces.UIPresenter;
using GUILibraryInterfaces.Common.PropertyModel;
namespace DiagnosticPanel.Panels
{
    /// <summary>
    /// Base panel that subclasses extend through the virtual InitializePanel,
    /// UploadFaultContextData, AddControl, AddControls, RemoveControl and
    /// SelectMostRecentNotification members.
    /// </summary>
    public class BaseNotificationPanel : SketchViewBase
    {
        int splitterDistance;
        /// <summary>
        /// Backs the Minimize property and is only stored and returned in this class.
        /// </summary>
        bool isMinimized = true;
        /// <summary>
        /// Starts true and UpdateSupportsParameterList only ever sets it to false, so once the
        /// parameter list is dropped it is not restored.
        /// </summary>
        bool isParamListSupported = true;
        /// <summary>
        /// Set at the end of BuildLayout and cleared in DestroyLayout, so a BuildLayout after a
        /// DestroyLayout runs the full setup again.
        /// </summary>
        bool isInitialized;
        /// <summary>
        /// Flipped by ToggleParameterDetailsExpansion on each click of pictureBoxParameter.
        /// </summary>
        bool _isParameterDetailsMinimized = true;
        /// <summary>
        /// Mirrors the INotificationControl children of flowLayoutPanel; it is created on the first
        /// add and set back to null when the last control is removed or the panel is cleared, so
        /// subclasses must check it for null.
        /// </summary>
        protected IList<INotificationControl> Notifications;
        /// <summary>
        /// Set by OnSelectionChanged to the control whose Id and Key matched; DestroyLayout copies
        /// its Id into lastSelectedControlId.
        /// </summary>
        protected INotificationControl selectedControl;
        /// <summary>
        /// Keeps the id of the selected notification across DestroyLayout, after the controls
        /// themselves have been cleared.
        /// </summary>
        protected string lastSelectedControlId;
        /// <summary>
        /// Holds the last ShowProgress request made before the window handle existed, so
        /// BaseNotificationPanel_HandleCreated can apply it once the handle is created.
        /// </summary>
        bool showProgressBeforeHandleCreated;

        private System.ComponentModel.IContainer components;
        private CustomPanel cPanel2;
        private System.Windows.Forms.Panel BasicNotificationInfoPanel;
        private System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.Panel mainPanel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel;
        private System.Windows.Forms.Panel parametersListHeader;
        private System.Windows.Forms.Label lblParameterListHeader;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.PictureBox pictureBoxParameter;
        private System.Windows.Forms.Panel parametersDetailPanel;
        private System.Windows.Forms.Panel advancedErrorPanel;
        private System.Windows.Forms.Panel parameterDetailsDataTable;
        private ParameterListUC parameterListControl;
        private System.Windows.Forms.Label descriptionLabel;
        private System.Windows.Forms.Label codeLabel;
        private System.Windows.Forms.Label CNRlabel;
        private System.Windows.Forms.Label timeLabel;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.PictureBox picBoxShowProgress;
        private System.Windows.Forms.Label lblModule;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label lblProgress;

        Size OrginalSize { get; set; }
        /// <summary>
        /// Off the UI thread the setter only queues the change with BeginInvoke, so reading Header
        /// straight after setting it can still return the old text; the other marshalled setters
        /// below behave the same way.
        /// </summary>
        public string Header
        {
            get { return lblHeader.Text; }
            set
            {
                if (lblHeader.InvokeRequired)
                {
                    this.BeginInvoke(new MethodInvoker(() =>
                    {

                        lblHeader.Text = value;

                    }));
                }
                else
                {
                    lblHeader.Text = value;
                }
               
            }
        }

        public Color HeaderForeColor
        {
            get { return lblHeader.ForeColor; }
            set
            {
                if (lblHeader.InvokeRequired)
                {
                    this.BeginInvoke(new MethodInvoker(() =>
                    {

                        lblHeader.ForeColor = value;
                    }));
                }
                else
                {
                    lblHeader.ForeColor = value;
                }
            }
        }

        public string Header2
        {
            get { return lblParameterListHeader.Text; }
            set
            {
                if (lblParameterListHeader.InvokeRequired)
                {
                    this.BeginInvoke(new MethodInvoker(() =>
                    {

                        lblParameterListHeader.Text = value;

                    }));
                }
                else
                {
                    lblParameterListHeader.Text = value;
                }
            }
        }

        public bool ParametersDetailsVisibility
        {
            get { return parametersDetailPanel.Visible; }
            set
            {
                if (parametersDetailPanel.InvokeRequired)
                {
                    this.BeginInvoke(new MethodInvoker(() =>
                    {

                        parametersDetailPanel.Visible = value;

                    }));
                }
                else
                {
                    parametersDetailPanel.Visible = value;
                }
            }
        }

        public Color Header2ForeColor
        {
            get { return lblParameterListHeader.ForeColor; }
            set
            {
                if (lblParameterListHeader.InvokeRequired)
                {
                    this.BeginInvoke(new MethodInvoker(() =>
                    {

                        lblParameterListHeader.ForeColor = value;

                    }));
                }
                else
                {
                    lblParameterListHeader.ForeColor = value;
                }
            }
        }

        /// <summary>
        /// The getter reads DataSource directly without marshalling, so call it from the UI thread;
        /// OnSelectionChanged assigns this property with each context table it receives.
        /// </summary>
        public DataTable ParameterList
        {
            get { return parameterListControl.DataSource; }
            set
            {
                if (parameterListControl.InvokeRequired)
                {
                    this.BeginInvoke(new MethodInvoker(() =>
                    {

                        parameterListControl.DataSource = value;
                     
                    }));
                }
                else
                {
                    parameterListControl.DataSource = value;
                 
                }
            }

        }

        /// <summary>
        /// Setting true has no effect; setting false disposes the parameter list control for good
        /// through UpdateSupportsParameterList.
        /// </summary>
        public bool SupportsParameterList
        {
            get
            {
                return isParamListSupported;

            }

            set
            {
                UpdateSupportsParameterList(value);
            }


        }

        public bool ParameterListVisible
        {

            get
            {
                return parameterListControl.Visible;
            }

            set
            {
                if (parameterListControl.InvokeRequired)
                {
                    this.BeginInvoke(new MethodInvoker(() =>
                    {

                        parameterListControl.Visible = value;

                    }));
                }
                else
                {
                    parameterListControl.Visible = value;
                }
            }
        }

        /// <summary>
        /// Only stores the flag; nothing in this class changes the layout when it is set.
        /// </summary>
        public bool Minimize
        {
            get { return isMinimized; }
            set { isMinimized = value; }
        }

        public Padding NotificationAreaPadding
        {
            get { return flowLayoutPanel.Padding; }
            set
            {
                if (flowLayoutPanel.InvokeRequired)
                {
                    this.BeginInvoke(new MethodInvoker(() =>
                    {

                        flowLayoutPanel.Padding = value;
                        
                    }));
                }
                else
                {
                    flowLayoutPanel.Padding = value;
                   
                }
            }
        }

        public string TimeLabel
        {
            get { return timeLabel.Text; }
            set
            {
                if (timeLabel.InvokeRequired)
                {
                    this.BeginInvoke(new MethodInvoker(() =>
                    {

                        timeLabel.Text = value;

                    }));
                }
                else
                {
                    timeLabel.Text = value;
      
                }
            }
        }

        /// <summary>
        /// Returns the live Notifications list itself, which is null while no notification has been
        /// added.
        /// </summary>
        public IList<INotificationControl> NotificationControls
        {
            get
            {
                return Notifications;
            }
        }

        /// <summary>
        /// The label texts are set after InitializeComponent because that call creates the labels
        /// and applies resource text that these Resources strings then override.
        /// </summary>
        public BaseNotificationPanel()
        {
            InitializeComponent();
            codeLabel.Text = Resources.CODE;
            descriptionLabel.Text = Resources.DESCRIPTION;
            timeLabel.Text = Resources.TIME;
            CNRlabel.Text = Resources.CAUSE_REMEDY;
        }

        /// <summary>
        /// Repeated calls are ignored until DestroyLayout clears isInitialized. Each first call
        /// sets painting styles, hides the parameter list and progress indicator, runs the
        /// InitializePanel hook and hooks HandleCreated.
        /// </summary>
        public override void BuildLayout(string context)
        {
            if (!isInitialized)
            {
                base.BuildLayout(context);
                this.DoubleBuffered = true;
                this.SetStyle(ControlStyles.UserPaint
                                  | ControlStyles.AllPaintingInWmPaint
                                  | ControlStyles.OptimizedDoubleBuffer,
                                  true);
                // Applies the style bits set just above to the existing control.
                UpdateStyles();
                ParameterListVisible = false;
                picBoxShowProgress.Visible = false;
                InitializePanel();
                // Removed again in DestroyLayout, so repeated build and destroy cycles do not
                // stack handlers.
                HandleCreated += BaseNotificationPanel_HandleCreated;
                isInitialized = true;
            }
        }

        /// <summary>
        /// Replays the progress state requested before the handle existed; the stored flag is not
        /// reset afterwards.
        /// </summary>
        void BaseNotificationPanel_HandleCreated(object sender, EventArgs e)
        {
            ShowProgress(showProgressBeforeHandleCreated);
        }

        /// <summary>
        /// The presenter is created at most once; with a null or empty id and no presenter yet,
        /// this returns null. Other members cast SketchViewPresenter to
        /// BaseNotificationPanelPresenter and rely on it being set here.
        /// </summary>
        public override HMIPresenter CreateHMIPresenter(string id)
        {
            if (SketchViewPresenter == null && !string.IsNullOrEmpty(id))
            {
                SketchViewPresenter = new BaseNotificationPanelPresenter(id, this);
            }
            return SketchViewPresenter;
        }
        /// <summary>
        /// Detaches this panel's SelectionChanged handler from every notification, removes the
        /// controls from flowLayoutPanel and drops the Notifications list. It then remembers the
        /// selected id for the next build.
        /// </summary>
        public override void DestroyLayout()
        {
            HandleCreated -= BaseNotificationPanel_HandleCreated;
            isInitialized = false;
            base.DestroyLayout();
            Control.ControlCollection ctrlCollection = flowLayoutPanel.Controls;
            int ctrlCount = ctrlCollection.Count;
            //  Destroy all notification controls
            if (ctrlCount > 0)
            {
                foreach (var c in ctrlCollection)
                {
                    INotificationControl ctrl = c as INotificationControl;
                    if (ctrl != null)
                    {
                        ctrl.SelectionChanged -= OnSelectionChanged;
                    }
                }
                // ControlCollection.Clear removes the controls from the panel without disposing
                // them.
                flowLayoutPanel.Controls.Clear();
                Notifications.Clear();
                Notifications = null;
            }
            // Only a selected control with a non-empty Id overwrites the stored id, so an earlier
            // value survives otherwise.
            if (selectedControl != null && !string.IsNullOrEmpty(selectedControl.Id))
            {
                lastSelectedControlId = selectedControl.Id;
            }
        }

        protected virtual void InitializePanel()
        {

        }

        protected virtual void UploadFaultContextData()
        {
        }

        /// <summary>
        /// Appends the control to the flow layout, subscribes to its events, records it in
        /// Notifications and marks it selected. The first add creates the list and shows the
        /// parameter list. It returns true even when the argument is not a Control and nothing was
        /// added.
        /// </summary>
        protected virtual bool AddControl(INotificationControl control)
        {
            SuspendLayout();
            Control ctrl = control as Control;
            if (ctrl != null)
            {
                flowLayoutPanel.Controls.Add(ctrl);
                control.SelectionChanged += OnSelectionChanged;
                control.ProbableCauseMouseHovered += OnProbableCauseMouseHovered;
                if (Notifications == null)
                {
                    Notifications = new List<INotificationControl>();
                    ParameterListVisible = true;
                }

                Notifications.Add(control);
                control.Selected = true;
            }
            ResumeLayout();
            return true;
        }


        /// <summary>
        /// Before the handle exists the request is only stored; on a worker thread it re-queues
        /// itself on the UI thread; otherwise it shows or hides the progress image and label
        /// together.
        /// </summary>
        public void ShowProgress(bool show)
        {
            if (!IsHandleCreated)
            {
                showProgressBeforeHandleCreated = show;
                return;
            }
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    ShowProgress(show);

                }));
                return;
            }
            picBoxShowProgress.Visible = show;
            lblProgress.Visible = show;
        }

        /// <summary>
        /// Shows the presenter's probable cause for the hovered notification beside its picture box
        /// for 30000 ms (30 seconds); an empty or null text shows no tooltip.
        /// </summary>
        void OnProbableCauseMouseHovered(System.Windows.Forms.PictureBox probableCausePictureBox, string id)
        {
            string probableCause = ((BaseNotificationPanelPresenter)SketchViewPresenter).GetProbableCause(id);
            if (!string.IsNullOrEmpty(probableCause))
            {
                toolTip1.Show(probableCause, probableCausePictureBox,30000);
            }
        }

        /// <summary>
        /// Adds each control the same way AddControl does, but inside a single SuspendLayout and
        /// ResumeLayout pass, then hides the progress indicator after the whole batch is in.
        /// </summary>
        protected virtual void AddControls(List<INotificationControl> controlsCollection)
        {
            SuspendLayout();
            foreach (INotificationControl control in controlsCollection)
            {
                Control ctrl = control as Control;
                if (ctrl != null)
                {
                    flowLayoutPanel.Controls.Add(ctrl);
                    control.SelectionChanged += OnSelectionChanged;
                    control.ProbableCauseMouseHovered += OnProbableCauseMouseHovered;
                    if (Notifications == null)
                    {
                        Notifications = new List<INotificationControl>();
                        ParameterListVisible = true;
                    }

                    Notifications.Add(control);
                    control.Selected = true;
                }
            }
            ResumeLayout();
            ShowProgress(false);
        }

        /// <summary>
        /// Removes the first notification whose Id matches, from both Notifications and
        /// flowLayoutPanel. For example, with A, B and C at child indexes 0, 1 and 2, removing B
        /// drops index 1 and then selects A, now at index 0. Removing the last control hides the
        /// parameter list and nulls Notifications. A null or empty id, or an id that matches
        /// nothing, changes nothing.
        /// </summary>
        protected virtual void RemoveControl(string id)
        {
            Control.ControlCollection ctrlCollection = flowLayoutPanel.Controls;
            SuspendLayout();
            if (!string.IsNullOrEmpty(id))
            {
                // If controls collection is empty, nothing to be removed and ignore operation
                if (flowLayoutPanel.Controls.Count == 0)
                {
                    // Layout was suspended above, so this early exit must resume it to keep the
                    // calls balanced.
                    ResumeLayout();
                    return;
                }
                int index = -1;
                foreach (var c in ctrlCollection)
                {
                    INotificationControl ctrl = c as INotificationControl;
                    if (ctrl != null && ctrl.Id == id)
                    {
                        index = flowLayoutPanel.Controls.GetChildIndex((ctrl as Control));
                        //  Remove the ctrl from notification collection
                        Notifications.Remove(ctrl);
                        break;
                    }
                }
                if (index != -1)
                {
                    //  Remove control from the view
                    flowLayoutPanel.Controls.RemoveAt(index);

                    //  If control collection is empty, automatically reset all the elements of the panel
                    if (flowLayoutPanel.Controls.Count == 0)
                    {
                        ParameterListVisible = false;
                        Notifications.Clear();
                        Notifications = null;
                    }
                    else
                    {
                        SelectMostRecentNotification();
                    }
                }

            }

            ResumeLayout();
        }
        /// <summary>
        /// Returns early when flowLayoutPanel has no children; in that case Notifications is
        /// expected to be null already.
        /// </summary>
        public void ClearControls()
        {

            if (flowLayoutPanel.Controls.Count == 0)
            {
                return;
            }
            Notifications.Clear();
            ParameterListVisible = false;
            Notifications = null;

            SuspendLayout();
            flowLayoutPanel.Controls.Clear();
            ResumeLayout();
        }
        /// <summary>
        /// Selects the control at child index 0, the first one in flow order, and only if it
        /// implements INotificationControl.
        /// </summary>
        protected virtual void SelectMostRecentNotification()
        {
            if (flowLayoutPanel.Controls.Count == 0)
            {
                return;
            }
            foreach (Control c in flowLayoutPanel.Controls)
            {
                if (c != null)
                {
                    int childIndex = flowLayoutPanel.Controls.GetChildIndex(c);
                    if (childIndex == 0)
                    {
                        INotificationControl ctrl = c as INotificationControl;
                        if (ctrl == null)
                        {
                            break;
                        }
                        ctrl.Selected = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// For each notification, a match on both Id and Key gives a green border and makes it the
        /// selected control. Any other control with Key 0 gets a red border and keeps its
        /// selection. Every remaining control gets a grey border and is deselected. The presenter
        /// is then asked for the context table of the chosen notification.
        /// </summary>
        void OnSelectionChanged(string id, int controlId)
        {
            Control.ControlCollection ctrlCollection = flowLayoutPanel.Controls;
            if (ctrlCollection.Count > 0)
            {
                foreach (Control c in ctrlCollection)
                {
                    INotificationControl ctrl = c as INotificationControl;
                    if (ctrl != null)
                    {
                        if (ctrl.Id == id && ctrl.Key == controlId)
                        {
                            selectedControl = ctrl;
                            ctrl.HighLightColor = Color.WhiteSmoke;
                            ctrl.BorderColor = Color.Green;

                        }
                        else if (ctrl.Key == 0)
                        {
                            ctrl.HighLightColor = Color.White;
                            ctrl.BorderColor = Color.Red;
                        }
                        else
                        {
                            ctrl.HighLightColor = Color.White;
                            ctrl.BorderColor = Color.DarkGray;
                            ctrl.Selected = false;
                        }

                        c.Invalidate();
                    }
                }

                ((BaseNotificationPanelPresenter)SketchViewPresenter).GetProbableCause(id);
                ((BaseNotificationPanelPresenter)SketchViewPresenter).GetTroubleshootInfo(id);

                // A null table leaves the previously shown parameter list in place.
                DataTable ctx = ((BaseNotificationPanelPresenter)SketchViewPresenter).GetNotificationContextParameters(id, controlId);
                if (ctx != null)
                {
                    ParameterList = ctx;
                }
            }
        }

        /// <summary>
        /// Re-runs itself on the UI thread when needed. Passing false disposes the parameter list
        /// control and empties parametersDetailPanel.
        /// </summary>
        void UpdateSupportsParameterList(bool paramListSupported)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    UpdateSupportsParameterList(paramListSupported);

                }));
                return;
            }
            if (!paramListSupported)
            {
                parameterListControl.Dispose();
                parametersDetailPanel.Controls.Clear();
                isParamListSupported = false;
            }
        }

        /// <summary>
        /// Sets a red border on every notification whose Key is 0 and leaves the borders of all
        /// other controls as they are.
        /// </summary>
        public void HighlightFirstFault()
        {
            foreach (var c in flowLayoutPanel.Controls)
            {
                INotificationControl ctrl = c as INotificationControl;

                if (ctrl.Key == 0)
                {
                    ctrl.BorderColor = Color.Red;
                }
            }
        }

        private void pictureBoxParameter_Click(object sender, EventArgs e)
        {
            ToggleParameterDetailsExpansion();
        }

        /// <summary>
        /// The flag, the visibility of parameterDetailsDataTable and advancedErrorPanel, and the
        /// arrow image are changed together on each click.
        /// </summary>
        private void ToggleParameterDetailsExpansion()
        {
            if (!_isParameterDetailsMinimized)
            {
                _isParameterDetailsMinimized = parameterDetailsDataTable.Visible = advancedErrorPanel.Visible = true;
                pictureBoxParameter.Image = Resources.Up_Arrow;
            }
            else
            {
                _isParameterDetailsMinimized = parameterDetailsDataTable.Visible = advancedErrorPanel.Visible = false;
                pictureBoxParameter.Image = Resources.Down_Arrow;
            }

        }

        /// <summary>
        /// Forwards to the virtual UploadFaultContextData hook, which does nothing in this base
        /// class.
        /// </summary>
        private void buttonAdvError_Click(object sender, EventArgs e)
        {
            UploadFaultContextData();
        }

        /// <summary>
        /// components owns toolTip1, so disposing it also releases the tooltip.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the control tree and applies each control's size, position and text from the
        /// resource file by name. flowLayoutPanel holds the notifications, parametersDetailPanel
        /// holds the parameter table, and tableLayoutPanel1 holds the progress indicator and column
        /// captions.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseNotificationPanel));
            this.BasicNotificationInfoPanel = new System.Windows.Forms.Panel();
            this.parametersDetailPanel = new System.Windows.Forms.Panel();
            this.parameterDetailsDataTable = new System.Windows.Forms.Panel();
            this.parameterListControl = new ParameterListUC();
            this.advancedErrorPanel = new System.Windows.Forms.Panel();
            this.parametersListHeader = new System.Windows.Forms.Panel();
            this.lblParameterListHeader = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.pictureBoxParameter = new System.Windows.Forms.PictureBox();
            this.flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lblProgress = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.picBoxShowProgress = new System.Windows.Forms.PictureBox();
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.timeLabel = new System.Windows.Forms.Label();
            this.lblModule = new System.Windows.Forms.Label();
            this.CNRlabel = new System.Windows.Forms.Label();
            this.codeLabel = new System.Windows.Forms.Label();
            this.lblHeader = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.cPanel2 = new CustomPanel();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.BasicNotificationInfoPanel.SuspendLayout();
            this.parametersDetailPanel.SuspendLayout();
            this.parameterDetailsDataTable.SuspendLayout();
            this.parametersListHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxParameter)).BeginInit();
            this.mainPanel.SuspendLayout();
            this.panel4.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picBoxShowProgress)).BeginInit();
            this.SuspendLayout();
            // 
            // BasicNotificationInfoPanel
            // 
            resources.ApplyResources(this.BasicNotificationInfoPanel, "BasicNotificationInfoPanel");
            this.BasicNotificationInfoPanel.BackColor = System.Drawing.Color.White;
            this.BasicNotificationInfoPanel.Controls.Add(this.parametersDetailPanel);
            this.BasicNotificationInfoPanel.Controls.Add(this.flowLayoutPanel);
            this.BasicNotificationInfoPanel.Controls.Add(this.mainPanel);
            this.BasicNotificationInfoPanel.Name = "BasicNotificationInfoPanel";
            // 
            // parametersDetailPanel
            // 
            resources.ApplyResources(this.parametersDetailPanel, "parametersDetailPanel");
            this.parametersDetailPanel.Controls.Add(this.parameterDetailsDataTable);
            this.parametersDetailPanel.Controls.Add(this.advancedErrorPanel);
            this.parametersDetailPanel.Controls.Add(this.parametersListHeader);
            this.parametersDetailPanel.Name = "parametersDetailPanel";
            // 
            // parameterDetailsDataTable
            // 
            resources.ApplyResources(this.parameterDetailsDataTable, "parameterDetailsDataTable");
            this.parameterDetailsDataTable.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.parameterDetailsDataTable.Controls.Add(this.parameterListControl);
            this.parameterDetailsDataTable.Name = "parameterDetailsDataTable";
            // 
            // parameterListControl
            // 
            this.parameterListControl.AcknowlodgeDateTime = "";
            resources.ApplyResources(this.parameterListControl, "parameterListControl");
            this.parameterListControl.DataSource = null;
            this.parameterListControl.DisplayAckDetails = false;
            this.parameterListControl.IsAcknowlodge = false;
            this.parameterListControl.Name = "parameterListControl";
            // 
            // advancedErrorPanel
            // 
            this.advancedErrorPanel.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.advancedErrorPanel, "advancedErrorPanel");
            this.advancedErrorPanel.Name = "advancedErrorPanel";
            // 
            // parametersListHeader
            // 
            resources.ApplyResources(this.parametersListHeader, "parametersListHeader");
            this.parametersListHeader.BackColor = System.Drawing.Color.White;
            this.parametersListHeader.Controls.Add(this.lblParameterListHeader);
            this.parametersListHeader.Controls.Add(this.panel2);
            this.parametersListHeader.Controls.Add(this.pictureBoxParameter);
            this.parametersListHeader.Name = "parametersListHeader";
            // 
            // lblParameterListHeader
            // 
            resources.ApplyResources(this.lblParameterListHeader, "lblParameterListHeader");
            this.lblParameterListHeader.ForeColor = System.Drawing.Color.FromArgb(98, 100, 105);
            this.lblParameterListHeader.Name = "lblParameterListHeader";
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.BackColor = System.Drawing.Color.FromArgb(98, 100, 105);
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Name = "panel2";
            // 
            // pictureBoxParameter
            // 
            this.pictureBoxParameter.Image = Resources.Up_Arrow;
            resources.ApplyResources(this.pictureBoxParameter, "pictureBoxParameter");
            this.pictureBoxParameter.Name = "pictureBoxParameter";
            this.pictureBoxParameter.TabStop = false;
            this.pictureBoxParameter.Click += new System.EventHandler(this.pictureBoxParameter_Click);
            // 
            // flowLayoutPanel
            // 
            resources.ApplyResources(this.flowLayoutPanel, "flowLayoutPanel");
            this.flowLayoutPanel.BackColor = System.Drawing.Color.White;
            this.flowLayoutPanel.Name = "flowLayoutPanel";
            // 
            // mainPanel
            // 
            resources.ApplyResources(this.mainPanel, "mainPanel");
            this.mainPanel.BackColor = System.Drawing.Color.White;
            this.mainPanel.Controls.Add(this.panel4);
            this.mainPanel.Controls.Add(this.lblHeader);
            this.mainPanel.Controls.Add(this.panel1);
            this.mainPanel.Name = "mainPanel";
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.tableLayoutPanel1);
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Name = "panel4";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.lblProgress, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel3, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.picBoxShowProgress, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.descriptionLabel, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.timeLabel, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblModule, 4, 1);
            this.tableLayoutPanel1.Controls.Add(this.CNRlabel, 5, 1);
            this.tableLayoutPanel1.Controls.Add(this.codeLabel, 1, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // lblProgress
            // 
            resources.ApplyResources(this.lblProgress, "lblProgress");
            this.tableLayoutPanel1.SetColumnSpan(this.lblProgress, 4);
            this.lblProgress.ForeColor = System.Drawing.Color.FromArgb(98, 100, 105);
            this.lblProgress.Name = "lblProgress";
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.FromArgb(98, 100, 105);
            this.tableLayoutPanel1.SetColumnSpan(this.panel3, 6);
            this.panel3.ForeColor = System.Drawing.Color.FromArgb(98, 100, 105);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // picBoxShowProgress
            // 
            this.picBoxShowProgress.Image = Resources.ProgressRoller;
            resources.ApplyResources(this.picBoxShowProgress, "picBoxShowProgress");
            this.picBoxShowProgress.Name = "picBoxShowProgress";
            this.picBoxShowProgress.TabStop = false;
            // 
            // descriptionLabel
            // 
            resources.ApplyResources(this.descriptionLabel, "descriptionLabel");
            this.descriptionLabel.ForeColor = System.Drawing.Color.FromArgb(98, 100, 105);
            this.descriptionLabel.Name = "descriptionLabel";
            // 
            // timeLabel
            // 
            resources.ApplyResources(this.timeLabel, "timeLabel");
            this.timeLabel.ForeColor = System.Drawing.Color.FromArgb(98, 100, 105);
            this.timeLabel.Name = "timeLabel";
            // 
            // lblModule
            // 
            resources.ApplyResources(this.lblModule, "lblModule");
            this.lblModule.ForeColor = System.Drawing.Color.FromArgb(98, 100, 105);
            this.lblModule.Name = "lblModule";
            // 
            // CNRlabel
            // 
            resources.ApplyResources(this.CNRlabel, "CNRlabel");
            this.CNRlabel.ForeColor = System.Drawing.Color.FromArgb(98, 100, 105);
            this.CNRlabel.Name = "CNRlabel";
            // 
            // codeLabel
            // 
            resources.ApplyResources(this.codeLabel, "codeLabel");
            this.codeLabel.ForeColor = System.Drawing.Color.FromArgb(98, 100, 105);
            this.codeLabel.Name = "codeLabel";
            // 
            // lblHeader
            // 
            resources.ApplyResources(this.lblHeader, "lblHeader");
            this.lblHeader.ForeColor = System.Drawing.Color.FromArgb(0, 149, 48);
            this.lblHeader.Name = "lblHeader";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.Color.FromArgb(0, 149, 48);
            this.panel1.ForeColor = System.Drawing.Color.Black;
            this.panel1.Name = "panel1";
            // 
            // cPanel2
            // 
            this.cPanel2.BorderColor = System.Drawing.Color.Silver;
            this.cPanel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.cPanel2, "cPanel2");
            this.cPanel2.Name = "cPanel2";
            // 
            // BaseNotificationPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.BasicNotificationInfoPanel);
            this.Name = "BaseNotificationPanel";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = default(OperationValue);
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = default(OperationValue);
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = default(OperationValue);
            this.BasicNotificationInfoPanel.ResumeLayout(false);
            this.BasicNotificationInfoPanel.PerformLayout();
            this.parametersDetailPanel.ResumeLayout(false);
            this.parametersDetailPanel.PerformLayout();
            this.parameterDetailsDataTable.ResumeLayout(false);
            this.parameterDetailsDataTable.PerformLayout();
            this.parametersListHeader.ResumeLayout(false);
            this.parametersListHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxParameter)).EndInit();
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picBoxShowProgress)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
