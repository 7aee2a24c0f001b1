using System;
using System.Windows.Forms;
using GUILibrary.Controls.Syncfusion;
using GUILibraryInterfaces.DialogBox;

namespace HMIDeviceLibrary.TopologyPanel
{
    /// <summary>
    /// The dialog in which the user creates or modifies the device's topology, with its OK,
    /// Cancel and Help buttons at the bottom: OK closes it with OK once ValidateDialog accepts,
    /// Cancel closes it with Cancel.
    /// </summary>
    public class TopologyHMIPanel : PSDialogBoxGeneric
    {
        protected TopologyHMIPresenter topologyHMIPresenter;
        protected Panel panelTopologyActions;
        protected PSButton psButtonOK;
        protected PSButton psButtonCancel;
        protected PSButton psButtonHelp;

        public TopologyHMIPanel()
        {
            panelTopologyActions = new Panel { Name = "panelTopologyActions", Dock = DockStyle.Bottom, Height = 40 };
            psButtonHelp = new PSButton { Name = "psButtonHelp", Text = "Help", Dock = DockStyle.Right };
            psButtonCancel = new PSButton { Name = "psButtonCancel", Text = "Cancel", Dock = DockStyle.Right };
            psButtonOK = new PSButton { Name = "psButtonOK", Text = "OK", Dock = DockStyle.Right };
            panelTopologyActions.Controls.AddRange(new Control[] { psButtonOK, psButtonCancel, psButtonHelp });
            Controls.Add(panelTopologyActions);
            psButtonOK.Click += OnButtonOKClick;
            psButtonCancel.Click += OnButtonCancelClick;
        }

        /// <summary>Accepts the topology: OK when ValidateDialog agrees, then closes.</summary>
        protected virtual void ClickingButtonOK()
        {
            if (!ValidateDialog())
                return;
            Result[0] = DialogBoxResult.OK;
            CloseDialogBox();
        }

        private void OnButtonOKClick(object sender, EventArgs e)
        {
            ClickingButtonOK();
        }

        private void OnButtonCancelClick(object sender, EventArgs e)
        {
            Result[0] = DialogBoxResult.Cancel;
            CloseDialogBox();
        }
    }
}
