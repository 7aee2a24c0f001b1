/*
 * Maps a configuration name passed as the first argument to a fixed integer and returns it in a
 * one-element array.
 */
using ArchitectureLayer.Services;
using System;

namespace ZenbeLio.OB.SafetyServices.Services
{
	public class SafetyFilesService : SynchronousService
	{
		const string ServiceId = "SafetyFilesService";

		const int CfgSafetyCustomVar = 46;

		const int CfgSafetyConfigurationVar = 394;
		/// <summary>
		/// Has the same value as CfgSafetyConfigurationVar, so both keys return 394.
		/// </summary>
		const int CfgSafetyDisplayVar = 394;

		public SafetyFilesService(IServiceOwner serviceOwner)
			: base(ServiceId, serviceOwner)
		{

		}

		protected override object[] DoExecute(params object[] arguments)
		{
			object[] safetyResult = null;
			try
			{
				// No arguments, an unknown key or a null first argument all give null; the null
				// argument's exception is caught.
				if (arguments != null && arguments.Length > 0)
				{
					switch (arguments[0].ToString())
					{
						case "CfgSafetyCustomVar":
							safetyResult = new object[] { CfgSafetyCustomVar };
							break;

						case "CfgSafetyConfigurationVar":
							safetyResult = new object[] { CfgSafetyConfigurationVar };
							break;

						case "CfgSafetyDisplayVar":
							safetyResult = new object[] { CfgSafetyDisplayVar };
							break;
					}
				}
			}
			catch (Exception)
			{
				//ILogger not ready
			}
			return safetyResult;
		}
	}
}
