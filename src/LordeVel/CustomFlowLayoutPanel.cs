using System.Drawing;
using System.Windows.Forms;

namespace LordeVel
{
    /// <summary>
    ///     CustomFlowLayoutPanel implements the docking and scroll control on the flow panel.
    /// </summary>
    public partial class CustomFlowLayoutPanel : FlowLayoutPanel
    {
        /// <summary>
        ///     Genrated intialization constructor for Custom ALG flow Panel
        /// </summary>
        public CustomFlowLayoutPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        ///     This method overrides the flow layout panel's auto scroll to the control behaviour.  When ever a control is
        ///     disabled (Enabled = False), this would trigger a scroll to the control if autoscroll is on.  We don't want that
        ///     and want the scroll bar to stay where it is.
        /// </summary>
        /// <param name="pobjActiveControl">The control that the scroll bar is moving toward</param>
        /// <returns> Point to SCroll To</returns>
        protected override Point ScrollToControl(Control pobjActiveControl)
        {
            // Returning the current DisplayRectangle location makes the scroll target the position
            // the view already has, so focus or enabled changes among children leave the scroll
            // bar where it is.
            return DisplayRectangle.Location;
        }
    }
}
