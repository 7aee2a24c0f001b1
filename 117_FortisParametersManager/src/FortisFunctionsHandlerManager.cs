using CommonDtmComponent.CommonDtmParameterManager;
using CommonDtmComponent.DeviceFunctionHandlers;
using CommonDtmComponent.Talk;
using CommonDtmComponent.TelecommandCommunication;
using CommonDtmComponent.WriteCommunication;
using CommonDtmComponent.WriteMonitoredParameters;
using CommonDtmInterfaces;
using CommonDtmInterfaces.KernelServicesCredentials;
using Kernel.Interfaces.Services.P2PCommunication;
using Kernel.Interfaces.Services.ProtocolSpecific.OperateAdvanced;
using P2PSharedInterfaces.P2PInterfaces;
using ProtocolsManagerBackOffice.Sessions.Splitters;
using ProtocolsManagerBackOffice.WriteParametersTable;
using ProtocolsManagers.UdtSharedStructures.P2pSharedStructures.BinaryProtocols;
using ProtocolsManagers.UdtSharedStructures.UdtSharedStructures.P2pSharedStructures.AlarmLogStructures;
using ProtocolsManagers.UdtSharedStructures.UdtSharedStructures.P2pSharedStructures.EvtLogStructures;
using ProtocolsManagersInterfaces;
using ProtocolsManagersInterfaces.WriteCommandStructure;

namespace FortisParametersManager
{
    /// <summary>
    /// Keeps the base function-handler set without changes; the override only calls the base
    /// initialisation, so it can be removed or extended without altering current behaviour.
    /// </summary>
    internal class FortisFunctionsHandlerManager : BaseFunctionHandlerManager
    {
        /// <summary>
        /// Instanciate FunctionHandlerManager with ParameterManagerBrick
        /// </summary>
        /// <param name="pmBrick"></param>
        public FortisFunctionsHandlerManager(IDtmParameterManagerBrick pmBrick) : base(pmBrick)
        {
        }

        public override void InitializeHandler()
        {
            base.InitializeHandler();
        }
    }
}
