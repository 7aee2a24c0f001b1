/*
 * Adapts the protocol and drive profile panel to this drive. The path properties point the base
 * presenter at the holdup time (TOUT), fallback mode (CLL) and Ethernet profile attributes.
 * TreatCurrentRequest answers two extra info ids with TOUT bounds and accepts the Default and
 * Custom actions directly. For other actions it asks the user to confirm before
 * UpdatePresetParameter rewrites the IO preset parameters from the active protocol's profile, and
 * anything unhandled goes to the base class. _presetUpdateFailed links the two steps: it is
 * cleared before the update, set by the update's catch, and reported inverted in the response.
 * Ats480DriveIOProfilePresenter gives the base IO profile presenter this drive's configuration and
 * profile names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RENLAVO.FM;
using GUILibraryInterfaces.UIPresenter;
using RENLAVO.SysDev.Architecture;
using UIMessagesLibrary.UISpecificMessages;
using KernelInterfaces.Techno;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using ArchitectureLayer;
using Ats48PlusParameterManager;
using System.Collections;
using ParametersManager;
using ParametersManager.Services;
using CommonDtmShared.Ethernet;
using CommonDtmPresenter.Ethernet.Settings;
using ParametersManager.Valorizations.Attributes;
using KernelInterfaces.Architecture;

namespace ATS48PlusSketchViewBusiness.ProtocolAndDriveProfile
{
    public class AdvancedProtocolsDriveProfilesBusinessPresenter : ProtocolsDriveProfilesBasePresenter
    {
        private IAttribute _attributeEtf;
        private bool _presetUpdateFailed;
        private const string ats480SolutionDfb = "ATS480DFB";
        private const string Default = "Default";
        private const string Custom = "Custom";
        private const string DisplayedMinValue = "DisplayedMinValue";
        private const string DisplayedMaxValue = "DisplayedMaxValue";
        private const string IO_PresetParams = "IO_PresetParams";

        #region methods
        /// <summary>
        /// Paths take the form MDL#model|CFG#configuration|PRM#parameter|ATB#attribute. TOUT in the
        /// RAM configuration is also the parameter whose bounds GetToutMinMaxValue reads.
        /// </summary>
        protected override string HoldupTimePath
        {
            get
            {
                return "MDL#DeviceParameters|CFG#RAM|PRM#TOUT|ATB#Value";
            }
        }
        protected override string EthernetProfilePath
        {
            get
            {
                return "MDL#DeviceParameters|CFG#IOScanningConfiguration|PRM#EthernetProfilePath|ATB#Value";
            }
        }

        protected override string FallbackModeParameterValuePath
        {
            get
            {
                return "MDL#DeviceParameters|CFG#RAM|PRM#CLL|ATB#Value";
            }
        }

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            UiResponseMessage response = null;
            try
            {
                GetInfoRqst getInfoRqst = request as GetInfoRqst;

                if (getInfoRqst != null)
                {
                    // A null result here, from an empty id or from a base answer that is not a
                    // GetInfoRsp, lets the request fall through to the base class below.
                    response = this.GetInfoIdValue(getInfoRqst.InfoId);
                }

                PerformActionRqst performActionRqst = request as PerformActionRqst;
                if (performActionRqst != null)
                {
                    // These two action ids succeed at once, with no dialog and no parameter
                    // change.
                    if (Default.Equals(performActionRqst.ActionId) || Custom.Equals(performActionRqst.ActionId))
                    {
                        response = new PerformActionRspExt(this.panelId) { Result = true };
                    }
                    else
                    {
                        MsgConf msgconfig = new MsgConf(); //Messsage Dialog Box
                        msgconfig.buttonsList = MsgStyle.OK_No;
                        msgconfig.iconType = MsgIco.Question;
                        msgconfig.title = "ATS480";
                        // Setting the resource culture first makes the message strings below come
                        // out in the UI language.
                        CultureInfo culture = this.kernel.ServicesManager.GetUICulture();
                        if (culture != null)
                        {
                            Properties.Resource.Culture = culture;
                        }
                        string respMessage = Properties.Resource.Message_AssemblyProfile;

                        // The ATS480DFB action gets its own message; every other action id gets
                        // the assembly profile message.
                        if (ats480SolutionDfb.Equals(performActionRqst.ActionId))
                        {
                            respMessage = Properties.Resource.Message_SelectDfbProfile;
                        }

                        List<string> globalMessageList = new List<string>() { respMessage };
                        MsgBt btn = this.SystemDevice.FunctionManager.DisplayMessageDialogBox(msgconfig, globalMessageList);

                        // Only OK triggers the update. On No, response stays null and the request
                        // goes to base.TreatCurrentRequest.
                        if (btn == MsgBt.Ok)
                        {
                            // Cleared here because UpdatePresetParameter only ever sets the flag,
                            // in its catch, so the result is true unless this update threw.
                            _presetUpdateFailed = false;
                            UpdatePresetParameter();
                            response = new PerformActionRspExt(this.panelId) { Result = !_presetUpdateFailed };
                        }
                    }
                }
                if (response == null)
                {
                    response = base.TreatCurrentRequest(request);
                }
            }
            catch (Exception)
            {
            }

            // Exceptions are swallowed, and a null response becomes a UIErrorsResponseMessages.
            return response ?? new UIErrorsResponseMessages();
        }

        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            GetInfoRsp getInfoRsp = null;
            try
            {
                if (!string.IsNullOrEmpty(infoId))
                {
                    getInfoRsp = new GetInfoRsp(this.panelId) { InfoId = infoId };
                    // For example, "TOutMinValue" returns the scaled DisplayedMinValue of TOUT, or
                    // null if that value cannot be read; an empty id returns null.
                    switch (infoId)
                    {
                        case "TOutMinValue":
                            getInfoRsp.Value = GetToutMinMaxValue(DisplayedMinValue);
                            break;
                        case "TOutMaxValue":
                            getInfoRsp.Value = GetToutMinMaxValue(DisplayedMaxValue);
                            break;
                        default:
                            // The cast yields null when the base answer is not a GetInfoRsp.
                            getInfoRsp = base.GetInfoIdValue(infoId) as GetInfoRsp;
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }

            return getInfoRsp;
        }

        protected override void ReadPreSettingParameters()
        {
            try
            {
                // The base read runs first. The ETF Value attribute is cached only when the RAM
                // configuration has ETF; otherwise the field keeps its previous content.
                base.ReadPreSettingParameters();
                var deviceConfig = this.DevicePm?.GetModel("DeviceParameters")?.GetConfiguration("RAM");
                if (deviceConfig?.GetParameter("ETF") != null)
                {
                    _attributeEtf = deviceConfig.GetParameter("ETF").GetAttribute("Value");
                }
            }
            catch (Exception)
            {
            }
        }

        //Update preset parameter value on the basis of assembly profile which is selected.
        protected override void UpdatePresetParameter()
        {
            // Picks the profile from the drive protocol. Then, for each distinct parameter of the
            // IO_PresetParams group, it reads the attribute named after that profile and uses its
            // text as a key into the enum ids and possible values of the parameter's Value; a
            // match changes Value and is collected. Any exception, including one from a missing
            // parameter manager brick, sets _presetUpdateFailed.
            try
            {
                List<IAttribute> attributesList = null;
                if (this.DevicePm != null)
                {
                    if (this.DevicePm.parameterManagerPort != null)
                    {
                        IAttribute ethernetProfile = this.DevicePm.parameterManagerPort.GetAttribute(EthernetProfilePath);
                        IAttribute modbusProfile = this.DevicePm.parameterManagerPort.GetAttribute("MDL#DeviceParameters|CFG#IOScanningConfiguration|PRM#ModbusTCPIOAdvanceProfile|ATB#Value");
                        IAttribute driveProtocol = this.DevicePm.parameterManagerPort.GetAttribute("MDL#DeviceParameters|CFG#IOScanningConfiguration|PRM#DriveProtocol|ATB#Value");
                        var atlasParameterManagerBrick = this.kernel.ElementsProvider.GetElement<AtlasParameterManagerBrick>($"{kernel.DomainId}#DEV#Drive#DeviceModule.CD.ParameterModel");
                        IEnumerable<IParameter> ioPresetParamsGroup = this.DevicePm.GetModel("DeviceParameters")?.GetGroup(IO_PresetParams)?.GetParameters()?.Distinct();

                        if (driveProtocol != null)
                        {
                            // EthernetIP selects the Ethernet profile and Modbus selects the
                            // ModbusTCPIOAdvanceProfile value; any other protocol gives an empty
                            // string, and nothing is changed. For example, Modbus with profile
                            // "100" makes GetProfileName return "100/101ATS480solution".
                            string activeProtocol = driveProtocol?.AsString()?.Equals("EthernetIP") == true ? ethernetProfile?.AsString() ?? string.Empty : driveProtocol?.AsString()?.Equals("Modbus") == true ? modbusProfile?.AsString() ?? string.Empty : string.Empty;

                            if (!string.IsNullOrEmpty(activeProtocol) && ioPresetParamsGroup != null)
                            {
                                attributesList = new List<IAttribute>();

                                foreach (var param in ioPresetParamsGroup)
                                {
                                    IAttribute paramValue = param.GetAttribute("Value");
                                    IExtendedAttribute paramRelatedProfile = param.GetAttribute(GetProfileName(activeProtocol));
                                    GetPossibleValues(paramValue);
                                    var enumIdsAndPossibleValues = atlasParameterManagerBrick.GetEnumIdsAndPossibleValues(paramValue);
                                    // Parameters whose profile attribute is missing, or whose text
                                    // is not among the keys, are left unchanged.
                                    if (enumIdsAndPossibleValues != null && paramRelatedProfile != null && enumIdsAndPossibleValues.TryGetValue(paramRelatedProfile.AsString(), out var value))
                                    {
                                        paramValue?.ChangeFrom(this, value);
                                        attributesList.Add(paramValue);
                                    }
                                }
                            }
                        }
                        // Only in offline mode are the changed attributes written, in one
                        // WriteSynchronizedParameters call with the whole list. The list is null,
                        // and the write skipped, when no active profile or preset group was found.
                        if (this.kernel.DtmMode == DtmMode.Offline && attributesList != null)
                        {
                            this.kernel.ServicesManager.ExecuteInternalService("WriteSynchronizedParameters", this.DeviceBrick, new object[] { attributesList });
                        }
                    }
                }
            }
            catch (Exception)
            {
                _presetUpdateFailed = true;
            }
        }

        /// <summary>
        /// "100" and "101" share one attribute name, and Default, Custom and ATS480DFB share
        /// another; unknown profiles give an empty name.
        /// </summary>
        private string GetProfileName(string profile)
        {
            string profileName;
            switch (profile)
            {
                case "100":
                    profileName = "100/101ATS480solution";
                    break;
                case "101":
                    profileName = "100/101ATS480solution";
                    break;
                case Default:
                    profileName = "ATS480Solution";
                    break;
                case Custom:
                    profileName = "ATS480Solution";
                    break;
                case ats480SolutionDfb:
                    profileName = "ATS480Solution";
                    break;
                default:
                    profileName = string.Empty;
                    break;
            }
            return profileName;
        }

        //Returns list of possible values.
        private object[] GetPossibleValues(IAttribute attribute)
        {
            // Runs the parameters manager GetPossibleValues service for the attribute, and returns
            // null if the kernel or services manager is missing.
            return this.kernel?.ServicesManager?.ExecuteInternalService("ParametersManagerServices", new object[] { PMServicesType.GetPossibleValues, attribute });
        }

        //Returns min/max time out value.
        private object GetToutMinMaxValue(string attributeId)
        {
            // Converts a raw TOUT bound to its displayed scale by dividing by ten to the power of
            // the number of decimals: raw "300" with 1 decimal gives 30.0. Returns null when TOUT
            // is not an ICustomParameter, the port is not an AtlasParametersManagerPort, or the
            // raw text does not parse as a decimal in the current culture.
            object toutMinMaxValue = null;
            var ramConfiguration = DevicePm?.GetModel("DeviceParameters")?.GetConfiguration("RAM");
            if (ramConfiguration?.GetParameter("TOUT") is ICustomParameter toutParameter)
            {
                if (this.DevicePm?.parameterManagerPort is AtlasParametersManagerPort atlasPort)
                {
                    string rawValue = atlasPort.GetRawValueOfAttribute(toutParameter, attributeId);
                    uint decimals = atlasPort.GetParameterNumberOfDecimal("TOUT");
                    if (decimal.TryParse(rawValue, out decimal value))
                    {
                        toutMinMaxValue = value / (decimal)Math.Pow(10, Convert.ToDouble(decimals));
                    }
                }
            }
            return toutMinMaxValue;
        }
        #endregion
    }

    /// <summary>
    /// Tells the base IO profile presenter which configuration and Ethernet profile path to use on
    /// this drive, and which attribute names hold preset values for the drive-specific profiles.
    /// </summary>
    public class Ats480DriveIOProfilePresenter : AdvanceDriveIOProfilePresenter
    {
        protected override string EthernetProfilePath
        {
            get
            {
                return "MDL#DeviceParameters|CFG#IOScanningConfiguration|PRM#EthernetProfilePath|ATB#Value";
            }
        }

        protected override string GetIoScanningConfiguration()
        {
            return "IOScanningConfiguration";
        }

        protected override string GetProfileName(string profile)
        {
            string profileName;
            // Uses the same names as the panel presenter above for "101" and "ATS480DFB". All
            // other profiles, including "100", Default and Custom, are resolved by the base class.
            switch (profile)
            {
                case "101":
                    profileName = "100/101ATS480solution";
                    break;
                case "ATS480DFB":
                    profileName = "ATS480Solution";
                    break;
                default:
                    profileName = base.GetProfileName(profile);
                    break;
            }

            return profileName;
        }
    }
}
