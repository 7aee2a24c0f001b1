using CommonDtmServices.CompatibilityMonitoring;
using CommonDtmShared;
using RENLAVO.SysDev.Architecture;

namespace AtsBasicDtmServices.CompatibilityMonitoring
{
    /// <summary>
    /// This class is to monitor the status of HMIS as wel as triggers other methods
    /// to monitor the different attribute's status in DTM Compatibility Monitoring.
    /// </summary>
    public class AttributeStatusChecker : DTMAttributeStatusChecker
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeStatusChecker"/> class.
        /// </summary>
        /// <param name="valueWaiting">if set to <c>true</c> [value waiting].</param>
        /// <param name="attributePath">The attribute path.</param>
        /// <param name="device">The drive.</param>
        public AttributeStatusChecker(bool valueWaiting, string attributePath, DeviceBrick device) : base(valueWaiting, attributePath, device)
        {
            _deviceBrick = device;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeStatusChecker"/> class.
        /// </summary>
        /// <param name="deviceBrick">The drive brick.</param>
        public AttributeStatusChecker(DeviceBrick deviceBrick) : base(deviceBrick)
        {
            _deviceBrick = deviceBrick;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Checks the HMIS status.
        /// </summary>
        /// <param name="stateInfo">The state information.</param>
        public override void CheckHmisStatus(object stateInfo)
        {
            try
            {
                // Only acts when the timer state is an AutoResetEvent. Setting it releases the
                // waiter once the drive's HMIS status is no longer 6.
                if (stateInfo is System.Threading.AutoResetEvent autoResetEvent)
                {
                    // Requires the parent device to be a SystemDeviceBrick. Otherwise the cast
                    // throws and the failure is swallowed, so the event is not set.
                    var deviceStatusHandler = new DeviceStatusHandler(_deviceBrick, (SystemDeviceBrick)_deviceBrick.ParentDevice);
                    var driveStatus = deviceStatusHandler.ReadHmisParameter();

                    if (driveStatus != HmisWaitingConfigStatus)
                    {
                        autoResetEvent.Set();
                    }
                    // Runs only when the read did not throw. An exception skips the release.
                    deviceStatusHandler.ReleaseDriveStatusHandler();
                }
            }
            catch
            {
                // ignore
            }
        }
        #endregion

        #region Private Members

        private const byte HmisWaitingConfigStatus = 6;
        private readonly DeviceBrick _deviceBrick;

        #endregion
    }
}
