/*
 * Adds a display-terminal row and a slot "A" row to the device structure table. It sets the row
 * positions for those rows, and gives the parameter paths the base presenter uses to read option
 * board 1's serial number, checksum and firmware version.
 */
using CommonDtmPresenter.MyDevice.InformationTopology;
using CommonDtmShared.MyDevice;
using ATS48PlusDtmKernelPresenters.Properties;

namespace ATS48PlusDtmKernelPresenters.InformationTopologyPanel
{
    public class MyDeviceStructureTableBusinessPresenter : MyDeviceInformationOptionBoardBusinessPresenter
    {
        #region Override methods
        /// <summary>
        /// These row numbers must match where InitializeDeviceInformation places its two added rows
        /// after the base rows.
        /// </summary>
        protected override int RowDisplayTerminal
        {
            get { return 3; }
        }

        protected override int RowOb1
        {
            get { return 4; }
        }

        /// <summary>
        /// The path starts with a {0} placeholder, so it must be passed through a format call
        /// before it can be used as an element id.
        /// </summary>
        protected override string Ob1SerialNumberSelectedItemPath
        {
            get
            {
                return "{0}#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel"
                       + "|MDL#Topology|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Option Board 1 Info.SerialNumber";
            }
        }

        protected override string Ob1CheckSumSelectedItemPath
        {
            get
            {
                return "{0}#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel"
                       + "|MDL#Topology|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Option Board 1 Info.Checksum";
            }
        }

        protected override string Ob1FirmwareVersionSelectedItemPath
        {
            get
            {
                return "{0}#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel"
                       + "|MDL#Topology|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Option Board 1 Info.Version";
            }
        }

        /// <summary>
        /// The base rows are created first. The display terminal row is then added before the slot
        /// "A" row, which gives the order that RowDisplayTerminal (3) and RowOb1 (4) point to.
        /// </summary>
        protected override void InitializeDeviceInformation()
        {
            base.InitializeDeviceInformation();

            AddDeviceInformation(new DeviceInformationStructureModel { Material = Resources.DisplayTerminal });
            AddDeviceInformation(new DeviceInformationStructureModel { Slot = "A" });
        }
        #endregion
    }
}
