/*
 * Checks a backup image's compatibility data against reference data read either from the connected
 * drive or from the model. The override first requires seven topology words to match exactly. It
 * then checks the word at index 7, either against the reference data or against a value read live
 * from the drive, depending on a forward-compatibility attribute. A topology mismatch rejects the
 * file with a warning. A failed index-7 check asks the user whether to continue. Any exception
 * during these steps also rejects the file.
 */
using System.Collections.Generic;
using System.Linq;
using ArchitectureLayer.Architecture;
using ATVK2SystemServices.Properties;
using ATVK2SystemServices.ServiceHelper;
using CommonDtmServices.BackupImageFileValidator;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace ATVK2SystemServices.BackupImageFileValidator
{
    public class K2BackupImageFileValidator : CommonDtmServices.BackupImageFileValidator.BackupImageFileValidator
    {
        /// <summary>
        /// Stays null unless the device brick is a SystemDeviceBrick; a null handler later leads to
        /// null reference data and so to a rejected file.
        /// </summary>
        private readonly CompatibilityDataHandler _compatibilityDataHandler;

        public K2BackupImageFileValidator(IArchitectureElement serviceOwner) : base(serviceOwner)
        {
            if (DeviceBrickObject is SystemDeviceBrick systemDeviceBrick)
            {
                _compatibilityDataHandler = new CompatibilityDataHandler(DeviceBrickObject, systemDeviceBrick);
            }
        }

        /// <summary>
        /// Returns false on a topology mismatch, on anything but Yes at the index-7 prompt, or on
        /// any exception, for example parsed data shorter than 17 words.
        /// </summary>
        protected override bool CompareTheCompatibilityData(ushort[] parsedData)
        {
            var retVal = true;
            try
            {
                // Reference data comes from the drive when CompareWithDeviceData is set, otherwise
                // from the model.
                var modelDdata = CompareWithDeviceData
                    ? _compatibilityDataHandler?.ReadCompatibilityDataFromDrive()
                    : _compatibilityDataHandler?.ReadCompatibilityDataFromModel();

                if (TopologyMatched(modelDdata, parsedData))
                {
                    /* The Virtual product code */
                    const ushort vgp = 7;
                    if (!ValidateVGP(modelDdata[(int)vgp], parsedData[(int)vgp]))
                    {
                        // Only a Yes answer keeps the result true; No and Cancel both reject the
                        // file.
                        if (SetMessage(Resources.BkiFirmwareChangedMessage, Resources.BkiRestoreConfigurationTitle,
                                MsgStyle.YES_NO_CANCEL, MsgIco.WARNING) != MsgBt.BTYES)
                            retVal = false;
                    }
                }
                else
                {
                    retVal = false;
                    SetMessage(Resources.BkiIncorrectTopologyMessage, Resources.BkiRestoreConfigurationTitle, MsgStyle.OK,
                        MsgIco.WARNING);
                }
            }
            catch (System.Exception)
            {
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// With forward compatibility on, the file value must equal the reference value. Otherwise
        /// modelVgp is ignored and the file value is compared with a parameter read directly from
        /// the drive.
        /// </summary>
        private bool ValidateVGP(ushort modelVgp, ushort fileVgp)
        {
            var retVal = false;

            if (DeviceBrickObject != null)
            {
                if ((((IArchitectureElement)DeviceBrickObject).Kernel.ElementsProvider.GetElement<ParametersManagerBrick>($"{((IArchitectureElement)DeviceBrickObject).Kernel.DomainId}#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel")?.GetElement("MDL#Environment|CFG#DeviceStates|PRM#ForwardCompatibility|ATB#value") as IAttribute).AsBoolean())
                {
                    retVal = ValidateTopologyIdentifier(modelVgp, fileVgp);
                }
                else
                {
                    const int commandResultIndex = 1, parameterValueCurrentIndex = 0;
                    // Asks the drive for the single parameter at address 3050.
                    var parameters = new object[] {(ushort)3050};
                    var valuesRead = DeviceBrickObject.protocolsManager.ExecuteCommunicationService("ReadParamsNonCons", parameters);
                    // The reply holds a bool status at index 0 and a ReadParamResult array at
                    // index 1; a shorter or null reply leaves the result false.
                    if (valuesRead != null && valuesRead.Length > commandResultIndex)
                    {
                        if (valuesRead[parameterValueCurrentIndex] is bool statusResult && statusResult)
                        {
                            if (valuesRead[commandResultIndex] is ReadParamResult[] readParamsResult)
                            {
                                var readResult = readParamsResult[parameterValueCurrentIndex];
                                var readValue = readResult.value;
                                // The unboxing cast throws if the value is not a boxed ushort; the
                                // caller's catch turns that into a rejection.
                                if ((ushort) readValue == fileVgp)
                                    retVal = true;
                            }
                        }
                    }
                }
            }

            return retVal;
        }


        private bool ValidateTopologyIdentifier(ushort modelData, ushort parsedData)
        {
            var status = false;

            if (modelData == parsedData)
            {
                status = true;
            }

            return status;
        }

        /// <summary>
        /// Requires the words at indices 9 and 11 through 16 to be equal in both arrays.
        /// </summary>
        private bool TopologyMatched(ushort[] modelData, ushort[] parsedData)
        {
            var validationResult = false;
            var topologyValidatorParameters = new List<ushort>
            {
                11,
                12,
                15,
                16,
                14,
                13,
                9
            };

            // All stops at the first mismatch; for example, a difference at index 11 returns false
            // without checking the other indices.
            validationResult = topologyValidatorParameters.All(validatorParameter => ValidateTopologyIdentifier(modelData[validatorParameter], parsedData[validatorParameter]));

            return validationResult;
        }
    }
}
