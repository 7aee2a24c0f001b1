using System.Collections.Generic;

using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using BriraTix.Properties;

namespace BriraTix.Connect
{
    /// <summary>
    /// Class allowing to read parameters from the drive and write them again.
    /// </summary>
    public class RefreshConfigurationProduct : AsynchronousService
    {
        private const string RefreshConfigurationServiceId = "RefreshConfigurationSystem";
        private const string SubRefreshConfigurationServiceId = "RefreshConfigurationDevice";
        private const string FdtToolIdentificationPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#FdtToolIdentification|ATB#Name";
        private const string DEVICE_STATES_CONFIG = "MDL#Environment|CFG#DeviceStates";

        private readonly IDeviceBrick systemDevice;
        private IDeviceBrick currentDevice;
        private RENLAVO.SysDev.Architecture.SystemDeviceBrick systemDeviceBrick;

        /// <summary>
        /// Result of the drive refresh.
        /// </summary>
        private bool tranferSuceeded;

        /// <summary>
        /// System device constructor.
        /// </summary>
        /// <param name="serviceOwner">Owner of the service.</param>
        public RefreshConfigurationProduct(IDeviceBrick serviceOwner) : base(RefreshConfigurationServiceId, serviceOwner)
        {
            systemDevice = serviceOwner;
        }

        /// <summary>
        /// Specific preparation of the service execution.
        /// </summary>
        /// <param name="arguments">Service parameters</param>
        public override bool BeforeRun(params object[] arguments)
        {
            // Only the init result of the last sub-device with the refresh service is returned.
            bool executionResult = false;

            // Tells if the transfert operation has succeeded.
            tranferSuceeded = false;

            // currentDevice ends up as the last sub-device iterated, whether or not it has the
            // service.
            if (systemDevice.SubDevices != null && systemDevice.SubDevices.Count > 0)
            {
                foreach (var subDevice in systemDevice.SubDevices.Values)
                {
                    currentDevice = subDevice;
                    if (currentDevice.SynchronousServiceExists(SubRefreshConfigurationServiceId))
                    {
                        executionResult = currentDevice.InitSynchronousDeviceService(SubRefreshConfigurationServiceId);
                    }
                }                
            }

            systemDeviceBrick = systemDevice as RENLAVO.SysDev.Architecture.SystemDeviceBrick;
            // The warning is shown only when the brick is a system device brick, is not PS3 FDT,
            // and was called with an explicit empty argument array. A null argument array skips
            // it.
            if (systemDeviceBrick != null && !systemDeviceBrick.IsPS3FDT() && arguments != null && arguments.Length == 0)
            {
                // A warning dialog is shown only if the fdt name does not contain "Unity", otherwise the warning is notified.
                var fdtToolName = systemDeviceBrick.ExtraDataParametersManager.GetAttribute(FdtToolIdentificationPath);
                // Any tool name without "Unity" gets a yes/no dialog. A missing tool name
                // attribute, or a Unity tool, gets a diagnostic notification instead.
                if (fdtToolName != null && !fdtToolName.AsString().Contains("Unity"))
                {
                    var result = new RENLAVO.FM.MsgConf(RENLAVO.FM.MsgIco.ICO_WARNING, RENLAVO.FM.MsgStyle.STYLE_BT_YESNO | RENLAVO.FM.MsgStyle.STYLE_BT_DEFAULT2, RENLAVO.FM.MsgBt.BT_YES, BriraTix.Properties.Resources.Message_Title_Refresh_Status);
                    var list = new List<string>() { BriraTix.Properties.Resources.Message_Refresh_Warning };
                    // The dialog answer is not read here, so it does not stop the refresh.
                    systemDeviceBrick.FunctionManager.DisplayMessageDialogBox(result, list);
                }
                else
                {                    
                    kernel.ServicesManager.NotifyError(RENLAVO.SysDev.System.TransferService.DIAGNOSTIC_WARNING_LEVEL, BriraTix.Properties.Resources.Message_Refresh_Warning);                     
                }
            }

            return executionResult;
        }

        /// <summary>
        /// Specific handling after the execution of the service.
        /// </summary>
        /// <param name="interupted">
        /// Indicates if the service has been interrupted:
        /// true: interruption yes;
        /// false: interruption no.
        /// </param>
        /// <param name="arguments">Service parameters</param>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            if (systemDevice.SubDevices != null && systemDevice.SubDevices.Count > 0)
            {
                foreach (var subDevice in systemDevice.SubDevices.Values)
                {
                    currentDevice = subDevice;
                    if (currentDevice.SynchronousServiceExists(SubRefreshConfigurationServiceId))
                    {
                        currentDevice.EndSynchronousDeviceService(SubRefreshConfigurationServiceId);
                    }
                }
            }

            // Returns the transfer result set during the run. It stays false if no sub-device
            // reported one.
            return new object[] { tranferSuceeded };
        }

        /// <summary>
        /// Run specifications of the refresh configuration service.
        /// </summary>
        /// <param name="arguments">Arguments passed to the device refresh service.</param>
        protected override void OnRun(params object[] arguments)
        {
            if (systemDevice.SubDevices != null && systemDevice.SubDevices.Count > 0)
            {
                foreach (var subDevice in systemDevice.SubDevices.Values)
                {
                    currentDevice = subDevice;
                    if (currentDevice.SynchronousServiceExists(SubRefreshConfigurationServiceId))
                    {
                        var executionResult = currentDevice.ExecuteSynchronousDeviceService(SubRefreshConfigurationServiceId, arguments) as object[];
                        if (executionResult != null && executionResult.Length != 0)
                        {
                            // With several sub-devices, the last reported result wins. The first
                            // element must be a bool, otherwise the cast throws.
                            tranferSuceeded = (bool)executionResult[0];
                        }
                    }
                }
            }
        }
    }
}
