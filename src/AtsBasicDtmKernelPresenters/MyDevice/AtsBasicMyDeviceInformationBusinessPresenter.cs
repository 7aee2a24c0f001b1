/*
 * Builds the device-information grid rows for this drive. The base rows come first. Then the drive
 * reference is read from the parameter model through a ParametersManagerBrick taken from the
 * kernel's element provider. A Power_Control row is added unless that reference is in the
 * safety-board-not-supported list. An Embedded_Keypad row is added last, and its index is what
 * RowDisplayTerminal reports. When the REFERENCE_PATH control updates, its value goes into the
 * device row, and from the second such update on, the rows are initialized again first.
 */
using AtsBasicDtmConstants;
using CommonDtmPresenter.MyDevice.InformationTopology;
using CommonDtmShared.MyDevice;
using RENLAVO.SysDev.Architecture;
using GUILibraryInterfaces.UIPresenter;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Linq;

namespace AtsBasicDtmKernelPresenters.MyDevice
{
    public class AtsBasicMyDeviceInformationBusinessPresenter : MyDeviceInformationEmbeddedCommBusinessPresenter
    {
        private const int RowDevice = 0;
        protected readonly SystemDeviceBrick systemDevice;
        private const string driveIdentificationPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification";
        private const string ReferencePathName = "REFERENCE_PATH";
        private const string selectedDisplayedReference = "Drive_Reference";
        private ParametersManagerBrick parametersManagerBrick;
        private IParameter driveIdentificationInformation;
        /// <summary>
        /// Set to the row count just before the keypad row is added, so it is that row's index; for
        /// example, three base rows plus Power_Control give 4.
        /// </summary>
        private int embeddedKeypadRowIndex;
        /// <summary>
        /// Counts REFERENCE_PATH updates so that only the first one skips re-initialization.
        /// </summary>
        private int refreshCount;

        protected override int RowDisplayTerminal
        {
            get
            {
                return embeddedKeypadRowIndex;
            }
        }

        protected override void InitializeDeviceInformation()
        {
            base.InitializeDeviceInformation();

            parametersManagerBrick = kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>($"{kernel.DomainId}#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel");
            // The path walks the topology module to the current drive's identification parameter;
            // the result is cast to IParameter so its attributes can be read.
            driveIdentificationInformation = parametersManagerBrick.parameterManagerPort.GetElement(driveIdentificationPath) as IParameter;

            string driveReference = driveIdentificationInformation.GetAttribute(selectedDisplayedReference)?.AsString();

            // Drives whose reference is in this list get no Power_Control row, which shifts the
            // keypad row up by one.
            if (!AtsBasicDtmConstants.CommonConstants.safetyBoardNotSupportedReference.Contains(driveReference))
            {
                AddDeviceInformation(new DeviceInformationStructureModel()
                {
                    Material = Properties.Resources.Power_Control,
                    DataAlignment = DeviceInformationStructureModel.Alignment.LEFT,
                    CanBeHidden = true
                });
            }

            embeddedKeypadRowIndex = DeviceInformationStructureList.Count();

            AddDeviceInformation(new DeviceInformationStructureModel()
            {
                Material = Properties.Resources.Embedded_Keypad,
                DataAlignment = DeviceInformationStructureModel.Alignment.LEFT,
                CanBeHidden = true
            });
        }

        protected override void UpdateGridData(string controlId, string value)
        {
            base.UpdateGridData(controlId, value);
            try
            {
                if (controlId.Equals(ReferencePathName))
                {
                    refreshCount++;
                    // The first reference update only writes the value; later ones rebuild the
                    // rows before writing it.
                    if (refreshCount > 1)
                    {
                        InitializeDeviceInformation();
                    }

                    // Row 0 is the device row, so it always receives the newest reference text.
                    DeviceInformationStructureList[RowDevice].Reference = value;
                }
            }
            catch(Exception)
            {
            }
        }       
    }
}
