using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using CommonParametersManager;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;

namespace AtsBasicParameterManager
{
    /// <summary>
    /// This class represents all the ports (services) supplied to the external world by ps3parametermanager component.
    /// </summary>
    [CLSCompliant(false)]
    public class AtlasParametersManagerPort : ParametersManagerPort, IDtmParametersManagerPort
    {
        // store the ATSBASIC parameter manager brick instance.
        private AtlasParameterManagerBrick atsbasicParameterManagerBrick;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="myParametersManagerBrick">Ps3ParametersManager Brick type instance</param>
        /// <param name="myPortOwner">myPortOwner</param>
        public AtlasParametersManagerPort(ParametersManagerBrick myParametersManagerBrick, IArchitectureElement myPortOwner) :
            base(myParametersManagerBrick, myPortOwner)
        {
            // The port works only with an AtlasParameterManagerBrick. Any other brick type, or
            // null, fails construction at this point.
            atsbasicParameterManagerBrick = (myParametersManagerBrick as AtlasParameterManagerBrick) ??
                                                                                    throw new NullReferenceException("ParameterManager brick instance can not be null");
        }
        /// <summary>
        /// This method dissable the consistency checking 
        /// </summary>
        public bool DisableConsistency()
        {
            // Returns false when the brick throws, for example when the Ram_Config handler is
            // unset, so false can mean either failure or an exception.
            bool result = false;
            try
            {
                result = atsbasicParameterManagerBrick.DisableConsistency();
            }
            catch (Exception)
            {
            }

            return result;
        }
        /// <summary>
        /// This method is used to enable consistency checking
        /// </summary>
        public bool EnableConsistency()
        {
            // Returns false when the brick throws, so false can mean a failed enable or an
            // exception.
            bool result = false;
            try
            {
                result = atsbasicParameterManagerBrick.EnableConsistency();
            }
            catch (Exception)
            {
            }

            return result;
        }
        /// <summary>
        /// this method return the displayed value from the real value
        /// </summary>
        /// <param name="relatedAttribute">The attribute characterized by this value</param>
        /// <param name="realValue">The real value</param>
        /// <returns>the displayed value</returns>
        public string TransformRealValueToDisplayedValue(IAttribute relatedAttribute, string realValue)
        {
            // Returns null when the brick has no Ram_Config handler. No exception is caught here.
            return atsbasicParameterManagerBrick.TransformRealValueToDisplayedValue(relatedAttribute, realValue);
        }

        /// <summary>
        /// this method return the real value from the displayed value
        /// </summary>
        /// <param name="relatedAttribute">The attribute characterized by this value</param>
        /// <param name="displayedValue">The displayed value</param>
        /// <returns>the real value</returns>
        public string TransformDisplayedValueToRealValue(IAttribute relatedAttribute, string displayedValue)
        {
            // Returns null when the brick has no Ram_Config handler. No exception is caught here.
            return atsbasicParameterManagerBrick.TransformDisplayedValueToRealValue(relatedAttribute, displayedValue);
        }

        #region Functions for new wizard

        /// <summary>
        /// To get the PercentageMode value of a given attribute.
        /// </summary>
        /// <param name="deviceParameter">Device parameter instance.</param>
        /// <param name="attributeId">Attribute id.</param>
        /// <returns>PercentageMode value of a given attribute.</returns>
        public string GetPercentageModeValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            // Exceptions from the brick reach the caller unchanged.
            return this.atsbasicParameterManagerBrick.GetPercentageModeValueOfAttribute(deviceParameter, attributeId);
        }

        /// <summary>
        /// To return the raw value of a given attribute.
        /// </summary>
        /// <param name="deviceParameter">Device parameter instance.</param>
        /// <param name="attributeId">Attribute id.</param>
        /// <returns>Raw value of a given attribute.</returns>
        public string GetRawValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            // Exceptions from the brick reach the caller unchanged.
            return this.atsbasicParameterManagerBrick.GetRawValueOfAttribute(deviceParameter, attributeId);
        }

        /// <summary>
        /// Function to get edit mode value of attribute
        /// </summary>
        /// <param name="deviceParameter"></param>
        /// <param name="attributeId"></param>
        /// <returns></returns>
        public string GetEditModeValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            // Exceptions from the brick reach the caller unchanged.
            return atsbasicParameterManagerBrick.GetEditModeValueOfAttribute(deviceParameter, attributeId);
        }


        #endregion Functions for new wizard


        #region NOT_ITMPLEMENTED_ATM
        /// <summary>
        /// Not implemented.
        /// </summary>
        public void UpdateReadOnlyPropertyOfParameters()
        {


        }
        /// <summary>
        /// Not implemented.
        /// </summary>
        public void UpdateGattingOffStatus()
        {

        }
        /// <summary>
        /// Not implemented.
        /// </summary>
        public void UpdateContinueLockModeStatus()
        { }
        /// <summary>
        /// Not implemented.
        /// </summary>
        public void UpdateDeviceNameToEnvModel()
        { }
        /// <summary>
        /// Not implemented.
        /// </summary>
        public void UpdateServiceSparepartManagementStatus()
        {

        }
        /// <summary>
        /// Not implemented.
        /// </summary>
        public void DisableConfigurationUpdate(bool value)
        {

        }
        /// <summary>
        /// Not implemented.
        /// </summary>
        public bool IsMutableParameter(IAttribute attribute)
        {
            // Always false, whatever attribute is passed. Mutability is not consulted here even
            // though the brick exposes GetMutableParameterIds.
            return false;
        }
        /// <summary>
        /// Resets the parameters to the factory settings.
        /// </summary>
        public void ResetToFactorySettings()
        {
            // Unlike the consistency wrappers, this call is not guarded, so any exception from the
            // brick reaches the caller.
            atsbasicParameterManagerBrick.ResetToFactorySettings();
        }
        /// <summary>
        /// Not implemented.
        /// </summary>
        /// <param name="serviceId"></param>
        /// <param name="serviceOwner"></param>
        /// <param name="result"></param>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
        {

        }
        /// <summary>
        /// Not implemented.
        /// </summary>        
        /// <returns>An empty string.</returns>
        public string GetDiagnosticsFilePath()
        {
            // Always returns an empty string.
            return string.Empty;
        }

        /// <summary>
        /// To get the unit id from parameter.
        /// </summary>
        /// <param name="parameter">Parameter value.</param>
        /// <returns>Unit Id.</returns>
        public string GetParameterUnitId(ParametersManager.Valorizations.Parameters.IParameter parameter)
        {
            // The brick swallows failures, so this returns an empty string when no unit id can be
            // found.
            return atsbasicParameterManagerBrick.GetParameterUnitId(parameter);
        }

        /// <summary>
        /// For unit test purpose.
        /// </summary>
        public bool Released
        {
            // Reflects the brick's _released flag, which becomes true only after every handler
            // release succeeded.
            get { return atsbasicParameterManagerBrick.Released; }
        }

        #endregion //NOT_ITMPLEMENTED_ATM

        #region List of Backported parameters
        /// <summary>
        /// List to hold Ethernet advance parameters
        /// </summary>
        public List<string> GetEthernetAdvanceList { get; }

        /// <summary>
        /// List to hold Ethernet basic parameters
        /// </summary>
        public List<string> GetEthernetBasicList { get; }

        /// <summary>
        /// List to hold pump protection parameters
        /// </summary>
        public List<string> GetPumpProtectionList { get; }

        /// <summary>
        /// List to hold profinet paramerts
        /// </summary>
        public List<string> GetProfinetParametersList { get; }

        /// <summary>
        /// List to hold pump function parameters
        /// </summary>
        public List<string> GetPumpFunctionsList { get; }

        /// <summary>
        /// List to hold Security parameters.
        /// </summary>
        public List<string> GetSecurityParams => atsbasicParameterManagerBrick.GetSecurityParameters();

        /// <summary>
        /// List to hold Ethernet device basic parameters
        /// </summary>
        public List<string> GetEthernetDeviceParametersBasicList { get; }

        #endregion

        #region Functions For IDtmParameterManager

        /// <summary>
        /// To execute the Ethernet fcs
        /// </summary>
        public void ExecuteEthernetFCS()
        { }

        /// <summary>
        /// To execute the Ethernet Advance fcs
        /// </summary>
        public void ExecuteAdvancedEthernetFCS()
        { }

        /// <summary>
        /// This function is responsible for customizing the factory setting of OEM
        /// </summary>
        public void CustomizeOemFactorySettings()
        {

        }

        /// <summary>
        /// This function is responsible for customizing the factory setting of Zallanex group
        /// </summary>
        public void CustomizeZallanexFactorySettings()
        {

        }

        /// <summary>
        /// Restore OEM factory setting
        /// </summary>
        public void ExecuteOemFactorySettings()
        {

        }

        /// <summary>
        /// Convert the DisplayMode value to Real value
        /// </summary>
        /// <param name="deviceParameter"></param>
        /// <param name="attributeId"></param>
        /// <param name="displayModeValue"></param>
        /// <returns></returns>
        public string TransformDisplayedValueToRealValue(ICustomParameter deviceParameter, string attributeId, string displayModeValue)
        {
            // This three-argument overload throws when the Ram_Config handler is unset, unlike the
            // IAttribute overload above.
            return this.atsbasicParameterManagerBrick.TransformDisplayedValueToRealValue(deviceParameter, attributeId, displayModeValue);
        }

        /// <summary>
        /// Convert the Real value to Display Value
        /// </summary>
        /// <param name="deviceParameter"></param>
        /// <param name="attributeId"></param>
        /// <returns></returns>
        public string TransformRealValueToDisplayValue(ICustomParameter deviceParameter, string attributeId)
        {
            // Always returns an empty string, whatever arguments are passed.
            return string.Empty;
        }

        /// <summary>
        /// Save active configuration to the selected configuration
        /// </summary>
        /// <param name="targetConfName"></param>
        public void CopyConfiguration(string targetConfName)
        {
            // The single-argument overload saves the active configuration under the target name.
            // The four-argument overload below does nothing.
            this.atsbasicParameterManagerBrick.ExecuteSaveConfiguration(targetConfName);
        }

        /// <summary>
        /// Copy all attribute values from source configuration to target configuration.
        /// </summary>
        /// <param name="sourceAttribute"></param>
        /// <param name="targetAttribute"></param>
        /// <param name="sourceConf"></param>
        /// <param name="targetConf"></param>
        public void CopyConfiguration(string sourceAttribute, string targetAttribute,
                                         IConfiguration sourceConf, IConfiguration targetConf)
        {

        }

        /// <summary>
        /// Change Grid column header name
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="confName"></param>
        public void ChangeGridColumnHeaderName(string columnName, string confName)
        {

        }

        /// <summary>
        /// Restore the values of selected configuration to active configuration.
        /// </summary>
        /// <param name="SourceConfName"></param>
        public void RestoreConfiguration(string SourceConfName)
        {
            // Exceptions from the save/restore handler reach the caller unchanged.
            this.atsbasicParameterManagerBrick.ExecuteRestoreConfiguration(SourceConfName);
        }

        /// <summary>
        /// Get Mnemo Precison Value
        /// </summary>
        /// <param name="sMnemo"></param>
        /// <returns></returns>
        public uint GetParameterNumberOfDecimal(string sMnemo)
        {
            // Throws when the Ram_Config handler is unset.
            return atsbasicParameterManagerBrick.GetParameterNbDecimalValue(sMnemo);
        }

        /// <summary>
        /// Clear the My menu Parameter group and it is called while registering/unregister the Atlas Parameter Manager only.
        /// </summary>
        public void ClearMyMenuGroup()
        {
        }

        /// <summary>
        /// It is called while registering/unregister the Atlas Parameter Manager only.
        /// </summary>
        public void ClearVisibilityList()
        {
        }
        /// <summary>
        /// Empty Function just to satisfy the CD Interface.
        /// </summary>
        public void UpdatePresetParameter()
        {
        }
        /// <summary>
        /// Return the value - . is it saved project or not
        /// </summary>
        /// <returns>Returns false allways since its not used.</returns>
        public bool IsSavedProject()
        {
            // Always returns false.
            return false;
        }

        /// <summary>
        /// Update the sign value in expert mode, currently no use in PS3 just to satisfy the CD interface.
        /// </summary>
        public void UpdateSignValue()
        {
        }

        /// <summary>
        /// To update the Multiconf status
        /// </summary>
        /// <param name="multiConf"></param>
        public void UpdateMultiConfigStatus(string multiConf)
        { }

        /// <summary>
        /// Used to simulate "Multiconfiguration" column in grid view
        /// or to reset the "Multiconfiguration" column in the grid view
        /// </summary>
        /// <param name="columnName">"Multiconfiguration" column name</param>
        public void UpdateGridColumnHeaderFromTheModel(string columnName)
        {
        }

        /// <summary>
        /// Update Parameters
        /// </summary>
        /// <param name="listofParameters"> List Of Parameters </param>
        public void UpdateParameters(List<string> listofParameters)
        {
        }
        #region Monitoring parameter related.
        /// <summary>
        /// To get the list of monitoring parameters.
        /// </summary>
        /// <returns>List of monitoring parameters</returns>
        public List<string> GetListOfMonitoredParameters()
        {
            // Returns null, not an empty list, even though the brick can supply monitored
            // parameters.
            return null;
        }
        #endregion //Monitoring parameter related.
        #endregion
    }
}
