/*
 * Runs a download across the sub devices of a system device by calling each one's synchronous
 * DownloadDevice service, then reports the combined outcome. BeforeRun may ask the user to confirm
 * through an OK/Cancel warning. OnRun does the transfer through LaunchTransfer. AfterRun ends
 * every sub device service that was initialised and reports success. LaunchTransfer fills
 * _initialisedDevices and _transferSucceeded and AfterRun reads them, so AfterRun must follow
 * OnRun on the same instance.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using CommonDtmShared.Services;
using CommonParameterTemplates;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;

namespace ATVK2SystemServices.Download
{
    [DefaultService(true)]
    public class Atvk2DownloadProduct : AsynchronousService
    {
        /// <summary>
        /// Set only by LaunchTransfer and OnRun, and returned by AfterRun as its single result
        /// element.
        /// </summary>
        private bool _transferSucceeded;

        /// <summary>
        /// Holds the sub devices whose DownloadDevice service was initialised in the current run;
        /// AfterRun ends each one and then empties the list.
        /// </summary>
        private readonly List<IDeviceBrick> _initialisedDevices = new List<IDeviceBrick>();

        private readonly IDeviceBrick _systemDevice;

        /// <summary>
        /// Set in BeforeRun by casting the owner. It stays null when the owner is not a
        /// SystemDeviceBrick, and then every dialog and notification is skipped.
        /// </summary>
        private SystemDeviceBrick _systemDeviceBrick;

        const string DownloadSystemServiceId = "DownloadSystem";

        const string DownloadDeviceServiceId = "DownloadDevice";

        /// <summary>
        /// The string value of this attribute decides between a modal dialog and a kernel
        /// notification. A missing attribute, or a value containing "Unity", leads to the
        /// notification.
        /// </summary>
        const string FdtToolIdentificationPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#FdtToolIdentification|ATB#Name";
        /// <summary>
        /// When this attribute reads true, BeforeRun shows the offline build warning instead of the
        /// plain download warning.
        /// </summary>
        private const string ProcessParameterModifiedAttributePath =
            "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ProcessParameterModified";
        private int minimumSubDevicesCount;

        public Atvk2DownloadProduct(IDeviceBrick serviceOwner)
            : base(DownloadSystemServiceId, serviceOwner)
        {
            _systemDevice = serviceOwner;
        }

        /// <summary>
        /// Returns true unless something throws or the user answers the warning dialog with
        /// Cancel, which stops the download before it starts.
        /// </summary>
        public override bool BeforeRun(params object[] arguments)
        {
            var result = false;
            try
            {
                _systemDeviceBrick = _systemDevice as SystemDeviceBrick;

                if (_systemDeviceBrick != null && !_systemDeviceBrick.IsPS3FDT())
                {
                    var attribute = _systemDeviceBrick.ExtraDataParametersManager.GetAttribute(ProcessParameterModifiedAttributePath);
                    var message = attribute != null && attribute.AsBoolean() ? Properties.Resources.Message_Download_Warning_Offline_Build : Properties.Resources.Message_Download_Warning;

                    var fdtTollIdenTAttribute = _systemDeviceBrick.ExtraDataParametersManager.GetAttribute(FdtToolIdentificationPath);
                    if (fdtTollIdenTAttribute != null && !fdtTollIdenTAttribute.AsString().Contains("Unity"))
                    {
                        var messageConfigurations =
                        new MsgConf(MsgIco.icWarning, MsgStyle.OkCancelStyle, MsgBt.btOKCancel,
                            Properties.Resources.Message_Title_Download_Status);

                        var messages = new List<string> { message };
                        // A Cancel answer makes BeforeRun return false; any other answer falls
                        // through to true.
                        if (_systemDeviceBrick.FunctionManager.DisplayMessageDialogBox(messageConfigurations, messages) == MsgBt.Cancel)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        kernel?.ServicesManager?.NotifyError(ErrorLevel.warning, message);
                    }

                }

                result = true;
            }
            catch (Exception)
            {
            }
            return result;
        }

        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            object[] result = null;

            try
            {
                // Every sub device whose service was initialised has that service ended here.
                foreach (var device in _initialisedDevices)
                {
                    device.EndSynchronousDeviceService(DownloadDeviceServiceId);
                }
                _initialisedDevices.Clear();

                // The success message needs a successful transfer and IsPS3FDT() being false. It
                // uses the same dialog-or-notification choice as BeforeRun.
                if (_transferSucceeded && _systemDeviceBrick != null && !_systemDeviceBrick.IsPS3FDT())
                {
                    var fdtTollIdenTAttribute = _systemDeviceBrick.ExtraDataParametersManager.GetAttribute(FdtToolIdentificationPath);
                    if (fdtTollIdenTAttribute != null && !fdtTollIdenTAttribute.AsString().Contains("Unity"))
                    {
                        var messageConfigurations =
                       new MsgConf(MsgIco.icInformation, MsgStyle.OkCancelStyle, MsgBt.btOKCancel,
                           Properties.Resources.Message_Title_Download_Status);
                        var messages = new List<string> { Properties.Resources.Message_Download_Successful };
                        _systemDeviceBrick.FunctionManager.DisplayMessageDialogBox(messageConfigurations, messages);
                    }
                    else
                    {
                        kernel?.ServicesManager?.NotifyError(ErrorLevel.info, Properties.Resources.Message_Download_Successful);
                    }
                }

                // If an exception is thrown earlier in this method, result is null instead of this
                // one-element array.
                result = new object[] { _transferSucceeded };
            }
            catch (Exception)
            {
            }

            return result;
        }

        protected override void OnRun(params object[] arguments)
        {
            try
            {
                LaunchTransfer();
            }
            catch (Exception)
            {
                // A throw during the transfer reports failure, even when some sub devices had
                // already succeeded.
                _transferSucceeded = false;
            }
        }

        private void LaunchTransfer()
        {
            _transferSucceeded = false;
            var deviceFailed = false;
            _initialisedDevices.Clear();
            // Nothing runs unless there are more sub devices than minimumSubDevicesCount;
            // otherwise _transferSucceeded stays false.
            if (_systemDevice?.SubDevices != null && _systemDevice.SubDevices.Count > minimumSubDevicesCount)
            {
                // Launch System device serives
                foreach (var subDevice in _systemDevice.SubDevices.Values)
                {
                    // Because of short-circuit evaluation, InitSynchronousDeviceService is called
                    // only when the service exists. The device is added before execution, so
                    // AfterRun still ends its service if execution throws.
                    if (subDevice.SynchronousServiceExists(DownloadDeviceServiceId)
                        && subDevice.InitSynchronousDeviceService(DownloadDeviceServiceId))
                    {
                        _initialisedDevices.Add(subDevice);
                        // Execute synchronous service
                        var results = subDevice.ExecuteSynchronousDeviceService(DownloadDeviceServiceId) as object[];
                        // A result that is null, empty, or has no bool in its first slot leaves
                        // both flags as they are. If no device returns a bool, the run ends with
                        // _transferSucceeded false.
                        if (results != null && results.Length > 0)
                        {
                            if (results[0] is bool)
                            {
                                var transferSucceeded = (bool)results[0];
                                // Once any device returns false, the flag stays false for the
                                // rest of the run.
                                deviceFailed |= !transferSucceeded;
                                // For sub devices returning true, false, true, the flag reads
                                // true, then false, then false.
                                _transferSucceeded = !deviceFailed;
                            }
                        }
                    }
                }
            }
        }
    }
}
