/*
 * Adapts the generic parameter handler to this drive family by tying the parameter model to an
 * interpreter engine. The constructor gathers the ports, the current configuration and the shared
 * brick. InitializeMembers then caches drive identification, data-set state and motor status
 * attributes in that brick. InstantiateGp creates one engine per configuration name, feeds it the
 * identification values read by RetrieveExtendedValue, and stores it in the brick's dictionary.
 * InitializeFromCurrentConfiguration then resets the engine, builds the parameter-type map with
 * MultiConfiguration, and copies engine metadata, values, labels and ranges into each parameter
 * the engine knows.
 */
using CommonDtmComponent.CommonDtmParameterManager;
using CommonDtmInterfaces;
using CommonDtmInterfaces.CommonInterfaces;
using CommonParameterTemplates;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;
using FortisParametersManager.Properties;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FortisParametersManager
{
    /// <summary>
    /// currentConfiguration is read once in the constructor and never reassigned here, so
    /// InstantiateGp and InitializeFromCurrentConfiguration always work on that configuration.
    /// </summary>
    class FortisParameterHandler : DtmParameterHandler
    {
        /// <summary>
        /// Name of the configuration attribute that InstantiateGp checks; only the exact text of
        /// bool.TrueString enables engine creation.
        /// </summary>
        const String AttributeConfneedgpinstance = "NeedGpInstance";
        private readonly IBaseHandlerManager _baseHandlerManager;
        private IConfiguration currentConfiguration;
        /// <summary>
        /// A live view of the brick's dictionary, not a copy: entries that
        /// InstanciateConfigurationGp adds here are visible to every other user of the same brick.
        /// </summary>
        public Dictionary<String, FortisParametersManagerBrick.struct_GP> DicoGpByConfId { get { return _fortisPmBrickInstance.dicoGpByConfId; } }
        private ISystemDevice systemDevice;
        private IModel deviceModel;
        private IParametersManagerPort systExtraPMPort;
        private IParametersManagerPort systDevicePMPort;
        /// <summary>
        /// Starts at 255 and is replaced by the parsed Drive_SIZE value whenever that attribute
        /// exists; a failed parse leaves it at 0.
        /// </summary>
        ushort SizeParamValue = 255;
        /// <summary>
        /// Refreshed from the monitoring handler on every InstantiateGp call;
        /// UpdateParameterRangesAndLabels skips boolean and mixed range updates for the parameters
        /// listed here.
        /// </summary>
        private List<String> m_monitoredParameters = new List<String>();
        /// <summary>
        /// A third exclusion list, checked alongside the two monitored lists before boolean and
        /// mixed range updates.
        /// </summary>
        private List<String> ioParameters = new List<String>();
        /// <summary>
        /// Path into the extra-data port that InitializeMembers uses to fetch the data-set state;
        /// it must resolve to a UInt16EnumAttribute, or the brick receives null.
        /// </summary>
        const String DataSetStateAttributePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DeviceConfigurationStatus|ATB#DataSetState.Value";
        /// <summary>
        /// Model Id used both for deviceModel and for finding the linked visibility configuration.
        /// </summary>
        const String DevicePMModelId = "DeviceParameters";

        const String ENVIRONEMENT_MODEL_ID = "Environment";
        const String DEVICE_STATES_CONFIG = "DeviceStates";
        const String MOTOR_RUNNING = "MotorRunning";
        const String CURRENT_INJECTION = "CurrentInjection";
        /// <summary>
        /// Drive family names matched in the switch in RetrieveExtendedValue; they must equal the
        /// Drive_Family attribute text exactly.
        /// </summary>
        const String APMLSTD = "APMLStandard";
        const String APMStandard = "APMStandard";
        const String APMLowHarmonic = "APMLowHarmonic";

        /// <summary>
        /// Set by InitializeFromCurrentConfiguration. The parameter initialization helpers
        /// dereference them, so calls made before it end in an exception that the caller's try
        /// swallows.
        /// </summary>
        private IDtmInterpreter fortisInterpreter;
        private FortisInterpreter.IFortisInterpreter fortisInterpreterObject;
        private FortisParametersManagerBrick _fortisPmBrickInstance;
        private const String _parameterVisibilityLinkedConfigId = "ParameterVisibility";
        /// <summary>
        /// The most recently created engine holder, returned by GpObject; null until
        /// InstanciateConfigurationGp first creates one.
        /// </summary>
        private FortisParametersManagerBrick.struct_GP gp;
        private DeviceBrick dtmDeviceBrick;
        /// <summary>
        /// Becomes true only once the drive identification, the data-set state and the device model
        /// have all been found.
        /// </summary>
        private bool bMembersInitialized;

        public FortisParameterHandler(IBaseHandlerManager baseHandlerManager)
            : base(baseHandlerManager)
        {
            // The as-cast yields null when the manager does not implement IBaseHandlerManagerV2,
            // and the calls below then throw, so callers must pass a V2 manager.
            _baseHandlerManager = baseHandlerManager as IBaseHandlerManagerV2;
            systemDevice = _baseHandlerManager.GetSystemDevice();
            systExtraPMPort = _baseHandlerManager.GetExtraDataParameterManagerPort();
            systDevicePMPort = _baseHandlerManager.GetSystemDeviceParameterManagerPort();
            currentConfiguration = _baseHandlerManager.GetCurrentConfiguration();
            // Uses the constructor argument rather than the cast field; the result is null if the
            // brick is of another type, and InitializeMembers writes into it.
            _fortisPmBrickInstance = baseHandlerManager.GetParametersManagerBrick() as FortisParametersManagerBrick;
            // Must run last, because it reads the ports and the brick assigned above.
            InitializeMembers();
        }


        // <summary>
        // Instantiate Gps object
        // </summary>
        // <param name="ps3PamDllPath">dll path</param>
        // <returns>status</returns>
        public override bool InstantiateGp(string ps3PamDllPath)
        {
            Boolean result = false;

            try
            {
                //GP is not created when the model is in state 'Monitoring'. So GP access has to be instantiated when the mode changes.

                IExtendedAttribute gpInstDecider = currentConfiguration.GetAttribute(AttributeConfneedgpinstance);
                // Refreshed before the flag check, so the range-update exclusions use the current
                // monitoring list even when no engine is created.
                m_monitoredParameters = _baseHandlerManager.DtmMonitoringParameterHandler.GetMonitoredParameters();

                // The comparison is ordinal and case-sensitive: "True" enables creation, while
                // "true" or a missing attribute returns false.
                if (gpInstDecider != null && gpInstDecider.AsString() == bool.TrueString)
                {
                    // The engine is keyed by the configuration's mapped name, so configurations
                    // that map to the same name share one engine.
                    String gpName = _fortisPmBrickInstance.GetGpNameForConfig(currentConfiguration.Id);
                    result = InstanciateConfigurationGp(gpName, m_monitoredParameters, ps3PamDllPath);
                }
            }
            catch (Exception)
            {
            }

            // False when the flag is off or anything above threw; otherwise the value from
            // InstanciateConfigurationGp.
            return result;
        }

        public override void ResetAnyPersistedAttributes()
        {
        }

        public override void ResetReadOnlyPropertyOfParameters()
        {
        }

        /// <summary>
        /// Hands the interpreter the monitoring handler's settings list; range updates later also
        /// consult the brick's MonitoredSettingsParamList.
        /// </summary>
        public override void InitializeParameters()
        {
            //Monitoring parameters for internal device operations
            _baseHandlerManager.DtmInterpreter.SetMonitoredSettingsParameters(
                _baseHandlerManager.DtmMonitoringParameterHandler.ListOfMonitoredSettingsParameters);
        }

        public FortisParametersManagerBrick.struct_GP GpObject()
        {
            return this.gp;
        }

        public void InitializeFromCurrentConfiguration()
        {
            // Any failure silently stops the remaining steps; parameters processed before the
            // exception keep their updates.
            try
            {
                //Send factory settings to DLL
                fortisInterpreter = _baseHandlerManager.DtmInterpreter;
                // The as-cast yields null if the interpreter lacks that interface, and the
                // displayed-value calls in the helpers then throw.
                fortisInterpreterObject = _baseHandlerManager.DtmInterpreter as FortisInterpreter.IFortisInterpreter;
                // The reset runs before any value is read, so the values copied below reflect the
                // engine state after the reset.
                _baseHandlerManager.DtmInterpreter.ResetToFactorySettings();

                //Get list of parameters in configuration
                IList<IParameter> psParameterList = currentConfiguration.GetParameters();
                // Must run before InitializeParametersRuntimeState, which reads
                // ParamTypeDictionary to tag each parameter; it also needs deviceModel from
                // InitializeMembers.
                MultiConfiguration();

                //Update Run time parameter state 
                InitializeParametersRuntimeState(psParameterList);
            }
            catch (Exception) { }
        }

        internal void InitializeFromLinkedParamConfiguration()
        {
            try
            {
                // The null-conditional covers a missing model, and a missing configuration is
                // checked below. This step relies on the interpreter fields that
                // InitializeFromCurrentConfiguration sets.
                IConfiguration linkedConfiguration = _baseHandlerManager.GetParametersManagerBrick().GetModel(DevicePMModelId)?.GetConfiguration(_parameterVisibilityLinkedConfigId);
                if (linkedConfiguration != null)
                {
                    IList<IParameter> psParameterList = linkedConfiguration.GetParameters();
                    InitializeParametersRuntimeState(psParameterList);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Processes only parameters whose Id, or Mnemo for parameters with linked attributes, is
        /// known to the interpreter and returns info; all others are left unchanged. Nothing
        /// happens if the interpreter has no mnemo list or the input is null or empty.
        /// </summary>
        private void InitializeParametersRuntimeState(IList<IParameter> listOfParameters)
        {
            if (_baseHandlerManager.DtmInterpreter.ParameterMnemos != null)
            {
                // These two Ids still receive metadata and value updates, but their ranges are
                // never recomputed by UpdateParameterRangesAndLabels.
                List<String> ignoreEnumParametersForRangeUpdate = new List<String>() { "INF6", "ENCE" };
                if (listOfParameters != null && listOfParameters.Count > 0)
                {
                    foreach (IParameter parameter in listOfParameters)
                    {
                        DeviceParameter deviceParameter = parameter as DeviceParameter;
                        string paramId = parameter.Id;

                        // DeviceParameter-only custom logic
                        if (deviceParameter is DeviceParameter deviceParam
                            && deviceParam.HasLinkedAttributes())
                        {
                            // Linked parameters are looked up in the interpreter by their Mnemo
                            // attribute; a null Mnemo falls back to the parameter Id.
                            var mnemo = deviceParam.GetAttributeValue("Mnemo");
                            paramId = mnemo?.ToString() ?? parameter.Id;
                        }

                        // Common for any IParameter
                        if (_baseHandlerManager.DtmInterpreter.ParameterMnemos.Contains(paramId))
                        {
                            DtmParameter gpparameter = fortisInterpreter.GetParameterInfo(paramId);
                            if (gpparameter != null)
                            {
                                // Metadata runs first because the range step reads the UnitLabel
                                // set there.
                                InitializeParameterMetadataAndValues(parameter, deviceParameter, gpparameter, paramId);
                                UpdateParameterRangesAndLabels(parameter, deviceParameter, ignoreEnumParametersForRangeUpdate, paramId);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Writes ParamType on any BaseDeviceParameter. Then, for a DeviceParameter with a Value
        /// attribute, it copies the engine mnemo, unit label, displayed current and factory values,
        /// resource labels and gating-off flag, and registers the parameter for visibility
        /// handling.
        /// </summary>
        private void InitializeParameterMetadataAndValues(IParameter parameter, DeviceParameter deviceParameter,
            DtmParameter gpparameter, string paramId)
        {
            IExtendedAttribute valueAttribute = parameter.GetAttribute("Value");
            BaseDeviceParameter baseDeviceParameter = deviceParameter;
            // The key is the parent Id of the Value attribute, the same key MultiConfiguration
            // stores from the parent of each file attribute.
            var parentConfigId = valueAttribute != null && valueAttribute.Parent != null ? valueAttribute.Parent.Id : null;
            var paramType = FortisParametersManagerBrick.ParamType.NotClassified;
            if (parentConfigId != null && _fortisPmBrickInstance.ParamTypeDictionary != null)
            {
                // When the key is missing, TryGetValue still assigns the out variable and sets it
                // to the enum's zero value; NotClassified remains only when the lookup is skipped.
                _fortisPmBrickInstance.ParamTypeDictionary.TryGetValue(parentConfigId, out paramType);
            }
            if (baseDeviceParameter != null)
            {
                baseDeviceParameter.SetAttributeValue("ParamType", paramType.ToString(), true);
            }
            else
            {
                // Reached for parameters that are not DeviceParameter but still derive from
                // BaseDeviceParameter.
                if (parameter is BaseDeviceParameter baseDevice)
                {
                    baseDevice.SetAttributeValue("ParamType", paramType.ToString(), true);
                }
            }

            if (deviceParameter != null && valueAttribute != null)
            {
                deviceParameter.Mnemo = gpparameter.Mnemo;
                string whole_unit_id = fortisInterpreter.GetParameterUnitId(paramId);
                // The unit label comes from the unit parameter registered under the interpreter's
                // unit Id; if none is found, UnitLabel keeps its earlier value.
                if (_fortisPmBrickInstance.dicoUnitParameterById != null
                    && _fortisPmBrickInstance.dicoUnitParameterById.ContainsKey(whole_unit_id))
                {
                    IParameter unitparam = _fortisPmBrickInstance.dicoUnitParameterById[whole_unit_id];
                    if (unitparam != null)
                    {
                        IExtendedAttribute shortLabelAttribute = unitparam.GetAttribute(DeviceAttribute.ShortLabel.ToString());
                        if (shortLabelAttribute != null)
                        {
                            deviceParameter.UnitLabel = shortLabelAttribute.AsString();
                        }
                    }
                }
                string unitLabel = deviceParameter.UnitLabel;
                // Displayed current and factory text come from the interpreter through the
                // extended interface; a null current text leaves DisplayedValue unchanged in the
                // non-enum case.
                string gpparameterCurrentValue = fortisInterpreterObject.GetParameterDisplayedCurrentValue(paramId);
                string gpparameterFactoryValue = fortisInterpreterObject.GetParameterDisplayedDefaultValue(paramId);
                if (gpparameterCurrentValue != null)
                {
                    // Example: value "50" with unit "Hz" gives "50 Hz"; with an empty unit, the
                    // trailing space is trimmed to give "50".
                    deviceParameter.DisplayedValue = (gpparameterCurrentValue + " " + unitLabel).TrimEnd();
                }
                // Writes the engine's raw current value into the model, passing this handler as
                // the change source.
                valueAttribute.ChangeFrom(this, gpparameter.CurrentValue, true);

                if (valueAttribute is IEnumerableAttribute)
                {
                    IEnumerableAttribute enumAttribute = valueAttribute as IEnumerableAttribute;
                    // A mixed attribute whose code has no enum label is shown as a plain number
                    // with its unit. Every other enum attribute shows the enum label for the code,
                    // and for the factory value that of the default (a default without one as a number).
                    if ((valueAttribute is AbstractMixedAttribute) && (enumAttribute.GetDisplayedValueFromCode
                        (valueAttribute.AsString()) == null))
                    {
                        deviceParameter.DisplayedValue = (gpparameterCurrentValue + " " + unitLabel).TrimEnd();
                        deviceParameter.DisplayedFactoryValue = (gpparameterFactoryValue + " " + unitLabel).TrimEnd();

                    }
                    else
                    {
                        deviceParameter.DisplayedValue = enumAttribute.GetDisplayedValueFromCode
                            (valueAttribute.AsString());
                        // The default is formatted with invariant culture before being mapped to a
                        // code, so its text does not depend on the machine's locale.
                        deviceParameter.DisplayedFactoryValue = enumAttribute.GetDisplayedValueFromCode
                            (enumAttribute.GetCodeFromValue(gpparameter.DefaultValue.ToString(System.Globalization.CultureInfo.InvariantCulture)))
                            ?? (gpparameterFactoryValue + " " + unitLabel).TrimEnd();
                    }
                }
                else
                {
                    // Non-enumerable attributes get only the factory text here; the current text
                    // was set above.
                    deviceParameter.DisplayedFactoryValue = (gpparameterFactoryValue + " " + unitLabel).TrimEnd();
                }
                // Labels are looked up in this assembly's resources under the parameter Id
                // followed by _ShortLabel and _LongLabel.
                String shortLabel = Resources.ResourceManager.GetString(paramId + "_ShortLabel");
                String longLabel = Resources.ResourceManager.GetString(paramId + "_LongLabel");
                if (shortLabel != String.Empty)
                {
                    deviceParameter.ShortLabel = shortLabel;
                }
                if (longLabel != String.Empty)
                {
                    deviceParameter.LongLabel = longLabel;
                }
                // A missing MutableValue clears the gating-off flag, a value of GatingOff sets it,
                // and any other value leaves the flag as it was.
                IAttribute mutableValueAttr = deviceParameter.GetAttribute(DeviceAttribute.MutableValue.ToString());
                if (mutableValueAttr == null)
                {
                    deviceParameter.GatingOffStatus = false;
                }
                else
                {
                    string mutableValue = mutableValueAttr.AsString();
                    if (!String.IsNullOrEmpty(mutableValue) && mutableValue == "GatingOff")
                    {
                        deviceParameter.GatingOffStatus = true;
                    }
                }
                // Registration happens only for parameters that reached this branch, that is,
                // DeviceParameters with a Value attribute.
                _baseHandlerManager.DtmParameterVisibilityHandler
                    .InitializeParameterForVisibilityMgmt(deviceParameter);
            }
        }

        /// <summary>
        /// Recomputes allowed ranges through the brick according to the engine type, then sets the
        /// displayed min and max with the unit label; does nothing for a non-DeviceParameter.
        /// </summary>
        private void UpdateParameterRangesAndLabels(IParameter parameter, DeviceParameter deviceParameter,
            List<String> ignoreEnumParametersForRangeUpdate, string paramId)
        {
            if (deviceParameter == null)
            {
                return;
            }
            else
            {
                if (!ignoreEnumParametersForRangeUpdate.Contains(paramId))
                {
                    // Boolean and mixed ranges are skipped for monitored, monitored-settings and
                    // IO parameters, while plain and multiple enums are always updated; other
                    // types get no range update.
                    switch (fortisInterpreter.GetParameterType(paramId))
                    {
                        case CommonParameterTemplates.DtmParameter.EnumType.BooleanType:
                            if (!(m_monitoredParameters.Contains(paramId) || _fortisPmBrickInstance.MonitoredSettingsParamList.Contains(paramId) || ioParameters.Contains(paramId)))
                            {
                                _fortisPmBrickInstance.UpdateSimpleParameterAttributeRange(
                                    this, paramId, parameter, _baseHandlerManager.DtmInterpreter as FortisInterpreter.IFortisInterpreter);
                            }
                            break;
                        case CommonParameterTemplates.DtmParameter.EnumType.MixedEnumType:
                            if (!(m_monitoredParameters.Contains(paramId) ||
                                _fortisPmBrickInstance.MonitoredSettingsParamList.Contains(paramId) || ioParameters.Contains(paramId)))
                            {
                                _fortisPmBrickInstance.UpdateMixedParameterAttributeRange(
                                    this, paramId, parameter, _baseHandlerManager.DtmInterpreter as FortisInterpreter.IFortisInterpreter);
                            }
                            break;
                        case CommonParameterTemplates.DtmParameter.EnumType.EnumType:
                        case CommonParameterTemplates.DtmParameter.EnumType.MultipleEnumType:

                            _fortisPmBrickInstance.UpdateEnumParameterAttributeRange(
                            this, paramId, parameter, _baseHandlerManager.DtmInterpreter as FortisInterpreter.IFortisInterpreter);
                            break;

                    }
                }
                // UnitLabel was set by InitializeParameterMetadataAndValues, so that step must run
                // first.
                string unitLabel = deviceParameter.UnitLabel;

                string gpparameterMinValue = fortisInterpreterObject.GetParameterDisplayedMinValue(paramId);
                // A null or empty engine value leaves the previous displayed minimum in place; the
                // maximum below follows the same rule.
                if (!String.IsNullOrEmpty(gpparameterMinValue))
                {
                    deviceParameter.DisplayedMinValue = (gpparameterMinValue + " " + unitLabel).TrimEnd();
                }

                string gpparameterMaxValue = fortisInterpreterObject.GetParameterDisplayedMaxValue(paramId);
                if (!String.IsNullOrEmpty(gpparameterMaxValue))
                {
                    deviceParameter.DisplayedMaxValue = (gpparameterMaxValue + " " + unitLabel).TrimEnd();
                }
            }
        }

        /// <summary>
        /// Fetches the drive identification from the Drive_New sub-configuration of the Topology
        /// model, the data-set state and device model, and the motor-running and current-injection
        /// attributes, storing most of them in the shared brick. Nothing is done unless the system
        /// device and both ports exist.
        /// </summary>
        private void InitializeMembers()
        {
            // Once all three required members have been found, repeated calls do nothing.
            if (!bMembersInitialized)
            {
                if (systemDevice != null && systExtraPMPort != null && systDevicePMPort != null)
                {
                    //Load the Idenfitification File !
                    IModel topologyDevicePMModel = systDevicePMPort.GetModel("Topology");

                    if (topologyDevicePMModel != null)
                    {
                        IConfiguration configurationSystemNew = topologyDevicePMModel.GetConfiguration("System_New");
                        IConfiguration configurationSystemCurrent = topologyDevicePMModel.GetConfiguration("System_Current");

                        if (configurationSystemNew != null)
                        {
                            IConfiguration driveNewConfiguration = configurationSystemNew.GetSubConfiguration("Drive_New");
                            if (driveNewConfiguration != null)
                            {
                                _fortisPmBrickInstance.driveIdentParam = driveNewConfiguration.GetParameter("Drive_Identification");
                            }
                        }
                        _fortisPmBrickInstance.dataSetState = systExtraPMPort.GetAttribute(DataSetStateAttributePath) as UInt16EnumAttribute;
                        deviceModel = _baseHandlerManager.GetParametersManagerBrick().GetModel(DevicePMModelId);
                        if (_fortisPmBrickInstance.driveIdentParam != null && _fortisPmBrickInstance.dataSetState != null
                            && deviceModel != null)
                        {
                            // The environment attributes below are fetched whether or not this
                            // flag was set.
                            bMembersInitialized = true;
                        }

                        IModel environmentPMModel = systExtraPMPort.GetModel(ENVIRONEMENT_MODEL_ID);
                        if (environmentPMModel != null)
                        {
                            IConfiguration configurationStates = environmentPMModel.GetConfiguration(DEVICE_STATES_CONFIG);
                            IParameter parameterDevice = configurationStates.GetParameter(MOTOR_RUNNING);
                            _fortisPmBrickInstance.motorRunStatusAttribute = parameterDevice.GetAttribute("value");
                            parameterDevice = configurationStates.GetParameter(CURRENT_INJECTION);
                            _fortisPmBrickInstance.currentInjectionStatusAttribute = parameterDevice.GetAttribute("value");

                        }
                    }
                }
            }
        }
        /// <summary>
        /// Gets the mapping of parameter Id and configuration based on the 'Configurations' folder and 
        /// their respective files
        /// </summary>
        private void MultiConfiguration()
        {

            // Requires deviceModel from InitializeMembers. ParamTypeDictionary accumulates across
            // calls and is not cleared here.
            foreach (var fileDetails in deviceModel.GetSupportedFileDetails())
            {
                var fileContent = deviceModel.GetIFileContent(fileDetails.Key, fileDetails.Value);
                var content = fileContent.GetContent();
                var fileName = fileContent.GetName();
                FortisParametersManagerBrick.ParamType paramType = _fortisPmBrickInstance.GetParamType(fileName);
                // Entries start at index 2, so the first two entries of each file never contribute
                // a parameter type, and files with two or fewer entries add nothing.
                for (int count = 2; count < content.Count; count++)
                {
                    var attribute = content[count] != null ? content[count].GetAttribute() : null;
                    var parameterId = attribute != null && attribute.Parent != null ? attribute.Parent.Id : null;
                    if (!string.IsNullOrEmpty(parameterId))
                    {
                        // Files whose name contains PrdConfigPackCompat override an earlier type,
                        // while any other file only fills missing keys. Example: parameter X first
                        // seen in a file typed A and then in a PrdConfigPackCompat file typed B
                        // ends as B; in the reverse order it also stays B.
                        if (fileName.Contains(DeviceConfigurationFiles.PrdConfigPackCompat.ToString())
                            && _fortisPmBrickInstance.ParamTypeDictionary.ContainsKey(parameterId))
                        {
                            _fortisPmBrickInstance.ParamTypeDictionary[parameterId] = paramType;
                        }
                        if (!_fortisPmBrickInstance.ParamTypeDictionary.ContainsKey(parameterId))
                        {
                            _fortisPmBrickInstance.ParamTypeDictionary.Add(parameterId, paramType);
                        }
                    }
                }
            }

            // NCV and VCAL are forced to Common after all files are read, whatever the files said,
            // but only if some file listed them.
            if (_fortisPmBrickInstance.ParamTypeDictionary.ContainsKey(DevicePMParameter.NCV.ToString()))
            {
                _fortisPmBrickInstance.ParamTypeDictionary[DevicePMParameter.NCV.ToString()] = FortisParametersManagerBrick.ParamType.Common;
            }
            if (_fortisPmBrickInstance.ParamTypeDictionary.ContainsKey(DevicePMParameter.VCAL.ToString()))
            {
                _fortisPmBrickInstance.ParamTypeDictionary[DevicePMParameter.VCAL.ToString()] = FortisParametersManagerBrick.ParamType.Common;
            }
        }

        /// <summary>
        /// Instanciate gp to access device parameters roots and values
        /// to the configuration.
        /// </summary>
        /// <param name="gpConfigName">The configuration name</param>
        /// <param name="m_monitoredParameters">The monitored parameters list</param>
        /// <param name="ps3PamDllPath">The dll path</param>
        /// <returns>Success or failure message</returns>
        private Boolean InstanciateConfigurationGp(String gpConfigName, List<String> m_monitoredParameters, String ps3PamDllPath)
        {
            // Returned unchanged, so a name that already has an engine also yields true.
            Boolean bResult = true;
            // A name already in the brick's dictionary reuses the stored engine and skips all the
            // work below, including the factory reset.
            if (!DicoGpByConfId.ContainsKey(gpConfigName))
            {
                Boolean isOperationalFullProductCheck = false;
                String assembrlyLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
                int index = assembrlyLocation.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                // The flag file is looked for in the directory of the executing assembly.
                String flagFilePath = System.IO.Path.Combine(assembrlyLocation.Substring(0, index), "FullProdctCheck.txt");
                if (System.IO.File.Exists(flagFilePath))
                {
                    String[] fileData = System.IO.File.ReadAllLines(flagFilePath);
                    // The file must hold exactly one line containing exactly one colon, and the
                    // text after the colon is parsed as a Boolean. Example: "Check:true" sets the
                    // flag, while "true" alone or a second line leaves it false.
                    if (fileData != null && fileData.Length == 1)
                    {
                        fileData = fileData[0].Split(':');
                        if (fileData != null && fileData.Length == 2)
                        {
                            Boolean.TryParse(fileData[1], out isOperationalFullProductCheck);
                        }
                    }
                }
                this.gp = null;
                this.gp = new FortisParametersManagerBrick.struct_GP();

                // Every entry stored in the dictionary points to the same interpreter from the
                // handler manager, so each later initialization reconfigures that shared instance.
                this.gp.ps3Interpreter = _baseHandlerManager.DtmInterpreter as FortisInterpreter.IFortisInterpreter;
                // Monitored parameters are set before InitializePam, using the list refreshed in
                // InstantiateGp.
                this.gp.ps3Interpreter.SetMonitoredParameters(m_monitoredParameters);
                ushort ncvValue;
                ushort vcalValue;
                ushort SPNValue;
                ushort SFE1Value;
                ushort SFE2Value;
                ushort SFE3Value;
                ushort SFE4Value;
                ushort PWVUValue;
                ushort C1CTValue;
                string productName;
                string firmwareVersion = "";

                // Each value starts at a default inside RetrieveExtendedValue and is replaced from
                // the drive identification parameter when that parameter provides it.
                RetrieveExtendedValue(out ncvValue, out vcalValue, out SPNValue, out SFE1Value, out SFE2Value, out SFE3Value, out SFE4Value, out PWVUValue, out C1CTValue, out productName, out ushort sizeValue, out ushort occtValue, out ushort pwtValue, out firmwareVersion);
                var ICAttributeO1 = _fortisPmBrickInstance.GetIdentificationParameter("Drive_O1CT");
                var PCAttributeO1 = _fortisPmBrickInstance.GetIdentificationParameter("Drive_O1CG");
                var ICAttributeO2 = _fortisPmBrickInstance.GetIdentificationParameter("Drive_O2CT");
                var PCAttributeO2 = _fortisPmBrickInstance.GetIdentificationParameter("Drive_O2CG");
                var ICAttributeO3 = _fortisPmBrickInstance.GetIdentificationParameter("Drive_O3CT");
                var PCAttributeO3 = _fortisPmBrickInstance.GetIdentificationParameter("Drive_O3CG");
                var ICAttributeO3VOLT = _fortisPmBrickInstance.GetIdentificationParameter("Drive_O3SV");
                // These identification values are fixed here and are not read from the drive.
                ushort IndusVerMajorAttribute = 0;
                var modeSelectionAttribute = "ATV930";
                ushort coreVersionAttribute = 16724;
                ushort drwVersionAttribute = 22073;
                ushort fwkVersionAttribute = 13104;
                var calibrationAttributeValue = _fortisPmBrickInstance.GetIdentificationParameter("Drive_WCAL");
                // Unless the flag file enables the check, the PWVU value read from the drive is
                // replaced by a fixed value before it reaches the engine.
                if (isOperationalFullProductCheck == false)
                {
                    PWVUValue = 49152;
                }
                if (!this.gp.ps3Interpreter.InitializePam(ps3PamDllPath, ncvValue,
                    vcalValue, SPNValue, SFE1Value, SFE2Value, SFE3Value, SFE4Value, PWVUValue, C1CTValue, modeSelectionAttribute, coreVersionAttribute, drwVersionAttribute, fwkVersionAttribute,
                     ICAttributeO1, PCAttributeO1, ICAttributeO2, PCAttributeO2,
                     IndusVerMajorAttribute, sizeValue, occtValue, pwtValue, firmwareVersion, ICAttributeO3, PCAttributeO3, ICAttributeO3VOLT, calibrationAttributeValue, _fortisPmBrickInstance.wrapperDllPath))
                {
                    // When initialization fails, an error dialog is shown if a device brick is
                    // available, but the engine is still reset, stored and reported as true.
                    dtmDeviceBrick = _baseHandlerManager.GetDtmDeviceBrick() as DeviceBrick;
                    dtmDeviceBrick?.functionManager.DisplayMessageDialogBox(new MsgConf(MsgIco.MsgSymbolError, MsgStyle.MsgBtModal, MsgBt.MsgOK, "Invalid File"),
                    new List<string> { Resources.Invalid_Assembly });
                }
                //Reset To factory Settings before reading monitoring parameters
                this.gp.ps3Interpreter.ResetToFactorySettings();
                // Stored even after a failed initialization, so the same name is not retried on
                // later calls.
                this.DicoGpByConfId.Add(gpConfigName, this.gp);
            }

            return bResult;
        }

        /// <summary>
        /// Fills each out value with a default, then overwrites it from the matching drive
        /// identification attribute when present. Returns false if any numeric attribute fails to
        /// parse, and ushort.TryParse then leaves that value at 0, not at its default.
        /// </summary>
        private Boolean RetrieveExtendedValue(out ushort ncvValue,
            out ushort vcalValue, out ushort SPNValue, out ushort SFE1Value,
            out ushort SFE2Value, out ushort SFE3Value, out ushort SFE4Value,
            out ushort PWVUValue, out ushort C1CTValue, out String ProductNameValue, out ushort sizeValue, out ushort occtValue, out ushort pwtValue, out string FirmwareVersion)
        {
            Boolean bResult = true;
            ncvValue = 6;
            vcalValue = 4;
            sizeValue = 255;
            SPNValue = 0;
            SFE1Value = 0;
            SFE2Value = 0;
            SFE3Value = 0;
            SFE4Value = 0;
            PWVUValue = 16;
            C1CTValue = 38;
            occtValue = 0;
            ProductNameValue = "INDUST";
            FirmwareVersion = "1.1IEXX";
            pwtValue = 10;

            try
            {
                string value;

                // With no identification parameter, every lookup yields null and all defaults are
                // returned with true.
                IAttribute ncvAttribute = _fortisPmBrickInstance.driveIdentParam != null
                    ? _fortisPmBrickInstance.driveIdentParam.GetAttribute(DeviceAttribute.Drive_NCV.ToString()) : null;
                if (ncvAttribute != null)
                {
                    value = ncvAttribute.AsString();
                    bResult &= ushort.TryParse(value, out ncvValue);
                }
                IAttribute vcalAttribute = _fortisPmBrickInstance.driveIdentParam != null
                    ? _fortisPmBrickInstance.driveIdentParam.GetAttribute(DeviceAttribute.Drive_VCAL.ToString()) : null;
                if (vcalAttribute != null)
                {
                    value = vcalAttribute.AsString();
                    bResult &= ushort.TryParse(value, out vcalValue);
                }
                IAttribute sizeAttribute = _fortisPmBrickInstance.driveIdentParam != null
                    ? _fortisPmBrickInstance.driveIdentParam.GetAttribute(DevicePMParameter.Drive_SIZE.ToString()) : null;
                if (sizeAttribute != null)
                {
                    value = sizeAttribute.AsString();
                    bResult &= ushort.TryParse(value, out sizeValue);
                    // Keeps the parsed size on the handler too, including 0 after a failed parse.
                    this.SizeParamValue = sizeValue;
                }
                IAttribute PWVUValueAttribute = _fortisPmBrickInstance.driveIdentParam != null ? _fortisPmBrickInstance.driveIdentParam.GetAttribute(DevicePMParameter.Drive_PWVU.ToString()) : null;
                if (PWVUValueAttribute != null)
                {
                    value = PWVUValueAttribute.AsString();

                    bResult &= ushort.TryParse(value, out PWVUValue);


                }
                IAttribute PWVUAttribute = _fortisPmBrickInstance.driveIdentParam != null ? _fortisPmBrickInstance.driveIdentParam.GetAttribute("Drive_PWVU") : null;
                if (PWVUAttribute != null)
                {
                    //Dummy attribute value change to refresh attribute.They set default pwvu value 1.6 if PWVUValueAttribute is null. Else it passes PWVU attribute does not updated which causes divide by zero exception while setting capacity range type.
                    PWVUAttribute.ChangeFrom(this, PWVUValue, true);
                    value = PWVUAttribute.AsString();
                    bResult &= ushort.TryParse(value, out PWVUValue);


                }
                IAttribute familyAttribute = _fortisPmBrickInstance.driveIdentParam != null ? _fortisPmBrickInstance.driveIdentParam.GetAttribute("Drive_Family") : null;

                if (familyAttribute != null)
                {
                    // Maps the family name to the pwt and occt pair passed to the engine. Example:
                    // "MCELHD" gives 13 and 1, while an unknown family keeps the defaults 10 and
                    // 0.
                    switch (familyAttribute.AsString())
                    {
                        case "Standard":
                            pwtValue = 10;
                            occtValue = 0;
                            break;
                        case "IP21LHD":
                            pwtValue = 10;
                            occtValue = 0;
                            break;
                        case "MCECompact":
                            pwtValue = 11;
                            occtValue = 1;
                            break;
                        case "MCELHD":
                            pwtValue = 13;
                            occtValue = 1;
                            break;
                        case APMStandard:
                            pwtValue = 27;
                            occtValue = 0;
                            break;
                        case APMLowHarmonic:
                            pwtValue = 28;
                            occtValue = 0;
                            break;
                        case "FSP":
                            pwtValue = 19;
                            occtValue = 2;
                            break;
                        case "MultiDrive":
                            pwtValue = 20;
                            occtValue = 1;
                            break;
                        case APMLSTD:
                            pwtValue = 29;
                            occtValue = 1;
                            break;

                    }
                }
                IAttribute VGPAttribute = _fortisPmBrickInstance.driveIdentParam != null ? _fortisPmBrickInstance.driveIdentParam.GetAttribute("Drive_VGP") : null;
                if (VGPAttribute != null)
                {
                    value = VGPAttribute.AsString();
                    // The firmware text is taken as it is, without parsing, so it never affects
                    // the return value.
                    FirmwareVersion = value;
                }
                IAttribute C1CTAttributeValue = _fortisPmBrickInstance.driveIdentParam != null 
                    ? _fortisPmBrickInstance.driveIdentParam.GetAttribute("Drive_C1CT") : null;
                if (C1CTAttributeValue != null)
                {
                    value = C1CTAttributeValue.AsString();
                    bResult &= ushort.TryParse(value, out C1CTValue);
                }

            }
            catch (Exception)
            {
            }
            // An exception stops the remaining lookups but keeps the values already assigned and
            // the result so far.
            return bResult;
        }
    }
}
