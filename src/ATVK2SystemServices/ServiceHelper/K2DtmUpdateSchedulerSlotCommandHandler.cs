/*
 * Adapts the base scheduler-slot command handler by overriding five properties with fixed group
 * names and card-type values; it adds no other behaviour.
 */
using ParametersManager.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using CommonDtmComponent.Handlers;
using ParametersManager.Valorizations;
using ATVK2SystemServices.Properties;

namespace ATVK2SystemServices.ServiceHelper
{
    public class K2DtmUpdateSchedulerSlotCommandHandler : DtmUpdateSchedulerSlotCommandHandler
    {
        /// <summary>
        /// Hands the parameters manager brick to the base class; no state is kept here.
        /// </summary>
        public K2DtmUpdateSchedulerSlotCommandHandler(ParametersManagerBrick parametersManagerBrick)
            :base(parametersManagerBrick)
        {
           
        }
        protected override string SchedulerSlotOutputGroup => "SchedulerSlotOutputGroup";
        protected override string CardTypeValueForRelay => "134";
        protected override string CardTypeValueForDigitalAndAnalog => "133";
        protected override string RelayCommandsGroup => "SchedulerSlotRelayCommands";
        protected override string DigitalOutputCommandsGroup => "SchedulerSlotDigitalOutputCommands";
    }
}
