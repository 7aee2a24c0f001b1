using RENLAVO.SysDev.Architecture;

namespace AtsBasicBaseProtocolService.Base
{
    /// <summary>
    /// The AtsBasic drive's configuration transfer base: the AtsOptimum one, pausing the AtsBasic
    /// security monitoring service while a security service runs.
    /// </summary>
    public class ConfigurationTransferAtlasService : AtsOptimumBaseProtocolService.Base.ConfigurationTransferAtlasService
    {
        public ConfigurationTransferAtlasService(string serviceId, IDeviceBrick serviceOwner) : base(serviceId, serviceOwner)
        {
        }

        protected override string SecurityMonitoringServiceId => AtsBasicDtmConstants.CommonServicesConstants.SecurityMonitoringService;
    }
}
