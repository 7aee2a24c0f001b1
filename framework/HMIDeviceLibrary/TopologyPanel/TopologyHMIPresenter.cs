using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace HMIDeviceLibrary.TopologyPanel
{
    /// <summary>
    /// The HMI presenter of a topology panel: the informations its asynchronous requests bring
    /// back become the panel's property values of the same names.
    /// </summary>
    public class TopologyHMIPresenter : HMIPresenter
    {
        public TopologyHMIPresenter(string panelId, PanelContainer panelContainer)
            : base(panelId, panelContainer)
        {
        }

        /// <summary>Whether the DTM runs in the product's own frame (the business side's "IsPS3FDT").</summary>
        public bool IsPS3FDT()
        {
            return GetInfo("IsPS3FDT") is bool isPS3FDT && isPS3FDT;
        }

        protected override void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages)
        {
            if (responseMessages == null)
                return;
            foreach (UiResponseMessage response in responseMessages)
            {
                if (response is GetInfoRsp info && info.InfoId != null)
                    panelContainer?.UpdatePropertyValue(info.InfoId, info.Value);
            }
        }
    }
}
