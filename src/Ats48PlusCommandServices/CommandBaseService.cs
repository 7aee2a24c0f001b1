/*
 * Base class for the command services. The constructor resolves the device brick, its parent
 * system device, the extra-data parameters manager and the protocols manager from the owner, and
 * any of these can end up null. IsOnline reads the synchronized state from the environment model.
 * CommandStatus gives every derived service the same flag object through the kernel's elements
 * provider, creating and registering it on first access.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.ElementsProvider;
using ArchitectureLayer.Services;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using System;

namespace Ats48PlusCommandServices
{
    public abstract class CommandBaseService : SynchronousService
    {
        #region Fields

        protected DeviceBrick DeviceBrickInstance;

        protected SystemDeviceBrick SystemDeviceBrickInstance;

        protected IParametersManagerPort ExtraDataParameterMgrPort;

        protected IProtocolsManagerPort ProtocolsManagerPort;

        private Ats48PlusCommandStatus _commandStatus;

        private string _cmdStatus = "CommandStatus";

        #endregion

        #region Constructor

        protected CommandBaseService(string serviceId, IArchitectureElement serviceOwner) : base(serviceId, (IServiceOwner)serviceOwner)
        {
            // If the owner is not a DeviceBrick, every reference below becomes null and the
            // derived services fall back to their own null checks.
            DeviceBrickInstance = serviceOwner as DeviceBrick;
            SystemDeviceBrickInstance = DeviceBrickInstance?.ParentDevice as SystemDeviceBrick;
            ExtraDataParameterMgrPort = SystemDeviceBrickInstance?.ExtraDataParametersManager;
            ProtocolsManagerPort = DeviceBrickInstance?.ProtocolsManager;
        }

        #endregion

        #region Methods

        protected bool IsOnline()
        {
            var connected = false;

            try
            {
                var onlineAttr = ExtraDataParameterMgrPort?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value");
                if (onlineAttr != null)
                {
                    // Only the exact text YES counts as online. A missing attribute or any
                    // exception gives false.
                    connected = onlineAttr.AsString() == "YES";
                }
            }
            catch (Exception)
            {
            }

            return connected;
        }

        #endregion

        #region Properties

        protected Ats48PlusCommandStatus CommandStatus
        {
            get
            {
                // With a null kernel the comparison with false fails, so the else branch returns
                // null. An element registered under this key with another type also casts to null.
                if (kernel?.ElementsProvider.ContainsElement(_cmdStatus) == false)
                {
                    _commandStatus = new Ats48PlusCommandStatus();
                    kernel?.ElementsProvider.RegisterElement(_cmdStatus, _commandStatus);
                }
                else
                {
                    _commandStatus = kernel?.ElementsProvider.GetElement(_cmdStatus) as Ats48PlusCommandStatus;
                }

                return _commandStatus;
            }
        }

        #endregion
    }
}
