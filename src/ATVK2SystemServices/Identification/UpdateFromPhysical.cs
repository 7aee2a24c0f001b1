/*
 * Fills the TEMP or CURRENT topology with identification data read from a physical drive.
 * UpdateTopologyData points both identification handlers at the chosen topology. It marks
 * downgraded communication when the drive's VGP exceeds what the DTM supports. It then runs a
 * chain of read-and-update steps through the identification, firmware, reference, option board and
 * device name handlers, stopping at the first failure. Only after the whole chain succeeds are the
 * VGP value and an acceptable C1CT value written, the latter also into the device's RAM parameter
 * model. The handlers are created once in the constructor and share the owning device brick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtvK2DtmConstants;
using ATVK2SystemServices.IdentificationParameterHandler;
using ATVK2SystemServices.ServiceHelper;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using ParametersManager.Valorizations.Attributes;



namespace ATVK2SystemServices.Identification
{
    /// <summary>
    /// Adaptor class for updating topology with Physical parameters
    /// </summary>
    [ArchitectureLayer.Architecture.Attributes.DefaultServiceAttribute(true)]
    public class UpdateFromPhysical : UpdateTopologyFromPhysical
    {

        private readonly IDeviceBrick _deviceBrick;
        private readonly SystemDeviceBrick _systemDeviceBrick;
        private readonly FirmwareVersionDataHandler _firmwareVersionHandler;
        private readonly IdentificationParamHandler _identificationParameterHandler;
        private readonly CompatibilityDataHandler _compatibilityDataHandler;
        private readonly OptionBoardIdentificationParamHandler _optionBoardIdentificationParamHandler;
        /// <summary>
        /// List of VGP values the DTM supports, stored as strings; UpdateDownGradeComAndMode takes
        /// the highest of them.
        /// </summary>
        private const string SupportedVgp = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_VGP|PPT#SupportedValues";
        /// <summary>
        /// Flag set when the drive's VGP is newer than the DTM supports; UpdateVgpValue reads it
        /// back to decide whether to query the drive.
        /// </summary>
        private const string DownGradeComAttributePath = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";
        private const string DowngradedModeAttributePath = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value";
        private const string CurrentCommProtocolAttributePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentCommProtocol";
        /// <summary>
        /// Text written to the DowngradedMode attribute when communication is downgraded.
        /// </summary>
        private const string DriveSupMode = "DRIVE_SUP";
        private const string DriveEmbeddedCardFieldbusAttribute = "Drive_Embedded Card Fieldbus";
        private const string DriveEmbeddedCardFieldbusAddressAttribute = "Drive_Embedded Card Fieldbus Address";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceOwner"></param>
        public UpdateFromPhysical(IDeviceBrick serviceOwner) : base("UpdateTopologyFromPhysical", serviceOwner as IServiceOwner)
        {
            _systemDeviceBrick = serviceOwner as SystemDeviceBrick;
            _deviceBrick = serviceOwner;
            // Handlers are built once and reused across calls; UpdateTopologyData re-targets the
            // two identification handlers at the start of each call.
            _identificationParameterHandler = new IdentificationParamHandler(_deviceBrick);
            _optionBoardIdentificationParamHandler = new OptionBoardIdentificationParamHandler(_deviceBrick);
            _compatibilityDataHandler = new CompatibilityDataHandler(_deviceBrick, _systemDeviceBrick);
            _firmwareVersionHandler = new FirmwareVersionDataHandler(_deviceBrick, _systemDeviceBrick);
        }

        /// <summary>
        /// UpdateTopologyData 
        /// </summary>
        /// <param name="updateTopoArguments"></param>
        /// <returns></returns>
        public override bool UpdateTopologyData(object[] updateTopoArguments)
        {
            var result = false;
            if (_identificationParameterHandler != null && _optionBoardIdentificationParamHandler != null)
            {
                // IsTopologyMatch from the base class selects the target: a mismatched topology is
                // written into the TEMP configuration, a matching one directly into CURRENT.
                if (!IsTopologyMatch)   //check the case solved.
                {
                    _identificationParameterHandler.InitializeIdentificationParameters(parametersManager, CommonUtilities.TopologyModelEnum.TEMP);
                    _optionBoardIdentificationParamHandler.InitializeIdentificationParameters(parametersManager, CommonUtilities.TopologyModelEnum.TEMP);
                }
                else
                {
                    _identificationParameterHandler.InitializeIdentificationParameters(parametersManager, CommonUtilities.TopologyModelEnum.CURRENT);
                    _optionBoardIdentificationParamHandler.InitializeIdentificationParameters(parametersManager, CommonUtilities.TopologyModelEnum.CURRENT);
                }

                try
                {
                    // Compatibility data is read before the identification chain so that the
                    // downgraded-communication flag is already set when UpdateVgpValue checks it
                    // later; when the read returns null the chain still runs.
                    var driveCompatibilityData = _compatibilityDataHandler?.ReadCompatibilityDataFromDrive();
                    if (driveCompatibilityData != null)
                    {
                        UpdateDownGradeComAndMode(driveCompatibilityData);
                    }
                    // Each step runs only if all earlier ones returned true, because &&
                    // short-circuits; a failure leaves result false, and the remaining steps plus
                    // the VGP and C1CT updates are skipped.
                    result = _identificationParameterHandler.UpdateVendorName();
                    result = result && UpdateReferenceAndCharacteristics();
                    result = result && _identificationParameterHandler.UpdateProductSerialNumber();
                    result = result && _firmwareVersionHandler.UpdateFirmwareToTopology(_identificationParameterHandler);
                    result = result && _identificationParameterHandler.UpdateControlBoardData(_firmwareVersionHandler);
                    result = result && _identificationParameterHandler.UpdatePowerBoardInformation();

                    // The option board handler receives both identification handlers, so it writes
                    // through the same TEMP or CURRENT targets.
                    OptionBoardDataHandler optionBoardDataHandler = new OptionBoardDataHandler(_deviceBrick, _identificationParameterHandler, _optionBoardIdentificationParamHandler);
                    result = result && optionBoardDataHandler.UpdateOptionBoardInformation();
                    result = result && optionBoardDataHandler.UpdateCommunicationData();

                    // On a control interface plus kernel the device name step is skipped, and
                    // result then comes from the option board steps.
                    if (!_systemDeviceBrick.Kernel.IsControlInterfacePlus)
                    {
                        DeviceNameDataHandler deviceNameDataHandler = new DeviceNameDataHandler(_systemDeviceBrick);
                        result = result && deviceNameDataHandler.UpdateDeviceNameToModel();
                    }
                    if (result)
                    {
                        // Its return value is ignored, so a skipped or failed VGP read does not
                        // change result; with DowngradedCom true the identification handler does
                        // not query the drive at all.
                        UpdateVgpValue();
                        // Position of the C1CT entry in the compatibility array, taken from the
                        // enum's numeric value.
                        var c1CtIndex = Convert.ToUInt16(CommonUtilities.CompatibilityEnum.C1CT);
                        if (driveCompatibilityData != null)
                        {
                            bool isAcceptable = false;
                            // Unlike the text comparison in CheckPhysicalTopology, the drive's
                            // number is compared directly with each acceptable value, and a C1CT
                            // value that is not listed is written nowhere.
                            foreach (var acceptableValue in AtvK2DtmConstants.CommonConstants.C1CTParameterAcceptableInternalFirmwareValues)
                            {
                                if (driveCompatibilityData[c1CtIndex] == acceptableValue)
                                {
                                    isAcceptable = true;
                                    break;
                                }
                            }
                            if (isAcceptable)
                            {
                                // The accepted value goes into the topology's Drive_C1CT attribute
                                // and also into the device RAM parameter C1CT.
                                _identificationParameterHandler.UpdateParameter("Drive_C1CT", driveCompatibilityData[c1CtIndex]);
                                UpdateC1CtToModel(driveCompatibilityData[c1CtIndex]);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    //no-exception
                }
            }
            // An exception escaping a step leaves result at its value before that step, so it can
            // still be true if all earlier steps passed.
            return result;    
        }


        /// <summary>
        /// Formats four consecutive bytes starting at ipAddressIndex as dotted decimal text; for
        /// example, index 4 uses value[4] through value[7]. A null value gives an empty string,
        /// while a buffer shorter than index + 4 throws IndexOutOfRangeException, which is not
        /// caught here.
        /// </summary>
        public string GetIpAddressFromObject(DriveTransportServices.DriveTransportTypes.ReadObjectResult result, int ipAddressIndex)
        {
            string ipAddress = string.Empty;
            if (result.value != null)
            {
                var ipAddressFirstOctet = result.value[ipAddressIndex];
                var ipAddressSecondOctet = result.value[ipAddressIndex + 1];
                var ipAddressThirdOctet = result.value[ipAddressIndex + 2];
                var ipAddressFourthOctet = result.value[ipAddressIndex + 3];
                ipAddress = $"{ipAddressFirstOctet}.{ipAddressSecondOctet}.{ipAddressThirdOctet}.{ipAddressFourthOctet}";
            }
            return ipAddress;
        }



        private bool UpdateC1CtToModel(ushort c1CtValue)
        {
            var retVal = false;
            // Path of the drive's device parameter model in this kernel's domain; the lookup
            // continues only if the element provider reports it present.
            var deviceParameterModelPath = kernel?.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel";
            if (_systemDeviceBrick?.Kernel.ElementsProvider != null && _systemDeviceBrick.Kernel.ElementsProvider.ContainsElement(deviceParameterModelPath))
            {
                var attributeC1Ct = _systemDeviceBrick.Kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(deviceParameterModelPath)
                ?.GetModel("DeviceParameters")?.GetConfiguration("RAM")?.GetParameter("C1CT")?.GetAttribute("Value");
                // Returns true only when the whole DeviceParameters, RAM, C1CT, Value chain
                // resolved and the value was written; any missing link yields false with nothing
                // changed.
                if (attributeC1Ct != null)
                {
                    attributeC1Ct.ChangeFrom(this, c1CtValue, true);
                    retVal = true;
                }
            }
            return retVal;
        }

        // This function updates the information about the VGP value from the Drive (via the ReadObject  command) within the topology.
        private bool UpdateVgpValue()
        {
            bool result = false;
            // DowngradedCom lives in the system device's extra-data model, the same attribute
            // UpdateDownGradeComAndMode sets.
            var caculationEngineParameterManager = kernel?.ElementsProvider?.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
            if (_identificationParameterHandler != null && caculationEngineParameterManager?.GetElement(DownGradeComAttributePath) is IAttribute DowngradedComAttribute)
            {
                // Returns false when the handler or the attribute is missing, and otherwise
                // whatever the identification handler reports; with DowngradedCom true that is
                // false, because the read is skipped.
                result = _identificationParameterHandler.UpdateVgpValue(DowngradedComAttribute.AsBoolean());
            }
            return result;
        }

        /// <summary>
        /// This function updates the Reference and Characteristics information for Linux Control Card and Protocols in the Topology.
        /// </summary>
        /// <returns></returns>
        private bool UpdateReferenceAndCharacteristics()
        {
            bool result = false;
            ReferenceDataHandler referenceDataHandler = new ReferenceDataHandler(_deviceBrick);
            if (_identificationParameterHandler != null)
            {
                // The fresh ReferenceDataHandler is given the identification handler, which is
                // already pointed at the TEMP or CURRENT target.
                result = referenceDataHandler.UpdateReferenceAndCharacteristics(_identificationParameterHandler);
            }
            return result;
        }

        /// <summary>
        /// This function used to update DowngradedCom and DowngradedMode.
        /// </summary>
        /// <param name="driveCompatData"></param>
        private void UpdateDownGradeComAndMode(ushort[] driveCompatData)
        {
            // Starts at 0, so with no supported values any drive VGP above 0 triggers downgraded
            // mode.
            ushort supportedVgpValue = 0;
            if (_deviceBrick != null)
            {
                var attribute = _deviceBrick.ParametersManager?.GetAttribute(SupportedVgp);                  
                if (attribute != null)
                {
                    // The highest parsable entry wins, and unparsable entries parse to 0 and are
                    // ignored. If AsObject is not a List<string>, the foreach throws, and
                    // UpdateTopologyData's catch absorbs it before the identification chain runs.
                    foreach (var supportedValue in attribute.AsObject() as List<string>)
                    {
                        _ = ushort.TryParse(supportedValue, out var vgpValue);
                        if (vgpValue > supportedVgpValue)
                        {
                            supportedVgpValue = vgpValue;
                        }
                    }
                }

                // Example: supported values 3 and 5 give 5, so a drive reporting VGP 6 switches to
                // downgraded communication while 5 or lower changes nothing. The flags are only
                // set here, never cleared.
                if (supportedVgpValue < driveCompatData[(int)CommonUtilities.CompatibilityEnum.VGP])
                {
                    var systemdeviceExtraDataModel = kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(_deviceBrick.Kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
                    // DowngradedCom becomes true and DowngradedMode becomes the DRIVE_SUP text; a
                    // missing attribute is skipped without error.
                    if (systemdeviceExtraDataModel != null)
                    {
                        (systemdeviceExtraDataModel.GetElement(DownGradeComAttributePath) as IAttribute)?.ChangeFrom(this, true, true);
                        (systemdeviceExtraDataModel.GetElement(DowngradedModeAttributePath) as IAttribute)?.ChangeFromString(this, DriveSupMode, true);
                    }
                }
            }
        }
    }
}
