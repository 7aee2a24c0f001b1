/*
 * Periodically reads the device clock while the device is synchronized and copies the text into
 * the DeviceDateTime parameter attribute. The constructor resolves the root device and the target
 * attribute once. Each loop step asks the root device's synchronous DeviceDateTimeDataService for
 * the time and writes only a non-empty answer. Failures inside a step are swallowed, so the loop
 * keeps running.
 */
using CommonDtmServices.Scheduler;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using CommonDtmShared.Common;
using System;

namespace CommonDtmServices.DateTime
{
    public class DeviceDateTimeMonitoringService : BaseSchedulerMonitoringService
    {
        private const string serviceId = "DeviceDateTimeMonitoringService";
        private const string DeviceDateTimeDataServiceId = "DeviceDateTimeDataService";
        private const string GetTimeActionId = "GetDeviceTime";
        private const string DeviceDateTimeAttributePath = "MDL#DeviceParameters|CFG#DeviceDateTimeConfiguration|PRM#DeviceDateTime|ATB#Value";
        private IAttribute _dateTimeValueAttribute;
        private IDeviceBrick _systemDeviceBrick;

        /// <summary>
        /// Both lookups are made only once, here. If the attribute path does not resolve, the field
        /// stays null and every step does nothing.
        /// </summary>
        public DeviceDateTimeMonitoringService(IDeviceBrick serviceOwner) : base(serviceId, serviceOwner)
        {
            _systemDeviceBrick = DeviceBrick?.GetRootDevice();
            _dateTimeValueAttribute = DeviceBrick?.ParametersManager.GetAttribute(DeviceDateTimeAttributePath);
            ChangeWaitTime(60000);
        }

        /// <summary>
        /// Skips the read entirely when the attribute is missing or IsOnline reports the device as
        /// not synchronized.
        /// </summary>
        protected override void DoOneStep()
        {
            try
            {
                if(_dateTimeValueAttribute != null && IsOnline())
                {
                    var deviceDateTime = GetDeviceDateTime();
                    if(!string.IsNullOrEmpty(deviceDateTime))
                    {
                        _dateTimeValueAttribute.ChangeFrom(this, deviceDateTime, true);
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        #region Protected Methods

        /// <summary>
        /// No setup or cleanup is needed around the loop, so both hooks just report success.
        /// </summary>
        public override bool BeforeRun(params object[] arguments)
        {
            return true;
        }

        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            return new object[] { true };
        }

        #endregion

        /// <summary>
        /// Returns an empty string when the root device is missing, the data service is not
        /// registered, or the result is null, empty or has a non-string first element. DoOneStep
        /// treats the empty string as "no value".
        /// </summary>
        private string GetDeviceDateTime()
        {
            string deviceDateTime = string.Empty;

            if (_systemDeviceBrick != null && _systemDeviceBrick.SynchronousServiceExists(DeviceDateTimeDataServiceId))
            {
                object[] param = new object[] { GetTimeActionId };

                var result =
                     _systemDeviceBrick.ExecuteSynchronousDeviceService(DeviceDateTimeDataServiceId, param);
                if (result != null && result.Length != 0 && result[0] is string dateTimeValue)
                {
                    deviceDateTime = dateTimeValue;
                }
            }
            
            return deviceDateTime;
        }
    }
}
