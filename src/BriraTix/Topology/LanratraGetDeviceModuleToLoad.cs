/*
 * Builds the list of topology modules that the base GetDevicesModulesToLoad class works with for a
 * drive device. Each entry pairs a module name with the DeviceModuleToLoad attribute path it
 * belongs to, and with a TopologyConfiguration made of attribute paths and the value lists that
 * entry stands for. RegisterTopologyData drives the whole build. It calls one registration method
 * per group: drive and shadow firmware, three option board slots, the MCE family, services, AFE,
 * BU and three APM SE sub-modules. Each of these appends to the inherited topologyModulesList.
 * Small builder methods format the path templates with "Drive" or a sub-module name and wrap the
 * values in TopologyParameter lists. BeforeExecute runs last; it fills the service-module and
 * standard-mode attributes on the attached device, then defers to the base class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;




namespace BriraTix.Topology
{

    /// <summary>
    /// Derives from GetDevicesModulesToLoad and declares only constants of its own. It appends
    /// entries to the inherited topologyModulesList and reads the inherited systemDevice in
    /// BeforeExecute.
    /// </summary>
    public class LanratraGetDeviceModuleToLoad : GetDevicesModulesToLoad
    {
        #region Constructor

        /// <summary>
        /// Only forwards the owning device brick to the base class; nothing is registered in the
        /// constructor itself.
        /// </summary>
        public LanratraGetDeviceModuleToLoad(IDeviceBrick serviceOwner) : base(serviceOwner)
        {

        }

        #endregion




        #region Firmware version 

        /// <summary>
        /// Firmware version 0
        /// </summary>
        private const string Drive_V10_VERSION = "0";

        /// <summary>
        /// Firmware version 1
        /// </summary>
        private const string Drive_V20_VERSION = "1";

        /// <summary>
        /// Firmware version 2
        /// </summary>
        private const string Drive_V30_VERSION = "2";

        /// <summary>
        /// Firmware version 3
        /// </summary>
        private const string Drive_V40_VERSION = "3";

        /// <summary>
        /// Firmware version 5
        /// </summary>
        private const string Drive_V60_VERSION = "5";

        /// <summary>
        /// Firmware version 6
        /// </summary>
        private const string Drive_V70_VERSION = "6";

        /// <summary>
        /// Firmware version 7
        /// </summary>
        private const string Drive_V80_VERSION = "7";

        /// <summary>
        /// Firmware version 8
        /// </summary>
        private const string Drive_V90_VERSION = "8";

        /// <summary>
        /// Firmware version 9
        /// </summary>
        private const string Drive_V100_VERSION = "9";

        /// <summary>
        /// Firmware version 10
        /// </summary>
        private const string Drive_V110_VERSION = "10";

        /// <summary>
        /// Firmware version 11
        /// </summary>
        private const string Drive_V120_VERSION = "11";

        /// <summary>
        /// Firmware version 12
        /// </summary>
        private const string Drive_V130_VERSION = "12";

        /// <summary>
        /// Firmware version 13
        /// </summary>
        private const string Drive_V140_VERSION = "13";

        /// <summary>
        /// Firmware version 14 
        /// </summary>
        private const string Drive_V150_VERSION = "14";

        /// <summary>
        /// Firmware version 15
        /// </summary>
        private const string Drive_V160_VERSION = "15";

        /// <summary>
        /// Firmware version 16
        /// </summary>
        private const string Drive_V170_VERSION = "16";

       
        /// <summary>
        /// Firmware version 17
        /// </summary>
        private const string Drive_V180_VERSION = "17";

        /// <summary>
        /// Firmware version 18
        /// </summary>
        private const string Drive_V190_VERSION = "18";

        /// <summary>
        /// Firmware version 19
        /// </summary>
        private const string Drive_V200_VERSION = "19";

        /// <summary>
        /// Firmware version 20
        /// </summary>
        private const string Drive_V210_VERSION = "20";

        /// <summary>
        /// Firmware version 21
        /// </summary>
        private const string Drive_V220_VERSION = "21";

        /// <summary>
        /// Firmware version 22
        /// </summary>
        private const string Drive_V230_VERSION = "22";

        /// <summary>
        /// Firmware version 23
        /// </summary>
        private const string Drive_V240_VERSION = "23";

        /// <summary>
        /// Firmware version 25
        /// </summary>
        private const string Drive_V250_VERSION = "25";

        /// <summary>
        /// Firmware version 26
        /// </summary>
        private const string Drive_V260_VERSION = "26";

        /// <summary>
        /// FirmwarePath
        /// </summary>
        private const string FirmwareVersionSelectedItemPath = "MDL#Topology|CFG#System_Temp|CFG#{0}_Temp|PRM#{0}_Identification|ATB#{0}_VGP";
        #endregion

        #region Identification paths

        /// <summary>
        /// Identification path of a device
        /// </summary>
        private const string PathTmpIdentification = "MDL#Topology|CFG#System_Temp|CFG#{0}_Temp|PRM#{0}_Identification|";

        /// <summary>
        /// Identification path of a drive sub-module
        /// </summary>
        private const string PathTmpObIdentification = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#{0}_Temp|PRM#{0}_Identification|";

        /// <summary>
        /// Standard mode path
        /// </summary>
        private const string StandardModePath = "MDL#Topology|CFG#System_Temp|CFG#{0}_Temp|PRM#{0}_Identification|ATB#{0}_IsStandardMode";

        /// <summary>
        /// CAL policy supported path
        /// </summary>
        private const string CAL_POLICY_SUPPORTED_PATH = "MDL#Topology|CFG#System_Temp|CFG#{0}_Temp|PRM#{0}_Identification|ATB#{0}_IsCALPolicySupported";

        /// <summary>
        /// Module name path
        /// </summary>
        private const string NameSelectedItemPath = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#{0}_Temp|PRM#{0}_Identification|ATB#{0}_Name";

        #endregion

        #region Firmware Family
        /// <summary>
        /// MCE Compact Drive
        /// </summary>
        private const string MceCpName = "MCE Compact Drive";

        /// <summary>
        /// MCE Low Harmonic Drive
        /// </summary>
        private const string MceLhName = "MCE Low harmonic drive";

        /// <summary>
        /// MCE MultiDrive
        /// </summary>
        private const string MceMdName = "MCE Multi Drive";

        /// <summary>
        /// FloorStanding Drive
        /// </summary>
        private const string FspName = "Floor Standing Drive";

     

        #endregion

        #region ApM Firmware Family
        /// <summary>
        /// ApM Standard Module
        /// </summary>
        private const string ApmName = "APM Standard Module";



        /// <summary>
        /// ApM LH Module
        /// </summary>
        private const string ApmLowHarmonic = "APM Low Harmonic";
        #endregion

        #region L Standard Module

        /// <summary>
        /// LSTD Module
        /// </summary>
        private const string ApmLSTD = "APM Liquid";



 
        #endregion

        #region Capabilities

        /// <summary>
        /// NSF
        /// </summary>
        private const string DriveLanratra = "Drive";

        /// <summary>
        /// NSF
        /// </summary>
        private const string DriveLanratraIsStandardMode = "NO";

        /// <summary>
        /// NSF
        /// </summary>
        private const string DriveLanratraStandardMode = "YES";

        /// <summary>
        /// NSF
        /// </summary>
        private const string ExpertMode = "NO";
        /// <summary>
        /// DriveNera_Family_Path
        /// </summary>
        private const string DriveFamilySelectedItemPath = "MDL#Topology|CFG#System_Temp|CFG#{0}_Temp|PRM#{0}_Identification|ATB#{0}_Family";

        /// <summary>
        /// AFE path
        /// </summary>
        private const string AfeSelectedItemPath = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#{0}_Temp|PRM#{0}_Identification|ATB#{0}_AfeModuleLoaded";

        /// <summary>
        /// BU path
        /// </summary>
        private const string BuSelectedItemPath = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#{0}_Temp|PRM#{0}_Identification|ATB#{0}_BUModuleLoaded";

        /// <summary>
        /// APMSE Module
        /// </summary>
        private const string ApmSeSelectedItemPath = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#{0}_Temp|PRM#{0}_Identification|ATB#{0}_APMSEModuleLoaded";
        /// <summary>
        /// APMSE LH Module
        /// </summary>
        private const string ApmSeLhSelectedItemPath = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#{0}_Temp|PRM#{0}_Identification|ATB#{0}_APMSE_LH_ModuleLoaded";
        /// <summary>
        /// APMLSE MODULE 
        /// </summary>
        private const string ApmSeLcSelectedItemPath = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#{0}_Temp|PRM#{0}_Identification|ATB#{0}_APMLSEModuleLoaded";
        #endregion

        #region Option Board

        /// <summary>
        /// Option board slot 1 identifier
        /// </summary>
        private const string OptionBoardSlot1Id = "1";

        /// <summary>
        /// Option board slot 2 identifier
        /// </summary>
        private const string OptionBoardSlot2Id = "2";

        /// <summary>
        /// Option board slot 3 identifier
        /// </summary>
        private const string OptionBoardSlot3Id = "3";

        /// <summary>
        /// Option board path identifier
        /// </summary>
        private const string OptionBoardPathId = "OB{0}";

        /// <summary>
        /// MCE path identifier
        /// </summary>
        private const string McePathId = "MCE";
        /// <summary>
        /// Drive path
        /// </summary>
        private const string DriveNeraPath = "MDL#Topology|CFG#System_Temp|CFG#{0}_Temp|ATB#DeviceModuleToLoad";

        /// <summary>
        /// Option board "ModuleToLoad" attribute path
        /// </summary>
        private const string OptionBoardModuleToLoadAttributePath = "MDL#Topology|CFG#System_Temp|CFG#{0}_Temp|CFG#{1}_Temp|ATB#DeviceModuleToLoad";

        /// <summary>
        /// Option board "CardType" attribute path
        /// </summary>
        private const string OptionBoardCardTypeAttributePath = "MDL#Topology|CFG#System_Temp|CFG#{0}_Temp|CFG#{1}_Temp|PRM#{1}_Identification|ATB#{1}_CardType";

        /// <summary>
        /// Option board "SupportedFromDriveFirmware" attribute path
        /// </summary>
        private const string OptionBoardSuppFromDriveFirmwareAttributePath = "MDL#Topology|CFG#System_Temp|CFG#{0}_Temp|CFG#{1}_Temp|PRM#{1}_Identification|ATB#{1}_SupportedFromDriveFirmware";
        #endregion

        #region Service ATB SUPPORT LIST
        /// <summary>
        /// Service module loaded attribute path
        /// </summary>
        private const string ServiceSelectedItemPath = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#{0}_Temp|PRM#{0}_Identification|ATB#{0}_ServiceModuleLoaded";

        #endregion

        #region Switch mode

        /// <summary>
        /// SWITCHMODE
        /// </summary>
        private const string SwitchMode = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#SwitchMode";
        /// <summary>
        /// ISSTANDARDMODE
        /// </summary>
        private const string IsStandardModePath = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_IsStandardMode";
        #endregion


        #region C1CT
        /// <summary>
        /// Formatted with DriveLanratra this becomes
        /// MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_C1CT.
        /// DriveVxx puts each firmware entry's C1CT value under it: "68" for every Drive entry and
        /// ShadowC1CT for every shadow entry.
        /// </summary>
        private const string C1CT_Path = "MDL#Topology|CFG#System_Temp|CFG#{0}_Temp|PRM#{0}_Identification|ATB#{0}_C1CT";
        #endregion

        #region Register topology data

        /// <summary>
        /// Registers all topology data
        /// </summary>
        protected override void RegisterTopologyData()
        {
            // Drive and shadow firmware entries go in first, all keyed to the single drive-level
            // DeviceModuleToLoad path. The later calls add sub-module entries under their own
            // paths, so topologyModulesList ends up holding one contiguous block per group, in the
            // order of these calls.
            RegisterDriveTopologyData();
            // Slots "1" and "2" receive the same card list, each under its own OB1 or OB2 path.
            // The list therefore holds every one of those module names twice, with different
            // paths.
            RegisterOptionBoardTopologyData(OptionBoardSlot1Id);
            RegisterOptionBoardTopologyData(OptionBoardSlot2Id);
            // Slot "3" is the only id that takes the else branch of
            // RegisterOptionBoardTopologyData, so it gets just the None entry and three safety
            // cards.
            RegisterOptionBoardTopologyData(OptionBoardSlot3Id);
            // Adds the seven MCE-family entries, all under the MCE_Temp DeviceModuleToLoad path,
            // each carrying one MCE_Name value.
            RegisterMCETopologyData();
            // From here on, each sub-module entry carries a single value "YES" on its own
            // ...ModuleLoaded attribute, under a sub-path that must match the one its builder
            // method formats.
            RegisterServicemoduleData();
            RegisterAfeModuleData();
            RegisterBuModuleData();
            // Adds three entries, one each for APMSEModule, APMSE_LH_Module and APMLSEModule, each
            // with its own DeviceModuleToLoad path.
            RegisterApmSeModulesData();

            // Called only after every registration call above, so by the time base.BeforeExecute
            // runs, topologyModulesList already holds all entries. Along the way it writes the
            // service-module and standard-mode attributes of the attached device, if there is one.
            BeforeExecute();
        }

        #region Drive topology

        /// <summary>
        /// Registers drive topology data
        /// </summary>
        private void RegisterDriveTopologyData()
        {
            // Gives MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|ATB#DeviceModuleToLoad. Every
            // Drive.* and LanratraDtm.Shadow.* entry below shares this one path. What separates
            // two of them is only the values their builder methods list: VGP, standard mode,
            // family, C1CT and CAL flag. For example, Drive.V10 and DriveNonCAL.V10 differ in
            // nothing but the CAL flag.
            string pathSelectedItem = string.Format(CultureInfo.InvariantCulture, DriveNeraPath, DriveLanratra);

            // "Drive.V1"
            topologyModulesList.Add(new TopologyModule("Drive.V1", pathSelectedItem, new TopologyConfiguration(DriveV1())));

            // "Drive.V2" 
            topologyModulesList.Add(new TopologyModule("Drive.V2", pathSelectedItem, new TopologyConfiguration(DriveV2())));

            // "Drive.V3" 
            topologyModulesList.Add(new TopologyModule("Drive.V3", pathSelectedItem, new TopologyConfiguration(DriveV3())));

            // "Drive.V4"
            topologyModulesList.Add(new TopologyModule("Drive.V4", pathSelectedItem, new TopologyConfiguration(DriveV4())));

            //Drive.V6
            topologyModulesList.Add(new TopologyModule("Drive.V6", pathSelectedItem, new TopologyConfiguration(DriveV6())));

            //Drive.V7
            topologyModulesList.Add(new TopologyModule("Drive.V7", pathSelectedItem, new TopologyConfiguration(DriveV7())));

            //Drive.V8
            topologyModulesList.Add(new TopologyModule("Drive.V8", pathSelectedItem, new TopologyConfiguration(DriveV8())));

            //Drive.V9
            topologyModulesList.Add(new TopologyModule("Drive.V9", pathSelectedItem, new TopologyConfiguration(DriveV9())));

            //Drive.V10
            topologyModulesList.Add(new TopologyModule("Drive.V10", pathSelectedItem, new TopologyConfiguration(DriveV10())));

            //DriveNonCAL.V10
            topologyModulesList.Add(new TopologyModule("DriveNonCAL.V10", pathSelectedItem, new TopologyConfiguration(DriveNonCALV10())));


            //Drive.V11
            topologyModulesList.Add(new TopologyModule("Drive.V11", pathSelectedItem, new TopologyConfiguration(DriveV11())));

            //Drive.V12
            topologyModulesList.Add(new TopologyModule("Drive.V12", pathSelectedItem, new TopologyConfiguration(DriveV12())));

            //Drive.V13
            topologyModulesList.Add(new TopologyModule("Drive.V13", pathSelectedItem, new TopologyConfiguration(DriveV13())));

            //Drive.V15
            topologyModulesList.Add(new TopologyModule("Drive.V15", pathSelectedItem, new TopologyConfiguration(DriveV15())));

            //Drive.V14
            topologyModulesList.Add(new TopologyModule("Drive.V14", pathSelectedItem, new TopologyConfiguration(DriveV14())));
            //=======================Shadow============

            //LanratraDtm.Shadow.V1
            topologyModulesList.Add(new TopologyModule("LanratraDtm.Shadow.V1", pathSelectedItem, new TopologyConfiguration(ShadowV1())));

            //LanratraDtm.Shadow.V2
            topologyModulesList.Add(new TopologyModule("LanratraDtm.Shadow.V2", pathSelectedItem, new TopologyConfiguration(ShadowV2())));

            //LanratraDtm.Shadow.V3
            topologyModulesList.Add(new TopologyModule("LanratraDtm.Shadow.V3", pathSelectedItem, new TopologyConfiguration(ShadowV3())));

            //LanratraDtm.Shadow.V4
            topologyModulesList.Add(new TopologyModule("LanratraDtm.Shadow.V4", pathSelectedItem, new TopologyConfiguration(ShadowV4())));

            //LanratraDtm.Shadow.V5
            topologyModulesList.Add(new TopologyModule("LanratraDtm.Shadow.V5", pathSelectedItem, new TopologyConfiguration(ShadowV5())));

            //LanratraDtm.Shadow.V6
            topologyModulesList.Add(new TopologyModule("LanratraDtm.Shadow.V6", pathSelectedItem, new TopologyConfiguration(ShadowV6())));

            //LanratraDtm.Shadow.V7
            topologyModulesList.Add(new TopologyModule("LanratraDtm.Shadow.V7", pathSelectedItem, new TopologyConfiguration(ShadowV7())));

            //LanratraDtm.Shadow.V8
            topologyModulesList.Add(new TopologyModule("LanratraDtm.Shadow.V8", pathSelectedItem, new TopologyConfiguration(ShadowV8())));

            //LanratraDtm.Shadow.V9
            topologyModulesList.Add(new TopologyModule("LanratraDtm.Shadow.V9", pathSelectedItem, new TopologyConfiguration(ShadowV9())));

            //LanratraDtm.Shadow.V10
            topologyModulesList.Add(new TopologyModule("LanratraDtm.Shadow.V10", pathSelectedItem, new TopologyConfiguration(ShadowV10())));

            //=======================END OF Shadow============

            //Drive.V16
            topologyModulesList.Add(new TopologyModule("Drive.V16", pathSelectedItem, new TopologyConfiguration(DriveV16())));

            //Drive.V17
            topologyModulesList.Add(new TopologyModule("Drive.V17", pathSelectedItem, new TopologyConfiguration(DriveV17())));

            //Drive.V18
            topologyModulesList.Add(new TopologyModule("Drive.V18", pathSelectedItem, new TopologyConfiguration(DriveV18())));

            //Drive.V19
            topologyModulesList.Add(new TopologyModule("Drive.V19", pathSelectedItem, new TopologyConfiguration(DriveV19())));

            //Drive.V20
            topologyModulesList.Add(new TopologyModule("Drive.V20", pathSelectedItem, new TopologyConfiguration(DriveV20())));

            //Drive.V21
            topologyModulesList.Add(new TopologyModule("Drive.V21", pathSelectedItem, new TopologyConfiguration(DriveV21())));

            //Drive.V22
            topologyModulesList.Add(new TopologyModule("Drive.V22", pathSelectedItem, new TopologyConfiguration(DriveV22())));

            //Drive.V23
            topologyModulesList.Add(new TopologyModule("Drive.V23", pathSelectedItem, new TopologyConfiguration(DriveV23())));

            //Drive.V24
            topologyModulesList.Add(new TopologyModule("Drive.V24", pathSelectedItem, new TopologyConfiguration(DriveV24())));

            //Drive.V25
            topologyModulesList.Add(new TopologyModule("Drive.V25", pathSelectedItem, new TopologyConfiguration(DriveV25())));
            //Drive.V26
            topologyModulesList.Add(new TopologyModule("Drive.V26", pathSelectedItem, new TopologyConfiguration(DriveV26())));
        }

        #endregion

        #region MCE topology

        /// <summary>
        /// Registers MCE topology data
        /// </summary>
        private void RegisterMCETopologyData()
        {
            // string.Format with no format items returns McePathId unchanged, "MCE". The result
            // fills the {1} slot of the option-board template on the next line.
            string subPath = string.Format(CultureInfo.InvariantCulture, McePathId);
            // Gives
            // MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#MCE_Temp|ATB#DeviceModuleToLoad. All
            // seven entries of this block share it, including the three APM models. Each entry
            // carries a single parameter: the MCE_Name value built by DriveVMCE.
            string pathSelectedItem = string.Format(CultureInfo.InvariantCulture, OptionBoardModuleToLoadAttributePath, DriveLanratra, subPath);

            //"Drive.V2.MCECP" 
            topologyModulesList.Add(new TopologyModule("Drive.V2.MCECP", pathSelectedItem, new TopologyConfiguration(DriveV2MCECP())));

            //"Drive.V2.MCELH" 
            topologyModulesList.Add(new TopologyModule("Drive.V2.MCELH", pathSelectedItem, new TopologyConfiguration(DriveV2MCELH())));


            //Drive.V6.APMStd
            topologyModulesList.Add(new TopologyModule("Drive.V6.APMStd", pathSelectedItem, new TopologyConfiguration(DriveV6APM())));
            //Drive.V2.FSP
            topologyModulesList.Add(new TopologyModule("Drive.V2.FSP", pathSelectedItem, new TopologyConfiguration(DriveV2FSP())));
            // Its configuration lists MceMdName. The family name "MultiDrive" appears in the
            // family list of DriveV2 and of every later drive and firmware builder, but not in
            // DriveV1 or the shadow entries.
            topologyModulesList.Add(new TopologyModule("Drive.V2.MCEMultiDrive", pathSelectedItem, new TopologyConfiguration(DriveV2MCEMultiDrive())));

            //Drive.V10.APMStdLH
            topologyModulesList.Add(new TopologyModule("Drive.V10.APMLowHarmonic", pathSelectedItem, new TopologyConfiguration(DriveV10APMLowHarmonic())));

            //Drive.V14.APMStdl
            topologyModulesList.Add(new TopologyModule("Drive.V14.APMLStd", pathSelectedItem, new TopologyConfiguration(DriveV14APMLStd())));



        }

        #endregion

        #region Service module topology

        /// <summary>
        /// Registers Service Module topology data
        /// </summary>
        private void RegisterServicemoduleData()
        {
            // Formatting "Services" with no arguments leaves it as is. The text must match the
            // Services_Temp segment that DriveService and BeforeExecute both target, or the
            // DeviceModuleToLoad path and the ServiceModuleLoaded attribute would sit under
            // different nodes.
            string subPath = string.Format(CultureInfo.InvariantCulture, "Services");
            // Yields
            // MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#Services_Temp|ATB#DeviceModuleToLoad,
            // the path the DriveServicesModule entry is registered under.
            string pathSelectedItem = string.Format(CultureInfo.InvariantCulture, OptionBoardModuleToLoadAttributePath, DriveLanratra, subPath);

            // Services 
            topologyModulesList.Add(new TopologyModule("DriveServicesModule", pathSelectedItem, new TopologyConfiguration(DriveServiceModule())));
        }

        #endregion

        #region AfeModule topology

        /// <summary>
        /// Registers AfeModule topology data
        /// </summary>
        private void RegisterAfeModuleData()
        {
            // Same pattern as the services block; "AfeModule" must equal the name DriveAfe formats
            // into AfeSelectedItemPath.
            string subPath = string.Format(CultureInfo.InvariantCulture, "AfeModule");
            // Gives ...CFG#Drive_Temp|CFG#AfeModule_Temp|ATB#DeviceModuleToLoad for the single
            // DriveAfeModule entry.
            string pathSelectedItem = string.Format(CultureInfo.InvariantCulture, OptionBoardModuleToLoadAttributePath, DriveLanratra, subPath);

            // AFE 
            topologyModulesList.Add(new TopologyModule("DriveAfeModule", pathSelectedItem, new TopologyConfiguration(DriveAfeModule())));
        }

        #endregion

        #region BuModule topology

        /// <summary>
        /// Registers BuModule topology data
        /// </summary>
        private void RegisterBuModuleData()
        {
            // "BUModule" must equal the name DriveBU formats into BuSelectedItemPath, so both
            // paths share the BUModule_Temp node.
            string subPath = string.Format(CultureInfo.InvariantCulture, "BUModule");
            // Gives ...CFG#Drive_Temp|CFG#BUModule_Temp|ATB#DeviceModuleToLoad for the single
            // DriveBUModule entry.
            string pathSelectedItem = string.Format(CultureInfo.InvariantCulture, OptionBoardModuleToLoadAttributePath, DriveLanratra, subPath);

            // BU 
            topologyModulesList.Add(new TopologyModule("DriveBUModule", pathSelectedItem, new TopologyConfiguration(DriveBuModule())));
        }

        #endregion

        #region ApM topology

        /// <summary>
        /// Registers  topology data
        /// </summary>
        private void RegisterApmSeModulesData()
        {
            // Three sub-modules are registered here, each with its own sub-path and its own
            // ...ModuleLoaded attribute. pathSelectedItem is reassigned between them, so each
            // TopologyModule gets the path built just before it.
            string subPathApMSe = string.Format(CultureInfo.InvariantCulture, "APMSEModule");
            // First path: ...CFG#Drive_Temp|CFG#APMSEModule_Temp|ATB#DeviceModuleToLoad, matching
            // the APMSEModule name used by DriveApmSe.
            string pathSelectedItem = string.Format(CultureInfo.InvariantCulture, OptionBoardModuleToLoadAttributePath, DriveLanratra, subPathApMSe);

            // APM 
            topologyModulesList.Add(new TopologyModule("DriveAPMSEModule", pathSelectedItem, new TopologyConfiguration(DriveApmSeModule())));

            // Must equal the name DriveApmSeLh formats into ApmSeLhSelectedItemPath, so the
            // DeviceModuleToLoad path and the APMSE_LH_ModuleLoaded attribute sit under the same
            // APMSE_LH_Module_Temp node.
            string subPathApMSeLh = string.Format(CultureInfo.InvariantCulture, "APMSE_LH_Module");
            // Reassigning the variable does not alter the first entry: strings are immutable, and
            // that TopologyModule already received the earlier value.
            pathSelectedItem = string.Format(CultureInfo.InvariantCulture, OptionBoardModuleToLoadAttributePath, DriveLanratra, subPathApMSeLh);
            // Registered as DriveAPMSE_LH_Module with the single value "YES" on
            // ATB#APMSE_LH_Module_APMSE_LH_ModuleLoaded.
            topologyModulesList.Add(new TopologyModule("DriveAPMSE_LH_Module", pathSelectedItem, new TopologyConfiguration(DriveApmLhSeModule())));

            // Must equal the name DriveApmSeLc formats into ApmSeLcSelectedItemPath.
            string subPathApMLSe = string.Format(CultureInfo.InvariantCulture, "APMLSEModule");
            pathSelectedItem = string.Format(CultureInfo.InvariantCulture, OptionBoardModuleToLoadAttributePath, DriveLanratra, subPathApMLSe);
            // Registered as DriveAPMLSEModule with "YES" on ATB#APMLSEModule_APMLSEModuleLoaded.
            topologyModulesList.Add(new TopologyModule("DriveAPMLSEModule", pathSelectedItem, new TopologyConfiguration(DriveApmLSeModule())));
        }

        #endregion

        #region Option Board topology

        /// <summary>
        /// Registers option board topology data
        /// </summary>
        /// <param name="slotId">Slot identifier</param>
        private void RegisterOptionBoardTopologyData(string slotId)
        {
            // Turns slot "1", "2" or "3" into "OB1", "OB2" or "OB3" through OptionBoardPathId.
            string subPath = string.Format(CultureInfo.InvariantCulture, OptionBoardPathId, slotId);
            // For slot "1" this gives
            // MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#OB1_Temp|ATB#DeviceModuleToLoad.
            // Every entry added in this call shares it, so "None.v1" is added once per slot, each
            // time with a different path.
            string pathSelectedItem = string.Format(CultureInfo.InvariantCulture, OptionBoardModuleToLoadAttributePath, DriveLanratra, subPath);
            // Plain string comparison against "3". Any slot id other than "3" gets the 19-entry
            // list: None, fieldbus, encoder, I/O and relay cards. Slot "3" gets four entries:
            // None.v1, Safety.V2, Safety and Profisafe. Each card type id is passed as text to
            // OptionBoard and written to the slot's CardType attribute; the Profinet and Digital
            // entries also add a second attribute.
            if (slotId != OptionBoardSlot3Id)
            {
                //"None.v1" 
                topologyModulesList.Add(new TopologyModule("None.v1", pathSelectedItem, new TopologyConfiguration(OptionBoard(slotId, "0"))));

                //LanratraDtm.OB.DeviceNet.v1
                topologyModulesList.Add(new TopologyModule("LanratraDtm.OB.DeviceNet.v1", pathSelectedItem, new TopologyConfiguration(OptionBoard(slotId, "18"))));

                //LanratraDtm.OB.CANopen
                topologyModulesList.Add(new TopologyModule("LanratraDtm.OB.CANopen", pathSelectedItem, new TopologyConfiguration(OptionBoard(slotId, "130"))));

                //LanratraDtm.OB.CANopenOpenTerminal
                topologyModulesList.Add(new TopologyModule("LanratraDtm.OB.CANopenOpenTerminal", pathSelectedItem, new TopologyConfiguration(OptionBoard(slotId, "131"))));

                //LanratraDtm.OB.CANopenSubD9
                topologyModulesList.Add(new TopologyModule("LanratraDtm.OB.CANopenSubD9", pathSelectedItem, new TopologyConfiguration(OptionBoard(slotId, "17"))));

                //LanratraDtm.OB.ProfibusDPV.v1
                topologyModulesList.Add(new TopologyModule("LanratraDtm.OB.ProfibusDPV.v1", pathSelectedItem, new TopologyConfiguration(OptionBoard(slotId, "15"))));

                //LanratraDtm.OB.Digital
                topologyModulesList.Add(new TopologyModule("LanratraDtm.OB.Digital", pathSelectedItem, new TopologyConfiguration(OptionBoardByFirmware(slotId, "140", Drive_V20_VERSION))));

                //LanratraDtm.OB.AnalogEncoder
                topologyModulesList.Add(new TopologyModule("LanratraDtm.OB.AnalogEncoder", pathSelectedItem, new TopologyConfiguration(OptionBoard(slotId, "139"))));

                //LanratraDtm.OB.Resolver
                topologyModulesList.Add(new TopologyModule("LanratraDtm.OB.Resolver", pathSelectedItem, new TopologyConfiguration(OptionBoard(slotId, "138"))));

                //LanratraDtm.OB.Digital.v2
                topologyModulesList.Add(new TopologyModule("LanratraDtm.OB.Digital.v2", pathSelectedItem, new TopologyConfiguration(OptionBoardByFirmware(slotId, "140", Drive_V30_VERSION))));

                // "LanratraDtm.OB.Profinet"
                topologyModulesList.Add(new TopologyModule("LanratraDtm.OB.Profinet", pathSelectedItem, new TopologyConfiguration(OptionBoard(slotId, "37", new List<string>() { String.Empty, DriveLanratraIsStandardMode }))));

                // "LanratraDtm.OB.Profinet.CAL"
                topologyModulesList.Add(new TopologyModule("LanratraDtm.OB.Profinet.CAL", pathSelectedItem, new TopologyConfiguration(OptionBoard(slotId, "37", new List<string>() { DriveLanratraStandardMode }))));

                // "LanratraDtm.OB.Profinet.CAL.V2"
                topologyModulesList.Add(new TopologyModule("LanratraDtm.OB.Profinet.CAL.V2", pathSelectedItem, new TopologyConfiguration(OptionBoard(slotId, "40", new List<string>() { DriveLanratraStandardMode }))));

                //LanratraDtm.OB.EtherCAT.v1
                topologyModulesList.Add(new TopologyModule("LanratraDtm.OB.EtherCAT.v1", pathSelectedItem, new TopologyConfiguration(OptionBoard(slotId, "35"))));

                //LanratraDtm.OB.HTLEncoder
                topologyModulesList.Add(new TopologyModule("LanratraDtm.OB.HTLEncoder", pathSelectedItem, new TopologyConfiguration(OptionBoard(slotId, "141"))));

                //LanratraDtm.OB.DigitalAnalogicIO
                topologyModulesList.Add(new TopologyModule("LanratraDtm.OB.DigitalAnalogicIO", pathSelectedItem, new TopologyConfiguration(OptionBoard(slotId, "133"))));

                //LanratraDtm.OB.OutputRelay
                topologyModulesList.Add(new TopologyModule("LanratraDtm.OB.OutputRelay", pathSelectedItem, new TopologyConfiguration(OptionBoard(slotId, "134"))));

                //LanratraDtm.OB.Powerlink
                topologyModulesList.Add(new TopologyModule("LanratraDtm.OB.Powerlink", pathSelectedItem, new TopologyConfiguration(OptionBoard(slotId, "34"))));

                //LanratraDtm.OB.dPAC.v1
                topologyModulesList.Add(new TopologyModule("LanratraDtm.OB.dPAC.v1", pathSelectedItem, new TopologyConfiguration(OptionBoard(slotId, "135"))));
            }
            else
            {
                //"None.v1" 
                topologyModulesList.Add(new TopologyModule("None.v1", pathSelectedItem, new TopologyConfiguration(OptionBoard(slotId, "0"))));

                //LanratraDtm.OB.Safety.V2
                topologyModulesList.Add(new TopologyModule("LanratraDtm.OB.Safety.V2", pathSelectedItem, new TopologyConfiguration(OptionBoard(slotId, "142"))));

                //LanratraDtm.OB.Safety
                topologyModulesList.Add(new TopologyModule("LanratraDtm.OB.Safety", pathSelectedItem, new TopologyConfiguration(OptionBoard(slotId, "136"))));

                //LanratraDtm.OB.Profisafe
                topologyModulesList.Add(new TopologyModule("LanratraDtm.OB.Profisafe", pathSelectedItem, new TopologyConfiguration(OptionBoard(slotId, "143"))));
            }
            foreach (TopologyModule topologyModule in topologyModulesList)
            {

            }
        }

        #endregion
        #endregion

        #region Drives Version

        /// <summary>
        /// Drive topology parameters
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveVxx(List<string> localDriveNera_VGP, List<string> standardMode, List<string> families, string localDrive_C1CT = "68", string localDrive_IsCALPolicySupported = "YES")
        {
            // Collects five path/value-list pairs for one drive or shadow firmware entry. The list
            // order follows the argument order: version, standard mode, family, C1CT, CAL flag.
            List<TopologyParameter> topologyParameters = new List<TopologyParameter>();
            // The template holds {0} four times and all are replaced. With "Drive" this is
            // MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_VGP.
            // These calls use the current-culture overload, which changes nothing for plain string
            // arguments.
            string pathSelectedItem = string.Format(FirmwareVersionSelectedItemPath, DriveLanratra);
            // ATB#Drive_IsStandardMode, the same attribute that BeforeExecute reads and fills
            // through IsStandardModePath.
            string pathSelectedItem2 = string.Format(StandardModePath, DriveLanratra);
            // ATB#Drive_Family; the list grows from one name in DriveV1 to eight from DriveV14 on.
            string pathSelectedItem4 = string.Format(DriveFamilySelectedItemPath, DriveLanratra);
            string pathSelectedItem5 = string.Format(C1CT_Path, DriveLanratra);
            string pathSelectedItem6 = string.Format(CAL_POLICY_SUPPORTED_PATH, DriveLanratra);
            // The version list is stored as given; every caller supplies a one-element list, such
            // as {"9"} for DriveV10.
            topologyParameters.Add(new TopologyParameter(pathSelectedItem, localDriveNera_VGP));
            // Every caller passes {"NO"} here, which is also the value BeforeExecute writes when
            // the attribute is empty.
            topologyParameters.Add(new TopologyParameter(pathSelectedItem2, standardMode));
            topologyParameters.Add(new TopologyParameter(pathSelectedItem4, families));
            // Single values are wrapped in one-element lists so all parameters share the
            // TopologyParameter(path, list) shape. Every caller in this class passes both C1CT and
            // the CAL flag explicitly instead of relying on the defaults.
            topologyParameters.Add(new TopologyParameter(pathSelectedItem5, new List<string>() { localDrive_C1CT }));
            // The CAL flag is "NO" for DriveV1 to V9, V11 to V14 and DriveNonCALV10. It is "YES"
            // for DriveV10, for V15 onward and for every shadow entry. The Profinet overload of
            // OptionBoard lists values for this same attribute path.
            topologyParameters.Add(new TopologyParameter(pathSelectedItem6, new List<string>() { localDrive_IsCALPolicySupported }));
            return topologyParameters;
        }

        /// <summary>
        /// MCE V1
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveVMCE(List<string> nameList)
        {
            // Builds a one-parameter configuration holding only the MCE sub-module name.
            List<TopologyParameter> topologyParameters = new List<TopologyParameter>();
            // With "MCE":
            // MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#MCE_Temp|PRM#MCE_Identification|ATB#MCE_Name.
            string pathSelectedItem = string.Format(NameSelectedItemPath, McePathId);
            // nameList is stored as given; each caller passes one display name, such as "MCE
            // Compact Drive".
            topologyParameters.Add(new TopologyParameter(pathSelectedItem, nameList));
            return topologyParameters;
        }

        /// <summary>
        /// Service V1
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveService(List<string> nameList)
        {
            // The same one-parameter shape as DriveVMCE, used for the services sub-module.
            List<TopologyParameter> topologyParameters = new List<TopologyParameter>();
            // The literal "Services" must match the sub-path in RegisterServicemoduleData. The
            // result,
            // ...CFG#Services_Temp|PRM#Services_Identification|ATB#Services_ServiceModuleLoaded,
            // equals the literal path BeforeExecute writes to.
            string pathSelectedItem = string.Format(ServiceSelectedItemPath, "Services");
            topologyParameters.Add(new TopologyParameter(pathSelectedItem, nameList));
            return topologyParameters;
        }

        /// <summary>
        /// Afe module V1
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveAfe(List<string> nameList)
        {
            List<TopologyParameter> topologyParameters = new List<TopologyParameter>();
            // Gives
            // ...CFG#AfeModule_Temp|PRM#AfeModule_Identification|ATB#AfeModule_AfeModuleLoaded.
            string pathSelectedItem = string.Format(AfeSelectedItemPath, "AfeModule");
            topologyParameters.Add(new TopologyParameter(pathSelectedItem, nameList));
            return topologyParameters;
        }

        /// <summary>
        /// APM SE  module V1
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveApmSe(List<string> nameList)
        {
            List<TopologyParameter> topologyParameters = new List<TopologyParameter>();
            // Gives
            // ...CFG#APMSEModule_Temp|PRM#APMSEModule_Identification|ATB#APMSEModule_APMSEModuleLoaded.
            string pathSelectedItem = string.Format(ApmSeSelectedItemPath, "APMSEModule");
            topologyParameters.Add(new TopologyParameter(pathSelectedItem, nameList));
            return topologyParameters;
        }

        /// <summary>
        /// APM SE LH  module V1
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveApmSeLh(List<string> nameList)
        {
            List<TopologyParameter> topologyParameters = new List<TopologyParameter>();
            // Gives
            // ...CFG#APMSE_LH_Module_Temp|PRM#APMSE_LH_Module_Identification|ATB#APMSE_LH_Module_APMSE_LH_ModuleLoaded.
            string pathSelectedItem = string.Format(ApmSeLhSelectedItemPath, "APMSE_LH_Module");
            topologyParameters.Add(new TopologyParameter(pathSelectedItem, nameList));
            return topologyParameters;
        }
        /// <summary>
        /// APM SE LC  module V1
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveApmSeLc(List<string> nameList)
        {
            List<TopologyParameter> topologyParameters = new List<TopologyParameter>();
            // Gives
            // ...CFG#APMLSEModule_Temp|PRM#APMLSEModule_Identification|ATB#APMLSEModule_APMLSEModuleLoaded.
            string pathSelectedItem = string.Format(ApmSeLcSelectedItemPath, "APMLSEModule");
            topologyParameters.Add(new TopologyParameter(pathSelectedItem, nameList));
            return topologyParameters;
        }
        /// <summary>
        /// Bu module V1
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveBU(List<string> nameList)
        {
            List<TopologyParameter> topologyParameters = new List<TopologyParameter>();
            // Gives ...CFG#BUModule_Temp|PRM#BUModule_Identification|ATB#BUModule_BUModuleLoaded.
            string pathSelectedItem = string.Format(BuSelectedItemPath, "BUModule");
            topologyParameters.Add(new TopologyParameter(pathSelectedItem, nameList));
            return topologyParameters;
        }

        /*Drive Versions*/

        /// <summary>
        /// NERA V1
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV1()
        {
            // Lists VGP "0", standard mode "NO", family {"Standard"}, C1CT "68" and CAL flag "NO".
            // The fifth argument reuses DriveLanratraIsStandardMode; its value "NO" is what gets
            // listed as the CAL flag.
            return DriveVxx(new List<string> { Drive_V10_VERSION }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard" }, "68", DriveLanratraIsStandardMode);
        }

        /// <summary>
        /// NERA V2
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV2()
        {
            // From V2 on, the family list has five names: "Standard" plus MCECompact, MCELHD, FSP
            // and MultiDrive. DriveV3 and DriveV4 repeat this list with VGP "2" and "3".
            return DriveVxx(new List<string> { Drive_V20_VERSION }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard", "MCECompact", "MCELHD", "FSP", "MultiDrive" }, "68", DriveLanratraIsStandardMode);
        }

        /// <summary>
        /// NERA V2 MCE Compact Drive
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV2MCECP()
        {
            // One-parameter configuration naming "MCE Compact Drive"; registered as Drive.V2.MCECP
            // under the MCE path.
            return DriveVMCE(new List<string> { MceCpName });
        }

        /// <summary>
        /// NERA V2 MCEMultiDrive 
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV2MCEMultiDrive()
        {
            // Names "MCE Multi Drive"; registered as Drive.V2.MCEMultiDrive.
            return DriveVMCE(new List<string> { MceMdName });
        }

        /// <summary>
        /// NERA V2 MCE LOW HARMONICS
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV2MCELH()
        {
            // Names "MCE Low harmonic drive"; registered as Drive.V2.MCELH.
            return DriveVMCE(new List<string> { MceLhName });
        }

        /// <summary>
        /// NERA V2 FSP
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV2FSP()
        {
            // Names "Floor Standing Drive"; registered as Drive.V2.FSP.
            return DriveVMCE(new List<string> { FspName });
        }

        /// <summary>
        /// NERA V6
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV6()
        {
            // VGP "5". The family list adds "APMStandard" as its sixth name, and DriveV7 to
            // DriveV9 keep that list.
            return DriveVxx(new List<string> { Drive_V60_VERSION }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard", "MCECompact", "MCELHD", "FSP", "MultiDrive", "APMStandard" }, "68", DriveLanratraIsStandardMode);
        }

        /// <summary>
        /// NERA V6 APM
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV6APM()
        {
            // Names "APM Standard Module" on the MCE name attribute and is registered as
            // Drive.V6.APMStd. The APM models share the MCE sub-module path instead of having
            // their own.
            return DriveVMCE(new List<string> { ApmName });
        }
        /// <summary>
        /// NERA V10 APM Low harmonic
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV10APMLowHarmonic()
        {
            // Names "APM Low Harmonic"; registered as Drive.V10.APMLowHarmonic. "APMLowHarmonic"
            // first appears in the DriveV10 family list.
            return DriveVMCE(new List<string> { ApmLowHarmonic });
        }
        /// <summary>
        /// NERA V14 APM LStd
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV14APMLStd()
        {
            // Names "APM Liquid"; registered as Drive.V14.APMLStd. "APMLStandard" first appears in
            // the DriveV14 family list.
            return DriveVMCE(new List<string> { ApmLSTD });
        }


        /// <summary>
        /// NERA V3
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV3()
        {
            // VGP "2"; the configuration matches DriveV2 otherwise.
            return DriveVxx(new List<string> { Drive_V30_VERSION }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard", "MCECompact", "MCELHD", "FSP", "MultiDrive" }, "68", DriveLanratraIsStandardMode);
        }

        /// <summary>
        /// NERA V4
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV4()
        {
            // VGP "3"; the configuration matches DriveV2 otherwise.
            return DriveVxx(new List<string> { Drive_V40_VERSION }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard", "MCECompact", "MCELHD", "FSP", "MultiDrive" }, "68", DriveLanratraIsStandardMode);
        }



        /// <summary>
        /// NERA V7
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV7()
        {
            // VGP "6"; the family list is the same six names as DriveV6.
            return DriveVxx(new List<string> { Drive_V70_VERSION }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard", "MCECompact", "MCELHD", "FSP", "MultiDrive", "APMStandard" }, "68", DriveLanratraIsStandardMode);
        }

        /// <summary>
        /// NERA V8
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV8()
        {
            // VGP "7"; same families as DriveV6.
            return DriveVxx(new List<string> { Drive_V80_VERSION }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard", "MCECompact", "MCELHD", "FSP", "MultiDrive", "APMStandard" }, "68", DriveLanratraIsStandardMode);
        }

        /// <summary>
        /// NERA V9
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV9()
        {
            // VGP "8"; same families as DriveV6, CAL flag still "NO".
            return DriveVxx(new List<string> { Drive_V90_VERSION }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard", "MCECompact", "MCELHD", "FSP", "MultiDrive", "APMStandard" }, "68", DriveLanratraIsStandardMode);
        }

        /// <summary>
        /// NERA V10
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV10()
        {
            // VGP "9". The family list adds "APMLowHarmonic", and the CAL flag is "YES".
            // DriveNonCALV10 has the same VGP, families and C1CT, so the two V10 entries differ
            // only in Drive_IsCALPolicySupported.
            return DriveVxx(new List<string> { Drive_V100_VERSION }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard", "MCECompact", "MCELHD", "FSP", "MultiDrive", "APMStandard", "APMLowHarmonic" }, "68", DriveLanratraStandardMode);
        }

        /// <summary>
        /// NERA V10 without CAL policy support
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveNonCALV10()
        {
            // Mirror of DriveV10 with the CAL flag "NO". Both are registered against the same
            // drive path, one as Drive.V10 and one as DriveNonCAL.V10.
            return DriveVxx(new List<string> { Drive_V100_VERSION }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard", "MCECompact", "MCELHD", "FSP", "MultiDrive", "APMStandard", "APMLowHarmonic" }, "68", DriveLanratraIsStandardMode);
        }


        /// <summary>
        /// NERA V11
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV11()
        {
            // VGP "10", seven families, CAL flag back to "NO".
            return DriveVxx(new List<string> { Drive_V110_VERSION }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard", "MCECompact", "MCELHD", "FSP", "MultiDrive", "APMStandard", "APMLowHarmonic" }, "68", DriveLanratraIsStandardMode);
        }

        /// <summary>
        /// NERA V12
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV12()
        {
            // VGP "11"; same as DriveV11 otherwise.
            return DriveVxx(new List<string> { Drive_V120_VERSION }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard", "MCECompact", "MCELHD", "FSP", "MultiDrive", "APMStandard", "APMLowHarmonic" }, "68", DriveLanratraIsStandardMode);
        }
        /// <summary>
        /// NERA V13
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV13()
        {
            // VGP "12"; same as DriveV11 otherwise.
            return DriveVxx(new List<string> { Drive_V130_VERSION }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard", "MCECompact", "MCELHD", "FSP", "MultiDrive", "APMStandard", "APMLowHarmonic" }, "68", DriveLanratraIsStandardMode);
        }

        /// <summary>
        /// NERA V14
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV14()
        {
            // VGP "13". The family list adds "APMLStandard" as the eighth name, with the CAL flag
            // still "NO".
            return DriveVxx(new List<string> { Drive_V140_VERSION }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard", "MCECompact", "MCELHD", "FSP", "MultiDrive", "APMStandard", "APMLowHarmonic", "APMLStandard" }, "68", DriveLanratraIsStandardMode);
        }
        /// <summary>
        /// NERA V15
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV15()
        {
            // VGP "14" with the CAL flag "YES". From here through DriveV26 only the VGP value
            // changes.
            return DriveVxx(new List<string> { Drive_V150_VERSION }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard", "MCECompact", "MCELHD", "FSP", "MultiDrive", "APMStandard", "APMLowHarmonic", "APMLStandard" }, "68", DriveLanratraStandardMode);
        }
        //=======================Shadow===================
        private const string ShadowC1CT = "76";
        /// <summary>
        /// Shadow entries use VGP values "0" to "9", and most of these also appear among the Drive_
        /// constants; both go to the same Drive_VGP path. Shadow entries differ in C1CT (ShadowC1CT
        /// instead of "68"), a family list of only "Standard", and a CAL flag of "YES".
        /// </summary>
        private const string ShadowV1Version = "0";
        private const string IsCALSupportedInDrive = "True";

        /// <summary>
        /// SHADOW V1
        /// </summary>
        /// <returns></returns>
        private IEnumerable ShadowV1()
        {
            // Worked comparison: DriveV1 lists VGP "0", family {"Standard"}, C1CT "68" and CAL
            // "NO". ShadowV1 lists VGP "0", family {"Standard"}, C1CT "76" and CAL "YES". C1CT and
            // the CAL flag are what set the two entries apart.
            return DriveVxx(new List<string> { ShadowV1Version }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard" }, ShadowC1CT, DriveLanratraStandardMode);
        }

        /// <summary>
        /// Used only by ShadowV2.
        /// </summary>
        private const string ShadowV2Version = "1";

        /// <summary>
        /// SHADOW V2
        /// </summary>
        /// <returns></returns>
        private IEnumerable ShadowV2()
        {
            // Same as ShadowV1 apart from VGP "1"; ShadowV3 to ShadowV10 follow with "2" to "9".
            return DriveVxx(new List<string> { ShadowV2Version }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard" }, ShadowC1CT, DriveLanratraStandardMode);
        }

        private const string ShadowV3Version = "2";

        /// <summary>
        /// SHADOW V3
        /// </summary>
        /// <returns></returns>
        private IEnumerable ShadowV3()
        {
            // VGP "2", otherwise identical to ShadowV1.
            return DriveVxx(new List<string> { ShadowV3Version }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard" }, ShadowC1CT, DriveLanratraStandardMode);
        }

        private const string ShadowV4Version = "3";

        /// <summary>
        /// SHADOW V4
        /// </summary>
        /// <returns></returns>
        private IEnumerable ShadowV4()
        {
            // VGP "3", otherwise identical to ShadowV1.
            return DriveVxx(new List<string> { ShadowV4Version }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard" }, ShadowC1CT, DriveLanratraStandardMode);
        }

        private const string ShadowV5Version = "4";

        /// <summary>
        /// SHADOW V5
        /// </summary>
        /// <returns></returns>
        private IEnumerable ShadowV5()
        {
            // VGP "4"; no Drive_ constant uses this value.
            return DriveVxx(new List<string> { ShadowV5Version }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard" }, ShadowC1CT, DriveLanratraStandardMode);
        }

        private const string ShadowV6Version = "5";

        /// <summary>
        /// SHADOW V6
        /// </summary>
        /// <returns></returns>
        private IEnumerable ShadowV6()
        {
            // VGP "5", otherwise identical to ShadowV1.
            return DriveVxx(new List<string> { ShadowV6Version }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard" }, ShadowC1CT, DriveLanratraStandardMode);
        }

        private const string ShadowV7Version = "6";

        /// <summary>
        /// SHADOW V7
        /// </summary>
        /// <returns></returns>
        private IEnumerable ShadowV7()
        {
            // VGP "6", otherwise identical to ShadowV1.
            return DriveVxx(new List<string> { ShadowV7Version }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard" }, ShadowC1CT, DriveLanratraStandardMode);
        }

        private const string ShadowV8Version = "7";

        /// <summary>
        /// SHADOW V8
        /// </summary>
        /// <returns></returns>
        private IEnumerable ShadowV8()
        {
            // VGP "7", otherwise identical to ShadowV1.
            return DriveVxx(new List<string> { ShadowV8Version }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard" }, ShadowC1CT, DriveLanratraStandardMode);
        }

        private const string ShadowV9Version = "8";

        /// <summary>
        /// SHADOW V9
        /// </summary>
        /// <returns></returns>
        private IEnumerable ShadowV9()
        {
            // VGP "8", otherwise identical to ShadowV1.
            return DriveVxx(new List<string> { ShadowV9Version }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard" }, ShadowC1CT, DriveLanratraStandardMode);
        }

        private const string ShadowV10Version = "9";

        /// <summary>
        /// SHADOW V10
        /// </summary>
        /// <returns></returns>
        private IEnumerable ShadowV10()
        {
            // VGP "9", the last shadow entry; it shares this VGP with DriveV10 and DriveNonCALV10
            // but lists C1CT "76".
            return DriveVxx(new List<string> { ShadowV10Version }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard" }, ShadowC1CT, DriveLanratraStandardMode);
        }
        //=======================END OF Shadow===========

        /// <summary>
        /// NERA V16
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV16()
        {
            // VGP "15", eight families, CAL flag "YES".
            return DriveVxx(new List<string> { Drive_V160_VERSION }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard", "MCECompact", "MCELHD", "FSP", "MultiDrive", "APMStandard", "APMLowHarmonic", "APMLStandard" }, "68", DriveLanratraStandardMode);
        }

        /// <summary>
        /// NERA V17
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV17()
        {
            // VGP "16"; same as DriveV16 otherwise.
            return DriveVxx(new List<string> { Drive_V170_VERSION }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard", "MCECompact", "MCELHD", "FSP", "MultiDrive", "APMStandard", "APMLowHarmonic", "APMLStandard" }, "68", DriveLanratraStandardMode);
        }

        /// <summary>
        /// NERA V18
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV18()
        {
            // VGP "17"; same as DriveV16 otherwise.
            return DriveVxx(new List<string> { Drive_V180_VERSION }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard", "MCECompact", "MCELHD", "FSP", "MultiDrive", "APMStandard", "APMLowHarmonic", "APMLStandard" }, "68", DriveLanratraStandardMode);
        }

        /// <summary>
        /// NERA V19
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV19()
        {
            // VGP "18"; same as DriveV16 otherwise.
            return DriveVxx(new List<string> { Drive_V190_VERSION }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard", "MCECompact", "MCELHD", "FSP", "MultiDrive", "APMStandard", "APMLowHarmonic", "APMLStandard" }, "68", DriveLanratraStandardMode);
        }

        /// <summary>
        /// NERA V20
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV20()
        {
            // VGP "19"; same as DriveV16 otherwise.
            return DriveVxx(new List<string> { Drive_V200_VERSION }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard", "MCECompact", "MCELHD", "FSP", "MultiDrive", "APMStandard", "APMLowHarmonic", "APMLStandard" }, "68", DriveLanratraStandardMode);
        }

        /// <summary>
        /// NERA V21
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV21()
        {
            // VGP "20"; same as DriveV16 otherwise.
            return DriveVxx(new List<string> { Drive_V210_VERSION }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard", "MCECompact", "MCELHD", "FSP", "MultiDrive", "APMStandard", "APMLowHarmonic", "APMLStandard" }, "68", DriveLanratraStandardMode);
        }

        /// <summary>
        /// NERA V22
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV22()
        {
            // VGP "21"; same as DriveV16 otherwise.
            return DriveVxx(new List<string> { Drive_V220_VERSION }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard", "MCECompact", "MCELHD", "FSP", "MultiDrive", "APMStandard", "APMLowHarmonic", "APMLStandard" }, "68", DriveLanratraStandardMode);
        }

        /// <summary>
        /// NERA V23
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV23()
        {
            // VGP "22"; same as DriveV16 otherwise.
            return DriveVxx(new List<string> { Drive_V230_VERSION }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard", "MCECompact", "MCELHD", "FSP", "MultiDrive", "APMStandard", "APMLowHarmonic", "APMLStandard" }, "68", DriveLanratraStandardMode);
        }

        /// <summary>
        /// NERA V24
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV24()
        {
            // VGP "23" via Drive_V240_VERSION.
            return DriveVxx(new List<string> { Drive_V240_VERSION }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard", "MCECompact", "MCELHD", "FSP", "MultiDrive", "APMStandard", "APMLowHarmonic", "APMLStandard" }, "68", DriveLanratraStandardMode);
        }

        /// <summary>
        /// NERA V25
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV25()
        {
            // VGP "25" via Drive_V250_VERSION; same families and flags as DriveV16.
            return DriveVxx(new List<string> { Drive_V250_VERSION }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard", "MCECompact", "MCELHD", "FSP", "MultiDrive", "APMStandard", "APMLowHarmonic", "APMLStandard" }, "68", DriveLanratraStandardMode);
        }

        /// <summary>
        /// NERA V26
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveV26()
        {
            // VGP "26"; the last entry added by RegisterDriveTopologyData.
            return DriveVxx(new List<string> { Drive_V260_VERSION }, new List<string> { DriveLanratraIsStandardMode }, new List<string> { "Standard", "MCECompact", "MCELHD", "FSP", "MultiDrive", "APMStandard", "APMLowHarmonic", "APMLStandard" }, "68", DriveLanratraStandardMode);
        }


        #region Service driver
        /// <summary>
        /// Services module 
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveServiceModule()
        {
            // Single value "YES" for Services_ServiceModuleLoaded. BeforeExecute writes this same
            // value to that attribute on the attached device.
            return DriveService(new List<string> { DriveLanratraStandardMode });
        }

        #endregion

        #region AFE and BU module

        /// <summary>
        /// Drive Afe module
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveAfeModule()
        {
            // Single value "YES" for AfeModule_AfeModuleLoaded.
            return DriveAfe(new List<string> { DriveLanratraStandardMode });
        }

        /// <summary>
        /// Drive APM SE  module
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveApmSeModule()
        {
            // Single value "YES" for APMSEModule_APMSEModuleLoaded.
            return DriveApmSe(new List<string> { DriveLanratraStandardMode });
        }

        /// <summary>
        /// Drive APM SE  module
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveApmLhSeModule()
        {
            // Single value "YES" for APMSE_LH_Module_APMSE_LH_ModuleLoaded.
            return DriveApmSeLh(new List<string> { DriveLanratraStandardMode });
        }
        /// <summary>
        /// Drive APM SE  module
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveApmLSeModule()
        {
            // Single value "YES" for APMLSEModule_APMLSEModuleLoaded.
            return DriveApmSeLc(new List<string> { DriveLanratraStandardMode });
        }

        /// <summary>
        /// Drive Bu module
        /// </summary>
        /// <returns></returns>
        private IEnumerable DriveBuModule()
        {
            // Single value "YES" for BUModule_BUModuleLoaded.
            return DriveBU(new List<string> { DriveLanratraStandardMode });
        }

        #endregion

        #endregion

        #region Option board

        /// <summary>
        /// Get OB topology configurations
        /// </summary>
        /// <param name="slotId">Slot id</param>
        /// <param name="cardTypeId">Card type id</param>
        /// <returns>Topology parameters</returns>
        private IEnumerable OptionBoard(string slotId, string cardTypeId)
        {
            // The card type id is wrapped in a one-element list to fit the TopologyParameter
            // shape; it is passed through as text and never parsed.
            List<string> cardTypeIdCorrected = new List<string>() { cardTypeId };
            List<TopologyParameter> topologyParameters = new List<TopologyParameter>();
            // Slot "2" becomes "OB2".
            string subPath = string.Format(CultureInfo.InvariantCulture, OptionBoardPathId, slotId);
            // For slot "2":
            // MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#OB2_Temp|PRM#OB2_Identification|ATB#OB2_CardType.
            string pathSelectedItem = string.Format(CultureInfo.InvariantCulture, OptionBoardCardTypeAttributePath, DriveLanratra, subPath);

            topologyParameters.Add(new TopologyParameter(pathSelectedItem, cardTypeIdCorrected));

            // The result holds exactly one parameter, so entries built here carry the card type
            // alone. The two methods below add a second attribute.
            return topologyParameters;
        }

        /// <summary>
        /// Get OB topology configurations for OB-Profinet cards
        /// </summary>
        /// <param name="slotId">Slot id</param>
        /// <param name="cardTypeId">Card type id</param>
        /// <param name="supportsCAL">Supports CAL</param>
        /// <returns>Topology parameters</returns>
        private IEnumerable OptionBoard(string slotId, string cardTypeId, List<string> supportsCAL)
        {
            // Used only for the three Profinet entries. It adds the drive's CAL flag to the card
            // type: two entries list card "37" and one lists "40", each with its own CAL value
            // list.
            List<string> cardTypeIdCorrected = new List<string>() { cardTypeId };
            List<TopologyParameter> topologyParameters = new List<TopologyParameter>();
            string subPath = string.Format(CultureInfo.InvariantCulture, OptionBoardPathId, slotId);

            // Same slot-level CardType path as the simpler overload.
            string lDrivesPathSelectedItem = string.Format(CultureInfo.InvariantCulture, OptionBoardCardTypeAttributePath, DriveLanratra, subPath);

            topologyParameters.Add(new TopologyParameter(lDrivesPathSelectedItem, cardTypeIdCorrected));

            // This path is drive-level, not slot-level: ATB#Drive_IsCALPolicySupported, the
            // attribute DriveVxx lists for firmware entries. For example, LanratraDtm.OB.Profinet
            // lists card "37" with CAL {String.Empty, "NO"}, while LanratraDtm.OB.Profinet.CAL
            // lists "37" with {"YES"}.
            string lDrivesPathSelectedCalItem = string.Format(CultureInfo.InvariantCulture, CAL_POLICY_SUPPORTED_PATH, DriveLanratra);

            // supportsCAL is stored as passed; a list with two values, as for plain Profinet, is
            // kept whole.
            topologyParameters.Add(new TopologyParameter(lDrivesPathSelectedCalItem, supportsCAL));

            return topologyParameters;
        }

        /// <summary>
        /// Get OB topology configurations
        /// </summary>
        /// <param name="slotId">Slot id</param>
        /// <param name="cardTypeId">Card type id</param>
        /// <param name="driveFirmware">OB driveFirmware</param>
        /// <returns>Topology parameters</returns>
        private IEnumerable OptionBoardByFirmware(string slotId, string cardTypeId, string driveFirmware)
        {
            // Used for the two Digital entries, which both list card type "140".
            List<string> cardTypeIdCorrected = new List<string>() { cardTypeId };
            List<TopologyParameter> topologyParameters = new List<TopologyParameter>();
            string subPath = string.Format(CultureInfo.InvariantCulture, OptionBoardPathId, slotId);

            // Same slot-level CardType path as the other overloads.
            string obCardTypePathSelectedItem = string.Format(CultureInfo.InvariantCulture, OptionBoardCardTypeAttributePath,DriveLanratra, subPath);
            topologyParameters.Add(new TopologyParameter(obCardTypePathSelectedItem, cardTypeIdCorrected));

            // This tells apart two entries with the same card type. Card "140" maps to
            // LanratraDtm.OB.Digital for value "1" and to LanratraDtm.OB.Digital.v2 for value "2".
            string obDriveFwVerPathSelectedItem = string.Format(CultureInfo.InvariantCulture, OptionBoardSuppFromDriveFirmwareAttributePath, DriveLanratra, subPath);
            // The firmware value goes on the option board's own SupportedFromDriveFirmware
            // attribute under OBn_Identification, not on the drive's VGP attribute.
            topologyParameters.Add(new TopologyParameter(obDriveFwVerPathSelectedItem, new List<string>() { driveFirmware }));

            // Returns two parameters: card type and firmware value.
            return topologyParameters;
        }
        #region Before Execute
        /// <summary>
        /// Function to execute before loading modules
        /// </summary>
        /// <returns>Result of the base implementation</returns>
        public override bool BeforeExecute()
        {
            // With no system device attached, nothing is written and only the base implementation
            // runs.
            if (systemDevice != null)
            {
                // SwitchMode is read from the extra-data manager; the two Topology attributes come
                // from the parameters manager. The cast needs systemDevice to be a DeviceBrick; an
                // object of any other type makes it throw InvalidCastException.
                var valueofSwitchMode = ((DeviceBrick)systemDevice).ExtraDataParametersManager.GetAttribute(SwitchMode);
                // IsStandardModePath names the same attribute DriveVxx lists as standard mode,
                // ATB#Drive_IsStandardMode.
                var pathSelectedItem1 = ((DeviceBrick)systemDevice).ParametersManager.GetAttribute(IsStandardModePath);
                // This literal equals ServiceSelectedItemPath formatted with "Services".
                var pathSelectedItem2 = ((DeviceBrick)systemDevice).ParametersManager.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#Services_Temp|PRM#Services_Identification|ATB#Services_ServiceModuleLoaded");
                // A null result skips the services write; the standard-mode handling below still
                // runs.
                if (pathSelectedItem2 != null)
                {
                    // Requests the value "YES", the one DriveServiceModule lists, whatever the
                    // attribute held before, on each call where the attribute exists.
                    pathSelectedItem2.ChangeFrom(this, DriveLanratraStandardMode, true);
                }
                // Both the switch mode and the standard-mode attribute must be present before
                // standard mode is touched.
                if ((valueofSwitchMode != null) && pathSelectedItem1 != null)
                {
                    // Only an empty standard-mode value is filled in; a value already set, such as
                    // "YES" or "NO", is left as it is.
                    if (pathSelectedItem1.AsString() == String.Empty)
                    {
                        // Both branches pass DriveLanratraIsStandardMode, so an empty standard
                        // mode becomes "NO" whether or not the switch mode reads "EXPERT_ONLY".
                        if (valueofSwitchMode.AsString() == "EXPERT_ONLY")
                        {
                            pathSelectedItem1.ChangeFrom(this, DriveLanratraIsStandardMode, true);
                        }
                        else
                        {
                            pathSelectedItem1.ChangeFrom(this, DriveLanratraIsStandardMode, true);
                        }
                    }
                }
                
            }
            // Runs in every case, after any writes above; its result is what this override
            // returns.
            return base.BeforeExecute();
        }
        #endregion
        #endregion
    }
}
