/*
 * Adds IO-group data to the monitoring handler. Derived classes supply the group names, and the
 * list of group parameter names starts empty.
 */
using CommonDtmInterfaces;
using System.Collections.Generic;
using CommonDtmComponent.CommonDtmParameterManager;
using CommonDtmInterfaces.ParameterManagerInterfaces;

namespace CommonDtmComponent
{
    public abstract class DtmMonitoringParameterHandlerV2 : DtmMonitoringParameterHandler, IDtmMonitoringParameterHandlerV2
    {
        public DtmMonitoringParameterHandlerV2(IBaseHandlerManager baseHandlerManager) : base(baseHandlerManager)
        {
            // The list is created once and the property has no setter, so callers fill this same
            // list.
            ListOfIOGroupParameters = new List<string>();
        }

        public List<string> ListOfIOGroupParameters { get; }

        public abstract List<string> ListOfIOGroups { get; }
    }
}
