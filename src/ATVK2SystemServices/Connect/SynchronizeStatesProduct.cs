using ATVK2SystemServices.Properties;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using System;

namespace ATVK2SystemServices.Connect
{
    /// <summary>
    /// This service is used to launch the asynchronous service "StatesSynchro" managed by the drive.
    /// </summary>
    [DefaultService(true)]
    public class SynchronizeStatesProduct : AsynchronousServiceLoop
    {
        #region Fields

        private const string ServiceId = "StatesSynchro";
        private readonly IDeviceBrick _systemDevice;
        private IDeviceBrick _currentDevice;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SynchronizeStatesProduct" /> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public SynchronizeStatesProduct(IDeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            _systemDevice = serviceOwner;
        }

        #endregion

        /// <summary>
        /// This method initializes the service StatesSynchro on Drive IP.
        /// </summary>
        /// <param name="arguments">Incoming parameters.</param>
        /// <returns>True if the service has been initialized.</returns>
        public override bool BeforeRun(params object[] arguments)
        {
            var openOk = false;
            try
            {
                // The loop waits 100 ms between state synchronisation steps.
                ChangeWaitTime(100);

                if (_systemDevice?.SubDevices != null &&
                    _systemDevice.SubDevices.Count > 0)
                {
                    foreach (var sub in _systemDevice.SubDevices.Values)
                    {
                        _currentDevice = sub;
                        if (_currentDevice.SynchronousServiceExists(ServiceId))
                        {
                            // Call the InitSynchronousDeviceService service
                            openOk = _currentDevice.InitSynchronousDeviceService(
                                ServiceId, arguments);
                        }
                        // Only the first sub-device is used, whether or not it offers the service.
                        // Later steps and AfterRun act on it alone.
                        break;
                    }
                }
            }
            catch (Exception)
            {
                // Do nothing
            }

            return openOk;
        }

        /// <summary>
        /// Overview the close of the asynchronous service StatesSynchro on Drive IP.
        /// </summary>
        /// <param name="interrupted">False if synchronous services has been launched.</param>
        /// <param name="arguments">Incoming parameters.</param>
        /// <returns>Zero overview parameters.</returns>
        public override object[] AfterRun(bool interrupted, params object[] arguments)
        {
            // This throws if there were no sub-devices or BeforeRun failed first, because
            // _currentDevice is then null.
            _currentDevice.EndSynchronousDeviceService(ServiceId);
            return new object[] { true };
        }

        /// <summary>
        /// Overview the advancement of the service StatesSynchro on Drive IP.
        /// </summary>
        protected override void DoOneStep()
        {
            try
            {
                // No step is taken while a communication release is being prepared, and the loop
                // keeps running meanwhile.
                if (!_currentDevice.ProtocolsManager.IsPrepareToReleaseCommunicationInProgress())
                {
                    var outcome = _currentDevice.ExecuteSynchronousDeviceService(ServiceId);
                    const int outgoingArgumentsCount = 1;
                    const int soleArgumentIndex = 0;

                    if (outcome != null && outcome.Length == outgoingArgumentsCount && outcome[soleArgumentIndex] != null)
                    {
                        if (outcome[soleArgumentIndex] is bool)
                        {
                            var method = (bool)outcome[soleArgumentIndex];
                            // True means keep synchronising. A false, non-boolean, missing or
                            // wrongly sized result stops the loop.
                            if (method)
                            {
                                return;
                            }
                            Stop();
                        }
                        else
                        {
                            Stop();
                        }
                    }
                    else
                    {
                        Stop();
                    }
                }
            }
            catch (Exception)
            {
                // Do nothing.
            }
        }
    }
}
