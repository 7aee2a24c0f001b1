/*
 * Shows device identification data: a DTM version, a drive name, a DTM range text, two device
 * pictures, and a QR code that opens its link when clicked. It also hosts three referenced
 * sub-panels, each looked up by identifier under an owner name. CreateHMIPresenter must run before
 * BuildLayout, because BuildLayout reads version, drive name and QR link from the presenter.
 * Setters called from other threads post their work to the UI thread with BeginInvoke. Range and
 * bitmap values that arrive before the window handle exists are stored and applied in
 * OnHandleCreated. DestroyLayout and Unload tear the sub-panels down before the base class.
 */
using System;
using System.ComponentModel;

using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.Common.PropertyModel;
using GUILibraryInterfaces.DialogBox;

using GUILibraryInterfaces.UIPresenter;
using HMIDeviceLibrary.Controls.CustomControls;
using GUIDeviceLibrary.MyDevice;

namespace HMIDeviceLibraryV2.IdentifyPanel
{
    /// <summary>
    /// Read-only identification panel whose values can arrive before the window handle exists. Such
    /// values are held in fields and applied in OnHandleCreated.
    /// </summary>
    [ToolboxItem(false)]
    public class IdentifyInformationPanel : PSDialogBoxStandard
    {
        /// <summary>
        /// Compared with string.Equals, which is ordinal and case-sensitive, so only this exact
        /// property name changes Enabled.
        /// </summary>
        private const string EditingMode = "EDITING_MODE";
        /// <summary>
        /// Each identifier is written into one container before lookup and decides which referenced
        /// panel fills which section: the first goes to the topology characteristics table, the
        /// second to the structure table, the third to the communication table.
        /// </summary>
        private const string TopologyInformationPanelGuiId = @"DeviceView.TabsPanel.TopologyPanel.TopologyInformationPanel";
        private const string TopologyInformationPanelGuiId2 = @"DeviceView.TabsPanel.TopologyPanel.TopologyInformationPanel2";
        private const string TopologyInformationPanelGuid3 = @"DeviceView.TabsPanel.TopologyPanel.TopologyInformationPanel3";
        /// <summary>
        /// These stay null until the first BuildLayout creates them, which is why teardown and
        /// release code checks each one for null.
        /// </summary>
        private ReferencedPanelContainer _topologyInformationPanel;
        private ReferencedPanelContainer _topologyInformationPanel2;
        private ReferencedPanelContainer _topologyInformationPanel3;
        private bool _layoutBuilt;
        /// <summary>
        /// Nullable so that "editing mode never received before the handle" (null) differs from an
        /// explicit false.
        /// </summary>
        private bool? _enabled;
        /// <summary>
        /// Each deferred value holds only the latest call made before the handle exists. Two early
        /// SetDtmRageValue calls keep only the second text.
        /// </summary>
        private string _dtmRange;
        private string _deviceBitMapFileName;
        private string _prodcutRangeBitMapFileName;

        /// <summary>
        /// Assigned by CreateHMIPresenter. SetDtmVersion and SetDriveName use it without a null
        /// check, so it must be set before BuildLayout.
        /// </summary>
        protected IdentifyInformationPresenter Presenter;
        /// <summary>
        /// Written by GetQrCodeImage on whichever thread calls SetQrCodeImage, and read by
        /// QRCode_Click on the UI thread.
        /// </summary>
        protected string QrCodeLink;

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
        protected PictureBox pbQRCode;
        private GrayBorderPanel grayBorderPanel2;
        private GrayBorderPanel grayBorderPanel1;
        private Label lblTopologyCharacteristics;
        private TableLayoutPanel tableLayoutPanel;
        private Panel panel2;
        protected Label lblDtmVersionValue;
        private Label lblDtmVersion;
        private GrayBorderPanel pnlImage;
        private GrayBorderPanel pnlDtmFamilyInfo;
        protected Label lblDriveName;
        private PictureBox deviceBitmap;
        private Panel panel1;
        protected PictureBox deviceBitmap2;
        private Label lblDTMRange;
        private GrayBorderPanel pnlCommunication;
        private GrayBorderPanel grayBorderPanel4;
        private Label lblCommunication;
        private TableLayoutPanel tableLayoutPanel3;

        /// <summary>
        /// Only builds the static control tree. Sub-panels and values arrive later through
        /// BuildLayout and the setters.
        /// </summary>
        public IdentifyInformationPanel() => InitializeComponent();

        public override GUILibraryInterfaces.UIPresenter.HMIPresenter CreateHMIPresenter(string id)
        {
            // Each call replaces the stored presenter, and later BuildLayout calls read from the
            // newest one.
            Presenter = new IdentifyInformationPresenter(id, this);
            
            return Presenter;
        }

        /// <summary>
        /// Sub-panels are created and wired only on the first call, guarded by _layoutBuilt.
        /// Version, drive name and QR code are refreshed on every call.
        /// </summary>
        public override void BuildLayout(string context)
        {
            // Runs outside the try block, so an exception from the base layout reaches the caller
            // instead of being traced.
            base.BuildLayout(context);
            try
            {
                // _layoutBuilt is set only after the whole block succeeds. If an exception is
                // thrown, the next call creates the three containers again.
                if (!_layoutBuilt)
                {
                    _topologyInformationPanel = new ReferencedPanelContainer();
                    _topologyInformationPanel2 = new ReferencedPanelContainer();
                    _topologyInformationPanel3 = new ReferencedPanelContainer();
                    // The container was just created, so this check guards against a container
                    // that already holds a referenced child.
                    if (!_topologyInformationPanel.HasChild())
                    {
                        // Configures all three containers, although only the first one's HasChild
                        // result is checked.
                        GetExternalComponents();
                    }

                    // Each sub-panel builds its own layout with an empty context, regardless of
                    // the context passed in.
                    _topologyInformationPanel.BuildLayout(String.Empty);
                    _topologyInformationPanel2.BuildLayout(String.Empty);
                    _topologyInformationPanel3.BuildLayout(String.Empty);
                }

                // Runs on every BuildLayout, so a version that changed in the presenter replaces
                // the label text on the next build.
                SetDtmVersion();
                SetDriveName();
                // With no presenter, the link is null and the QR picture is cleared.
                SetQrCodeImage(Presenter?.GetQRCodeLink());
                _layoutBuilt = true;
            }
            catch (Exception e)
            {
                // Only the message is traced. The caller gets no failure signal, and the panel
                // keeps whatever was built before the exception.
                Trace.WriteLine("Build layout issue-->" + e.Message);
            }
        }

        /// <summary>
        /// The bitmap is generated on the calling thread. Only the assignment to the picture box is
        /// marshalled to the UI thread.
        /// </summary>
        public void SetQrCodeImage(string qrCodeLink)
        {
            try
            {
                // The caller's thread blocks until the bitmap is ready. The UI thread then only
                // swaps the Image reference.
                Bitmap qrCodeImage = GetQrCodeImage(qrCodeLink);
                if (InvokeRequired)
                {
                    // BeginInvoke returns at once, so the picture may change after this method has
                    // already returned.
                    BeginInvoke(new MethodInvoker(() =>
                            {
                                pbQRCode.Image = qrCodeImage;
                            }));
                    return;
                }
                pbQRCode.Image = qrCodeImage;
            }
            catch (Exception ex)
            {

            }
        }

        public override void SetPropertyValue(string propertyName, object propertyValue)
        {
            try
            {
                // The same call is posted to the UI thread. There InvokeRequired is false, so the
                // body runs. Calls posted from a worker thread are applied later, in the order
                // they were posted.
                if (InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(() =>
                                   {
                                       SetPropertyValue(propertyName, propertyValue);
                                   }));
                    return;
                }
                // Every property goes to the base first. Only EditingMode gets extra handling
                // here.
                base.SetPropertyValue(propertyName, propertyValue);
                // Editing mode drives Enabled for the whole panel, including the embedded
                // sub-panels. Before the handle exists it is stored and replayed in
                // OnHandleCreated.
                if (propertyName.Equals(EditingMode))
                {
                    if (!IsHandleCreated)
                    {
                        // The cast unboxes the value. A non-bool value throws
                        // InvalidCastException, which is swallowed, so the stored state stays
                        // unchanged. For example, true received before the handle becomes _enabled
                        // = true and is applied in OnHandleCreated.
                        _enabled = (bool) propertyValue;
                    }
                    else
                    {
                        Enabled = (bool) propertyValue;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Sub-panels are torn down before the base, so they are gone before the host's own layout
        /// is destroyed.
        /// </summary>
        public override void DestroyLayout()
        {
            try
            {
                // Null-conditional calls let DestroyLayout run before any BuildLayout without
                // failing.
                _topologyInformationPanel?.DestroyLayout();
                _topologyInformationPanel2?.DestroyLayout();
                _topologyInformationPanel3?.DestroyLayout();
                base.DestroyLayout();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Sub-panels unload first, then are released with the same owner used to obtain them, and
        /// the base unloads last.
        /// </summary>
        public override void Unload()
        {
            try
            {
                _topologyInformationPanel?.Unload();
                _topologyInformationPanel2?.Unload();
                _topologyInformationPanel3?.Unload();
                // Reads the owner property again instead of using a stored value. Release
                // therefore relies on that property still holding the name used when the panels
                // were obtained.
                ReleaseExternalComponents();
                // The base unloads only after every sub-panel has unloaded and been released.
                base.Unload();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Before the handle exists, only the file name is kept. A missing file or null name leaves
        /// the current image unchanged.
        /// </summary>
        public void SetDeviceBitmap(string filename)
        {
            try
            {
                // No file is read before the handle exists. The name is kept for the replay in
                // OnHandleCreated.
                if (!IsHandleCreated)
                {
                    _deviceBitMapFileName = filename;
                    return;
                }
                Image image = ImageFromFile(filename);
                if (image == null)
                {
                    return;
                }
                // Checks the picture box's own thread affinity. When marshalled, the image is
                // assigned asynchronously on the UI thread.
                if (deviceBitmap.InvokeRequired)
                {
                    deviceBitmap.BeginInvoke(new MethodInvoker(() =>
                    {
                        deviceBitmap.Image = image;
                    }));
                }
                else
                {
                    deviceBitmap.Image = image;
                }
            }
            catch (Exception ex)
            {

            }
        }


        /// <summary>
        /// Same deferral and missing-file handling as SetDeviceBitmap, but targets the
        /// product-range picture.
        /// </summary>
        public void SetProductRangeBitMap(string filename)
        {
            try
            {
                // Same deferral as SetDeviceBitmap, stored in the product-range field that
                // OnHandleCreated replays.
                if (!IsHandleCreated)
                {
                    _prodcutRangeBitMapFileName = filename;
                    return;
                }
                Image image = ImageFromFile(filename);
                if (image == null)
                {
                    return;
                }
                if (deviceBitmap2.InvokeRequired)
                {
                    deviceBitmap2.BeginInvoke(new MethodInvoker(() =>
                    {
                        deviceBitmap2.Image = image;
                    }));
                }
                else
                {
                    deviceBitmap2.Image = image;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Before the handle exists, the text is held in _dtmRange. A null value yields an empty
        /// label once applied.
        /// </summary>
        public void SetDtmRageValue(string dtmRange)
        {
            try
            {

                // Before the handle exists, a null argument is stored as null and replayed as-is.
                if (!IsHandleCreated)
                {
                    _dtmRange = dtmRange;
                    return;
                }

                // The label's text is updated on its UI thread, asynchronously when called from
                // another thread.
                if (lblDTMRange.InvokeRequired)
                {
                    lblDTMRange.BeginInvoke(new MethodInvoker(() =>
                    {
                        lblDTMRange.Text = dtmRange;
                    }));
                }
                else
                {
                    lblDTMRange.Text = dtmRange;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Returns null for a null, empty or nonexistent path, because File.Exists is false for all
        /// of these. Callers treat null as "keep the current picture".
        /// </summary>
        private Image ImageFromFile(string filename)
        {
            // Image.FromFile can still throw for an existing file that is not a readable image.
            // The callers' catch blocks absorb that, and the current picture stays.
            if (!File.Exists(filename))
            {
                return null;
            }
            return Image.FromFile(filename);

        }

        /// <summary>
        /// An absent or empty UI_OWNER_ID_NAME_PROPERTY falls back to "System".
        /// ReleaseExternalComponents must use the same fallback so each panel is released under the
        /// owner that obtained it.
        /// </summary>
        private void GetExternalComponents()
        {
            // The "as string" cast turns a non-string value into null, so a non-string property
            // also falls back to "System".
            string uiOwner = GetPropertyValue("UI_OWNER_ID_NAME_PROPERTY") as string;

            if (string.IsNullOrEmpty(uiOwner))
            {
                uiOwner = "System";
            }
            // The three sections use separate tables, so the call order does not change where any
            // panel appears.
            ConfigureTopologyCharacteristicsPanel(uiOwner);
            ConfigureStructurePanel(uiOwner);
            ConfigureCommunicationPanel(uiOwner);
        }

        /// <summary>
        /// The identifier must be set before GetReferencedPanel, which resolves the panel by it.
        /// The result fills cell (0,0), spanning two columns.
        /// </summary>
        private void ConfigureTopologyCharacteristicsPanel(string uiOwner)
        {
            if (_topologyInformationPanel != null)
            {
                _topologyInformationPanel.PSReferencedPanelId.identifierPanel = TopologyInformationPanelGuiId;
                // Dock is set before lookup, and AutoSize after it, so the container fills its
                // cell and sizes to the resolved content.
                _topologyInformationPanel.Dock = DockStyle.Fill;
                GetReferencedPanel(uiOwner, _topologyInformationPanel);
                _topologyInformationPanel.AutoSize = true;
                // tableLayoutPanel sits inside grayBorderPanel2, below the topology
                // characteristics heading.
                tableLayoutPanel.Controls.Add(_topologyInformationPanel, 0, 0);
                tableLayoutPanel.SetColumnSpan(_topologyInformationPanel, 2);
            }
        }

        /// <summary>
        /// Same wiring as the topology panel, placed into the Structure section's table.
        /// </summary>
        private void ConfigureStructurePanel(string uiOwner)
        {
            if (_topologyInformationPanel2 != null)
            {
                _topologyInformationPanel2.PSReferencedPanelId.identifierPanel = TopologyInformationPanelGuiId2;
                _topologyInformationPanel2.Dock = DockStyle.Fill;
                GetReferencedPanel(uiOwner, _topologyInformationPanel2);
                _topologyInformationPanel2.AutoSize = true;
                // tableLayoutPanel1 sits inside pnlStructure, next to the structure heading.
                tableLayoutPanel1.Controls.Add(_topologyInformationPanel2, 0, 0);
                tableLayoutPanel1.SetColumnSpan(_topologyInformationPanel2, 2);
            }
        }

        /// <summary>
        /// Same wiring as the topology panel, placed into the Communication section's table.
        /// </summary>
        private void ConfigureCommunicationPanel(string uiOwner)
        {
            if (_topologyInformationPanel3 != null)
            {
                _topologyInformationPanel3.PSReferencedPanelId.identifierPanel = TopologyInformationPanelGuid3;
                _topologyInformationPanel3.Dock = DockStyle.Fill;
                GetReferencedPanel(uiOwner, _topologyInformationPanel3);
                _topologyInformationPanel3.AutoSize = true;
                // tableLayoutPanel3 sits inside pnlCommunication, next to the communication
                // heading.
                tableLayoutPanel3.Controls.Add(_topologyInformationPanel3, 0, 0);
                tableLayoutPanel3.SetColumnSpan(_topologyInformationPanel3, 2);
            }
        }

        /// <summary>
        /// Only containers that were created are released. Null fields, such as before the first
        /// BuildLayout, are skipped.
        /// </summary>
        private void ReleaseExternalComponents()
        {
            // Uses the same fallback as GetExternalComponents, so an empty owner releases under
            // "System" as it was obtained.
            string uiOwner = GetPropertyValue("UI_OWNER_ID_NAME_PROPERTY") as string;

            if (string.IsNullOrEmpty(uiOwner))
            {
                uiOwner = "System";
            }
            // Each container is checked on its own, so a partial build releases only what exists.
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
        /// Only absolute http or https links are opened in the default handler. Any other scheme, a
        /// relative link or an empty link makes the click do nothing.
        /// </summary>
        private void QRCode_Click(object sender, EventArgs e)
        {
            // The link is read at click time, so it always reflects the last SetQrCodeImage call.
            if (!string.IsNullOrEmpty(QrCodeLink))
            {
                Uri link;
                // For example, a link with an ftp scheme fails the scheme test, and a bare host
                // name with no scheme fails TryCreate. Neither opens anything.
                if (Uri.TryCreate(QrCodeLink, UriKind.Absolute, out link)
                    && (link.Scheme == Uri.UriSchemeHttp || link.Scheme == Uri.UriSchemeHttps))
                {
                    // AbsoluteUri passes the parsed, escaped form of the link rather than the raw
                    // stored string.
                    Process.Start(link.AbsoluteUri);
                }
            }
        }

        /// <summary>
        /// The hand cursor signals that the QR code is clickable. It is set on the whole panel and
        /// reset on leave.
        /// </summary>
        private void QRCode_MouseHover(object sender, EventArgs e)
        {
            // MouseHover fires only after the pointer rests on the picture, so the hand cursor
            // appears after a short delay rather than on entry.
            Cursor = Cursors.Hand;
        }

        private void QRCode_MouseLeave(object sender, EventArgs e)
        {
            // Sets Arrow explicitly instead of restoring the previous cursor, so the panel always
            // goes back to the arrow.
            Cursor = Cursors.Arrow;
        }
        /// <summary>
        /// The value is fetched on the calling thread, and only the label assignment is posted to
        /// the UI thread.
        /// </summary>
        private void SetDtmVersion()
        {
            string dtmVersion = Presenter.GetDtmVersion();
            
            if (lblDtmVersionValue.InvokeRequired)
            {
                lblDtmVersionValue.BeginInvoke(new MethodInvoker(() =>
                {
                    lblDtmVersionValue.Text = dtmVersion;
                }));
                return;
            }

            lblDtmVersionValue.Text = dtmVersion;
        }

        private void SetDriveName()
        {
            // Same pattern as SetDtmVersion: the drive name is fetched here and the label is
            // updated on its UI thread.
            string dtmVersion = Presenter.GetDriveName();

            if (lblDriveName.InvokeRequired)
            {
                lblDriveName.BeginInvoke(new MethodInvoker(() =>
                {
                    lblDriveName.Text = dtmVersion;
                }));
                return;
            }

            lblDriveName.Text = dtmVersion;

        }


        /// <summary>
        /// This also stores the link used by QRCode_Click, so the click target always matches the
        /// image shown. A null or empty link returns null and clears the picture.
        /// </summary>
        private Bitmap GetQrCodeImage(string qrCodeLink)
        {
            // Stored before the empty check, so an empty or null link also clears the click
            // target, matching the cleared picture.
            QrCodeLink = qrCodeLink;
            if (!string.IsNullOrEmpty(QrCodeLink))
            {
                QRCodeGenerator qrGenerator = new QRCodeGenerator();
                // Error-correction level Q lets the code still scan with roughly a quarter of it
                // damaged.
                QRCodeGenerator.QRCode qrCode = qrGenerator.CreateQrCode(QrCodeLink, QRCodeGenerator.ECCLevel.Q);
                // 20 is pixels per module. For example, a 25-module code renders about 500 px
                // square before any quiet-zone border.
                return qrCode.GetGraphic(20);
            }

            return null;
        }

        /// <summary>
        /// Replays values deferred while the handle was missing. Each setter now sees
        /// IsHandleCreated true and applies its value directly.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            try
            {
                // Base handle setup finishes before any deferred value is replayed.
                base.OnHandleCreated(e);
                // Enabled is overridden only if editing mode was received earlier. Otherwise the
                // default state is kept.
                if (_enabled.HasValue)
                {
                    // Enabled is applied before the setters replay, so the panel's enabled state
                    // is final when the images load.
                    Enabled = _enabled.Value;
                }
                // The replays run even if nothing was deferred. A null range makes the label
                // empty, and null file names fail File.Exists, which leaves both pictures
                // unchanged.
                SetDtmRageValue(_dtmRange);
                SetDeviceBitmap(_deviceBitMapFileName);
                SetProductRangeBitMap(_prodcutRangeBitMapFileName);
            }
            catch (Exception ex)
            {

            }
        }
        
        /// <summary>
        /// The components container is disposed only on an explicit dispose (disposing true). The
        /// base runs in both cases.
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
        /// Builds the control tree with layout suspended while cells and resource values are
        /// applied, then resumes it. The root grid tableLayoutPanel2 places panel1 (range text and
        /// product picture) at (0,0) and pnlImage (device picture and drive name) at (0,1) spanning
        /// five rows. It places the topology section at (2,1), the QR code at (4,1) and the version
        /// at (5,0). The structure and communication sections sit at (2,3) and (2,5), each spanning
        /// three columns. The QR picture's click, hover and leave events are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(IdentifyInformationPanel));
            tableLayoutPanel2 = new TableLayoutPanel();
            pnlQRCode = new GrayBorderPanel();
            pnlQRCodeLbl = new GrayBorderPanel();
            lblQRCode = new Label();
            lblQRCodeInfo = new Label();
            pbQRCode = new PictureBox();
            grayBorderPanel2 = new GrayBorderPanel();
            grayBorderPanel1 = new GrayBorderPanel();
            lblTopologyCharacteristics = new Label();
            tableLayoutPanel = new TableLayoutPanel();
            panel2 = new Panel();
            lblDtmVersionValue = new Label();
            lblDtmVersion = new Label();
            pnlImage = new GrayBorderPanel();
            pnlDtmFamilyInfo = new GrayBorderPanel();
            lblDriveName = new Label();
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
            pbQRCode.Click += new EventHandler(QRCode_Click);
            pbQRCode.MouseLeave += new EventHandler(QRCode_MouseLeave);
            pbQRCode.MouseHover += new EventHandler(QRCode_MouseHover);
            // 
            // grayBorderPanel2
            // 
            resources.ApplyResources(grayBorderPanel2, "grayBorderPanel2");
            grayBorderPanel2.Controls.Add(grayBorderPanel1);
            grayBorderPanel2.Controls.Add(tableLayoutPanel);
            grayBorderPanel2.Name = "grayBorderPanel2";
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
            // IdentifyInformationPanel
            // 
            AutoScaleMode = AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            BackColor = Color.White;
            Controls.Add(tableLayoutPanel2);
            DialogBoxStyle = default(DialogBoxStyle);
            MinimumSize = new Size(105, 40);
            Name = "IdentifyInformationPanel";
            PSBackColor.AttributeName = "";
            PSBackColor.AttributeType = "";
            PSBackColor.Operation = default(OperationValue);
            PSVisible.AttributeName = "";
            PSVisible.AttributeType = "";
            PSVisible.Operation = default(OperationValue);
            PSWidgetIdentifer.AttributeName = "";
            PSWidgetIdentifer.AttributeType = "";
            PSWidgetIdentifer.Operation = default(OperationValue);
            Controls.SetChildIndex(tableLayoutPanel2, 0);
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
        }
    }
}
