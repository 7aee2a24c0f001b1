/*
 * Presents the brick to other elements. Each member either forwards to the matching method on
 * AtlasParameterManagerBrick, returns a fixed value, or has an empty body. The brick is bound once
 * in the constructor, so forwarding calls act on the brick's handlers as they stand at call time.
 * DisableConsistency and EnableConsistency are the only members that catch exceptions; every other
 * forwarder lets the brick's exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using AtsOptimumParameterManager.OperationHandlers;
using CommonParameterTemplates;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Configurations;
using CommonParametersManager;
using ArchitectureLayer.Architecture;
using AtsOptimumParameterManager.ParameterValueHandlers;

namespace AtsOptimumParameterManager
{
    public class AtlasParametersManagerPort : ParametersManagerPort, IDtmParametersManagerPort
    {
        #region Variable Declaration

        /// <summary>
        /// Set only in the constructor and non-null afterwards, because the constructor throws when
        /// the brick is missing or of another type.
        /// </summary>
        private AtlasParameterManagerBrick atsOptimumParameterManagerBrick;
        
        /// <summary>
        /// Mirrors the brick's flag, which Releasing sets and a successful model load clears.
        /// </summary>
        public bool Released
        {
            get
            {
                return atsOptimumParameterManagerBrick.Released;
            }
        }

        public List<string> GetSecurityParams
        {
            get
            {
                return atsOptimumParameterManagerBrick?.GetSecurityParameters();
            }
        }

        /// <summary>
        /// The basic Ethernet lists stay null until a model load on the brick has created the basic
        /// Ethernet handler, which in turn needs the RAM configuration handler.
        /// </summary>
        public List<string> GetEthernetBasicList
        {
            get
            {
                return atsOptimumParameterManagerBrick.GetBasicEthernetDtmParameters();
            }            
        }

        public List<string> GetEthernetDeviceParametersBasicList
        {
            get
            {
                return atsOptimumParameterManagerBrick?.GetBasicEthernetDeviceParameters();
            }
        }

        public List<string> GetProfinetParametersList
        {
            get
            {
                return atsOptimumParameterManagerBrick?.GetProfinetParametersList();
            }
        }

        public List<string> GetEthernetAdvanceList
        {
            get
            {
                return atsOptimumParameterManagerBrick?.GetAdvanceEthernetParametersList();
            }
        }

        /// <summary>
        /// Both pump lists return null unconditionally.
        /// </summary>
        public List<string> GetPumpProtectionList
        {
            get
            {
                return null;
            }
        }

        public List<string> GetPumpFunctionsList
        {
            get
            {
                return null; 
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The as cast yields null for any other brick type, so a null argument and a brick that is
        /// not an AtlasParameterManagerBrick both raise NullReferenceException. The base
        /// constructor runs before this check.
        /// </summary>
        public AtlasParametersManagerPort(ParametersManagerBrick myParametersManagerBrick, IArchitectureElement myPortOwner) : base(myParametersManagerBrick, myPortOwner)
		{
		    atsOptimumParameterManagerBrick = myParametersManagerBrick as AtlasParameterManagerBrick ?? throw new NullReferenceException("ParameterManager brick instance can not be null");
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Exceptions from the brick are caught and reported as false, including the one raised
        /// when its RAM configuration handler is absent.
        /// </summary>
        public bool DisableConsistency()
        {
            bool disableConsistency = false;
            try
            {
                disableConsistency = atsOptimumParameterManagerBrick.DisableConsistency();
            }
            catch (Exception)
            {
            }
            return disableConsistency;
        }

        /// <summary>
        /// Returns false on an exception. Otherwise it returns the cached enabled flag from
        /// GpConsistencyHandler, not whether this call changed anything.
        /// </summary>
        public bool EnableConsistency()
        {
            bool enableConsistency = false;
            try
            {
                enableConsistency = atsOptimumParameterManagerBrick.EnableConsistency();
            }
            catch (Exception)
            {
            }
            return enableConsistency;
        }

        public string TransformRealValueToDisplayedValue(IAttribute relatedAttribute, string realValue)
        {
            return atsOptimumParameterManagerBrick.TransformRealValueToDisplayedValue(relatedAttribute, realValue);
        }

        public string TransformDisplayedValueToRealValue(IAttribute relatedAttribute, string displayedValue) 
        {
            return atsOptimumParameterManagerBrick.TransformDisplayedValueToRealValue(relatedAttribute, displayedValue); 
        }
        
        public string GetPercentageModeValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            return atsOptimumParameterManagerBrick.GetPercentageModeValueOfAttribute(deviceParameter, attributeId);
        }

        public string GetRawValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            return atsOptimumParameterManagerBrick.GetRawValueOfAttribute(deviceParameter, attributeId);
        }

        public string GetEditModeValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            return atsOptimumParameterManagerBrick.GetEditModeValueOfAttribute(deviceParameter, attributeId);
        }

        /// <summary>
        /// The members with empty bodies, such as this one, accept the call and do nothing.
        /// </summary>
        public void UpdateReadOnlyPropertyOfParameters()
        {
        }

        public void UpdateGattingOffStatus()
        {
        }

        public void UpdateContinueLockModeStatus()
        {
        }

        public void UpdateDeviceNameToEnvModel()
        {
            atsOptimumParameterManagerBrick.UpdateDeviceNameToEnvModel();
        }

        public void UpdateServiceSparepartManagementStatus()
        {
        }

        public void DisableConfigurationUpdate(bool value)
        {
        }

        /// <summary>
        /// Reports no attribute as mutable, whatever the attribute is.
        /// </summary>
        public bool IsMutableParameter(IAttribute attribute)
        {
            return false;
        }

        public void ResetToFactorySettings()
        {
            atsOptimumParameterManagerBrick.ResetToFactorySettings();
        }

        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, ArchitectureLayer.Services.IServiceOwner serviceOwner, object[] result)
        {
        }

        /// <summary>
        /// No diagnostics file is provided; the path is an empty string.
        /// </summary>
        public string GetDiagnosticsFilePath()
        {
            return string.Empty;
        }

        public string GetParameterUnitId(IParameter parameter)
        {
            return atsOptimumParameterManagerBrick.GetParameterUnitId(parameter);
        }

        /// <summary>
        /// The basic Ethernet step runs first, then the advanced one through
        /// ExecuteAdvancedEthernetFCS.
        /// </summary>
        public void ExecuteEthernetFCS()
        {
            atsOptimumParameterManagerBrick?.ExecuteBasicEthernetFCS();
            ExecuteAdvancedEthernetFCS();
        }

        public void ExecuteAdvancedEthernetFCS()
        {
            atsOptimumParameterManagerBrick?.ExecuteAdvancedEthernetFCS();
        }

        public void CustomizeOemFactorySettings()
        {
        }

        public void CustomizeZallanexFactorySettings()
        {
        }

        public void ExecuteOemFactorySettings()
        {
            atsOptimumParameterManagerBrick?.ExecuteOemFactorySettings();
        }

        public string TransformDisplayedValueToRealValue(ICustomParameter deviceParameter, string attributeId, string displayModeValue)
        {
            return atsOptimumParameterManagerBrick.TransformDisplayedValueToRealValue(deviceParameter, attributeId, displayModeValue);
        }

        /// <summary>
        /// Returns an empty string for any input, while the conversion in the other direction
        /// forwards to the brick.
        /// </summary>
        public string TransformRealValueToDisplayValue(ICustomParameter deviceParameter, string attributeId)
        {
            return string.Empty;
        }

        /// <summary>
        /// Only this single-argument overload saves a configuration; the four-argument overload
        /// below is empty.
        /// </summary>
        public void CopyConfiguration(string targetConfName)
        {
            atsOptimumParameterManagerBrick?.ExecuteSaveConfiguration(targetConfName);
        }

        public void CopyConfiguration(string sourceAttribute, string targetAttribute, IConfiguration sourceConf, IConfiguration targetConf)
        {
        }

        public void ChangeGridColumnHeaderName(string columnName, string confName)
        {
        }

        /// <summary>
        /// Calls the brick without a null check, so it throws when the brick's RAM configuration
        /// handler is absent.
        /// </summary>
        public void RestoreConfiguration(string SourceConfName)
        {
            atsOptimumParameterManagerBrick.ExecuteRestoreConfiguration(SourceConfName);
        }

        public uint GetParameterNumberOfDecimal(string sMnemo)
        {
            return atsOptimumParameterManagerBrick.GetParameterNbDecimalValue(sMnemo);
        }

        public void ClearMyMenuGroup()
        {
           atsOptimumParameterManagerBrick?.ClearMyMenuGroup();
        }

        public void ClearVisibilityList()
        {
        }

        public void UpdatePresetParameter()
        {
        }

        /// <summary>
        /// Reports the brick's OpeningTheSavedProject flag, which LoadingData sets to true.
        /// </summary>
        public bool IsSavedProject()
        {
            return atsOptimumParameterManagerBrick.OpeningTheSavedProject;
        }

        public void UpdateSignValue()
        {
        }

        public void UpdateMultiConfigStatus(string multiConf)
        {
        }

        public void UpdateGridColumnHeaderFromTheModel(string columnName)
        {
        }
        public void UpdateParameters(List<string> listofParameters)
        {
        }
        /// <summary>
        /// Returns null instead of a list of monitored parameters.
        /// </summary>
        public List<string> GetListOfMonitoredParameters()
        {
            return null;
        }
        #endregion Public Methods
    }
}
