using ArchitectureLayer.Architecture;
using GUILibraryInterfaces.BaseClassContainer;
using GUIManager.Common;
using KernelInterfaces.Techno;

namespace GUIManager.Architecture
{
    /// <summary>The port the GUI manager brick provides; each call goes to the brick.</summary>
    internal class GUIManagerPort : FunctionalPort, IGUIManagerPort
    {
        private GUIManagerBrick brick;

        public GUIManagerPort(GUIManagerBrick brick) : base(brick)
        {
            this.brick = brick;
        }

        public PanelData GetPanelData(string panelId)
        {
            return brick.GetPanelData(panelId);
        }

        public PanelContainer CreatePanel(string panelId)
        {
            return brick.CreatePanel(panelId);
        }

        public object[] DisplayComplexDialogBox(string panelId, bool showBorder, params object[] userData)
        {
            return brick.DisplayComplexDialogBox(panelId, showBorder, userData);
        }

        public IAKUIMessaging GetBusinessUiMessaging()
        {
            return brick;
        }

        public void SetFunctionalProperty(string panelId, string propertyName, object propertyValue)
        {
            brick.SetFunctionalProperty(panelId, propertyName, propertyValue);
        }

        public void SetFunctionalProperty(string propertyName, object propertyValue)
        {
            brick.SetFunctionalProperty(propertyName, propertyValue);
        }

        public void DisablePanelsLoading()
        {
            brick.PanelsLoadingEnabled = false;
        }

        public void EnablePanelsLoading()
        {
            brick.PanelsLoadingEnabled = true;
        }

        protected override void DoRelease()
        {
            brick = null;
        }
    }
}
