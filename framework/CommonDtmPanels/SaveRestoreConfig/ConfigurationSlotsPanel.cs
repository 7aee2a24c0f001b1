using System;
using System.Drawing;
using System.Windows.Forms;
using CommonDtmShared.CommonEnums;
using GUILibraryInterfaces.DialogBox;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;

namespace CommonDtmPanels.SaveRestoreConfig
{
    /// <summary>
    /// A dialog of the customer configurations the drive keeps (the attributes "CusConf1Value" to
    /// "CusConf3Value"): OK asks its business presenter to perform the panel's action on the one
    /// chosen, and the dialog's Result is { ModalResult.Success, whether it was done }; Cancel, or
    /// closing it, gives { ModalResult.Cancel, false }.
    /// </summary>
    public abstract class ConfigurationSlotsPanel : PSDialogBoxGeneric
    {
        private readonly ListBox configurations = new ListBox { Name = "configurations", Dock = DockStyle.Fill };
        private readonly DialogCommandBar commandBar = new DialogCommandBar();
        private SlotsHmiPresenter presenter;

        protected ConfigurationSlotsPanel()
        {
            Result = new object[] { ModalResult.Cancel, false };
            Size = new Size(300, 130);
            commandBar.buttonHelp.Visible = false;
            Controls.Add(configurations);
            Controls.Add(commandBar);
            configurations.Items.AddRange(new object[] { "Configuration 1", "Configuration 2", "Configuration 3" });
            configurations.SelectedIndex = 0;
            commandBar.buttonOK.Click += OnOk;
            commandBar.buttonCancel.Click += (sender, e) => CloseDialogBox();
        }

        /// <summary>The action the business presenter performs on the chosen configuration.</summary>
        protected abstract string ActionId { get; }

        public override HMIPresenter CreateHMIPresenter(string id)
        {
            panelId = id;
            return presenter = new SlotsHmiPresenter(this);
        }

        public override HMIPresenter GetHMIPresenter(string id)
        {
            return presenter;
        }

        private void OnOk(object sender, EventArgs e)
        {
            string configuration = "CusConf" + (configurations.SelectedIndex + 1) + "Value";
            Result = new object[] { ModalResult.Success, presenter?.PerformAction(ActionId, configuration) is bool done && done };
            CloseDialogBox();
        }

        private sealed class SlotsHmiPresenter : HMIPresenter
        {
            public SlotsHmiPresenter(ConfigurationSlotsPanel panel) : base(panel.PanelId, panel)
            {
            }

            protected override void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages)
            {
            }
        }
    }
}
