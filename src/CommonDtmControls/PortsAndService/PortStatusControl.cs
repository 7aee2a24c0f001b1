/*
 * A clickable tile for one port, made of a label with the port name, a status picture and an
 * edit-image panel, all inside a base panel. Clicks on this control, the base panel, the label,
 * the picture or the edit panel all reach OnControlClicked. That method raises OnPortClicked with
 * this control's Tag rather than the sender, so the host's data object travels through Tag. The
 * Paint handler draws a rectangle in RegionColor around the base panel's bounds. IsPortInEditMode
 * switches that outline between a thin dashed line and a thick solid one, and it also shows or
 * hides the edit image.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using CommonDtmControls.Properties;

namespace CommonDtmControls.PortsAndService
{
    public partial class PortStatusControl : UserControl
    {
        public delegate void ControlClicked(object controlsDataObject);

        private Image editImage;
        /// <summary>
        /// Starts at the enum default, Solid, until IsPortInEditMode is first assigned.
        /// </summary>
        private DashStyle dashStyle;
        /// <summary>
        /// The outline width when the port is not in edit mode; edit mode raises it to 6.
        /// </summary>
        private float penWidth = 4f;
        private bool isPortActive;

        [Browsable(true)]
        public event ControlClicked OnPortClicked;

        [Browsable(true)]
        [Description("Regions border color")]
        public Color RegionColor { get; set; } = Color.White;
        public PortStatusControl()
        {
            InitializeComponent();
            this.editImage = Resources.PencilImage;
        }

        [Browsable(true)]
        [Description("Port name that is to be displayed on the control")]
        public string PortName
        {
            get
            {
                return this.portLabel.Text;
            }
            set
            {
                this.portLabel.Text = value;
            }
        }

        [Browsable(true)]
        [Description("Model ID of the corresponding channel, this is only used to map with device data")]
        public string PortModelId { get; set; }

        [Browsable(true)]
        [Description("EditImage")]
        public Image EditImage
        {
            get { return this.editImage; }
            // The image is only stored here; an edit image already on screen stays until
            // IsPortInEditMode is assigned again.
            set
            {
                this.editImage = value;
            }
        }

        [Browsable(true)]
        [Description("BackgroundImageLayout property for the EditImageolderPanel")]
        public ImageLayout EditBackgroundImageLayout
        {
            get
            {
                return this.editImageHolderPanel.BackgroundImageLayout;
            }
            set
            {
                this.editImageHolderPanel.BackgroundImageLayout = value;
            }
        }

        [Browsable(true)]
        [Description("Dock style property for the Edit Image")]
        public DockStyle EditImagePanelDockStyle
        {
            get
            {
                return this.editImageHolderPanel.Dock;
            }
            set
            {
                this.editImageHolderPanel.Dock = value;
            }
        }

        [Browsable(true)]
        [Description("To identify if the control used for an option board module ")]
        public bool IsOptionModule { get; set; }

        public bool IsPortInEditMode
        {
            get {
                return this.dashStyle == DashStyle.Solid;
            }
            set {
                // Edit mode is read back from the dash style, so the style and the pen width must
                // change together. For example, true gives a solid 6-pixel outline and false gives
                // a dashed 4-pixel one.
                this.dashStyle = value ? DashStyle.Solid : DashStyle.Dash;
                this.penWidth = value ? 6f : 4f;
                this.editImageHolderPanel.BackgroundImage = value ? this.EditImage : null;
                // Both surfaces are invalidated: the outline is painted on this control, and the
                // edit image is painted on the base panel.
                this.baseControlPanel.Invalidate();
                this.Invalidate();
            }
        }


        public bool IsPortActive
        {
            get { return this.isPortActive; }
            set {
                this.isPortActive = value;
                // Only the picture changes; the outline and the click behaviour do not depend on
                // this flag.
                this.statusPictuteBox.Image = value ? Resources.PortEnabled : Resources.PortDiabled;
            }
        }

        private void OnControlClicked(object sender, EventArgs e)
        {
            // With no subscribers, the null-conditional call does nothing.
            this.OnPortClicked?.Invoke(this.Tag);
        }

        private void OnControlPaintEvent(object sender, PaintEventArgs e)
        {
            // A new pen is built on each paint from the current colour, width and dash style, and
            // it is disposed after drawing.
            Pen borderOutline = new Pen(this.RegionColor, this.penWidth);
            borderOutline.DashStyle = this.dashStyle;
            e.Graphics.DrawRectangle(borderOutline, this.baseControlPanel.Bounds);
            borderOutline.Dispose();
        }
    }
}
