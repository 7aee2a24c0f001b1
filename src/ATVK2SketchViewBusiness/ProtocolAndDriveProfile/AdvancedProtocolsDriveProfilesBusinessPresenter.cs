/*
 * Presents protocol and drive profile settings and applies an I/O preset profile to a parameter
 * group after the user confirms. Info requests are answered here: the TOUT minimum and maximum
 * come back as scaled decimals, and other ids are deferred to the base presenter. Perform-action
 * requests with the ids Default and Custom succeed at once. Any other id shows a Yes/No/Cancel
 * warning and, on Yes, runs UpdatePresetParameter, which copies each preset parameter's profile
 * value into its Value attribute and, when online, writes the changed attributes to the device.
 * Other request types go to the base presenter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ATVK2SketchViewBusiness.Properties;
using CommonDtmPresenter.Ethernet.Settings;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;
using K2ParametersManager;
using KernelInterfaces.Techno;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary.UISpecificMessages;

namespace ATVK2SketchViewBusiness.ProtocolAndDriveProfile
{
    public class AdvancedProtocolsDriveProfilesBusinessPresenter : ProtocolsDriveProfilesBasePresenter
    {
        /// <summary>
        /// Reset before each preset update and set by its exception handler; the action's Result is
        /// its negation.
        /// </summary>
        private bool _presetUpdateFailed;

        #region Overrides of CommonSketchViewBusinessPresenter

        /// <summary>
        /// These overrides give the base presenter the attribute paths for TOUT, the Ethernet
        /// profile and CLL; UpdatePresetParameter also reads EthernetProfilePath directly.
        /// </summary>
        protected override string HoldupTimePath
        {
            get { return "MDL#DeviceParameters|CFG#RAM|PRM#TOUT|ATB#Value"; }
        }

        protected override string EthernetProfilePath
        {
            get { return "MDL#DeviceParameters|CFG#IOScanningConfiguration|PRM#EthernetProfilePath|ATB#Value"; }
        }

        protected override string FallbackModeParameterValuePath
        {
            get { return "MDL#DeviceParameters|CFG#RAM|PRM#CLL|ATB#Value"; }
        }
        #endregion

        #region Overrides of ProtocolsDriveProfilesBasePresenter

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            UiResponseMessage returnResponse = null;

            try
            {
                // The info branch is exclusive: a GetInfoRqst is answered here and is not passed
                // to the base presenter.
                if (request is GetInfoRqst)
                {
                    var getInfoRequest = request as GetInfoRqst;
                    returnResponse = GetInfoIdValue(getInfoRequest.InfoId);
                }
                else if (request is PerformActionRqst)
                {
                    var performActionRqst = request as PerformActionRqst;
                    // Default and Custom report success without any dialog or parameter change.
                    if ("Default".Equals(performActionRqst.ActionId) || "Custom".Equals(performActionRqst.ActionId))
                    {
                        returnResponse = new PerformActionRspExt(panelId) { Result = true };
                    }
                    else
                    {
                        var configuration = new MsgConf
                        {
                            buttonsList = MsgStyle.YesNoCancel,
                            iconType = MsgIco.Warning,
                            title = Resources.Title_ATH600
                        };

                        // Setting the resource culture here makes the text from GetWarningMessage
                        // come from the UI culture's resources.
                        var uiCulture = kernel.ServicesManager.GetUICulture();
                        if (uiCulture != null)
                        {
                            Resources.Culture = uiCulture;
                        }
                        // Ids other than 20 and 21 produce an empty message line.
                        var messageToDisplay = new List<string> { GetWarningMessage(performActionRqst.ActionId) };
                        var msgBt = ((DeviceBrick)SystemDevice).FunctionManager.DisplayMessageDialogBox(configuration, messageToDisplay);
                        // Only Yes applies the preset. The flag is cleared first so a failure from
                        // an earlier run doesn't carry into this result.
                        if (msgBt == MsgBt.Yes)
                        {
                            _presetUpdateFailed = false;
                            UpdatePresetParameter();
                            returnResponse = new PerformActionRspExt(panelId) { Result = !_presetUpdateFailed };
                        }
                    }
                }
                else
                {
                    returnResponse = base.TreatCurrentRequest(request);
                }
            }
            catch (Exception)
            {
                // ignored
            }
            // A null response, from a swallowed exception or a declined dialog, becomes an error
            // response.
            return returnResponse ?? new UIErrorsResponseMessages();
        }

        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            GetInfoRsp getInfoResponse = null;
            try
            {
                if (!string.IsNullOrEmpty(infoId))
                {
                    getInfoResponse = new GetInfoRsp(panelId) { InfoId = infoId };
                    switch (infoId)
                    {
                        case "TOutMinValue":
                            getInfoResponse.Value = GetToutMinMaxValue("DisplayedMinValue");
                            break;
                        case "TOutMaxValue":
                            getInfoResponse.Value = GetToutMinMaxValue("DisplayedMaxValue");
                            break;
                        default:
                            // Other ids are delegated; if the base response isn't a GetInfoRsp,
                            // the as cast makes the result null.
                            getInfoResponse = base.GetInfoIdValue(infoId) as GetInfoRsp;
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
            return getInfoResponse;
        }

        protected override void UpdatePresetParameter()
        {
            try
            {
                List<IAttribute> listOfAttribute = null;
                // Nothing is applied when the parameter model or its port is missing.
                if (DevicePm != null && DevicePm.parameterManagerPort != null)
                {
                    var ethernetipProfile = DevicePm.parameterManagerPort.GetAttribute(EthernetProfilePath);
                    var modbusProfile = DevicePm.parameterManagerPort.GetAttribute("MDL#DeviceParameters|CFG#IOScanningConfiguration|PRM#ModbusTCPIOAdvanceProfile|ATB#Value");
                    var protocol = DevicePm.parameterManagerPort.GetAttribute("MDL#DeviceParameters|CFG#IOScanningConfiguration|PRM#DriveProtocol|ATB#Value");

                    var k2Instance = kernel.ElementsProvider.GetElement<K2ParametersManagerBrick>(kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel");
                    // Distinct prevents a parameter from being applied twice; a missing model
                    // gives a null list, and the loop is then skipped.
                    var listOfParams = DevicePm.GetModel("DeviceParameters")?.GetGroup("IO_PresetParams").GetParameters()?.Distinct();
                    if (protocol != null)
                    {
                        // Chooses the profile for the active protocol. EthernetIP reads the
                        // Ethernet profile attribute, Modbus reads the Modbus TCP profile
                        // attribute, and any other protocol gives an empty string, which skips the
                        // update. For example, protocol "Modbus" with profile "21" selects "21".
                        var presetSelected = protocol.AsString().Equals("EthernetIP")
                            ? ethernetipProfile?.AsString() ?? string.Empty
                            : (protocol.AsString().Equals("Modbus") ? modbusProfile?.AsString() ?? string.Empty : string.Empty);

                        if (!string.IsNullOrEmpty(presetSelected) && listOfParams != null)
                        {
                            listOfAttribute = new List<IAttribute>();

                            foreach (var iParam in listOfParams)
                            {
                                var parameterValueAttribute = iParam.GetAttribute("Value");

                                // The attribute named by GetProfileName holds the preset text; for
                                // example, "21" reads "CIP21/71AssemblyProfile". That text is
                                // mapped through the Value attribute's enum ids, and the match is
                                // written, while parameters without a matching key are left
                                // unchanged.
                                var attributeToUpdate = iParam.GetAttribute(GetProfileName(presetSelected));
                                var k2EnumAttributesValues = k2Instance.GetEnumIdsAndPossibleValues(parameterValueAttribute);

                                if (k2EnumAttributesValues != null && attributeToUpdate != null &&
                                    k2EnumAttributesValues.TryGetValue(attributeToUpdate.AsString(), out var enumValue))
                                {
                                    parameterValueAttribute?.ChangeFrom(this, enumValue);
                                    listOfAttribute.Add(parameterValueAttribute);
                                }
                            }
                        }

                        // Offline, the changes stay in the local model. Online, the changed
                        // attributes go out in one WriteSynchronizedParameters call, and nothing
                        // is sent when no preset was selected, because the list is still null.
                        if (kernel.DtmMode == KernelInterfaces.Architecture.DtmMode.OnLineMode && listOfAttribute != null)
                        {
                            kernel.ServicesManager.ExecuteInternalService("WriteSynchronizedParameters", DeviceBrick, new object[] { listOfAttribute });
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure marks the update failed and makes the action's Result false; changes
                // made before the exception are kept.
                _presetUpdateFailed = true;
            }
        }

        /// <summary>
        /// Selections other than these four map to null.
        /// </summary>
        private string GetProfileName(string profileSelected)
        {
            string profileName = null;
            switch (profileSelected)
            {
                case "20":
                    profileName = "CIP20/70AssemblyProfile";
                    break;
                case "21":
                    profileName = "CIP21/71AssemblyProfile";
                    break;
                case "Default":
                    profileName = "DefaultProfile";
                    break;
                case "Custom":
                    profileName = "CustomProfile";
                    break;
            }
            return profileName;
        }

        private object GetToutMinMaxValue(string attributeId)
        {
            object returnData = null;
            var tOutParameter =
                DevicePm?.GetModel("DeviceParameters")?.GetConfiguration("RAM")
                    ?.GetParameter("TOUT");
            if (tOutParameter is ICustomParameter parameter)
            {
                var k2 = DevicePm?.parameterManagerPort as K2ParametersManagerPort;
                if (k2 != null)
                {
                    var rawMinValue = k2.GetRawValueOfAttribute(parameter, attributeId);
                    var value = k2.GetParameterNumberOfDecimal("TOUT");
                    if (decimal.TryParse(rawMinValue, out var decimalValue))
                    {
                        // The raw value is scaled by the parameter's decimal count. For example,
                        // raw "150" with 1 decimal gives 150 / 10 = 15.0. A non-numeric raw value,
                        // a non-custom parameter or a port that isn't a K2 port yields null.
                        returnData = decimalValue / (decimal)(Math.Pow(10, value));
                    }
                }
            }
            return returnData;
        }

        private string GetWarningMessage(string selectedProfile)
        {
            string warningMessage = string.Empty;

            if (selectedProfile.Equals("20"))
            {
                warningMessage = Resources.Message_CIP2070AssemblyProfile;
            }
            else if (selectedProfile.Equals("21"))
            {
                warningMessage = Resources.Message_CIP2171AssemblyProfile;
            }

            return warningMessage;
        }
        #endregion
    }
}
