/*
 * Keeps a drive's parameter model in step with its stored configurations. It copies attribute
 * values between the working "Value" attribute and saved-configuration attributes such as
 * Conf0Value or OemConf0Value, restores them, and applies OEM and default factory settings. It
 * also follows the multi-configuration state. The shared modelCopier is reset, given attribute
 * pairs and often an exclusion group, then run with ramConfiguration as both source and target.
 * Copies into "Value" are wrapped in DisableConsistency and EnableConsistency, with the enable in
 * a finally block. CNF1, CNF2, CHM and the active-configuration attribute feed MultiConf,
 * ActiveConf and ActiveConfig, which set the function-module labels and icons.
 */
using ArchitectureLayer.Services;
using CommonDtmComponent.CommonDtmParameterManager;
using CommonDtmShared;
using CommonParameterTemplates;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using System.Globalization;
namespace FortisParametersManager
{
    public partial class FortisParametersManagerBrick : CommonDtmComponent.CommonDtmParameterManager.DtmParameterManagerBrick, IAsynchronousServiceLauncher
    {
        /// <summary>
        /// Clear visibility list to display all hiddent paramters
        /// </summary>
        public void ClearVisibilityList()
        {
            // Two steps run here. PCD's Value is first set to 0, then each parameter in the
            // ProtectableParameterList group has Hidden set back to "false". Any exception stops
            // the remaining steps and is discarded.
            try
            {
                string protectableParameterList = "ProtectableParameterList";

                if (deviceModel != null)
                {
                    // The group is looked up before the PCD reset, but the two steps are
                    // independent. A missing group skips only the unhiding, and a null
                    // ramConfiguration skips only the PCD reset.
                    IGroup paramListGroup = deviceModel.GetGroup(protectableParameterList);

                    if (ramConfiguration != null)
                    {
                        IParameter protectablePrm = ramConfiguration.GetParameter("PCD");

                        if (protectablePrm != null)
                        {
                            IExtendedAttribute protectablePrmValue = protectablePrm.GetAttribute("Value");
                            if (protectablePrmValue != null)
                                protectablePrmValue.ChangeFrom(this, 0, true);
                        }
                    }

                    if (paramListGroup != null)
                    {
                        IList<IParameter> protectableparamList = paramListGroup.GetParameters();

                        if (protectableparamList != null)
                        {
                            foreach (IParameter protectableParam in protectableparamList)
                            {
                                // Only parameters that have a Hidden attribute reading true are
                                // changed. Parameters without the attribute, or already visible,
                                // are left untouched.
                                if (protectableParam.GetAttribute("Hidden") != null && protectableParam.GetAttribute("Hidden").AsBoolean() == true)
                                {
                                    protectableParam.GetAttribute("Hidden").ChangeFrom(this, "false", true);
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Customize oem factory
        /// </summary>
        public void CustomizeOemFactorySettings()
        {
            // The OEM snapshot is taken in three stages. Every Value in the RAM configuration is
            // copied into OemConf0Value, the factory values are refreshed per mnemonic, and then
            // the two Modbus IO profile parameters are handled.
            try
            {
                // Reset drops the attribute pairs and settings left by an earlier copy, so only
                // the Value to OemConf0Value pair below is applied.
                modelCopier.Reset();
                modelCopier.AddAttributeToCopy("Value", "OemConf0Value");
                modelCopier.CopyConfiguration(ramConfiguration, ramConfiguration, true);

                foreach (var listKeyMnemo in ActiveGP.dicoParamByMnemo.Keys)
                {
                    // Only the entry whose key equals BrhParam takes the bit-splitting path. Every
                    // other mnemonic goes through the generic factory-value update with the active
                    // parser.
                    if (listKeyMnemo == BrhParam)
                    {
                        BrhParametersOemSettings(ActiveGP.dicoParamByMnemo[listKeyMnemo]);
                    }
                    else
                        UpdateParameterFactoryValueAttribute(this, listKeyMnemo, ActiveGP.dicoParamByMnemo[listKeyMnemo], ActiveGP.ps3Interpreter);

                }
                // These run after the whole mnemonic loop, advanced profile first. An exception
                // earlier in the method means neither runs.
                CustomizeOemFactorySettingsForModbusIoProfileParam("ModbusTCPIOAdvanceProfile");
                CustomizeOemFactorySettingsForModbusIoProfileParam("ModbusTCPIOProfile");
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Customize the default factory settings
        /// </summary>
        public void CustomizeZallanexFactorySettings()
        {
            try
            {
                // isZallanexFactory is true for the whole loop and is set back to false after it
                // on the normal path. Every mnemonic in ActiveGP.dicoParamByMnemo, BrhParam
                // included, goes through the generic factory-value update here.
                isZallanexFactory = true;
                foreach (var listKeyMnemo in ActiveGP.dicoParamByMnemo.Keys)
                {
                    UpdateParameterFactoryValueAttribute(this, listKeyMnemo, ActiveGP.dicoParamByMnemo[listKeyMnemo], ActiveGP.ps3Interpreter);
                }
                isZallanexFactory = false;
            }
            catch (Exception)
            {


            }
        }

        /// <summary>
        /// Reverses CustomizeOemFactorySettings. OemConf0Value is copied back into Value across the
        /// RAM configuration, then the two Modbus IO profile parameters are restored in the same
        /// order. Unlike the CopyConfiguration overloads, this method sets no exclusion group and
        /// makes no Disable/EnableConsistency calls.
        /// </summary>
        public void ExecuteOemFactorySettings()
        {
            try
            {
                modelCopier.Reset();
                modelCopier.AddAttributeToCopy("OemConf0Value", "Value");
                modelCopier.CopyConfiguration(ramConfiguration, ramConfiguration, true);
                ExecuteOemFactorySettingsForModbusIoProfileParam("ModbusTCPIOAdvanceProfile");
                ExecuteOemFactorySettingsForModbusIoProfileParam("ModbusTCPIOProfile");
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// This method is used to update preset parameter with edited configuration 0 value.
        /// </summary>
        public void UpdatePresetParameter()
        {
            try
            {
                // A null deviceModel throws here, and the catch below ends the method with no
                // preset changes.
                IGroup presetGroup = deviceModel.GetGroup(PresetGroupName);

                modelCopier.Reset();

                if (presetGroup != null)
                {
                    // The copier is reset inside the loop so each parameter gets exactly one
                    // Conf0Value to Value pair. CopyParameter is called with the same parameter as
                    // source and target, so the copy moves between two attributes of one
                    // parameter.
                    foreach (IParameter parameter in presetGroup.GetParameters())
                    {
                        modelCopier.Reset();
                        modelCopier.AddAttributeToCopy("Conf0Value", "Value");
                        modelCopier.CopyParameter(parameter, parameter);
                    }
                    // Runs only after every preset parameter has been copied, so it sees the
                    // updated Value attributes.
                    GetListofPresetParameters(presetGroup);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// This method will copy configuraition (Eg: CNF1 to Value or CNF2 to value).
        /// </summary>
        /// <param name="sourceAttribute"></param>
        /// <param name="targetAttribute"></param>
        /// <param name="sourceConf"></param>
        /// <param name="targetConf"></param>
        public void CopyConfiguration(String sourceAttribute, String targetAttribute, IConfiguration sourceConf, IConfiguration targetConf)
        {
            // General copy between any two configurations. For example, ("Conf0Value", "Value",
            // ramConfiguration, ramConfiguration) overwrites Value with Conf0Value on every
            // parameter except those in MultiConfigExcludedParams. Consistency is disabled for the
            // whole copy, and the finally block re-enables it even when the copy throws.
            try
            {
                DisableConsistency();
                modelCopier.Reset();
                modelCopier.AddAttributeToCopy(sourceAttribute, targetAttribute);
                // groupToExclude is assigned on every call, so an exclusion group left by another
                // copy method is replaced. If the group is not found, the null result is assigned
                // as it is.
                IGroup multiConfigExcludedGroup = deviceModel.GetGroup("MultiConfigExcludedParams");
                modelCopier.groupToExclude = multiConfigExcludedGroup;
                modelCopier.CopyConfiguration(sourceConf, targetConf, true);
            }
            catch (Exception) { }
            finally
            {
                EnableConsistency();
            }
        }
        /// <summary>
        /// This method is used to copy parameters from value of ram configuration to respective configuration.
        /// </summary>
        /// <param name="targetConfName"></param>
        public void CopyConfiguration(string targetConfName)
        {
            // Saves the working values. Value is copied into targetConfName on every parameter
            // outside SaveRestoreExcludedParams. For example, "Conf1Value" fills Conf1Value from
            // Value with consistency left enabled. Only when the target is "Value" itself is
            // consistency switched off.
            try
            {
                if(targetConfName == "Value")
                {
                    DisableConsistency();
                }
                modelCopier.Reset();
                modelCopier.AddAttributeToCopy("Value", targetConfName);
                IGroup saveRestoreExcludedGroup = deviceModel.GetGroup("SaveRestoreExcludedParams");
                modelCopier.groupToExclude = saveRestoreExcludedGroup;
                modelCopier.CopyConfiguration(ramConfiguration, ramConfiguration, true);
            }
            catch (Exception) { }
            finally
            {
                // Mirrors the check in the try block, so EnableConsistency is only paired with a
                // DisableConsistency made by this call.
                if (targetConfName == "Value")
                {
                    EnableConsistency();
                }
            }
        }

        /// <summary>
        /// This method is used to restore configuration with saved configuration based on source configuration name.
        /// </summary>
        /// <param name="sourceConfName"></param>
        public void RestoreConfiguration(string sourceConfName)
        {
            try
            {
                // SetActiveConfiguration reads this flag and, while it is true, stops after
                // ApplySynchronizationVisibility instead of activating another configuration. A
                // restore therefore does not trigger a configuration switch.
                RestoreConfigurationInProgress = true;
                DisableConsistency();
                modelCopier.Reset();
                IGroup saveRestoreExcludedGroup = deviceModel.GetGroup("SaveRestoreExcludedParams");
                modelCopier.groupToExclude = saveRestoreExcludedGroup;
                // The saved attribute named by sourceConfName is copied into Value, the reverse of
                // CopyConfiguration(string). The same SaveRestoreExcludedParams group keeps
                // excluded parameters unchanged.
                modelCopier.AddAttributeToCopy(sourceConfName, "Value");
                modelCopier.CopyConfiguration(ramConfiguration, ramConfiguration, true);
                UpdateDeviceNameToEnvModel();
            }
            catch (Exception)
            {

            }
            finally
            {
                // EnableConsistency runs before the flag is cleared, so anything it triggers still
                // sees RestoreConfigurationInProgress as true.
                EnableConsistency();
                RestoreConfigurationInProgress = false;
            }
        }

        /// <summary>
        /// This method is used update parameters in this list
        /// </summary>
        /// <param name="listofParameters"></param>
        public void UpdateParameters(List<String> listofParameters)
        {
            // An empty list does nothing. A null list throws, because this method has no try
            // block. Non-empty lists go to the overload together with the active parser set
            // ActiveGP.
            if (listofParameters.Count > 0)
            {
                UpdateParameters(this, listofParameters, ActiveGP);
            }
        }

        /// <summary>
        /// This method is used to identify that the project is saved project
        /// </summary>
        /// <returns></returns>
        public bool IsSavedProject()
        {
            // Only reports the openingTheSavedProject field; nothing here sets it.
            return openingTheSavedProject;
        }

        /// <summary>
        /// Derives PWIC, PWRC and BAFC from the drive family and drive size read through
        /// systDevicePMPort. Nothing is written when the family is "Standard", the port is null, or
        /// either attribute is missing.
        /// </summary>
        public void UpdateBrickParameters(bool modifyTopology)
        {
            try
            {
                if (systDevicePMPort != null)
                {
                    IAttribute attribute = systDevicePMPort.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Family");

                    if (attribute != null)
                    {
                        String topology = attribute.AsString();

                        // Equals is an ordinal, case-sensitive comparison. A null string from
                        // AsString throws, and the catch ends the method.
                        if (!topology.Equals("Standard"))
                        {
                            IAttribute driveSize = systDevicePMPort.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_SIZE");

                            if (driveSize != null)
                            {
                                ushort pwic = 0;
                                ushort pwrc = 0;
                                ushort bafc = 0;
                                // Each known size maps to the same index for all three values,
                                // equal to the size number minus 64; for example, "67" gives 3.
                                // Any other size, or a null string (which falls to the missing
                                // default), leaves all three at 0.
                                switch (driveSize.AsString())
                                {
                                    case "65":
                                        pwic = 1;
                                        pwrc = 1;
                                        bafc = 1;
                                        break;
                                    case "66":
                                        pwic = 2;
                                        pwrc = 2;
                                        bafc = 2;
                                        break;
                                    case "67":
                                        pwic = 3;
                                        pwrc = 3;
                                        bafc = 3;
                                        break;
                                    case "68":
                                        pwic = 4;
                                        pwrc = 4;
                                        bafc = 4;
                                        break;
                                    case "69":
                                        pwic = 5;
                                        pwrc = 5;
                                        bafc = 5;
                                        break;
                                    case "70":
                                        pwic = 6;
                                        pwrc = 6;
                                        bafc = 6;
                                        break;
                                    case "71":
                                        pwic = 7;
                                        pwrc = 7;
                                        bafc = 7;
                                        break;
                                    case "72":
                                        pwic = 8;
                                        pwrc = 8;
                                        bafc = 8;
                                        break;
                                }

                                // PWIC is written for every non-standard family, before the
                                // family-specific branches.
                                UpdateValueAttribute("PWIC", pwic);

                                // For these two families only BAFC is written and PWRC keeps its
                                // current value. MultiDrive instead forces both PWRC and BAFC to 0
                                // regardless of size.
                                if (topology.Equals("MCELHD") || topology.Equals(APMLowHarmonic))
                                {
                                    UpdateValueAttribute("BAFC", bafc);
                                }else if(topology.Equals("MultiDrive"))
                                {
                                    UpdateValueAttribute("PWRC", 0);
                                    UpdateValueAttribute("BAFC", 0);
                                }
                                else if (ramConfiguration != null && !modifyTopology)
                                {
                                    // currentPWRValue stays 0 when PWRC, its Value attribute, or a
                                    // parsable displayed value is missing. The maximum below is
                                    // then simply the mapped value.
                                    ushort currentPWRValue = 0;
                                    IParameter pwrcParameter = ramConfiguration.GetParameter("PWRC");
                                    if (pwrcParameter != null)
                                    {
                                        IExtendedAttribute pwrcValue = pwrcParameter.GetAttribute("Value");
                                        if (pwrcValue != null)
                                            ushort.TryParse(pwrcValue.AsDisplayedValue(), out currentPWRValue);
                                    }

                                    // PWRC is never lowered when the topology is not being
                                    // modified. With size "67", a current PWRC of 5 stays 5 and a
                                    // current PWRC of 2 becomes 3. When modifyTopology is true,
                                    // the else branch writes the mapped value directly.
                                    UpdateValueAttribute("PWRC", currentPWRValue > pwrc ? currentPWRValue : pwrc);
                                }
                                else
                                {
                                    UpdateValueAttribute("PWRC", pwrc);
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Returns the monitored parameters that are not monitored settings parameters
        /// </summary>
        /// <returns></returns>
        public List<string> GetListOfMonitoredParameters()
        {
            // The result is always a new list, never null. Order and duplicates from
            // monitoredParameters are kept.
            List<String> monitoredParametersList = new List<String>();

            try
            {
                if (monitoredParameters != null)
                {
                    foreach (String monitoredParameter in monitoredParameters)
                    {
                        // When MonitoredSettingsParamList is null, no parameter passes this test,
                        // so the result is empty rather than the full list.
                        if (this.MonitoredSettingsParamList != null && !this.MonitoredSettingsParamList.Contains(monitoredParameter))
                        {
                            monitoredParametersList.Add(monitoredParameter);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }


            return monitoredParametersList;
        }


        #region PRIVATE_METHODS

        /// <summary>
        /// This method is used to Initialized any special parameters like Snaps, DOS, SCPS and ETC.
        /// </summary>
        public override void InitializeDtmSpecificHandlers()
        {
        }

        /// <summary>
        /// This method is used to release the event object jsut updated
        /// </summary>
        public override void ReleaseDtmSpecificHandlers()
        {
        }

        /// <summary>
        /// The protocol reported by systExtraPMPort is mirrored into the DriveProtocol Value and
        /// factory-value attributes. The configuration may be missing, which leaves both attributes
        /// null and skips the update. When the configuration is present it must contain
        /// DriveProtocol, because GetAttribute is called on that result without a null check.
        /// </summary>
        private void UpdateCurrentProtocol(string configurationName)
        {
            IExtendedAttribute drvProtocol = deviceModel.GetConfiguration(configurationName)?.GetParameter("DriveProtocol").GetAttribute("Value");
            IExtendedAttribute drvProtocolFactoryValue = deviceModel.GetConfiguration(configurationName)?.GetParameter("DriveProtocol").GetAttribute(AttributeFactoryvalue);
            if (systExtraPMPort != null)
            {
                IAttribute currentProtocol = systExtraPMPort.GetAttribute(CURRENT_COMM_PROTOCOL);
                if (currentProtocol != null && drvProtocol != null && drvProtocolFactoryValue != null)
                {
                    string strCurrentProtocol = currentProtocol.AsString();
                    // The comparison is case-insensitive and culture-invariant. Protocol ids other
                    // than the two constants leave both attributes unchanged.
                    if (strCurrentProtocol.Equals(MODBUS_TCP_ID, StringComparison.InvariantCultureIgnoreCase))
                    {
                        drvProtocol.ChangeFromString(this, "Modbus", true);
                        drvProtocolFactoryValue.ChangeFrom(this, "Modbus", true);

                    }
                    else if (strCurrentProtocol.Equals(ETHERNET_IP_ID, StringComparison.InvariantCultureIgnoreCase))
                    {
                        drvProtocol.ChangeFromString(this, "EthernetIP", true);
                        drvProtocolFactoryValue.ChangeFrom(this, "EthernetIP", true);

                    }
                }
            }
        }

        /// <summary>
        /// The lists are tested in the order Motor, Common, User. A name found in more than one
        /// list gets the first match, and a name found in none is NotClassified.
        /// </summary>
        public ParamType GetParamType(string fileName)
        {
            if (MotorParam.Contains(fileName))
                return ParamType.Motor;
            if (CommonParam.Contains(fileName))
                return ParamType.Common;
            if (UserParam.Contains(fileName))
                return ParamType.User;
            return ParamType.NotClassified;
        }

        /// <summary>
        /// Forces AllowModification to true and ProcessParameterModified to false. Each is written
        /// only when it currently holds the other value. systExtraPMPort is dereferenced without a
        /// check, so it must be set before this is called.
        /// </summary>
        private void ResetAnyPesistedAttributes()
        {
            IAttribute orAttri = systExtraPMPort.GetAttribute("MDL#Environment|CFG#ApplicativeStates|ATB#AllowModification");
            if (orAttri != null && orAttri.AsBoolean() == false)
            {
                orAttri.ChangeFrom(this, true, true);
            }

            IAttribute ppmodifyAtri = systExtraPMPort.GetAttribute("MDL#Environment|CFG#ApplicativeStates|ATB#ProcessParameterModified");
            if (ppmodifyAtri != null && ppmodifyAtri.AsBoolean() == true)
            {
                ppmodifyAtri.ChangeFrom(this, false, true);
            }
        }


        /// <summary>
        /// This method will call Update PWVU Method
        /// </summary>
        private void ResetPwvuValue()
        {
            UpdatePWVUParameter(ramConfiguration);
        }

        /// <summary>
        /// Clears the read-only property of Value on RAM-configuration parameters whose
        /// MutableValue equals GatingOff. Parameters lacking either attribute are skipped.
        /// </summary>
        private void ResetReadOnlyPropertyOfParameters()
        {
            if (ramConfiguration != null && deviceModel != null)
            {
                IList<IParameter> parameters = ramConfiguration.GetParameters();
                IGroup presetGroup = deviceModel.GetGroup(PresetGroupName);
                if (parameters != null)
                {
                    foreach (IParameter parameter in parameters)
                    {
                        IExtendedAttribute valueAttr = parameter.GetAttribute("Value");
                        IExtendedAttribute gatingAttr = parameter.GetAttribute("MutableValue");
                        if (valueAttr != null && gatingAttr != null)
                        {
                            if (gatingAttr.AsString().Equals(GatingOff))
                            {
                                IAttribute propertyAttr = valueAttr.GetProperty(PropertyReadonly);
                                if (propertyAttr != null && propertyAttr.AsBoolean() == true)
                                {
                                    // Parameters in the preset group keep their read-only state.
                                    // When the preset group itself is missing, the condition is
                                    // false and no parameter is changed.
                                    if (presetGroup != null && presetGroup.GetParameter(valueAttr.Parent.Id) == null)
                                        propertyAttr.ChangeFrom(this, false, true);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handler arguments are ignored; any change simply refreshes the spare-part tabs and
        /// functions.
        /// </summary>
        private void ServiceSparepartManagement_ValueChanged(object sender, IAttribute attribute)
        {
           UpdateTabsAndFunctionsForSparepartManagement();
        }


        private void BrhParametersOemSettings(IParameter parameter)
        {
            // brhRegisterValue stays 0 when the parameter is missing or the text does not parse, so every bit
            // then reads as low.
            int brhRegisterValue = 0;
            // Bits 0 through 6 inclusive are handled, so seven parameters are set: BrhParam
            // followed by 0, 1 and so on up to 6.
            int bitPosition = 6;

            if(parameter !=null && parameter is DeviceParameter)
            { 
                // NumberStyles.Any with the invariant culture allows signs, spaces and group
                // separators in CusConf0Value.
                int.TryParse((parameter as DeviceParameter).CusConf0Value, NumberStyles.Any, CultureInfo.InvariantCulture, out brhRegisterValue);
            }

            // The register value is turned into base-2 text padded to 16 characters, then reversed
            // so that index 0 is the least significant bit. For "5", the text "101" becomes
            // "0000000000000101", and after reversal indices 0 and 2 are '1'. A negative value
            // yields its 32-character two's-complement form, and its low bits are read the same
            // way.
            char[] bits = Convert.ToString(brhRegisterValue, 2).PadLeft(16, '0').ToCharArray();

            Array.Reverse(bits);

            for (int bitNumber = 0; bitNumber <= bitPosition; bitNumber++)
            {
                // The mnemonic is BrhParam with the bit number appended. A missing parameter, or
                // one that is not a DeviceParameter, is skipped.
                string brhPrmMnemonicName = BrhParam + bitNumber;
                var brhParam = ramConfiguration?.GetParameter(brhPrmMnemonicName);
                var deviceParam = brhParam as DeviceParameter;
                if (deviceParam != null)
                {

                    // bits always has at least 16 entries, so indices 0–6 are in range. Continuing
                    // the "5" example, bits 0 and 2 get BrhParamHigh and bits 1, 3, 4, 5 and 6 get
                    // BrhParamLow.
                    if (bits!=null && bits.Length >= bitNumber && bits[bitNumber].ToString().Equals("1"))
                        deviceParam.DisplayedFactoryValue = BrhParamHigh;
                    else
                        deviceParam.DisplayedFactoryValue = BrhParamLow;

                    // After the factory value is set, the PropertyModifiedfs property of Value is
                    // set to false. The null-conditional calls let a missing Value or property
                    // pass silently.
                    brhParam.GetAttribute("Value")
                            ?.GetProperty(PropertyModifiedfs)?.ChangeFrom(this, false, true);
                }
            }
        }

        /// <summary>
        /// Handler arguments are ignored; any access-management change re-evaluates the
        /// change-password function.
        /// </summary>
        private void OnAccessManageValueChanged(object sender, IAttribute attribute)
        {
            EnableDisableCALChangePassword();
        }

        /// <summary>
        /// This method is used to update the ram configuration parameters
        /// </summary>
        /// <param name="listParamsMnemoToUpdate"></param>
        private void UpdateRamConfigurationParameter(List<string> listParamsMnemoToUpdate)
        {
            // Empty mnemonics are skipped. A null entry throws on Equals. A mnemonic not found in
            // ramConfiguration still reaches the overload, as a null parameter.
            foreach (string paramMnemo in listParamsMnemoToUpdate)
            {
                if (!paramMnemo.Equals(string.Empty))
                    UpdateRamConfigurationParameter(ramConfiguration.GetParameter(paramMnemo), false);
            }
        }

        /// <summary>
        /// This Method is used to create the list of unsaved config services.
        /// </summary>
        /// <returns></returns>
        private List<String> GetUnsavedConfs()
        {
            // Lists the services of configurations whose existence flag is false, always in the
            // order 0, 1, 2, 3. If only configuration 0 exists, the result is Config1Service,
            // Config2Service and Config3Service.
            List<String> unsavedConfigs = new List<String>();

            if (!_conf0Exists)
            {
                unsavedConfigs.Add(Config0Service);
            }

            if (!_conf1Exists)
            {
                unsavedConfigs.Add(Config1Service);
            }

            if (!_conf2Exists)
            {
                unsavedConfigs.Add(Config2Service);
            }

            if (!_conf3Exists)
            {
                unsavedConfigs.Add(Config3Service);
            }

            return unsavedConfigs;
        }

        /// <summary>
        /// This method is used to update the mulitconifg status to DSF.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="attribute"></param>
        public void UpdateConfigurationMode(object sender, IAttribute attribute)
        {
            // Nothing happens while factory settings are being applied. Otherwise the CNF1, CNF2
            // and CHM Value attributes are cached into fields, even during model loading. A
            // missing parameter throws, because this method has no try block.
            if (!factorySettingisInProgress)
            {
                cnf1Attribute = ramConfiguration.GetParameter("CNF1").GetAttribute("Value");
                cnf2Attribute = ramConfiguration.GetParameter("CNF2").GetAttribute("Value");
                chmAttribute = ramConfiguration.GetParameter("CHM").GetAttribute("Value");
                DriveFunctionsUtility driveFunctionsUtility = new DriveFunctionsUtility();

                if (!base.ModelLoadingInProgress)
                {
                    // If CNF1 or CNF2 is anything but "NO", MultiConf becomes "2" when CHM is "NO"
                    // and "3" otherwise. It becomes "1" only when all three are "NO". When CNF1
                    // and CNF2 are "NO" but CHM is not, MultiConf keeps its previous value.
                    if (!cnf1Attribute.AsString().Equals("NO") || !cnf2Attribute.AsString().Equals("NO"))
                    {
                        if (chmAttribute.AsString().Equals("NO"))
                        {
                            MultiConf = "2";
                        }
                        else
                        {
                            MultiConf = "3";
                        }
                    }
                    else if (cnf1Attribute.AsString().Equals("NO") && cnf2Attribute.AsString().Equals("NO") && chmAttribute.AsString().Equals("NO"))
                    {
                        MultiConf = "1";
                    }

                    // The resulting status is pushed together with the current ActiveConf, even
                    // when MultiConf was left unchanged.
                    driveFunctionsUtility.UpdateMultiConfStatus(dtmDeviceBrick, MultiConf, ActiveConf);
                }
            }

        }

        /// <summary>
        /// The function-module brick is found by the kernel domain id followed by agentMnemo.
        /// Without it, no label is updated.
        /// </summary>
        private void UpdateToolTipForTheMultiConfiguration()
        {
            string agentMnemo = "#FunctionModule#FunctionModule.CD.ParameterModel";

            string activeConfig0Id = "MDL#DEV#DriveFunctions|CFG#DEV#DriveFunctions|CFG#DriveV1Functions|CFG#MultiConfigService|CFG#ActiveSwitching|CFG#Config0Service|ATB#labelId";
            string activeConfig1Id = "MDL#DEV#DriveFunctions|CFG#DEV#DriveFunctions|CFG#DriveV1Functions|CFG#MultiConfigService|CFG#ActiveSwitching|CFG#Config1Service|ATB#labelId";
            string activeConfig2Id = "MDL#DEV#DriveFunctions|CFG#DEV#DriveFunctions|CFG#DriveV1Functions|CFG#MultiConfigService|CFG#ActiveSwitching|CFG#Config2Service|ATB#labelId";
            string activeConfig3Id = "MDL#DEV#DriveFunctions|CFG#DEV#DriveFunctions|CFG#DriveV1Functions|CFG#MultiConfigService|CFG#ActiveSwitching|CFG#Config3Service|ATB#labelId";

            ParametersManagerBrick functionManagerBrick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(dtmDeviceBrick.Kernel.DomainId + agentMnemo);

            if (functionManagerBrick != null)
            {
                IAttribute label = functionManagerBrick.GetElement(activeConfig0Id) as IAttribute;
                if (label != null && label != null)
                {
                    // The Config0 label is set whenever the attribute exists. The Config1–3 labels
                    // below also require their configuration's existence flag.
                    label.ChangeFrom(this, conf0Name, true);
                }

                IAttribute label1 = functionManagerBrick.GetElement(activeConfig1Id) as IAttribute;
                if (label1 != null && _conf1Exists && label1 != null)
                {
                    label1.ChangeFrom(this, conf1Name, true);
                }

                IAttribute label2 = functionManagerBrick.GetElement(activeConfig2Id) as IAttribute;
                if (label2 != null && _conf2Exists && label2 != null)
                {
                    label2.ChangeFrom(this, conf2Name, true);
                }

                IAttribute label3 = functionManagerBrick.GetElement(activeConfig3Id) as IAttribute;
                if (label3 != null && _conf3Exists && label3 != null)
                {
                    label3.ChangeFrom(this, conf3Name, true);
                }
            }

        }

        /// <summary>
        /// This method is used to update the config image icons
        /// </summary>
        /// <param name="activeConf"></param>
        public void UpdateTheConfImageIcons(string activeConf)
        {
            // Sets one configuration icon green and the other three grey. activeConf "1" to "4"
            // selects configurations 0 to 3. The change is applied only if the selected
            // configuration's existence flag is true; otherwise no icon changes. For example, "3"
            // with _conf2Exists true sets Conf2_Green.png and greys 0, 1 and 3. Any other value,
            // including null, takes the default and shows configuration 0 green without checking a
            // flag.
            string agentMnemo = "#FunctionModule#FunctionModule.CD.ParameterModel";
            string config0BitmapPath = "MDL#DEV#DriveFunctions|CFG#DEV#DriveFunctions|CFG#DriveV1Functions|CFG#MultiConfigService|CFG#ActiveSwitching|CFG#Config0Service|PRM#Icon|ATB#path";
            string conf0Green = "Bitmaps\\ATV9xx\\Conf0_Green.png";
            string conf0Grey = "Bitmaps\\ATV9xx\\Conf0_Grey.png";
            string config1BitmapPath = "MDL#DEV#DriveFunctions|CFG#DEV#DriveFunctions|CFG#DriveV1Functions|CFG#MultiConfigService|CFG#ActiveSwitching|CFG#Config1Service|PRM#Icon|ATB#path";
            string conf1Green = "Bitmaps\\ATV9xx\\Conf1_Green.png";
            string conf1Grey = "Bitmaps\\ATV9xx\\Conf1_Grey.png";
            string config2BitmapPath = "MDL#DEV#DriveFunctions|CFG#DEV#DriveFunctions|CFG#DriveV1Functions|CFG#MultiConfigService|CFG#ActiveSwitching|CFG#Config2Service|PRM#Icon|ATB#path";
            string conf2Green = "Bitmaps\\ATV9xx\\Conf2_Green.png";
            string conf2Grey = "Bitmaps\\ATV9xx\\Conf2_Grey.png";
            string config3BitmapPath = "MDL#DEV#DriveFunctions|CFG#DEV#DriveFunctions|CFG#DriveV1Functions|CFG#MultiConfigService|CFG#ActiveSwitching|CFG#Config3Service|PRM#Icon|ATB#path";
            string conf3Green = "Bitmaps\\ATV9xx\\Conf3_Green.png";
            string conf3Grey = "Bitmaps\\ATV9xx\\Conf3_Grey.png";

            // The same brick lookup as the tooltip method. If it is not found, no icon is touched.
            ParametersManagerBrick functionManagerBrick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(dtmDeviceBrick.Kernel.DomainId + agentMnemo);
            if (functionManagerBrick != null)
            {
                switch (activeConf)
                {
                    case "1":
                        {
                            if (_conf0Exists)
                            {
                                IAttribute image1 = functionManagerBrick.GetElement(config0BitmapPath) as IAttribute;
                                if (image1 != null && image1 != null)
                                {
                                    image1.ChangeFrom(this, conf0Green, true);
                                }

                                IAttribute image2 = functionManagerBrick.GetElement(config1BitmapPath) as IAttribute;
                                if (image2 != null && image2 != null)
                                {
                                    image2.ChangeFrom(this, conf1Grey, true);
                                }

                                IAttribute image3 = functionManagerBrick.GetElement(config2BitmapPath) as IAttribute;
                                if (image3 != null && image3 != null)
                                {
                                    image3.ChangeFrom(this, conf2Grey, true);
                                }

                                IAttribute image4 = functionManagerBrick.GetElement(config3BitmapPath) as IAttribute;
                                if (image4 != null && image4 != null)
                                {
                                    image4.ChangeFrom(this, conf3Grey, true);
                                }
                            }
                            break;
                        }
                    case "2":
                        {
                            if (_conf1Exists)
                            {
                                IAttribute image1 = functionManagerBrick.GetElement(config0BitmapPath) as IAttribute;
                                if (image1 != null && image1 != null)
                                {
                                    image1.ChangeFrom(this, conf0Grey, true);
                                }

                                IAttribute image2 = functionManagerBrick.GetElement(config1BitmapPath) as IAttribute;
                                if (image2 != null && image2 != null)
                                {
                                    image2.ChangeFrom(this, conf1Green, true);
                                }

                                IAttribute image3 = functionManagerBrick.GetElement(config2BitmapPath) as IAttribute;
                                if (image3 != null && image3 != null)
                                {
                                    image3.ChangeFrom(this, conf2Grey, true);
                                }

                                IAttribute image4 = functionManagerBrick.GetElement(config3BitmapPath) as IAttribute;
                                if (image4 != null && image4 != null)
                                {
                                    image4.ChangeFrom(this, conf3Grey, true);
                                }
                            }
                            break;
                        }
                    case "3":
                        {
                            if (_conf2Exists)
                            {
                                IAttribute image1 = functionManagerBrick.GetElement(config0BitmapPath) as IAttribute;
                                if (image1 != null && image1 != null)
                                {
                                    image1.ChangeFrom(this, conf0Grey, true);
                                }

                                IAttribute image2 = functionManagerBrick.GetElement(config1BitmapPath) as IAttribute;
                                if (image2 != null && image2 != null)
                                {
                                    image2.ChangeFrom(this, conf1Grey, true);
                                }

                                IAttribute image3 = functionManagerBrick.GetElement(config2BitmapPath) as IAttribute;
                                if (image3 != null && image3 != null)
                                {
                                    image3.ChangeFrom(this, conf2Green, true);
                                }

                                IAttribute image4 = functionManagerBrick.GetElement(config3BitmapPath) as IAttribute;
                                if (image4 != null && image4 != null)
                                {
                                    image4.ChangeFrom(this, conf3Grey, true);
                                }
                            }
                            break;
                        }
                    case "4":
                        {
                            if (_conf3Exists)
                            {
                                IAttribute image1 = functionManagerBrick.GetElement(config0BitmapPath) as IAttribute;
                                if (image1 != null && image1 != null)
                                {
                                    image1.ChangeFrom(this, conf0Grey, true);
                                }

                                IAttribute image2 = functionManagerBrick.GetElement(config1BitmapPath) as IAttribute;
                                if (image2 != null && image2 != null)
                                {
                                    image2.ChangeFrom(this, conf1Grey, true);
                                }

                                IAttribute image3 = functionManagerBrick.GetElement(config2BitmapPath) as IAttribute;
                                if (image3 != null && image3 != null)
                                {
                                    image3.ChangeFrom(this, conf2Grey, true);
                                }

                                IAttribute image4 = functionManagerBrick.GetElement(config3BitmapPath) as IAttribute;
                                if (image4 != null && image4 != null)
                                {
                                    image4.ChangeFrom(this, conf3Green, true);
                                }
                            }
                            break;
                        }
                    default:
                        {

                            IAttribute image1 = functionManagerBrick.GetElement(config0BitmapPath) as IAttribute;
                            if (image1 != null && image1 != null)
                            {
                                image1.ChangeFrom(this, conf0Green, true);
                            }

                            IAttribute image2 = functionManagerBrick.GetElement(config1BitmapPath) as IAttribute;
                            if (image2 != null && image2 != null)
                            {
                                image2.ChangeFrom(this, conf1Grey, true);
                            }

                            IAttribute image3 = functionManagerBrick.GetElement(config2BitmapPath) as IAttribute;
                            if (image3 != null && image3 != null)
                            {
                                image3.ChangeFrom(this, conf2Grey, true);
                            }

                            IAttribute image4 = functionManagerBrick.GetElement(config3BitmapPath) as IAttribute;
                            if (image4 != null && image4 != null)
                            {
                                image4.ChangeFrom(this, conf3Grey, true);
                            }
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// This method is used to set the active configuration
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="attribute"></param>
        private void SetActiveConfiguration(object sender, IAttribute attribute)
        {
            // bIsUpdated means nothing more is to be done. It becomes true when a change or upload
            // is in progress, when the value is empty, or when it equals ActiveConfig. The first
            // move from "NO" to "CNF0" only records the value and lights icon "1", without calling
            // ActivateByConfigName.
            bool bIsUpdated = false;
            string attributeValue = GetAttributeValue(attribute);
            if (!bConfigurationChangeInProgress && !uploadInProgress && (!String.IsNullOrEmpty(attributeValue)))
            {
                if (ActiveConfig == attributeValue)
                {
                    bIsUpdated = true;
                }
                else if (ActiveConfig == "NO" && attributeValue == "CNF0")
                {
                    ActiveConfig = attributeValue;
                    UpdateTheConfImageIcons("1");
                    bIsUpdated = true;
                }
            }
            else
            {
                bIsUpdated = true;
            }
            
            if(!bIsUpdated)
            {
                // Runs for every real change, before the restore check, so the synchronization
                // state is updated even during RestoreConfiguration.
                ApplySynchronizationVisibility();
                //Synchronization value should be updated before active config change
                if(RestoreConfigurationInProgress)
                {
                    bIsUpdated = true;
                }
            }
            if (!bIsUpdated)
            {
                // Full switch. For example, changing from "CNF0" to "CNF2" outside a restore makes
                // ActiveConf "3" and activates Conf2 when _conf2Exists. It then pushes the
                // multi-configuration status, shows icon "3" and refreshes the current-value
                // column header.
                ActiveConfig = attributeValue;
                ActivateByConfigName(ActiveConfig);
                DriveFunctionsUtility driveFunctionsUtility = new DriveFunctionsUtility();
                driveFunctionsUtility.UpdateMultiConfStatus(dtmDeviceBrick, MultiConf, ActiveConf);
                UpdateTheConfImageIcons(ActiveConf);
                UpdateGridColumnHeaderFromTheModel(COLUMN_NAME_CURRENT_VALUE);
            }

        }

        /// <summary>
        /// A null attribute gives an empty string, which SetActiveConfiguration treats as nothing
        /// to do.
        /// </summary>
        private static string GetAttributeValue(IAttribute attribute)
        {
            if (attribute == null)
                return string.Empty;
            return attribute.AsString();
        }

        /// <summary>
        /// This method is used to update the synchronization config visibility
        /// </summary>
        private void ApplySynchronizationVisibility()
        {
            // A null synchronizationAtt gives an empty string, which matches neither branch, so
            // nothing changes.
            string fileSynchressampref = synchronizationAtt != null ? synchronizationAtt.AsString() : string.Empty;
            if (fileSynchressampref == SynchronizedYes)
            {
                // When synchronized, all four configuration services are disabled regardless of
                // the multi-configuration state.
                if (dtmDeviceBrick != null && dtmDeviceBrick.FunctionManager != null)
                {
                    //Disable Config Presence for synchronized 
                    dtmDeviceBrick.FunctionManager.DisableFunctions(new string[] { Config0Service, Config1Service, Config2Service, Config3Service });
                }
            }
            else if (fileSynchressampref == "NO")
            {
                var model = dtmDeviceBrick?.ParametersManager?.GetModel(DevicePMModelId);
                var configuration = model?.GetConfiguration("DeviceConfigStateManagement");
                var deviceParam = configuration?.GetParameter("DeviceConfigStatePrm") as DeviceConfigStateParameters;

                if (deviceParam != null)
                {
                    // Only states "0" and "1" force MultiConf to "1" and disable the four
                    // services. Any other state, or a missing DeviceConfigStatePrm, leaves both
                    // untouched.
                    string mcState = deviceParam.MultiConfState.ToString();

                    if (mcState == "1" || mcState == "0")
                    {
                        MultiConf = "1";
                        if (dtmDeviceBrick != null && dtmDeviceBrick.FunctionManager != null)
                        {
                            dtmDeviceBrick.FunctionManager.DisableFunctions(new string[] { Config0Service, Config1Service, Config2Service, Config3Service });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method is used to Active configuration name by config name
        /// </summary>
        /// <param name="configName"></param>
        private void ActivateByConfigName(string configName)
        {
            // ActiveConf is set for CNF1–CNF3 even when that configuration does not exist; only
            // the activation is skipped. For example, "CNF3" without _conf3Exists gives ActiveConf
            // "4" and no activation, and the icon update for "4" then changes nothing either. "NO"
            // is handled like "CNF0". Any other name leaves ActiveConf unchanged and activates
            // nothing.
            switch (configName)
            {
                case "CNF0":
                    {
                        ActiveConf = "1";
                        ActivateConfiguration(eMultiConfId.Conf0);
                        break;
                    }
                case "CNF1":
                    {
                        
                            ActiveConf = "2";
                            if (_conf1Exists)
                            {
                                ActivateConfiguration(eMultiConfId.Conf1);
                            }
                            break;                      
                    }
                case "CNF2":
                    {
                        
                            ActiveConf = "3";
                            if (_conf2Exists)
                            {
                                ActivateConfiguration(eMultiConfId.Conf2);
                            }
                            break;                        
                    }
                case "CNF3":
                    {                        
                            ActiveConf = "4";
                            if (_conf3Exists)
                            {
                                ActivateConfiguration(eMultiConfId.Conf3);
                            }
                            break;                       
                    }
                case "NO":
                    {
                        ActiveConf = "1";
                        ActivateConfiguration(eMultiConfId.Conf0);
                        break;
                    }
            }
        }
        #endregion
    }
}
