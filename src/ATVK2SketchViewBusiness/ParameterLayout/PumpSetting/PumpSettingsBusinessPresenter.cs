/*
 * Turns panel requests into navigation. An action request naming one of the three pump panels is
 * matched against the extra-data functions links configuration to find a tree node id, and the
 * presenter of the device functions tab is then asked to select that node. Info requests go to
 * GetInfoIdValue, except "IsPS3FDT", which is answered by the base implementation.
 * InitializePresenter has to run first, because it resolves the links configuration and GUI
 * manager that the lookup relies on.
 */
using System;
using CommonAtvK2Services;
using GUIManager.Architecture;
using GUIManager.Common;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary.UISpecificMessages;
using GUIDeviceLibrary.SketchView;
using RENLAVO.SysDev.Architecture;

namespace ATVK2SketchViewBusiness.ParameterLayout.PumpSetting
{
    /// <summary>
    /// Business presenter of the PMP Settings
    /// </summary>
    public class PumpSettingsBusinessPresenter : SketchViewBaseBusinessPresenter
    {
        private ParametersManagerBrick _devicePm;

        private ParametersManagerBrick envPm;
        private ParametersManagerBrick parametersManagerBrick;
        private IConfiguration functionsLnkConfiguration;
        private GUIManagerBrick guiManager;

        /// <summary>
        /// Initialize Presenter.
        /// </summary>
        /// <param name="id">Id of panel.</param>
        /// <returns>True if the panel has been initialized.</returns>
        public override bool InitializePresenter(string id)
        {
            bool bRet = true;
            panelId = id;
            // The element path selects the extra-data parameter model, whose Functions.Links
            // configuration holds the pairs of panel id and tree node id read by
            // GetAndLoadTreeNode.
            parametersManagerBrick = kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ExtraData.ParameterModel");
            functionsLnkConfiguration = parametersManagerBrick.GetElement("MDL#ExtraDataPM|CFG#Functions|CFG#Functions.Links") as IConfiguration;
            guiManager = kernel.ElementsProvider.GetElement<GUIManagerBrick>(kernel.DomainId +
                "#GUIModule#GUIModule.CD.GUIManager");
            // bRet is never set to false, so the result is the base initialization result.
            return bRet && base.InitializePresenter(panelId);
        }


        /// <summary>
        /// Treats a request and produces the appropriate response.
        /// </summary>
        /// <param name="request">The request to treat.</param>
        /// <returns>The response to the given request.</returns>
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            UiResponseMessage retVal = null;
            if (request != null)
            {
                var performActionRqst = request as PerformActionRqst;
                if (performActionRqst != null)
                {
                    // Action requests return here and never reach the info branch below.
                    retVal = GetNotificationInfo(performActionRqst);
                    return retVal;
                }
            }

            if (request != null)
            {
                var getInfoRqst = request as GetInfoRqst;
                if (getInfoRqst != null)
                {
                    // A null InfoId matches neither branch, so the response stays null.
                    if (getInfoRqst.InfoId != null && getInfoRqst.InfoId != "IsPS3FDT" )
                    {
                        retVal = GetInfoIdValue(getInfoRqst.InfoId);
                    }
                    else if (getInfoRqst.InfoId != null && getInfoRqst.InfoId.Equals("IsPS3FDT"))
                    {
                        retVal = base.GetInfoIdValue(getInfoRqst.InfoId);
                    }
                }
            }

            return retVal;
        }
        /// <summary>
        /// Returns the Notification info.
        /// </summary>
        /// <param name="request">PerformActionRqst request</param>
        public virtual UiResponseMessage GetNotificationInfo(PerformActionRqst request)
        {
            PerformActionRspExt retVal = null;
            if (request != null && request.ActionId != null)
            {
                // The response echoes the action id and reports success for any non-null action
                // id, including one the switch does not list, for which no node is selected.
                retVal = new PerformActionRspExt(panelId){ ActionId = request.ActionId };
                switch (request.ActionId)
                {
                    case "PumpFunctionsPanel":
                        this.GetAndLoadTreeNode("PumpFunctionsPanel");
                        break;

                    case "PumpProtectionsPanel":
                        this.GetAndLoadTreeNode("PumpProtectionsPanel");
                        break;

                    case "PumpApplicationsPanel":
                        this.GetAndLoadTreeNode("PumpApplicationsPanel");
                        break;

                }

                retVal.Result = true;
            }

            return retVal;
        }

        /// <summary>
        /// The argument is a panel id such as "PumpProtectionsPanel", not only the functions panel.
        /// </summary>
        protected void GetAndLoadTreeNode(string PumpFunctionsPanelsID)
        {
            string nodeId = string.Empty;
            // Any exception from the lookup or the selection is caught and dropped, so a failure
            // leaves the tree selection unchanged.
            try
            {
                // get tree node id with panel id
                if (functionsLnkConfiguration != null)
                {
                    foreach (var param in functionsLnkConfiguration.GetParameters())
                    {
                        // Parameters without a "panelId" attribute are skipped, and only the first
                        // parameter whose value matches is used; its "treeViewStructureNodeId"
                        // attribute gives the node to select.
                        if (param.GetAttribute("panelId") != null &&
                           param.GetAttributeValue("panelId").Equals(PumpFunctionsPanelsID))
                        {
                            nodeId = param.GetAttribute("treeViewStructureNodeId").AsString();
                            break;
                        }
                    }
                }

                // An empty node id means no mapping was found, so nothing is selected.
                if (!nodeId.Equals(string.Empty) && guiManager != null)
                {
                    // The node is selected through the presenter that owns the device functions
                    // tab, with the node id as the only argument of the SELECT_NODE property.
                    PanelData functionsTabPanelData = guiManager.GetPanelData("DeviceView.TabsPanel.DeviceFunctionsPanel");
                    if (functionsTabPanelData != null)
                    {
                        ApplicativeFunctions.ApplicativeFunctionsBusinessPresenter presenter = functionsTabPanelData.Presenter as ApplicativeFunctions.ApplicativeFunctionsBusinessPresenter;
                        if (presenter != null)
                        {
                            presenter.SetPropertyValue("DeviceView.TabsPanel.DeviceFunctionsPanel", "SELECT_NODE", new object[] { nodeId });
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

    }
}
