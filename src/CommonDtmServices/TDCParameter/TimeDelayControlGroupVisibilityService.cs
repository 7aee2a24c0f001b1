using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;


namespace CommonDtmServices.TDCParameter
{
    /// <inheritdoc />
    /// <summary>
    /// Time Delay Control Group Visibility Service
    /// </summary>
    public class TimeDelayControlGroupVisibilityService : SynchronousService
    {

        private const string serviceId = "TimeDelayControlGroupVisibilityService";

        /// <summary>
        /// The Device Brick Instance.
        /// </summary>
        protected readonly DeviceBrick DeviceBrickInstance;

        /// <summary>
        /// The System Device Brick Instance
        /// </summary>
        protected readonly IDeviceBrick SystemDeviceBrick;

        /// <inheritdoc />
        /// <summary>
        /// Time Delay Control Group Visibility Service
        /// </summary>
        public TimeDelayControlGroupVisibilityService(ArchitectureLayer.Architecture.IArchitectureElement serviceOwner)
            : base(serviceId, (IServiceOwner)serviceOwner)
        {
            // The hard cast throws when the owner is not a DeviceBrick, so construction fails
            // rather than leaving the field null.
            DeviceBrickInstance = (DeviceBrick)serviceOwner;
        }

        /// <inheritdoc />
        /// <summary>
        ///    Executes the service
        /// </summary>
        /// <param name="arguments">arguments</param>
        /// <returns>
        /// Operation status
        /// </returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Always visible: arguments are ignored and the group is never hidden by this service.
            bool isVisible = true;

            return new object[] { isVisible };
        }
    }
}
