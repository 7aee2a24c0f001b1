/*
 * Option-board handler for the advanced Ethernet parameters. It builds and caches the parameter
 * paths of the advanced group and the advanced master group. It also sets the DriveProtocol value
 * and factory value from the environment's current communication protocol. The path list exists
 * only between Initialize and ReleaseHandler, and outside that window GetParameterList returns
 * null. Each non-empty method swallows every exception, so a failure can leave the list or the
 * attributes partly updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ats48PlusParameterManager.OperationHandlers;
using ParametersManager.Valorizations.Attributes;

namespace Ats48PlusParameterManager.OptionBoardParametersHandlers
{
	public class AdvancedEthernetParametersHandler : OptionBoardParametersHandler
	{
		List<string> _ethernetAdvanceList    = null;

		public AdvancedEthernetParametersHandler(GpHandler gpHandler) : base(gpHandler)
		{
		}
		public override void Initialize()
		{
			try
			{
				if (_ethernetAdvanceList == null)
				{
					_ethernetAdvanceList = new List<string>();
				}
			}
			catch (Exception)
			{
			}
		}

		public override void  ReleaseHandler()
		{
			try
			{
				_ethernetAdvanceList?.Clear();
				_ethernetAdvanceList = null;
			}
			catch (Exception)
			{
			}
		}
		public override List<string> GetParameterList()
		{
			try
			{
				// The list is filled only while it is empty, so the first call after Initialize
				// builds it and later calls return the cache. If both groups are missing, the list
				// stays empty and the next call tries again.
				if (_ethernetAdvanceList != null && _ethernetAdvanceList.Count <= 0)
				{
					var deviceParameterModel = GpHandlerObj?.GetParametersManagerBrick()?.GetModel("DeviceParameters");
					var ethernetAdvancedParameters = deviceParameterModel?.GetGroup("EthernetParameterAdvancedGroup")?.GetParameters()?.ToList();
					var ethernetAdvancedMasterParameters = deviceParameterModel?.GetGroup("EthernetParameterAdvancedMasterGroup")?.GetParameters()?.ToList();
					if (ethernetAdvancedMasterParameters != null)
					{
						// Master paths come after the advanced ones. When the advanced group is
						// missing, its list is null and the master parameters are not added
						// either.
						ethernetAdvancedParameters?.AddRange(ethernetAdvancedMasterParameters);
					}
					if (ethernetAdvancedParameters != null)
					{
						foreach (var parameter in ethernetAdvancedParameters)
						{
							_ethernetAdvanceList.Add(parameter.Path);
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return _ethernetAdvanceList;
		}

		/// <summary>
		/// This board adds nothing to the main menu when the topology is applied.
		/// </summary>
		public override void UpdateObParametersToMainParameterGroup()
		{
		}
		public void  UpdateCurrentProtocol()
		{
			try
			{
				if (GpHandlerObj != null)
				{
					var communicationProtocol = GpHandlerObj.GetParametersManagerBrick()?.GetModel("DeviceParameters")?.GetConfiguration("IOScanningConfiguration")?.GetParameter("DriveProtocol");
					if (communicationProtocol != null)
					{
						var value               = communicationProtocol.GetAttribute("Value");
						var factoryValue        = communicationProtocol.GetAttribute("FactoryValue");
						if (value != null && factoryValue != null)
						{
							var currentCommProtocol = GpHandlerObj.GetExtraDataParameterManagerPort()?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentCommProtocol");

							var _csharpString = currentCommProtocol?.AsString();
							if (_csharpString != null)
							{
								// The match ignores case. Only the two listed identifiers change
								// DriveProtocol; any other value leaves it as it is.
								if (_csharpString.Equals("59629a41-285f-11db-a98b-0800200c9a66", StringComparison.InvariantCultureIgnoreCase))
								{
									// Value is set from a string while FactoryValue is set
									// directly, so both hold the same protocol name.
									value.ChangeFromString(this, "Modbus");
									factoryValue.ChangeFrom(this, "Modbus");
								}
								else if (_csharpString.Equals("6cd80f51-019d-4e60-aeac-b10144943b4b", StringComparison.InvariantCultureIgnoreCase))
								{
									value.ChangeFromString(this, "EthernetIP");
									factoryValue.ChangeFrom(this, "EthernetIP");
								}
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
