/*
 * Builds the control-parameters XML from the project's Ethernet settings, stores it in the
 * ControlParameters environment attribute and returns it. The option-card handler supplies the
 * EthernetInfo when the card is present, otherwise the embedded handler does. Either way, the XML
 * is built by the option-card handler. Decode and encode pass arguments through unchanged.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using CommonDtmServices.ControlParameters.Handlers;
using CommonDtmShared.Common;
using CommonDtmShared.Ethernet;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using ParametersManager.Valorizations.Attributes;
using System;

namespace CommonDtmServices
{
	[DefaultService(true)]
	internal class GetCurrentControlParameters : InputService
	{
		private const string ServiceId = "GetCurrentControlParameters";
		private const string ExecuteFactorySettingServiceServiceId = "ExecuteFactorySettingService";
		private const string ControlParametersPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ControlParameters";
		private readonly SystemDeviceBrick systemDeviceBrick;
		private EthernetInfo ethernetParameters;

		public GetCurrentControlParameters(DeviceBrick serviceOwner)
			: base(ServiceId, serviceOwner)
		{
			systemDeviceBrick = serviceOwner.GetRootDevice() as SystemDeviceBrick;
		}

		protected override object[] DecodeParameters(object[] parameters)
		{
			return parameters;
		}

		protected override object[] EncodeResult(object[] parameters)
		{
			return parameters;
		}

		protected override object[] ExecuteService(object[] parameters)
		{
			// This default, a single empty string, is returned when no info, no XML or no
			// attribute is found, or when anything throws.
			object[] result = {string.Empty};
			try
			{
				var advanceEthernetDataInfoHandler = new AdvancedEthernetDataInfoHandler(systemDeviceBrick);
				if (advanceEthernetDataInfoHandler.IsEthernetOptionCardPresent())
				{
					ethernetParameters = advanceEthernetDataInfoHandler?.GetEthernetInfoFromProject();
				}
				else
				{
					var embeddedEthernetDataInfoHandler = new EmbeddedEthernetDataInfoHandler(systemDeviceBrick);
					ethernetParameters = embeddedEthernetDataInfoHandler?.GetEthernetInfoFromProject();
				}

				if (ethernetParameters != null)
				{
					var controlParameters = advanceEthernetDataInfoHandler.BuildControlParametersXml(ethernetParameters);
					if (!string.IsNullOrEmpty(controlParameters))
					{
						if (advanceEthernetDataInfoHandler.EnvironmentPmBrick?.GetElement(ControlParametersPath) is IAttribute controlParametersPathAttr)
						{
							// While ExecuteFactorySettingService is running the attribute is left
							// untouched, but the XML is still returned.
							if (!kernel.ServicesManager.IsRunning(ExecuteFactorySettingServiceServiceId))
							{
								controlParametersPathAttr.ChangeFrom(this, controlParameters, true);
							}

							// The XML is returned only when the attribute exists.
							result = new object[] { controlParameters };
						}
					}
				}
			}
			catch (Exception)
			{
			}
			
			return result;
		}
	}
}
