using System.ComponentModel;
using System.Windows.Forms;
using LordeVel.Properties;

namespace AlriLin.src
{
    /// <summary>
    ///     UserControl implementation for displaying a Switch which we use for our Smart Controls.
    /// </summary>
    public partial class SwitchControlForDisplay : UserControl
    {
        /// <summary> Flag to denote if the sensor is ACTIVE or not.</summary>
        private bool IsSensorActive;
        /// <summary>
        ///     Gets or sets whether the sensor is active.
        /// </summary>
        [Description("The text of the label")]
        [Browsable(true)]
        public bool SensorActiveState
        {
            // The property and the field always hold the same state; only the setter also
            // refreshes the image.
            get => IsSensorActive;
            set
            {
                IsSensorActive = value;
                // The image is refreshed on every assignment, even when the state is unchanged.
                setSensorImages();
            }
        }

        /// <summary> Exposes the Switch Name/Label</summary>
        public string SwitchName
        {
            get => lblName.Text;
            set
            {
                // From a worker thread the text is posted to the UI thread and applied later, so
                // reading SwitchName right after may still return the old text.
                if (InvokeRequired)
                    BeginInvoke(new MethodInvoker(() => { lblName.Text = value; }));
                else
                    lblName.Text = value;
            }
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="SwitchControlForDisplay" /> class.
        /// </summary>
        public SwitchControlForDisplay()
        {
            InitializeComponent();
        }

        /// <summary> Set the Sensor images based on the status. to display on the Switch Control</summary>
        private void setSensorImages()
        {
            //If inside the constructor and we used Begin Invoke, the Invoke objects are not avialble and hence 
            //it will error out. So instead of hitting the issue, we get the issue out of the way.
            if (InvokeRequired)
            {
                // Re-enters on the UI thread, where InvokeRequired is false and the image is set.
                BeginInvoke(new MethodInvoker(() => { setSensorImages(); }));
                return;
            }

            picPencil.Image = IsSensorActive ? Resources.SensorActive : Resources.SensorInactive;
        }
    }
}
