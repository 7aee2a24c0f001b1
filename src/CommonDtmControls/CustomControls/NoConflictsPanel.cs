/*
 * Displays a fixed green notice with an OK icon and the text No conflicts found.
 */
using System.Windows.Forms;

namespace CommonDtmControls.CustomControls
{
    public partial class NoConflictsPanel : UserControl
    {
        public NoConflictsPanel()
        {
            InitializeComponent();
        }
    }
}
