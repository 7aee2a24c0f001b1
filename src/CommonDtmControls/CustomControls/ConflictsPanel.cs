namespace CommonDtmControls.CustomControls
{
    using System.Windows.Forms;

    using CommonDtmControls.Properties;

    /// <summary>
    /// Represents a custom control that displays a panel indicating the presence of conflicts.
    /// </summary>
    public partial class ConflictsPanel : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConflictsPanel"/> class.
        /// </summary>
        public ConflictsPanel()
        {
            // Layout, red background and the fixed "Conflicts found" text all come from
            // InitializeComponent; nothing here changes them.
            this.InitializeComponent();
        }
    }
}
