/*
 * Compares a drive's identification against the DTM and returns one CheckTopologyResponse with
 * three flags: whether the topology is supported, whether it matches, and whether a dynamic update
 * of the internal firmware value is needed. DoExecute reads the drive's compatibility data. It
 * then either validates sub-devices through ValidateSubDevices or checks forward compatibility
 * alone. Only when validation fails on an initialized topology does it ask
 * CompatibilityDataHandler about a dynamic topology, or fall back to
 * GetTopologyInCompatibilityData, which may prompt the user. Both handlers share the owning device
 * brick and its SystemDeviceBrick view, cast once in the constructor.
 */
using System;
using System.Collections.Generic;
using AtvK2DtmConstants;
using ATVK2SystemServices.Properties;
using ATVK2SystemServices.ServiceHelper;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using FM = RENLAVO.FM;

namespace ATVK2SystemServices.Identification
{
    /// <summary>
    /// This service compare the  Topology information, Firmware Version and Compatibility Data From the Device and DTM.
    /// </summary>
    [ArchitectureLayer.Architecture.Attributes.DefaultServiceAttribute(true)]
    internal class CheckPhysicalTopology : SynchronousService
    {
        private const string ServiceId = "CheckPhysicalTopology";
        private readonly SystemDeviceBrick _systemDeviceBrick;
        private readonly IDeviceBrick _deviceBrick;
        private readonly CompatibilityDataHandler _compatibilityDataHandler;

        /// <summary>
        /// Constructor of CheckPhysicalTopology used to initialize instances.
        /// </summary>
        /// <param name="serviceOwner"></param>
        public CheckPhysicalTopology(IDeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner as IServiceOwner)
        {
            // The as-cast yields null when the owner is not a SystemDeviceBrick; the null checks
            // further down exist for that case.
            _systemDeviceBrick = serviceOwner as SystemDeviceBrick;
            _deviceBrick = serviceOwner;
            // One compatibility handler is kept for the service lifetime and reused across
            // DoExecute calls, while the firmware handler is created afresh on each call.
            _compatibilityDataHandler = new CompatibilityDataHandler(_deviceBrick, _systemDeviceBrick);
        }

        /// <summary>
        /// This function compare the  Topology information, Firmware Version and Compatibility Data From the Device and DTM.
        ///  Parameters:
        ///         arguments - [0,0] - TopologySupported(bool)
        ///                     [0,1] - TopologyMatch(bool)
        ///                     [0,2] - DynamicTopologyUpdateRequired(bool)
        /// 
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            var checkTopologyResponse = new CheckTopologyResponse();
            // Both branches wrap the response as the single element of the returned array; if an
            // exception escapes before that wrap, the catch leaves retval null and the caller
            // receives null.
            object[] retval = null;
            try
            {
                var driveCompatibilityData = _compatibilityDataHandler?.ReadCompatibilityDataFromDrive();
                // Without the drive's compatibility data no comparison is possible, so an error is
                // reported and every flag is set to false.
                if (driveCompatibilityData == null)
                {
                    kernel?.ServicesManager.NotifyError(ErrorLevel.EL_ERROR, Resources.ErrorReadingDeviceCompData);
                    checkTopologyResponse.DynamicTopologyUpdateRequired = false;
                    checkTopologyResponse.TopologyMatch = false;
                    checkTopologyResponse.TopologySupported = false;
                    retval = new object[] { checkTopologyResponse };
                }
                else
                {
                    // Defaults: validation passes and support is assumed until a check says
                    // otherwise, while a match must be proven; showIncompatibilityScreen can only
                    // be changed by ValidateSubDevices.
                    var isTopologyValidated = true;
                    var isTopologyMatched = false;
                    var isTopologyAndForwardCompatibilitySupported = true;
                    var isC1CtFrmUpdateRequired = false;
                    var showIncompatibilityScreen = true;
                    var isC1CtUpdateRequired = false;
                    FirmwareVersionDataHandler fwVerosionDataHandler = new FirmwareVersionDataHandler(_deviceBrick, _systemDeviceBrick);

                    if (_deviceBrick.SubDevices.Count > 0)  //if drive has any subdevice
                    {
                        // The ref arguments bind by position, so showIncompatibilityScreen
                        // receives ValidateSubDevices' forward-compatibility result and
                        // isTopologyAndForwardCompatibilitySupported receives its
                        // topology-supported flag.
                        isTopologyValidated = ValidateSubDevices(fwVerosionDataHandler, driveCompatibilityData, ref showIncompatibilityScreen, ref isTopologyAndForwardCompatibilitySupported, ref isTopologyMatched);
                    }
                    else
                    {
                        // Without sub-devices only forward compatibility decides, and that one
                        // result feeds both the validation flag and the supported flag.
                        isTopologyValidated = fwVerosionDataHandler.CheckForwardCompatibility(driveCompatibilityData);
                        isTopologyAndForwardCompatibilitySupported = isTopologyValidated;
                    }

                    // Follow-up checks run only when an initialized topology failed validation and
                    // the screen was not suppressed; otherwise the flags above go out unchanged.
                    // Trace: no sub-devices and CheckForwardCompatibility false give
                    // isTopologyValidated false and supported false, so the else branch below runs
                    // GetTopologyInCompatibilityData.
                    if (_systemDeviceBrick.IsTopologyInitialized && !isTopologyValidated && showIncompatibilityScreen)
                    {
                        if (!(_systemDeviceBrick is null) && isTopologyAndForwardCompatibilitySupported)
                        {
                            // The chained assignment lets one answer set both the supported flag
                            // and the dynamic-update flag, so a drive needing a dynamic topology
                            // update is reported as supported.
                            isTopologyAndForwardCompatibilitySupported = isC1CtFrmUpdateRequired =  _compatibilityDataHandler.IsDynamicTopologyRequired(isTopologyMatched);
                        }
                        else
                        {
                           GetTopologyInCompatibilityData(ref isTopologyAndForwardCompatibilitySupported, ref isC1CtUpdateRequired);
                        }
                    }

                    checkTopologyResponse.TopologySupported = isTopologyAndForwardCompatibilitySupported;
                    checkTopologyResponse.TopologyMatch = isTopologyMatched;
                    // Either path can request the update: the dynamic topology check above, or the
                    // user declining the C1CT prompt in GetTopologyInCompatibilityData.
                    checkTopologyResponse.DynamicTopologyUpdateRequired = isC1CtFrmUpdateRequired || isC1CtUpdateRequired;
                    retval = new object[] { checkTopologyResponse };
                }
                    
            }
            catch (Exception)
            {
                //no-exception
            }
            return retval;
        }

        /// <summary>
        /// ValidateSubDevices
        /// </summary>
        /// <param name="firmwareVersionHandler">FirmwareVersionDataHandler</param>
        /// <param name="driveCompatibilityData">Drive Compatibility data</param>
        /// <param name="forwardCompatibilityAllowed">forwardCompatibilityAllowed (out)</param>
        /// <param name="isTopologySupported">isTopologySupported (out)</param>
        /// <param name="isTopologyMatched">isTopologyMatched (out)</param>
        /// <returns></returns>
        private bool ValidateSubDevices(FirmwareVersionDataHandler firmwareVersionHandler, ushort[] driveCompatibilityData, ref bool forwardCompatibilityAllowed, ref bool isTopologySupported, ref bool isTopologyMatched)
        {
            bool returnValue = true;
            // Forward compatibility is checked only when the ForwardCompatibility attribute of the
            // system device's extra-data parameter model exists and is true; otherwise returnValue
            // stays true and that check is skipped.
            var valorization = kernel?.ElementsProvider?.
                GetElement<ParametersManager.Architecture.ParametersManagerBrick>(kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel")?.GetElement("MDL#Environment|CFG#DeviceStates|PRM#ForwardCompatibility|ATB#value");
            if (valorization is ParametersManager.Valorizations.Attributes.IAttribute attribute && attribute.AsBoolean())
            {
                // A missing firmware handler counts as not forward compatible.
                forwardCompatibilityAllowed = firmwareVersionHandler?.CheckForwardCompatibility(driveCompatibilityData) ?? false;
                returnValue = forwardCompatibilityAllowed;
            }
            // The && short-circuits, so once a check fails the later validations are not called,
            // and isTopologySupported and isTopologyMatched keep the values the caller passed in.
            // Example: ForwardCompatibility true and CheckForwardCompatibility false return false
            // without calling either CompatibilityDataHandler method.
            returnValue = returnValue && _compatibilityDataHandler.ValidateDeviceAndDtmCompatibility(ref isTopologySupported, ref isTopologyMatched);
            returnValue = returnValue && _compatibilityDataHandler.ValidateDeviceAndDtmVgp();
            // The matched flag is overwritten with the combined result, so it is true only when
            // every executed check passed, whatever ValidateDeviceAndDtmCompatibility set.
            isTopologyMatched = returnValue;
            return returnValue;
        }

        /// <summary>
        /// GetTopologyInCompatibilityData
        /// </summary>
        /// <param name="isTopologySupported">isTopologySupported (out)</param>
        /// <param name="isC1CtUpdateRequired">isC1CtUpdateRequired (out)</param>
        private void GetTopologyInCompatibilityData(ref bool isTopologySupported, ref bool isC1CtUpdateRequired)
        {
            // GetInCompatibilityData fills one list from the device and one from the DTM with rows
            // of mismatched entries; the code below reads the entry name at index 0 and the
            // internal firmware value at index 2, as the constants name them.
            List<string[]> deviceCompData = new List<string[]>();
            List<string[]> dtmCompData = new List<string[]>();
            _compatibilityDataHandler.GetInCompatibilityData(ref deviceCompData, ref dtmCompData);
            const int internalFirmwareInxed = 2;
            const int compatibilityDataIndex = 0;
            string[] deviceParamValue = deviceCompData[0];
            string[] dtmParamValue = dtmCompData[0];

            // Without a function manager no dialog can be shown, so the flags are left as they
            // came in.
            if (_systemDeviceBrick is null || _systemDeviceBrick.functionManager is null)
                return;

            // Ignore incompatibility screen if only C1CT (internal firmware version) is not matching.
            // prompt for update if C1CT (internal firmware version) value in DTM is in acceptable range.
            if (deviceCompData.Count == 1 && deviceParamValue[compatibilityDataIndex] == "C1CT" && 
                deviceParamValue[internalFirmwareInxed] != dtmParamValue[internalFirmwareInxed])
            {
                // Reaching here means the C1CT entry is the only mismatch. The DTM's value is
                // compared as text against each acceptable value's ToString, and a value outside
                // the list ends the method with no dialog and no flag change.
                var isValueAcceptable = false;
                foreach (var acceptableValue in AtvK2DtmConstants.CommonConstants.C1CTParameterAcceptableInternalFirmwareValues)
                {
                    if (dtmParamValue[internalFirmwareInxed] == acceptableValue.ToString())
                    {
                        isValueAcceptable = true;
                        break;
                    }
                }

                if (isValueAcceptable)
                {
                    // The UI culture is applied to Resources before the localized title and
                    // message are read, so the dialog appears in the user's language.
                    var culture = kernel.ServicesManager.GetUICulture();
                    if(!(culture is null))
                        Resources.Culture = culture;
                    // Yes/No prompt with Yes as the default button; answering Yes leaves both
                    // flags untouched.
                    var result = _systemDeviceBrick.functionManager.DisplayMessageDialogBox(new FM.MsgConf(FM.MsgIco.MSG_ICO_INFO, FM.MsgStyle.MSG_STYLE_YESNO, FM.MsgBt.MSG_BT_YES, Resources.WarningLbl), new List<string>() { Resources.C1CTParamMismatch });
                    if (result == FM.MsgBt.MSG_BT_NO)
                    {
                        // Declining marks the topology as supported and requests the C1CT update,
                        // which DoExecute reports through DynamicTopologyUpdateRequired.
                        isTopologySupported = true;
                        isC1CtUpdateRequired = true;
                        return;
                    }
                }
            }
            else
            {
                // Any other mismatch set, whether several rows or a single row that is not a
                // differing C1CT entry, is shown in full in the InconsistentTopology dialog
                // without changing the flags.
                _systemDeviceBrick.functionManager.DisplayComplexDialogBox("InconsistentTopology", new object[] { deviceCompData, dtmCompData });
            }
        }
    }
}
