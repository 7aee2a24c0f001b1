using System.Windows.Forms;

namespace CommonDtmPanels.Common
{
    /// <summary>
    /// The numeric editor of the maintenance controls; a control validated from it is not reported
    /// as the control's own validation.
    /// </summary>
    public class SpinEditExt : NumericUpDown
    {
    }
}
