/*
 * Serves an alarm group settings dialog. Set requests either pass an alarm group setting to the
 * grid presenter registered under the alarm settings panel or ask that presenter to update its
 * parameter model. A MotorRunning get request subscribes to a boolean motor running parameter and
 * returns its value. After that, each change of the parameter is pushed to the HMI as a
 * MotorRunning event. InitializePresenter must run first, because it stores the panel id and the
 * GUI manager that both forwarding paths rely on. ReleasePresenter detaches the subscription.
 */
using System;
using Techno = KernelInterfaces.Techno;
using Common = GUIManager.Common;
using UiPres = GUILibraryInterfaces.UIPresenter;
using UIMegLib = UIMessagesLibrary.UISpecificMessages;
using ParaUtils = ParametersManager.Valorizations.Attributes;
using FortCom = ATS48PlusDriveCommon;
using GuiManBrk = GUIManager.Architecture;
using ParaBrk = ParametersManager.Architecture;

namespace ValdaDor.Diagnostics
{
    public class AlarmGrpSettingsBusinessPresenter : UiPres.PSDialogBoxGenericPresenter
    {
        #region Private Members

        /// <summary>
        /// gui manager brick
        /// </summary>
        private GuiManBrk.GUIManagerBrick _guiManager;

        /// <summary>
        /// Panel id looked up through the GUI manager to find the grid presenter that receives
        /// forwarded updates.
        /// </summary>
        private const string AlarmSettingsPanel = "AlarmSettingsPanel";
        /// <summary>
        /// Suffix joined to the kernel domain id with "#" to form the parameters manager brick id;
        /// for a domain id D the id becomes
        /// D#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel.
        /// </summary>
        private const string ExtraDataPath = "SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        /// <summary>
        /// Attribute path read and watched by SubscribeToMotorRunning.
        /// </summary>
        private const string MotorRunningParamPath = "MDL#Environment|CFG#States|CFG#DeviceStates|PRM#MotorRunning|ATB#value";

        /// <summary>
        /// Motor running parameter attribute
        /// </summary>
        protected ParaUtils.IAttribute MotorRunningAttribute;
        
        /// <summary>
        /// Starts as true, so a MotorRunning query answers true when the brick or attribute cannot
        /// be found and no value has been read yet.
        /// </summary>
        bool _runningState = true;
        
        #endregion
        

        /// <summary>
        /// Alarm Group Settings Business presenter initialize,
        /// get the GUI manager brick.
        /// </summary>
        /// <param name="panelIdAlarm"></param>
        /// <returns></returns>
        public override bool InitializePresenter(string panelIdAlarm)
        {
            bool ret = false;
            // Stored first so that responses and events built later carry this panel id.
            panelId = panelIdAlarm;
            // Get GUI manager brick
            _guiManager = kernel.ElementsProvider.GetElements<GuiManBrk.GUIManagerBrick>()[0];
            
            if (_guiManager != null)
            {
                ret = true;
            }

            // Succeeds only when a GUI manager was found and the base initialization also
            // succeeds; because of &&, the base call is skipped entirely when the GUI manager is
            // null.
            return ret && base.InitializePresenter(panelIdAlarm);
        }

        /// <summary>
        /// Release Alarm Group Settings Business presenter
        /// </summary>
        /// <returns></returns>
        public override bool ReleasePresenter()
        {
            // Detaching the handler stops change events from reaching this presenter after
            // release.
            if(MotorRunningAttribute != null)
            {
                MotorRunningAttribute.ValueChanged -= MotorRunningChanged;
            }
            return base.ReleasePresenter();
        }

        /// <summary>
        /// Treat received request for Alarm Group Settings.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public override Techno.UiResponseMessage TreatCurrentExternalRequest(Techno.UiRequestMessage request)
        {
            // Stays null for set requests and unrecognised requests, so only a MotorRunning get
            // request receives a response.
            Techno.UiResponseMessage responseToGive = null;

            UIMegLib.SetInfoRqst SetReceivedRequest = request as UIMegLib.SetInfoRqst;

            if (SetReceivedRequest != null)
            {
                if (SetReceivedRequest.InfoId == "UpdateGridTable")
                {
                    // A value that is not an AlarmGrpSetting becomes null through the as cast and
                    // is still passed on.
                    UpdateGridTable(SetReceivedRequest.InfoId, SetReceivedRequest.Value as FortCom.AlarmGrpSetting);
                }
                else if(SetReceivedRequest.InfoId == "UpdateParamModel")
                {
                    UpdateParamModel();
                }
            }
            else
            {
                UIMegLib.GetInfoRqst GetReceivedRequest = request as UIMegLib.GetInfoRqst;
                if(GetReceivedRequest != null)
                {
                    // Every MotorRunning query subscribes again, replacing the previous subscription,
                    // so each change raises a single event.
                    if(GetReceivedRequest.InfoId == "MotorRunning")
                    {
                        _runningState = SubscribeToMotorRunning();
                        return new UIMegLib.GetInfoRsp(panelId) { InfoId = GetReceivedRequest.InfoId, Value = _runningState };
                    }
                }
            }

            return responseToGive;
        
        }

        /// <summary>
        /// Subscribe to Motorrunning 
        /// </summary>
        /// <returns></returns>
        private bool SubscribeToMotorRunning()
        {
            // Built fresh on each call from the current kernel domain id.
            string parameterManagerBrickId =  kernel.DomainId + "#" + ExtraDataPath;

            ParaBrk.ParametersManagerBrick pBrick = kernel.ElementsProvider.GetElement<ParaBrk.ParametersManagerBrick>(parameterManagerBrickId);
            if (pBrick != null)
            {
                // Detaching before reassigning keeps at most one handler attached, even when the
                // same attribute object is returned again.
                if (MotorRunningAttribute != null)
                {
                    MotorRunningAttribute.ValueChanged -= this.MotorRunningChanged;
                }
                MotorRunningAttribute = pBrick.parameterManagerPort.GetAttribute(MotorRunningParamPath);
                if (MotorRunningAttribute != null)
                {
                    MotorRunningAttribute.ValueChanged += this.MotorRunningChanged;
                    // When the brick or attribute is missing, this is skipped and the previous
                    // _runningState is returned unchanged.
                    _runningState = MotorRunningAttribute.AsBoolean();
                }
            }
            return _runningState;
        }

        /// <summary>
        /// Attribute value changed handler for Motor running parameter.
        /// </summary>
        /// <param name="attribute"></param>
        private void MotorRunningChanged(object sender, ParaUtils.IAttribute attribute)
        {
            // A null attribute raises no event.
            if (attribute != null)
            {
                // The event carries this panel id and the attribute's new boolean value, and the
                // base class delivers it to the HMI.
                UIMegLib.EventInfo currentEvent = new UIMegLib.EventInfo(this.panelId)
                {
                    InfoId = "MotorRunning",
                    Value = attribute.AsBoolean()
                };

                //Release notification.
                base.NotifyHMIEventOccured(new Techno.UiEventMessage[] { currentEvent });
            }
        }
        
        /// <summary>
        /// Update Paramodel using Grid Business prsenter function.
        /// </summary>
        private void UpdateParamModel()
        {
            // Get alarm settings grid panel presenter
            Common.PanelData alarmSettingsGridPanelData = _guiManager?.GetPanelData(AlarmSettingsPanel);

            // When the panel is not registered or its presenter is another type, the request is
            // silently ignored.
            if (alarmSettingsGridPanelData != null)
            {
                AlarmGrpSettingsGridBusinessPresenter alarmGrpSettingsGrid = alarmSettingsGridPanelData.Presenter as AlarmGrpSettingsGridBusinessPresenter;

                if (alarmGrpSettingsGrid != null)
                {
                    alarmGrpSettingsGrid.UpdateParamModel();
                }
            }
        
        }

        /// <summary>
        /// Update Grid table data
        /// </summary>
        /// <param name="infoId">Info ID</param>
        /// <param name="value">Value</param>
        private void UpdateGridTable(string infoId, FortCom.AlarmGrpSetting value)
        {
            // Get alarm settings grid panel presenter
            Common.PanelData alarmSettingsGridPanelData = _guiManager?.GetPanelData(AlarmSettingsPanel);

            // Same lookup as UpdateParamModel; when it fails, the setting is dropped without any
            // response.
            if (alarmSettingsGridPanelData != null)
            {
                AlarmGrpSettingsGridBusinessPresenter alarmGrpSettingsGrid = alarmSettingsGridPanelData.Presenter as AlarmGrpSettingsGridBusinessPresenter;

                if (alarmGrpSettingsGrid != null)
                {
                    alarmGrpSettingsGrid.UpdateGridData(value);
                }
            }
        }

    }
}
