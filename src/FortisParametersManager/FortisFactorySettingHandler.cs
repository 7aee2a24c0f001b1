/*
 * Restores device parameters to factory values and keeps related brick state in step.
 * ResetToFactorySettings wraps the interpreter reset with the brick's in-progress flag and
 * consistency switch. It then rewrites preset parameters through their interpreter, refreshes
 * brick state and, when multi-configuration was not "1" before the reset, copies Value into each
 * existing custom configuration. ExecuteAdvancedEthernetFCS copies FactoryValue into the Value and
 * profile attributes of Ethernet group parameters, optionally skipping the identity parameters in
 * listStr, and then recomputes each parameter's modified-state properties. The constructor
 * resolves all brick, port, model and configuration references once from the base handler manager.
 */
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Tools;
using ParametersManager.Valorizations.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using CommonDtmComponent.DtmOperations;
using CommonDtmInterfaces;
using CommonDtmInterfaces.ParameterManagerInterfaces;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace FortisParametersManager
{
    internal class FortisFactorySettingHandler : CommonDtmComponent.DtmOperations.DtmFactorySettingHandler
    {
        /// <summary>
        /// Path into the extra-data parameter manager port; the attribute it names is passed to
        /// EnableDisableMultiConfigFunctions after a reset.
        /// </summary>
        private const string SynchronizationStatusAttributPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
        /// <summary>
        /// Device model group whose parameters UpdatePresetParameterFCSValue rewrites through their
        /// interpreter.
        /// </summary>
        private const string PresetGroupName = "PresetParameterGroup";
        /// <summary>
        /// Name of the attribute holding a parameter's current value; it is also the source
        /// attribute for the custom-configuration copies.
        /// </summary>
        private const string AttributeValue = "Value";
        private int _nameArraySize;
        IBaseHandlerManager _baseHandlerManager;
        private readonly ParametersManagerBrick _fortisPmBrick;
        /// <summary>
        /// The brick cast to the device subclass, null when the brick is of another type; the reset
        /// and Ethernet paths dereference it.
        /// </summary>
        public FortisParametersManagerBrick _fortisPmBrickInstance;
        /// <summary>
        /// Fetched again on each IsEthernetParametersUpdationToBeSkipped call rather than once in
        /// the constructor.
        /// </summary>
        public ParametersManagerBrick _FortisGetExtraDataPmBrick;
        IAttribute _synchronizationAtt;
        IConfiguration _configuration;
        IParametersManagerPort _systExtraPmPort;
        private readonly IModel _deviceModel;
        /// <summary>
        /// Set by IsEthernetParametersUpdationToBeSkipped and cleared after all Ethernet groups
        /// are processed, so skipping applies to one pass only.
        /// </summary>
        bool isEthernetParametersUpdationToBeSkipped = false;
        IParametersManagerPort systDevicePMPort;
        IAttribute optionBoard1NameAttr;

        public override int NameArraySize
        {
            get
            {
                return _nameArraySize;
            }
        }
        /// <summary>
        /// The returned string is used as an attribute name: ExecuteAdvancedEthernetFCS copies
        /// FactoryValue into the attribute with this name when the parameter has one.
        /// </summary>
        public override string AssemblyProfile
        {
            get
            {
                return "100/101AssemblyProfile";
            }
        }
        /// <summary>
        /// Also used as an attribute name that receives FactoryValue during the Ethernet reset.
        /// </summary>
        public override string CustomProfile
        {
            get
            {
                return "CustomProfile";
            }
        }

        private readonly ParametersManagerElementCopier _modelCopier = new ParametersManagerElementCopier();
        /// <summary>
        /// Parameter ids left untouched by the Ethernet factory reset when the control-parameter
        /// XML lists Ethernet parameters and the Ethernet option flag is false.
        /// </summary>
        string[] listStr = new string[] { "DeviceName", "IpAddress", "SubnetMask", "Gateway", "IM00","IM10"};

        /// <summary>
        /// Resolves every dependency once through null-conditional calls, so a null manager leaves
        /// all fields null instead of throwing here; the references captured here are kept for the
        /// handler's lifetime.
        /// </summary>
        public FortisFactorySettingHandler(IBaseHandlerManager baseHandlerManager) : base(baseHandlerManager)
        {
            _baseHandlerManager = baseHandlerManager;
            _fortisPmBrick = _baseHandlerManager?.GetParametersManagerBrick();
            _deviceModel = _fortisPmBrick?.GetModel("DeviceParameters");
            _systExtraPmPort = _baseHandlerManager?.GetExtraDataParameterManagerPort();
            _synchronizationAtt = _baseHandlerManager?.GetExtraDataParameterManagerPort()?.GetAttribute(SynchronizationStatusAttributPath);
            _configuration = _baseHandlerManager?.GetCurrentConfiguration();
            systDevicePMPort = _baseHandlerManager?.GetSystemDeviceParameterManagerPort();
            _fortisPmBrickInstance = _baseHandlerManager?.GetParametersManagerBrick() as FortisParametersManagerBrick;

        }

        public override void ResetToFactorySettings()
        {
            try
            {
                // Captured before the reset so that the copy decision below uses the pre-reset
                // mode rather than whatever the steps in between leave.
                string originalMultiConf = _fortisPmBrickInstance.MultiConf;
                // The in-progress flag and disabled consistency bracket the interpreter reset;
                // consistency is turned back on even if the reset throws.
                _fortisPmBrickInstance.factorySettingisInProgress = true;
                _fortisPmBrickInstance.DisableConsistency();
                try
                {
                    _baseHandlerManager.DtmInterpreter.ResetToFactorySettings();
                }
                finally
                {
                    _fortisPmBrickInstance.EnableConsistency();
                }
                // Runs after consistency is re-enabled but while the in-progress flag is still
                // set.
                UpdatePresetParameterFCSValue();
                _fortisPmBrickInstance.SetSpannerIconForBrhParameters();
                _fortisPmBrickInstance.factorySettingisInProgress = false;
                // Refreshed only after the in-progress flag has been cleared.
                _fortisPmBrickInstance.UpdateConfigurationMode(this, null);
                _fortisPmBrickInstance.EnableDisableMultiConfigFunctions(_synchronizationAtt);
                // Example: with MultiConf "2" and only the first custom configuration present,
                // only the CusConf1Value call runs, with the current configuration as both source
                // and target; with "1", no copy runs.
                if (originalMultiConf != "1")
                {
                    if(_fortisPmBrickInstance._conf1Exists)
                    {
                        _fortisPmBrickInstance.CopyConfiguration(AttributeValue, "CusConf1Value", _configuration, _configuration);
                    }
                    if(_fortisPmBrickInstance._conf2Exists)
                    {
                        _fortisPmBrickInstance.CopyConfiguration(AttributeValue, "CusConf2Value", _configuration, _configuration);
                    }
                    if(_fortisPmBrickInstance._conf3Exists)
                    {
                        _fortisPmBrickInstance.CopyConfiguration(AttributeValue, "CusConf3Value", _configuration, _configuration);
                    }                    
                }
            }
            catch (Exception e)
            {
                if (_fortisPmBrickInstance != null)
                {
                    _fortisPmBrickInstance.factorySettingisInProgress = false;
                }
            }
        }

        public override void ExecuteOemFactorySettings()
        {
            try
            {
                // Applies the common OEM settings first, then the two Modbus TCP IO profile
                // groups; an exception at any step stops the rest and is ignored.
                base.ExecuteOemFactorySettings();
                _fortisPmBrickInstance.ExecuteOemFactorySettingsForModbusIoProfileParam("ModbusTCPIOAdvanceProfile");
                _fortisPmBrickInstance.ExecuteOemFactorySettingsForModbusIoProfileParam("ModbusTCPIOProfile");
            }
            catch
            {

            }
        }

        /// <summary>
        /// Reapplies each preset parameter's value through the interpreter of its configuration's
        /// struct_GP, then reports all the mnemonics it touched to the brick in a single
        /// UpdateParameters call.
        /// </summary>
        private void UpdatePresetParameterFCSValue()
        {
            if (_deviceModel != null)
            {
                var groupParameters = _deviceModel.GetGroup(PresetGroupName);
                if (groupParameters != null)
                {
                    var paramUpdateList = new List<string>();
                    foreach(var param in groupParameters.GetParameters())
                    {
                        if (param != null)
                        {
                            // The parent configuration's id selects the struct_GP entry, and the
                            // Value attribute object itself is the key that yields the mnemonic.
                            var parameterConfiguration = param.Parent as IConfiguration;
                            var attribute = param.GetAttribute(AttributeValue);
                            if(parameterConfiguration != null && attribute != null)
                            {
                                var configId = parameterConfiguration.Id;
                                FortisParametersManagerBrick.struct_GP gp = _fortisPmBrickInstance.dicoGpByConfId[configId];
                                if (gp.dicoParamMnemoByAttValue.ContainsKey(attribute))
                                {
                                    FortisInterpreter.IFortisInterpreter ps3Interpreter = gp.ps3Interpreter;
                                    string mnemo = gp.dicoParamMnemoByAttValue[attribute];
                                    if (!ps3Interpreter.ParameterMnemos.Contains(mnemo))
                                    {
                                        // Skips only this parameter; the batch update below still
                                        // runs.
                                        continue;
                                    }
                                    // The value comes from presetParamValuePair when the brick
                                    // holds one; otherwise it is read from the interpreter, and
                                    // the write below stores the value that was already there.
                                    long currentValue = 0;
                                    if(_fortisPmBrickInstance.presetParamValuePair != null)
                                    {
                                        _fortisPmBrickInstance.presetParamValuePair.TryGetValue(mnemo, out currentValue);
                                    }
                                    else
                                    {
                                        currentValue = ps3Interpreter.GetParameterCurrentValue(mnemo);
                                    }
                                    ps3Interpreter.SetParameterCurrentValue(mnemo, currentValue);
                                    paramUpdateList.Add(mnemo);                                    
                                }
                            }
                        }
                    }
                    // Called even when no parameter qualified, in which case the list is empty,
                    // and always against the brick's ActiveGP.
                    _fortisPmBrickInstance.UpdateParameters(this, paramUpdateList, _fortisPmBrickInstance.ActiveGP);
                }
            }
        }

        /// <summary>
        /// Resets Ethernet parameters to factory values. Example: when the option board name starts
        /// with the given prefix, both groups are processed. If the control XML then lists Ethernet
        /// parameters and the option flag is false, DeviceName or IpAddress are skipped while the
        /// other parameters are still reset.
        /// </summary>
        public override void ExecuteAdvancedEthernetFCS()
        {
            try
            {
                var groupIds = new List<string>();
                string s1 = "EthernetParameterAdvancedGroup";
                string s2 = "EthernetParameterOptionGroup";
                optionBoard1NameAttr = systDevicePMPort.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB1_Current|PRM#OB1_Identification|ATB#OB1_Name");
                groupIds.Add(s1);
                if (optionBoard1NameAttr != null && optionBoard1NameAttr.AsString().StartsWith("ATV dPAC (VW3A3530D)"))
                {
                    groupIds.Add(s2);
                }

                // Called for its side effect on the skip flag; its return value is not used.
                IsEthernetParametersUpdationToBeSkipped();
                var o1ctParam = _configuration?.GetParameter("O1CT");
                var o1ctAttr = o1ctParam?.GetAttribute(AttributeValue);
                // Only ever sets the option flag to true. This method never clears it, so a true
                // value from an earlier call stays in force.
                if (o1ctAttr?.AsString() == "ADV")
                {
                    _fortisPmBrickInstance.isEthOptionAvailable = true;
                }
                foreach (var groupId in groupIds)
                {
                    var group = _deviceModel.GetGroup(groupId);
                    if (group != null)
                    {

                        foreach (var parameter in group.GetParameters())
                        {
                            // A skipped parameter also misses
                            // UpdateEthernetParameterValueProperty, so its modified-state
                            // properties keep their old values.
                            if (isEthernetParametersUpdationToBeSkipped)
                            {
                                var param = parameter as Parameter;
                                if (listStr.Contains(param.Id) && _fortisPmBrickInstance.isEthOptionAvailable == false)
                                {
                                    continue;
                                }
                            }

                            // Parameters without FactoryValue are not copied, but their
                            // modified-state properties are still recomputed.
                            if (_modelCopier != null && parameter.GetAttribute("FactoryValue") != null)
                            {
                                if (parameter.GetAttribute(AttributeValue) != null)
                                {
                                    // Reset before each mapping so the copier carries exactly one
                                    // FactoryValue-to-target pair per copy.
                                    _modelCopier.Reset();
                                    _modelCopier.AddAttributeToCopy("FactoryValue", AttributeValue);
                                    _modelCopier.CopyParameter(parameter, parameter, true);
                                }

                                if (parameter.GetAttribute(CustomProfile) != null)
                                {
                                    _modelCopier.Reset();
                                    _modelCopier.AddAttributeToCopy("FactoryValue", CustomProfile);
                                    _modelCopier.CopyParameter(parameter, parameter, true);
                                }
                                if (parameter.GetAttribute(AssemblyProfile) != null)
                                {
                                    _modelCopier.Reset();
                                    _modelCopier.AddAttributeToCopy("FactoryValue", AssemblyProfile);
                                    _modelCopier.CopyParameter(parameter, parameter, true);
                                }
                            }
                            UpdateEthernetParameterValueProperty(parameter);
                        }
                    }
                }
                // Cleared after all groups are processed, so the skip list applies to one pass only.
                isEthernetParametersUpdationToBeSkipped =false;
            }
            catch (Exception ex)
            {
                
            }
        }


        /// <summary>
        /// Sets the skip flag when the extra-data brick's ControlParameters attribute holds XML
        /// with a ParameterGroup whose id is EthernetParameters and that has child nodes. It only
        /// ever sets the flag to true and leaves clearing to ExecuteAdvancedEthernetFCS. Malformed
        /// XML throws from the parse, and the caller's catch absorbs it, which ends that Ethernet
        /// pass.
        /// </summary>
        private bool IsEthernetParametersUpdationToBeSkipped()
        {
            _FortisGetExtraDataPmBrick = _baseHandlerManager.GetExtraDataPmBrick();
            if (_FortisGetExtraDataPmBrick != null)
            {
                var controlParamAttr = _FortisGetExtraDataPmBrick.GetElement(@"MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ControlParameters") as IAttribute;
                // Parsed with XElement and serialized back to a string, then loaded into an
                // XmlDocument for the XPath query; a null or empty attribute gives an empty string
                // and leaves the flag unchanged.
                string controlParameterAttrValue = (controlParamAttr != null && !String.IsNullOrEmpty(controlParamAttr.AsString())) ? XElement.Parse(controlParamAttr.AsString()).ToString() : String.Empty;
                if (!String.IsNullOrEmpty(controlParameterAttrValue))
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.LoadXml(controlParameterAttrValue);
                    if (xmlDocument.GetElementsByTagName("ParameterGroup").Count > 0)
                    {
                        XmlNode ethernetParameterGroup = xmlDocument.SelectSingleNode("//ParameterGroup[@id='EthernetParameters']");
                        if (ethernetParameterGroup != null && ethernetParameterGroup.ChildNodes.Count > 0)
                        {
                            isEthernetParametersUpdationToBeSkipped = true;
                        }
                    }
                }
            }
           return isEthernetParametersUpdationToBeSkipped;
        }

        /// <summary>
        /// Recomputes three properties on the Value attribute: ModifiedFS when its displayed value
        /// differs from FactoryValue, ModifiedCV from the attribute's Modified flag, and ModifiedEx
        /// when either holds. Example: FactoryValue shows "0", Value shows "5" and Modified is
        /// false, which gives true, false and true. The properties exist only when the attribute is
        /// an IExtendedAttribute; otherwise nothing changes. Exceptions are swallowed.
        /// </summary>
        public void UpdateEthernetParameterValueProperty(IParameter parameter)
        {
            try
            {
                IAttribute isDifferentFromFactorySettingAttribute = null;
                IAttribute modifiedCustomAttribute = null;
                IAttribute modifiedExAttribute = null;
                bool isDifferentFromFactory = false;
                var csValueAttribute = parameter?.GetAttribute(AttributeValue);
                if (csValueAttribute != null)
                {
                    string value = csValueAttribute.AsDisplayedValue();
                    if (csValueAttribute is IExtendedAttribute extendedAttribute)
                    {
                        isDifferentFromFactorySettingAttribute = extendedAttribute.GetProperty("ModifiedFS");
                        modifiedCustomAttribute = extendedAttribute.GetProperty("ModifiedCV");
                        modifiedExAttribute = extendedAttribute.GetProperty("ModifiedEx");
                    }
                    if (parameter != null)
                    {
                        var factoryValueAttribute = parameter.GetAttribute("FactoryValue");
                        if (factoryValueAttribute != null)
                        {
                            isDifferentFromFactory = IsDifferentFromFactoryValue(factoryValueAttribute, value);
                        }
                    }
                    isDifferentFromFactorySettingAttribute?.ChangeFrom(this, isDifferentFromFactory, true);
                    modifiedCustomAttribute?.ChangeFrom(this, csValueAttribute.Modified, true);
                    modifiedExAttribute?.ChangeFrom(this, csValueAttribute.Modified || isDifferentFromFactory, true);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Compares displayed strings, not raw values; a null or empty value always counts as not
        /// different.
        /// </summary>
        private bool IsDifferentFromFactoryValue(IAttribute attribute, string value)
        {
            var isDifferentFromFactory = false;
            if (attribute != null && !string.IsNullOrEmpty(value))
            {
                isDifferentFromFactory = attribute.AsDisplayedValue() != value;
            }
            return isDifferentFromFactory;
        }
    }
}
