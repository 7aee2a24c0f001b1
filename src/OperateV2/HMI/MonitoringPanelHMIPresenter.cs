/*
 * Presenter for MonitoringPanel that adds unit formatting and persistence requests, plus one extra
 * event, UpdateMonitoringControl, which rebuilds the whole panel. Every other event falls through
 * to the base dispatch.
 */
using System;
using Operate.Common;

namespace OperateV2.HMI
{
    public class MonitoringPanelHmiPresenter : ChildOperatePanelHmiPresenter
    {
        private readonly MonitoringPanel monitoringPanel;

        public MonitoringPanelHmiPresenter(String panelId, MonitoringPanel panelContainer) : base(panelId, panelContainer)
        {
            monitoringPanel = panelContainer;
        }

        /// <summary>
        /// Returns the backend's display text. A null result stays null, while a non-string result
        /// fails the cast.
        /// </summary>
        public string GetFormattedDisplayValueOnUnitChanged(MonitoringParamControlInfo controlInfo)
        {
            // This function is used only during monitoring unit change so only display format is returned
            return (string)SendPerformActionRequest("GetFormattedDisplayValue", controlInfo);
        }

        public void PersistParameterUnit(MonitoringParamControlInfo controlInfo)
        {
            // Synchronous, and the backend result is discarded.
            SendPerformActionRequest("PersistParametrUnit", controlInfo);
        }

        protected override void SetEventInfoIdValue(string infoId, Object newValue)
        {
            try
            {
                switch (infoId)
                {
                    // Rebuilds every row from a fresh backend list. newValue is not used.
                    case "UpdateMonitoringControl":
                        monitoringPanel.UpdateDisplayControl();
                        break;
                    default:
                        base.SetEventInfoIdValue(infoId, newValue);
                        break;
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
