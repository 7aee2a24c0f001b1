/*
 * Keeps the device parameters of the current configuration and of the "ParameterVisibility"
 * configuration in sync with the DTM interpreter. The first InitializeHandler call reaches
 * Pretreatments, which creates the interpreter through the abstract InstantiateGp, caches
 * parameters by mnemonic, subscribes to their AttributeChanged events and seeds units, values,
 * ranges and gating-off state. When a configuration is loading, it also pushes configuration
 * values back. Afterwards UpdateParameter and UpdateParameters refresh cached parameters according
 * to their interpreter type, delegating to the other handlers on the manager. ReleaseHandler
 * unsubscribes and clears this state, and exceptions are swallowed throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonDtmInterfaces;
using CommonParameterTemplates;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmComponent.CommonDtmParameterManager
{
	public abstract class DtmParameterHandler : IDtmParameterHandler
	{
		/// <summary>
		/// Keyed by interpreter mnemonic and created on first access; for a duplicate mnemonic the
		/// first parameter added stays.
		/// </summary>
		private Dictionary<string, IParameter> _dicoParamsByMnemo;
		/// <summary>
		/// Holds Ids, not mnemonics, of parameters whose MutableValue is "GatingOff".
		/// GetMutableParameterIds hands out this same list, and ReleaseHandler does not clear it.
		/// </summary>
		private readonly List<string> _mutableParameterIds;
		private IBaseHandlerManager _baseHandlerManager;
		private bool _isPreTreateMentCompleted;
		private IList<IParameter> _currentConfigurationParams;
		private IList<IParameter> _parameterVisiblityConfigurationParams;
		private bool _isInitialized;

		public abstract void ResetAnyPersistedAttributes();
		public abstract void ResetReadOnlyPropertyOfParameters();
		public abstract bool InstantiateGp(string ps3PamDllPath);

		protected DtmParameterHandler(IBaseHandlerManager baseHandlerManager)
		{
			_baseHandlerManager = baseHandlerManager;
			_mutableParameterIds = new List<string>();
		}

		public Dictionary<string, IParameter> DicoParamByMnemo
		{
			get
			{
				if (_dicoParamsByMnemo == null)
				{
					_dicoParamsByMnemo = new Dictionary<string, IParameter>();
				}
				return _dicoParamsByMnemo;
			}
		}

		#region IDtmParameterHandler Members

		/// <summary>
		/// The flag is set even when the brick is not an IDtmParameterManagerBrick or pretreatment
		/// fails, so a second call does not retry.
		/// </summary>
		public void InitializeHandler()
		{
			if (!_isInitialized)
			{
				if (_baseHandlerManager.GetParametersManagerBrick() is IDtmParameterManagerBrick brick)
				{
					Pretreatments(brick.ConfigurationLoadingInProgress, brick.GpDllPath);
				}
				_isInitialized = true;
			}
		}

		/// <summary>
		/// True if GP pretreatment is ok. False otherwise
		/// </summary>
		public bool IsPreTreatmentCompleted => _isPreTreateMentCompleted;

		public List<string> GetMutableParameterIds()
		{
			return _mutableParameterIds;
		}

		/// <summary>
		/// Returns 0 when the interpreter call throws.
		/// </summary>
		public uint GetParameterNbDecimalValue(string sMnemo)
		{
			uint nbDec = 0;
			try
			{
				nbDec = _baseHandlerManager.DtmInterpreter.GetParameterNumberOfDecimal(sMnemo);
			}
			catch (Exception)
			{
				//not managed
			}

			return nbDec;
		}

		/// <summary>
		/// This event is fired to update a specific Gp parameter
		/// </summary>
		/// <param name="sender">The sender of the event</param>
		/// <param name="sMnemo">The name of the parameter to update in PAM</param>
		public void UpdateParameter(object sender, string sMnemo)
		{
			try
			{
				if (DicoParamByMnemo.ContainsKey(sMnemo))
				{
					var settingsMonitoredMnemos = _baseHandlerManager.DtmMonitoringParameterHandler.ListOfMonitoredSettingsParameters;
					
					// Prevent monitored parameters from being cached if they are in monitoring mode.
					if (!_baseHandlerManager.DtmInterpreter.GetMonitoredParameters().Contains(sMnemo) || settingsMonitoredMnemos.Contains(sMnemo))
					{
						var type = _baseHandlerManager.DtmInterpreter.GetParameterType(sMnemo);
						var parameter = DicoParamByMnemo[sMnemo] as DeviceParameter;

						if (parameter is null)
						{
							return;
						}

						_baseHandlerManager.DtmParameterUnitHandler.UpdateParameterUnit(parameter);

						switch (type)
						{
							case DtmParameter.EnumType.Decimal:
								break;
							case DtmParameter.EnumType.Simple:
							case DtmParameter.EnumType.Mixed:
								UpdateSimpleAndMixedParameter(parameter);
								break;
							case DtmParameter.EnumType.Enumerate:
							case DtmParameter.EnumType.SpecializedEnumerate:
								UpdateEnumerateParameterAttributes(parameter);
								break;
							case DtmParameter.EnumType.Register:
								UpdateRegisterParameterAttribute(parameter);
								break;
							default:
								// This exception is caught just below, so an unknown type stops
								// after the unit update.
								throw new Exception("An unknown parameter type has been detected");
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// This event is fired to update several Gp parameters
		/// </summary>
		/// <param name="sender">The sender of the event</param>
		/// <param name="listParamsMnemoToUpdate">List of parameter name</param>
		public void UpdateParameters(object sender, List<string> listParamsMnemoToUpdate)
		{
			try
			{
				if (_baseHandlerManager.GpConsistencyHandler.IsGpConsistencyEnable)
				{
					foreach (string sMnemo in listParamsMnemoToUpdate)
					{
						if (!sMnemo.Equals(string.Empty))
						{
							UpdateParameter(sender, sMnemo);
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Update all parameters values in Gp
		/// </summary>
		public virtual void UpdateParameterValuesToGp()
		{
			try
			{
				if (_baseHandlerManager.DtmInterpreter.ParameterMnemos is null)
				{
					return;
				}

				// Each parameter of the current configuration is written to the interpreter by
				// DtmParameterValueHandler.UpdateValueToGp.
				foreach (var parameter in _baseHandlerManager.GetCurrentConfiguration().GetParameters())
				{
					_baseHandlerManager.DtmParameterValueHandler.UpdateValueToGp(parameter);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Clean all handler attribute
		/// </summary>
		public void ReleaseHandler()
		{
			try
			{
				if (_currentConfigurationParams != null)
				{
					foreach (var baseParameterItem in _currentConfigurationParams)
					{
						if (baseParameterItem is DeviceParameter parameter)
						{
							parameter.AttributeChanged -= ParameterAttributeChanged;
						}
					}
				}

				if (_parameterVisiblityConfigurationParams != null)
				{
					foreach (var parameterVisibility in _parameterVisiblityConfigurationParams)
					{
						if (parameterVisibility is DeviceParameter parameter)
						{
							parameter.AttributeChanged -= ParameterAttributeChanged;
						}
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				_parameterVisiblityConfigurationParams = null;
				_currentConfigurationParams = null;
				_baseHandlerManager = null;
				_dicoParamsByMnemo?.Clear();
				_dicoParamsByMnemo = null;
				_isInitialized = false;
			}
		}

		/// <summary>
		/// Initialize Gp parameters with the current configuration values
		/// </summary>
		public virtual void InitializeParameters()
		{
			try
			{
				if (_baseHandlerManager.DtmInterpreter.ParameterMnemos is null)
				{
					return;
				}

				InitializeFromCurrentConfiguration();
				InitializeFromLinkedParamConfiguration();
				var settingsParameterIdsMonitoring = _baseHandlerManager.DtmMonitoringParameterHandler.ListOfMonitoredSettingsParameters;
				_baseHandlerManager.DtmInterpreter.SetMonitoredSettingsParameters(settingsParameterIdsMonitoring);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Only a change of DisplayedFactoryValue triggers a refresh of the value attributes.
		/// </summary>
		public virtual void ParameterAttributeChanged(object sender, AttributeChangedEventArgs e)
		{
			if (sender is DeviceParameter deviceParam)
			{
				if (e.AttributeName == "DisplayedFactoryValue")
				{
					_baseHandlerManager.DtmParameterValueAttributeHandler.UpdateValueAttributes(deviceParam);
				}
			}
		}

		#endregion

		#region private methods

		#region init parameter

		private void InitializeFromCurrentConfiguration()
		{
			_currentConfigurationParams = _baseHandlerManager.GetCurrentConfiguration().GetParameters();
			InitializeParameters(_currentConfigurationParams);
		}

		private void InitializeFromLinkedParamConfiguration()
		{
			IConfiguration paramvisibilityConfiguration = _baseHandlerManager.GetParametersManagerBrick()
				.GetModel("DeviceParameters")?.GetConfiguration("ParameterVisibility");
			if (paramvisibilityConfiguration != null)
			{
				_parameterVisiblityConfigurationParams = paramvisibilityConfiguration.GetParameters();
				InitializeParameters(_parameterVisiblityConfigurationParams);
			}
		}

		/// <summary>
		/// A parameter with linked attributes uses its "Mnemo" attribute, or its Id when that is
		/// null. Parameters unknown to the interpreter, or that are not DeviceParameter, are
		/// skipped. The gating-off and range updates run only when InitializeParameterValues
		/// reports success.
		/// </summary>
		private void InitializeParameters(IList<IParameter> parametersConfiguration)
		{
			foreach (var baseParameterItem in parametersConfiguration)
			{
				DeviceParameter deviceParameter = baseParameterItem as DeviceParameter;

				string mnemo = baseParameterItem.Id;

				if (deviceParameter != null && deviceParameter.HasLinkedAttributes())
				{
					object mnemoAttribute = deviceParameter.GetAttributeValue("Mnemo");
					mnemo = mnemoAttribute != null ? mnemoAttribute.ToString() : baseParameterItem.Id;
				}

				// Initialize all cached parameter of configuration
				if (_baseHandlerManager.DtmInterpreter.ParameterMnemos.Contains(mnemo))
				{
					var dtmParameterInfo = _baseHandlerManager.DtmInterpreter.GetParameterInfo(mnemo);
					if ((dtmParameterInfo != null) && (deviceParameter != null))
					{
						// The interpreter's mnemonic is stored on the parameter; GetParameterId
						// and UpdateMutableAttribute later rely on it.
						deviceParameter.Mnemo = dtmParameterInfo.Mnemo;

						if (!DicoParamByMnemo.ContainsKey(deviceParameter.Mnemo))
						{
							DicoParamByMnemo.Add(deviceParameter.Mnemo, baseParameterItem);
						}

						_baseHandlerManager.DtmParameterVisibilityHandler.InitializeParameterForVisibilityMgmt(deviceParameter);
						deviceParameter.AttributeChanged += ParameterAttributeChanged;

						_baseHandlerManager.DtmParameterUnitHandler.UpdateParameterUnit(deviceParameter);

						if (InitializeParameterValues(deviceParameter, dtmParameterInfo.CurrentValue))
						{
							UpdateMutableAttribute(deviceParameter);
							_baseHandlerManager.DtmParameterRangeHandler.UpdateParametersRange(deviceParameter);
						}
					}
				}
			}
		}

		private bool InitializeParameterValues(DeviceParameter deviceParameter, long currentValue)
		{
			return _baseHandlerManager.DtmParameterValueHandler.InitializeParameterValues(deviceParameter, currentValue);
		}

		/// <summary>
		/// Looks for "MutableValue" on the parameter first, then on the cached parameter with the
		/// same mnemonic, for example the current-configuration copy of a visibility parameter. The
		/// dictionary lookup cannot miss because the caller has just ensured the key exists.
		/// </summary>
		private void UpdateMutableAttribute(DeviceParameter deviceParameter)
		{
			const string attributeName = "MutableValue";
			IExtendedAttribute gatingOffAttribute = deviceParameter.GetAttribute(attributeName);
			if (gatingOffAttribute is null && deviceParameter.HasLinkedAttributes())
			{
				string sMnemo = deviceParameter.Mnemo;
				IParameter parameter = DicoParamByMnemo[sMnemo];
				if(parameter != null)
				{
					gatingOffAttribute = parameter.GetAttribute(attributeName);
				}
			}
			string gatingOffStatus = gatingOffAttribute?.AsString();
			if (!string.IsNullOrEmpty(gatingOffStatus))
			{
				if (gatingOffStatus == "GatingOff")
				{
					deviceParameter.GatingOffStatus = true;

					// The Id is recorded, even when the parameter is addressed by Mnemo.
					string sMnemo = deviceParameter.Id;
					_mutableParameterIds.Add(sMnemo);
				}
			}
		}

		#endregion

		/// <summary>
		/// The flag is true only when InstantiateGp succeeds. The steps after it swallow their own
		/// exceptions, so the flag does not show whether they succeeded.
		/// </summary>
		private void Pretreatments(bool configurationLoading, string ps3PamDllPath)
		{
			_isPreTreateMentCompleted = false;
			if (InstantiateGp(ps3PamDllPath))
			{
				// Initialize all cached parameter of configuration
				InitializeParameters();

				if (configurationLoading)
				{
					// Update all gp values with parameter value of the current configuration
					UpdateParameterValuesToGp();
				}

				_isPreTreateMentCompleted = true;
			}
		}

		/// <summary>
		/// Min and max are refreshed before the factory value, range and model value.
		/// </summary>
		private void UpdateSimpleAndMixedParameter(DeviceParameter parameter)
		{
			_baseHandlerManager.DtmParameterMinValueHandler.UpdateValue(parameter);
			_baseHandlerManager.DtmParameterMaxValueHandler.UpdateValue(parameter);
			_baseHandlerManager.DtmParameterDisplayValueHandler.UpdateFactoryValue(parameter);
			_baseHandlerManager.DtmParameterRangeHandler.UpdateParametersRange(parameter);
			_baseHandlerManager.DtmParameterValueHandler.UpdateModelValue(parameter);
		}

		/// <summary>
		/// Enumerate types skip min and max; the range comes first.
		/// </summary>
		private void UpdateEnumerateParameterAttributes(DeviceParameter parameter)
		{
			_baseHandlerManager.DtmParameterRangeHandler.UpdateParametersRange(parameter);
			_baseHandlerManager.DtmParameterDisplayValueHandler.UpdateFactoryValue(parameter);
			_baseHandlerManager.DtmParameterValueHandler.UpdateModelValue(parameter);
		}

		/// <summary>
		/// Register types get no min, max or range refresh.
		/// </summary>
		private void UpdateRegisterParameterAttribute(DeviceParameter parameter)
		{
			_baseHandlerManager.DtmParameterDisplayValueHandler.UpdateFactoryValue(parameter);
			_baseHandlerManager.DtmParameterValueHandler.UpdateModelValue(parameter);
		}

		#endregion
	}
}
