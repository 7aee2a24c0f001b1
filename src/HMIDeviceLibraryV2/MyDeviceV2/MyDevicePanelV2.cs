/*
 * Shows a device overview panel: version, drive family, help text, device and product-range
 * images, a QR code, a data visualization toggle button, and three embedded referenced panels. The
 * host calls CreateHMIPresenter first, then BuildLayout. On the first build, BuildLayout resolves
 * the referenced panels into their tables, and on every build it refreshes the labels and QR code
 * from the presenter. The presenter then pushes values through the public setters, and each setter
 * moves its control update onto the UI thread. Teardown runs DestroyLayout and then Unload, which
 * releases the referenced panels under the same owner name used to acquire them.
 * _locateDeviceBtnState is shared by presenter updates and button clicks, and QrCodeLink is shared
 * by QR code generation and the click handler.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.Common;
using GUILibraryInterfaces.Common.PropertyModel;
using GUILibraryInterfaces.FunctionalPanel;
using GUILibraryInterfaces.UIPresenter;
using HMIDeviceLibrary.Controls;
using HMIDeviceLibrary.Controls.CustomControls;
using UIMessagesLibrary.UISpecificMessages;
using ButtonAdv = Syncfusion.Windows.Forms.ButtonAdv;
using PSButton = GUILibrary.Controls.Syncfusion.PSButton;
using ButtonAppearance = Syncfusion.Windows.Forms.ButtonAppearance;
using ButtonAdvBorderStyle = Syncfusion.Windows.Forms.ButtonAdvBorderStyle;

namespace HMIDeviceLibraryV2.MyDeviceV2
{
    /// <summary>
    /// Overview panel for the connected device. Hosts three referenced sub-panels (topology,
    /// structure, communication) and routes every control update onto the UI thread, because
    /// presenter callbacks can arrive from other threads.
    /// </summary>
    public class MyDevicePanelV2 : FunctionalPanel
    {

        /// <summary>
        /// Property name that SetPropertyValue matches exactly, case-sensitively, to toggle the
        /// whole panel's Enabled state.
        /// </summary>
        private const string EditingMode = "EDITING_MODE";
        /// <summary>
        /// Identifiers of the three referenced panels, one for each container. Each is written into
        /// its container before the panel is resolved.
        /// </summary>
        private const string TopologyInformationPanelGuiId = "DeviceView.TabsPanel.TopologyPanel.TopologyInformationPanel";
        private const string TopologyInformationPanelGuiId2 = "DeviceView.TabsPanel.TopologyPanel.TopologyInformationPanel2";
        private const string TopologyInformationPanelGuid3 = "DeviceView.TabsPanel.TopologyPanel.TopologyInformationPanel3";

        /// <summary>
        /// These stay null until the first successful BuildLayout, which is why DestroyLayout,
        /// Unload and ReleaseExternalComponents use null checks.
        /// </summary>
        private ReferencedPanelContainer _topologyInformationPanel;
        private ReferencedPanelContainer _topologyInformationPanel2;
        private ReferencedPanelContainer _topologyInformationPanel3;

        /// <summary>
        /// One tooltip instance, owned by this panel, is reused for every locate state; an empty
        /// string clears its text.
        /// </summary>
        private readonly ToolTip _locateDeviceToolTip = new ToolTip();

        /// <summary>
        /// False until every step of BuildLayout has completed once; it gates creation of the three
        /// containers.
        /// </summary>
        private bool _layoutBuilt;
        /// <summary>
        /// Current locate or visualization state. The presenter writes it through
        /// SetLocateDeviceButtonState, and the button click flips it.
        /// </summary>
        private bool _locateDeviceBtnState;
        /// <summary>
        /// Null means no EDITING_MODE value arrived before the window handle existed.
        /// </summary>
        private bool? _enabled;
        /// <summary>
        /// Assigned only in CreateHMIPresenter. Most presenter calls below use it without a null
        /// check.
        /// </summary>
        protected MyDevicePresenterV2 Presenter;
        /// <summary>
        /// Holds the link most recently passed to SetQrCodeImage, including null or empty, and is
        /// read by QRCode_Click.
        /// </summary>
        protected string QrCodeLink;

        /// <summary>
        /// Disposed in Dispose only when non-null.
        /// </summary>
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel2;
        private GrayBorderPanel pnlStructure;
        private GrayBorderPanel pnlStructureLbl;
        private Label lblStructure;
        private TableLayoutPanel tableLayoutPanel1;
        private GrayBorderPanel pnlQRCode;
        private GrayBorderPanel pnlQRCodeLbl;
        private Label lblQRCode;
        private Label lblQRCodeInfo;
        private GrayBorderPanel grayBorderPanel2;
        private PSButton editTopologyButton;
        private PSButton psButtonExportToplogy;
        private GrayBorderPanel grayBorderPanel1;
        private Label lblTopologyCharacteristics;
        private TableLayoutPanel tableLayoutPanel;
        private Panel panel2;
        private Label lblDtmVersion;
        private GrayBorderPanel pnlImage;
        private GrayBorderPanel pnlDtmFamilyInfo;
        private PSButton dataVisualizationButton;
        private PictureBox deviceBitmap;
        private Panel panel1;
        protected PictureBox deviceBitmap2;
        private Label lblDTMRange;
        private HelpControl helpControl1;
        private GrayBorderPanel pnlCommunication;
        private GrayBorderPanel grayBorderPanel4;
        private Label lblCommunication;
        private TableLayoutPanel tableLayoutPanel3;
        protected PictureBox pbQRCode;
        private Label lblDtmVersionValue;
        private Label lblDriveName;

        /// <summary>
        /// Only the designer controls are built here; the presenter and the sub-panels are attached
        /// later by the host.
        /// </summary>
        public MyDevicePanelV2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The presenter receives this panel so that it can call back the public setters, and the
        /// field copy lets the panel call the presenter.
        /// </summary>
        public override HMIPresenter CreateHMIPresenter(string id)
        {
            Presenter = new MyDevicePresenterV2(id, this);
            return Presenter;
        }

        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            try
            {
                // The sub-panel containers are created and wired only on the first build. Later
                // calls only refresh the version, help text, family and QR code.
                if (!_layoutBuilt)
                {
                    _topologyInformationPanel = new ReferencedPanelContainer();
                    _topologyInformationPanel2 = new ReferencedPanelContainer();
                    _topologyInformationPanel3 = new ReferencedPanelContainer();

                    // A freshly created container is expected to have no child yet. That triggers
                    // GetExternalComponents, which resolves each container's referenced panel and
                    // places it in its table.
                    if (!_topologyInformationPanel.HasChild())
                    {
                        GetExternalComponents();
                    }
                    // Each container builds its own layout only after it has been placed in its
                    // table by GetExternalComponents.
                    _topologyInformationPanel.BuildLayout("");
                    _topologyInformationPanel2.BuildLayout("");
                    _topologyInformationPanel3.BuildLayout("");
                }

                // SetDtmVersion runs first and dereferences Presenter, so with no presenter it
                // throws before the help text, family and QR code are set.
                SetDtmVersion();
                AddHelpControlText();
                SetFamily();
                // A null presenter gives a null link. That clears the QR image and QrCodeLink,
                // which disables QRCode_Click.
                SetQrCodeImage(Presenter?.GetQRCodeLink());
                // This is set only after every step succeeds. If anything throws, the next
                // BuildLayout call recreates the containers from scratch.
                _layoutBuilt = true;
            }
            catch (Exception e)
            {
                // Only the message is traced. Whatever was set before the exception stays in
                // place.
                Trace.WriteLine("Build layout issue-->" + e.Message);
            }
        }

        /// <summary>
        /// Property names other than EDITING_MODE are handled only by the base implementation.
        /// </summary>
        public override void SetPropertyValue(string propertyName, object propertyValue)
        {
            base.SetPropertyValue(propertyName, propertyValue);
            if (InvokeRequired)
            {
                // The base call above has already run on this thread. The marshalled call runs it
                // again on the UI thread.
                this.BeginInvoke(new MethodInvoker(() => SetPropertyValue(propertyName, propertyValue)));
                return;
            }
            if (propertyName.Equals(EditingMode))
            {

                // Setting Enabled before the handle exists is deferred. The value is kept in
                // _enabled and applied in OnHandleCreated, so the latest EDITING_MODE value is not
                // lost.
                if (!IsHandleCreated)
                {

                    // The cast throws if EDITING_MODE arrives with a non-bool value. Null also
                    // throws.
                    _enabled = (bool)propertyValue;
                    return;
                }
                // With a handle present, Enabled is applied at once, and disabling the panel also
                // disables every child control.
                Enabled = (bool)propertyValue;
                
            }
        }

        /// <summary>
        /// Both the sub-panels and the base tolerate a call before any build, because the
        /// containers are only touched when they exist.
        /// </summary>
        public override void DestroyLayout()
        {
            // Sub-panels are destroyed before the base, while this panel's own layout is still
            // intact.
            _topologyInformationPanel?.DestroyLayout();
            _topologyInformationPanel2 ?.DestroyLayout();
            _topologyInformationPanel3 ?.DestroyLayout();

            base.DestroyLayout();
        }

        /// <summary>
        /// Unload may run without a prior build; each null container is skipped, both here and
        /// during release.
        /// </summary>
        public override void Unload()
        {
            _topologyInformationPanel?.Unload();
            _topologyInformationPanel2 ?.Unload();
            _topologyInformationPanel3 ?.Unload();
            // Sub-panels are unloaded first, then released back to their owner, and only then is
            // the base unloaded.
            ReleaseExternalComponents();

            base.Unload();
        }

       /// <summary>
       /// The file is loaded on the calling thread. A missing file leaves the current image in
       /// place, and only the assignment is marshalled.
       /// </summary>
       public void SetDeviceBitmap(string filename)
       {
           // A file that exists but is not a valid image makes Image.FromFile throw, and this
           // method does not catch that.
           var image = ImageFromFile(filename);
           if (image == null)
           {
               return;
           }
           if (deviceBitmap.InvokeRequired)
           {
               deviceBitmap.BeginInvoke(new MethodInvoker(() => { deviceBitmap.Image = image; }));
               return;
           }
           deviceBitmap.Image = image;
       }

       /// <summary>
       /// Same pattern as SetDeviceBitmap, but it targets the product-range picture in the panel's
       /// top-left area.
       /// </summary>
       public void SetProductRangeBitMap(string filename)
       {
           var image =ImageFromFile(filename);
           if (image == null)
           {
               return;
           }
           if (deviceBitmap2.InvokeRequired)
           {
               deviceBitmap2.BeginInvoke(new MethodInvoker(() => { deviceBitmap2.Image = image; }));
               return;
           }
           deviceBitmap2.Image = image;
       }

       /// <summary>
       /// lblDTMRange has AutoEllipsis set, so text longer than the label is cut off with an
       /// ellipsis instead of wrapping.
       /// </summary>
       public void SetDtmRageValue(string dtmRange)
       {
           if (lblDTMRange.InvokeRequired)
           {
               lblDTMRange.BeginInvoke(new MethodInvoker(() => { lblDTMRange.Text = dtmRange; }));
               return;
           }
           lblDTMRange.Text = dtmRange;
       }

       /// <summary>
       /// The flag is stored first, so the refresh reads the new value; the refresh marshals itself
       /// to the UI thread.
       /// </summary>
       public void SetLocateDeviceButtonState(bool locateDeviceButtonState)
       {
           _locateDeviceBtnState = locateDeviceButtonState;
           SetLocateDeviceToggleButtonStates();
       }


       /// <summary>
       /// Any exception from generation or marshalling is swallowed. Because GetQrCodeImage stores
       /// the link before generating, a failure can leave the new link with the old image.
       /// </summary>
       public void SetQrCodeImage(string qrCodeLink)
       {
           try
           {
               var qrCodeImage = GetQrCodeImage(qrCodeLink);
               if (InvokeRequired)
               {
                   // The bitmap is generated on the calling thread. Only the assignment is
                   // marshalled to the UI thread.
                   BeginInvoke(new MethodInvoker(() => pbQRCode.Image = qrCodeImage));
                   return;
               }
               pbQRCode.Image = qrCodeImage;
           }
           catch (Exception)
           {
              // safety net to prevent crash, if it occurs
           }
       }
       /// <summary>
       /// A null result throws inside the try block and is swallowed, so the cursor and the button
       /// stay as they were.
       /// </summary>
       public void ShowPerformActionResponse(UIMessagesLibrary.UISpecificMessages.PerformActionRspExt result)
       {
           try
           {
               if (InvokeRequired)
               {
                   // The call re-enters itself on the UI thread and then takes the non-marshalled
                   // path.
                   BeginInvoke(new MethodInvoker(() => ShowPerformActionResponse(result)));
                   return;
               }
               // Restores the wait cursor set in OnExportTopology. The export button is re-enabled
               // only for the ExportTopology action, so responses to other actions leave it
               // disabled until the export response arrives.
               Cursor = Cursors.Default;
               // Must match the action id string that OnExportTopology passes to PerformAction.
               if (result.ActionId == "ExportTopology")
               {
                   psButtonExportToplogy.Enabled = true;
               }
           }
           catch (Exception)
           {
               //safety net, not to get crash
           }

       }

        private void SetDtmVersion()
        {
            // Presenter must already be set through CreateHMIPresenter. Otherwise this throws, and
            // BuildLayout catches and traces the exception.
            string dtmVersion = Presenter.GetDtmVersion();
            if (lblDtmVersionValue.InvokeRequired)
            {
                lblDtmVersionValue.BeginInvoke(new MethodInvoker(() => { lblDtmVersionValue.Text = dtmVersion; }));
                return;
            }
            lblDtmVersionValue.Text = dtmVersion;
        }

        /// <summary>
        /// The text comes from the library's resources, not from the presenter, so it is the same
        /// for every device.
        /// </summary>
        private void AddHelpControlText()
        {
            string helpText = Properties.Resources.HELP_CONTEXT_TOOLTIP_TEXT;
            if (helpControl1.InvokeRequired)
            {
                helpControl1.BeginInvoke(new MethodInvoker(() => { helpControl1.Text = helpText; }));
                return;
            }
            helpControl1.Text = helpText;
        }

        /// <summary>
        /// The base runs first so that the handle exists before Enabled and the button visuals are
        /// changed.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Applies an EDITING_MODE value that arrived before the handle existed.
            if (_enabled != null) Enabled = _enabled.Value;
            // The service type decides whether the button is hidden or acts as a push button. That
            // must be settled before the toggle visuals are refreshed on the next line.
            ChangeVisualizationButtonType();
            SetLocateDeviceToggleButtonStates();

        }
        /// <summary>
        /// With no presenter, the button keeps its designer settings.
        /// </summary>
        private void ChangeVisualizationButtonType()
        {

            if (Presenter != null)
            {
                // Any other service type leaves the button's visibility and PushButton setting as
                // the designer set them.
                switch (Presenter.GetServiceType("DataVisualizationService"))
                {
                    case UIMessagesLibrary.CommonObjects.ServiceType.NOT_AVAILABLE:
                        dataVisualizationButton.Visible = false;
                        break;
                    case UIMessagesLibrary.CommonObjects.ServiceType.TOOGLE_IDLE:
                        dataVisualizationButton.PushButton = false;
                        break;
                    case UIMessagesLibrary.CommonObjects.ServiceType.TOGGLE_LOCKED:
                        dataVisualizationButton.PushButton = true;
                        break;
                }
                    }

          

        }

        /// <summary>
        /// File.Exists returns false for null or empty names as well, so those also yield null.
        /// </summary>
        private Image ImageFromFile(string filename)
        {
            // A missing file yields null, and the callers then keep the current image.
            if (!File.Exists(filename))
            {
                return null;
            }
            // Image.FromFile keeps the file locked for as long as the image is alive.
            return Image.FromFile(filename);
        }

        /// <summary>
        /// Runs only during the first BuildLayout, right after the three containers are created.
        /// </summary>
        private void GetExternalComponents()
        {
            // An owner that is absent or empty falls back to "System". ReleaseExternalComponents
            // applies the same rule, so release uses the same owner as acquisition.
            var uiOwner = GetPropertyValue("UI_OWNER_ID_NAME_PROPERTY") as string;
            if (string.IsNullOrEmpty(uiOwner))
            {
                uiOwner = "System";
            }
            ConfigureTopologyCharacteristicsPanel(uiOwner);
            ConfigureStructurePanel(uiOwner);
            ConfigureCommunicationPanel(uiOwner);
        }

        private void ConfigureTopologyCharacteristicsPanel(string uiOwner)
        {
            // The identifier must be set before GetReferencedPanel so that it resolves the
            // matching panel. Each of the three containers uses its own id and its own table.
            _topologyInformationPanel.PSReferencedPanelId.identifierPanel = TopologyInformationPanelGuiId;
            _topologyInformationPanel.Dock = DockStyle.Fill;
            GetReferencedPanel(uiOwner, _topologyInformationPanel);
            if (_topologyInformationPanel != null)
            {
                // AutoSize lets the row grow to the referenced panel's height while Dock fills the
                // width.
                _topologyInformationPanel.AutoSize = true;
                // The panel goes into cell (0,0) and spans two columns, filling the width of a
                // two-column table.
                tableLayoutPanel.Controls.Add(_topologyInformationPanel, 0, 0);
                tableLayoutPanel.SetColumnSpan(_topologyInformationPanel, 2);
            }
        }

        /// <summary>
        /// Follows the same steps as the topology panel, with the second identifier, placed in
        /// tableLayoutPanel1 inside the structure group.
        /// </summary>
        private void ConfigureStructurePanel(string uiOwner)
        {
            _topologyInformationPanel2.PSReferencedPanelId.identifierPanel = TopologyInformationPanelGuiId2;
            _topologyInformationPanel2.Dock = DockStyle.Fill;
            GetReferencedPanel(uiOwner, _topologyInformationPanel2);
            if (_topologyInformationPanel2 != null)
            {
                _topologyInformationPanel2.AutoSize = true;
                tableLayoutPanel1.Controls.Add(_topologyInformationPanel2, 0, 0);
                tableLayoutPanel1.SetColumnSpan(_topologyInformationPanel2, 2);
            }
        }

        /// <summary>
        /// Follows the same steps again, with the third identifier, placed in tableLayoutPanel3
        /// inside the communication group.
        /// </summary>
        private void ConfigureCommunicationPanel(string uiOwner)
        {
            _topologyInformationPanel3.PSReferencedPanelId.identifierPanel = TopologyInformationPanelGuid3;
            _topologyInformationPanel3.Dock = DockStyle.Fill;
            GetReferencedPanel(uiOwner, _topologyInformationPanel3);
            if (_topologyInformationPanel3 != null)
            {
                _topologyInformationPanel3.AutoSize = true;
                tableLayoutPanel3.Controls.Add(_topologyInformationPanel3, 0, 0);
                tableLayoutPanel3.SetColumnSpan(_topologyInformationPanel3, 2);
            }
        }
        /// <summary>
        /// The owner property is read again at release time rather than cached from acquisition.
        /// </summary>
        private void ReleaseExternalComponents()
        {
            var uiOwner = GetPropertyValue("UI_OWNER_ID_NAME_PROPERTY") as string;
            if (string.IsNullOrEmpty(uiOwner))
            {
                uiOwner = "System";
            }
            if (_topologyInformationPanel != null)
            {
                ReleaseReferencedPanel(uiOwner, _topologyInformationPanel);
            }
            if (_topologyInformationPanel2 != null)
            {
                ReleaseReferencedPanel(uiOwner, _topologyInformationPanel2);
            }
            if (_topologyInformationPanel3 != null)
            {
                ReleaseReferencedPanel(uiOwner, _topologyInformationPanel3);
            }
        }

        /// <summary>
        /// The button's enabled and visible states are bound to model attributes set in
        /// InitializeComponent; the click only forwards the function id.
        /// </summary>
        private void editTopologyButton_Click(object sender, EventArgs e)
        {
            Presenter.ExecuteFunctionId("EditTopologyDialog");
        }

        private void dataVisualizationButton_Click(object sender, EventArgs eventArgs)
        {
            // The service is asked for the opposite of the current state first, and the local flag
            // flips only afterwards. The visuals then follow the new state.
            Presenter.ExecuteService("DataVisualizationService", !_locateDeviceBtnState);
            _locateDeviceBtnState = !_locateDeviceBtnState;
            SetLocateDeviceToggleButtonStates();
        }

        /// <summary>
        /// Re-enters itself on the UI thread when called from another thread, so presenter updates
        /// can call it directly.
        /// </summary>
        private void SetLocateDeviceToggleButtonStates()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(SetLocateDeviceToggleButtonStates));
                return;
            }
            // The LED image and tooltip change only when the button is in push (locked-toggle)
            // mode. In other modes the flag still flips, but nothing visible changes.
            if (dataVisualizationButton.PushButton)
            {
                if (_locateDeviceBtnState)
                {
                    dataVisualizationButton.Image = Properties.Resources.LED_ON;
                    dataVisualizationButton.ForeColor = SystemColors.ButtonHighlight;
                    _locateDeviceToolTip.SetToolTip(dataVisualizationButton, Properties.Resources.LOCATING_DEVICE_TEXT);
                }
                else
                {
                    dataVisualizationButton.Image = Properties.Resources.LED_OFF;
                    dataVisualizationButton.ForeColor = SystemColors.ControlText;
                    _locateDeviceToolTip.SetToolTip(dataVisualizationButton, string.Empty);
                }
            }
        }

        /// <summary>
        /// Null or empty links, which are stored when no QR code is shown, make a click do nothing.
        /// </summary>
        private void QRCode_Click(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(QrCodeLink))
            {
                // The link is passed to the shell, which opens it with the associated handler (for
                // a URL, the default browser).
                Process.Start(QrCodeLink);
            }
        }

        /// <summary>
        /// The cursor is set on the whole panel, not only on the picture box. Leaving sets Arrow
        /// explicitly instead of Default.
        /// </summary>
        private void QRCode_MouseHover(object sender, EventArgs e)
        {
            Cursor = Cursors.Hand;
        }

        private void QRCode_MouseLeave(object sender, EventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Wired to EnabledChanged, so it also runs when the model binding on PSEnabled toggles the
        /// button. Enabling replaces any LED_ON image that was shown.
        /// </summary>
        private void dataVisualizationButton_Enabled(object sender, EventArgs e)
        {
            // Enabled and disabled states each set a full colour scheme. Re-enabling always resets
            // the LED to off, whatever the locate state is.
            if (dataVisualizationButton.Enabled)
            {
                dataVisualizationButton.ForeColor = Color.White;
                dataVisualizationButton.BackColor = Color.FromArgb(140, 229, 153);
                dataVisualizationButton.Image = Properties.Resources.LED_OFF;
                dataVisualizationButton.BackgroundImage = Properties.Resources.DarkGreen;

            }
            else
            {
                // The disabled scheme matches the designer defaults, so a button that starts
                // disabled and is then disabled again looks the same.
                dataVisualizationButton.ForeColor = Color.FromArgb(203, 203, 203);
                dataVisualizationButton.BackColor = SystemColors.ButtonFace;
                dataVisualizationButton.Image = Properties.Resources.LED_OFF_Grey;
                dataVisualizationButton.BackgroundImage = null;
            }
        }
        /// <summary>
        /// Returns null for a null or empty link, and assigning that null clears the picture box.
        /// </summary>
        private Bitmap GetQrCodeImage(string qrCodeLink)
        {
            // Stores the link even when it is empty or null, so the click handler always matches
            // the image shown.
            QrCodeLink = qrCodeLink;
            if (!String.IsNullOrEmpty(QrCodeLink))
            {
                var generator = new  GUIDeviceLibrary.MyDevice.QRCodeGenerator();
                // ECC level Q is used for the QR code.
                var qrCode = generator.CreateQrCode(QrCodeLink,GUIDeviceLibrary.MyDevice.QRCodeGenerator.ECCLevel.Q);
                // Each QR module is drawn as a 20-pixel square. For example, a 25-module code
                // becomes a 500-pixel bitmap before any quiet zone is added.
                int iSideLength = 20;
                return qrCode.GetGraphic(iSideLength);
            }
            return null;
           
        }

        private void OnExportTopology(object sender, EventArgs e)
        {
            
            // The button stays disabled and the cursor stays busy until ShowPerformActionResponse
            // reports the ExportTopology result. This prevents overlapping exports.
            psButtonExportToplogy.Enabled = false;
            Cursor = Cursors.WaitCursor;
            // The action carries no parameters. Completion is signalled only through
            // ShowPerformActionResponse.
            Presenter.PerformAction("ExportTopology", null);
        }



        /// <summary>
        /// The presenter is queried on the calling thread, and only the label update is marshalled.
        /// </summary>
        private void SetFamily()
        {
                    var familyValue =  Presenter.GetDriveFamily();
                    if (InvokeRequired)
                    {
                        BeginInvoke(new MethodInvoker(() => { lblDriveName.Text = familyValue; }));
                        return;
                    }
                    lblDriveName.Text = familyValue;
        }

        /// <summary>
        /// The base class disposes the child controls; this method only adds the components
        /// container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: an outer table holds the product-range panel in row 0 and the image
        /// panel spanning five rows in column 0. The topology group, structure group and
        /// communication group sit in column 2, the latter two spanning three columns, and the QR
        /// code and version panels sit to their right. Sizes, positions and texts come from the
        /// resource file. Each PSButton's PSVisible is bound to a model "hidden" attribute through
        /// the Not operation, so the button shows while that attribute is false.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(MyDevicePanelV2));
            tableLayoutPanel2 = new TableLayoutPanel();
            pnlQRCode = new GrayBorderPanel();
            pnlQRCodeLbl = new GrayBorderPanel();
            lblQRCode = new Label();
            lblQRCodeInfo = new Label();
            pbQRCode = new PictureBox();
            grayBorderPanel2 = new GrayBorderPanel();
            editTopologyButton = new PSButton();
            psButtonExportToplogy = new PSButton();
            grayBorderPanel1 = new GrayBorderPanel();
            lblTopologyCharacteristics = new Label();
            tableLayoutPanel = new TableLayoutPanel();
            panel2 = new Panel();
            lblDtmVersionValue = new Label();
            lblDtmVersion = new Label();
            pnlImage = new GrayBorderPanel();
            pnlDtmFamilyInfo = new GrayBorderPanel();
            lblDriveName = new Label();
            dataVisualizationButton = new PSButton();
            deviceBitmap = new PictureBox();
            panel1 = new Panel();
            deviceBitmap2 = new PictureBox();
            lblDTMRange = new Label();
            pnlStructure = new GrayBorderPanel();
            pnlStructureLbl = new GrayBorderPanel();
            lblStructure = new Label();
            tableLayoutPanel1 = new TableLayoutPanel();
            pnlCommunication = new GrayBorderPanel();
            grayBorderPanel4 = new GrayBorderPanel();
            lblCommunication = new Label();
            tableLayoutPanel3 = new TableLayoutPanel();
            helpControl1 = new HelpControl();
            tableLayoutPanel2.SuspendLayout();
            pnlQRCode.SuspendLayout();
            pnlQRCodeLbl.SuspendLayout();
            ((ISupportInitialize)pbQRCode).BeginInit();
            grayBorderPanel2.SuspendLayout();
            grayBorderPanel1.SuspendLayout();
            panel2.SuspendLayout();
            pnlImage.SuspendLayout();
            pnlDtmFamilyInfo.SuspendLayout();
            ((ISupportInitialize)deviceBitmap).BeginInit();
            panel1.SuspendLayout();
            ((ISupportInitialize)deviceBitmap2).BeginInit();
            pnlStructure.SuspendLayout();
            pnlStructureLbl.SuspendLayout();
            pnlCommunication.SuspendLayout();
            grayBorderPanel4.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel2.BackColor = Color.White;
            tableLayoutPanel2.Controls.Add(pnlQRCode, 4, 1);
            tableLayoutPanel2.Controls.Add(grayBorderPanel2, 2, 1);
            tableLayoutPanel2.Controls.Add(panel2, 5, 0);
            tableLayoutPanel2.Controls.Add(pnlImage, 0, 1);
            tableLayoutPanel2.Controls.Add(panel1, 0, 0);
            tableLayoutPanel2.Controls.Add(pnlStructure, 2, 3);
            tableLayoutPanel2.Controls.Add(pnlCommunication, 2, 5);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // pnlQRCode
            // 
            resources.ApplyResources(pnlQRCode, "pnlQRCode");
            pnlQRCode.Controls.Add(pnlQRCodeLbl);
            pnlQRCode.Controls.Add(lblQRCodeInfo);
            pnlQRCode.Controls.Add(pbQRCode);
            pnlQRCode.Name = "pnlQRCode";
            // 
            // pnlQRCodeLbl
            // 
            pnlQRCodeLbl.Controls.Add(lblQRCode);
            resources.ApplyResources(pnlQRCodeLbl, "pnlQRCodeLbl");
            pnlQRCodeLbl.Name = "pnlQRCodeLbl";
            // 
            // lblQRCode
            // 
            resources.ApplyResources(lblQRCode, "lblQRCode");
            lblQRCode.ForeColor = Color.FromArgb(98, 100, 105);
            lblQRCode.Name = "lblQRCode";
            // 
            // lblQRCodeInfo
            // 
            resources.ApplyResources(lblQRCodeInfo, "lblQRCodeInfo");
            lblQRCodeInfo.ForeColor = Color.FromArgb(98, 100, 105);
            lblQRCodeInfo.Name = "lblQRCodeInfo";
            // 
            // pbQRCode
            // 
            resources.ApplyResources(pbQRCode, "pbQRCode");
            pbQRCode.Name = "pbQRCode";
            pbQRCode.TabStop = false;
            pbQRCode.Click += QRCode_Click;
            pbQRCode.MouseLeave += QRCode_MouseLeave;
            pbQRCode.MouseHover += QRCode_MouseHover;
            // 
            // grayBorderPanel2
            // 
            resources.ApplyResources(grayBorderPanel2, "grayBorderPanel2");
            grayBorderPanel2.Controls.Add(editTopologyButton);
            grayBorderPanel2.Controls.Add(psButtonExportToplogy);
            grayBorderPanel2.Controls.Add(grayBorderPanel1);
            grayBorderPanel2.Controls.Add(tableLayoutPanel);
            grayBorderPanel2.Name = "grayBorderPanel2";
            // 
            // editTopologyButton
            // 
            resources.ApplyResources(editTopologyButton, "editTopologyButton");
            editTopologyButton.Appearance = ButtonAppearance.Metro;
            editTopologyButton.BackColor = Color.White;
            editTopologyButton.EVTClick.ActionType = ActionType.None;
            editTopologyButton.EVTClick.SynchronousServiceId = "";
            editTopologyButton.ForeColor = Color.Black;
            editTopologyButton.Name = "editTopologyButton";
            editTopologyButton.PSBitmap.AttributeName = "";
            editTopologyButton.PSBitmap.AttributeType = "";
            editTopologyButton.PSBitmap.Operation = OperationValue.None;
            editTopologyButton.PSEnabled.AttributeName = "{domainId}#FunctionModule#FunctionModule.CD.ParameterModel|MDL#SystemFunctions|CFG#EditTopologyDialog|PRM#Status|ATB#enabled";
            editTopologyButton.PSEnabled.AttributeType = "";
            editTopologyButton.PSEnabled.Operation = OperationValue.None;
            editTopologyButton.PSLabel.AttributeName = "";
            editTopologyButton.PSLabel.AttributeType = "";
            editTopologyButton.PSLabel.Operation = OperationValue.None;
            editTopologyButton.PSToolTip.AttributeName = "";
            editTopologyButton.PSToolTip.AttributeType = "";
            editTopologyButton.PSToolTip.Operation = OperationValue.None;
            editTopologyButton.PSVisible.AttributeName = "{domainId}#FunctionModule#FunctionModule.CD.ParameterModel|MDL#SystemFunctions|CFG#EditTopologyDialog|PRM#Status|ATB#hidden";
            editTopologyButton.PSVisible.AttributeType = "";
            editTopologyButton.PSVisible.Operation = OperationValue.Not;
            editTopologyButton.UseVisualStyleBackColor = true;
            editTopologyButton.Click += editTopologyButton_Click;
            // 
            // psButtonExportToplogy
            // 
            resources.ApplyResources(psButtonExportToplogy, "psButtonExportToplogy");
            psButtonExportToplogy.Appearance = ButtonAppearance.Metro;
            psButtonExportToplogy.BackColor = Color.White;
            psButtonExportToplogy.EVTClick.ActionType = ActionType.None;
            psButtonExportToplogy.EVTClick.SynchronousServiceId = "";
            psButtonExportToplogy.ForeColor = Color.Black;
            psButtonExportToplogy.Name = "psButtonExportToplogy";
            psButtonExportToplogy.PSBitmap.AttributeName = "";
            psButtonExportToplogy.PSBitmap.AttributeType = "";
            psButtonExportToplogy.PSBitmap.Operation = OperationValue.None;
            psButtonExportToplogy.PSEnabled.AttributeName = "{domainId}#FunctionModule#FunctionModule.CD.ParameterModel|MDL#SystemFunctions|CFG#ExportTopologyDialog|PRM#Status|ATB#enabled";
            psButtonExportToplogy.PSEnabled.AttributeType = "";
            psButtonExportToplogy.PSEnabled.Operation = OperationValue.None;
            psButtonExportToplogy.PSLabel.AttributeName = "";
            psButtonExportToplogy.PSLabel.AttributeType = "";
            psButtonExportToplogy.PSLabel.Operation = OperationValue.None;
            psButtonExportToplogy.PSToolTip.AttributeName = "";
            psButtonExportToplogy.PSToolTip.AttributeType = "";
            psButtonExportToplogy.PSToolTip.Operation = OperationValue.None;
            psButtonExportToplogy.PSVisible.AttributeName = "{domainId}#FunctionModule#FunctionModule.CD.ParameterModel|MDL#SystemFunctions|CFG#ExportTopologyDialog|PRM#Status|ATB#hidden";
            psButtonExportToplogy.PSVisible.AttributeType = "";
            psButtonExportToplogy.PSVisible.Operation = OperationValue.Not;
            psButtonExportToplogy.UseVisualStyleBackColor = true;
            psButtonExportToplogy.Click += OnExportTopology;
            // 
            // grayBorderPanel1
            // 
            grayBorderPanel1.Controls.Add(lblTopologyCharacteristics);
            resources.ApplyResources(grayBorderPanel1, "grayBorderPanel1");
            grayBorderPanel1.Name = "grayBorderPanel1";
            // 
            // lblTopologyCharacteristics
            // 
            resources.ApplyResources(lblTopologyCharacteristics, "lblTopologyCharacteristics");
            lblTopologyCharacteristics.ForeColor = Color.FromArgb(98, 100, 105);
            lblTopologyCharacteristics.Name = "lblTopologyCharacteristics";
            // 
            // tableLayoutPanel
            // 
            resources.ApplyResources(tableLayoutPanel, "tableLayoutPanel");
            tableLayoutPanel.BackColor = Color.White;
            tableLayoutPanel.Name = "tableLayoutPanel";
            // 
            // panel2
            // 
            panel2.Controls.Add(lblDtmVersionValue);
            panel2.Controls.Add(lblDtmVersion);
            resources.ApplyResources(panel2, "panel2");
            panel2.Name = "panel2";
            // 
            // lblDtmVersionValue
            // 
            resources.ApplyResources(lblDtmVersionValue, "lblDtmVersionValue");
            lblDtmVersionValue.ForeColor = SystemColors.ControlText;
            lblDtmVersionValue.Name = "lblDtmVersionValue";
            // 
            // lblDtmVersion
            // 
            resources.ApplyResources(lblDtmVersion, "lblDtmVersion");
            lblDtmVersion.ForeColor = Color.DimGray;
            lblDtmVersion.Name = "lblDtmVersion";
            // 
            // pnlImage
            // 
            pnlImage.Controls.Add(pnlDtmFamilyInfo);
            pnlImage.Controls.Add(dataVisualizationButton);
            pnlImage.Controls.Add(deviceBitmap);
            resources.ApplyResources(pnlImage, "pnlImage");
            pnlImage.Name = "pnlImage";
            tableLayoutPanel2.SetRowSpan(pnlImage, 5);
            // 
            // pnlDtmFamilyInfo
            // 
            pnlDtmFamilyInfo.Controls.Add(lblDriveName);
            resources.ApplyResources(pnlDtmFamilyInfo, "pnlDtmFamilyInfo");
            pnlDtmFamilyInfo.Name = "pnlDtmFamilyInfo";
            // 
            // lblDriveName
            // 
            resources.ApplyResources(lblDriveName, "lblDriveName");
            lblDriveName.ForeColor = Color.FromArgb(98, 100, 105);
            lblDriveName.Name = "lblDriveName";
            // 
            // dataVisualizationButton
            // 
            dataVisualizationButton.Appearance = ButtonAppearance.WindowsXP;
            resources.ApplyResources(dataVisualizationButton, "dataVisualizationButton");
            dataVisualizationButton.BackColor = SystemColors.ButtonFace;
            dataVisualizationButton.BorderStyleAdv = default(ButtonAdvBorderStyle);
            dataVisualizationButton.ComboEditBackColor = Color.White;
            dataVisualizationButton.EVTClick.ActionType = ActionType.None;
            dataVisualizationButton.EVTClick.SynchronousServiceId = "";
            dataVisualizationButton.ForeColor = Color.FromArgb(203, 203, 203);
            dataVisualizationButton.Image = Properties.Resources.LED_OFF_Grey;
            dataVisualizationButton.KeepFocusRectangle = false;
            dataVisualizationButton.Name = "dataVisualizationButton";
            dataVisualizationButton.PSBitmap.AttributeName = "";
            dataVisualizationButton.PSBitmap.AttributeType = "";
            dataVisualizationButton.PSBitmap.Operation = OperationValue.None;
            dataVisualizationButton.PSEnabled.AttributeName = "{domainId}#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel|MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DataVisualization|ATB#enabled";
            dataVisualizationButton.PSEnabled.AttributeType = "";
            dataVisualizationButton.PSEnabled.Operation = OperationValue.None;
            dataVisualizationButton.PSLabel.AttributeName = "";
            dataVisualizationButton.PSLabel.AttributeType = "";
            dataVisualizationButton.PSLabel.Operation = OperationValue.None;
            dataVisualizationButton.PSToolTip.AttributeName = "";
            dataVisualizationButton.PSToolTip.AttributeType = "";
            dataVisualizationButton.PSToolTip.Operation = OperationValue.None;
            dataVisualizationButton.PSVisible.AttributeName = "{domainId}#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel|MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DataVisualization|ATB#hidden";
            dataVisualizationButton.PSVisible.AttributeType = "";
            dataVisualizationButton.PSVisible.Operation = OperationValue.Not;
            dataVisualizationButton.UseVisualStyle = true;
            dataVisualizationButton.UseVisualStyleBackColor = true;
            dataVisualizationButton.EnabledChanged += dataVisualizationButton_Enabled;
            dataVisualizationButton.Click += dataVisualizationButton_Click;
            // 
            // deviceBitmap
            // 
            deviceBitmap.BackColor = Color.Transparent;
            resources.ApplyResources(deviceBitmap, "deviceBitmap");
            deviceBitmap.Name = "deviceBitmap";
            deviceBitmap.TabStop = false;
            // 
            // panel1
            // 
            panel1.Controls.Add(deviceBitmap2);
            panel1.Controls.Add(lblDTMRange);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // deviceBitmap2
            // 
            deviceBitmap2.BackColor = Color.Transparent;
            resources.ApplyResources(deviceBitmap2, "deviceBitmap2");
            deviceBitmap2.Name = "deviceBitmap2";
            deviceBitmap2.TabStop = false;
            // 
            // lblDTMRange
            // 
            resources.ApplyResources(lblDTMRange, "lblDTMRange");
            lblDTMRange.AutoEllipsis = true;
            lblDTMRange.ForeColor = Color.FromArgb(61, 205, 88);
            lblDTMRange.Name = "lblDTMRange";
            // 
            // pnlStructure
            // 
            resources.ApplyResources(pnlStructure, "pnlStructure");
            tableLayoutPanel2.SetColumnSpan(pnlStructure, 3);
            pnlStructure.Controls.Add(pnlStructureLbl);
            pnlStructure.Controls.Add(tableLayoutPanel1);
            pnlStructure.Name = "pnlStructure";
            // 
            // pnlStructureLbl
            // 
            pnlStructureLbl.Controls.Add(lblStructure);
            resources.ApplyResources(pnlStructureLbl, "pnlStructureLbl");
            pnlStructureLbl.Name = "pnlStructureLbl";
            // 
            // lblStructure
            // 
            resources.ApplyResources(lblStructure, "lblStructure");
            lblStructure.ForeColor = Color.FromArgb(98, 100, 105);
            lblStructure.Name = "lblStructure";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // pnlCommunication
            // 
            resources.ApplyResources(pnlCommunication, "pnlCommunication");
            tableLayoutPanel2.SetColumnSpan(pnlCommunication, 3);
            pnlCommunication.Controls.Add(grayBorderPanel4);
            pnlCommunication.Controls.Add(tableLayoutPanel3);
            pnlCommunication.Name = "pnlCommunication";
            // 
            // grayBorderPanel4
            // 
            grayBorderPanel4.Controls.Add(lblCommunication);
            resources.ApplyResources(grayBorderPanel4, "grayBorderPanel4");
            grayBorderPanel4.Name = "grayBorderPanel4";
            // 
            // lblCommunication
            // 
            resources.ApplyResources(lblCommunication, "lblCommunication");
            lblCommunication.ForeColor = Color.FromArgb(98, 100, 105);
            lblCommunication.Name = "lblCommunication";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // helpControl1
            // 
            resources.ApplyResources(helpControl1, "helpControl1");
            helpControl1.Name = "helpControl1";
            // 
            // MyDevicePanelV2
            // 
            AutoScaleMode = AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            BackColor = Color.White;
            Controls.Add(helpControl1);
            Controls.Add(tableLayoutPanel2);
            MinimumSize = new Size(105, 40);
            Name = "MyDevicePanelV2";
            PSBackColor.AttributeName = "";
            PSBackColor.AttributeType = "";
            PSBackColor.Operation = OperationValue.None;
            PSVisible.AttributeName = "";
            PSVisible.AttributeType = "";
            PSVisible.Operation = OperationValue.None;
            PSWidgetIdentifer.AttributeName = "";
            PSWidgetIdentifer.AttributeType = "";
            PSWidgetIdentifer.Operation = OperationValue.None;
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            pnlQRCode.ResumeLayout(false);
            pnlQRCode.PerformLayout();
            pnlQRCodeLbl.ResumeLayout(false);
            pnlQRCodeLbl.PerformLayout();
            ((ISupportInitialize)pbQRCode).EndInit();
            grayBorderPanel2.ResumeLayout(false);
            grayBorderPanel2.PerformLayout();
            grayBorderPanel1.ResumeLayout(false);
            grayBorderPanel1.PerformLayout();
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            pnlImage.ResumeLayout(false);
            pnlImage.PerformLayout();
            pnlDtmFamilyInfo.ResumeLayout(false);
            pnlDtmFamilyInfo.PerformLayout();
            ((ISupportInitialize)deviceBitmap).EndInit();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((ISupportInitialize)deviceBitmap2).EndInit();
            pnlStructure.ResumeLayout(false);
            pnlStructure.PerformLayout();
            pnlStructureLbl.ResumeLayout(false);
            pnlStructureLbl.PerformLayout();
            pnlCommunication.ResumeLayout(false);
            pnlCommunication.PerformLayout();
            grayBorderPanel4.ResumeLayout(false);
            grayBorderPanel4.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

    }
}
