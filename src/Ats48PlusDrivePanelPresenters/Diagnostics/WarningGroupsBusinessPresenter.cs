using System;
using System.Collections.Generic;
using Ats48PlusDrivePanelPresenters.Diagnostics.WarningGroups;
using RENLAVO.FM.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace Ats48PlusDrivePanelPresenters.Diagnostics
{
	/// <summary>
	///     Business presenter that provides the alarm group (AGS) information of the device
	///     and displays the alarm group settings dialog box.
	/// </summary>
	public class WarningGroupsBusinessPresenter : GUIDeviceLibrary.SketchView.SketchViewBaseBusinessPresenter
	{
		#region Private data

		private const string NoAlarm = "NoAlarm";

		private IConfiguration _ramConfiguration;

		private IAttribute _agsAttribute;
		#endregion

		#region Initialization methods

		/// <summary>
		///     InitializePresenter
		/// </summary>
		/// <param name="id">The ID for <see cref="BusinessPresenterId" />.</param>
		/// <returns>True if everything went alright. False otherwise.</returns>
		public override bool InitializePresenter(string id)
		{
			var result = true;

			try
			{
				panelId = id;

				var alarmGroupParametersManager = kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(kernel?.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel");

				result &= LoadConfiguration(alarmGroupParametersManager);
			}
			catch (Exception)
			{
			}

			// The base initialization runs even when the RAM configuration could not be loaded.
			return result & base.InitializePresenter(id);
		}

		/// <summary>
		///     ReleasePresenter
		/// </summary>
		/// <returns></returns>
		public override bool ReleasePresenter()
		{
			try
			{
				if (_agsAttribute != null)
				{
					_agsAttribute.ValueChanged -= AttributeOnValueChanged;
				}
			}
			catch (Exception)
			{
			}

			return base.ReleasePresenter();
		}

		#endregion

		#region Methods called from DD.Hmi.HmiDiag
		/// <summary>
		/// Treat the current request.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns>
		/// Returns the response message.
		/// </returns>
		public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
		{
			try
			{
				var getInfoRqst = request as GetInfoRqst;
				var response = new GetInfoRsp(panelId) { InfoId = getInfoRqst?.InfoId };

				// Requests that are not GetInfoRqst still get an empty GetInfoRsp, not null.
				if (request is GetInfoRqst)
				{
					switch (getInfoRqst.InfoId)
					{
						case "GetAlarmGroupInformation":
							response.Value = GetAgsBits();
							break;
						case "ShowAlarmGroupSettingsDialog":
							response.Value = ShowAlarmSettingDialog();
							break;
						default:
							// The base result is dropped. The caller receives this presenter's
							// response with no Value.
							base.TreatCurrentRequest(request);
							break;
					}
				}

				return response;
			}
			catch (Exception)
			{
			}

			// Reached only when an exception is thrown, so callers must handle null.
			return null;
		}

		#endregion Methods called from DD.Hmi.HmiDiag

		#region Private methods

		/// <summary>
		///     Loads the Configuration.
		/// </summary>
		/// <param name="devicePm">The device parameter manager.</param>
		/// <returns>True if success.</returns>
		private bool LoadConfiguration(ParametersManagerBrick devicePm)
		{
			_ramConfiguration = devicePm?.GetModel("DeviceParameters")?.GetConfiguration("RAM");

			return _ramConfiguration != null;
		}

		/// <summary>
		///     Gets the value attribute from the given configuration
		/// </summary>
		/// <param name="paramId">The ID of the configuration parameter to get the value attribute from.</param>
		/// <returns>IAttribute of the "Value" attribute from the configuration specified by paramId</returns>
		private IAttribute ReadParameterValueAttribute(string paramId)
		{
			if (!string.IsNullOrEmpty(paramId))
			{
				// Moving the handler to the newly read attribute keeps one subscription per
				// presenter, however many times GetAgsBits is called.
				if (_agsAttribute != null)
				{
					_agsAttribute.ValueChanged -= AttributeOnValueChanged;
				}

				var paramObject = _ramConfiguration?.GetParameter(paramId);
				_agsAttribute = paramObject?.GetAttribute("Value");

				if (_agsAttribute != null)
				{
					_agsAttribute.ValueChanged += AttributeOnValueChanged;
				}
			}

			return _agsAttribute;
		}

		/// <summary>
		///     Event Handler for the attribute value change event
		///     This method will be called when the alarm parameter value change event occurs.
		///     If there is a change in the attribute value that the alarm panel is watching for
		///     an HMIEvent needs to be generated to update the displayed Alarm positions.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="attribute">The attribute.</param>
		private void AttributeOnValueChanged(object sender, IAttribute attribute)
		{
			// Throws if the text is not a number in the range 0 to 65535. Nothing here catches it.
			var loc = Convert.ToUInt16(attribute.AsString());
			var alarmGroupInformation = new Dictionary<string, bool>
				{
					{NoAlarm, false},
					{"Group1", false},
					{"Group2", false},
					{"Group3", false},
					{"Group4", false},
					{"Group5", false},
					{"NoGroup", false}
				};

			alarmGroupInformation = UpdateAgsBits(loc, alarmGroupInformation);

			NotifyHMIEventOccured(new UiEventMessage[] { new HMIEventMessage(panelId, "AlarmGroupInfoChange", alarmGroupInformation) });
		}

		/// <summary>
		///     Gets the AGS bits.
		/// </summary>
		/// <returns>A dictionary of AGS group information.</returns>
		private Dictionary<string, bool> GetAgsBits()
		{
			var paramAttrib = ReadParameterValueAttribute("AGS");

			Dictionary<string, bool> alarmGroupInformation = null;

			if (paramAttrib != null)
			{
				alarmGroupInformation = new Dictionary<string, bool>();

				var loc = Convert.ToUInt16(paramAttrib.AsString());

				alarmGroupInformation.Add(NoAlarm, false);
				alarmGroupInformation.Add("Group1", false);
				alarmGroupInformation.Add("Group2", false);
				alarmGroupInformation.Add("Group3", false);
				alarmGroupInformation.Add("Group4", false);
				alarmGroupInformation.Add("Group5", false);
				alarmGroupInformation.Add("NoGroup", false);

				alarmGroupInformation = UpdateAgsBits(loc, alarmGroupInformation);
			}

			return alarmGroupInformation;
		}

		/// <summary>
		///     Updates the AGS bits.
		/// </summary>
		/// <param name="value">The AGS value.</param>
		/// <param name="alarmGroupInformation">The alarm group information.</param>
		/// <returns>The updated AGS information</returns>
		private static Dictionary<string, bool> UpdateAgsBits(ushort value, Dictionary<string, bool> alarmGroupInformation)
		{
			// NoAlarm is set only when AGS is 0. Otherwise the group bits apply and NoAlarm stays
			// false. Example: 0x0012 gives Group2 and Group5.
			if (value != 0)
			{
				// Bit0
				alarmGroupInformation["Group1"] = ((value & 1) == 1);
				// Bit1
				alarmGroupInformation["Group2"] = (((value >> 1) & 1) == 1);
				// Bit2
				alarmGroupInformation["Group3"] = (((value >> 2) & 1) == 1);
				// Bit3
				alarmGroupInformation["Group4"] = (((value >> 3) & 1) == 1);
				// Bit4
				alarmGroupInformation["Group5"] = (((value >> 4) & 1) == 1);
				// Bit15
				alarmGroupInformation["NoGroup"] = (((value >> 15) & 1) == 1);
			}
			else
			{
				alarmGroupInformation[NoAlarm] = true;
			}

			return alarmGroupInformation;
		}

		/// <summary>
		///     Shows the alarm group settings dialog box defined in the functions manager.
		/// </summary>
		/// <returns>True if it is success else False.</returns>
		private bool ShowAlarmSettingDialog()
		{
			// Indexing [0] throws when the list is empty. The null check only covers a null list.
			var functionsManager = kernel.ElementsProvider.GetElements<FunctionsManagerBrick>()?[0];

			functionsManager?.DisplayComplexDialogBox("AlarmGroupSettingsDialogBox", null);

			// Always true, even when no functions manager was found and no dialog was shown.
			return true;
		}

		#endregion
	}
}
