/*
 * Pushes a new safety password into the device parameters. BeforeExecute runs the base step, then
 * resolves two password attributes from the root device by path. UpdatePasswordinModel parses the
 * password into three words and writes them to SFMPWDA, SFMPWDB and SFMPWDC of the parent device's
 * DeviceParameters model. It then writes the raw string to the drive copy attribute. The three
 * word attributes are looked up on the first update and then kept in fields.
 */
using CommonSafetyPresenter.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using System;

namespace ZenbeLio.OB.SafetyServices.Services
{
	public class LanratraSafetyPasswordManagerService : SafetyPasswordManagerService
	{
		#region Private Fields

		private readonly IDeviceBrick _systemDevice;
		private readonly IDeviceBrick _deviceBrick;
		private IAttribute _valueAttSfmpwda;
		private IAttribute _valueAttSfmpwdb;
		private IAttribute _valueAttSfmpwdc;
		private const string DeviceParametersModel = "DeviceParameters";
		private const string DtmPassword = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB3_Current|PRM#OB3_Identification|ATB#OB3_SM_DTM_PWD";
		private const string DrivePasswordCopy = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB3_Current|PRM#OB3_Identification|ATB#OB3_SM_DTM_DRV_PWD";
		#endregion Private Fields

		#region Public Constructors

		public LanratraSafetyPasswordManagerService(IDeviceBrick serviceOwner) : base(serviceOwner)
		{
			_deviceBrick = serviceOwner;
			if (_deviceBrick != null)
			{
				// Left null when the owner is null, so the path lookups in BeforeExecute then
				// yield null attributes instead of throwing.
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
				DtmSafetyPasswordAttr = _systemDevice?.ParametersManager?.GetAttribute(DtmPassword);
				DriveSafetyPasswordAttr = _systemDevice?.ParametersManager?.GetAttribute(DrivePasswordCopy);
			}
			catch (Exception)
			{
				// Any failure, including one in the base step, is reported as false rather than
				// propagated.
				result = false;
			}
			return result;
		}

		protected override void UpdatePasswordinModel(string dtmPassword)
		{
			try
			{
				// The lookup runs only while the first attribute is unresolved; if the model is
				// missing, the fields stay null and the lookup is retried on every call.
				if (_valueAttSfmpwda == default(IAttribute))
				{
					GetSafetyPasswordCompatAttributes();
				}
				// Indexes 0 to 2 are read below, so the parsed array needs three elements; an
				// exception in any write is swallowed and skips all later writes, including the
				// drive copy.
				var formatedPassword = ParsePasswordData(GetPasswordAsBytes(dtmPassword));
				if (_valueAttSfmpwda != default(IAttribute) && formatedPassword != default(ushort[]))
				{
					_valueAttSfmpwda.ChangeFrom(this, formatedPassword[0], true);
				}
				if (_valueAttSfmpwdb != default(IAttribute) && formatedPassword != default(ushort[]))
				{
					_valueAttSfmpwdb.ChangeFrom(this, formatedPassword[1], true);
				}
				if (_valueAttSfmpwdc != default(IAttribute) && formatedPassword != default(ushort[]))
				{
					_valueAttSfmpwdc.ChangeFrom(this, formatedPassword[2], true);
				}
				//update copy in ob3 for CM20 ob3
				DriveSafetyPasswordAttr?.ChangeFromString(this, dtmPassword, true);

			}
			catch (Exception)
			{ }
		}

		/// <summary>
		/// copy lanratra ob3 POST_BCO model in device configuration for OB3 compatibility
		/// </summary>
		private void GetSafetyPasswordCompatAttributes()
		{
			var model = _deviceBrick?.ParentDevice?.ParametersManager.GetModel(DeviceParametersModel);
			if (model != null)
			{
				var parameterSfmpwda = model.GetConfiguration("SafetyPwdConf").GetParameter("SFMPWDA");
				_valueAttSfmpwda = parameterSfmpwda.GetAttribute("Value");

				var parameterSfmpwdb = model.GetConfiguration("SafetyPwdConf").GetParameter("SFMPWDB");
				_valueAttSfmpwdb = parameterSfmpwdb.GetAttribute("Value");

				var parameterSfmpwdc = model.GetConfiguration("SafetyPwdConf").GetParameter("SFMPWDC");
				_valueAttSfmpwdc = parameterSfmpwdc.GetAttribute("Value");
			}
		}

		#endregion Public Methods
	}
}
