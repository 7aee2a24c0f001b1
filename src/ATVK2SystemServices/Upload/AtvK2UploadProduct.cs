using System;
using System.Collections.Generic;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ATVK2SystemServices.Properties;

namespace ATVK2SystemServices.Upload
{
    /// <summary>
    /// UploadProduct Implementation
    /// </summary>
    public class AtvK2UploadProduct : AsynchronousService
    {
        #region Fields

        /// <summary>
        /// The device brick instance
        /// </summary>
        protected IDeviceBrick deviceBrickInstance;

        private SystemDeviceBrick systemDeviceBrickInstance;

        /// <summary>
        /// The current device
        /// </summary>
        private IDeviceBrick currentDevice;

        /// <summary>
        /// The transfer succeeded
        /// </summary>
        protected bool TranferSuceeded;

        /// <summary>
        /// The upload drive service
        /// </summary>
        private const string UploadDriveServiceId = "UploadDevice";

        /// <summary>
        /// The upload system service represents the tehc id of the service
        /// </summary>
        private const string UploadSystemServiceId = "UploadSystem";

        /// <summary>
        /// The fdt tool identification
        /// </summary>
        private const string FdtToolIdentificationPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#FdtToolIdentification|ATB#Name";

        #endregion
        #region C'tor

        /// <summary>
        /// Initializes a new instance of the <see cref="AtvK2UploadProduct"/> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public AtvK2UploadProduct(IDeviceBrick serviceOwner) : base(UploadSystemServiceId, serviceOwner)
        {
            // The owner is kept twice: as the generic brick for sub-device traversal, and as a
            // SystemDeviceBrick for dialogs and extra data, which stays null when the owner is not
            // a system device.
            deviceBrickInstance = serviceOwner;
            systemDeviceBrickInstance = deviceBrickInstance as SystemDeviceBrick;
        }

        #endregion
        #region Service Methods

        /// <summary>
        /// Determines if the service can be executed or not.
        /// </summary>
        /// <param name="arguments">arguments needed to run this service</param>
        /// <returns>TRUE if the service can be executed, FALSE otherwise</returns>
        public override bool BeforeRun(params object[] arguments)
        {
            // Without a system device no warning is shown, but the upload still runs because the
            // method always returns true.
            if (systemDeviceBrickInstance != null)
            {
                // The warning is shown only when the device is not a PS3 FDT.
                if (!systemDeviceBrickInstance.IsPS3FDT())
                {
                    var fdtToolIdentificationName = systemDeviceBrickInstance.ExtraDataParametersManager.GetAttribute(FdtToolIdentificationPath);
                    // When the tool identification names a host other than "Unity", a modal dialog
                    // is used; a missing identification or a "Unity" host gets a kernel
                    // notification instead, so no dialog blocks that host.
                    if (fdtToolIdentificationName != null && !fdtToolIdentificationName.AsString().Contains("Unity"))
                    {
                        var msgConf = new RENLAVO.FM.MsgConf(RENLAVO.FM.MsgIco.Warning, RENLAVO.FM.MsgStyle.OK_ONLY, RENLAVO.FM.MsgBt.B1, Resources.Message_Title_Upload_Status);
                        var messages = new List<string>() { Resources.Message_Upload_Warning };
                        systemDeviceBrickInstance.FunctionManager.DisplayMessageDialogBox(msgConf, messages);
                    }
                    else
                    {
                        this.kernel.ServicesManager.NotifyError(ErrorLevel.INFORMATION, Resources.Message_Upload_Warning);
                    }
                }
            }
            // BeforeRun never vetoes the service; the warning is informational only.
            return true;
        }

        /// <summary>
        /// Specify actions to execute when the service has ended.
        /// </summary>
        /// <param name="interupted">define if the service was interrupted or not</param>
        /// <param name="arguments">arguments needed to run this service</param>
        /// <returns>Additional parameters can be bound if necessary to be passed to the completion event called after the run</returns>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            // Call the PostUpload on the current device
            if (this.currentDevice != null)
            {
                // The upload service is ended on the last device visited, even when the transfer
                // failed or no device offered the service.
                this.currentDevice.EndSynchronousDeviceService(UploadDriveServiceId, null);
            }
            // The success message is reported only on success; a failed transfer produces no
            // message here, only the false result.
            if (TranferSuceeded)
            {   
                if (systemDeviceBrickInstance != null)
                {
                    if (!systemDeviceBrickInstance.IsPS3FDT())
                    {
                        var fdtToolIdentificationName = systemDeviceBrickInstance.ExtraDataParametersManager.GetAttribute(FdtToolIdentificationPath);
                        // Same host split as in BeforeRun: dialog for other hosts, kernel
                        // notification for a missing identification or "Unity".
                        if (fdtToolIdentificationName != null && !fdtToolIdentificationName.AsString().Contains("Unity"))
                        {
                            var msgConf = new RENLAVO.FM.MsgConf(RENLAVO.FM.MsgIco.Error, RENLAVO.FM.MsgStyle.OK_ONLY, RENLAVO.FM.MsgBt.B1, Resources.Message_Title_Upload_Status);
                            var messages = new List<string>() { Resources.Message_Upload_Successful };
                            systemDeviceBrickInstance.FunctionManager.DisplayMessageDialogBox(msgConf, messages);

                        }
                        else
                        {
                            this.kernel.ServicesManager.NotifyError(ErrorLevel.ERROR, Resources.Message_Upload_Successful);
                        }
                    }
                }

            }
            // The completion event receives the transfer result as its single argument.
            return new object[] { TranferSuceeded };
        }

        /// <summary>
        /// Method to be overridden containing actions to execute when an asynchronous service is running.
        /// </summary>
        /// <param name="arguments">arguments needed to run this service</param>
        protected override void OnRun(params object[] arguments)
        {
            LaunchTransfer();
        }


        /// <summary>
        /// Launches the transfer as a synchronous service.
        /// </summary>
        private void LaunchTransfer()
        {
            // Reset so that an early exit or a device without the service reports failure.
            TranferSuceeded = false;
            if (deviceBrickInstance != null && deviceBrickInstance.SubDevices != null)
            {
                // Count is never negative, so this guard never returns; an empty collection simply
                // skips the loop.
                if (deviceBrickInstance.SubDevices.Count < 0)
                {
                    return;
                }
                // Only the first sub-device that both has and initialises the upload service is
                // used; the method returns right after it runs.
                foreach (var device in deviceBrickInstance.SubDevices.Values)
                {
                    // Recorded before the checks so AfterRun ends the service on this device.
                    currentDevice = device;
                    if (device.SynchronousServiceExists(UploadDriveServiceId) && device.InitSynchronousDeviceService(UploadDriveServiceId))
                    {
                        var results = (object[])device.ExecuteSynchronousDeviceService(UploadDriveServiceId);
                        // An empty or null reply stops the search and leaves the transfer marked
                        // as failed.
                        if (results == null || results.Length == 0)
                        {
                            break;
                        }
                        // The first result element must be a bool; any other type throws an
                        // invalid cast here.
                        TranferSuceeded = (bool) results[0];
                        return;
                    }
                }
            }
        }

        #endregion

    }
}
