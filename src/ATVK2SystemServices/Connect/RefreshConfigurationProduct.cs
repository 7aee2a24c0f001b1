/*
 * Refreshes a device's configuration through its sub-devices as the asynchronous service
 * "RefreshConfigurationSystem". BeforeRun initialises the synchronous "RefreshConfigurationDevice"
 * service on each sub-device that offers it, then warns the user with either a dialog or a kernel
 * warning. OnRun executes that service on each such sub-device and stores the returned success
 * flag in _transferSucceeded. AfterRun ends the service on each sub-device and returns the flag as
 * its single result. BeforeRun resets the flag first, so a result from an earlier run does not
 * carry into the next one.
 */
using ATVK2SystemServices.Properties;
using ArchitectureLayer.Services;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;
using System;
using System.Collections.Generic;

namespace ATVK2SystemServices.Connect
{
    /// <summary>
    /// This service is used to launch the asynchronous service "RefreshConfigurationDevice" managed by the physical devices.
    /// </summary>
    public class RefreshConfigurationProduct : AsynchronousService
    {
        #region Fields

        private const String RefreshConfigurationServiceId = "RefreshConfigurationSystem";
        private const String RefreshConfigurationDeviceServiceId = "RefreshConfigurationDevice";
        private readonly IDeviceBrick _systemDevice;
        /// <summary>
        /// Each loop sets this to every sub-device in turn, so afterwards it holds the last
        /// sub-device visited, whether or not that one offers the device service.
        /// </summary>
        private IDeviceBrick _currentDevice;
        /// <summary>
        /// Assigned in BeforeRun. It stays null when the owner is not a SystemDeviceBrick, and then
        /// DisplayMessageBox shows nothing.
        /// </summary>
        private SystemDeviceBrick _systemDeviceBrick;
        private bool _transferSucceeded;
        private const byte CountZero = 0;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RefreshConfigurationProduct" /> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public RefreshConfigurationProduct(IDeviceBrick serviceOwner)
            : base(RefreshConfigurationServiceId, serviceOwner)
        {
            _systemDevice = serviceOwner;
        }

        #endregion

        /// <summary>
        /// This method initializes the service RefreshConfigurationDevice on the sub devices.
        /// </summary>
        /// <param name="arguments">Incoming parameters.</param>
        /// <returns>True if the service has been initialized.</returns>
        public override bool BeforeRun(params object[] arguments)
        {
            // Each init call overwrites this flag, so with several sub-devices only the last one
            // offering the service decides the result. It stays false when none offers it or when
            // an exception is caught.
            var openOk = false;
            try
            {
                // Cleared before any sub-device runs, so AfterRun reports false unless OnRun later
                // records a true value.
                _transferSucceeded = false;

                // _systemDevice is not null-checked here; a null owner throws at this point, and
                // the catch makes BeforeRun return false.
                if (_systemDevice.SubDevices != null && _systemDevice.SubDevices.Count > CountZero)
                {
                    foreach (var sub in _systemDevice.SubDevices.Values)
                    {
                        _currentDevice = sub;

                        if (_currentDevice.SynchronousServiceExists(RefreshConfigurationDeviceServiceId))
                        {
                            // Call the InitSynchronousDeviceService service
                            openOk = _currentDevice.InitSynchronousDeviceService(RefreshConfigurationDeviceServiceId,
                                new object[] { });
                        }
                    }
                }

                // The cast and the warning come after the sub-device loop, so the warning appears
                // even when no sub-device offers the service. Both are skipped if the loop throws.
                _systemDeviceBrick = _systemDevice as SystemDeviceBrick;

                DisplayMessageBox();
            }
            catch (Exception)
            {
                // Do nothing
            }

            return openOk;
        }

        /// <summary>
        /// Overview the close of the asynchronous service RefreshConfigurationSystem on Drive IP.
        /// </summary>
        /// <param name="interupted">False if synchronous services has been launched.</param>
        /// <param name="arguments">Incoming parameters.</param>
        /// <returns>Zero overview parameters.</returns>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            // The flag is read before the sub-device services are ended, so the result is the
            // value OnRun left, or false after a reset with no successful execution.
            var returnValue = new object[] { _transferSucceeded };
            try
            {
                if (_systemDevice.SubDevices != null && _systemDevice.SubDevices.Count > CountZero)
                {
                    foreach (var sub in _systemDevice.SubDevices.Values)
                    {
                        _currentDevice = sub;

                        if (_currentDevice.SynchronousServiceExists(RefreshConfigurationDeviceServiceId))
                        {
                            // Call the service
                            _currentDevice.EndSynchronousDeviceService(RefreshConfigurationDeviceServiceId);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Do nothing.
            }

            return returnValue;
        }

        /// <summary>
        /// Overview the advancement of the asynchronous service RefreshConfigurationSystem on Drive IP.
        /// </summary>
        /// <param name="arguments">Incoming parameters.</param>
        protected override void OnRun(params object[] arguments)
        {
            try
            {
                const int successIndex = 0;

                // This test also accepts an empty collection; the foreach then runs zero times and
                // the flag keeps its value.
                if (_systemDevice.SubDevices != null && _systemDevice.SubDevices.Count >= CountZero)
                {
                    foreach (var sub in _systemDevice.SubDevices.Values)
                    {
                        _currentDevice = sub;

                        if (_currentDevice.SynchronousServiceExists(RefreshConfigurationDeviceServiceId))
                        {
                            // Call the service
                            var listReturned =
                                _currentDevice.ExecuteSynchronousDeviceService(RefreshConfigurationDeviceServiceId, arguments) as object[];

                            // Only the first element is used. A null first element converts to
                            // false, and a value Convert.ToBoolean cannot convert throws, leaving
                            // the flag unchanged.
                            if (listReturned != null && listReturned.Length > 0)
                            {
                                // With several sub-devices, each execution overwrites the flag, so
                                // the last sub-device executed decides what AfterRun returns.
                                _transferSucceeded = Convert.ToBoolean(listReturned[successIndex]);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Do nothing
            }
        }
        
        /// <summary>
        /// Warns only when the owner is a SystemDeviceBrick and IsPS3FDT() returns false. When the
        /// tool-identification attribute exists and lacks the fixed marker text, an OK/Cancel
        /// warning dialog is shown; otherwise the same text is sent as a kernel warning.
        /// </summary>
        private void DisplayMessageBox()
        {
            if (_systemDeviceBrick != null && !_systemDeviceBrick.IsPS3FDT())
            {
                var drivePathStatus = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#FdtToolIdentification|ATB#Name";
                var driveFdtSoftwareAttribute = _systemDeviceBrick.ExtraDataParametersManager.GetAttribute(drivePathStatus);
                if (driveFdtSoftwareAttribute != null && !driveFdtSoftwareAttribute.AsString().Contains("Unity"))
                {
                    var config = new MsgConf(MsgIco.WARNING, MsgStyle.PLAIN, MsgBt.OKCANCEL, Resources.Message_Title_Refresh_Status);

                    var messages = new List<string>
                    {
                        Resources.Message_Refresh_Warning
                    };

                    _systemDeviceBrick.FunctionManager.DisplayMessageDialogBox(config, messages);
                }
                else
                {
                    // Reached when the attribute is missing or contains the marker text. The
                    // warning text goes through the services manager at WARNING level instead of a
                    // dialog.
                    Kernel.ServicesManager.NotifyError(ErrorLevel.WARNING, Resources.Message_Refresh_Warning);
                }
            }

        }
    }
}
