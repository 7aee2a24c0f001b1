using System.Windows.Forms;

namespace GUILibraryInterfaces.Common
{
    /// <summary>A table layout panel whose cells are drawn without flicker.</summary>
    public class TableLayoutPanelAdv : TableLayoutPanel
    {
        public TableLayoutPanelAdv()
        {
            DoubleBuffered = true;
        }
    }
}
