/*
 * Handles requests from a dialog panel by forwarding grid updates and parameter-model refreshes to
 * the presenter of the "AlarmSettingsPanel", and reports whether the motor is running.
 * InitializePresenter has to run first, because it caches the GUI manager brick that both
 * forwarding paths use to find that panel. A "MotorRunning" get request subscribes to the device's
 * motor-running attribute and returns its current value. Later changes reach the panel as
 * "MotorRunning" event infos until ReleasePresenter detaches the handler.
 */
using System;
using GUIManager.Architecture;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;
using GUIManager.Common;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using Ats48PlusDrivePanelPresenters.Diagnostics;
using CommonParameterTemplates;

namespace Ats48PlusDrivePanelPresenters.Diagnostics
{
    public class WarningGroupsSettingsBusinessPresenter : PSDialogBoxGenericPresenter
    {
        private GUIManagerBrick _guiManager;
        private IAttribute _motorRunningAttribute;

        #region private Methods
        /// <summary>
        /// Succeeds only when the first GUIManagerBrick found is non-null and the base
        /// initialisation also succeeds. An empty element list throws inside the try, so result
        /// stays false. Because &amp;&amp; short-circuits, base.InitializePresenter is not called
        /// at all when the brick is missing.
        /// </summary>
        public override bool InitializePresenter(string panelIdName)
        {
            bool result = false;
            try
            {
                this.panelId = panelIdName;
                _guiManager = kernel.ElementsProvider.GetElements<GUIManagerBrick>()[0];
                if( null != _guiManager)
                {
                    result = true;
                }
            }
            catch (Exception)
            {
            }
            return result && base.InitializePresenter(panelIdName);
        }

        public override bool ReleasePresenter()
        {
            try
            {
                // The attribute is only set once a MotorRunning request has found it, so before
                // that there is nothing to unsubscribe.
                if( _motorRunningAttribute != null)
                {
                    _motorRunningAttribute.ValueChanged -= MotorRunningChanged;
                }
            }
            catch (Exception)
            {
            }
            return base.ReleasePresenter();
        }

        public override UiResponseMessage TreatCurrentExternalRequest(UiRequestMessage request)
        {
            try
            {
                // Set requests with an unknown InfoId go to base.TreatCurrentRequest, but this
                // method still returns null for them. Only a MotorRunning get returns a response;
                // every other path, including a caught exception, returns null.
                if (request is SetInfoRqst setInfoRqst)
                {
                    if (setInfoRqst.InfoId == "UpdateGridTable")
                    {
                        // The as cast gives null when Value is not an AlarmGrpSetting, and that
                        // null is passed on to the grid presenter.
                        UpdateGridTable(setInfoRqst.Value as ATS48PlusDriveCommon.AlarmGrpSetting);
                    }
                    else if(setInfoRqst.InfoId == "UpdateParamModel")
                    {
                        UpdateParamModel();
                    }
                    else
                    {
                        base.TreatCurrentRequest(request);
                    }
                }
                else if(request is GetInfoRqst getInfoRqst && getInfoRqst.InfoId == "MotorRunning")
                {
                    _runningState = SubscribeToMotorRunning();
                    return new GetInfoRsp(panelId) { InfoId = getInfoRqst.InfoId, Value = _runningState };
                }
            }
            catch (Exception)
            {

            }
            return null;
        }
        /// <summary>
        /// Starts as true, so if the parameter brick or the attribute cannot be found, the panel is
        /// told that the motor is running.
        /// </summary>
        bool _runningState = true;

        private bool SubscribeToMotorRunning()
        {
            // The parameter manager is looked up by an id scoped to the kernel's domain. A missing
            // brick makes the attribute null through the ?. operator, and the method then returns
            // the last known state.
            ParametersManagerBrick brick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
            _motorRunningAttribute = brick?.parameterManagerPort.GetAttribute("MDL#Environment|CFG#States|CFG#DeviceStates|PRM#MotorRunning|ATB#value");
            if (null != _motorRunningAttribute)
            {
                _motorRunningAttribute.ValueChanged += MotorRunningChanged;
                _runningState = _motorRunningAttribute.AsBoolean();
            }
            return _runningState;
        }
        /// <summary>
        /// Pushes each value change to the panel as an event, so the panel does not have to poll. A
        /// null attribute sends nothing.
        /// </summary>
        private void MotorRunningChanged(object sender, IAttribute attribute)
        {
            if (null != attribute)
            {
                EventInfo eventInfo = new EventInfo(panelId)
                {
                    InfoId = "MotorRunning",
                    Value = attribute.AsBoolean(),
                };
                this.NotifyHMIEventOccured(new KernelInterfaces.Techno.UiEventMessage[] { eventInfo });
            }
        }

        /// <summary>
        /// Triggers Model for Initialize All Parameters While Panel Open
        /// </summary>
        private void UpdateParamModel()
        {
            // If the GUI manager, the panel data, or a presenter of the expected grid type is
            // missing, the null-conditional chain makes this call do nothing; UpdateGridTable
            // behaves the same way.
            var panelData = _guiManager?.GetPanelData("AlarmSettingsPanel");
            (panelData?.Presenter as WarningGroupsSettingsGridBusinessPresenter)?.UpdateParamModel();
        }
      
        /// <summary>
        /// To Update the Grid
        /// </summary>
        /// <param name="value"></param>
        private void UpdateGridTable(ATS48PlusDriveCommon.AlarmGrpSetting value)
        {
            var panelData = _guiManager?.GetPanelData("AlarmSettingsPanel");
            (panelData?.Presenter as WarningGroupsSettingsGridBusinessPresenter)?.UpdateGridData(value);
        }
        #endregion

    }    
}
