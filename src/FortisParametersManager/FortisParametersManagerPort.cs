using System.Collections.Generic;

using ParametersManager;
using CommonDtmInterfaces;
using FortisInterpreter;
using CommonParametersManager;
using ArchitectureLayer.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;

namespace FortisParametersManager
{
    /// <summary>
    /// A thin facade that forwards every call to the Fortis brick. Apart from
    /// DisableConfigurationUpdate, none of the calls guard against a null brick.
    /// </summary>
    public class FortisParametersManagerPort : ParametersManagerPort, IDtmParametersManagerPort, IParametersManagerPort, IFunctionalPort
    {
        #region Constructor
        /// <summary>
        /// FortisParametersManagerPort: contructor of FortisParametersManagerPort .
        /// </summary>
        /// <param name="myParametersManagerBrick">ParametersManagerBrick.</param>
        /// <param name="myPortOwner">Device bricks.</param>
        public FortisParametersManagerPort(ParametersManagerBrick myParametersManagerBrick, IArchitectureElement myPortOwner)
            : base(myParametersManagerBrick, myPortOwner)
        {
            // The cast gives null when the brick is not a FortisParametersManagerBrick. Every
            // member except DisableConfigurationUpdate would then throw.
            _fortisPmBrick = myParametersManagerBrick as FortisParametersManagerBrick;
        }

        #endregion

        /// <summary>
        /// Enable/disable the device to receive parameters (modify/create or update). It depends on device state or context :
        /// - when the connection with the device is lost, the notification "DisableConfigurationUpdate(true)" is sent to parameter manager
        /// - the activation menu "Enable/Disable modification" allow to "force" the modification or the modification on the fly
        /// </summary>
        public void DisableConfigurationUpdate(bool value)
        {
            // This is the only forwarding method that tolerates a missing brick, and it does so by
            // doing nothing.
            if(_fortisPmBrick!=null)
            _fortisPmBrick.DisableConfigurationUpdate(value);
        }
        /// <summary>
        /// Methods that should be called before executing a block of code with consistency check functionality disabled in FortisPM        
        /// </summary>
        /// <returns>returns false if the function is called from a nested context</returns>
        public bool DisableConsistency()
        {
            // It must be paired with EnableConsistency. A false result means the call came from a
            // nested context.
            return _fortisPmBrick.DisableConsistency();
        }

        public IFortisInterpreter ActiveInterpreter
        {
            get
            {
                // Reflects whichever GP is active at the moment of reading, so callers should not
                // cache the interpreter across configuration changes.
                return _fortisPmBrick.ActiveGP.ps3Interpreter;
            }
        }
        /// <summary>
        /// Methods that should be called after a call to DisableConsistency
        /// The call to this method does not have any effect it if is called from a nested context
        /// </summary>
        /// <returns></returns>
        public bool EnableConsistency()
        {
            return _fortisPmBrick.EnableConsistency();
        }

        /// <summary>
        /// Gets the parameter unit id from its descriptor.
        /// </summary>
        /// <param name="parameter">The parameter from which getting unit id.</param>
        /// <returns></returns>
        public string GetParameterUnitId(IParameter parameter)
        {
            return _fortisPmBrick.GetParameterUnitId(parameter);
        }
    
        /// <summary>
        /// PM brick
        /// </summary>
        private FortisParametersManagerBrick _fortisPmBrick;

        public bool Released
        {
            get { return _fortisPmBrick.Released; }
        }

        public List<string> GetEthernetAdvanceList
        {
            get { return _fortisPmBrick.GetEthernetAdvanceList; }
        }

        public List<string> GetOptionEthernetParametersList
        {
            get { return _fortisPmBrick.GetOptionEthernetParametersList; }
        }

        public List<string> GetEthernetBasicList
        {
            get { return _fortisPmBrick.GetEthernetBasicList; }
        }

        public List<string> GetProfinetParametersList
        {
            get { return _fortisPmBrick.GetProfinetParametersList; }
        }

        public List<string> GetPumpProtectionList
        {
            get { return _fortisPmBrick.GetPumpProtectionList; }
        }

        public List<string> GetPumpFunctionsList
        {
            get { return _fortisPmBrick.GetPumpFunctionsList; }
        }

        public List<string> GetSecurityParams
        {
            get { return _fortisPmBrick.SecurityParams; }
        }

        public List<string> GetEthernetDeviceParametersBasicList
        {
            get { return _fortisPmBrick.GetEthernetDeviceParametersBasicList; }
        }



        /// <summary>
        /// Determines whether the passed attribute is mutable
        /// </summary>
        /// <param name="attribute">The attribute to be checked</param>
        /// <returns>true if the attribute is modifiable</returns>
        public bool IsMutableParameter(IAttribute attribute)
        {
            return _fortisPmBrick.IsMutableParameter(attribute);
        }


        /// <summary>
        /// Updates the sign value.
        /// KENDO only; acces point to update FRD_OR, FDR1_OR, POL_DIR, ENC_CNV
        /// - update the parameter value.
        /// - update dynamic Range (#29910)
        /// Test that the signed value is exist or update the range value
        /// </summary>  
        public void UpdateSignValue()
        {
            _fortisPmBrick.UpdateSignValue();
        }


        /// <summary>
        /// Transforms the value of real value contains in the relatedAttribute to the displayed value. It should be used for direct-access parameter when the value it's not need to be persist.
        /// </summary>
        /// <param name="relatedAttribute">The attribute that contains the real value.</param>
        /// <param name="realValue">The value to transform</param>
        /// <returns>A string that contains the value of the displayedValue attribute.</returns>
        public string TransformRealValueToDisplayedValue(IAttribute relatedAttribute, string realValue)
        {
            return _fortisPmBrick.TransformRealValueToDisplayedValue(relatedAttribute, realValue);
        }

        /// <summary>
        /// Transforms the value contains in the displayedValue attribute to the Real value. It should be used for direct-access parameter when the value it's not need to be persist.
        /// </summary>
        /// <param name="relatedAttribute">The attribute that contains the displayed value.</param>
        /// <param name="displayedValue">The string that should contains the transformed value.</param>
        /// <returns>A string that contains the value transformed.</returns>
        public string TransformDisplayedValueToRealValue(IAttribute relatedAttribute, string displayedValue)
        {
            return _fortisPmBrick.TransformDisplayedValueToRealValue(relatedAttribute, displayedValue);
        }

        /// <summary>
        /// Transforms the displayed value of an attribute to real value
        /// </summary>
        /// <param name="deviceParameter">The parameter containing the attribute</param>
        /// <param name="attributeId">The id of the attribute</param>
        /// <param name="displayedValue">The displayed value</param>
        /// <returns>The real value of the attribute</returns>
        public string TransformDisplayedValueToRealValue(ICustomParameter deviceParameter, string attributeId, string displayedValue)
        {
            return _fortisPmBrick.TransformDisplayedValueToRealValue(deviceParameter, attributeId, displayedValue);
        }

        /// <summary>
        /// Updates the name of the device to ENV model.
        /// </summary>
        public void UpdateDeviceNameToEnvModel()
        {
             _fortisPmBrick.UpdateDeviceNameToEnvModel();
        }

         
        /// <summary>
        /// Gets the value of an attribute when in percentage mode,
        /// raw mode or edit mode.
        /// </summary>
        /// <param name="deviceParameter">The parameter needed for getting attribute</param>
        /// <param name="attributeId">The attribute Id</param>
        /// <returns>The value in percentage mode</returns>
        public string GetPercentageModeValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            return _fortisPmBrick.GetPercentageModeValueOfAttribute(deviceParameter, attributeId);
        }

        public string GetRawValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            return _fortisPmBrick.GetRawValueOfAttribute(deviceParameter, attributeId);
        }

        public string GetEditModeValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            return _fortisPmBrick.GetEditModeValueOfAttribute(deviceParameter, attributeId);
        }

        public void UpdateReadOnlyPropertyOfParameters()
        {
            _fortisPmBrick.UpdateReadOnlyPropertyOfParameters();
        }

        public void UpdateGattingOffStatus()
        {
            _fortisPmBrick.UpdateGattingOffStatus();
        }

        public void ResetToFactorySettings()
        {
            _fortisPmBrick.ResetToFactorySettings();
        }
        /// <summary>
        ///  Method to perform FCS DoExecute since the db script contains only ADV
        /// </summary>
        public void ExecuteEthernetFCS()
        {
            // Both Execute methods forward to the advanced FCS routine.
            _fortisPmBrick.ExecuteAdvancedEthernetFCS();
        }

        public void ExecuteAdvancedEthernetFCS()
        {
            _fortisPmBrick.ExecuteAdvancedEthernetFCS();
        }

        /// <summary>
        ///  Method to perform Customize OEM Factory Settings
        /// </summary>
        public void CustomizeOemFactorySettings()
        {
            _fortisPmBrick.CustomizeOemFactorySettings();
        }

        /// <summary>
        ///  Method to perform Customize Zallanex Factory Settings 
        /// </summary>
        public void CustomizeZallanexFactorySettings()
        {
            _fortisPmBrick.CustomizeZallanexFactorySettings();
        }

        public void ExecuteOemFactorySettings()
        {
            _fortisPmBrick.ExecuteOemFactorySettings();
        }

        public void CopyConfiguration(string targetConfName)
        {
            _fortisPmBrick.CopyConfiguration(targetConfName);
        }

        public void RestoreConfiguration(string SourceConfName)
        {
            _fortisPmBrick.RestoreConfiguration(SourceConfName);
        }

        /// <summary>
        /// Clears my menu group.
        /// </summary>
        public void ClearMyMenuGroup()
        {
            _fortisPmBrick.ClearMyMenuGroup();
        }

        /// <summary>
        /// Update Preset parameters
        /// </summary>
        public void UpdatePresetParameter()
        {
            _fortisPmBrick.UpdatePresetParameter();
        }

        /// <summary>
        /// Clears the visibility list.
        /// </summary>
        public void ClearVisibilityList()
        {
            _fortisPmBrick.ClearVisibilityList();
        }

        /// <summary>
        /// Update the status ('>' or '-' on to the name of the motor command) when Command Source is "Continue In Lock Mode" 
        /// </summary>
        public void UpdateContinueLockModeStatus()
        {
            _fortisPmBrick.UpdateContinueInLockModeStatus();
        }

        /// <summary>
        /// Method that gets the number of decimal a parameter have.
        /// </summary>
        /// <param name="sMnemo"> Parameter mnemo </param>
        /// <returns>The number of decimal.</returns>
        public uint GetParameterNumberOfDecimal(string sMnemo)
        {
            // Uses the active configuration's interpreter, so the answer follows the configuration
            // that is active when called.
            return ActiveInterpreter.GetParameterNumberOfDecimal(sMnemo);
        }

        public void UpdateServiceSparepartManagementStatus()
        {
            _fortisPmBrick.UpdateServiceSparepartManagementStatus();
        }

        /// <summary>
        /// Indicates if the currently loaded device project comes from a project that was saved (and not new creation for example).
        /// </summary>
        public bool IsSavedProject()
        {
            return _fortisPmBrick.IsSavedProject();
        }
        public string TransformRealValueToDisplayValue(ICustomParameter deviceParameter, string attributeId)
        {
           // Always returns an empty string, whatever the arguments.
           return string.Empty;
        }
        public void CopyConfiguration(string sourceAttribute, string targetAttribute, IConfiguration sourceConf, IConfiguration targetConf)
        {
            _fortisPmBrick.CopyConfiguration(sourceAttribute, targetAttribute, sourceConf, targetConf);
        }
        public void UpdateMultiConfigStatus(string multiConf)
        {
            _fortisPmBrick.UpdateMultiConfigStatus(multiConf);
        }
        public void UpdateGridColumnHeaderFromTheModel(string columnName)
        {
            _fortisPmBrick.UpdateGridColumnHeaderFromTheModel(columnName);

        }
        public void ChangeGridColumnHeaderName(string columnName, string confName)
        {
            _fortisPmBrick.ChangeGridColumnHeaderName(columnName, confName);
        }
        /// <summary>
        /// This overload has an empty body and does nothing. Use the overload that takes a
        /// configuration name.
        /// </summary>
        public void ChangeGridColumnHeaderName(string columnName)
        {

        }
        /// <summary>
        /// This parameterless overload does nothing. Only the overload taking a column name updates
        /// the header.
        /// </summary>
        public void UpdateGridColumnHeaderFromTheModel()
        {

        }
        public void EnableDisableTreeNodeofApmTabs(string tabName)
        {
            _fortisPmBrick.EnableDisableTreeNodeofApmTabs(tabName);
        }

        public void UpdateParameters(List<string> listofParameters)
        {
            _fortisPmBrick.UpdateParameters(listofParameters);
        }

        public List<string> GetListOfMonitoredParameters()
        {
            return _fortisPmBrick.GetListOfMonitoredParameters();
        }

        public string GetDiagnosticsFilePath()
        {
            return _fortisPmBrick.GetDiagnosticFileXmlPath();
        }
    }
}
