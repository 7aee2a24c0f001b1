/*
 * A visibility handler that keeps all base behavior and reports a single monitoring parameter
 * group, "Full".
 */
using CommonDtmInterfaces;
using CommonDtmComponent.DtmOperations;
using CommonDtmInterfaces.CommonInterfaces;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using System.Collections.Generic;
namespace FortisParametersManager
{
    class FortisParameterVisibilityHandler : DtmParameterVisibilityHandler
    {
        public FortisParameterVisibilityHandler(IBaseHandlerManager baseHandlerManager) : base(baseHandlerManager)
        {
        }

        /// <summary>
        /// A new list is built on each read, so a caller that changes it does not affect later
        /// reads.
        /// </summary>
        public override List<string> MonitoringParametersGroups { get { return new List<string> { "Full" }; } }
    }
}
