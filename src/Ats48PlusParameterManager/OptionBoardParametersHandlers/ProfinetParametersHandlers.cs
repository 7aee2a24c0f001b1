/*
 * Handles the Profinet option board. It caches the paths of the ProfinetParametersList group
 * between Initialize and ReleaseHandler and makes no menu change when the topology is applied.
 * Every method except the constructor swallows all exceptions, and GetParameterList returns null
 * after release.
 */
using System;
using System.Collections.Generic;
using Ats48PlusParameterManager.OperationHandlers;
using ParametersManager.Valorizations.Groups;

namespace Ats48PlusParameterManager.OptionBoardParametersHandlers
{
	public class ProfinetParametersHandlers :OptionBoardParametersHandler
	{
		IGroup                  _profinetParametersGroup       = null;
		List<string>            _profinetParametersList        = null;

		readonly string         _profinetParametersGroupId     = "ProfinetParametersList";
		public   ProfinetParametersHandlers(GpHandler gpHandler) : base(gpHandler)
		{
		}
		
		public override void Initialize()
		{
			try
			{
				_profinetParametersGroup = GpHandlerObj?.GetParametersManagerBrick()?.GetModel("DeviceParameters")?.GetGroup(_profinetParametersGroupId);
				if (_profinetParametersList == null)
				{
					_profinetParametersList = new List<string>();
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
				_profinetParametersList?.Clear();
				_profinetParametersList = null;
			}
			catch (Exception)
			{
			}
		}
		public override List<string> GetParameterList()
		{
			try
			{
				// The list is built only while it is empty. Once filled, later changes to the
				// group are not picked up until ReleaseHandler and Initialize run again.
				if (_profinetParametersList != null &&
				    _profinetParametersList.Count <= 0 &&
				    _profinetParametersGroup != null)
				{
					foreach (var profinetParameters in _profinetParametersGroup.GetParameters())
					{
						// Stops a path that appears twice in the group's enumeration from being
						// listed twice.
						if (!_profinetParametersList.Contains(profinetParameters.Path))
						{
							_profinetParametersList.Add(profinetParameters.Path);
						}
					}
				}
			}
			catch (Exception)
			{
			}

			return _profinetParametersList;
		}

		/// <summary>
		/// This board adds nothing to the main menu when the topology is applied.
		/// </summary>
		public override void UpdateObParametersToMainParameterGroup()
		{
		}
	}
}
