/*
 * Requests a session timeout reset by writing true to the IsSessionResetRequested attribute of the
 * owner's extra-data parameters, the same attribute MonitoringSessionTimeOutService watches to
 * restart its countdown. Returns true when the attribute exists, and false when it is missing or a
 * write throws.
 */
using System;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmServices.SessionTimeOut
{
	public class ResetSessionService
		: SynchronousService
	{
		readonly ParametersManager.Architecture.IParametersManagerPort extraDataParameterMgrPort;

		private const string ServiceId = "ResetSessionService";

		public ResetSessionService(ArchitectureLayer.Architecture.IArchitectureElement serviceOwner)
			: base(ServiceId, (ArchitectureLayer.Services.IServiceOwner)serviceOwner)
		{
			DeviceBrick deviceBrick = serviceOwner as DeviceBrick;

			extraDataParameterMgrPort = deviceBrick?.ExtraDataParametersManager;
		}

		/// <summary>
		/// <param name="arguments">None</param>
		/// <returns>boolean: true if everything is ok</returns>
		/// </summary>
		protected override object[] DoExecute(params object[] arguments)
		{
			bool result = false;
			try
			{
				IAttribute sessionTimeoutAttribute = extraDataParameterMgrPort?.GetAttribute("MDL#Environment|CFG#SessionTimeOutNotification|ATB#IsSessionResetRequested");

				if (sessionTimeoutAttribute != null)
				{
					if (sessionTimeoutAttribute.AsObject() is bool)
					{
						// A bool value is first forced to false, so the following write of true
						// differs from the stored value even when an earlier request is still set.
						sessionTimeoutAttribute.ChangeFrom(this, false, true);
					}

					sessionTimeoutAttribute.ChangeFrom(this, true, true);
					result = true;
				}
			}
			catch (System.Exception)
			{
			}

			return new object[] { result };
		}
	}
}
