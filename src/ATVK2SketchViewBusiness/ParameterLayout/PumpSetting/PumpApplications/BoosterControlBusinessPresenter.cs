/*
 * Handles three navigation actions for the booster-control feature: selecting the
 * pump-applications node in the device functions panel, switching the device view to the
 * monitoring tab, and selecting the booster-control node in the monitoring panel.
 * InitializePresenter resolves the parameter-model bricks and the GUI manager into fields, so it
 * has to run before PerformAction. GetTreeNodeId scans a links configuration for the parameter
 * whose panelId attribute names the wanted panel and returns its tree node id. Each load helper
 * then passes that id as a SELECT_NODE property to the target panel's presenter.
 */
using System;
using CommonDtmPresenter;
using CommonDtmPresenter.Common;
using CommonDtmPresenter.Profile;
using CommonDtmPresenter.UIPresenter;
using CommonDtmShared.Common;
using CommonParametersManager;
using RENLAVO.FM.Architecture;
using GUIDeviceLibrary.SafetyPopup;
using GUIDeviceLibrary.Monitoring;
using GUIManager.Architecture;
using GUIManager.Common;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary;
using UIMessagesLibrary.UISpecificMessages;
using ApplicativeFunctions;


namespace  ATVK2SketchViewBusiness.ParameterLayout.PumpSetting.PumpApplications
{
    public class BoosterControlBusinessPresenter : SketchViewCommonBusinessPresenter
    {
        #region Private Fields

        /// <summary>
        /// Extra-data parameter model; SetTheDefaultNodeSelectedInMonitoringTab flips the Selected
        /// attribute of monitoring tree groups in it.
        /// </summary>
        private ParametersManagerBrick extraDataPm;
        /// <summary>
        /// Overwritten by every GetTreeNodeId call, so it only holds the links configuration of the
        /// most recent lookup.
        /// </summary>
        private IConfiguration functionsLnkConfiguration;
        /// <summary>
        /// Used to fetch panel data by panel id; while it is null, both load helpers do nothing.
        /// </summary>
        private GUIManagerBrick guiManager;
        /// <summary>
        /// Resolved from the same element path as extraDataPm but through kernel; GetTreeNodeId
        /// reads the links configurations from it.
        /// </summary>
        private ParametersManagerBrick parametersManagerBrick;

        #endregion Private Fields

        #region Const
        /// <summary>
        /// Element paths into the extra-data model: GRP# segments address groups and CFG# segments
        /// address configurations under the MDL# module.
        /// </summary>
        private const string MonitoringEnergyNodePath = "MDL#ExtraDataPM|GRP#Monitoring.TVMonitoring.EnergyParametersNode";
        private const string MonitoringBoosterNodePath = "MDL#ExtraDataPM|GRP#Monitoring.TVMonitoring.BoosterControlNode";
        private const string MonitoringLnkConfigurationPath = "MDL#ExtraDataPM|CFG#Monitoring|CFG#Monitoring.Links";
        private const string FunctionsLnkConfigurationPath = "MDL#ExtraDataPM|CFG#Functions|CFG#Functions.Links";
        /// <summary>
        /// Value matched against each link parameter's panelId attribute to find the booster
        /// display tree node.
        /// </summary>
        private const string BoosterControlDisplayPanelID = "BoosterControlDisplayPanel";
        /// <summary>
        /// Serves both as the key for GetPanelData and as the target passed to SetPropertyValue.
        /// </summary>
        private const string MonitoringPanelID = "HMIDeviceLibrary.Monitoring.MonitoringPanel";

        #endregion Const

        #region Base Class



        /// <summary>
        /// Any exception is swallowed and yields false. If a brick lookup throws, base
        /// initialization is skipped.
        /// </summary>
        public override bool InitializePresenter(string id)
        {
            bool initialized = false;
            try
            {
                extraDataPm = SystemDevice.Kernel.ElementsProvider.GetElement(SystemDevice.Kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ExtraData.ParameterModel") as ParametersManagerBrick;
                guiManager = kernel.ElementsProvider.GetElement<GUIManagerBrick>(kernel.DomainId + "#GUIModule#GUIModule.CD.GUIManager");
                parametersManagerBrick = kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ExtraData.ParameterModel");
                // Base initialization runs only after all three bricks have been resolved.
                initialized = base.InitializePresenter(id);
            }
            catch (Exception)
            { }
            return initialized;
        }
        /// <summary>
        /// An exception in any branch is swallowed, and the response is returned with Success
        /// false.
        /// </summary>
        public override UiResponseMessage PerformAction(string actionId, object arguments)
        {
            PerformActionRspExt response = new PerformActionRspExt(panelId) { Success = false };
            try
            {
                switch (actionId)
                {
                    case "ActivatePumpApplicationNode":
                        // Result is set to true whether or not a matching node was found and
                        // selected.
                        GetAndLoadPumpApplicationsTreeNode(FunctionsLnkConfigurationPath);
                        response.Result = true;
                        break;

                    case "ActivateDisplayTab":
                        // Asks the tabs panel service to activate the MonitoringTabPage of
                        // DEV#Drive.
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.ActivateTab", "DEV#Drive", "MonitoringTabPage");
                        response.Result = true;
                        break;

                    case "ActivateBoosterControlNode":
                        // Resets the Selected flags in the model first, then asks the monitoring
                        // panel to select the booster node.
                        SetTheDefaultNodeSelectedInMonitoringTab();
                        GetAndLoadDisplayBoosterControlTreeNode(MonitoringLnkConfigurationPath);
                        break;
                    default:
                        // If the base returns a response that is not a PerformActionRspExt, the
                        // as-cast yields null and null is returned.
                        response = base.PerformAction(actionId, arguments) as PerformActionRspExt;
                        break;
                }
               
            }
            catch (Exception)
            { }
            return response;
        }

        #endregion Base Class

        #region Private Method

        /// <summary>
        /// Does nothing when no link names PumpApplicationsPanel, when the GUI manager is missing,
        /// or when the functions panel's presenter is not an ApplicativeFunctionsBusinessPresenter.
        /// </summary>
        private void GetAndLoadPumpApplicationsTreeNode(string functionsLnkConfigurationPath)
        {
            string functionsLnkNodeId = GetTreeNodeId("PumpApplicationsPanel", functionsLnkConfigurationPath);
            if (!functionsLnkNodeId.Equals(string.Empty) && guiManager != null)
            {
                PanelData panelData = guiManager.GetPanelData("DeviceView.TabsPanel.DeviceFunctionsPanel");
                if (panelData != null && panelData.Presenter is ApplicativeFunctionsBusinessPresenter applicativeFunctionsBusinessPresenter)
                {
                    applicativeFunctionsBusinessPresenter.SetPropertyValue("DeviceView.TabsPanel.DeviceFunctionsPanel", "SELECT_NODE", new object[] { functionsLnkNodeId });
                }
            }
        }

        /// <summary>
        /// Same flow as GetAndLoadPumpApplicationsTreeNode, but it reads the monitoring links and
        /// targets the monitoring panel presenter.
        /// </summary>
        private void GetAndLoadDisplayBoosterControlTreeNode(string monitoringLnkConfigurationPath)
        {
            string functionsLnkNodeId = GetTreeNodeId(BoosterControlDisplayPanelID, monitoringLnkConfigurationPath);
            if (!functionsLnkNodeId.Equals(string.Empty) && guiManager != null)
            {
                PanelData panelData = guiManager.GetPanelData(MonitoringPanelID);
                if (panelData != null && panelData.Presenter is MonitoringPanelBusinessPresenter functionsPresenter)
                {
                    functionsPresenter.SetPropertyValue(MonitoringPanelID, "SELECT_NODE", new object[] { functionsLnkNodeId });
                }
            }
        }

        /// <summary>
        /// The first parameter whose panelId equals panelId wins, and parameters without a panelId
        /// attribute are skipped. For example, links [P1(panelId=A), P2(panelId=B,
        /// treeViewStructureNodeId=N)] searched for B return N. A missing configuration or no match
        /// returns string.Empty.
        /// </summary>
        private string GetTreeNodeId(string panelId, string functionsLnkConfigurationPath)
        {
            string treeNodeId = string.Empty;
            functionsLnkConfiguration = parametersManagerBrick.GetElement(functionsLnkConfigurationPath) as IConfiguration;
            if (functionsLnkConfiguration != null)
            {
                foreach (IParameter parameter in functionsLnkConfiguration.GetParameters())
                {
                    if (parameter.GetAttribute("panelId") != null && parameter.GetAttributeValue("panelId").Equals(panelId))
                    {
                        treeNodeId = parameter.GetAttribute("treeViewStructureNodeId").AsString();
                        break;
                    }
                }
            }
            return treeNodeId;
        }

        /// <summary>
        /// Clears Selected on the energy-parameters group and sets it on the booster-control group.
        /// A group is skipped if it is absent or has no Selected attribute.
        /// </summary>
        private void SetTheDefaultNodeSelectedInMonitoringTab()
        {
            if (extraDataPm.GetElement(MonitoringEnergyNodePath) is IGroup monitoringEnergyNode)
            {
                IExtendedAttribute selectedAttribute = monitoringEnergyNode.GetAttribute("Selected");
                if (selectedAttribute != null)
                {
                    selectedAttribute.ChangeFrom(this, false, true);
                }
            }

            if (extraDataPm.GetElement(MonitoringBoosterNodePath) is IGroup monitoringBoosterNode)
            {
                IExtendedAttribute selectedAttribute = monitoringBoosterNode.GetAttribute("Selected");
                if (selectedAttribute != null)
                {
                    selectedAttribute.ChangeFrom(this, true, true);
                }
            }
        }

        #endregion Private Method

    }
}
