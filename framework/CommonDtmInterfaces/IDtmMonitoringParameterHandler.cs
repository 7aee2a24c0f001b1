using System.Collections.Generic;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmInterfaces
{
    /// <summary>
    /// Follows the monitored parameters of the device.
    /// </summary>
    public interface IDtmMonitoringParameterHandler : IHandler
    {
        List<string> ListOfMonitoredSettingsParameters { get; }

        List<string> GetMonitoredParameters();

        Dictionary<string, Dictionary<string, IParameter>> GetMonitoringParameterDictionary();
    }
}
