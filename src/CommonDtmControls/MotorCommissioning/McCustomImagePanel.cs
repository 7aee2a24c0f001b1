/*
 * Exposes the texts of the two info labels and the link label, all built in the designer part, as
 * string properties, and hands out the link label itself so a host can handle its clicks or
 * restyle it.
 */
using System.Windows.Forms;

namespace CommonDtmControls.MotorCommissioning
{
    public partial class McCustomImagePanel : UserControl
    {
        public string ScopeNavigationInfo
        {
            get
            {
                return scopeNavigationInfo.Text;
            }

            set
            {
                scopeNavigationInfo.Text = value;
            }
        }

        public string ScopeNavigationInfoExt
        {
            get
            {
                return scopeNavigationInfoExt.Text;
            }

            set
            {
                scopeNavigationInfoExt.Text = value;
            }
        }

        public string ScopeTabLinkText
        {
            get
            {
                return scopeTabLinkLabel.Text;
            }

            set
            {
                scopeTabLinkLabel.Text = value;
            }
        }

        /// <summary>
        /// Returns the live child control, so changes made through it show on this panel.
        /// </summary>
        public LinkLabel LinkLabel
        {
            get
            {
                return scopeTabLinkLabel;
            }
        }

        public McCustomImagePanel()
        {
            InitializeComponent();
        }
    }
}
