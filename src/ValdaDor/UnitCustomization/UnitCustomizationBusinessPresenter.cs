/*
 * Backs a dialog that lets the user choose units for the SUTP and SUCU RAM parameters.
 * InitializePresenter resolves the parameter model and its RAM configuration, the device and
 * system device bricks, and the synchronized-state attribute. Both request handlers depend on what
 * it stores. A GetInfoRqst "Initialize" returns, for each parameter, its choices, current
 * displayed value, factory default and read-only flag. A SetInfoRqst "UpdateUnitsToModel" writes
 * the chosen displayed strings back into the RAM parameters and, when online, pushes them to the
 * device.
 */
using System.Collections.Generic;
using ArchitectureLayer.Services;
using CommonDtmShared.UnitCustomization;
using RENLAVO.SysDev.Architecture;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Services;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary.UISpecificMessages;

namespace ValdaDor.UnitCustomization
{
    public class UnitCustomizationBusinessPresenter : PSDialogBoxGenericPresenter
    {
        private ParametersManagerBrick _devicePm;
        private const string DeviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        private IParameter _parameter;
        #region Fields
        private IConfiguration _ramConfiguration;
        /// <summary>
        /// Only these names are offered by Initialize, and their order here sets the order of the
        /// returned entries.
        /// </summary>
        private readonly List<string> _paramsList = new List<string> { "SUTP", "SUCU" };
        private IAttribute _valueAttribute;
        private IEnumerableAttribute _enumValAttribute;
        private List<UnitCustomizationData> _initiliazeData;
        private UnitCustomizationData _unitData;

        #endregion

        #region Services

        public const string InitializeString = "Initialize";
        public const string UpdateValueToModelString = "UpdateUnitsToModel";
        #endregion
        #region UiRequests

        /// <summary>
        /// Dispatches on request type and InfoId. Any other request type, or an unmatched InfoId,
        /// returns null.
        /// </summary>
        public override UiResponseMessage TreatCurrentExternalRequest(UiRequestMessage request)
        {
            UiResponseMessage res = null;
            var setInfoRqst = request as SetInfoRqst;
            if (setInfoRqst != null)
            {
                // Value is cast with as, so a payload of another type reaches UpdateValueToModel
                // as null, and a response comes back without anything being written.
                if (setInfoRqst.InfoId == UpdateValueToModelString)
                    res = UpdateValueToModel(setInfoRqst.InfoId, setInfoRqst.Value as List<UnitCustomizationData>); 
            }
            else
            {
                GetInfoRqst getInfoRqst = request as GetInfoRqst;
                if (getInfoRqst != null && getInfoRqst.InfoId == InitializeString)
                {
                    res = Initialize(getInfoRqst.InfoId);
                }
            }
            return res;
        }
        #endregion
        #region Model

        private UiResponseMessage UpdateValueToModel(string infoId, List<UnitCustomizationData> updatedVal)
        {
            // The response carries only the InfoId in every case, so it does not report whether
            // any parameter was changed.
            SetInfoRsp res = new SetInfoRsp(panelId) { InfoId = infoId };
            if (updatedVal != null && _ramConfiguration != null)
            {
                // Only names that resolve in the RAM configuration are collected. Unknown
                // UiControl names are skipped here and again in the value loop below.
                IList<IParameter> parametersToWrite = new List<IParameter>();
                foreach (var val in updatedVal)
                {
                    IParameter param = _ramConfiguration.GetParameter(val.UiControl);
                    if (param != null) 
                    {
                        parametersToWrite.Add(param);
                    }
                }
                
                if (parametersToWrite.Count > 0) 
                {
                    object[] parameters;
                    // Before values change, the parameters manager service gets
                    // IsUpdateFromTableFinished set to false; after the loop it is set back to
                    // true. Both calls are skipped when no name matched.
                    parameters = new object[] { PMServicesType.IsUpdateFromTableFinished, false };
                    _systemDevice?.ExecuteSynchronousDeviceService(
                        "ParametersManagerServices", parameters);
                }

                foreach (var val in updatedVal)
                {
                    if ((_parameter = _ramConfiguration.GetParameter(val.UiControl)) != null)
                    {
                        if ((_valueAttribute = _parameter.GetAttribute("Value") as IAttribute) != null)
                        {
                            // Applies the displayed string chosen in the dialog, which is the same
                            // form Initialize returned in SelectedValue.
                            _valueAttribute.ChangeFromDisplayedString(this, val.SelectedValue, true);
                        }
                        
                    }
                }
                if (parametersToWrite.Count > 0) 
                {
                    object[] parameters;
                    parameters = new object[] { PMServicesType.IsUpdateFromTableFinished, true };
                    _systemDevice?.ExecuteSynchronousDeviceService(
                        "ParametersManagerServices", parameters);
                }
                // The changed parameters are sent to the device only when the synchronized state
                // reads "YES". Offline, this method writes nothing to the device.
                if (parametersToWrite.Count > 0 && IsOnline)
                {
                    kernel.ServicesManager.ExecuteInternalService(
                        "WriteSynchronizedParameters",
                        (IServiceOwner)_deviceBrick,
                        new object[] { parametersToWrite });
                }
            }
            return res;
        }

        #endregion
        #region Initialization Results

        /// <summary>
        /// A parameter missing from RAM, lacking a Value attribute, or whose value is not
        /// enumerable is left out. The list can therefore hold fewer than two entries, and it is
        /// empty when _ramConfiguration is null.
        /// </summary>
        private UiResponseMessage Initialize(string infoId)
        {
            // Prepare the results
            GetInfoRsp res = new GetInfoRsp(panelId) { InfoId = infoId };
            _initiliazeData = new List<UnitCustomizationData>();
            
            foreach (var val in _paramsList)
            {
                if (_ramConfiguration != null)
                {
                    if ((_parameter = _ramConfiguration.GetParameter(val)) != null)
                    {
                        if ((_valueAttribute = _parameter.GetAttribute("Value") as IAttribute) != null)
                        {
                            if ((_enumValAttribute = _valueAttribute as IEnumerableAttribute) != null)
                            {
                                string defaultValue = null;
                                var readOnly = false;
                                // The as cast gives null when the possible values come back as
                                // another collection type, so UiValue can be null.
                                List<string> value = _enumValAttribute.GetPossibleDisplayedValues() as List<string>;
                                string selectedVal = _valueAttribute.AsDisplayedValue();
                                // This direct cast throws InvalidCastException for a Value
                                // attribute that is not an IExtendedAttribute. ReadOnly stays
                                // false when the property is absent.
                                var readonlyAtt = ((IExtendedAttribute)_valueAttribute).GetProperty("ReadOnly");
                                if (readonlyAtt != null) readOnly = readonlyAtt.AsBoolean();
                                // Only a DeviceParameter supplies a factory default; otherwise
                                // DefaultValue stays null.
                                var deviceParam = _parameter as CommonParameterTemplates.DeviceParameter;
                                if (deviceParam != null)
                                {
                                    if (deviceParam.DisplayedFactoryValue != null)
                                    {
                                        defaultValue = deviceParam.DisplayedFactoryValue;
                                    }
                                }

                                _unitData = new UnitCustomizationData()
                                {
                                    UiControl = val,
                                    UiValue = value,
                                    SelectedValue = selectedVal,
                                    DefaultValue = defaultValue,
                                    ReadOnly = readOnly
                                };
                                _initiliazeData.Add(_unitData);
                            }

                        }
                    }
                }
            }
            res.Value = _initiliazeData;
            return res;
        }

        #endregion

        private IDeviceBrick _deviceBrick;
        private IAttribute _isSynchroMode;
        private IDeviceBrick _systemDevice;
        
        private const string DeviceBrickPath = "DEV#Drive#DeviceModule.DD.Device";
        private const string SystemDeviceBrickPath = "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";
        public bool IsOnline
        {
            get
            {
                // Requires the exact string "YES". When no system device was found the attribute
                // is null, which counts as offline.
                return (_isSynchroMode != null && _isSynchroMode.AsString() == "YES");
            }
        }
        public override bool InitializePresenter(string pnlId)
        {
            // Without a kernel nothing is resolved and initialization reports failure.
            if (kernel == null) return false;

            panelId = pnlId;
            string domainId = kernel.DomainId;
            _devicePm = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + DeviceModuleElementId);
            // Stays null when the parameter model is not found, which makes both request handlers
            // do no parameter work.
            _ramConfiguration = _devicePm?.GetModel("DeviceParameters").GetConfiguration("RAM");
            // This brick is the service owner passed to WriteSynchronizedParameters when pushing
            // values online.
            _deviceBrick = kernel.ElementsProvider.GetElement<RENLAVO.SysDev.Architecture.DeviceBrick>(domainId + "#DEV#Drive#DeviceModule.DD.Device");
            _systemDevice = kernel.ElementsProvider.GetElement<RENLAVO.SysDev.Architecture.DeviceBrick>(domainId + SystemDeviceBrickPath);
            if (_systemDevice != null)
            {
                _isSynchroMode = _systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value");
            }
            // Succeeds only if the parameter model was found. Short-circuiting skips base
            // initialization when _devicePm is null.
            return _devicePm != null && base.InitializePresenter(pnlId);
        }
    }

}
