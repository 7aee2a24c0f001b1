/*
 * Presenter for the pump-applications panel. It handles three actions: navigating to booster
 * control, writing the APPT value into the RAM configuration, and loading the booster-control tree
 * node. It also reports a gating-off status and pushes changes of that status to the HMI.
 * InitializePresenter resolves the device parameter model, the RAM configuration, the safety texts
 * and the DTM mode, and subscribes to the GatingOffActivated Value attribute, so it must run
 * before any request is served. Navigation asks for safety confirmation unless APPT already equals
 * BOOST. The gating-off status counts as active only while APPT is not BOOST.
 */
using System;
using System.Runtime.CompilerServices;
using CommonDtmPresenter;
using CommonDtmPresenter.Common;
using CommonDtmPresenter.Profile;
using CommonDtmShared.Common;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using GUIDeviceLibrary.SafetyPopup;
using KernelInterfaces.Architecture;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary;
using UIMessagesLibrary.UISpecificMessages;
using CommonParametersManager;


namespace ATVK2SketchViewBusiness.ParameterLayout.PumpSetting.PumpApplications
{
    public class PumpApplicationsBusinessPresenter : PumpSettingsBusinessPresenter
    {
        #region Private Fields

        /// <summary>
        /// Safety texts filled from the DeviceParameters model and looked up by parameter code in
        /// GetSafetyDialogResult.
        /// </summary>
        private SafetyMessages _safetyMessages;
        private ParametersManagerBrick _devicePM;
        /// <summary>
        /// RAM configuration of DeviceParameters, the source of the APPT parameter for both reads
        /// and writes.
        /// </summary>
        private IConfiguration _ramConfiguration;
        /// <summary>
        /// True when the kernel runs in Dmo mode; it selects the write path in
        /// UpdateParameterValueToModel.
        /// </summary>
        private bool isDirectMode;
        /// <summary>
        /// Value attribute of UIManagement/GatingOffActivated; InitiliazeGatingOffAttribute
        /// subscribes to its changes.
        /// </summary>
        private IAttribute _gatingOffStatus;

        #endregion Private Fields
        #region Consts
        private const string UiManagementConfiguration = @"UIManagement";
        private const string GatingOffActivated = @"GatingOffActivated";
        /// <summary>
        /// Device brick whose ParametersManager provides the gating-off attribute.
        /// </summary>
        private IDeviceBrick _deviceBrick;

        #endregion Consts
        #region Base Class

        /// <summary>
        /// Safety dictionaries are filled only when the device model was found. The gating-off
        /// subscription runs before base initialization, so an exception there skips the base step,
        /// is swallowed, and the method returns false.
        /// </summary>
        public override bool InitializePresenter(string id)
        {
            bool initialized = false;
            try
            {
                _safetyMessages = new SafetyMessages();
                _devicePM = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel");
                _ramConfiguration = _devicePM?.GetModel("DeviceParameters").GetConfiguration("RAM");
                if (_devicePM != null)
                    _safetyMessages.FillSafetyDictionaries(_devicePM.GetModel("DeviceParameters"));

                isDirectMode = (kernel.DtmMode == DtmMode.Dmo);
                InitiliazeGatingOffAttribute();
                initialized = base.InitializePresenter(id);
            }
            catch (Exception)
            {
             
            }
            return initialized;
        }

        /// <summary>
        /// Wraps a single EventInfo tagged with this panel id and notifies the HMI. Failures are
        /// ignored.
        /// </summary>
        protected void SendInfoToHmi(string infoId, object newValue)
        {
            try
            {
                EventInfo eventInfometricPresenter = new EventInfo(panelId) { InfoId = infoId, Value = newValue };
                NotifyHMIEventOccured(new UiEventMessage[] { eventInfometricPresenter });
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Routing rules: an InfoId of IsPS3FDT goes straight to the base, and any other non-null
        /// InfoId goes to the override below. A null InfoId, other request types, or an exception
        /// yield a null response.
        /// </summary>
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            UiResponseMessage response = null;
            try
            {
                switch (request)
                {
                    case PerformActionRqst performActionRequest:
                        response = GetPerformActionResquest(performActionRequest.ActionId, performActionRequest.Arguments);
                        break;

                    case GetInfoRqst getInfoRequest:
                        if (getInfoRequest.InfoId != null && !getInfoRequest.InfoId.Equals("IsPS3FDT"))
                        {
                            response = GetInfoIdValue(getInfoRequest.InfoId);
                        }
                        else if (getInfoRequest.InfoId!= null && getInfoRequest.InfoId.Equals("IsPS3FDT"))
                        {
                            response = base.GetInfoIdValue(getInfoRequest.InfoId);
                        }
                        break;
                }
            }
            catch (Exception)
            {
                response = null;
            }
            return response;
        }

        /// <summary>
        /// Only GetGatingOffStatusValue receives a Value. For any other id the base is called, but
        /// the response returned is this one, which carries only the InfoId.
        /// </summary>
        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            GetInfoRsp responseGetInfoIdValue = new GetInfoRsp(panelId) { InfoId = infoId};            
            try
            {
                if (infoId == "GetGatingOffStatusValue")
                {
                    responseGetInfoIdValue.Value = GetGatingOffStatus();
                }
                else
                    base.GetInfoIdValue(infoId);
            }
            catch (Exception)
            {
                
            }
            return responseGetInfoIdValue;
        }
        #endregion Base Class

        #region Private Methods

        /// <summary>
        /// Success keeps its default for LoadBoosterControlPanel and for unknown ids. A null or
        /// empty actionId returns a response with only ActionId set.
        /// </summary>
        private UiResponseMessage GetPerformActionResquest(string actionId, object args)
        {
            PerformActionRsp performActionRspMsg = new PerformActionRsp(panelId) { ActionId = actionId };
            if (!string.IsNullOrEmpty(actionId))
            {
                switch (actionId)
                {
                    case @"NavigateToBoosterControlPanel":
                        performActionRspMsg.Success = NavigateToBoosterControlPanel("APPT");
                        break;

                    case @"ApplyApptValue":
                        // A non-string argument becomes null through the as-cast, so
                        // UpdateParameterValueToModel returns false.
                        if (args != null)
                            performActionRspMsg.Success = UpdateParameterValueToModel("APPT", args as string);
                        break;

                    case @"LoadBoosterControlPanel":
                        // Delegates to the inherited GetAndLoadTreeNode with the
                        // BoosterControlPanel panel id.
                        GetAndLoadTreeNode("BoosterControlPanel");
                        break;
                }
            }

            return performActionRspMsg;
        }

        /// <summary>
        /// Returns false when the value, the RAM configuration, the parameter or its Value
        /// attribute is missing. In Dmo mode it also returns false, and writes nothing, when the
        /// parameter has no editing attribute.
        /// </summary>
        private bool UpdateParameterValueToModel(string parameterCode, string parameterValue)
        {
            bool response = false;
            if (parameterValue != null && _ramConfiguration != null)
            {
                IParameter parameter = _ramConfiguration.GetParameter(parameterCode);
                if (parameter != null)
                {
                    IExtendedAttribute valueAttribute = parameter.GetAttribute("Value");
                    if (valueAttribute != null)
                    {
                        IAttribute editingAttribute = parameter.GetAttribute("editing");

                        if (isDirectMode)
                        {
                            if (editingAttribute != null)
                            {
                                // The Value write is bracketed by setting editing to true and then
                                // back to false.
                                editingAttribute.ChangeFrom(this, true);
                                response = valueAttribute.ChangeFromString(this, parameterValue, true);
                                editingAttribute.ChangeFrom(this, false);
                            }
                        }
                        else
                        {
                            response = valueAttribute.ChangeFromString(this, parameterValue);
                        }
                    }
                }
            }
            return response;
        }

        private const string Boost = "BOOST";

        /// <summary>
        /// parameterCode selects the safety entry, while the current value is always read from
        /// APPT. Returns false without a functions manager.
        /// </summary>
        private bool NavigateToBoosterControlPanel(string parameterCode)
        {
            bool success = false;
            FunctionsManagerBrick functionsManager = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(kernel.DomainId + "#FunctionModule#FunctionModule.DD.UserFunctions");
            IExtendedAttribute valueAttribute = _ramConfiguration.GetParameter("APPT").GetAttribute("Value");
            if (functionsManager != null)
            {
                // A value other than BOOST requires the user to confirm the safety dialog; an
                // existing BOOST value proceeds directly.
                if (!valueAttribute.AsString().Equals(Boost))
                {
                    success = GetSafetyDialogResult(parameterCode, "SafetyWarningDialogId", functionsManager);
                }
                else if (valueAttribute.AsString().Equals(Boost))
                {
                    success = true;
                }
            }
            return success;
        }

        /// <summary>
        /// A code with no safety entry returns true, so no confirmation is needed. A null entry
        /// returns false. Otherwise the result is true only if the OkCancel popup's first returned
        /// element is the int 1.
        /// </summary>
        private bool GetSafetyDialogResult(string parameterCode, string SafetyWarningDialogId, FunctionsManagerBrick _functionManager)
        {
            bool response = false;
            SafetyMessages.SafetyParameter parameter;
            if (_safetyMessages.SafetyParameters.TryGetValue(parameterCode, out parameter))
            {
                if (parameter != null)
                {
                    string statementOfAvoidance = parameter.StatementOfAvoidance;
                    string statementOfHazard = parameter.StatementOfHazard;
                    string statementOfConsequence = parameter.Category.StatementOfConsequence;
                    string title = parameter.Category.Title;
                    // The category type is mapped to eSafetyType by name through Enum.Parse. A
                    // name that eSafetyType lacks throws, and TreatCurrentRequest turns that into
                    // a null response.
                    SafetyParams safetyParams = new SafetyParams((SafetyParams.eSafetyType)Enum.Parse(typeof(SafetyParams.eSafetyType), parameter.Category.Type.ToString()), title, SafetyParams.ePopupButtonType.eOkCancel, statementOfHazard, statementOfAvoidance, statementOfConsequence, string.Empty);
                    object[] objArray = _functionManager.DisplayComplexDialogBoxNoBorder(SafetyWarningDialogId, safetyParams);
                    if (objArray != null && objArray.Length != 0 && objArray[0] is int && (int)objArray[0] == 1)
                    {
                        response = true;
                    }
                }
            }
            else
            {
                response = true;
            }
            return response;
        }

        private void InitiliazeGatingOffAttribute()
        {
            // The attribute is reached through a null-conditional chain from the device brick's
            // parameters manager, then subscribed so every change reaches GatingOffValueChanged.
            _deviceBrick = kernel?.ElementsProvider?.GetElement<DeviceBrick>(kernel.DomainId + "#DEV#Drive#DeviceModule.DD.Device");
            IDtmParametersManagerPort dtmPMbrick = _deviceBrick?.ParametersManager as IDtmParametersManagerPort;
            _gatingOffStatus = dtmPMbrick?.GetModel("DeviceParameters").GetConfiguration(UiManagementConfiguration)?.GetParameter(GatingOffActivated)?.GetAttribute(@"Value");
            _gatingOffStatus.ValueChanged += GatingOffValueChanged;
        }

        /// <summary>
        /// Sends the recomputed combined status rather than the raw attribute value.
        /// </summary>
        private void GatingOffValueChanged(object sender, IAttribute attribute)
        {
            bool newValue = GetGatingOffStatus();
            SendInfoToHmi("GatingOffValueChanged",newValue);
        }

        /// <summary>
        /// Examples: flag true with APPT other than BOOST gives true; flag true with APPT BOOST
        /// gives false; flag false always gives false.
        /// </summary>
        private bool GetGatingOffStatus()
        {
            IExtendedAttribute valueAttribute = _ramConfiguration?.GetParameter("APPT")?.GetAttribute("Value");
            bool result = false;
            if (_gatingOffStatus.AsBoolean() && !valueAttribute.AsString().Equals(Boost))
            {
                result = true;
            }
            return result;
        }

        #endregion Private Methods
    }
}
