/*
 * Keeps the drive parameter model consistent with device state: event handlers react to attribute
 * changes by showing or hiding parameter groups, recomputing "modified" flags, toggling
 * persistence or notifying the frame. Parameter pretreatment registers each configuration's
 * parameters in shared mnemonic dictionaries, pushes their values into the per-configuration
 * interpreter and derives the modified-versus-factory flags. Menu functions, tree nodes and device
 * view tabs are enabled, disabled, shown or hidden through kernel internal services, depending on
 * synchronization, lock mode and the optional board card type. Tab visibility runs on a
 * thread-pool thread that retries until the visibility service is registered. The Profisafe tab
 * depends on a reference list read from an XML data file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RENLAVO.SysDev.Architecture;
using ArchitectureLayer.Services;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations;
using CommonParameterTemplates;
using FortisParameterTemplates;
using System.Reflection;
using System.Windows.Forms;
using ParametersManager.Valorizations.Configurations;
using System.Globalization;
using ArchitectureLayer.Architecture;
using ParametersManager.Valorizations.Attributes.Enum;
using System.Windows.Forms.Design;
using System.Threading;
using System.Data.Odbc;
using ParametersManager.Architecture;
using CommonParametersManager;
using FortisParametersManager;
using System.Xml;
using CommonDtmComponent.CommonDtmParameterManager;
using FortisInterpreter;

namespace FortisParametersManager
{
    /// <summary>
    /// Parameters manager for FortisPRO drive project
    /// </summary>
    public partial class FortisParametersManagerBrick : DtmParameterManagerBrick, IAsynchronousServiceLauncher
    {
        /// <summary>
        /// Keeps the BRH register attribute in step with one of its bit attributes; does nothing
        /// while brhAttribute is null.
        /// </summary>
        private void brhRegisterBitAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            // Copy the changed bit attribute to BRH Register attribute
            brhAttribute?.ChangeFrom(null, attribute.AsObject(), true);
        }

        /// <summary>
        /// A change of AP11 can change whether the SYTM group should be shown, so visibility is
        /// re-evaluated on every change.
        /// </summary>
        private void ap11Attribute_ValueChanged(object sender, IAttribute attribute)
        {
            ShowAndHideSYTMParametersGroup();
        }

        /// <summary>
        /// AP25 drives two separate group visibilities, so both are re-evaluated on every change of
        /// its value.
        /// </summary>
        private void ap25Attribute_ValueChanged(object sender, IAttribute attribute)
        {
            ShowAndHideTimeDelayParametersGroup();
            ShowAndHideSlewingControlParametersGroup();
        }

        /// <summary>
        /// Returns bit 4 (value 16) of the AP11 value; false when the attribute is null.
        /// </summary>
        private bool GetAp11Value()
        {
            if (ap11Attribute != null)
            {
                // Convert.ToInt16 throws OverflowException for values outside -32768..32767, so
                // AP11 is expected to stay in that range.
                int value = Convert.ToInt16(ap11Attribute.AsObject()); 
                // BitArray over one int gives 32 bits, least significant first; e.g. value 16
                // gives bit[4] true, while 15 gives false.
                var bit = new BitArray(new[] {value});
                if (bit != null && bit.Length > 0)
                    return bit[4];
            }
            return false;
        }

        /// <summary>
        /// Attaches or detaches a top-level group under Full_Group / CompleteSettings_Group /
        /// ParentGroup, then marks every device parameter in it visible or hidden to match.
        /// </summary>
        private void AddOrRemoveParametersGroupToParentGroup(string parametersGroup, string ParentGroup, bool add)
        {
            if (deviceModel != null)
            {
                // Any missing level in the chain yields null, and the method then does nothing.
                var parentGroup = deviceModel?.GetGroup(Full_Group)?.GetSubgroup(CompleteSettings_Group)?.GetSubgroup(ParentGroup);
                var groupToAdd = deviceModel?.GetGroup(parametersGroup);
                if (parentGroup != null && groupToAdd != null)
                {
                    if (add)
                    {
                        parentGroup.AddSubGroup(groupToAdd);
                    }
                    else
                    {
                        // Removal uses the group id, so the group object itself stays in the
                        // device model and can be attached again later.
                        parentGroup.RemoveSubGroup(groupToAdd.Id);
                    }
                    // Runs after both add and remove, so the Hidden flags always follow the
                    // attachment state: "false" when attached, "true" when detached.
                    UpdateHiddenAttributeRecursive(groupToAdd, add);
                }
            }
        }

        /// <summary>
        /// Walks the group depth-first, writing the Hidden attribute on each DeviceParameter of
        /// this group and of all its subgroups.
        /// </summary>
        private void UpdateHiddenAttributeRecursive(IGroup group, bool add)
        {
            var parameters = group.GetParametersByLocalId();
            if (parameters != null)
            {
                foreach (KeyValuePair<string, IParameter> pair in parameters)
                {
                    // Parameters of other types are skipped and keep their Hidden value.
                    if (pair.Value is DeviceParameter parameter)
                    {
                        if (parameter != null)
                        {
                            parameter.SetAttributeValue("Hidden", add ? "false" : "true", true);
                        }
                    }
                }
            }

            var subgroups = group.GetSubgroups();
            if (subgroups != null)
            {
                foreach (var subgroup in subgroups)
                {
                    UpdateHiddenAttributeRecursive(subgroup, add);
                }
            }
        }

        /// <summary>
        /// Any change of the FDS1 value refreshes the FDR status message.
        /// </summary>
        private void Fds1ValueAttributeOnValueChanged(object sender, IAttribute attribute)
        {
            UpdateFdrStatusMessage();
        }

        /// <summary>
        /// Runs the monitoring pretreatments for the group first, then turns off range checking on
        /// every parameter Value attribute in the group and, recursively, in all its subgroups.
        /// </summary>
        private void DisableRangeCheck(IGroup group)
        {
            MonitoringGroupPretreatments(group.Id);
            foreach (var param in group.GetParameters())
            {
                // Parameters without a Value attribute or without a range are left untouched.
                IAttribute attribute = param.GetAttribute("Value");

                if (attribute != null && attribute.Range != null)
                {
                    attribute.Range.CheckRangeEnabled = false;
                }
            }

            if (group.GetSubgroups().Count > 0)
            {
                foreach (IGroup subGroup in group.GetSubgroups())
                {
                    DisableRangeCheck(subGroup);
                }
            }
        }

        /// <summary>
        /// When modification is allowed, the password functions offered depend on CODA: "0" means
        /// no password is set, so only creation is offered; any other value offers removal and
        /// change.
        /// </summary>
        private void UpdateDeviceMenuState(bool allowModfication)
        {
            if (allowModfication)
            {
                if (ramConfiguration != null)
                {
                    // The CODA attribute is cached in the codaParamValueAttribute field as a side
                    // effect, replacing any earlier value.
                    codaParamValueAttribute = ramConfiguration.GetParameter("CODA").GetAttribute("Value");
                    if (codaParamValueAttribute != null && codaParamValueAttribute.AsString() == "0")
                    {
                        functionManager.functionsProvider.EnableFunctions(new string[] { "CreatePasswordService" });
                    }
                    else
                    {
                        functionManager.functionsProvider.EnableFunctions(new string[] { "RemovePasswordService", "ChangePasswordService" });
                    }
                }

                // The generic device menu functions are enabled after the password functions and
                // regardless of whether ramConfiguration exists.
                functionManager.functionsProvider.EnableFunctions(DeviceMenuFunctions);
            }
            else
            {
                // When modification is not allowed, all three password functions are disabled
                // along with the menu, whatever CODA holds.
                functionManager.functionsProvider.DisableFunctions(DeviceMenuFunctions);
                functionManager.functionsProvider.DisableFunctions(new string[] { "CreatePasswordService", "RemovePasswordService", "ChangePasswordService" });
            }
        }

        private void EnableDisableCALChangePassword()
        {
            // Function to Enable / Disable change Password menu option in offline mode for CAL user 
            if (dtmDeviceBrick == null)
            {
                // The device brick is resolved lazily from the element id formatted with the
                // domain id and cached in the field, so later calls skip the lookup.
                dtmDeviceBrick = kernel.ElementsProvider.GetElement<DeviceBrick>(String.Format(deviceBrickId, kernel.DomainId));
            }

            // The service is called only when the device brick defines it; otherwise nothing
            // happens.
            if (dtmDeviceBrick != null && dtmDeviceBrick.SynchronousServiceExists("EnableDisableChangePasswordForCAL"))
            {
                dtmDeviceBrick.ExecuteSynchronousDeviceService("EnableDisableChangePasswordForCAL", null);  // Service to Enable or Disable change password menu option 
            }
        }

        /// <summary>
        /// Fills the displayed texts of the TVFault context parameters before any real fault data:
        /// EP0 gets a fixed pattern and others get their current value plus unit label, copied into
        /// all ten time slots.
        /// </summary>
        private void UpdateDefaultValuesForFaultContextParameters()
        {
            // GetGroup is expected to return the context parameters group; parameters of other
            // types in it are ignored.
            var parameters = deviceModel.GetGroup("FaultDataSources.TVFault.Context.Parameters").GetParameters();
            foreach (var parameter in parameters)
            {
                if (parameter is FaultContextParameter faultContextParameter)
                {
                    if (faultContextParameter.Id == "EP0")
                    {
                        faultContextParameter.DisplayedVaue2ms = "0000.0000.0000.0000";
                    }
                    else
                    {

                        // Without a Value attribute the 2 ms text is not rewritten and the copies
                        // below repeat whatever it already held.
                        var valueAttribute = faultContextParameter.GetAttribute("Value");
                        string unit = null;
                        if (valueAttribute != null)
                        {
                            // The unit is found through the interpreter of the parent
                            // configuration: the interpreter gives a unit id, and that id selects
                            // a unit parameter whose short label is the unit text.
                            if (faultContextParameter.Parent is IConfiguration parent)
                            {
                                var parentId = parent.Id;
                                if (dicoGpByConfId.ContainsKey(parentId))
                                {
                                    var unitId = dicoGpByConfId[parentId].ps3Interpreter.GetParameterUnitId(faultContextParameter.Id);
                                    if (dicoUnitParameterById != null && dicoUnitParameterById.ContainsKey(unitId))
                                    {
                                        var unitAttr = dicoUnitParameterById[unitId]?.GetAttribute(AttributeShortlabel);
                                        if (unitAttr != null)
                                        {
                                            unit = unitAttr.AsString();
                                        }
                                    }
                                }
                            }

                            // E.g. value text "12" with short label "X" gives "12 X"; with no unit
                            // found the value text is shown alone.
                            if (unit != null)
                            {
                                faultContextParameter.DisplayedVaue2ms = valueAttribute.AsString() + " " + unit;
                            }
                            else
                            {
                                faultContextParameter.DisplayedVaue2ms = valueAttribute.AsString();
                            }
                        }
                    }
                    // Every later time slot mirrors the 2 ms text, so all ten columns start out
                    // identical.
                    faultContextParameter.DisplayedVaue4ms = faultContextParameter.DisplayedVaue2ms;
                    faultContextParameter.DisplayedVaue6ms = faultContextParameter.DisplayedVaue2ms;
                    faultContextParameter.DisplayedVaue8ms = faultContextParameter.DisplayedVaue2ms;
                    faultContextParameter.DisplayedVaue10ms = faultContextParameter.DisplayedVaue2ms;
                    faultContextParameter.DisplayedVaue12ms = faultContextParameter.DisplayedVaue2ms;
                    faultContextParameter.DisplayedVaue14ms = faultContextParameter.DisplayedVaue2ms;
                    faultContextParameter.DisplayedVaue16ms = faultContextParameter.DisplayedVaue2ms;
                    faultContextParameter.DisplayedVaue18ms = faultContextParameter.DisplayedVaue2ms;
                    faultContextParameter.DisplayedVaue20ms = faultContextParameter.DisplayedVaue2ms;
                }
            }
        }

        /// <summary>
        /// Handler for the persist attribute: applies its boolean value to the diagnostic
        /// parameters' persistence.
        /// </summary>
        private void OnPersistAttributeValueChanged(object sender, IAttribute attribute)
        {
            UpdateDiagnosticParametersPersistance(attribute.AsBoolean());

            // In offline mode the frame is told the parameter set changed, subject to the loading
            // and pretreatment guard in NotifyToFDTOnParameterChanged.
            if (kernel.DtmMode == KernelInterfaces.Architecture.DtmMode.Offline)
            {
                NotifyToFDTOnParameterChanged();
            }


        }

        /// <summary>
        /// Applies one persistence flag to three diagnostic areas (the FaultDataSources group tree
        /// and two configurations) and to a fixed list of individual RAM configuration parameters.
        /// </summary>
        private void UpdateDiagnosticParametersPersistance(bool persist)
        {
            UpdateParameterPersistance(deviceModel.GetGroup("FaultDataSources"), persist);
            UpdateParameterPersistance(deviceModel.GetConfiguration("DiagAdvancedNetworkData"), persist);
            UpdateParameterPersistance(deviceModel.GetConfiguration("DiagAdvancedFDR"), persist);

            // Ids in this list that are not present in ramConfiguration are silently skipped by
            // SetPersistanceOfParameters.
            List<string> nonPersistReq = new List<string>
            {
                "DF1","DF2","DF3","DF4","DF5","DF6","WR2","WR3","WR4",
                "AG11","AG21","AG31","AG41","AG51","AG12","AG22","AG32","AG42","AG52",
                "AG13","AG23","AG33","AG43","AG53","AG14","AG24","AG34","AG44","AG54",
                "AG15","AG25","AG35","AG45","AG55","AG16","AG26","AG36","AG46","AG56",
                "AG17","AG27","AG37","AG47","AG57","AG18","AG28","AG38","AG48","AG58",
                "AG19","AG29","AG39","AG49","AG59","GA23","GA31","GA32","GA33",
                "ALRA","AG1A","AG2A","AG3A","AG4A","AG5A"
            };
            SetPersistanceOfParameters(nonPersistReq, persist);
        }

        /// <summary>
        /// Sets Persisted on every parameter in the group and its subgroups; when persisting,
        /// pending Value changes are committed with ApplyChanges.
        /// </summary>
        private void UpdateParameterPersistance(IGroup group, bool persist)
        {
            if (group == null)
                return;

            // The TVFault board group is excluded, and since recursion stops here, so is its whole
            // subtree.
            if (group.Id.Equals("FaultDataSources.TVFault.Board"))
                return;

            foreach (var parameter in group.GetParameters())
            {
                parameter.Persisted = persist;
                if (persist == true)
                {
                    IExtendedAttribute valueattr = parameter.GetAttribute("Value");
                    if (valueattr != null)
                        valueattr.ApplyChanges();
                }
            }

            // Recursion visits subgroups after this group's own parameters.
            foreach (var subGroup in group.GetSubgroups())
            {
                UpdateParameterPersistance(subGroup, persist);
            }
        }

        /// <summary>
        /// Unlike the group overload, this one does not call ApplyChanges when persistence is
        /// turned on.
        /// </summary>
        private void UpdateParameterPersistance(IConfiguration configuration, bool persist)
        {
            if (configuration != null)
            {
                foreach (var parameter in configuration.GetParameters())
                {
                    parameter.Persisted = persist;
                }
            }
        }

        /// <summary>
        /// Looks up each id in ramConfiguration; if ramConfiguration is null, no parameter is
        /// changed.
        /// </summary>
        private void SetPersistanceOfParameters(IEnumerable<string> parameterIds, bool persist)
        {
            foreach (var id in parameterIds)
            {
                var param = ramConfiguration?.GetParameter(id);
                if (param != null)
                {
                    param.Persisted = persist;
                    if (persist)
                    {
                        IExtendedAttribute attr = param.GetAttribute("Value");
                        if (attr != null)
                            attr.ApplyChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Registers each parameter of the configuration in the shared mnemonic dictionaries and,
        /// while a configuration is loading, pushes its value into the interpreter and refreshes
        /// its derived state.
        /// </summary>
        private void ConfigurationPretreatment(bool bConfLoading, IConfiguration configuration, bool visited, struct_GP currentGP)
        {
            if (configuration != null)
            {
                // Both dictionaries come from the handler manager, so every configuration
                // registers into the same two maps.
                currentGP.dicoParamByMnemo = _baseHandlerManager.DtmParameterHandler.DicoParamByMnemo;
                currentGP.dicoParamMnemoByAttValue = _baseHandlerManager.DtmParameterValueHandler.DicoParamMnemoByAttribute;

                foreach (IParameter parameter in configuration.GetParameters())
                {
                    IExtendedAttribute attribut = parameter.GetAttribute("Value");
                    string id = parameter.Id;
                    DeviceParameter deviceParameter = parameter as DeviceParameter;
                    if (attribut != null)
                    {
                        // A parameter is registered only if neither its id nor its Value attribute
                        // is already known, so an id shared by two configurations keeps the first
                        // one registered.
                        if (!currentGP.dicoParamByMnemo.ContainsKey(id) && !currentGP.dicoParamMnemoByAttValue.ContainsKey(attribut))
                        {
                            currentGP.dicoParamByMnemo.Add(id, parameter);
                            currentGP.dicoParamMnemoByAttValue.Add(attribut, id);
                            // Handlers are attached only on the first visit; attaching them again
                            // on later passes would make each change fire the handlers several
                            // times.
                            if (!visited)
                            {
                                attribut.ValueChanged += ParameterValueHasChanged;

                                if (deviceParameter != null)
                                {
                                    deviceParameter.AttributeChanged += deviceParameter_AttributeChanged;
                                }
                            }
                        }

                        // Loading runs even for parameters skipped as duplicates above.
                        if (bConfLoading)
                        {
                            long valueParameter = GetParameterValue(id, attribut, currentGP.ps3Interpreter);
                            currentGP.ps3Interpreter.SetParameterCurrentValue(id, valueParameter);
                            // The lookup by id returns the registered parameter, which for a
                            // duplicate id is the one from the configuration registered first.
                            UpdateParameterValueProperty(currentGP.dicoParamByMnemo[id]);

                            UpdateParameter(this, id, currentGP);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the three "modified" properties of a parameter's Value attribute: against the
        /// current configuration (cv), against the factory or OEM reference (fs), and the export
        /// flag (ex), which is their OR.
        /// </summary>
        private void UpdateParameterValueProperty(IParameter parameter)
        {
            IAttribute modifiedAttribFactorySetting = null;
            IAttribute modifiedAttribCurrentCfg = null;
            IAttribute modifiedAttribExportCfg = null;

            IExtendedAttribute attribVP = null;

            IFortisInterpreter interpreter = null;

            if (parameter != null)
            {
                attribVP = parameter.GetAttribute("Value");
                if (attribVP != null)
                {
                    modifiedAttribFactorySetting = attribVP.GetProperty(PropertyModifiedfs);
                    modifiedAttribCurrentCfg = attribVP.GetProperty(PropertyModifiedcv);
                    modifiedAttribExportCfg = attribVP.GetProperty(PropertyModifiedex);
                }
            }

            bool currentCfgModified = false;
            bool exportCfgModified = false;
            // The cv flag is written only online and outside pretreatment; otherwise it keeps its
            // earlier value and counts as false for the export flag.
            if (modifiedAttribCurrentCfg != null && !isInPretreatmentsMode && kernel.DtmMode == KernelInterfaces.Architecture.DtmMode.OnLine)
            {
                currentCfgModified = attribVP.Modified;
                modifiedAttribCurrentCfg.ChangeFrom(this, currentCfgModified, true);
            }

            // The fs flag compares a numeric current value with a numeric reference; both start at
            // 0 and stay 0 when no interpreter is found.
            if (modifiedAttribFactorySetting != null)
            {
                long valueParameter = 0, VacancyParameter = 0;
                DeviceParameter deviceParameter = parameter as DeviceParameter;
                if (deviceParameter != null)
                {
                    if (attribVP != null)
                    {
                        // Booleans are compared as 1/0: the reference is 1 only when the displayed
                        // factory value equals BrhParamHigh.
                        if (attribVP.GetType() == typeof(BooleanAttribute))
                        {
                            valueParameter = attribVP.AsBoolean() ? 1 : 0;
                            VacancyParameter = deviceParameter.DisplayedFactoryValue.Equals(BrhParamHigh) ? 1 : 0;
                        }
                        else
                        {
                            // Other types take current and default values from the interpreter of
                            // the parent configuration, which is also kept for the enumeration
                            // lookup below.
                            if (deviceParameter.Parent is IConfiguration configuration)
                            {
                                var confId = configuration.Id;
                                if (dicoGpByConfId.ContainsKey(confId))
                                {
                                    var ps3Interpreter = dicoGpByConfId[confId].ps3Interpreter;
                                    if (ps3Interpreter != null)
                                    {
                                        interpreter = ps3Interpreter;
                                        valueParameter = ps3Interpreter.GetParameterCurrentValue(deviceParameter.Id);
                                        VacancyParameter = ps3Interpreter.GetParameterDefaultValue(deviceParameter.Id);
                                    }
                                }
                            }

                        }

                    }

                    // For the "CUS" configuration type the reference is the interpreter default;
                    // e.g. current 5 and default 5 give false, current 7 gives true.
                    if (String.Compare(cgtyAttribute.AsString(), "CUS", System.StringComparison.Ordinal) == 0)
                    {
                        exportCfgModified = (valueParameter != VacancyParameter);
                        modifiedAttribFactorySetting.ChangeFrom(this, exportCfgModified, true);
                    }
                    else
                    {
                        // Otherwise the reference is the OemConf0Value attribute; when it is null,
                        // fs is left unchanged and exportCfgModified stays false.
                        string lastRequested = deviceParameter.GetAttributeValue("OemConf0Value");
                        if (lastRequested != null)
                        {
                            string strParValue = lastRequested;

                            // A text that does not parse as a number leaves longParValue at 0.
                            long.TryParse(strParValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var longParValue);

                            var attributeValue = deviceParameter.GetAttribute("Value");
                            // For enumerations the stored reference is a label, so it is mapped to
                            // its numeric code through the interpreter's possible values; with no
                            // match the parsed number (or 0) is kept.
                            if (attributeValue is IEnumerableAttribute)
                            {
                                if (interpreter != null)
                                {
                                    var paramPossibleValue = interpreter.GetParameterPossibleValues(deviceParameter.Id);
                                    if (paramPossibleValue != null)
                                    {
                                        foreach (KeyValuePair<string, int> pair in paramPossibleValue)
                                        {
                                            if (pair.Key == strParValue)
                                            {
                                                longParValue = pair.Value;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (attributeValue?.GetType() == typeof(BooleanAttribute))
                            {
                                valueParameter = attribVP != null && attribVP.AsBoolean() ? 1 : 0;
                                longParValue = deviceParameter.DisplayedFactoryValue.Equals(BrhParamHigh) ? 1 : 0;
                            }

                            // E.g. OemConf0Value "7" with current value 5 gives true.
                            exportCfgModified = (valueParameter != longParValue);
                            modifiedAttribFactorySetting.ChangeFrom(this, exportCfgModified, true);
                        }
                    }


                }
            }

            // The export flag is set whenever it exists, even when fs was not recalculated.
            if (modifiedAttribExportCfg != null)
            {
                modifiedAttribExportCfg.ChangeFrom(this, (exportCfgModified || currentCfgModified), true);
            }
        }

        /// <summary>
        /// Refreshes a parameter's cv attribute from the Value attribute's Modified state and
        /// rebuilds DisplayedValue as the value text, followed by a space and the unit label when
        /// there is one.
        /// </summary>
        private void UpdateDeviceParamterAttributes(DeviceParameter parameter)
        {
            IAttribute valueAttr = parameter.GetAttribute("Value");
            if (valueAttr != null)
            {
                // This reads the cv attribute on the parameter itself, not the property on the
                // Value attribute that UpdateParameterValueProperty sets.
                IAttribute attribVP = parameter.GetAttribute(PropertyModifiedcv);
                if (attribVP != null)
                {
                    attribVP.ChangeFrom(this, valueAttr.Modified);
                }

                string valueString = valueAttr.AsString();

                // E.g. value "3" with unit "X" shows "3 X"; an empty unit shows "3".
                if (string.IsNullOrEmpty(parameter.UnitLabel))
                {
                    parameter.DisplayedValue = valueString;
                }
                else
                {
                    parameter.DisplayedValue = valueString + " " + parameter.UnitLabel;
                }
            }
        }

        /// <summary>
        /// Resets the device configuration state parameter to its default, but only when no
        /// protocol is active and a saved project is not being opened.
        /// </summary>
        private void ResetDeviceConfigurationCounter()
        {
            if (dtmDeviceBrick != null)
            {
                if (dtmDeviceBrick.ProtocolManager.GetActiveProtocol() == null)
                {
                    if (!openingTheSavedProject)
                    {
                        string deviceConfigStateManagement = "DeviceConfigStateManagement";
                        IConfiguration deviceMgmtConfig = deviceModel.GetConfiguration(deviceConfigStateManagement);
                        if (deviceMgmtConfig != null)
                        {
                            DeviceConfigStateParameters deviceConfigStateParameters = deviceMgmtConfig.GetParameter("DeviceConfigStatePrm") as DeviceConfigStateParameters;
                            // If the configuration lacks a DeviceConfigStateParameters instance,
                            // nothing is reset.
                            if (deviceConfigStateParameters == null)
                            {
                                return;
                            }

                            deviceConfigStateParameters.ResetToDefaultValue();

                        }
                    }
                }
            }
        }

        private void NotifyToFDTOnParameterChanged()
        {
            if (!ModelLoadingInProgress && !isInPretreatmentsMode)  // change event raised after the NotifyModelLoaded execution in the loading
            {
                kernel.ServicesManager.NotifyEvent("OnParameterChanged", OnParameterChangedRoot);
            }
        }

        /// <summary>
        /// Sets the Selectable attribute depth-first, children before their parent, so the whole
        /// subtree ends up in the same state.
        /// </summary>
        private void EnableDisableTreeviewNodes(IGroup group, bool isSelectable)
        {
            var subGroups = group.GetSubgroups();
            if (subGroups != null && subGroups.Count > 0)
            {
                foreach (var grp in subGroups)
                {
                    EnableDisableTreeviewNodes(grp, isSelectable);
                }
            }

            // Groups without a Selectable attribute are skipped, but their subgroups have already
            // been processed.
            if (group.GetAttribute("Selectable") != null)
            {
                group.GetAttribute("Selectable").ChangeFrom(this, isSelectable, true);
            }
        }

        // To enable / disable following function based on the synchronization attribute. 
        private void EnableDisableFunctionsOnSynchronizationChange(IAttribute synchronizationAttr)
        {
            // Enabling and Disabling the functions which are present in technical trees based on continue in locked mode.
            isItContinueInLockedMode = continueInLockMode.AsBoolean();

            // Nothing changes unless continue-in-locked-mode is set; only the CAL password check
            // at the end runs in every case.
            if (isItContinueInLockedMode)
            {
                // When synchronized, every working tab except monitoring is disabled, monitoring
                // is activated and the modifying functions, including the four configuration
                // services, are disabled.
                if (synchronizationAttr.AsString() == SynchronizedYes)
                {
                    kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "System", "TopologyTabPage", false });
                    kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "DEV#Drive", "ParametersListTabPage", false });
                    kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "DEV#Drive", "OperateTab", false });
                    kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "DEV#Drive", "DiagnosticTabPage", false });
                    kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "DEV#Drive", "ScopeTabPage", false });
                    kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "DEV#Drive", "FunctionsTabPage", false });
                    kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "DEV#Drive", "ServicesTabPage", false });
                    SetEnableStateForSafetyTab(false);
                    kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.ActivateTab", new object[] { "DEV#Drive", "MonitoringTabPage" });
                    dtmDeviceBrick.FunctionManager.DisableFunctions(new string[]
                    {
                        "RefreshConfiguration", "NERAProtection", "Factory Settings", "FunctionPersonalisationId", "Oscilloscope",
                        "NERAImportExport", "DriveRebootService", "SaveConfiguration", "UnitCustomizationService", "ImportService",
                        "ExportService", "CustomFactorySettingService", "ExecuteFactorySettingService", "CreatePasswordService",
                        "ChangePasswordService", "RemovePasswordService", "TransferRightService", "SaveConfigurationService",
                        "RestoreConfigurationService", "MultiConfigurationService", Config0Service, Config1Service, Config2Service, Config3Service
                    });
                }
                else if (synchronizationAttr.AsString() == "NO")
                {
                    kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "System", "TopologyTabPage", true });
                    kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "DEV#Drive", "ParametersListTabPage", true });
                    kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "DEV#Drive", "OperateTab", true });
                    kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "DEV#Drive", "DiagnosticTabPage", true });
                    kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "DEV#Drive", "ScopeTabPage", true });
                    kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "DEV#Drive", "FunctionsTabPage", true });
                    kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "DEV#Drive", "ServicesTabPage", true });
                    SetEnableStateForSafetyTab(true);
                    // The enable list omits CreatePasswordService and the configuration services;
                    // the configuration services are set separately by
                    // EnableOrDisableConfigurationService.
                    dtmDeviceBrick?.FunctionManager?.EnableFunctions(new string[]
                    {
                        "RefreshConfiguration", "NERAProtection", "Factory Settings", "FunctionPersonalisationId", "Oscilloscope",
                        "NERAImportExport", "DriveRebootService", "SaveConfiguration", "UnitCustomizationService", "ImportService",
                        "ExportService", "CustomFactorySettingService", "ExecuteFactorySettingService",
                        "ChangePasswordService", "RemovePasswordService", "TransferRightService", "SaveConfigurationService",
                        "RestoreConfigurationService", "MultiConfigurationService"
                    });
                    EnableOrDisableConfigurationService();
                    // Lock mode is cleared after unlocking, so later synchronization changes do
                    // nothing until it is set again.
                    continueInLockMode.ChangeFrom(this, false);
                }
            }
            // to Enable / Disable CAL change Password menu option 
            EnableDisableCALChangePassword();
        }

        /// <summary>
        /// Enables the tab based on the safety module card type.
        /// </summary>
        /// <param name="isEnable"></param>
        private void SetEnableStateForSafetyTab(bool isEnable)
        {
            // Only the two safety card types change tabs; a null, empty or other card type leaves
            // them as they are.
            var cardType = systDevicePMPort?.GetAttribute(OptionalBoard3CardType)?.AsString();
            if (!string.IsNullOrEmpty(cardType))
            {
                if (cardType.Equals(Ob3SafetyModule))
                {
                    kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new Object[] { DriveDEVOB3, SafetyConfTab, isEnable });
                    kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new Object[] { DriveDEVOB3, SafetyDisplayTab, isEnable });
                }
                else if (cardType.Equals(Ob3ProfisafeSafetyModule))
                {
                    kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new Object[] { DriveDEVOB3, SafetyConfTab, isEnable });
                    kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new Object[] { DriveDEVOB3, ProfisafeDisplayTab, isEnable });
                }
            }
        }

        //To Chech whether the profisafe INU is compatible or not. 

        private bool CheckProfisafeCompatibility(string reference)
        {
            bool isProfisafeCompatible = false;

            List<string> profisafeListRef = GetProfisafeReferencesList();

            if (profisafeListRef != null && profisafeListRef.Count > 0)
            {
                if (profisafeListRef.Contains(reference))
                {
                    isProfisafeCompatible = true;
                }
            }

            return isProfisafeCompatible;
        }

        /// <summary>
        /// Collects the id attribute of every Reference element; any failure ends reading and
        /// returns the ids gathered so far, possibly none.
        /// </summary>
        private List<string> GetProfisafeReferencesList()
        {
            List<string> profisafeReferences = new List<string>();

            try
            {
                string filePath = GetProfisafeReferencesFilePath();

                var doc = new XmlDocument();
                doc.Load(filePath);

                foreach (XmlNode node in doc?.GetElementsByTagName("Reference"))
                {
                    // An element without an id attribute throws here, which stops the loop with a
                    // partial list.
                    profisafeReferences.Add(node.Attributes["id"].Value);
                }
            }
            catch (Exception)
            {

            }

            return profisafeReferences;
        }

        /// <summary>
        /// Resolves the reference file path through the kernel; on failure or with no kernel it
        /// returns the path reached so far, possibly the empty string, which then makes loading
        /// fail and yields an empty list.
        /// </summary>
        private string GetProfisafeReferencesFilePath()
        {
            string profisafeReferencesFilePath = string.Empty;

            try
            {
                string profisafeReferencesFolder = @"data\FortisDtm.OB.Profisafe\Device\ProfisafeReferences.xml";

                if (kernel != null)
                {
                    profisafeReferencesFilePath = kernel.GetFullAbsoluteDataPath(null, profisafeReferencesFolder);
                    if (profisafeReferencesFilePath != null)
                    {
                        // When the data folder is zipped, the file is extracted to isolated
                        // storage and the first extracted path is used instead.
                        if (kernel.FilesManager != null && kernel.FilesManager.DataFolderZipped)
                        {
                            profisafeReferencesFilePath =  kernel.FilesManager.ExtractFileToIsoLatedStorage(profisafeReferencesFilePath)[0];
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return profisafeReferencesFilePath;
        }

        /// <summary>
        /// Sets the visiblity of tabs.
        /// </summary>
        /// <param name="isVisible">if set to <c>true</c> [is visible].</param>
        private void SetVisibilityOfSoMoveTabs(bool isVisible)
        {
            // Runs on a thread-pool thread because the worker may sleep and retry while waiting
            // for the visibility service.
            ThreadPool.QueueUserWorkItem(delegate { ValidateAndSetVisibilityOfSoMoveTabs(isVisible); });
        }

        /// <summary>
        /// Sets the visibility of the six drive tabs and, for a safety card, of the safety tabs,
        /// once the visibility service is registered.
        /// </summary>
        private void ValidateAndSetVisibilityOfSoMoveTabs(bool isVisible)
        {
            if (kernel.ServicesManager.SynchronousServiceRegistered(ChangeVisibilityTabPath))
            {
                var cardType = systDevicePMPort?.GetAttribute(OptionalBoard3CardType)?.AsString();

                kernel.ServicesManager.ExecuteInternalService(ChangeVisibilityTabPath, new object[] { "DEV#Drive", "ParametersListTabPage", isVisible });
                kernel.ServicesManager.ExecuteInternalService(ChangeVisibilityTabPath, new object[] { "DEV#Drive", "OperateTab", isVisible });
                kernel.ServicesManager.ExecuteInternalService(ChangeVisibilityTabPath, new object[] { "DEV#Drive", "DiagnosticTabPage", isVisible });
                kernel.ServicesManager.ExecuteInternalService(ChangeVisibilityTabPath, new object[] { "DEV#Drive", "ScopeTabPage", isVisible });
                kernel.ServicesManager.ExecuteInternalService(ChangeVisibilityTabPath, new object[] { "DEV#Drive", "FunctionsTabPage", isVisible });
                kernel.ServicesManager.ExecuteInternalService(ChangeVisibilityTabPath, new object[] { "DEV#Drive", "MonitoringTabPage", isVisible });

                // The safety configuration tab is handled for any non-empty card type;
                // SetSafetyTabVisibility then decides whether it is actually shown.
                if (!string.IsNullOrEmpty(cardType))
                {
                    SetSafetyTabVisibility(SafetyConfTab, isVisible);

                    if (cardType.Equals(Ob3SafetyModule))
                    {
                        SetSafetyTabVisibility(SafetyDisplayTab, isVisible);
                    }
                    else if (cardType.Equals(Ob3ProfisafeSafetyModule))
                    {
                        SetSafetyTabVisibility(ProfisafeDisplayTab, isVisible);
                    }
                }
            }
            else
            {
                // ChangeVisibilityServiceRetryCount is a shared field that is only decremented
                // here; e.g. starting at 2, the check runs four times with three one-second sleeps
                // before giving up silently.
                if (ChangeVisibilityServiceRetryCount >= 0)
                {
                    ChangeVisibilityServiceRetryCount--;
                    Thread.Sleep(1000);
                    // Each retry adds a stack frame, so the retry count also bounds the recursion
                    // depth.
                    ValidateAndSetVisibilityOfSoMoveTabs(isVisible);
                }
            }
        }

        /// <summary>
        /// Showing the safety tab if the OB3 type is safety module with Apmslmod INU and Profisafe module with Apsiex200 
        /// </summary>
        /// <param name="tabName"></param>
        /// <param name="isVisible"></param>
        private void SetSafetyTabVisibility(string tabName, bool isVisible)
        {
            // The drive family and reference come from the identification parameter and feed the
            // card-type rules below.
            var driveReference = driveIdentParam?.GetAttribute(Drive_Reference);
            var driveFamily = driveIdentParam?.GetAttribute(Drive_Family)?.AsString();

            if (kernel != null && driveIdentParam != null)
            {
                // Visibility depends on the card type from the identification data, not the OB3
                // port attribute used by the callers.
                var cardType = GetIdentificationParameter(Drive_O3CT);
                // This card type on the APMLSTD family always hides the tab, whatever isVisible
                // asks for.
                if (cardType.Equals(PROFISAFECARDTYPE) && string.Equals(driveFamily, APMLSTD))
                {
                    kernel.ServicesManager.ExecuteInternalService(ChangeVisibilityTabPath, new object[] { DriveDEVOB3, tabName, false });
                }
                else if (cardType.Equals(PROFISAFECARDTYPE1))
                {
                    // For this card type the tab follows isVisible only when the drive reference
                    // is in the Profisafe list; otherwise it is hidden.
                    if (!CheckProfisafeCompatibility(driveReference?.AsString()))
                    {
                        kernel.ServicesManager.ExecuteInternalService(ChangeVisibilityTabPath, new object[] { DriveDEVOB3, tabName, false });
                    }
                    else
                    {
                        kernel.ServicesManager.ExecuteInternalService(ChangeVisibilityTabPath, new object[] { DriveDEVOB3, tabName, isVisible });
                    }
                }
                else
                {
                    // All other card types simply follow isVisible.
                    kernel.ServicesManager.ExecuteInternalService(ChangeVisibilityTabPath, new object[] { DriveDEVOB3, tabName, isVisible });
                }
            }
        }
    }
}
