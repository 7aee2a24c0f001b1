namespace Ats48PlusDtmServices.CompatibilityMonitoring
{
    using System.Threading;
    using RENLAVO.SysDev.Architecture;

    /// <summary>
    /// Polled from a timer thread to wait for a device state; it signals the caller's
    /// AutoResetEvent instead of returning a value, so the waiting thread is the one that blocks.
    /// </summary>
    public class AttributeStatusChecker
    {
        private readonly bool _valuerWaiting;
        private readonly string _path;
        private readonly DeviceBrick _deviceBrick;

        /// <summary>
        /// Initializes an instance of the class <see cref="AttributeStatusChecker"/>
        /// </summary>
        /// <param name="valueWaiting">The waited value.</param>
        /// <param name="attributePath">The path of the attribute.</param>
        public AttributeStatusChecker(bool valueWaiting, string attributePath, DeviceBrick device)
        {
            _path = attributePath;
            _deviceBrick = device;
            _valuerWaiting = valueWaiting;
        }

        /// <summary>
        /// Initializes an instance of the class <see cref="AttributeStatusChecker"/>
        /// </summary>
        /// <param name="deviceBrick">the deviceBrick.</param>
        public AttributeStatusChecker(DeviceBrick deviceBrick)
        {
            // Leaves the attribute path empty, so CheckStatus never signals for this instance;
            // only CheckHmisStatus is meaningful here.
            _deviceBrick = deviceBrick;
        }

        /// <summary>
        /// Method to call for timer.
        /// Check if the state attribute match the waited value and set the <see cref="AutoResetEvent"/> if the state has been reached.
        /// </summary>
        /// <param name="stateInfo"><see cref="AutoResetEvent"/> to call if the state has been reached.</param>
        public void CheckStatus(object stateInfo)
        {
            var resetEvent = stateInfo as AutoResetEvent;

            // A non-event state object or an empty path leaves the event unset, and the timer
            // keeps polling.
            if ((resetEvent != null) &&
                (!string.IsNullOrEmpty(_path)) &&
                _deviceBrick.ExtraDataParametersManager.GetAttribute(_path).AsBoolean() == _valuerWaiting)
            {
                resetEvent.Set();
            }
        }

        /// <summary>
        /// Signals once the drive's HMIS reading is anything other than 0x06, meaning the drive has
        /// left that status.
        /// </summary>
        public void CheckHmisStatus(object stateInfo)
        {
            var resetEvent = stateInfo as AutoResetEvent;

            if (resetEvent != null)
            {
                // A fresh handler is built on every tick and released below, so nothing is held
                // between timer callbacks.
                var driveStatusHandler = new Ats48PlusSystemServices.DeviceStatusHandler(_deviceBrick, _deviceBrick.ParentDevice);

                if (driveStatusHandler.ReadHmisParameter() != (ushort)0x06)
                {
                    resetEvent.Set();
                }

                driveStatusHandler.ReleaseDriveStatusHandler();
            }
        }
    }
}
