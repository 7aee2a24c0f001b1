/*
 * Gives the Fortis manager its own gating-off status handler type, built on the common base with
 * no added behavior.
 */
using CommonDtmInterfaces;

namespace FortisParametersManager
{
    internal class FortisDtmGatingOffStatusHandler : CommonDtmComponent.DtmOperations.DtmGatingOffStatusHandler
    {
        public FortisDtmGatingOffStatusHandler(IBaseHandlerManager baseHandlerManager) : base(baseHandlerManager)
        {
        }
    }
}
