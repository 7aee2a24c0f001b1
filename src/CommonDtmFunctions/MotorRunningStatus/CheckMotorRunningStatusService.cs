/*
 * Reports whether the motor is running by reading one drive parameter through the system device's
 * protocols manager. DoExecute returns two items: a success flag, then a running flag taken from
 * bit 0x10 of the value read.
 */
using DriveTransportServices.DriveTransportTypes;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using System;
using ArchitectureLayer.Services;

namespace CommonDtmFunctions.MotorRunningStatus
{
    class CheckMotorRunningStatusService : SynchronousService
    {
        private const string ServiceId = "CheckMotorRunningStatusService";
        private readonly IDeviceBrick deviceBrick;
        private readonly SystemDeviceBrick systemDeviceBrick;
        private readonly UInt16 EtiParameterAddress = 3206;
        public CheckMotorRunningStatusService(IServiceOwner serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            deviceBrick = serviceOwner as DeviceBrick;
            // The owner must be a DeviceBrick. When its parent is not a SystemDeviceBrick,
            // systemDeviceBrick is null and DoExecute reports success with a not-running status.
            systemDeviceBrick = deviceBrick.ParentDevice as SystemDeviceBrick;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            bool isSuccess = true;
            bool isMotorRunStatus = false;
            try
            {
                // No read is attempted while the protocol is in timeout or preparing to release
                // communication; the result is then true and false.
                if (systemDeviceBrick != null && !systemDeviceBrick.ProtocolsManager.IsInTimeout() && !systemDeviceBrick.ProtocolsManager.IsPrepareToReleaseCommunicationInProgress())
                {
                    object[] responseDetailBool = systemDeviceBrick.ProtocolsManager.ExecuteCommunicationService("ReadParamsNonCons", new object[] { EtiParameterAddress });
                    if (responseDetailBool != null && responseDetailBool.Length > 1 && responseDetailBool[0] is bool && ((bool)responseDetailBool[0]))
                    {
                        ReadParamResult[] result = responseDetailBool[1] as ReadParamResult[];
                        // Example: a value of 0x0013 has bit 0x10 set, so the status is true,
                        // while 0x0003 gives false. The cast unboxes, so the value must be a
                        // UInt16; otherwise the exception sets isSuccess to false.
                        isMotorRunStatus = (((UInt16)result[0].value) & 0x10) != 0;
                    }
                }
            }
            catch (Exception)
            {
                isSuccess = false;
            }
            return new object[] { isSuccess, isMotorRunStatus };
        }
    }
}
