/*
 * Shows a one-time warning dialog when the selected tree node becomes the DPAC node, on top of the
 * standard parameter list presenter. InitializePresenter finds the environment parameter model and
 * its selected-tree-node attribute, and subscribes to that attribute's value changes. It also
 * finds the system device brick and, through that brick's kernel, the functions manager brick that
 * shows the dialog. A "UpdateSelectedNodeToAttribute" SetInfo request writes the selected node
 * string into the attribute, and the change handler reacts to it. ReleasePresenter unsubscribes
 * and clears the shown flag. Every public method swallows exceptions and returns whatever result
 * it had built so far.
 */
using System;
using ParametersManager.Valorizations.Attributes;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;
using GUIDeviceLibrary.TreeViewScreen;
using ParametersManager.Architecture;
using RENLAVO.FM.Architecture;



namespace FortisSketchViewBusiness.DpacTreeNode
{
    public class FortisParameterListBuisnessPreseneter : ParameterListBusinessPresenter
    {
        /// <summary>
        /// Path inside the environment parameter model to the attribute that holds the selected
        /// tree node's name.
        /// </summary>
        private const string Selected_Tree_Node = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#SelectedTreeNode";

        private const String EXTRADATA_PARAMETERMODEL_PATH = "FORTIS#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        private const string FunctionManagerBrickPath = "FORTIS#FunctionModule#FunctionModule.DD.UserFunctions";

        private const string SystemDeviceBrickPath = "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";

        /// <summary>
        /// Null when the environment model or the attribute cannot be found; the SetInfo write then
        /// does nothing because of the null-conditional call.
        /// </summary>
        private IAttribute currentTreeNodeAttributeChanged;

        private ParametersManagerBrick environmentPM;

        private FunctionsManagerBrick _functionsManagerBrick = null;
        /// <summary>
        /// Used only to reach its own kernel, where the functions manager brick is looked up.
        /// </summary>
        private RENLAVO.SysDev.Architecture.IDeviceBrick _systemDevice = null;

        /// <summary>
        /// Becomes true once the warning has been shown, so it appears at most once until
        /// ReleasePresenter resets it.
        /// </summary>
        private bool isNodeVisited = false;

        public override bool InitializePresenter(string panelId)
        {
            bool ret = false;

            try
            {
                // The base initialization runs first, and its result is the one returned. The
                // lookups below do not change it, and an exception thrown after this line still
                // returns the base result.
                ret = base.InitializePresenter(panelId);
                if (!string.IsNullOrEmpty(panelId))
                {
                    this.panelId = panelId;
                    if (this.kernel != null)
                    {
                        this.environmentPM = this.kernel.ElementsProvider.GetElement<ParametersManagerBrick>(EXTRADATA_PARAMETERMODEL_PATH);

                        if (environmentPM != null)
                        {
                            currentTreeNodeAttributeChanged = environmentPM.GetElement(Selected_Tree_Node) as IAttribute;

                            if (currentTreeNodeAttributeChanged != null)
                            {
                                currentTreeNodeAttributeChanged.ValueChanged += new IAttributeValueChangedHandler(this.CurrentTreeNodeAttributeChanged);
                            }
                        }

                        // SystemDeviceBrickPath starts with '#', so the domain id is prefixed to
                        // make the full element path.
                        this._systemDevice = this.kernel.ElementsProvider?.GetElement<RENLAVO.SysDev.Architecture.DeviceBrick>(this.kernel.DomainId + SystemDeviceBrickPath);
                        if (this._systemDevice != null)
                        {
                            // The functions manager brick comes from the system device's kernel,
                            // not from this presenter's kernel.
                            this._functionsManagerBrick = this._systemDevice.Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(FunctionManagerBrickPath);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return ret;
        }

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            UiResponseMessage UiResponse = null;

            try
            {
                // The base presenter handles every request first; its response is replaced only
                // for the selected-node update request.
                UiResponse = base.TreatCurrentRequest(request);

                if (request != null)
                {
                    if (request is SetInfoRqst setInfoRqst)
                    {
                        if (setInfoRqst.InfoId == "UpdateSelectedNodeToAttribute")
                        {
                            UiResponse = this.ChangeAttributeValueBasedOnSelectedNode(setInfoRqst.InfoId, setInfoRqst.Value);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return UiResponse;
        }

        public override bool ReleasePresenter()
        {
            bool ret = false;

            try
            {
                if (currentTreeNodeAttributeChanged != null)
                {
                    // Removing a newly created delegate still detaches the handler, because
                    // delegate equality compares the target and the method.
                    currentTreeNodeAttributeChanged.ValueChanged -= new IAttributeValueChangedHandler(this.CurrentTreeNodeAttributeChanged);
                    currentTreeNodeAttributeChanged = null;
                }

                // Reset so that the warning can appear again after the presenter is initialized
                // again.
                this.isNodeVisited = false;

                ret = base.ReleasePresenter();
            }
            catch (Exception)
            {
            }

            return ret;
        }

        private UiResponseMessage ChangeAttributeValueBasedOnSelectedNode(string infoId, object value)
        {
            // The response carries only the panel and info ids. Non-string values are ignored, but
            // a response is still returned.
            SetInfoRsp response = new SetInfoRsp(this.panelId)
            {
                InfoId = infoId,
            };

            if (value is string)
            {
                currentTreeNodeAttributeChanged?.ChangeFrom(this, value);
            }

            return response;
        }

        private void CurrentTreeNodeAttributeChanged(object sender, ParametersManager.Valorizations.Attributes.IAttribute attribute)
        {
            // The dialog settings are built on every change, even when no dialog ends up being
            // shown.
            RENLAVO.FM.MsgConf msgConf = new RENLAVO.FM.MsgConf();
            msgConf.defaultResultButton = RENLAVO.FM.MsgBt.OK;
            msgConf.buttonsList = RENLAVO.FM.MsgStyle.OK;
            msgConf.iconType = RENLAVO.FM.MsgIco.Warning;
            msgConf.title = FortisSketchViewBusiness.Properties.Resource.DpacHeader;

            if (!this.isNodeVisited)
            {
                if (attribute is ParametersManager.Valorizations.Attributes.StringAttribute stringAttribute) 
                {
                    // Exact string comparison against the DpacHeader resource, which is also used
                    // as the dialog title.
                    if (string.Equals(stringAttribute.Value, FortisSketchViewBusiness.Properties.Resource.DpacHeader))
                    {
                        this._functionsManagerBrick.DisplayMessageDialogBox(msgConf, new System.Collections.Generic.List<string> { FortisSketchViewBusiness.Properties.Resource.Dpac_Ethernet_Node_Message });
                        this.isNodeVisited = true;
                    }
                }
            }
        }
    }
}
