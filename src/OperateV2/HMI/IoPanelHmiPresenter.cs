/*
 * Routes presenter events for IoPanel: the UpdateIOControl event id triggers a full rebuild of the
 * panel's controls, ignoring newValue, and every other id goes to the base handler.
 */
using System;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.UIPresenter;

namespace OperateV2.HMI
{
    public class IoPanelHmiPresenter: ChildOperatePanelHmiPresenter
    {
        private readonly IoPanel ioPanel;

        public IoPanelHmiPresenter(string panelId, IoPanel panelContainer)
            : base(panelId, panelContainer)
        {
            ioPanel = panelContainer;
        }

        protected override void SetEventInfoIdValue(string infoId, object newValue)
        {
            // Exceptions from either branch are caught and discarded here, so they do not
            // propagate to the sender of the event.
            try
            {
                if (infoId == "UpdateIOControl")
                {
                    ioPanel.UpdateIOControl();
                }
                else
                {
                    base.SetEventInfoIdValue(infoId, newValue);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
