/*
 * Runs a download across the owner device's sub-devices as an asynchronous service, with user
 * messages before and after. BeforeRun resolves the owner as a SystemDeviceBrick and shows a
 * warning. OnRun calls LaunchTransfer, which initialises and executes the DownloadDevice service
 * on each sub-device. AfterRun ends those services and reports success. The fields
 * _systemDeviceBrick, _initialisedDevices and _transferSucceeded carry state across the three
 * calls, so AfterRun shows its success message only if BeforeRun set _systemDeviceBrick first.
 * Messages go to a dialog box unless the FDT tool name attribute is missing or contains "Unity";
 * in that case they go to the kernel's notification service.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;
using AtsBasicSystemServices.Properties;

namespace AtsBasicSystemServices.Download
{
    [DefaultService(true)]
    public class AtsBasicDownloadProduct : AsynchronousService
    {
        /// <summary>
        /// Written only by LaunchTransfer and read by AfterRun; it stays false when no sub-device
        /// returns a result.
        /// </summary>
        bool _transferSucceeded;
        /// <summary>
        /// Holds the sub-devices whose DownloadDevice service was initialised, so AfterRun ends
        /// exactly those and no others.
        /// </summary>
        readonly List<IDeviceBrick> _initialisedDevices = new List<IDeviceBrick>();
        readonly IDeviceBrick _systemDevice;
        SystemDeviceBrick _systemDeviceBrick;
        private const string Unity = "Unity";
        private const string DownloadSystemServiceId = "DownloadSystem";
        private const string DownloadDeviceServiceId = "DownloadDevice";
        private const string FdtToolIdentificationPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#FdtToolIdentification|ATB#Name";

        private const string ProcessParameterModifiedAttributePath =
            "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ProcessParameterModified";
        public AtsBasicDownloadProduct(IDeviceBrick serviceOwner) : base("DownloadSystem", serviceOwner)
        {
            _systemDevice = serviceOwner;
        }

        public override bool BeforeRun(params object[] arguments)
        {
            var result = false;
            try
            {
                // Set here rather than in the constructor, and AfterRun relies on it; an owner
                // that is not a SystemDeviceBrick gets no messages at all.
                _systemDeviceBrick = _systemDevice as SystemDeviceBrick;
                if (_systemDeviceBrick != null && !_systemDeviceBrick.IsPS3FDT())
                {
                    var processModifiedAttrib =
                        _systemDeviceBrick.ExtraDataParametersManager.GetAttribute(ProcessParameterModifiedAttributePath);
                    // The offline-build wording is chosen only when the ProcessParameterModified
                    // attribute exists and reads true; a missing attribute gives the plain
                    // warning.
                    var warningMessage = processModifiedAttrib != null && processModifiedAttrib.AsBoolean() ?
                        Resource.Message_Download_Warning_Offline_Build : Resource.Message_Download_Warning;
                    var fdtIdattribute =_systemDeviceBrick.ExtraDataParametersManager.GetAttribute(FdtToolIdentificationPath);
                    // A dialog is shown only when the tool name attribute exists and lacks
                    // "Unity"; a missing attribute falls to the notification branch.
                    if (fdtIdattribute != null && !fdtIdattribute.AsString().Contains(Unity))
                    {
                        var msgInfo = new MsgConf(MsgIco.MSG_IN, MsgStyle.MSGSTL_DIAG, MsgBt.MSGBT_OK,
                            Resource.Message_Title_Download_Status);
                        var message = new List<string> { warningMessage };
                        _systemDeviceBrick.FunctionManager.DisplayMessageDialogBox(msgInfo, message);
                    }
                    else
                    {
                        kernel?.ServicesManager?.NotifyError(ErrorLevel.INFO, warningMessage);
                    }
                }
                // Also reached when the brick is null or IsPS3FDT is true, so BeforeRun returns
                // false only when an exception was thrown above.
                result = true;
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Closes the device services left open by the transfer and reports success to the
        /// user. Always returns an array whose first element is the success flag, or an empty array
        /// if an exception occurred.
        /// </summary>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            var result = new object[] { };
            try
            {
                // Every sub-device initialised in the loop is ended here.
                foreach (var device in _initialisedDevices)
                    device.EndSynchronousDeviceService(DownloadDeviceServiceId, null);
                // Clearing stops a later AfterRun from ending the same services a second time.
                _initialisedDevices.Clear();
                if (_transferSucceeded && _systemDeviceBrick != null && !_systemDeviceBrick.IsPS3FDT())
                {
                    var fdtIdattribute =
                        _systemDeviceBrick.ExtraDataParametersManager.GetAttribute(FdtToolIdentificationPath);
                    if (fdtIdattribute != null && !fdtIdattribute.AsString().Contains(Unity))
                    {
                        var msgInfo = new MsgConf(MsgIco.MSG_OK, MsgStyle.MSGSTL_DIAG, MsgBt.MSGBT_OK,
                            Resource.Message_Title_Download_Status);
                        var message = new List<string> { Resource.Message_Download_Successful };
                        _systemDeviceBrick.FunctionManager.DisplayMessageDialogBox(msgInfo, message);
                    }
                    else
                    {
                        kernel?.ServicesManager?.NotifyError(ErrorLevel.VALID, Resource.Message_Download_Successful);
                    }
                }
                // Reached only when nothing above threw; otherwise the caller gets the empty
                // array.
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
                // An exception here is discarded, but devices already added to _initialisedDevices
                // are still ended by AfterRun.
                LaunchTransfer();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs the DownloadDevice service on each sub-device in turn. The overall outcome is a
        /// success only if every device that returned a result succeeded.
        /// </summary>
        void LaunchTransfer()
        {
            // Reset at the start of each run so a previous run's outcome cannot carry into this
            // one.
            _transferSucceeded = false;
            _initialisedDevices.Clear();
            // Separates the first device result, which sets the outcome on its own, from later
            // results, which can only keep or clear it.
            var resultSeen = false;
            if (_systemDevice?.SubDevices != null && _systemDevice.SubDevices.Count > 0)
            {
                foreach (IDeviceBrick currentDevice in _systemDevice.SubDevices.Values)
                {
                    if (currentDevice.SynchronousServiceExists(DownloadDeviceServiceId) &&
                        currentDevice.InitSynchronousDeviceService(DownloadDeviceServiceId, null))
                    {
                        // Added before the service executes, so AfterRun still ends this device if
                        // execution throws.
                        _initialisedDevices.Add(currentDevice);
                        var transferresult =
                            currentDevice.ExecuteSynchronousDeviceService(DownloadDeviceServiceId, null) as object[];
                        // Null or empty results are ignored and do not affect the outcome, just
                        // like devices that lack the service or fail to initialise.
                        if (transferresult != null && transferresult.Length > 0)
                        {
                            // Example with results true, false, true: the first gives true; the
                            // second gives (false || true) && false, which is false; the third
                            // gives (false || false) && true, which stays false.
                            _transferSucceeded = (!resultSeen || _transferSucceeded) &&
                                Convert.ToBoolean(transferresult[0]);
                            resultSeen = true;
                        }
                    }
                }
            }
        }
    }
}
