/*
 * Adjusts a drive system's topology changes before and after the base topology service performs
 * them. Before the update, it rewrites the option-card name attributes and supported-value lists
 * for slots A, B and C in the Current, Temp and New configurations. It also substitutes or adds
 * entries in the load and unload dictionaries, snapshots the drive's RAM parameters and captures
 * slot C safety identification values. After the update, it copies parameters that appeared in RAM
 * into the enabled custom configurations during a standard/expert mode change, writes the captured
 * slot C values into the New configuration, and clears safety password attributes on a safety
 * module swap. The two overrides share private fields, so BeforeTopologyUpdate must run before
 * AfterTopologyUpdate for the same update.
 */
using ArchitectureLayer.Services;
using CommonDtmShared;
using CommonParameterTemplates;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BriraTix.Topology
{
    /// <summary>
    /// Both overrides end by calling the base implementation, so the base service always receives
    /// the dictionaries after this class has amended them.
    /// </summary>
    class FortisTopologyServices : RENLAVO.SysDev.System.TopologyService
    {
        /// <summary>
        /// Name of the extended-attribute property holding the list of labels an option-card name
        /// may take; each slot updater overwrites it.
        /// </summary>
        const string SupportedValues = "SupportedValues";
        /// <summary>
        /// Full path of the VGP attribute in the New drive identification. BeforeTopologyUpdate
        /// compares it as a string with "9", and SetRstpAttribute parses it as an unsigned number.
        /// </summary>
        private const string VGPPath = "MDL#Topology|CFG#System_New|CFG#Drive_New|PRM#Drive_Identification|ATB#Drive_VGP";
        /// <summary>
        /// Name of the RAM configuration in the drive sub-device model; its parameter list is
        /// snapshotted before the update and compared with the list after it.
        /// </summary>
        private const string RamConfig = "RAM";
        /// <summary>
        /// Key of the drive entry in the system device's SubDevices dictionary.
        /// </summary>
        private const string Drive = "Drive";
        /// <summary>
        /// Suffixes selecting the Current, Temp or New copy of a configuration, as in
        /// CFG#OB1_Current. The slot updaters and the password clearing run once per suffix.
        /// </summary>
        private const string CurrentModule = "Current";
        private const string TempModule = "Temp";
        private const string NewModule = "New";
        /// <summary>
        /// The owner is cast with as, so this is null when the owner is not a SystemDeviceBrick.
        /// Most accesses go through ?. and then do nothing in that case.
        /// </summary>
        private readonly RENLAVO.SysDev.Architecture.SystemDeviceBrick _systemDevice;
        /// <summary>
        /// Slot C identification values read from the Current configuration in BeforeTopologyUpdate
        /// and written to the New configuration in AfterTopologyUpdate. They are assigned only when
        /// the current slot C card type is 136 or 143.
        /// </summary>
        private string _ob3CurrSmVersionAttrVal = string.Empty;
        private string _ob3CurrSmDtmPwdAttrVal = string.Empty;
        private string _ob3CurrSmDtmDrvPwdAttrVal = string.Empty;
        /// <summary>
        /// RAM parameters captured before the update. AfterTopologyUpdate compares their ids with
        /// the post-update list to find newly added parameters. The field is null when the drive
        /// model or RAM configuration cannot be found.
        /// </summary>
        private IList<IParameter> _parametersBeforeTopologyUpdate;

        public FortisTopologyServices(IServiceOwner serviceOwner) : base(serviceOwner)
        {
            _systemDevice = serviceOwner as SystemDeviceBrick;
        }

        /// <summary>
        /// Both dictionaries map a device path such as DEV#Drive$DEV#OB1 to a module path, and the
        /// base implementation acts on whatever they hold when it is called. The first block runs
        /// only when devicesToBeLoaded is non-null; the mode-change block runs regardless.
        /// </summary>
        protected override void BeforeTopologyUpdate(Dictionary<string, string> devicesToBeUnloaded, Dictionary<string, string> devicesToBeLoaded)
        {
            if (devicesToBeLoaded != null)
            {
                // Clears the slot C safety password attributes when the OB3 entries in both
                // dictionaries indicate a safety module swap; see RemovePasswordForSafetyModule.
                RemovePasswordForSafetyModule(devicesToBeUnloaded, devicesToBeLoaded);
                // Each slot updater runs for all three configuration copies, so Current, Temp and
                // New all carry the same long-form card names and supported lists.
                UpdateRequiredOptioncardSlotA(CurrentModule);
                UpdateRequiredOptioncardSlotA(TempModule);
                UpdateRequiredOptioncardSlotA(NewModule);
                UpdateRequiredOptioncardSlotB(CurrentModule);
                UpdateRequiredOptioncardSlotB(TempModule);
                UpdateRequiredOptioncardSlotB(NewModule);
                UpdateRequiredOptioncardSlotC(CurrentModule);
                UpdateRequiredOptioncardSlotC(TempModule);
                UpdateRequiredOptioncardSlotC(NewModule);
                // Snapshot taken before the base update changes the model. Null propagation leaves
                // the field null when the drive sub-device, its model or the RAM configuration is
                // absent.
                _parametersBeforeTopologyUpdate = GetDeviceBrickModel()?.GetConfiguration(RamConfig)?.GetParameters();
                // module stays null when the dictionary has no OB1 entry, which both following
                // checks treat as no match.
                devicesToBeLoaded.TryGetValue("DEV#Drive$DEV#OB1", out string module);
                // When a module path containing EtherNet is about to be loaded and the topology is
                // not yet initialized, OB1 is forced to the None module instead. This happens both
                // in the three DeviceModuleToLoad attributes and in the dictionary the base will
                // use.
                if (!string.IsNullOrEmpty(module) && module.Contains("EtherNet") && !string.IsNullOrEmpty(module) && devicesToBeLoaded.Count != 0 && !_systemDevice.IsTopologyInitialized)
                {
                    // DeviceModuleToLoad attributes for OB1 in each copy. All three must exist for
                    // any of them to be written, which keeps the copies consistent with each
                    // other.
                    var tempConfiguration = _systemDevice?.ParametersManager?.GetAttribute("MDL#Topology|CFG#Drive_Temp|CFG#OB1_Temp|ATB#DeviceModuleToLoad");
                    var currentConfiguration = _systemDevice?.ParametersManager?.GetAttribute("MDL#Topology|CFG#Drive_Current|CFG#OB1_Current|ATB#DeviceModuleToLoad");
                    var newConfiguration = _systemDevice?.ParametersManager?.GetAttribute("MDL#Topology|CFG#Drive_New|CFG#OB1_New|ATB#DeviceModuleToLoad");
                    if (tempConfiguration != null && currentConfiguration != null && newConfiguration != null)
                    {
                        string value = "data\\None.v1";
                        List<string> values = new List<string> { value };
                        tempConfiguration.ChangeFrom(this, values, true);
                        currentConfiguration.ChangeFrom(this, values, true);
                        newConfiguration.ChangeFrom(this, values, true);
                    }
                    // The dictionary entry is replaced even when one of the three attributes was
                    // missing and nothing was written to them.
                    devicesToBeLoaded["DEV#Drive$DEV#OB1"] = "data\\None.v1";
                }
                // A second OB1 substitution replaces the plain Profinet module with its CAL
                // variant. This happens only when the VGP attribute reads exactly "9" and the
                // topology is not yet initialized. Any other VGP value, or a missing attribute
                // giving a null val, leaves the entry untouched.
                if (!string.IsNullOrEmpty(module) && module == "data\\FortisDtm.OB.Profinet")
                {
                    string val = _systemDevice?.ParametersManager?.GetAttribute(VGPPath).AsString();
                    if (devicesToBeLoaded.Count != 0 && val == "9" && !_systemDevice.IsTopologyInitialized)
                    {
                        var tempConfiguration = _systemDevice?.ParametersManager?.GetAttribute("MDL#Topology|CFG#Drive_Temp|CFG#OB1_Temp|ATB#DeviceModuleToLoad");
                        var currentConfiguration = _systemDevice?.ParametersManager?.GetAttribute("MDL#Topology|CFG#Drive_Current|CFG#OB1_Current|ATB#DeviceModuleToLoad");
                        var newConfiguration = _systemDevice?.ParametersManager?.GetAttribute("MDL#Topology|CFG#Drive_New|CFG#OB1_New|ATB#DeviceModuleToLoad");
                        const string value = "data\\FortisDtm.OB.Profinet.CAL";
                        if (tempConfiguration != null && currentConfiguration != null && newConfiguration != null)
                        {
                            var values = new List<string> { value };
                            tempConfiguration.ChangeFrom(this, values, true);
                            currentConfiguration.ChangeFrom(this, values, true);
                            newConfiguration.ChangeFrom(this, values, true);
                        }
                        // The load dictionary gets the same module as the three configuration
                        // attributes above.
                        devicesToBeLoaded["DEV#Drive$DEV#OB1"] = value;
                    }
                }
                // Captures the current slot C safety identification values so AfterTopologyUpdate
                // can write them into the New configuration after the base update. Only card types
                // 136 and 143 are captured; other types or a missing card type leave the fields as
                // they were.
                if (_systemDevice?.ParametersManager?.GetElement("MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB3_Current") is IConfiguration currentOptionCardSlotC)
                {
                    string cardType = currentOptionCardSlotC.GetParameter("OB3_Identification")?.GetAttribute("OB3_CardType")?.AsString();
                    if (!string.IsNullOrEmpty(cardType))
                    {
                        if (cardType.Equals("136") || cardType.Equals("143"))
                        {
                            string paramBasePath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB3_Current|PRM#OB3_Identification|ATB#";
                            // Each attribute is read separately, and a missing one leaves its
                            // field unchanged rather than clearing it.
                            var currSmVersionAttr = _systemDevice?.ParametersManager?.GetAttribute(string.Format("{0}OB3_SM_Version", paramBasePath));
                            if (currSmVersionAttr != null)
                            {
                                _ob3CurrSmVersionAttrVal = currSmVersionAttr.AsString();
                            }
                            var currSmDtmPwdAttr = _systemDevice?.ParametersManager?.GetAttribute(string.Format("{0}OB3_SM_DTM_PWD", paramBasePath));
                            if (currSmDtmPwdAttr != null)
                            {
                                _ob3CurrSmDtmPwdAttrVal = currSmDtmPwdAttr.AsString();
                            }
                            var currSmDtmDrvPwdAttr = _systemDevice?.ParametersManager?.GetAttribute(string.Format("{0}OB3_SM_DTM_DRV_PWD", paramBasePath));
                            if (currSmDtmDrvPwdAttr != null)
                            {
                                _ob3CurrSmDtmDrvPwdAttrVal = currSmDtmDrvPwdAttr.AsString();
                            }
                        }
                    }
                }
                // When no Services module is requested, something else is being loaded and the
                // topology is uninitialized, the Services module is added. The service-module flag
                // in Temp is set to YES, and all three DeviceModuleToLoad attributes point at the
                // module before the dictionary entry is added.
                string moduleToBeLoadedInDrvPwdDataObj = string.Empty;
                devicesToBeLoaded.TryGetValue("DEV#Drive$DEV#Services", out moduleToBeLoadedInDrvPwdDataObj);
                if (string.IsNullOrEmpty(moduleToBeLoadedInDrvPwdDataObj) && devicesToBeLoaded.Count != 0)
                {
                    if (_systemDevice?.IsTopologyInitialized == false)
                    {
                        var tempConfiguration = _systemDevice?.ParametersManager?.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#Services_Temp|PRM#Services_Identification|ATB#Services_ServiceModuleLoaded");
                        tempConfiguration?.ChangeFrom(this, "YES", true);
                        var tempConfigurationDrv = _systemDevice?.ParametersManager?.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#Services_Temp|ATB#DeviceModuleToLoad");
                        var currentConfigurationDrv = _systemDevice?.ParametersManager?.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#Services_Current|ATB#DeviceModuleToLoad");
                        var newConfigurationDrv = _systemDevice?.ParametersManager?.GetAttribute("MDL#Topology|CFG#System_New|CFG#Drive_New|CFG#Services_New|ATB#DeviceModuleToLoad");
                        if (tempConfigurationDrv != null && currentConfigurationDrv != null && newConfigurationDrv != null)
                        {
                            const string value = "data\\DriveServicesModule";
                            List<string> values = new List<string> { value };
                            tempConfigurationDrv.ChangeFrom(this, values, true);
                            currentConfigurationDrv.ChangeFrom(this, values, true);
                            newConfigurationDrv.ChangeFrom(this, values, true);
                        }
                        // Added to the dictionary whether or not all three attributes were found,
                        // so the base service loads the Services module in either case.
                        devicesToBeLoaded.Add("DEV#Drive$DEV#Services", "data\\DriveServicesModule");
                    }
                }
                // The RSTP support flag is recomputed on every update with a non-null
                // devicesToBeLoaded, after the OB1 substitutions above.
                SetRstpAttribute();
            }
            // When switching between standard and expert mode, the option-board, MCE and Services
            // modules are put into both dictionaries so they are unloaded and loaded again.
            // Existing entries are kept, since each Add is guarded by ContainsKey.
            if (_systemDevice != null && _systemDevice.ModeChangingBetweenStandardAndExpert)
            {
                string obcurrentModuleType = string.Empty;
                string obtempModuleType = string.Empty;
                string obExpertModuleType = string.Empty;

                // Despite the variable names, the OB1 and OB2 paths both come from the Drive_Temp
                // configuration and MCE from System_Temp. GetModuleName strips braces from the
                // stored value, e.g. "{data\\X}" becomes "data\\X".
                var obcurrentConfiguration = _systemDevice?.ParametersManager?.GetAttribute("MDL#Topology|CFG#Drive_Temp|CFG#OB1_Temp|ATB#DeviceModuleToLoad");
                if (obcurrentConfiguration != null)
                {
                    obcurrentModuleType = GetModuleName(obcurrentConfiguration.AsString());
                }
                var obtempConfiguration = _systemDevice?.ParametersManager?.GetAttribute("MDL#Topology|CFG#Drive_Temp|CFG#OB2_Temp|ATB#DeviceModuleToLoad");
                if (obtempConfiguration != null)
                {
                    obtempModuleType = GetModuleName(obtempConfiguration.AsString());
                }
                var obExpertConfiguration = _systemDevice?.ParametersManager?.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#MCE_Temp|ATB#DeviceModuleToLoad");
                if (obExpertConfiguration != null)
                {
                    obExpertModuleType = GetModuleName(obExpertConfiguration.AsString());
                }


                // OB1 and OB2 entries are added even when their attribute was missing, in which
                // case the module path is an empty string. MCE is added only with a non-empty
                // path.
                if (devicesToBeUnloaded != null && !devicesToBeUnloaded.ContainsKey("DEV#Drive$DEV#OB1"))
                {
                    devicesToBeUnloaded.Add("DEV#Drive$DEV#OB1", obcurrentModuleType);
                }
                if (devicesToBeUnloaded != null && !devicesToBeUnloaded.ContainsKey("DEV#Drive$DEV#OB2"))
                {
                    devicesToBeUnloaded.Add("DEV#Drive$DEV#OB2", obtempModuleType);
                }
                if (devicesToBeUnloaded != null && !devicesToBeUnloaded.ContainsKey("DEV#Drive$DEV#MCE") && !string.IsNullOrEmpty(obExpertModuleType))
                {
                    devicesToBeUnloaded.Add("DEV#Drive$DEV#MCE", obExpertModuleType);
                }
                if (devicesToBeUnloaded != null && !devicesToBeUnloaded.ContainsKey("DEV#Drive$DEV#Services"))
                {
                    devicesToBeUnloaded.Add("DEV#Drive$DEV#Services", "data\\DriveServicesModule");
                }

                // The load side mirrors the unload side with the same module paths, so the modules
                // that are unloaded are loaded back.
                if (devicesToBeLoaded != null && !devicesToBeLoaded.ContainsKey("DEV#Drive$DEV#OB1"))
                {
                    devicesToBeLoaded.Add("DEV#Drive$DEV#OB1", obcurrentModuleType);
                }

                if (devicesToBeLoaded != null && !devicesToBeLoaded.ContainsKey("DEV#Drive$DEV#OB2"))
                {
                    devicesToBeLoaded.Add("DEV#Drive$DEV#OB2", obtempModuleType);
                }
                if (devicesToBeLoaded != null && !devicesToBeLoaded.ContainsKey("DEV#Drive$DEV#MCE") && !string.IsNullOrEmpty(obExpertModuleType))
                {
                    devicesToBeLoaded.Add("DEV#Drive$DEV#MCE", obExpertModuleType);
                }
                if (devicesToBeLoaded != null && !devicesToBeLoaded.ContainsKey("DEV#Drive$DEV#Services"))
                {
                    devicesToBeLoaded.Add("DEV#Drive$DEV#Services", "data\\DriveServicesModule");
                }

                // These additional modules go only into the unload dictionary, with fixed module
                // paths, and are not added to the load dictionary here.
                if (devicesToBeUnloaded != null && !devicesToBeUnloaded.ContainsKey("DEV#Drive$DEV#APMSEModule"))
                {
                    devicesToBeUnloaded.Add("DEV#Drive$DEV#APMSEModule", "data\\DriveAPMSEModule");
                }
                if (devicesToBeUnloaded != null && !devicesToBeUnloaded.ContainsKey("DEV#Drive$DEV#APMSE_LH_Module"))
                {
                    devicesToBeUnloaded.Add("DEV#Drive$DEV#APMSE_LH_Module", "data\\DriveAPMSE_LH_Module");
                }
                if (devicesToBeUnloaded != null && !devicesToBeUnloaded.ContainsKey("DEV#Drive$DEV#APMLSEModule"))
                {
                    devicesToBeUnloaded.Add("DEV#Drive$DEV#APMLSEModule", "data\\DriveAPMLSEModule");
                }
                if (devicesToBeUnloaded != null && !devicesToBeUnloaded.ContainsKey("DEV#Drive$DEV#AfeModule"))
                {
                    devicesToBeUnloaded.Add("DEV#Drive$DEV#AfeModule", "data\\DriveAfeModule");
                }
                if (devicesToBeUnloaded != null && !devicesToBeUnloaded.ContainsKey("DEV#Drive$DEV#BUModule"))
                {
                    devicesToBeUnloaded.Add("DEV#Drive$DEV#BUModule", "data\\DriveBUModule");
                }
            }
            // Called last so the base service sees every entry added or replaced above.
            base.BeforeTopologyUpdate(devicesToBeUnloaded, devicesToBeLoaded);
        }

        /// <summary>
        /// Runs after the base service has changed modules. It uses the RAM snapshot and slot C
        /// values stored by BeforeTopologyUpdate, so it depends on that method having run for the
        /// same update.
        /// </summary>
        protected override void AfterTopologyUpdate(Dictionary<string, string> unloadedDevices, Dictionary<string, string> loadedDevices)
        {
            IList<IParameter> newlyAddedPrms = new List<IParameter>();
            // Defaults to "1", which skips the new-parameter sync below. It changes only when the
            // drive model exposes DeviceConfigStatePrm as a DeviceConfigStateParameters.
            string deviceConfigurationState = "1";
            var newDrvConfiguration = GetDeviceBrickModel()?.GetConfiguration(RamConfig);
            IList<IParameter> afterTopologyUpdateParametersRAM = newDrvConfiguration?.GetParameters();
            DeviceConfigStateParameters drivePageStateValOb =
            GetDeviceBrickModel()?.GetConfiguration("DeviceConfigStateManagement")?.GetParameter("DeviceConfigStatePrm") as DeviceConfigStateParameters;
            if (drivePageStateValOb != null)
            {
              deviceConfigurationState = drivePageStateValOb.MultiConfState.ToString();
            }

            // New RAM parameters are copied to custom configurations only when the configuration
            // state is not 1 and a standard/expert mode change is in progress. Example: before ids
            // {A,B} and after ids {A,B,C} give the single new parameter C.
            if (deviceConfigurationState !="1") 
            {
                if (_systemDevice?.ModeChangingBetweenStandardAndExpert ?? false)
                {
                    // Only ids are compared, so a parameter that existed before the update but
                    // changed value is not treated as new.
                    List<string> beforeTopologyUpdateParameterID = _parametersBeforeTopologyUpdate.Select(x => x.Id).ToList();
                    List<string> afterTopologyUpdateParameterID = afterTopologyUpdateParametersRAM.Select(x => x.Id).ToList();
                    // Each id present after the update but absent from the snapshot is resolved
                    // against the RAM configuration. The Contains check keeps the same parameter
                    // from being listed twice.
                    foreach (string prmID in afterTopologyUpdateParameterID)
                    {
                        if (!beforeTopologyUpdateParameterID.Contains(prmID))
                        {
                            // The id is looked up in the same RAM configuration the post-update id
                            // list came from.
                            IParameter newAddedPrm = newDrvConfiguration?.GetParameter(prmID);
                            if (!newlyAddedPrms.Contains(newAddedPrm))
                            {
                                newlyAddedPrms.Add(newAddedPrm);
                            }
                        }
                    }
                    if (newlyAddedPrms.Count > 0)
                    {
                        UpdateValueInAvailableConfiguration(newlyAddedPrms);
                        newlyAddedPrms.Clear();
                    }
                }
            }
            // Restores the captured slot C values into the New configuration only when a DTM
            // password value was captured and the New slot C card type is 136 or 143. Within this
            // branch the version is written unconditionally, while the drive password is written
            // only when its captured value is non-empty.
            if (!string.IsNullOrEmpty(_ob3CurrSmDtmPwdAttrVal))
            {
                if (_systemDevice?.ParametersManager?.GetElement("MDL#Topology|CFG#System_New|CFG#Drive_New|CFG#OB3_New") is IConfiguration specificOCSlotC)
                {
                    string cardType = specificOCSlotC.GetParameter("OB3_Identification")?.GetAttribute("OB3_CardType")?.AsString();
                    if (!string.IsNullOrEmpty(cardType))
                    {
                        if (cardType.Equals("136") || cardType.Equals("143"))
                        {
                            var obNewSmVersion = _systemDevice?.ParametersManager?.GetAttribute("MDL#Topology|CFG#System_New|CFG#Drive_New|CFG#OB3_New|PRM#OB3_Identification|ATB#OB3_SM_Version");
                            // ChangeFromString writes the captured text into the New copy of each
                            // attribute.
                            obNewSmVersion?.ChangeFromString(this, _ob3CurrSmVersionAttrVal, true);

                            var newSmDtmPwdAttr = _systemDevice?.ParametersManager?.GetAttribute("MDL#Topology|CFG#System_New|CFG#Drive_New|CFG#OB3_New|PRM#OB3_Identification|ATB#OB3_SM_DTM_PWD");
                            newSmDtmPwdAttr?.ChangeFromString(this, _ob3CurrSmDtmPwdAttrVal, true);
                            
                            var newSmDtmDrvPwdAttr = _systemDevice?.ParametersManager?.GetAttribute("MDL#Topology|CFG#System_New|CFG#Drive_New|CFG#OB3_New|PRM#OB3_Identification|ATB#OB3_SM_DTM_DRV_PWD");
                            if (!string.IsNullOrEmpty(_ob3CurrSmDtmDrvPwdAttrVal))
                            {
                                newSmDtmDrvPwdAttr?.ChangeFromString(this, _ob3CurrSmDtmDrvPwdAttrVal, true);
                            }
                        }
                    }
                }
            }
            // Password clearing runs again with the dictionaries of what was actually unloaded and
            // loaded. A null dictionary makes the method throw internally, and it swallows that
            // exception.
            RemovePasswordForSafetyModule(unloadedDevices, loadedDevices);
            base.AfterTopologyUpdate(unloadedDevices, loadedDevices);
        }

        /// <summary>
        /// Sets the RSTP attribute based on the VGP attribute status.
        /// </summary>
        private void SetRstpAttribute()
        {
            // Writes 2 or 1 into the SupportRstpFunction value attribute. With Shadow in the
            // firmware version any VGP of 1 or more yields 2; otherwise VGP must reach 16.
            // Example: VGP "9" gives 2 for Shadow firmware and 1 otherwise.
            try
            {
                string vgpAttribValue = _systemDevice?.ParametersManager?.GetAttribute(VGPPath)?.AsString();
                // A missing or unparseable VGP value leaves the number at 0, which always selects
                // 1.
                uint.TryParse(vgpAttribValue, out uint vgpAttribValueInUInt);
                var supportRstpAttribute = _systemDevice?.ExtraDataParametersManager?.GetAttribute("MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#SupportRstpFunction|ATB#value");
                var firmwareVersion = _systemDevice?.ParametersManager?.GetAttribute("MDL#Topology|CFG#System_New|CFG#Drive_New|PRM#Drive_Identification|ATB#Drive_Firmware Version");
                // A missing firmware attribute or a null version string takes the else branch.
                if (firmwareVersion?.AsString() != null && firmwareVersion.AsString().Contains("Shadow"))
                {
                    supportRstpAttribute?.ChangeFrom(this, vgpAttribValueInUInt >= 1u ? 2 : 1, true);
                }
                else
                {
                    supportRstpAttribute?.ChangeFrom(this, vgpAttribValueInUInt >= 16u ? 2 : 1, true);
                }
            }
            catch (Exception)
            {
                // Exception reported in Reset Topology to be checked currently, Hence eating exception through this Try catch
            }
        }

        /// <summary>
        /// Updates the required option card for slot A based on the Name property of OB1_Identification parameter and the supported values of the attribute.
        /// </summary>
        /// <param name="optionBoardSlot1Path">The path of the option board slot 1.</param>
        private void UpdateRequiredOptioncardSlotA(string optionBoardSlot1Path)
        {
            // Labels offered as supported values for slot A, written to the name attribute's
            // SupportedValues property on every call.
            List<string> supportedValues = new List<string>()
            { "empty" ,
              "CANopen Daisy Chain (VW3A3608)",
              "CANOpen Open Terminal (VW3A3628)",
              "CANOpen Sub-D9 (VW3A3618)",
              "DeviceNet (VW3A3609)",
              "Digital and analog I/O (VW3A3203)",
              "EtherCAT (VW3A3601)",
              "Output relay (VW3A3204)",
              "Powerlink (VW3A3619)",
              "Profibus DPV1 (VW3A3607)",
              "Profinet (VW3A3627)",
              "Profinet (VW3A3627)",
              "None"};
            // Maps short card names to the long labels in the supported list. Names already in
            // long form, or unknown names, are not keys and stay as they are.
            Dictionary<string, string> nameProperty = new Dictionary<string, string>()
            { { "CANopen Daisy Chain" , "CANopen Daisy Chain (VW3A3608)" },
              { "CANOpen Open Terminal" , "CANOpen Open Terminal (VW3A3628)" },
              { "CANOpen Sub-D9" , "CANOpen Sub-D9 (VW3A3618)" },
              { "DeviceNet" , "DeviceNet (VW3A3609)" },
              { "Digital and analog I/O" , "Digital and analog I/O (VW3A3203)" },
              { "EtherCAT" , "EtherCAT (VW3A3601)" },
              { "Output relay" , "Output relay (VW3A3204)" },
              { "Powerlink" , "Powerlink (VW3A3619)" },
              { "Profibus DPV1" , "Profibus DPV1 (VW3A3607)" },
              { "Profinet" , "Profinet (VW3A3627)" }};

            try
            {
                // The path is built from the suffix, e.g. "Current" gives CFG#OB1_Current. If the
                // attribute is missing or not an IExtendedAttribute, nothing is changed.
                // parametersManager is dereferenced without ?., so a null there ends in the
                // swallowed exception.
                if (_systemDevice?.parametersManager.GetAttribute($"MDL#Topology|CFG#OB1_{optionBoardSlot1Path}|PRM#OB1_Identification|ATB#OB1_Name") is IExtendedAttribute optionCard1Name)
                {
                    IAttribute supportedAttribs = optionCard1Name.GetProperty(SupportedValues);
                    supportedAttribs?.ChangeFrom(this, supportedValues, true);
                    // A stored short name found among the keys is replaced by its mapped long
                    // label, so the name matches an entry in the supported list written just
                    // above.
                    if (nameProperty.ContainsKey(optionCard1Name.AsString()))
                    {
                        optionCard1Name.ChangeFrom(this, nameProperty[optionCard1Name.AsString()], true);
                    }
                    // After the write, whatever list the property returns is patched in place. The
                    // Powerlink label is appended if absent, and any bare "Profinet" entry is
                    // replaced by its long label.
                    if (supportedAttribs?.AsObject() is List<string> supportedAttributes)
                    {
                        if (!supportedAttributes.Contains("Powerlink (VW3A3619)"))
                        {
                            supportedAttributes.Add("Powerlink (VW3A3619)");
                        }
                        for (int i = 0; i < supportedAttributes.Count; i++)
                        {
                            if (supportedAttributes[i] == "Profinet")
                            {
                                supportedAttributes[i] = "Profinet (VW3A3627)";
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Exception reported in Reset Topology to be checked currently, Hence eating exception through this Try catch
            }
        }

        /// <summary>
        /// Updates the required option card for slot B based on the Name property of OB2_Identification parameter and the supported values attribute for the slot B card.
        /// </summary>
        /// <param name="optionBoardSlot2Path">The path of the option board slot 2.</param>
        private void UpdateRequiredOptioncardSlotB(string optionBoardSlot2Path)
        {
            // Slot B labels, written to the SupportedValues property of the OB2 name attribute.
            // Unlike slot A, the list is not patched in place afterwards.
            List<string> supportedValues = new List<string>()
            { "empty" ,
              "Analog Encoder interface (VW3A3422)",
              "Digital Encoder interface (VW3A3420)",
              "Digital Encoder interface (VW3A3420)",
              "Digital and analog I/O (VW3A3203)",
              "HTL Encoder interface (VW3A3424)",
              "Output relay (VW3A3204)",
              "Resolver (VW3A3423)",
              "None"};
            // Keys are matched exactly with ContainsKey, and a name that is not a key is left
            // unchanged.
            Dictionary<string, string> nameProperty = new Dictionary<string, string>()
            { { "Analog Encoder interface", "Analog Encoder interface (VW3A3422)"},
              { "Digital Encoder interface" , "Digital Encoder interface (VW3A3420)" },
              { "Digital and analog I/O" , "Digital and analog I/O (VW3A3203)" },
              { "HTL Encoder interface" , "HTL Encoder interface (VW3A3424)" },
              { "Output relay" , "Output relay (VW3A3204)" },
              { "Resolver " , "Resolver (VW3A3423)" }};

            try
            {
                // Same path pattern as slot A, with OB2 in place of OB1.
                if (_systemDevice?.parametersManager.GetAttribute($"MDL#Topology|CFG#OB2_{optionBoardSlot2Path}|PRM#OB2_Identification|ATB#OB2_Name") is IExtendedAttribute optionCard2Name)
                {
                    optionCard2Name.GetProperty(SupportedValues)?.ChangeFrom(this, supportedValues, true);
                    if (nameProperty.ContainsKey(optionCard2Name.AsString()))
                    {
                        optionCard2Name.ChangeFrom(this, nameProperty[optionCard2Name.AsString()], true);
                    }
                }
            }
            catch (Exception)
            {
                // Exception reported in Reset Topology to be checked currently, Hence eating exception through this Try catch
            }
        }

        /// <summary>
        /// Updates the required option card for slot C based on the Name property of OB3_Identification parameter and the supported values attribute for the slot C card.
        /// </summary>
        /// <param name="optionBoardSlot3Path">The path of the option board slot 3.</param>
        private void UpdateRequiredOptioncardSlotC(string optionBoardSlot3Path)
        {
            // Slot C labels, written to the SupportedValues property of the OB3 name attribute.
            List<string> supportedValues = new List<string>()
            {
              "empty" ,
              "CIP Safety (VW3A3809)",
              "Safety Module Advanced (VW3A3802)",
              "PROFIsafe (VW3A3807)",
              "None"
            };
            // Only one short name is converted for slot C.
            Dictionary<string, string> nameProperty = new Dictionary<string, string>()
            { { "Safety module", "Safety Module Advanced (VW3A3802)" }};

            try
            {
                // Same path pattern with OB3; the OB3_Identification parameter also holds the
                // password attributes that RemovePasswordForSafetyModule clears.
                if (_systemDevice?.parametersManager.GetAttribute($"MDL#Topology|CFG#OB3_{optionBoardSlot3Path}|PRM#OB3_Identification|ATB#OB3_Name") is IExtendedAttribute optionCard3Name)
                {
                    optionCard3Name.GetProperty(SupportedValues)?.ChangeFrom(this, supportedValues, true);
                    if (nameProperty.ContainsKey(optionCard3Name.AsString()))
                    {
                        optionCard3Name.ChangeFrom(this, nameProperty[optionCard3Name.AsString()], true);
                    }
                }
            }
            catch (Exception)
            {
                // Exception reported in Reset Topology to be checked currently, Hence eating exception through this Try catch
            }
        }

        /// <summary>
        /// Gets the module name from the attribute value string.
        /// </summary>
        /// <param name="attribValue">The attribute value string.</param>
        /// <returns>The module name.</returns>
        private string GetModuleName(string attribValue)
        {
            // Copies every character except '{' and '}'. A null input throws inside the try, so
            // the method returns an empty string.
            StringBuilder moduleName = new StringBuilder();
            try
            {
                string moduleTypeWithSpecialCharacters = attribValue;
                for (int i = 0; i < moduleTypeWithSpecialCharacters.Length; i++)
                {
                    switch (moduleTypeWithSpecialCharacters[i])
                    {
                        case '{':
                            continue;
                        case '}':
                            continue;
                        default:
                            moduleName.Append(moduleTypeWithSpecialCharacters[i]);
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // Exception reported in Reset Topology to be checked currently, Hence eating exception through this Try catch
            }

            return moduleName.ToString();
        }

        private IModel GetDeviceBrickModel()
        {
            // Returns the DeviceParameters model of the Drive sub-device. The result is null when
            // the system device, its SubDevices, the Drive entry or that entry's ParametersManager
            // is missing, or when any call throws.
            IModel deviceBrickModel = null;
            try
            {
                if (_systemDevice?.SubDevices != null)
                {
                    var drvDtm = _systemDevice.SubDevices.ContainsKey(Drive) ? _systemDevice.SubDevices[Drive] : null;
                    if (drvDtm?.ParametersManager != null)
                    {
                        deviceBrickModel = drvDtm?.ParametersManager.GetModel("DeviceParameters");
                    }
                }
            }
            catch (Exception)
            {
                // Exception reported in Reset Topology to be checked currently, Hence eating exception through this Try catch
            }
            return deviceBrickModel;
        }

        /// <summary>
        /// Responsible for synchronizing the Ram configuration with Available configuration (custom config X)
        /// </summary>
        /// <param name="parameterList"></param>
        private void UpdateValueInAvailableConfiguration(IList<IParameter> parameterList)
        {
            // The try wraps the whole loop, so an exception on one parameter stops processing of
            // all remaining parameters.
            try
            {
                IModel drvModel = GetDeviceBrickModel();
                foreach (IParameter parameter in parameterList)
                {
                    // The excluded group is fetched again for each parameter. If the model or the
                    // group is missing, nothing at all is written.
                    IList<IParameter> excludedParams = drvModel?.GetGroup("MultiConfigExcludedParams")?.GetParameters();
                    if (excludedParams != null)
                    {
                        if (!excludedParams.Contains(parameter))
                        {
                            IDeviceBrick drvDtm = _systemDevice.SubDevices.ContainsKey(Drive) ? _systemDevice.SubDevices[Drive] : null;
                            if (drvDtm != null)
                            {
                                if (drvDtm.ParametersManager != null)
                                {
                                    CommonDtmShared.DriveFunctionsUtility driveFunctionsUtility = new CommonDtmShared.DriveFunctionsUtility();
                                    // Each flag is read from the drive's offline device state. A
                                    // true flag means the RAM value is copied into that custom
                                    // configuration's attribute.
                                    bool configStateCus1 = driveFunctionsUtility.ReadDeviceStateParamOffline(drvDtm, "CusConf1Value");
                                    bool configStateCus2 = driveFunctionsUtility.ReadDeviceStateParamOffline(drvDtm, "CusConf2Value");
                                    bool configStateCus3 = driveFunctionsUtility.ReadDeviceStateParamOffline(drvDtm, "CusConf3Value");
                                    if (parameter != null)
                                    {
                                        // The RAM Value attribute is looked up by the parameter's
                                        // id, and its Parent, when a BaseDeviceParameter, receives
                                        // up to three writes. Example: with flags true, false,
                                        // true, CusConf1Value and CusConf3Value get the RAM value
                                        // and CusConf2Value is left alone.
                                        IExtendedAttribute driveValue = drvModel?.GetConfiguration(RamConfig)?.GetParameter(parameter.Id)?.GetAttribute("Value");
                                        // ramValue is null when the parameter has no Value
                                        // attribute, and it is passed on as it is.
                                        string ramValue = parameter.GetAttribute("Value")?.AsString();
                                        if (driveValue != null)
                                        {
                                            if (driveValue.Parent is BaseDeviceParameter parent)
                                            {
                                                if (configStateCus1)
                                                {
                                                    parent.SetAttributeValue("CusConf1Value", ramValue, true);
                                                }
                                                if (configStateCus2)
                                                {
                                                    parent.SetAttributeValue("CusConf2Value", ramValue, true);
                                                }
                                                if (configStateCus3)
                                                {
                                                    parent.SetAttributeValue("CusConf3Value", ramValue, true);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Exception reported in Reset Topology to be checked currently, Hence eating exception through this Try catch
            }
        }

        /// <summary>
        /// Removes password attributes when hardwired or profisafe option card and service file are loaded
        /// </summary>
        /// <param name="devicesToBeUnloaded"> collection of device paths to be unloaded</param>
        /// <param name="devicesToBeloaded"> collection of device paths to be loaded</param>
        private void RemovePasswordForSafetyModule(Dictionary<string, string> devicesToBeUnloaded, Dictionary<string, string> devicesToBeloaded)
        {
            // The three OB3_SM_DTM_PWD paths for the Current, Temp and New copies of slot C.
            var attributePathList = new List<string>()
            {
                $"MDL#Topology|CFG#OB3_{CurrentModule}|PRM#OB3_Identification|ATB#OB3_SM_DTM_PWD",
                $"MDL#Topology|CFG#OB3_{TempModule}|PRM#OB3_Identification|ATB#OB3_SM_DTM_PWD",
                $"MDL#Topology|CFG#OB3_{NewModule}|PRM#OB3_Identification|ATB#OB3_SM_DTM_PWD"
            };
            try
            {
                // Both an unload and a load entry for OB3 are required. A load without an unload,
                // or the reverse, leaves the passwords alone, and a null dictionary throws here
                // into the swallowed exception.
                devicesToBeUnloaded.TryGetValue("DEV#Drive$DEV#OB3", out string moduleToBeUnloaded);
                devicesToBeloaded.TryGetValue("DEV#Drive$DEV#OB3", out string moduleToBeloaded);
                if (!string.IsNullOrEmpty(moduleToBeUnloaded) && !string.IsNullOrEmpty(moduleToBeloaded) && IsProfisafeOrHardwiredModulePresent(moduleToBeloaded, moduleToBeUnloaded))
                {
                    foreach (string attributePath in attributePathList)
                    {
                        var smPasswordAttribute = _systemDevice?.ParametersManager?.GetAttribute(attributePath);
                        // Each attribute found is set to an empty string; missing ones are
                        // skipped.
                        smPasswordAttribute?.ChangeFrom(this, string.Empty, true);
                    }
                }
            }
            catch (Exception)
            {
                // Exception reported in Reset Topology to be checked currently, Hence eating exception through this Try catch
            }
        }
        /// <summary>
        /// Determines if a Profisafe or hardwired module is present based on the modules to be loaded and unloaded.
        /// </summary>
        /// <param name="moduleToBeloaded">The module to be loaded.</param>
        /// <param name="moduleToUnBeloaded">The module to be unloaded.</param>
        /// <returns>True if a Profisafe or hardwired module is present, otherwise false.</returns>
        private bool IsProfisafeOrHardwiredModulePresent(string moduleToBeloaded, string moduleToUnBeloaded)
        {
            // Stays false unless one of the substring conditions holds. A null argument makes
            // Contains throw, which is swallowed, so the result remains false. Example: a loaded
            // path containing the Profisafe module path gives true through condition2, whatever
            // the unloaded path is.
            bool isModulePresent = false;
            try
            {
                bool condition1 = moduleToUnBeloaded.Contains("data\\FortisDtm.OB.Safety.V2") && (moduleToBeloaded.Contains("data\\FortisDtm.OB.Profisafe") || moduleToBeloaded.Contains("data\\FortisDtm.OB.Safety"));
                bool condition2 = moduleToBeloaded.Contains("data\\FortisDtm.OB.Safety") || moduleToBeloaded.Contains("data\\FortisDtm.OB.Profisafe");
                if (condition1 || condition2)
                {
                    // Profisafe or hardwired module is being loaded
                    isModulePresent = true;
                }
                else
                {
                    isModulePresent = false; // Neither profisafe nor hardwired module is being loaded
                }
            }
            catch (Exception)
            {
                // Exception reported in Reset Topology to be checked currently, Hence eating exception through this Try catch
            }
            return isModulePresent;
        }
    }
}
