using System;
using System.Windows.Forms;
using GUILibrary.Controls.Syncfusion;
using GUILibraryInterfaces.DialogBox;

namespace HMIDeviceLibrary.TopologyPanel
{
    /// <summary>
    /// The dialog in which the user creates or modifies the device's topology, with its OK,
    /// Cancel and Help buttons at the bottom: OK, once ValidateDialog accepts, runs
    /// ClickingButtonOK and closes it with OK; Cancel closes it with Cancel.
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

        /// <summary>Accepts the topology the dialog shows; OK runs it once ValidateDialog agrees.</summary>
        protected virtual void ClickingButtonOK()
        {
        }

        private void OnButtonOKClick(object sender, EventArgs e)
        {
            if (!ValidateDialog())
                return;
            ClickingButtonOK();
            Result[0] = DialogBoxResult.OK;
            CloseDialogBox();
        }

        private void OnButtonCancelClick(object sender, EventArgs e)
        {
            Result[0] = DialogBoxResult.Cancel;
            CloseDialogBox();
        }
    }
}
