/*
 * Runs a configuration refresh as an asynchronous service by fanning out to every sub-device that
 * offers the device-level refresh service. BeforeRun initializes that service on each sub-device
 * and shows a refresh warning. OnRun executes the service and records the transfer outcome, and
 * AfterRun ends it and returns that outcome. The flag _tranferSuceeded is the state shared across
 * the three phases; it is reset in BeforeRun, so BeforeRun must come before OnRun for AfterRun to
 * report this run. Exceptions in every phase are swallowed.
 */
using ArchitectureLayer.Services;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using System;
using System.Collections.Generic;

namespace AtsBasicSystemServices.Connect
{
    /// <summary>
    /// RefreshConfigurationProduct Service
    /// </summary>
    public class RefreshConfigurationProduct : AsynchronousService
    {
        /// <summary>
        /// Refresh Configuration ServiceId
        /// </summary>
        private const string RefreshConfigurationServiceId = "RefreshConfigurationSystem";

        /// <summary>
        /// Refresh Configuration ServiceId
        /// </summary>
        private const string SubRefreshConfigurationServiceId = "RefreshConfigurationDevice";

        /// <summary>
        /// System device.
        /// </summary>
        private readonly IDeviceBrick _systemDevice;

        /// <summary>
        /// Sub-device currently being processed. Each phase reassigns it in its loop, and it is
        /// never cleared afterwards.
        /// </summary>
        private IDeviceBrick _currentDevice;
        /// <summary>
        /// Set in BeforeRun. DisplayMessageBox reads it and does nothing while it is null.
        /// </summary>
        private SystemDeviceBrick _systemDeviceBrick;

        /// <summary>
        /// Transfer result.
        /// </summary>
        private bool _tranferSuceeded;

        /// <summary>
        /// Initializes a new instance of RefreshConfigurationProduct class.
        /// </summary>
        /// <param name="serviceOwner">Devive that runs the service.</param>
        public RefreshConfigurationProduct(IDeviceBrick serviceOwner) : base(RefreshConfigurationServiceId, serviceOwner)
        {
            _systemDevice = serviceOwner;
        }

        /// <summary>
        /// This operation is processed before service is run.
        /// </summary>
        /// <param name="arguments">List of arguments.[In].Nothing is used.</param>
        /// <returns>True : Operation is successful.False : Operation is failled.</returns>
        public override bool BeforeRun(params object[] arguments)
        {
            // Ends up holding the init result of the last sub-device that offers the service, so
            // earlier results are overwritten; stays false if no sub-device offers it.
            bool result = false;

            try
            {
                // Reset so that a previous run's success is not reported by AfterRun.
                _tranferSuceeded = false;

                if (_systemDevice.SubDevices != null && _systemDevice.SubDevices.Count > 0)
                {
                    foreach (IDeviceBrick subDevice in _systemDevice.SubDevices.Values)
                    {
                        _currentDevice = subDevice;
                        if (_currentDevice.SynchronousServiceExists(SubRefreshConfigurationServiceId))
                        {
                            result = _currentDevice.InitSynchronousDeviceService(SubRefreshConfigurationServiceId);
                        }
                    }
                }

                // Must be assigned before DisplayMessageBox, which reads this field.
                _systemDeviceBrick = _systemDevice as SystemDeviceBrick;

                // The warning is shown even when no sub-device was initialized.
                DisplayMessageBox();
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// This operation is processed after service is run.
        /// </summary>
        /// <param name="interupted">True : ervice is interrupted. False, operation is successful.</param>
        /// <param name="arguments">List of arguments.[Out].First argument is transfer successful.</param>
        /// <returns>List of arguments.[Out].First argument is transfer successful.</returns>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            // Captured before the sub-device services are ended, so it carries OnRun's outcome.
            object[] result = new object[] { _tranferSuceeded };
            try
            {
                if (_systemDevice.SubDevices != null && _systemDevice.SubDevices.Count > 0)
                {
                    foreach (IDeviceBrick subDevice in _systemDevice.SubDevices.Values)
                    {
                        _currentDevice = subDevice;
                        if (_currentDevice.SynchronousServiceExists(SubRefreshConfigurationServiceId))
                        {
                            _currentDevice.EndSynchronousDeviceService(SubRefreshConfigurationServiceId);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// This method is called to perform Refresh configuration
        /// </summary>
        /// <param name="arguments">List of arguments</param>
        protected override void OnRun(params object[] arguments)
        {
            try
            {

                const int firstArgument = 0;
                if (_systemDevice.SubDevices != null && _systemDevice.SubDevices.Count >= 0)
                {
                    foreach (IDeviceBrick subDevice in _systemDevice.SubDevices.Values)
                    {
                        _currentDevice = subDevice;
                        if (_currentDevice.SynchronousServiceExists(SubRefreshConfigurationServiceId))
                        {
                            // A result that is not an object array becomes null through the
                            // as-cast and leaves the flag untouched. With two sub-devices
                            // returning true and then false, the flag ends as false, because the
                            // last one wins.
                            object[] result = _currentDevice.ExecuteSynchronousDeviceService(SubRefreshConfigurationServiceId, arguments) as object[];
                            if (result != null && result.Length > 0)
                            {
                                // Convert.ToBoolean turns a nonzero number into true. A string
                                // other than "True" or "False" throws, and the swallowed exception
                                // keeps the previous flag value.
                                _tranferSuceeded = Convert.ToBoolean(result[firstArgument]);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Acts only outside a PS3 FDT. It reads the FDT tool name from the extra-data parameters.
        /// If that name lacks "Unity", a modal warning dialog is shown. Otherwise, including when
        /// the attribute is missing, the same warning is sent through the services manager's error
        /// notification.
        /// </summary>
        private void DisplayMessageBox()
        {
            if (_systemDeviceBrick != null)
            {
                if(!_systemDeviceBrick.IsPS3FDT())
                {
                    string idParam = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#FdtToolIdentification|ATB#Name";
                    var sc = _systemDeviceBrick.ExtraDataParametersManager.GetAttribute(idParam) as IAttribute;
                    if (sc != null && !sc.AsString().Contains("Unity"))
                    {
                        MsgConf msg = new MsgConf(MsgIco.Warning, RENLAVO.FM.MsgStyle.OkOnly, MsgBt.Ok, AtsBasicSystemServices.Properties.Resource.Message_Title_Refresh_Status);
                        List<string> listdetail = new List<string> { AtsBasicSystemServices.Properties.Resource.Message_Refresh_Warning };
                        _systemDeviceBrick.FunctionManager.DisplayMessageDialogBox(msg, listdetail);
                    }
                    else
                    {
                        kernel.ServicesManager.NotifyError(ArchitectureLayer.Services.ErrorLevel.Warning, AtsBasicSystemServices.Properties.Resource.Message_Refresh_Warning);
                    }
                }
            }
        }
    }
}
