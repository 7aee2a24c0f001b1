/*
 * Refreshes the identification topology from data read from the physical drive. UpdateTopologyData
 * first initialises the identification parameters on the temporary or current topology model. It
 * then reads the drive's compatibility words, which may switch communication into a downgraded
 * mode, and runs a chain of update steps through helper handlers that stops at the first failure.
 * Only when every step succeeds does it refresh the supported VGP value and, for one specific C1CT
 * value, copy that value into both the identification parameters and the drive's RAM parameter
 * model. The firmware handler built in the constructor is passed into the control-board step.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using AtsBasicSystemServices.ServiceHelper;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace AtsBasicSystemServices
{
    namespace Identification
    {
        [DefaultService(true)]
        public class UpdateFromPhysical : UpdateTopologyFromPhysical
        {
            #region Attributes

            readonly IDeviceBrick _deviceBrick;
            SystemDeviceBrick _systemDeviceBrick;
            FirmwareVersionDataHandler _firmwareVersionHandler;
            IdentificationParamHandler _identificationParameterHandler;
            #endregion
            #region Attributes

            CompatibilityDataHandler _compatibilityDataHandler;

            const string SUPPORTED_VGP = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_VGP|PPT#SupportedValues";
            const string DOWNGRADE_COM_ATTRIBUTE_PATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";
            const string DOWNGRADED_MODE_ATTRIBUTE_PATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value";
            const string DRIVESUP_MODE = "DRIVE_SUP";

            #endregion
            public UpdateFromPhysical(IDeviceBrick serviceOwner) : base("UpdateTopologyFromPhysical", serviceOwner)
			{
                // Null when the owner is not a SystemDeviceBrick; the handlers and
                // DeviceNameDataHandler receive it as is.
                _systemDeviceBrick = serviceOwner as SystemDeviceBrick;
                _deviceBrick = serviceOwner;
                _identificationParameterHandler = new IdentificationParamHandler(_deviceBrick);
                _compatibilityDataHandler = new CompatibilityDataHandler(_deviceBrick, _systemDeviceBrick);
                _firmwareVersionHandler = new FirmwareVersionDataHandler(_deviceBrick, _systemDeviceBrick);
            }
            public override bool UpdateTopologyData(object[] updateTopoArguments)
            {
                var result = false;
                if (_identificationParameterHandler != null)
                {
                    // When IsTopologyMatch is false the handler is initialised on the TEMP model,
                    // otherwise on the CURRENT model, before any update step below runs.
                    if (!IsTopologyMatch)
                    {
                        _identificationParameterHandler?.InitializeIdentificationParameters(parametersManager, CommonUtilities.TopologyModelEnum.TEMP);
                    }
                    else
                    {
                        _identificationParameterHandler?.InitializeIdentificationParameters(parametersManager, CommonUtilities.TopologyModelEnum.CURRENT);
                    }
                    try
                    {
                        #region read drive compatibilty data and update DowngradedCom and DowngradedMode
                        // Runs before the update chain because UpdateVgpValue later reads the
                        // DowngradedCom attribute that UpdateDownGradeComAndMode may set here. A
                        // null read skips both the downgrade check and the C1CT step.
                        var driveCompatData = _compatibilityDataHandler?.ReadCompatibilityDataFromDrive();
                        if (driveCompatData != null)
                        {
                            UpdateDownGradeComAndMode(driveCompatData);
                        }
                        #endregion
                        if (_identificationParameterHandler != null)
                        {
                            // Each later step runs only if every earlier one returned true, so
                            // order matters; for example, the control-board step receives the
                            // firmware handler only after UpdateFirmwareToTopology succeeded.
                            result = _identificationParameterHandler.UpdateVendorName();
							result = result && UpdateReferenceAndCharacteristics();
                            result = result && _identificationParameterHandler.UpdateProductSerialNumber();
                            result = result && _firmwareVersionHandler.UpdateFirmwareToTopology(_identificationParameterHandler);
                            result = result && _identificationParameterHandler.UpdateControlBoardData(_firmwareVersionHandler);
                            result = result && _identificationParameterHandler.UpdatePowerBoardInformation();
                            result = result && _identificationParameterHandler.UpdateMCUSafetyBoardData();
                            result = result && _identificationParameterHandler.UpdateEmbeddedKeypadInformation();
                            #region Update information for Option card(s)
                            var communicationHandler = new CommunicationDataHandler(_deviceBrick, _identificationParameterHandler);
                            result = result && communicationHandler.UpdateOptionBoardInformation();
                            result = result && communicationHandler.UpdateCommunicationData();
                            #endregion
                            #region Update device name
                            DeviceNameDataHandler deviceNameDataHandler = new DeviceNameDataHandler(_systemDeviceBrick);
                            result = result && deviceNameDataHandler.UpdateDeviceNameToModel();
                            #endregion
                            // The VGP and C1CT updates run only when the whole chain succeeded,
                            // and their own outcomes do not change the returned value.
                            if (result)
                            {
                                #region Update drive supported vgp value
                                UpdateVgpValue();
                                #endregion
                                #region Read and update C1CT
                                UInt16 c1CtIndex = Convert.ToUInt16(CommonUtilities.CompatibilityEnum.C1CT);
                                // The C1CT value is written only when the drive reports exactly
                                // this value at the C1CT index; any other value leaves both
                                // targets untouched.
                                if (driveCompatData != null && driveCompatData[c1CtIndex] == 26946)
                                {
                                    _identificationParameterHandler.UpdateParameter("Drive_C1CT", driveCompatData[c1CtIndex]);
                                    UpdateC1CtToModel(driveCompatData[c1CtIndex]);
                                }
                                #endregion
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                // An exception in the try block, including an index beyond the end of the
                // compatibility array, leaves result at whatever the chain had assigned so far, or
                // false if the chain had not started.
                return result;
            }

            private bool UpdateC1CtToModel(UInt16 c1CtValue)
            {
                bool updated = false;
                // Builds the path of the drive's parameter model within the kernel's domain; if
                // the provider does not hold that element, nothing is written and false is
                // returned.
                string paramModelPath = kernel?.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel";
                if (_systemDeviceBrick?.Kernel?.ElementsProvider != null && _systemDeviceBrick.Kernel.ElementsProvider.ContainsElement(paramModelPath))
                {
                    // A missing level anywhere in this chain, or an attribute that is not an
                    // IExtendedAttribute, gives null and skips the write.
                    var currentValueAttribute =_systemDeviceBrick.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(paramModelPath)?.GetModel("DeviceParameters")?.GetConfiguration("RAM")?.GetParameter("C1CT")?.GetAttribute("Value") as IExtendedAttribute;
                    if (currentValueAttribute != null)
                    {
                        currentValueAttribute?.ChangeFrom(this, c1CtValue, true);
                        updated = true;
                    }
                }
                return updated;
            }

            private bool UpdateVgpValue()
            {
                bool updated = false;
                // Reads the DowngradedCom flag from the system-device extra-data model; if that
                // model or attribute is missing, nothing is updated and false is returned.
                var downGradeComAttribute = kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(kernel.DomainId+ "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel")?.GetElement(DOWNGRADE_COM_ATTRIBUTE_PATH) as IAttribute;
                if (_identificationParameterHandler != null && downGradeComAttribute!=null)
                {
                    // The flag may have been set to true earlier in the same UpdateTopologyData
                    // call by UpdateDownGradeComAndMode.
                    updated = _identificationParameterHandler.UpdateVgpValue(downGradeComAttribute.AsBoolean());
                }
                return updated;
            }
			
			/// <summary>
			/// Returns false without updating when the identification handler is null. A new
			/// reference handler is created on each call and receives the same identification
			/// handler as the other steps.
			/// </summary>
			private bool UpdateReferenceAndCharacteristics()
            {
                var result = false;
                ReferenceDataHandler referenceDataHandler = new ReferenceDataHandler(_deviceBrick);
                if (_identificationParameterHandler != null)
                {
                    result = referenceDataHandler.UpdateReferenceAndCharacteristics(_identificationParameterHandler);
                }
                return result;
            }

            private void UpdateDownGradeComAndMode(UInt16[] driveCompatData)
            {
                // Starts at zero, so when the supported-VGP attribute is missing, any nonzero
                // drive value at index 7 triggers the downgrade.
                UInt16 highestVgp = 0;
                if (_deviceBrick != null)
                {
                    var supportedvgp = _deviceBrick.ParametersManager?.GetAttribute(SUPPORTED_VGP);
                    if (supportedvgp != null)
                    {
                        foreach (string value in supportedvgp.AsObject() as List<string>)
                        {
                            // A value that fails to parse sets Vgp to 0 and so never raises the
                            // maximum; for example, supported values "2", "x" and "5" give
                            // highestVgp 5.
                            UInt16.TryParse(value, out UInt16 Vgp);
                            if (Vgp > highestVgp)
                            {
                                highestVgp = Vgp;
                            }
                        }
                    }
                    // Compares the highest supported VGP found above with the drive's
                    // compatibility word at index 7; with highestVgp 5 and a drive value of 6,
                    // DowngradedCom is set to true and DowngradedMode to DRIVE_SUP.
                    if (highestVgp < driveCompatData[7])
                    {
                        var systemDeviceModel = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(_deviceBrick.Kernel.DomainId+ "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
                        if (systemDeviceModel != null)
                        {
                            // Either attribute may be missing and is then skipped without
                            // affecting the other. This method only sets the values and never
                            // resets them, so a drive whose word does not exceed highestVgp leaves
                            // the earlier values in place.
                            var upDowngradedAttribute = systemDeviceModel.GetElement(DOWNGRADE_COM_ATTRIBUTE_PATH) as IAttribute;
                            upDowngradedAttribute?.ChangeFrom(this, true, true);
                            var downgradedModeAttribute = systemDeviceModel.GetElement(DOWNGRADED_MODE_ATTRIBUTE_PATH) as IAttribute;
                            downgradedModeAttribute?.ChangeFromString(this, DRIVESUP_MODE, true);
                        }
                    }
                }
            }
        }
    }
}
