using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using AtvK2DtmConstants;

namespace ATVK2SystemServices.Topology
{
    /// <summary>
    /// ATV specific implementation of DD.SysDev.System.GetDevicesModulesToLoad.
    /// 1- Provide MDL name to be load per device
    /// 2- Provide pre synchronization steps
    /// </summary>
    public class AtvK2GetDeviceModuleToLoad : GetDevicesModulesToLoad
    {
        #region Constants

        /// <summary>
        /// value  -OLD ATV DTM
        /// </summary>
        private const string DriveV1Version = "0";

        /// <summary>
        /// value  -NEW ATV DTM
        /// </summary>
        private const string DriveV2Version = "1";

        /// <summary>
        /// device  name for the Drive ATV12 device
        /// </summary>
        private const string Drive = "Drive";

        /// <summary>
        /// Drive Identification parameter path.
        /// </summary>
        private const string PathTempIdentification = "MDL#Topology|CFG#System_Temp|CFG#{0}_Temp|PRM#{0}_Identification|";

        /// <summary>
        /// required MDL for the Drive ATV12 device 
        /// </summary>
        private const string DeviceModuleToLoadPath = "MDL#Topology|CFG#System_Temp|CFG#{0}_Temp|ATB#DeviceModuleToLoad";

        /// <summary>
        /// The drive firmware version
        /// </summary>
        private const string FirmwareVersionSelectedItemPath = "MDL#Topology|CFG#System_Temp|CFG#{0}_Temp|PRM#{0}_Identification|ATB#{0}_VGP";

        /// <summary>
        /// The string.
        /// </summary>
        private const string OptionBoardId = "OB{0}";

        /// <summary>
        /// required MDL for options cards such as EtherNet/IP, BACNet/IP ..
        /// </summary>
        private const string DeviceModuleToLoad = "MDL#Topology|CFG#System_Temp|CFG#{0}_Temp|CFG#{1}_Temp|ATB#DeviceModuleToLoad";

        // Option board slot
        /// <summary>
        /// The option board slot is 1 because we have only one Option board
        /// </summary>
        private const string OptionBoardSlotId = "1";

        /// <summary>
        /// The option board card type attb path
        /// </summary>
        private const string OptionBoardCardTypeAttbPath = "MDL#Topology|CFG#System_Temp|CFG#{0}_Temp|CFG#{1}_Temp|PRM#{1}_Identification|ATB#{1}_CardType";

        /// <summary>
        /// The MLFA ATTRIBUTE PATH
        /// </summary>
        private const string Mlfa11AttributePath = "MDL#Topology|CFG#System_Temp|CFG#{0}_Temp|PRM#{0}_Identification|ATB#{0}_MLFA1";

        /// <summary>
        /// The services device name
        /// </summary>
        private const string Services = "Services";

        /// <summary>
        /// Services Module
        /// </summary>
        private const string ServiceModule = "ATVK2Dtm.ServiceModule";

        /// <summary>
        /// The drive standard mode present
        /// </summary>
        private const string Drive_StandardMode = "YES";

        /// <summary>
        /// The drive service module loaded att path
        /// </summary>
        private const string ServiceModuleLoaded_AttbPath = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#{0}_Temp|PRM#{0}_Identification|ATB#{0}_ServiceModuleLoaded";

        /// <summary>
        /// The switch mode path
        /// </summary>
        private const string SwitchMode = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#SwitchMode";

        /// <summary>
        /// The is standard mode path
        /// </summary>
        private const string IsStandardModePath = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_IsStandardMode";

        /// <summary>
        /// Export Mode
        /// </summary>
        private const string ExportMode = "NO";

        #endregion Constants

        #region C'Tor

        /// <summary>
        /// Initializes a new instance of the <see cref="AtvK2GetDeviceModuleToLoad"/> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public AtvK2GetDeviceModuleToLoad(IDeviceBrick serviceOwner) : base(serviceOwner)
        {
        }

        #endregion C'Tor
               
        #region Service method

        /// <summary>
        /// Define Service specific behavior, overkloaded here to register topology data
        /// </summary>
        protected override void RegisterTopologyData()
        {
            // Order matters: modules are registered before BeforeExecute sets the attributes their
            // conditions read. Any exception is swallowed, so later registrations are skipped
            // silently.
            try
            {
                RegisterDriveTopologyData();

                RegisterOptionBoardTopologyData();

                RegisterServicesTopologyData();

                BeforeExecute();
            }
            catch (System.Exception ex)
            {

            }
        }

        private void RegisterDriveTopologyData()
        {
            // Both drive variants share one target attribute; only the firmware version condition
            // tells them apart.
            string driveMdlPath = string.Format(CultureInfo.InvariantCulture, DeviceModuleToLoadPath, Drive);

            // Drive.V1 is chosen when the firmware version attribute is "0", Drive.V2 when it is
            // "1".
            topologyModulesList.Add(new TopologyModule(Drive + ".V1", driveMdlPath, new TopologyConfiguration(DriveV1())));
            topologyModulesList.Add(new TopologyModule(Drive + ".V2", driveMdlPath, new TopologyConfiguration(DriveV2())));
        }

        private IEnumerable DriveV1()
        {
            return DriveVxx(new List<string> { DriveV1Version });
        }

        private IEnumerable DriveV2()
        {
            return DriveVxx(new List<string> { DriveV2Version });
        }

        /// <summary>
        /// Builds one condition: the drive firmware version attribute must take one of the given
        /// values.
        /// </summary>
        private IEnumerable DriveVxx(IEnumerable<string> driveVgp)
        {
            var paramsList = new List<TopologyParameter>();
            // With Drive, this gives "...CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_VGP".
            string driveFirmwareVersionAttbPath = string.Format(FirmwareVersionSelectedItemPath, Drive);
            paramsList.Add(new TopologyParameter(driveFirmwareVersionAttbPath, driveVgp));

            return paramsList;
        }

        private void RegisterOptionBoardTopologyData()
        {
            // Gives "OB1", the only option board slot.
            string optionBoardPath = string.Format(CultureInfo.InvariantCulture, OptionBoardId, 1);

            // For example
            // "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#OB1_Temp|ATB#DeviceModuleToLoad".
            string mdlForOptionBoardPath = string.Format(CultureInfo.InvariantCulture, DeviceModuleToLoad, Drive, optionBoardPath);

            // Each option board module is selected by the card type read from the slot; "0" maps
            // to no card. The card type values must match the ones the drive reports.
            topologyModulesList.Add(new TopologyModule("ATVK2Dtm.OB.None", mdlForOptionBoardPath, new TopologyConfiguration(OptionBoard(OptionBoardSlotId, "0"))));

            topologyModulesList.Add(new TopologyModule("ATVK2Dtm.OB.EtherNet", mdlForOptionBoardPath, new TopologyConfiguration(OptionBoard(OptionBoardSlotId, "135"))));

            topologyModulesList.Add(new TopologyModule("ATVK2Dtm.OB.BACNetIP", mdlForOptionBoardPath, new TopologyConfiguration(OptionBoard(OptionBoardSlotId, "145"))));

            topologyModulesList.Add(new TopologyModule("ATVK2Dtm.OB.Profinet", mdlForOptionBoardPath, new TopologyConfiguration(OptionBoard(OptionBoardSlotId, "40"))));

            topologyModulesList.Add(new TopologyModule("ATVK2Dtm.OB.OutputRelay", mdlForOptionBoardPath, new TopologyConfiguration(OptionBoard(OptionBoardSlotId, "134"))));
            topologyModulesList.Add(new TopologyModule("ATVK2Dtm.OB.DigitalAnalogicIO", mdlForOptionBoardPath, new TopologyConfiguration(OptionBoard(OptionBoardSlotId, "133"))));
        }

        /// <summary>
        /// Builds the conditions for one option board module: a card type match, plus an MLFA1
        /// match when mlfa1 is given. No caller here passes mlfa1, so only the card type condition
        /// is used.
        /// </summary>
        private IEnumerable OptionBoard(string slotId, string cardTypeId, string mlfa1 = null)
        {
            var cardTypes = new List<string> { cardTypeId };
            var paramsList = new List<TopologyParameter>();


            // Parameters and value pairs for card Type. Used in conditions for various device modules.
            string optionBoard = string.Format(CultureInfo.InvariantCulture, OptionBoardId, slotId);
            // With slot "1", this gives
            // "...CFG#Drive_Temp|CFG#OB1_Temp|PRM#OB1_Identification|ATB#OB1_CardType".
            string optionBoardCardTypeAttbPath = string.Format(CultureInfo.InvariantCulture, OptionBoardCardTypeAttbPath, Drive, optionBoard);
            paramsList.Add(new TopologyParameter(optionBoardCardTypeAttbPath, cardTypes));
            if (!string.IsNullOrEmpty(mlfa1))
            {
                string mlfa1AttriburePath = string.Format(CultureInfo.InvariantCulture, Mlfa11AttributePath, Drive);
                paramsList.Add(new TopologyParameter(mlfa1AttriburePath, new List<string> { mlfa1 }));
            }
            return paramsList;
        }

        private void RegisterServicesTopologyData()
        {

            // Formatting with no arguments returns "Services" unchanged.
            string servicesPath = string.Format(CultureInfo.InvariantCulture, Services);
            string serviceMdlAttbPath = string.Format(CultureInfo.InvariantCulture, DeviceModuleToLoad, Drive, servicesPath);

            // The service module loads when the ServiceModuleLoaded attribute equals "YES", and
            // BeforeExecute sets it to "YES".
            topologyModulesList.Add(new TopologyModule(ServiceModule, serviceMdlAttbPath, new TopologyConfiguration(DriveServiceModule())));
        }

        private IEnumerable DriveServiceModule()
        {
            return DriveService(new List<string> { Drive_StandardMode });
        }

        private IEnumerable DriveService(List<string> nameList)
        {
            var paramsList = new List<TopologyParameter>();
            // With Services, this gives
            // "...CFG#Drive_Temp|CFG#Services_Temp|PRM#Services_Identification|ATB#Services_ServiceModuleLoaded".
            string serviceModuleLoadedAttbPath = string.Format(ServiceModuleLoaded_AttbPath, Services);
            paramsList.Add(new TopologyParameter(serviceModuleLoadedAttbPath, nameList));
            return paramsList;
        }
        /// <summary>
        /// Performs additional actions before executing the service.
        /// </summary>
        /// <returns> TRUE or False whether operation succeeded or not</returns>
        public override bool BeforeExecute()
        {
            try
            {
                if (systemDevice != null)
                {
                    var driveMode = systemDevice.ExtraDataParametersManager.GetAttribute(SwitchMode);
                    var isStandardModeAttribute = systemDevice.ParametersManager.GetAttribute(IsStandardModePath);
                    // The literal path is the same one DriveService builds from
                    // ServiceModuleLoaded_AttbPath; the two must stay in step.
                    var serviceModuleLoadedParameter = systemDevice.ParametersManager.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#Services_Temp|PRM#Services_Identification|ATB#Services_ServiceModuleLoaded");
                    // This forces the service module condition true, so the service module is
                    // always selected.
                    serviceModuleLoadedParameter?.ChangeFrom(this, Drive_StandardMode, true);
                    // The standard mode flag is written only while it is still empty, so an
                    // existing value is kept.
                    if (driveMode != null && isStandardModeAttribute != null && isStandardModeAttribute.AsString() == string.Empty)
                    {
                        // Both branches write "NO", so the switch mode value does not change the
                        // result.
                        if (driveMode.AsString() == "EXPERT_ONLY")
                        {
                            isStandardModeAttribute.ChangeFrom(this, ExportMode, true);
                        }
                        else
                        {
                            isStandardModeAttribute.ChangeFrom(this, ExportMode, true);
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
            }
            // The base step runs even after an exception in the block above.
            return base.BeforeExecute();
        }

        #endregion
    }
}
