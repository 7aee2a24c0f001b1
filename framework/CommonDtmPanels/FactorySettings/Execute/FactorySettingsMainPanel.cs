using System.Drawing;
using System.Windows.Forms;
using GUILibraryInterfaces.DialogBox;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;

namespace CommonDtmPanels.FactorySettings.Execute
{
    /// <summary>
    /// The factory settings dialog: the user chooses what goes back to its factory values (the
    /// drive configuration, the motor control where the drive supports it, and the communication
    /// option when its business presenter says one is present); OK asks the business presenter
    /// to execute the choice ("ExecuteFactorySettings") and closes only when it did.
    /// </summary>
    public class FactorySettingsMainPanel : PSDialogBoxStandard
    {
        private readonly CheckBox checkBoxDriveConfiguration = new CheckBox { Text = "Drive configuration", AutoSize = true, Checked = true };
        private readonly CheckBox checkBoxMotorControl = new CheckBox { Text = "Motor control", AutoSize = true };
        private readonly CheckBox checkBoxCommOption = new CheckBox { Text = "Communication option", AutoSize = true, Visible = false };
        private readonly ToolTip toolTip = new ToolTip();
        private FactorySettingsHmiPresenter presenter;

        public FactorySettingsMainPanel()
        {
            Size = new Size(300, 140);
            var choices = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            choices.Controls.AddRange(new Control[] { checkBoxDriveConfiguration, checkBoxMotorControl, checkBoxCommOption });
            Controls.Add(choices);
            choices.BringToFront();
        }

        /// <summary>The tooltip of the drive configuration choice.</summary>
        public string DriveConfPb
        {
            get { return toolTip.GetToolTip(checkBoxDriveConfiguration); }
            set { toolTip.SetToolTip(checkBoxDriveConfiguration, value); }
        }

        /// <summary>The tooltip of the motor control choice.</summary>
        public string MotorControlPb
        {
            get { return toolTip.GetToolTip(checkBoxMotorControl); }
            set { toolTip.SetToolTip(checkBoxMotorControl, value); }
        }

        /// <summary>Whether the drive offers the motor control choice.</summary>
        public bool SupportsMotorControl
        {
            get { return checkBoxMotorControl.Visible; }
            set { checkBoxMotorControl.Visible = value; }
        }

        public override HMIPresenter CreateHMIPresenter(string id)
        {
            panelId = id;
            return presenter = new FactorySettingsHmiPresenter(this);
        }

        public override HMIPresenter GetHMIPresenter(string id)
        {
            return presenter;
        }

        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            checkBoxCommOption.Visible = presenter?.GetInfo("IsCommOptionPresent") is bool present && present;
        }

        protected override bool ValidateDialog()
        {
            var choices = new[] { checkBoxDriveConfiguration.Checked, checkBoxMotorControl.Visible && checkBoxMotorControl.Checked, checkBoxCommOption.Visible && checkBoxCommOption.Checked };
            return presenter?.PerformAction("ExecuteFactorySettings", choices) is bool executed && executed;
        }

        private sealed class FactorySettingsHmiPresenter : HMIPresenter
        {
            public FactorySettingsHmiPresenter(FactorySettingsMainPanel panel) : base(panel.PanelId, panel)
            {
            }

            protected override void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages)
            {
            }
        }
    }
}
