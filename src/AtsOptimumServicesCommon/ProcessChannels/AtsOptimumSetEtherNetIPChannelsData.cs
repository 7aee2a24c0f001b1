using ArchitectureLayer.Services;

namespace AtsOptimumServicesCommon.ProcessChannels
{
    /// <summary>
    /// Specific code for SetEtherNetIPChannelsData
    /// </summary>
    public class AtsOptimumSetEtherNetIPChannelsData : CommonDtmServices.SetEtherNetIPChannelsData
    {
        /// <summary>
        /// Gets the i/o scanning configuration.
        /// </summary>
        protected override string IOScanningConfiguration
        {
            get
            {
                // The name of the I/O scanning configuration used by the base class for this
                // device; changing it makes the base class look up a different configuration
                // group.
                return "IOScanningConfigurationEmb";
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AtsOptimumSetEtherNetIPChannelsData"/> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public AtsOptimumSetEtherNetIPChannelsData(IServiceOwner serviceOwner) : base(serviceOwner)
        {
        }
    }
}
