using System;
using ArchitectureLayer.Services;
using CommonDtmShared;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace ATVK2SystemServices.Common
{
    /// <summary>
    /// Service checking whether an operation is allowed on the device.
    /// </summary>
    public class Atvk2CheckOperationAllowed : SynchronousService
    {
        /// <summary>
        /// current DTM type
        /// </summary>
        private readonly SystemDeviceBrick _systemDeviceBrick;

        /// <summary>
        /// Device status handler.
        /// </summary>
        private readonly DeviceStatusHandler _deviceStatusHandler;

        /// <summary>
        /// Service ID.
        /// </summary>
        private const string CheckOperationAllowedServiceId = "CheckOperationAllowed";

        /// <summary>
        /// Protocol manager port.
        /// </summary>
        private IProtocolsManagerPort protocolsManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="Atvk2CheckOperationAllowed"/> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public Atvk2CheckOperationAllowed(IDeviceBrick serviceOwner)
            : base(CheckOperationAllowedServiceId, serviceOwner)
        {
            // With any other owner both handler fields stay null and every check throws, which is
            // caught and gives true.
            this._systemDeviceBrick = serviceOwner as SystemDeviceBrick;

            if (this._systemDeviceBrick != null)
            {
                this.protocolsManager = this._systemDeviceBrick.ProtocolsManager;
                this._deviceStatusHandler = new DeviceStatusHandler(serviceOwner, this._systemDeviceBrick);
            }
        }

        /// <summary>
        /// Service execution.
        /// </summary>
        /// <param name="arguments">Input arguments string.</param>
        /// <returns> returns bool.</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            object[] returnObj = new object[] { true };

            // Indexed before the try, so null or empty arguments throw out of the service.
            string valueString = arguments[0] as string;
            bool result = true;
            try
            {
                if (!string.IsNullOrEmpty(valueString))
                {
                    // The requested operation is recorded before its check runs, even if it is
                    // then refused.
                    this.UpdateCurrentOperationAttribute(valueString);

                    // Operations other than these three are allowed.
                    switch (valueString)
                    {
                        case "Download":
                            result = this.CanDownloadAllowed();
                            break;
                        case "Upload":
                        case "Connect":
                            result = this.CanUploadConnectAllowed(valueString);
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }

            returnObj[0] = result;
            return returnObj;
        }

        /// <summary>
        /// Updates the current operation attribute.
        /// </summary>
        /// <param name="valueString">The value string.</param>
        private void UpdateCurrentOperationAttribute(string valueString)
        {
            IAttribute currentDtmOperation = this._systemDeviceBrick?.ExtraDataParametersManager?.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentDtmOperation") as IAttribute;
            if (currentDtmOperation != null)
            {
                currentDtmOperation.ChangeFrom(this, valueString, true);
            }
        }

        /// <summary>
        /// Check to see if upload or connect is allowed.
        /// </summary>
        /// <returns>Bool depening upon the status</returns>
        private bool CanUploadConnectAllowed(string currentOperation)
        {
            bool result = false;

            // check if we can read the status
            if (!this._deviceStatusHandler.CanReadDriveStatus())
            {
                this.kernel.ServicesManager.NotifyError(ErrorLevel.Warning, Properties.Resources.ErrorReadingDriveStatus);
                result = false;
            }
            else
            {
                // Allowed only when both fault checks return true.
                result = this._deviceStatusHandler.IsDriveInConfigurationFault(currentOperation) &&
                    this._deviceStatusHandler.IsDeviceInCff2Fault();
            }

            return result;
        }

        /// <summary>
        /// Check to see if download is allowed.
        /// </summary>
        /// <returns>Bool depening upon the status</returns>
        private bool CanDownloadAllowed()
        {
            bool result = false;
            if (this.kernel != null)
            {
                // A second session is refused before the drive status is read.
                if (this._deviceStatusHandler.IsSecondSession())
                {
                    this.kernel.ServicesManager.NotifyError(
                    ErrorLevel.Warning,
                    Properties.Resources.SecondSessionDownloadDeniedMessage);

                     result = false;
                }
                else if (!this._deviceStatusHandler.CanReadDriveStatus())
                {
                    // check if we can read the status
                    this.kernel.ServicesManager.NotifyError(ErrorLevel.Warning, Properties.Resources.ErrorReadingDriveStatus);
                    result = false;
                }
                else
                {
                    // A drive running or injecting current is refused even after the fault check
                    // passes.
                    result = this._deviceStatusHandler.IsDriveInConfigurationFault("Download");

                    if (result)
                    {
                        {
                            if (this._deviceStatusHandler.IsMotorRunning() || this._deviceStatusHandler.IsCurrentInjected())
                            {
                                // The warning is skipped while the protocol is in timeout, but the
                                // download is still refused.
                                if (this._deviceStatusHandler != null && !this.protocolsManager.IsInTimeout())
                                {

                                    this.kernel.ServicesManager.NotifyError(ErrorLevel.Warning, Properties.Resources.ErrorDownLoadAbortedMotorRunning);
                                }

                                result = false;
                            }
                        }
                    }
                }
            }

            return result;
        }
    }
}
