/*
 * Exposes the parameter manager brick to callers through the IDtmParametersManagerPort interface.
 * Most members pass straight through to internal operations of the owning
 * AtlasParameterManagerBrick. The unit and consistency calls add a catch that turns failures into
 * an empty string or false. The remaining members return null, an empty string or false, or do
 * nothing. AtlasParameterManagerBrick builds a new port in each DoLoadConfiguration and passes
 * itself in.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using CommonParametersManager;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;

namespace Ats48PlusParameterManager
{
    public class AtlasParametersManagerPort : ParametersManagerPort, IDtmParametersManagerPort
    {
        /// <summary>
        /// Typed reference to the owning brick, needed to reach its internal operations that the
        /// base port cannot see.
        /// </summary>
        private AtlasParameterManagerBrick ats48ParameterManagerBrick;

        public AtlasParametersManagerPort(ParametersManagerBrick myParametersManagerBrick, IArchitectureElement myPortOwner) : base(myParametersManagerBrick, myPortOwner)
        {
            // The as-cast gives null for a null brick or any other brick type, and a
            // NullReferenceException is then thrown; this runs after the base constructor has
            // finished.
            ats48ParameterManagerBrick = myParametersManagerBrick as AtlasParameterManagerBrick ?? throw new NullReferenceException("ParameterManager brick instance can not be null");
        }

        public List<string> GetListOfMonitoredParameters()
        {
            return null;
        }

        public string GetDiagnosticsFilePath()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns an empty string if the brick call throws; the brick method already catches
        /// unit-handler exceptions itself.
        /// </summary>
        public string GetParameterUnitId(IParameter parameter)
        {
            var unitId = string.Empty;
            try
            {
                unitId = ats48ParameterManagerBrick.GetParameterUnitId(parameter);
            }
            catch (Exception)
            {
                //ignore the exception
            }
            return unitId;
        }

        #region IDtmParametersManagerPort implementation 

        /// <summary>
        /// Reflects the brick flag, which is true from Releasing until the next model load.
        /// </summary>
        public bool Released => ats48ParameterManagerBrick.Released;

        /// <summary>
        /// Null when the brick's advanced Ethernet handler was never created or has been released.
        /// </summary>
        public List<string> GetEthernetAdvanceList => ats48ParameterManagerBrick.GetEthernetAdvanceList();

        /// <summary>
        /// These list members return null for this device.
        /// </summary>
        public List<string> GetEthernetBasicList => null;
        public List<string> GetPumpProtectionList => null;

        public List<string> GetProfinetParametersList => ats48ParameterManagerBrick.GetProfinetParametersList();

        public List<string> GetPumpFunctionsList => null;

        /// <summary>
        /// Null when the brick has no security handler.
        /// </summary>
        public List<string> GetSecurityParams => ats48ParameterManagerBrick.GetSecurityParameters();

        public List<string> GetEthernetDeviceParametersBasicList => null;

        public void ChangeGridColumnHeaderName(string columnName, string confName)
        {

        }

        public void ClearMyMenuGroup() { }

        public void ClearVisibilityList() { }

        /// <summary>
        /// Passes the target name on to the brick's save-and-restore path.
        /// </summary>
        public void CopyConfiguration(string targetConfName) => ats48ParameterManagerBrick.ExecuteCopyConfiguration(targetConfName);

        /// <summary>
        /// The attribute-level copy overload takes no action.
        /// </summary>
        public void CopyConfiguration(string sourceAttribute, string targetAttribute, IConfiguration sourceConf, IConfiguration targetConf) { }

        public void CustomizeOemFactorySettings() { }

        public void CustomizeZallanexFactorySettings() { }

        public void DisableConfigurationUpdate(bool value) { }

        /// <summary>
        /// Returns false if the brick throws, for example after Releasing, when the brick's null
        /// ramConfigGpHandler raises NullReferenceException.
        /// </summary>
        public bool DisableConsistency()
        {
            var status = false;
            try
            {
                status = ats48ParameterManagerBrick.DisableConsistency();
            }
            catch (Exception)
            {
                //Ignore the exception
            }
            return status;
        }

        /// <summary>
        /// Same pattern as DisableConsistency: an exception from the brick gives false.
        /// </summary>
        public bool EnableConsistency()
        {
            var status = false;
            try
            {
                status = ats48ParameterManagerBrick.EnableConsistency();
            }
            catch (Exception)
            {
                //Ignore the exception
            }
            return status;
        }

        public void ExecuteAdvancedEthernetFCS() => ats48ParameterManagerBrick.ExecuteAdvancedEthernetFCS();

        public void ExecuteEthernetFCS() { }

        public void ExecuteOemFactorySettings() => ats48ParameterManagerBrick.ExecuteOemFactorySettings();

        public string GetEditModeValueOfAttribute(ICustomParameter deviceParameter, string attributeId) => ats48ParameterManagerBrick.GetEditModeValueOfAttribute(deviceParameter, attributeId);

        /// <summary>
        /// Maps onto the brick's GetParameterNbDecimalValue.
        /// </summary>
        public uint GetParameterNumberOfDecimal(string sMnemo) => ats48ParameterManagerBrick.GetParameterNbDecimalValue(sMnemo);

        public string GetPercentageModeValueOfAttribute(ICustomParameter deviceParameter, string attributeId) => ats48ParameterManagerBrick.GetPercentageModeValueOfAttribute(deviceParameter, attributeId);

        public string GetRawValueOfAttribute(ICustomParameter deviceParameter, string attributeId) => ats48ParameterManagerBrick.GetRawValueOfAttribute(deviceParameter, attributeId);

        /// <summary>
        /// Always false, whatever the attribute.
        /// </summary>
        public bool IsMutableParameter(IAttribute attribute) { return false; }

        public bool IsSavedProject() { return false; }

        public void ResetToFactorySettings() => ats48ParameterManagerBrick.ResetToFactorySettings();

        public void RestoreConfiguration(string SourceConfName) => ats48ParameterManagerBrick.ExecuteRestoreConfiguration(SourceConfName);

        public string TransformDisplayedValueToRealValue(IAttribute relatedAttribute, string displayedValue) => ats48ParameterManagerBrick.TransformDisplayedValueToRealValue(relatedAttribute, displayedValue);

        public string TransformDisplayedValueToRealValue(ICustomParameter deviceParameter, string attributeId, string displayModeValue) => ats48ParameterManagerBrick.TransformDisplayedValueToRealValue(deviceParameter, attributeId, displayModeValue);

        public string TransformRealValueToDisplayedValue(IAttribute relatedAttribute, string realValue) => ats48ParameterManagerBrick.TransformRealValueToDisplayedValue(relatedAttribute, realValue);

        /// <summary>
        /// Returns an empty string without calling the brick, unlike the attribute overload above
        /// it.
        /// </summary>
        public string TransformRealValueToDisplayValue(ICustomParameter deviceParameter, string attributeId) => string.Empty;

        /// <summary>
        /// These update members take no action for this device.
        /// </summary>
        public void UpdateContinueLockModeStatus() { }

        public void UpdateDeviceNameToEnvModel() => ats48ParameterManagerBrick.UpdateDeviceNameToEnvModel();

        public void UpdateGattingOffStatus() { }

        public void UpdateGridColumnHeaderFromTheModel(string columnName) { }

        public void UpdateParameters(List<string> listofParameters) { }

        public void UpdateMultiConfigStatus(string multiConf) { }

        public void UpdatePresetParameter() { }

        public void UpdateReadOnlyPropertyOfParameters() { }

        public void UpdateServiceSparepartManagementStatus() { }

        public void UpdateSignValue() { }

        #endregion

    }
}
