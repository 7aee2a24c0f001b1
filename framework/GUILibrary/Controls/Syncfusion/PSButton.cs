using System.ComponentModel;
using System.Windows.Forms;
using GUILibraryInterfaces.Common;
using GUILibraryInterfaces.Common.PropertyModel;
using GUILibraryInterfaces.LinkerWidgetToPM;
using Syncfusion.Windows.Forms;

namespace GUILibrary.Controls.Syncfusion
{
    /// <summary>
    /// A panel button: its bitmap, state, label, tooltip and visibility can be linked to model
    /// attributes, its click to an action; as a push button it stays pressed until released.
    /// </summary>
    public class PSButton : ButtonAdv, IActionsControl
    {
        private bool pushButton;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PropertyLink PSBitmap { get; } = new PropertyLink();

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PropertyLink PSEnabled { get; } = new PropertyLink();

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PropertyLink PSLabel { get; } = new PropertyLink();

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PropertyLink PSToolTip { get; } = new PropertyLink();

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PropertyLink PSVisible { get; } = new PropertyLink();

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ActionProperty EVTClick { get; } = new ActionProperty();

        /// <summary>Whether the button is shown pressed.</summary>
        public bool PushButton
        {
            get { return pushButton; }
            set { pushButton = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            if (pushButton)
                ControlPaint.DrawBorder3D(pevent.Graphics, ClientRectangle, Border3DStyle.Sunken);
        }
    }
}
