using ATVK2SystemServices.Properties;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using System;

namespace ATVK2SystemServices.Connect
{
    /// <summary>
    /// This service is used to launch the asynchronous service "MonitoringDriveService" managed by the physical device.
    /// </summary>
    public class MonitorParametersProduct : AsynchronousServiceLoop
    {
        #region Fields

        private const string ServiceId = "Monitoring";
        private const string DriveServiceId = "MonitoringDriveService";
        private const byte CountZero = 0;
        private readonly IDeviceBrick _systemDevice;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitorParametersProduct" /> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public MonitorParametersProduct(IDeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            _systemDevice = serviceOwner;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Init all stuff
        /// </summary>
        /// <param name="arguments">Incoming parameters.</param>
        /// <returns>False if Synchronous services cannot be launched. True in other case.</returns>
        public override bool BeforeRun(params object[] arguments)
        {
            var openOk = false;
            try
            {
                // The loop waits 1000 ms between monitoring steps.
                ChangeWaitTime(1000);

                if (_systemDevice?.SubDevices != null &&
                    _systemDevice.SubDevices.Count > CountZero)
                {
                    foreach (var sub in _systemDevice.SubDevices.Values)
                    {
                        // Call the service
                        if (sub.SynchronousServiceExists(DriveServiceId))
                        {
                            // Only the last sub-device that offers the service decides the return
                            // value. An earlier failed init is overwritten by a later success.
                            openOk = sub.InitSynchronousDeviceService(DriveServiceId, arguments);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Do nothing
            }

            // This stays false when there are no sub-devices, none offer "MonitoringDriveService",
            // or an exception is thrown.
            return openOk;
        }

        /// <summary>
        /// End all stuff.
        /// </summary>
        /// <param name="interupted">False if synchronous services has been launched.</param>
        /// <param name="arguments">Incoming parameters.</param>
        /// <returns>Zero overview parameters.</returns>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            try
            {
                if (_systemDevice?.SubDevices != null &&
                    _systemDevice.SubDevices.Count > CountZero)
                {
                    foreach (var sub in _systemDevice.SubDevices.Values)
                    {
                        // Call the service
                        if (sub.SynchronousServiceExists(DriveServiceId))
                        {
                            sub.EndSynchronousDeviceService(DriveServiceId, arguments);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Do nothing.
            }

            return new object[] { };
        }

        /// <summary>
        /// Do all stuff for each step.
        /// </summary>
        protected override void DoOneStep()
        {
            try
            {
                //Continue to run till protocol exception time elapsed.
                if (_systemDevice?.SubDevices != null &&
                    _systemDevice.SubDevices.Count > CountZero &&
                    !_systemDevice.ProtocolsManager.IsInTimeout() &&
                    !_systemDevice.ProtocolsManager.IsPrepareToReleaseCommunicationInProgress())
                {
                    foreach (var sub in _systemDevice.SubDevices.Values)
                    {
                        // Call the service
                        if (sub.SynchronousServiceExists(DriveServiceId) &&
                            !_systemDevice.ProtocolsManager.IsPrepareToReleaseCommunicationInProgress())
                        {
                            var outcome = sub.ExecuteSynchronousDeviceService(DriveServiceId);
                            const int outgoingArgumentsCount = 1;
                            const int soleArgumentIndex = 0;

                            // Only a single non-null boolean result is acted on. Any other shape
                            // of result is ignored and monitoring continues.
                            if (outcome != null && outcome.Length == outgoingArgumentsCount && outcome[soleArgumentIndex] != null)
                            {
                                if (outcome[soleArgumentIndex] is bool)
                                {
                                    var stepOk = (bool)outcome[soleArgumentIndex];

                                    if (!stepOk)
                                    {
                                        // A false result from any sub-device stops the whole
                                        // monitoring loop.
                                        Stop();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Do nothing.
            }
        }

        #endregion
    }
}
