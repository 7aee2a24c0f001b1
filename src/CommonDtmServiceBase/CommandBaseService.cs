/*
 * Resolves the owning device brick, its parent system device brick and their parameters and
 * protocols ports once at construction; any of them stays null when the owner chain does not
 * match. IsOnline reads a synchronization attribute through the extra-data port. CommandStatus
 * shares one status object through the kernel's element registry under a fixed key. DoExecute
 * returns an empty array unless overridden.
 */
using System;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using CommonDtmShared;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;

namespace CommonDtmServiceBase
{
    public class CommandBaseService : SynchronousService
    {
        protected DeviceBrick DeviceBrickInstance;
        protected SystemDeviceBrick SystemDeviceBrickInstance;
        protected IParametersManagerPort ExtraDataParameterMgrPort;
        protected IProtocolsManagerPort ProtocolsManagerPort;
        /// <summary>
        /// Registry key for the shared CommandStatus, so services using this key get one instance.
        /// </summary>
        private  string _cmdStatus = "CommandStatus";

        protected CommandBaseService(string serviceId, IArchitectureElement serviceOwner) : base(serviceId, (IServiceOwner)serviceOwner)
        {
            DeviceBrickInstance = serviceOwner as RENLAVO.SysDev.Architecture.DeviceBrick;
            // If the owner is not a DeviceBrick, this and both ports below stay null.
            SystemDeviceBrickInstance = DeviceBrickInstance?.ParentDevice as RENLAVO.SysDev.Architecture.SystemDeviceBrick;
            ExtraDataParameterMgrPort = SystemDeviceBrickInstance?.ExtraDataParametersManager;
            ProtocolsManagerPort = DeviceBrickInstance?.ProtocolsManager;
        }

        protected bool IsOnline()
        {
            bool isOnline = false;
            try
            {
                // A null port gives a null attribute, so the result stays false; any exception
                // also leaves false.
                IAttribute attribute = ExtraDataParameterMgrPort?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value");

                // Only "YES" in any case counts as online, e.g. "yes" gives true, "NO" gives
                // false.
                if (attribute != null)
                    isOnline = attribute.AsString().Equals("YES", StringComparison.InvariantCultureIgnoreCase);
            }
            catch (Exception e)
            {
                // ignored
            }

            return isOnline;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            return new object[]{};
        }

        private CommandStatus _commandStatus;
        protected CommandStatus CommandStatus
        {
            get
            {
                // A null kernel makes this comparison null, not false, so the else branch runs and
                // returns null.
                if (kernel?.ElementsProvider.ContainsElement(_cmdStatus) == false)
                {
                    // Created and registered on first access; later reads return the registered
                    // element, or null if it is not a CommandStatus.
                    _commandStatus = new CommandStatus();
                    ((Service)this).kernel.ElementsProvider.RegisterElement(_cmdStatus, _commandStatus);
                }
                else
                {
                    // ReSharper disable once PossibleNullReferenceException
                    _commandStatus = ((Service)this).kernel?.ElementsProvider.GetElement(_cmdStatus) as CommandStatus;
                }
                return _commandStatus;
                
            }
        }
    }
}
