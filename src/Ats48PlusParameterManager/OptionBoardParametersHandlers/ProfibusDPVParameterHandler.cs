/*
 * Handles the Profibus DPV1 option board. Initialize finds the ProfibusDPV1Parameters group and
 * creates the path list, and GetParameterList adds any group paths not yet listed. Each applied
 * topology adds the group to MainGfxMenu or removes it from there, depending on whether Drive_O1CT
 * equals profibusO1CtValue. UpdateADRCParameter resets ADRC to its displayed factory value. Every
 * method except the constructor swallows all exceptions.
 */
using System;
using System.Collections.Generic;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using CommonParameterTemplates;
using Ats48PlusParameterManager.OperationHandlers;
using ParametersManager.Valorizations.Parameters;

namespace Ats48PlusParameterManager.OptionBoardParametersHandlers
{
	public class ProfibusDPVParameterHandler : OptionBoardParametersHandler
	{
		IGroup                  _profibusParametersGroup        = null;
		List<string>            _profibusDpv1Parameters         = null;
		/// <summary>
		/// The Drive_O1CT value that keeps the Profibus group in the main menu; any other value
		/// removes it.
		/// </summary>
		ushort                  profibusO1CtValue               = 15;

		readonly string         _profibusParametersGroupId      = "ProfibusDPV1Parameters";

		public ProfibusDPVParameterHandler(GpHandler gpHandler) : base(gpHandler)
		{
		}
		public override void Initialize()
		{
			try
			{
				_profibusParametersGroup = GpHandlerObj?.GetParametersManagerBrick()?.GetModel("DeviceParameters")?.GetGroup(_profibusParametersGroupId);
				if (_profibusDpv1Parameters == null)
				{
					_profibusDpv1Parameters = new List<string>();
				}
			}
			catch (Exception)
			{
			}
		}
		public override void ReleaseHandler()
		{
			try
			{
				_profibusDpv1Parameters?.Clear();
				_profibusDpv1Parameters = null;
			}
			catch (Exception)
			{
			}
		}
		public override List<string> GetParameterList()
		{
			try
			{
				if (_profibusParametersGroup != null)
				{
					foreach (var profibusDPV1Parameter in _profibusParametersGroup.GetParameters())
					{
						// Comparing with false skips the add when the list is null. Because this
						// runs on every call and checks for duplicates, group parameters added
						// later are appended instead of the whole list being rebuilt.
						if (_profibusDpv1Parameters?.Contains(profibusDPV1Parameter.Path) == false)
						{
							_profibusDpv1Parameters?.Add(profibusDPV1Parameter.Path);
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return _profibusDpv1Parameters;
		}

		public override void UpdateObParametersToMainParameterGroup()
		{
			try
			{
				var currentProtocol = GpHandlerObj.IdentificationParamHandler.GetValue("Drive_O1CT");
				var mainGroup       = GpHandlerObj?.GetParametersManagerBrick()?.GetModel("DeviceParameters")?.GetGroup("MainGfxMenu");
				if (mainGroup != null)
				{
					if(currentProtocol == profibusO1CtValue)
					{
						// The containment check keeps repeated topology events from adding the
						// group twice.
						if (!mainGroup.GetSubgroups().Contains(_profibusParametersGroup))
						{
							mainGroup.AddSubGroup(_profibusParametersGroup);
						}
					}
					else
					{
						// Removal is by id and runs on every applied topology that does not match.
						mainGroup.RemoveSubGroup(_profibusParametersGroupId);
					}
					
				}
			}
			catch (Exception)
			{
			}
		}

		public void UpdateADRCParameter()
		{
			try
			{
				string ADRCPath       = "MDL#DeviceParameters|CFG#RAM|PRM#ADRC";
				var deviceBrick       = GpHandlerObj.GetDtmDeviceBrick();
				// The value is written as the displayed string of the factory value, so it passes
				// through the same display conversion a user edit would.
				var deviceADRCParam   = deviceBrick?.ParametersManager.GetElement(ADRCPath) as IParameter;
				if (deviceADRCParam != null)
				{
					DeviceParameter dtmADRCntParam = deviceADRCParam as DeviceParameter;
					var deviceAttrADRC              = deviceBrick.ParametersManager.GetElement(ADRCPath + "|ATB#Value") as IAttribute;
					if (dtmADRCntParam != null && deviceAttrADRC != null)
					{
						var displayedFactoryVal = dtmADRCntParam.DisplayedFactoryValue;
						deviceAttrADRC.ChangeFromDisplayedString(this, displayedFactoryVal);
					}
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
