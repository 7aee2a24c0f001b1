/*
 * Decides whether a Download, Upload or Connect operation may start, as a synchronous service. The
 * first argument names the operation. That name is written into the CurrentDtmOperation attribute
 * and then checked against drive status from a lazily created DeviceStatusHandler. Failed checks
 * report blocking errors through the kernel's services manager, and the reply is a one-element
 * array holding the verdict.
 */
using ArchitectureLayer.Services;
using CommonDtmShared.Common;
using System;
using RENLAVO.SysDev.Architecture;
using RENLAVO.ProtMgr.Architecture;

namespace AtsBasicSystemServices.Common
{
    public class CheckOperationAllowed : SynchronousService
    {

        private const string ServiceId = "CheckOperationAllowed";
        private readonly SystemDeviceBrick systemDeviceBrick;
        private readonly IDeviceBrick deviceBrickInstance;
        /// <summary>
        /// Taken from the SystemDeviceBrick in the constructor; null when the owner is not one,
        /// which suppresses the motor-running message in CanDownloadAllowed.
        /// </summary>
        private readonly IProtocolsManagerPort protocolsManager;
        private CommonDtmShared.DeviceStatusHandler _deviceStatusHandler;

#pragma warning disable CS0108
        public CheckOperationAllowed(IDeviceBrick serviceOwner)
            : base(ServiceId, (IServiceOwner)serviceOwner)
#pragma warning restore CS0108
        {
            deviceBrickInstance = serviceOwner as IDeviceBrick;
            systemDeviceBrick = serviceOwner as SystemDeviceBrick;
            if (systemDeviceBrick != null)
            {
                protocolsManager = systemDeviceBrick.ProtocolsManager;
            }
        }
        /// <summary>
        /// Operation names other than Download, Upload and Connect, and an empty name, return true.
        /// Exceptions are swallowed, and the reply then carries the value retValue held at that
        /// point, initially true.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            object[] returnValue = new object[] { true };

            var currentOperation = (string)arguments[0];
            bool retValue = true;

            try
            {
                if (!string.IsNullOrEmpty(currentOperation))
                {
                    // The attribute is updated before any check, and its success result is not
                    // used.
                    UpdateCurrentOperationAttribute(currentOperation);
                    switch (currentOperation)
                    {
                        case "Download":
                            retValue = CanDownloadAllowed();
                            break;
                        case "Upload":
                        case "Connect":
                            retValue = CanUploadConnectAllowed(currentOperation);
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
            returnValue[0] = retValue;

            return returnValue;
        }

        public override void EndExecute()
        {
            base.EndExecute();
        }

        private bool UpdateCurrentOperationAttribute(string valueString)
        {
            var currentOperationAtt = systemDeviceBrick
                                        ?.ExtraDataParametersManager
                                            ?.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentDtmOperation") as ParametersManager.Valorizations.Attributes.IAttribute;

            // False when the attribute cannot be found or the change is refused.
            return currentOperationAtt != null && currentOperationAtt.ChangeFrom(this, valueString, true);
        }

        /// <summary>
        /// Allowed only when the drive status can be read and IsDriveInConfigurationFault accepts
        /// the operation name. An unreadable status also raises a blocking error.
        /// </summary>
        private bool CanUploadConnectAllowed(string currentOperation)
        {
            bool retValue = (DeviceStatusHandler != null && DeviceStatusHandler.CanReadDriveStatus());
            if (!retValue)
            {
                kernel?.ServicesManager?.NotifyError(ErrorLevel.Blocking, Properties.Resource.ErrorReadingDriveStatus);
            }

            return (retValue && DeviceStatusHandler.IsDriveInConfigurationFault(currentOperation));
        }

        /// <summary>
        /// Checks run in order, and the first failure decides the result: a second session, an
        /// unreadable drive status, the configuration-fault check, then a running motor or injected
        /// current. Without a kernel, the result is false with no message.
        /// </summary>
        private bool CanDownloadAllowed()
        {
            bool retValue = false;

            if (kernel != null)
            {
                if (DeviceStatusHandler.IsSecondSession())
                {
                    kernel.ServicesManager.NotifyError(ErrorLevel.Blocking, Properties.Resource.SecondSessionDownloadDeniedMessage);
                    retValue = false;
                }
                else if (!DeviceStatusHandler.CanReadDriveStatus())
                {
                    kernel.ServicesManager.NotifyError(ErrorLevel.Blocking, Properties.Resource.ErrorReadingDriveStatus);
                    retValue = false;
                }
                else
                {
                    retValue = DeviceStatusHandler.IsDriveInConfigurationFault("Download");
                    if (retValue)
                    {
                        if (DeviceStatusHandler.IsMotorRunning() || DeviceStatusHandler.IsCurrentInjected())
                        {
                            // The motor-running message is skipped while the protocol is in
                            // timeout, but the download is refused either way.
                            if (protocolsManager != null && !protocolsManager.IsInTimeout())
                            {

                                kernel.ServicesManager.NotifyError(ErrorLevel.Blocking, Properties.Resource.ErrorDownLoadAbortedMotorRunning);
                            }

                            retValue = false;
                        }
                    }
                }
            }

            return retValue;
        }

        /// <summary>
        /// Created on first access with both brick references, and reused for every later check;
        /// systemDeviceBrick may be null here.
        /// </summary>
        private CommonDtmShared.DeviceStatusHandler DeviceStatusHandler
        {
            get
            {
                if (_deviceStatusHandler == null)
                {
                    _deviceStatusHandler = new CommonDtmShared.DeviceStatusHandler(deviceBrickInstance, systemDeviceBrick);
                }
                return _deviceStatusHandler;
            }
        }

    }
}
