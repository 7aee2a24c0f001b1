/*
 * Waits for the device's HMIS parameter to leave the value 6, signalling through an AutoResetEvent
 * passed in as the callback state object. Both constructors keep the device brick so that each
 * check can build a fresh status handler from it and its parent system device.
 */
using System;
using System.Threading;
using CommonDtmServices.CompatibilityMonitoring;
using CommonDtmShared;
using RENLAVO.SysDev.Architecture;

namespace AtsOptimumDtmServices.CompatibilityMonitoring
{
    public class AttributeStatusChecker : DTMAttributeStatusChecker
    {
        private readonly DeviceBrick _deviceBrick;

        public AttributeStatusChecker(bool valueWaiting, string attributePath, DeviceBrick device)
            : base(valueWaiting, attributePath, device)
        {
            _deviceBrick = device;
        }

        public AttributeStatusChecker(DeviceBrick deviceBrick) : base(deviceBrick)
        {
            _deviceBrick = deviceBrick;
        }

        public override void CheckHmisStatus(object stateInfo)
        {
            try
            {
                if (stateInfo is AutoResetEvent resultEvent)
                {
                    var driveStatusHandler = new DeviceStatusHandler(_deviceBrick, (SystemDeviceBrick)_deviceBrick.ParentDevice);
                    // Any reading other than 6 sets the event, and a reading of 6 leaves it unset
                    // so the waiter keeps waiting. If the state is not an AutoResetEvent, the
                    // check does nothing. Any exception is swallowed, including one from a parent
                    // that is not a SystemDeviceBrick, and the event then stays unset.
                    if (driveStatusHandler.ReadHmisParameter() != 6)
                        resultEvent.Set();
                    driveStatusHandler.ReleaseDriveStatusHandler();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
