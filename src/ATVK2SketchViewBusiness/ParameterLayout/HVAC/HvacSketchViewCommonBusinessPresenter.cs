/*
 * Drives an HVAC sketch view. On initialization it deserializes the panel's XML configuration,
 * collects the parameters of the configured HVAC group and the optional display group (subgroups
 * included), hides read-only display parameters and subscribes to each HVAC parameter's Hidden
 * attribute. Info requests build control descriptions for the HMI; the display request first reads
 * the display group from the drive when online, then pushes refreshed control states. A
 * Hidden-attribute change rebuilds one control entry and sends it to the HMI. Actions report
 * parameter visibility, taking gating-off status into account, and a set-info request starts or
 * stops a device-side monitoring service for the display group.
 */
using ArchitectureLayer.Architecture;
using CommonDtmPresenter.Common;
using CommonDtmShared.Common;
using CommonParameterTemplates;
using CommonParametersManager;
using CommonParametersManager.TotalAndPartialConfigurations;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;
using GUIDeviceLibrary.Architecture;
using GUIDeviceLibrary.Design;
using GUIManager.Architecture;
using GUIManager.Common;
using GUIManager.Design;
using K2Dtm.Common.ParameterLayout.HvacModel;
using K2ParametersManager;
using KernelInterfaces.Architecture.Elements;
using KernelInterfaces.Architecture.Services;
using KernelInterfaces.Architecture.Services.Communication;
using KernelInterfaces.Techno;
using KernelInterfaces.Techno.PanelData;
using Operate.Common.Dtm;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using UIMessagesLibrary.UISpecificMessages;

namespace ATVK2SketchViewBusiness.ParameterLayout.HVAC
{
	/// <summary>
	///     This class implements the business layer services for the HVAC Control Sketchview
	/// </summary>
	public class HvacSketchViewCommonBusinessPresenter : SketchViewCommonBusinessPresenter
	{
		/// <summary>
		/// Id of the boolean attribute that marks a parameter hidden; it disables controls, drives
		/// visibility and is the attribute whose change events are subscribed.
		/// </summary>
		private const string HiddenAttributeId = "Hidden";
		/// <summary>
		/// Id of the attribute whose value "Always" keeps a visible parameter reported as visible
		/// while gating off is active.
		/// </summary>
		private const string MutableValueAttributeId = "MutableValue";
		/// <summary>
		/// Parameters of the HVAC group and all its subgroups, filled by SetParameters, which only
		/// appends.
		/// </summary>
		private IList<IParameter> _parameters;
		private IList<IParameter> _displayParameters;
		/// <summary>
		/// After the subscription loop this holds only the last parameter's Hidden attribute.
		/// </summary>
		private IAttribute _hiddenAttribute;
		/// <summary>
		/// Stays null when the panel has no configuration; GetParameterInformation then throws on
		/// HvacGroup and InitializePresenter's catch absorbs it.
		/// </summary>
		private HvacConfiguration _hvacConfiguration;
		private const string UiManagementConfiguration = "UIManagement";
		private const string GatingOffActivated = "GatingOffActivated";
		/// <summary>
		/// Value attribute of the GatingOffActivated parameter in the UIManagement configuration,
		/// read by GetVisibilityStatus.
		/// </summary>
		private IAttribute _gatingOffStatus;
		/// <summary>
		/// Status at index 0, results at index 1, length 2: the reply layout that
		/// ProcessParameterValueToModel checks with literal values.
		/// </summary>
		private const ushort StatusIndex = 0;
		private const ushort ResultIndex = 1;
		private const ushort ResultLength = 2;
		private const string ReadOnlyPropertyId = "ReadOnly";
		private const string SynchronizedParameterPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
		/// <summary>
		/// Display controls keyed by parameter Id (never by Mnemo), rebuilt on each display info
		/// request and used to push states for parameters read from the drive.
		/// </summary>
		protected Dictionary<string, SketchviewControlInfo> SketchViewDisplayControlsInfo;

		public override bool InitializePresenter(string id)
		{
			// Stays false if the base initialization throws.
			var ret = false;
			try
			{
				ret = base.InitializePresenter(id);
				// Must run before SubscribeToHiddenAttributeValueChange, because the group ids
				// used to load parameters come from this configuration.
				_hvacConfiguration = GetHvacConfiguration(id);

				//Get parameter model
				var currentParameterModleId = kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
				var parametersManagerBrick = kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(currentParameterModleId);
				// If the brick is not found this line throws, skipping subscription and gating-off
				// setup; ret keeps the base result.
				SynchronizedAttribute = parametersManagerBrick.parameterManagerPort.GetAttribute(SynchronizedParameterPath) as UInt32EnumAttribute;
				SubscribeToHiddenAttributeValueChange();

				InitializeGatingOffAttributeValue();
			}
			catch (Exception)
			{
			}

			return ret;
		}

		public override bool ReleasePresenter()
		{
			var ret = false;
			try
			{
				// Cleared before unsubscribing, so a late Hidden change finds no entry in
				// HiddenAttribute_ValueChanged and sends nothing.
				SketchviewControlsInfo.Clear();
				UnsubscribeFromHiddenAttributeValueChange();
				ret = base.ReleasePresenter();
			}
			catch (Exception)
			{
			}

			return ret;
		}

		protected override UiResponseMessage GetInfoIdValue(string infoId)
		{
			var infoRsp = new GetInfoRsp(panelId) { InfoId = infoId };
			try
			{
				if (infoId == "GetSketchViewControlInformation")
				{
					infoRsp.Value = GetSketchViewControlInfo();
				}
				else if (infoId == "GetSketchViewDisplayControlInformation")
				{
					// The drive read comes first so the control info built next reflects the
					// latest values; the returned list is empty when offline or no display group
					// is configured.
					var parametersReadFromDrive = UpdateModelFromDevice();
					infoRsp.Value = GetSketchViewDisplayControlInfo();
					//Ensure control values are as per latest model.
					foreach (var parameter in parametersReadFromDrive)
					{
						// Keyed by parameter.Id, matching GetSketchViewDisplayControlInfo; the
						// parameters read are the display group's direct parameters, which
						// SetDisplayParameters also collected.
						SendInfoToHmi("SetHvacParameterControlState", SketchViewDisplayControlsInfo[parameter.Id]);
					}
				}
				else
				{
					// Other info ids are answered by the base presenter.
					return base.GetInfoIdValue(infoId);
				}
			}
			catch (Exception)
			{
			}

			// Also returned after an exception, in which case Value may be unset.
			return infoRsp;
		}

		public override UiResponseMessage PerformAction(string actionId, object arguments)
		{
			// Failure is the default, kept when the action throws.
			var performActionRsp = new PerformActionRspExt(panelId) { Success = false };

			try
			{
				if (actionId == "GetVisibilityStatus")
				{
					performActionRsp.Result = GetVisibilityStatus(arguments);
				}
				else
				{
					// If the base response is not a PerformActionRspExt, the cast throws and the
					// default failure response is returned.
					performActionRsp = (PerformActionRspExt)base.PerformAction(actionId, arguments);
				}
			}
			catch (Exception)
			{
			}

			return performActionRsp;
		}

		/// <summary>
		///     Treat the current GUI request
		/// </summary>
		/// <param name="request">The GUI request</param>
		/// <returns>The GUI response</returns>
		public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
		{
			SetInfoRqst setInfoRqst = null;
			// Stays null for the monitoring request, which is handled without a reply.
			UiResponseMessage response = null;

			try
			{
				if ((setInfoRqst = request as SetInfoRqst) != null)
				{
					if (setInfoRqst.InfoId == "StartOrStopHvacMonitoringParameterService")
					{
						// Values that are not bool are ignored without error.
						if (setInfoRqst.Value is bool parameter)
						{
							if (parameter)
							{
								StartMonitoringService();
							}
							else
							{
								StopMonitoringService();
							}
						}
					}
					else
					{
						response = base.TreatCurrentRequest(request);
					}
				}
				else
				{
					response = base.TreatCurrentRequest(request);
				}
			}
			catch (Exception)
			{
			}

			return response;
		}

		/// <summary>
		/// Get panel HVAC configuration
		/// </summary>
		private HvacConfiguration GetHvacConfiguration(string panelId)
		{
			HvacConfiguration configuration = null;

			var guiManagerBrick = kernel.ElementsProvider.GetElement<GUIManagerBrick>(kernel.DomainId + FULLYQUALIFYEDID_SEPARATOR + GUIManagerHasToBeRemove.GUIManagerName + FULLYQUALIFYEDID_SEPARATOR + "GUIModule.CD.GUIManager");
			var panel = guiManagerBrick?.GetPanelData(panelId);
			var panelConfiguration = panel?.Configuration;
			if (!string.IsNullOrEmpty(panelConfiguration))
			{
				// The root element is a wrapper: only its inner XML is deserialized as
				// HvacConfiguration, and a null resolver keeps external entities from being
				// resolved.
				var node = new XmlDocument { XmlResolver = null, InnerXml = panelConfiguration };
				var serializer = new XmlSerializer(typeof(HvacConfiguration));

				using (var stringReader = new System.IO.StringReader(node.DocumentElement?.InnerXml))
				{
					configuration = (HvacConfiguration)serializer.Deserialize(stringReader);
				}
			}

			return configuration;
		}

		private void UnsubscribeFromHiddenAttributeValueChange()
		{
			// Null when initialization failed before parameters were loaded.
			if (_parameters != null)
			{
				foreach (var parameter in _parameters)
				{
					var exAttribute = parameter.GetAttribute(HiddenAttributeId);
					if (exAttribute != null)
					{
						exAttribute.ValueChanged -= HiddenAttribute_ValueChanged;
					}
				}
			}
		}

		private void InitializeGatingOffAttributeValue()
		{
			if (kernel?.ElementsProvider != null)
			{
				// The device brick fetched here is also used by the monitoring service calls and
				// the drive read in UpdateModelFromDevice.
				_deviceBrick = kernel.ElementsProvider.GetElement<DeviceBrick>(kernel.DomainId + "#DEV#Drive#DeviceModule.DD.Device");
				var deviceParameterManagerPort = _deviceBrick?.ParametersManager as IDtmParametersManagerPort;
				_gatingOffStatus = deviceParameterManagerPort?.GetModel("DeviceParameters").GetConfiguration(UiManagementConfiguration)?.GetParameter(GatingOffActivated)?.GetAttribute("Value");
			}
		}

		private void GetParameterInformation()
		{
			// The HVAC group id is required here, while the display group below is optional.
			var group = _devicePm?.GetModel("DeviceParameters")?.GetGroup(_hvacConfiguration.HvacGroup.Id);
			SetParameters(group);

			if (_hvacConfiguration.HvacDisplayGroup?.Id != null)
			{
				var displayGroup = _devicePm?.GetModel("DeviceParameters")?.GetGroup(_hvacConfiguration.HvacDisplayGroup.Id);
				// Hiding happens before the display parameters are collected, so their initial
				// ValueControlEnabled already reflects it.
				HideReadOnlyParameters(displayGroup);
				SetDisplayParameters(displayGroup);
			}
		}

		/// <summary>
		/// Monitoring must be started when sketchview for this parameter is activated
		/// </summary>
		private void StartMonitoringService()
		{
			// When the device has no such service, the request is a no-op.
			if (_deviceBrick.SynchronousServiceExists("HvacParameterMonitoringServiceLauncher"))
			{
				_deviceBrick.ExecuteSynchronousDeviceService(
					"HvacParameterMonitoringServiceLauncher",
					new object[] { "StartService", _hvacConfiguration.HvacDisplayGroup.Id });
			}
		}

		/// <summary>
		/// Monitoring must be stopped when sketchview for this parameter is deactivated
		/// </summary>
		private void StopMonitoringService()
		{
			if (_deviceBrick.SynchronousServiceExists("HvacParameterMonitoringServiceLauncher"))
			{
				_deviceBrick.ExecuteSynchronousDeviceService(
					"HvacParameterMonitoringServiceLauncher",
					new object[] { "StopService", _hvacConfiguration.HvacDisplayGroup.Id });
			}
		}

		private void HideReadOnlyParameters(IGroup displayGroup)
		{
			if (displayGroup != null)
			{
				foreach (var parameter in displayGroup.GetParameters())
				{
					var valueAttribute = parameter.GetAttribute("Value");
					if (valueAttribute != null && valueAttribute.GetProperty(ReadOnlyPropertyId).AsBoolean())
					{
						var hiddenAttribute = parameter.GetAttribute(HiddenAttributeId);
						// This runs inside GetParameterInformation, before the subscription loop,
						// so no handler of this presenter reacts to these changes.
						hiddenAttribute?.ChangeFrom(this, true, true);
					}
				}

				foreach (var group in displayGroup.GetSubgroups())
				{
					HideReadOnlyParameters(group);
				}
			}
		}

		private void SubscribeToHiddenAttributeValueChange()
		{
			// Loads _parameters, which the loop below needs.
			GetParameterInformation();

			foreach (var parameter in _parameters)
			{
				_hiddenAttribute = parameter.GetAttribute(HiddenAttributeId);
				// Each HVAC parameter's Hidden change now rebuilds that parameter's control entry.
				_hiddenAttribute.ValueChanged += HiddenAttribute_ValueChanged;
			}
		}

		private void HiddenAttribute_ValueChanged(object sender, IAttribute attribute)
		{
			var parameter = sender as DeviceParameter;
			// Lookup uses the same key as GetSketchViewControlInfo: Mnemo for parameters with
			// linked attributes, otherwise the parameter Id.
			var controlId = parameter != null && parameter.HasLinkedAttributes() && parameter.Mnemo != null ? parameter.Mnemo.ToString() : parameter?.Id;
			// Events arriving before the control info is requested, or after release, find no
			// entry and are dropped.
			if (parameter != null && SketchviewControlsInfo.ContainsKey(controlId))
			{
				SketchviewControlsInfo[controlId].EnumItems = new Collection<string>(GetEnumItems(parameter));
				SketchviewControlsInfo[controlId].ValueControlEnabled = !parameter.GetAttribute(HiddenAttributeId).AsBoolean();
				SketchviewControlsInfo[controlId].ModifiedFs = parameter.GetAttribute("Value").GetProperty("ModifiedFS").AsBoolean();
				SketchviewControlsInfo[controlId].Value = parameter.DisplayedValue;
				SendInfoToHmi("SetHvacParameterControlState", SketchviewControlsInfo[controlId]);
			}
		}

		private object GetSketchViewControlInfo()
		{
			// A new dictionary per request replaces the previous one; later Hidden changes update
			// entries in this one.
			SketchviewControlsInfo = new Dictionary<string, SketchviewControlInfo>();

			foreach (var parameter in _parameters)
			{
				var deviceparameter = parameter as DeviceParameter;
				var exAttribute = parameter.GetAttribute("Value");
				var controlInfo = new SketchviewControlInfo
				{
					Id = parameter.Id,
					LongLabel = parameter.GetAttributeValue("LongLabel"),
					ValueControlType = GetValueControlType(parameter),
					ParameterCode = parameter.Id,
					ValueControlEnabled = !parameter.GetAttribute(HiddenAttributeId).AsBoolean(),
					EnumItems = new Collection<string>(GetEnumItems(parameter)),
					Value = deviceparameter?.DisplayedValue,
					MaxValue = deviceparameter?.DisplayedMaxValue,
					MinValue = deviceparameter?.DisplayedMinValue,
					ModifiedCv = exAttribute.GetProperty("ModifiedCV").AsBoolean(),
					ModifiedFs = exAttribute.GetProperty("ModifiedFS").AsBoolean()
				};

				// Example: two linked parameters sharing one Mnemo produce the same key, and only
				// the first is kept below.
				if (deviceparameter != null && deviceparameter.HasLinkedAttributes() && deviceparameter.Mnemo != null)
				{
					controlInfo.Id = deviceparameter.Mnemo.ToString();
				}

				// On a duplicate key the first parameter wins.
				if (!SketchviewControlsInfo.ContainsKey(controlInfo.Id))
				{
					SketchviewControlsInfo.Add(controlInfo.Id, controlInfo);
				}
			}

			return SketchviewControlsInfo.Values;
		}

		private List<string> GetEnumItems(IParameter parameter)
		{
			var enumItems = new List<string>();
			// Possible enum codes come from the device parameter model; each code is converted to
			// its displayed text.
			var parameterConfigurationManagerPort = kernel?.ElementsProvider.GetElement<K2ParametersManagerBrick>(kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel");
			var parameterAttribute = parameter.GetAttribute("Value");
			// Non-enumerable attributes get an empty list.
			if (parameterAttribute is IEnumerableAttribute)
			{
				var enumValues = parameterConfigurationManagerPort?.GetEnumIdsAndPossibleValues(parameterAttribute)?.Keys.ToList();
				enumItems = new List<string>();
				var enumerableAttribute = parameterAttribute as IEnumerableAttribute;
				if (enumValues != null)
				{
					foreach (var enumValue in enumValues)
					{
						enumItems.Add(enumerableAttribute.GetDisplayedValueFromCode(enumValue));
					}
				}
			}

			return enumItems;
		}

		private ValueControlType GetValueControlType(IParameter parameter)
		{
			var valueControlType = ValueControlType.TextBox;
			var exAttribute = parameter.GetAttribute("Value");
			// Plain integer attributes get an up/down control; only mixed or Int16 enum attributes
			// get a range-and-enum combo box, so other enumerable attributes stay TextBox.
			if (exAttribute is Int16Attribute ||
			    exAttribute is Int32Attribute ||
			    exAttribute is UInt16Attribute ||
			    exAttribute is UInt32Attribute)
			{
				valueControlType = ValueControlType.EnumericUpDown;
			}
			else if (exAttribute is IEnumerableAttribute)
			{
				var enumAttribute = exAttribute as IEnumerableAttribute;
				if (enumAttribute is UInt16MixedAttribute ||
				    enumAttribute is Int16EnumAttribute ||
				    enumAttribute is UInt32MixedAttribute)
				{
					valueControlType = ValueControlType.RangeAndEnumComboBox;
				}
			}
			else
			{
				valueControlType = ValueControlType.TextBox;
			}

			return valueControlType;
		}

		private void SetParameters(IGroup group)
		{
			if (_parameters == null)
			{
				// Created lazily; later calls append to the same list.
				_parameters = new List<IParameter>();
			}

			foreach (var parameter in group.GetParameters())
			{
				_parameters.Add(parameter);
			}

			foreach (var subgroup in group.GetSubgroups())
			{
				SetParameters(subgroup);
			}
		}

		private void SetDisplayParameters(IGroup group)
		{
			if (_displayParameters == null)
			{
				_displayParameters = new List<IParameter>();
			}

			foreach (var parameter in group.GetParameters())
			{
				_displayParameters.Add(parameter);
			}

			foreach (var subgroup in group.GetSubgroups())
			{
				SetDisplayParameters(subgroup);
			}
		}

		private object GetVisibilityStatus(object arguments)
		{
			var parameterVisibility = false;
			try
			{
				var parameterId = arguments.ToString();
				// Matches either the parameter Id or its Mnemo, the two key forms used for control
				// ids.
				var parameter = _parameters.FirstOrDefault(x => x.Id == parameterId || (x as DeviceParameter)?.Mnemo == parameterId);
				if (parameter != null)
				{
					parameterVisibility = !parameter.GetAttribute(HiddenAttributeId).AsBoolean();

					// Example: gating off active and parameter not hidden reports true only if
					// MutableValue is "Always"; a hidden parameter reports false either way.
					if (_gatingOffStatus.AsBoolean()&& parameterVisibility)
					{
						var mutableValueAttribute = parameter.GetAttribute(MutableValueAttributeId);
						var isMutableValue = mutableValueAttribute != null && mutableValueAttribute.AsString().Equals("Always");
						return isMutableValue;
					}
				}
			}
			catch(Exception)
			{  }
			
			// False when no parameter matches or the lookup throws.
			return parameterVisibility;
		}

		private object GetSketchViewDisplayControlInfo()
		{
			SketchViewDisplayControlsInfo = new Dictionary<string, SketchviewControlInfo>();

			foreach (var parameter in _displayParameters)
			{
				var deviceparameter = parameter as DeviceParameter;
				var exAttribute = parameter.GetAttribute("Value");
				var controlInfo = new SketchviewControlInfo
				{
					Id = parameter.Id,
					LongLabel = parameter.GetAttributeValue("LongLabel"),
					ValueControlType = GetValueControlType(parameter),
					ParameterCode = parameter.Id,
					ValueControlEnabled = !parameter.GetAttribute(HiddenAttributeId).AsBoolean(),
					EnumItems = new Collection<string>(GetEnumItems(parameter)),
					Value = deviceparameter?.DisplayedValue,
					MaxValue = deviceparameter?.DisplayedMaxValue,
					MinValue = deviceparameter?.DisplayedMinValue,
					ModifiedCv = exAttribute.GetProperty("ModifiedCV").AsBoolean(),
					ModifiedFs = exAttribute.GetProperty("ModifiedFS").AsBoolean(),
					ValueControlVisible = exAttribute.GetProperty(ReadOnlyPropertyId).AsBoolean(),
				};

				if (!SketchViewDisplayControlsInfo.ContainsKey(parameter.Id))
				{
					SketchViewDisplayControlsInfo.Add(parameter.Id, controlInfo);
				}
			}

			return SketchViewDisplayControlsInfo.Values;
		}

		private List<IParameter> UpdateModelFromDevice()
		{
			var parameterList = new List<IParameter>();
			// The drive is read only when a display group is configured and the device is online;
			// otherwise an empty list is returned and no states are pushed.
			if (_hvacConfiguration.HvacDisplayGroup?.Id != null && Online)
			{
				var model = _deviceBrick.ParametersManager.GetModel("DeviceParameters");
				if (model != null)
				{
					var group = model.GetGroup(_hvacConfiguration.HvacDisplayGroup?.Id);
					// Only the group's direct parameters are read, not its subgroups.
					parameterList = group?.GetParameters().ToList();
				}

				if (parameterList != null)
				{
					int noOfParams = parameterList.Count;
					var queryData = new object[noOfParams];
					object[] result = null;
					int paramIterator = 0;
					foreach (var parameterItem in parameterList)
					{
						if (parameterItem != null)
						{
							var mnemoAttribute = parameterItem.GetAttribute("mbAddress") as UInt16Attribute;
							if (mnemoAttribute != null)
							{
								// The slot index follows the parameter's position, and a missing
								// mbAddress leaves a null slot, so results stay aligned with
								// parameterList.
								queryData[paramIterator] = mnemoAttribute.Value;
							}
						}
						paramIterator++;
					}

					// Skipped when the protocols manager is absent or timed out; the list is still
					// returned, so current model values are pushed unchanged.
					if (_deviceBrick.ProtocolsManager != null && !_deviceBrick.ProtocolsManager.IsInTimeout())
					{
						result = (object[])_deviceBrick.ProtocolsManager.ExecuteCommunicationService("ReadParamsNonCons", queryData);
						ProcessParameterValueToModel(parameterList, noOfParams, result);
					}
				}
			}
			
			return parameterList;
		}

		private void ProcessParameterValueToModel(IList<IParameter> parameterValuesToUpdateFromDrive, int noOfParams, object[] result)
		{
			ReadParamResult[] nonConsecutiveParameterValues;
			// Expected reply: a status at index 0 and a ReadParamResult array at index 1; only the
			// status type is checked, not its value.
			if (result?.Length == 2)
			{
				if (result[0] is bool operationStatus)
				{
					nonConsecutiveParameterValues = result[1] as ReadParamResult[];
					if (nonConsecutiveParameterValues != null
						&& nonConsecutiveParameterValues != null
						&& nonConsecutiveParameterValues.Length == noOfParams)
					{
						parameterValuesToUpdateFromDrive.Select((param, idx) => new { param, idx, result = nonConsecutiveParameterValues[idx] }).ToList().ForEach(x =>
						{
							var valueAttribute = x.param.GetAttribute("Value");
							// Only results marked allowed are written; _deviceBrick is passed as
							// the change source rather than the presenter.
							if (x.result.result == eReadWriteParam.RWP_COND_ALLOWED)
							{
								valueAttribute.ChangeFrom(_deviceBrick, x.result.value, true);
							}
						});
					}
				}
			}
		}
	}
}
