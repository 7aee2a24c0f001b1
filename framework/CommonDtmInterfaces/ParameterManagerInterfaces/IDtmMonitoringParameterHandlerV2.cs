using System.Collections.Generic;

namespace CommonDtmInterfaces.ParameterManagerInterfaces
{
    /// <summary>
    /// A monitoring handler that also follows the parameters of the IO groups.
    /// </summary>
    public interface IDtmMonitoringParameterHandlerV2 : IDtmMonitoringParameterHandler
    {
        /// <summary>The parameters of the IO groups that are monitored.</summary>
        List<string> ListOfIOGroupParameters { get; }

        /// <summary>The IO groups of the device.</summary>
        List<string> ListOfIOGroups { get; }
    }
}
