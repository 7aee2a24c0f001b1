/*
 * Base class for option-board parameter handlers. It holds the GpHandler and, when the system
 * device is a SystemDeviceBrick, calls UpdateObParametersToMainParameterGroup each time its
 * topology is applied. Derived classes supply the lifecycle, the path list and the menu update.
 */
using System.Collections.Generic;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Parameters;
using Ats48PlusParameterManager.OperationHandlers;

namespace Ats48PlusParameterManager.OptionBoardParametersHandlers
{
	public abstract class OptionBoardParametersHandler
	{
		protected GpHandler GpHandlerObj;
		protected OptionBoardParametersHandler(GpHandler gpHandler)
		{
			GpHandlerObj = gpHandler;
			var sdBrick = GpHandlerObj?.GetSystemDevice() as SystemDeviceBrick;
			if (sdBrick != null)
			{
				// The subscription is made in the constructor, so the topology callback can run
				// before a derived Initialize has set up its fields.
				sdBrick.TopologyApplied += TopologyApplied;
			}
		}

		private void TopologyApplied()
		{
			UpdateObParametersToMainParameterGroup();
		}

		public abstract void            Initialize();
		public abstract void            ReleaseHandler();
		public abstract List<string>    GetParameterList();
		public abstract void            UpdateObParametersToMainParameterGroup();
	}
}
