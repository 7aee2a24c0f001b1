/*
 * Reacts to attribute and model events for a device parameter manager. It rebuilds enum ranges and
 * unit labels from the interpreter, switches device functions on or off from synchronization,
 * connection and modification states, and refreshes the displayed values of monitored parameters.
 * Per-configuration state lives in struct_GP instances in dicoGpByConfId, keyed by configuration
 * id. monitoredValue_ValueChanged reads those instances, and Releasing finalizes their
 * interpreters and empties them. Releasing detaches the handlers from their attributes before
 * calling base.Releasing, so any new subscription to these attributes needs a matching removal
 * there.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ArchitectureLayer.Services;
using CommonDtmComponent.CommonDtmParameterManager;
using CommonParameterTemplates;
using FortisInterpreter;
using ParametersManager.Architecture;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Descriptors.DataTypes.Mixed;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;


namespace FortisParametersManager
{
    public partial class FortisParametersManagerBrick : DtmParameterManagerBrick, IAsynchronousServiceLauncher
    {
        #region struct_GP

        /// <summary>
        /// Bundles what one configuration needs: its interpreter, a reverse map from a parameter's
        /// value attribute to its mnemonic, and a map from mnemonic to parameter. It is a class, so
        /// an instance taken from dicoGpByConfId is a shared reference, and clearing its maps in
        /// Releasing changes the stored entry itself.
        /// </summary>
        public class struct_GP
        {
            /// <summary>
            /// monitoredValue_ValueChanged uses it to turn raw long values into displayed text.
            /// Releasing calls FinalizePam on it while holding LockAccess.
            /// </summary>
            public IFortisInterpreter ps3Interpreter;
            /// <summary>
            /// Keyed by the attribute instance. monitoredValue_ValueChanged updates a display only
            /// when the changed attribute is a key here, and it uses the stored value to find the
            /// mnemonic.
            /// </summary>
            public Dictionary<IAttribute, string> dicoParamMnemoByAttValue = new Dictionary<IAttribute, string>();
            public Dictionary<string, IParameter> dicoParamByMnemo = new Dictionary<string, IParameter>();
        }
        #endregion struct_GP

        #region eConfID
        public enum eConfId
        {
            RAM = 0  // Configuration table "Config-0" used only for mutli-configuration safyRV4
        }
        #endregion
        #region ParamType

        public enum ParamType
        {
            Motor = 0,
            User = 1,
            Common = 2,
            NotClassified = 3

        }

        #endregion ParamType

        #region eMultiConfId

        /// <summary>
        /// These values are zero-based, while ActiveConf is one-based: in GetActiveConfiguration,
        /// ActiveConf "1" to "4" select CusConf0Value to CusConf3Value.
        /// </summary>
        public enum eMultiConfId
        {
            Conf0 = 0,  // Configuration table "Config-0" used for mutli-configuration services
            Conf1 = 1,  // Configuration table "Config-1" used for mutli-configuration services
            Conf2 = 2,  // Configuration table "Config-2" used for mutli-configuration services
            Conf3 = 3,  // Configuration table "Config-3" used for mutli-configuration services
        }
        #endregion eMultiConfId
        #region ParameterSelect
        private enum ParameterSet
        {
            None,
            Set1,
            Set2,
            Set3
        }
        #endregion ParameterSelect
        #region AttributeNames
        /// <summary>
        /// Attribute ids shared by the handlers. Value is passed to GetAttribute and also compared
        /// against AttributeChangedEventArgs.AttributeName, so changing it changes both lookups.
        /// </summary>
        private static class AttributeNames
        {
            public const string Value = "Value";
            public const string Editing = "editing";
            public const string ModbusAddress = "mbAddress";
        }
        #endregion AttributeNames

        #region UpdateEnumParameterAttributeRange "MOT:BAUDR"
        /// <summary>
        /// Updates the parameter attribute range.
        /// </summary>
        /// <param name="sMnemo">The mnemonic of the parameter having its displayedValue attribute's range updated</param>
        /// <param name="parameter">The parameter was updated</param>
        /// <param name="ps3Interpreter">The interpreter loaded for device</param>
        internal virtual void UpdateEnumParameterAttributeRange(object sender, string sMnemo, IParameter parameter, IFortisInterpreter ps3Interpreter)
        {
            // The whole update sits in a try with an empty catch. A failing interpreter call, or a
            // value attribute that is not an IExtendedAttribute, leaves both the range and
            // RangeChanged as they were.
            try
            {
                // Mnemonics in ignoredEnumMnemosForRangeUpdate keep their current range untouched.
                if (!ignoredEnumMnemosForRangeUpdate.Contains(sMnemo))
                {
                    IExtendedAttribute valueEnumAttribute = (IExtendedAttribute)parameter.GetAttribute(AttributeNames.Value);

                    StringBuilder modelRange = new StringBuilder();
                    
                    // The opening is exactly two characters long, and the separator test below
                    // relies on that length.
                    modelRange.Append("+{");

                    //Get the range which is rebuilded with name of each enum.
                    foreach (string value in ps3Interpreter.GetParameterPossibleValues(sMnemo).Keys)
                    {
                        // A length above 2 means at least one name is already written, so a
                        // separator is due. For possible values A and B the result is "+{A§B}";
                        // with no possible values it is "+{}".
                        if (modelRange.Length > 2)
                        {
                            modelRange.Append("§");
                        }

                        modelRange.Append(value);

                    }
                    
                    modelRange.Append("}");

                    //PM1PP01000615-EL021030 update the valueEnumAttribute range with a minus(or a plus) symbol at the first character of the range
                    if (valueEnumAttribute != null)
                    {
                        valueEnumAttribute.UpdateRange(modelRange.ToString());
                    }

                    //PM1PP01000552-EL21005 modify the RangeChanged attribute in order to update the bottom tables.
                    BooleanAttribute rangeChangedAtt = parameter.GetAttribute(RangeChangedAttributeName) as BooleanAttribute;
                    // The RangeChanged value is flipped rather than set. Every rebuild therefore
                    // produces a value change that listeners see, whatever the previous state was.
                    if (rangeChangedAtt != null)
                    {
                        bool rangeChanged = rangeChangedAtt.AsBoolean();
                        rangeChangedAtt.ChangeFrom(this, !rangeChanged, true);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion UpdateEnumParameterAttributeRange 26952
        #region UpdateParameterUnit

        /// <summary>
        /// Updates the parameter unit property type if there are any
        /// </summary>
        /// <param name="sMnemo">The mnemonic of the parameter having its unitLabel attribute's range updated</param>
        /// <param name="parameter">The parameter whose attribute was updated</param>
        /// <param name="ps3Interpreter">The interpreter loaded for device</param>
        protected virtual void UpdateParameterUnit(object sender, string sMnemo, IParameter parameter, IFortisInterpreter ps3Interpreter)
        {
            // Exceptions are caught and ignored, so a failed lookup leaves UnitLabel unchanged.
            try
            {
                // Only DeviceParameter carries UnitLabel here; any other IParameter is left alone.
                DeviceParameter deviceParameter = parameter as DeviceParameter;
              
                if (deviceParameter != null)
                {
                    string sUnitId = ps3Interpreter.GetParameterUnitId(sMnemo);

                    // The interpreter's unit id must be a key of dicoUnitParameterById, otherwise
                    // nothing changes. A null id makes ContainsKey throw, which the catch absorbs.
                    if ((dicoUnitParameterById != null) &&
                        (dicoUnitParameterById.ContainsKey(sUnitId)))
                    {
                        IParameter unitParameter = dicoUnitParameterById[sUnitId];
                        if (unitParameter != null)
                        {
                            // The text of the unit parameter's short-label attribute becomes
                            // UnitLabel, which monitoredValue_ValueChanged later appends to
                            // displayed values.
                            IExtendedAttribute unitLabelAttribute = (IExtendedAttribute)unitParameter.GetAttribute(AttributeShortlabel);
                            if (unitLabelAttribute != null)
                            {                               
                                deviceParameter.UnitLabel = unitLabelAttribute.AsString();
                            }
                        }
                    }
                }
            }
            catch (Exception )
            {
            }
        }

        #endregion UpdateParameterUnit


        #region Unregister listeners

        /// <summary>
        /// Removes listeners, finalizes each configuration's interpreter and clears shared state.
        /// Only then does it set m_Released and call base.Releasing, as the last steps.
        /// </summary>
        protected override void Releasing()
        {

            // One try wraps every step. An exception part way through skips everything after it,
            // including setting m_Released and calling base.Releasing.
            try
            {
                //unregister to the persisted groups modification
                if (deviceModel != null && persistedGroupNames != null)
                {
                    // Each path in persistedGroupNames is looked up again in deviceModel so that
                    // the five group handlers can be removed from that group.
                    foreach (string sGroupPath in persistedGroupNames)
                    {
                        IGroup group = deviceModel.GetGroup(sGroupPath);
                        group.OnParameterAdded -= DeviceModelGroupModified;
                        group.OnParameterRemoved -= DeviceModelGroupModified;
                        group.OnSubGroupAdded -= DeviceModelSubGroupAddedOrRemoved;
                        group.OnSubGroupRemoved -= DeviceModelSubGroupAddedOrRemoved;
                        group.OnGroupCleared -= DeviceModelGroupCleared;
                    }

                }

                // Topology, synchronization and handshake handlers are removed only when
                // systemDevice is set.
                if (systemDevice != null)
                {
                    if (_fortisTopologyHandler != null)
                    {
                        // The handler is a method of _fortisTopologyHandler, so it is detached
                        // through that same instance.
                        systemDevice.TopologyApplied -= _fortisTopologyHandler.OnTopologyApplied;
                    }

                    if (synchronizationAtt != null)
                    {
                        synchronizationAtt.ValueChanged -= synchronizationAtt_ValueChanged;
                    }

                    if (_isHandshakeDoneAttribute != null)
                    {
                        _isHandshakeDoneAttribute.ValueChanged -= OnAccessManageValueChanged;
                    }
                }

                // ServiceTool is removed from the kernel's element registry only if it is present
                // there.
                if ((kernel != null) && kernel.ElementsProvider.ContainsElement("ServiceTool"))
                {
                    kernel.ElementsProvider.UnregisterElement("ServiceTool");
                }

                if (editingMode != null)
                {
                    editingMode.ValueChanged -= editingMode_ValueChanged;
                }

                if (ServiceSparepartManagement != null)
                {
                    ServiceSparepartManagement.ValueChanged -= ServiceSparepartManagement_ValueChanged;
                }

                if (dtmSyncAttribute != null)
                {
                    dtmSyncAttribute.ValueChanged -= dtmSyncAttribute_ValueChanged;
                }

                if (refreshConfigStatusAtb != null)
                {
                    refreshConfigStatusAtb.ValueChanged -= refreshConfigStatusAtb_ValueChanged;
                }
                // The synchronization direction and FDR enable attributes share the handler
                // FdrEnableServedAttributesValueChanged, so each of them must be detached.
                if (_synchroDirectionParamAttribute != null)
                {
                    _synchroDirectionParamAttribute.ValueChanged -= FdrEnableServedAttributesValueChanged;
                }
                if (_fdrEnableParamAttribute != null)
                {
                    _fdrEnableParamAttribute.ValueChanged -= FdrEnableServedAttributesValueChanged;
                }
                if (fds1ValueAttribute != null)
                {
                    fds1ValueAttribute.ValueChanged -= Fds1ValueAttributeOnValueChanged;
                }
                if (fdr0ValueAttribute != null)
                {
                    fdr0ValueAttribute.ValueChanged -= Fds1ValueAttributeOnValueChanged;
                }
                if (cnfsAttribute != null)
                {
                    cnfsAttribute.ValueChanged -= SetActiveConfiguration;
                }
                // cnf1, cnf2 and chm all feed the same handler, UpdateConfigurationMode.
                if (cnf1Attribute != null)
                {
                    cnf1Attribute.ValueChanged -= UpdateConfigurationMode;
                }
                if (cnf2Attribute != null)
                {
                    cnf2Attribute.ValueChanged -= UpdateConfigurationMode;
                }
                if (chmAttribute != null)
                {
                    chmAttribute.ValueChanged -= UpdateConfigurationMode;
                }
                if (ap11Attribute != null)
                {
                    ap11Attribute.ValueChanged -= ap11Attribute_ValueChanged;
                }
                if (ap25Attribute != null)
                {
                    ap25Attribute.ValueChanged -= ap25Attribute_ValueChanged;
                }

                // Each bundle is finalized and cleared while holding LockAccess, one lock at a
                // time. Code that takes the same lock never sees a half-finalized interpreter or a
                // half-cleared map.
                foreach (struct_GP strGP in dicoGpByConfId.Values)
                {
                    lock (LockAccess)
                    {
                        //PM1PP_1000919 making PS3 instance eligible for GC
                        strGP.ps3Interpreter.FinalizePam();
                        // clear the references to attributes in values map
                        strGP.dicoParamMnemoByAttValue.Clear();
                        strGP.dicoParamByMnemo.Clear();
                    }
                }

                // The dictionary is emptied and GpOfRAM set to null after the loop, so neither
                // path reaches a bundle after release.
                dicoGpByConfId.Clear();
                GpOfRAM = null; // nullify the GP of RAM
                
                if (persistAttribute != null)
                {
                    persistAttribute.ValueChanged -= OnPersistAttributeValueChanged;
                }


                if (isPS3FdtAttr != null)
                {
                    isPS3FdtAttr.ValueChanged -= OnIsPS3FdtAttributeValueChanged;
                }

                if (currentDCInjection != null)
                {
                    currentDCInjection.ValueChanged -= currentInjectionAttribute_ValueChanged;
                }

                // These lists are cleared in place rather than set to null.
                if (_ethernetAdvanceList != null)
                {
                    _ethernetAdvanceList.Clear();
                }

                if (_optionEthernetParametersList != null)
                {
                    _optionEthernetParametersList.Clear();
                }

                if (_ethernetDeviceParametersList != null)
                {
                    _ethernetDeviceParametersList.Clear();
                }

                _securityParamList?.Clear();

                // m_Released is set before base.Releasing runs.
                m_Released = true;
                base.Releasing();
            }
            catch (Exception )
            {
            }
            
        }

        #endregion Unregister listeners


        #region AttributeHandling

        /// <summary>
        /// Gets the attribute of parameter from RAM. Only Read Operation Mode Should be used
        /// </summary>
        /// <param name="parameterId">Parameter ID.</param>
        /// <param name="attributeId">Attribute ID.</param>
        /// <returns></returns>
        protected IAttribute GetAttributeOfParameterFromRAM(string parameterId, string attributeId)
        {
            // Returns null when either id is null or empty, when ramConfiguration is null, or when
            // no parameter has that id. Otherwise it returns whatever GetAttribute gives for
            // attributeId.
            IAttribute attribute = null;
            IParameter parameter = null;
            if ((!String.IsNullOrEmpty(parameterId)) && (!String.IsNullOrEmpty(attributeId)) && (ramConfiguration != null))
            {
                parameter = ramConfiguration.GetParameter(parameterId);
                if (parameter != null)
                {
                    attribute = parameter.GetAttribute(attributeId);
                }
            }
            return attribute;
        }
        
        #endregion AttributeHandling

        #region ForceSetMultiConfig

        /// <summary>
        /// Gets the name of the configuration value parameter matching the active configuration.
        /// </summary>
        /// <param name="activeConf">The active configuration.</param>
        private string GetActiveConfiguration(string activeConf)
        {
            // Maps the one-based ActiveConf text to a zero-based parameter name: "1" gives
            // CusConf0Value and "4" gives CusConf3Value. Any other string, null included, matches
            // no case and returns the empty string.
            string confParam = string.Empty;
            string conf0 = "CusConf0Value";
            string conf1 = "CusConf1Value";
            string conf2 = "CusConf2Value";
            string conf3 = "CusConf3Value";

            switch (activeConf)
            {
                case "1":
                    confParam = conf0;
                    break;
                case "2":
                    confParam = conf1;
                    break;
                case "3":
                    confParam = conf2;
                    break;
                case "4":
                    confParam = conf3;
                    break;
            }
            return confParam;

        }

        #endregion ForceSetMultiConfig

        #region Synchronization and configuration updates

        /// <summary>
        /// Updates the grid column header from the model.
        /// </summary>
        /// <param name="columnName">Name of the column.</param>
        internal void UpdateGridColumnHeaderFromTheModel(string columnName)
        {
            // If the element lookup returns null, the null-conditional makes envModel null and the
            // method does nothing.
            ParametersManagerBrick brick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(MODEL_PATH);

            IModel envModel = brick?.GetModel(DevicePMModelId);

            if (envModel != null)
            {
                DeviceConfigStateParameters devParam = envModel.GetConfiguration("DeviceConfigStateManagement").GetParameter("DeviceConfigStatePrm") as DeviceConfigStateParameters;

                if (devParam != null)
                {
                    // Each name falls back to Conf0 to Conf3 when the model holds null or an empty
                    // string, so tool tips and headers never get a blank label.
                    conf0Name = devParam.GetAttributeValue("Conf0Name");
                    if (string.IsNullOrEmpty(conf0Name))
                    {
                        conf0Name = "Conf0";
                    }
                    conf1Name = devParam.GetAttributeValue("Conf1Name");
                    if (string.IsNullOrEmpty(conf1Name))
                    {
                        conf1Name = "Conf1";
                    }

                    conf2Name = devParam.GetAttributeValue("Conf2Name");
                    if (string.IsNullOrEmpty(conf2Name))
                    {
                        conf2Name = "Conf2";
                    }

                    conf3Name = devParam.GetAttributeValue("Conf3Name");
                    if (string.IsNullOrEmpty(conf3Name))
                    {
                        conf3Name = "Conf3";
                    }

                    // Tool tips are refreshed with the names just read, before any header text
                    // changes.
                    UpdateToolTipForTheMultiConfiguration();

                    // ActiveConf is one-based, so "1" uses conf0Name. For "2" to "4" the header
                    // changes only if the matching _confNExists flag is true; otherwise it keeps
                    // its current text. Any unrecognised value, null included, falls back to
                    // conf0Name.
                    switch (ActiveConf)
                    {
                        case "1":
                            ChangeGridColumnHeaderName(columnName, conf0Name);
                            break;
                        case "2":
                            if (_conf1Exists)
                            {
                                ChangeGridColumnHeaderName(columnName, conf1Name);
                            }
                            break;
                        case "3":
                            if (_conf2Exists)
                            {
                                ChangeGridColumnHeaderName(columnName, conf2Name);
                            }
                            break;
                        case "4":
                            if (_conf3Exists)
                            {
                                ChangeGridColumnHeaderName(columnName, conf3Name);
                            }
                            break;
                        default:
                            ChangeGridColumnHeaderName(columnName, conf0Name);
                            break;
                    }
                }
            }
        }

        #endregion Synchronization and configuration updates

        #region function dependending on status
        /// <summary>
        /// Event handler called when the FDR enable or synchronization direction attribute value changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="attribute"></param>
        private void FdrEnableServedAttributesValueChanged(object sender, IAttribute attribute)
        {
            // Does nothing unless all three attributes are present. The action area is switched on
            // only when FDR enable reads exactly ENABLE and the direction reads exactly STD
            // (case-sensitive); ENABLE with any other direction turns it off.
            if (_fdrEnableParamAttribute != null && _synchroDirectionParamAttribute != null && dtmActionAreaAttribute != null)
            {
                var fdr0 = _fdrEnableParamAttribute.AsString();
                var fds0 = _synchroDirectionParamAttribute.AsString();

                var areFdsFdrOn = fdr0.Equals("ENABLE") &&
                                  fds0.Equals("STD");
                dtmActionAreaAttribute.ChangeFrom(this, areFdsFdrOn);
            }
        }

        #endregion function dependending on status

        #region refresh configuration

        private void refreshConfigStatusAtb_ValueChanged(object sender, IAttribute attribute)
        {
            // Acts only when the refresh status turns true and the sync state is SYNC or NOCON. It
            // only disables RefreshConfiguration; enabling happens in
            // dtmSyncAttribute_ValueChanged on NOSYNC.
            if (dtmSyncAttribute != null && attribute.AsBoolean())
            {                
                if (dtmSyncAttribute.AsString() == "SYNC" || 
                    string.Equals(dtmSyncAttribute.AsString(), "NOCON", StringComparison.Ordinal))
                {
                    if (dtmDeviceBrick != null)
                    {
                        dtmDeviceBrick.FunctionManager.DisableFunctions(new[] { "RefreshConfiguration" });
                    }
                }
            }
        }

        #endregion refresh configuration

        #region synchronizationAttribute
        /// <summary>
        /// Manage the visibility of download/upload services.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="attribute"></param>
        private void dtmSyncAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            // When synchronizationAtt equals SynchronizedYes, SYNC disables RefreshConfiguration,
            // NOSYNC enables it, and other sync states change nothing. When it equals NO, the
            // function is disabled whatever the sync state. Any other synchronization value leaves
            // the function as it is.
            if (synchronizationAtt != null)
            {
                if (string.Equals(synchronizationAtt.AsString(), SynchronizedYes, StringComparison.Ordinal))
                {
                    if (string.Equals(attribute.AsString(), "SYNC", StringComparison.Ordinal))
                    {
                        if (dtmDeviceBrick != null)
                        {
                            dtmDeviceBrick.FunctionManager.DisableFunctions(new[] { "RefreshConfiguration" });
                        }
                    }
                    else if (string.Equals(attribute.AsString(), "NOSYNC", StringComparison.Ordinal))
                    {
                        if (dtmDeviceBrick != null)
                        {
                            dtmDeviceBrick.FunctionManager.EnableFunctions(new[] { "RefreshConfiguration" });
                        }
                    }
                }

                else if (string.Equals(synchronizationAtt.AsString(), "NO", StringComparison.Ordinal))
                {
                    if (dtmDeviceBrick != null)
                    {
                        dtmDeviceBrick.FunctionManager.DisableFunctions(new[] { "RefreshConfiguration" });
                    }
                }
            }
        }
        #endregion synchronizationAttribute

        #region DeviceModelModified

        /// <summary>
        /// These three handlers cover clearing, sub-group add or remove, and parameter add or
        /// remove on persisted groups. Each one only marks the group as persisted, and Releasing
        /// removes all three.
        /// </summary>
        private void DeviceModelGroupCleared(IGroup group)
        {
            group.Persisted = true;
        }

        private void DeviceModelSubGroupAddedOrRemoved(IGroup group, IGroup subGroup)
        {
            group.Persisted = true;
        }

        private void DeviceModelGroupModified(IGroup group, IParameter parameter)
        {
            group.Persisted = true;
        }

        #endregion DeviceModelModified

        #region allowModification
        /// <summary>
        ///  Method to update other components on the on switching modification mode, when allowModification attribute is updated
        /// </summary>
        /// <param name="sender">The owner of attribute.</param>
        /// <param name="attribute">The attribute.</param>
        private void allowModification_ValueChanged(object sender, IAttribute attribute)
        {
            // Menu state follows the attribute that raised the event, while the service switch
            // below reads the allowModification field.
            UpdateDeviceMenuState(attribute.AsBoolean());
            EnableDisableCALChangePassword();
            if (allowModification != null && allowModification.AsBoolean())
            {
                // When modification is allowed, MultiConfigurationService is enabled and
                // EnableOrDisableConfigurationService decides the per-configuration services.
                // Otherwise all five services are disabled together.
                dtmDeviceBrick.FunctionManager.EnableFunctions(new[] {"MultiConfigurationService"});
                EnableOrDisableConfigurationService();
            }
            else
            {
                dtmDeviceBrick.FunctionManager.DisableFunctions(new[]
                {
                    "MultiConfigurationService",
                    Config0Service,
                    Config1Service,
                    Config2Service,
                    Config3Service
                });
            }
            // Runs in both branches, after the services have been set, using the current
            // synchronization attribute.
            EnableDisableMultiConfigFunctions(synchronizationAtt);
        }
        #endregion allowModification
        #region IsPS3Fdt

        /// <summary>
        /// Set value of showPersistCheckboxAttr attribute as not of isPS3FdtAttr attribute,
        /// Used in device.xml, on attribute "showCheckBoxAgility" of in ParameterList type='table'
        /// It inhibits the Auto/Persist column if IsPS3Fdt is' set to true 
        /// </summary>
        /// <param name="sender">The owner of attribute.</param>
        /// <param name="attribute">The attribute whose value changed.</param>
        private void OnIsPS3FdtAttributeValueChanged(object sender, IAttribute attribute)
        {
            // don't show auto/persist button on FDT mode
            bool bIsPs3Fdt = attribute.AsBoolean();
            if (showPersistCheckboxAttr != null)
            {
                showPersistCheckboxAttr.ChangeFrom(this, !bIsPs3Fdt);
            }  
        }
        #endregion  
            #region ReadingParameterValues

        private void deviceParameter_AttributeChanged(object sender, AttributeChangedEventArgs e)
        {
            // Events whose sender is not a DeviceParameter are ignored.
            DeviceParameter deviceParameter = sender as DeviceParameter;

            if (deviceParameter != null)
            {                
                // The two checks are independent and both are exact, case-sensitive matches. A
                // name that differs only in case triggers neither update.
                if (e.AttributeName == "DisplayedFactoryValue")
                {
                    UpdateParameterValueProperty(deviceParameter);
                }

                if (e.AttributeName.Equals(AttributeNames.Value))
                {
                    UpdateDeviceParamterAttributes(deviceParameter);
                }              
            }
        }


        #endregion ReadingParameterValues

        #region GetParameterValue
        /// <summary>
        /// Gets the parameter value.
        /// </summary>
        /// <param name="sMnemo">The mnemonic.</param>
        /// <param name="attribute">The attribute where you can get readValue.</param>
        /// <param name="ps3Interpreter">The interpreter (loaded by PM).</param>
        /// <returns></returns>
        internal long GetParameterValue(string sMnemo, IAttribute attribute, IFortisInterpreter ps3Interpreter)
        {
            
            // The interpreter's type for the mnemonic decides whether the attribute's object value
            // is read at all.
            var parameterType = ps3Interpreter.GetParameterType(sMnemo);
            // Starts as a plain object whose ToString is its type name, which does not parse as a
            // long. Any path that leaves it unchanged therefore returns 0.
            var readValue = new object();

            switch (parameterType)
            {
                case CommonParameterTemplates.DtmParameter.EnumType.Numeric:
                case CommonParameterTemplates.DtmParameter.EnumType.Mixed:
                    readValue = attribute.AsObject();
                    break;

                case CommonParameterTemplates.DtmParameter.EnumType.Enumerated:
                case CommonParameterTemplates.DtmParameter.EnumType.Enumerations:
                case CommonParameterTemplates.DtmParameter.EnumType.Special:
                    // These types are read only when the attribute's data type is an enum or mixed
                    // type; any other data type yields 0.
                    if (attribute.DataType is AbstractEnumType || attribute.DataType is AbstractMixedType)
                        readValue = attribute.AsObject();
                    break;
                    
                default:
                    break;
            }

            // TryParse accepts only integer text. A value printing as 1500 gives 1500, while 12.5
            // or non-numeric text fails and returns 0, the default of converted.
            long.TryParse(readValue.ToString(), out long converted);

            return converted;
        }

        #endregion GetParameterValue

        #region connexionAttribute

        private void connexionAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            // ONLINE disables ImportService and OFFLINE enables it, both compared
            // case-sensitively. Any other connection state leaves the service as it was.
            if (connexionAttribute != null)
            {
                if ("ONLINE".Equals(connexionAttribute.AsString()))
                {
                    functionManager.functionsProvider.DisableFunctions(new string[] { "ImportService" });
                }
                else if ("OFFLINE".Equals(connexionAttribute.AsString()))
                {
                    functionManager.functionsProvider.EnableFunctions(new string[] { "ImportService" });
                }
            }
        }

        #endregion connexionAttribute 26952
         #region Event listeners Management
         private void editingMode_ValueChanged(object sender, IAttribute attribute)
        {
            //re-implode gatting off if editing page is active.PM1PP000752 : EL2013034 workaround
            if (attribute != null && attribute.AsBoolean())
            {
                // Only a change to true triggers the update; switching editing off does nothing
                // here.
                UpdateGattingOffStatus();
            }
        }
        #endregion


        #region MONITORED VALUES MANAGEMENT
        private void monitoredValue_ValueChanged(object sender, IAttribute attribute)
        {
            // No display update happens while the model is loading, before topology is
            // initialized, or while translations load. This handler does not replay changes made
            // in that window.
            if (!ModelLoadingInProgress && systemDevice != null && systemDevice.IsTopologyInitialized && !systemDevice.IsLoadingTranslations)
            {
                IParameter parameter = attribute.Parent as IParameter;

                if (parameter != null)
                {
                    // The owning configuration's id selects its bundle in dicoGpByConfId, so each
                    // configuration converts values with its own interpreter.
                    IConfiguration conf = parameter.Parent as IConfiguration;
                    if (conf != null)
                    {
                        string confId = conf.Id;
                        struct_GP gp = dicoGpByConfId[confId];

                        // Attributes not registered in that bundle's reverse map are ignored.
                        if (gp.dicoParamMnemoByAttValue.ContainsKey(attribute))
                        {
                            var deviceParam = parameter as CommonParameterTemplates.DeviceParameter;
                            if (deviceParam != null)
                            {
                                // Enumerable attributes supply their own display text. Other
                                // values go through GetParameterValue and then the interpreter, so
                                // a value attribute holding 50 is shown as the interpreter's text
                                // for 50.
                                if (attribute is IEnumerableAttribute)
                                {
                                    deviceParam.DisplayedValue = attribute.AsDisplayedValue() + " " + deviceParam.UnitLabel;
                                }
                                else
                                {
                                    IFortisInterpreter ps3Interpreter = gp.ps3Interpreter;
                                    string paramMnemo = gp.dicoParamMnemoByAttValue[attribute];

                                    long paramValue = GetParameterValue(paramMnemo, attribute, ps3Interpreter);
                                    
                                    string valueToDisplay = ps3Interpreter.GetParameterDisplayedValue(paramMnemo, paramValue);

                                    // The unit label is appended after one space, so 50 and Hz
                                    // give "50 Hz". An empty UnitLabel leaves a trailing space.
                                    deviceParam.DisplayedValue = valueToDisplay + " " + deviceParam.UnitLabel;
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion MONITORED VALUES MANAGEMENT
    }
}
