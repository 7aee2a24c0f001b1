/*
 * Checks whether a backup image's compatibility data fits the target device before a restore. The
 * base validator calls CompareTheCompatibilityData with the parsed file data. That method picks
 * reference data from the drive or from the model, requires the topology entries to match, and
 * then checks the entry at index 7. In the forward-compatibility mode, that last check reads the
 * current value from the drive through the protocols manager. Mismatches either reject the file
 * with an error message or ask the user whether to go on.
 */
using ArchitectureLayer.Architecture;
using CommonDtmShared.Common;
using CommonDtmServices.BackupImageFileValidator;
using System;
using RENLAVO.FM;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
namespace AtsBasicSystemServices.BackupImageFileValidator
{
    public class AtsBasicBackupImageFileValidator : CommonDtmServices.BackupImageFileValidator.BackupImageFileValidator
    {
        /// <summary>
        /// Created only when the owner's device brick is a SystemDeviceBrick; otherwise it stays
        /// null.
        /// </summary>
        private readonly CompatibilityDataHandler _compatibilityDataHandler;
        public AtsBasicBackupImageFileValidator(IArchitectureElement serviceOwner) : base(serviceOwner)
        {
            SystemDeviceBrick systemDeviceBrick = DeviceBrickObject as SystemDeviceBrick;

            if (systemDeviceBrick != null)
            {
                _compatibilityDataHandler = new CompatibilityDataHandler(DeviceBrickObject, systemDeviceBrick);
            }
        }
        protected override bool CompareTheCompatibilityData(ushort[] parsedData)
        {
            bool ret = true;

            try
            {
                // CompareWithDeviceData selects the reference source: a read from the drive when
                // true, the model otherwise. Any exception raised while reading or indexing these
                // arrays is caught below and makes the result false.
                ushort[] compatibilityDataFromModel = CompareWithDeviceData ? _compatibilityDataHandler?.ReadCompatibilityDataFromDrive()
                                                                    : _compatibilityDataHandler?.ReadCompatibilityDataFromModel();
                if (TopologyMatched(compatibilityDataFromModel, parsedData))
                {
                    const ushort vgpIndex = 7;
                    // Reached only after every topology entry matched. A failed check here does
                    // not reject the file outright: the user is asked, and only an answer other
                    // than Yes rejects it.
                    if (!ValidateVGP(compatibilityDataFromModel[vgpIndex], parsedData[vgpIndex]))
                    {
                        if (SetMessage(Properties.Resource.BkiFirmwareChangedMessage, Properties.Resource.BkiRestoreConfigurationTitle, MsgStyle.YesNo, MsgIco.Question)
                            != MsgBt.Yes)
                        {
                            ret = false;
                        }
                    }
                }
                else
                {
                    ret = false;
                    // The message's button result is not read; a topology mismatch always returns
                    // false.
                    base.SetMessage(Properties.Resource.BkiIncorrectTopologyMessage, Properties.Resource.BkiRestoreConfigurationTitle, MsgStyle.AbortRetryIgnore, MsgIco.Error);
                }
            }
            catch (Exception)
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Plain equality of the two values, shared by the topology loop and the
        /// non-forward-compatible check in ValidateVGP.
        /// </summary>
        private bool ValidateTopologyIdentifier(ushort modelData, ushort parsedData)
        {
            bool compatible = false;
            if (modelData == parsedData)
            {
                compatible = true;
            }
            return compatible;
        }

        private bool TopologyMatched(ushort[] modelData, ushort[] parsedData)
        {
            bool compatible = false;
            // Entries are compared in this order, and the loop stops at the first mismatch. For
            // example, if index 12 differs, indexes 14, 13 and 9 are never read. Both arrays need
            // at least 15 elements.
            ushort[] toplogyIndexes = { 11, 12, 14, 13, 9 };

            foreach (ushort topologyIndex in toplogyIndexes)
            {
                compatible = ValidateTopologyIdentifier(modelData[topologyIndex], parsedData[topologyIndex]);
                if (!compatible)
                {
                    break;
                }
            }
            return compatible;
        }

        /// <summary>
        /// Returns false when there is no device brick. When the ForwardCompatibility attribute is
        /// false, it requires the model or drive value to equal the file's value. When the
        /// attribute is true, it compares the file's value with a fresh drive read of parameter
        /// 3050.
        /// </summary>
        private bool ValidateVGP(ushort modelVgp, ushort fileVgp)
        {
            bool compatible = false;
            const int maxIndex = 1;
            const int successIndex = 0;
            if (DeviceBrickObject != null)
            {

                ParametersManager.Valorizations.Attributes.IAttribute allowwForwardCompAttribute =
                    DeviceBrickObject.Kernel.ElementsProvider
                    .GetElement<ParametersManager.Architecture.ParametersManagerBrick>(DeviceBrickObject.Kernel.DomainId + @"#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel")
                    ?.GetElement(@"MDL#Environment|CFG#DeviceStates|PRM#ForwardCompatibility|ATB#value") as ParametersManager.Valorizations.Attributes.IAttribute;

                if (allowwForwardCompAttribute.AsBoolean() == false)
                {
                    compatible = ValidateTopologyIdentifier(modelVgp, fileVgp);
                }
                else
                {
                    object[] psArguments = { (ushort)3050 };
                    object[] psOwnResults = DeviceBrickObject.protocolsManager.ExecuteCommunicationService("ReadParamsNonCons", psArguments);

                    DriveTransportServices.DriveTransportTypes.ReadParamResult[] ciaParamResultArray;
                    // The service reply is expected as [success flag, result array]. The constant
                    // names index those two slots. Any other shape, or a false flag, leaves
                    // compatible false.
                    if (psOwnResults != null && psOwnResults.Length > maxIndex
                        && psOwnResults[successIndex] is bool
                        && (bool)psOwnResults[successIndex]
                        && psOwnResults[maxIndex] is DriveTransportServices.DriveTransportTypes.ReadParamResult[])
                    {
                        ciaParamResultArray = (DriveTransportServices.DriveTransportTypes.ReadParamResult[])psOwnResults[maxIndex];
                        if (ciaParamResultArray != null)
                        {
                            // Index 0 here takes the first read result, not the success flag.
                            DriveTransportServices.DriveTransportTypes.ReadParamResult currentDriveData = ciaParamResultArray[successIndex];
                            uint driveVgp = currentDriveData.value;
                            // The uint is truncated to its low 16 bits before comparing. For
                            // example, 0x00010002 becomes 2 and would match a file value of 2.
                            if ((ushort)driveVgp == fileVgp)
                            {
                                compatible = true;
                            }
                        }
                    }
                }
            }
            return compatible;
        }
    }
}
