/*
 * Decides whether the safety configuration may be validated. BeforeExecute keeps the owner
 * device's DeviceParameters model and reads the password string from the root device.
 * MandatoryConditionSatisfied uses that stored model, so it depends on BeforeExecute having run
 * first.
 */
using CommonSafetyPresenter.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Linq;

namespace ZenbeLio.OB.SafetyServices.Services
{
	public class LanratraValidateStatusService : ValidateStatusService
	{
		#region Private Fields

		private readonly IDeviceBrick _systemDevice;
		private readonly IDeviceBrick _deviceBrick;
		private IModel _safetyParameterModel;
		private const string DtmPassword = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB3_Current|PRM#OB3_Identification|ATB#OB3_SM_DTM_PWD";
		#endregion Private Fields

		#region Public Constructors

		public LanratraValidateStatusService(IDeviceBrick serviceOwner) : base(serviceOwner)
		{
			_deviceBrick = serviceOwner;
			if (_deviceBrick != null)
			{
				_systemDevice = GetRootDevice(_deviceBrick);
			}
		}

		#endregion Public Constructors

		#region Public Methods

		public override bool BeforeExecute()
		{
			bool result = true;
			try
			{
				base.BeforeExecute();
				_safetyParameterModel = _deviceBrick?.ParametersManager?.GetModel("DeviceParameters");
				dtmSafetyPassword = _systemDevice?.ParametersManager?.GetAttribute(DtmPassword)?.AsString();
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// SAFETY : on mandatory/warning/unsufficient configured safety parameters => validate/copy status must be KO
		/// </summary>
		/// <returns>safety conditions are satisfied</returns>
		protected override bool MandatoryConditionSatisfied()
		{
			var result = false;
			try
			{
				// SC29 gates the whole check: a value of "0", a missing attribute, or an empty or
				// missing section list all leave result false, as does any exception.
				var safetyEnabled = _safetyParameterModel?.GetConfiguration("SafetyParameters")?.GetParameter("SC29")?.GetAttribute("Value");
				//check if safety functionnality is enabled before testing mandatory params
				if (safetyEnabled != default(IExtendedAttribute) && !safetyEnabled.AsObject().ToString().Equals("0"))
				{
					var sectionGroups = _safetyParameterModel?.GetGroup("SectionsParamsList")?.GetSubgroups();

					if (sectionGroups != null)
					{
						// Stops at the first section that fails, so result is true only if every
						// section passes.
						foreach (var section in sectionGroups)
						{
							result = GetMandatoryParamList(section);
							if (!result)
							{
								break;
							}
						}
					}
				}
			}
			catch (Exception)
			{ }
			return result;
		}

		#endregion Public Methods

		#region Private Methods

		private bool GetMandatoryParamList(IGroup group)
		{
			// A null group makes the whole chain null, and null == 0 is false, so the method
			// returns false. Only visible parameters whose Value is not read-only are counted.
			var visibleParams = group?.GetParameters()
									.ToList()
									?.FindAll(x => x.GetAttribute("ParameterVisible").AsBoolean())
									?.FindAll(x => !x.GetAttribute("Value").GetProperty("ReadOnly").AsBoolean());

			var mandatoryParams = visibleParams?.FindAll(x => x.GetAttribute("ParameterMandatory").AsBoolean());
			var maxDisplayParams = visibleParams?.FindAll(x => !x.GetAttribute("WarningMessage").AsHexString().Equals("0"));

			// Both counts must be zero. For example, one visible writable parameter with
			// ParameterMandatory true, or one with a WarningMessage other than "0", gives a count
			// of 1 and fails the section.
			return mandatoryParams?.Count == 0
				   &
				   maxDisplayParams?.Count == 0;
		}

		#endregion Private Methods
	}
}
