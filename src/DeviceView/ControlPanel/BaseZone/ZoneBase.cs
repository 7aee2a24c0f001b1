/*
 * Base for the control-panel zones: it holds the presenter the subclasses create and sets the
 * panel's Enabled property from two flags plus the inherited AllowModification. EnabledZone and
 * AllowedZone set Enabled true only when the zone is both enabled and allowed. It also supplies
 * shared button helpers: one pair restyles a button as pressed or released, and ButtonPaint draws
 * a centred caption.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.Common.PropertyModel;
using GUILibraryInterfaces.FunctionalPanel;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;
using DeviceView.ControlPanel.Properties;

namespace DeviceView.ControlPanel.BaseZone
{
    public class ZoneBase : FunctionalPanel
    {
        /// <summary>
        /// Set by the subclasses' CreateHMIPresenter overrides; stays null until then.
        /// </summary>
        protected ZoneBasePresenter zoneBasePresenter;
        /// <summary>
        /// zoneEnabled starts false and zoneAllowed starts true, so at first EnabledZone alone
        /// decides the outcome.
        /// </summary>
        private bool zoneEnabled;
        private bool zoneAllowed = true;

        public virtual void Initialize() { }

        /// <summary>
        /// Returns the cached presenter when there is one. Otherwise it creates a new
        /// ZoneBasePresenter without storing it, so each call in that state returns a separate
        /// instance.
        /// </summary>
        public override GUILibraryInterfaces.UIPresenter.HMIPresenter CreateHMIPresenter(string id)
        {
            return zoneBasePresenter ?? new ZoneBasePresenter(id, this);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // ZoneBase
            // 
            AutoScaleMode = AutoScaleMode.Inherit;
            Name = "ZoneBase";
            PSBackColor.AttributeName = Resources.String1;
            PSBackColor.AttributeType = Resources.String1;
            PSBackColor.Operation = OperationValue.Replace;
            PSVisible.AttributeName = Resources.String1;
            PSVisible.AttributeType = Resources.String1;
            PSVisible.Operation = OperationValue.Replace;
            PSWidgetIdentifer.AttributeName = Resources.String1;
            PSWidgetIdentifer.AttributeType = Resources.String1;
            PSWidgetIdentifer.Operation = OperationValue.Replace;
            ResumeLayout(false);
        }

        protected bool IsApplyButtonEnabled()
        {
            return false;
        }


        /// <summary>
        /// Stores the request even when it cannot take effect, so a later AllowedZone(true) can
        /// restore it. Example: with zoneAllowed false, EnabledZone(true) leaves Enabled false;
        /// AllowedZone(true) then finds zoneEnabled true and sets Enabled true. There is no thread
        /// check, so callers on other threads go through a wrapper such as SetEnabledZone.
        /// </summary>
        protected void EnabledZone(bool activated)
        {
            zoneEnabled = activated;
            if (zoneAllowed && AllowModification)
            {
                Enabled = activated;
            }
            else
            {
                Enabled = false;
            }
        }

        /// <summary>
        /// Counterpart of EnabledZone for the allowed flag; unlike EnabledZone, it first re-posts
        /// itself to the UI thread.
        /// </summary>
        protected void AllowedZone(bool allowed)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => AllowedZone(allowed)));
                return;
            }

            zoneAllowed = allowed;
            if (zoneEnabled && AllowModification)
            {
                Enabled = allowed;
            }
            else
            {
                Enabled = false;
            }
        }

        /// <summary>
        /// Changes only the look; unlike ButtonClickedEnabledState, it leaves Enabled alone.
        /// </summary>
        protected void ButtonClickedState(Button button, bool pressed)
        {
            if (pressed)
            {
                button.BackgroundImage = global::DeviceView.ControlPanel.Properties.Resources.Button_selected;
                button.ForeColor = Color.White;
            }
            else
            {
                button.BackgroundImage = null;
                button.ForeColor = Color.Black;
            }
        }

        /// <summary>
        /// Pressed means the selected background, white text and disabled, so a pressed button
        /// cannot be clicked again. Released clears the background, uses black text and re-enables
        /// the button.
        /// </summary>
        protected void ButtonClickedEnabledState(Button button, bool pressed)
        {
            if (pressed)
            {
                button.BackgroundImage = global::DeviceView.ControlPanel.Properties.Resources.Button_selected;
                button.ForeColor = Color.White;
                button.Enabled = false;
            }
            else
            {
                button.BackgroundImage = null;
                button.ForeColor = Color.Black;
                button.Enabled = true;
            }
        }

        /// <summary>
        /// Draws buttonText centred both ways in the paint event's clip rectangle, using the
        /// button's current font and fore colour, so the colour set by the two state helpers
        /// carries into the text. The brush and format are disposed after each paint.
        /// </summary>
        protected void ButtonPaint(Button btn, PaintEventArgs e, string buttonText)
        {
            using (var solidBrush = new SolidBrush(btn.ForeColor))
            {
                using (var sf = new StringFormat())
                {
                    sf.Alignment = StringAlignment.Center;
                    sf.LineAlignment = StringAlignment.Center;
                    e.Graphics.DrawString(buttonText, btn.Font, solidBrush, e.ClipRectangle, sf);
                }
            }
        }
    }
}
