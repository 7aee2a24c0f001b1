/*
 * Runs a system-level download as an asynchronous service by calling the synchronous
 * DownloadDevice service on each sub-device of the owner. BeforeRun may warn the user and veto the
 * run. OnRun initialises and executes the per-device service and folds the results into one flag.
 * AfterRun ends every service it initialised and reports success. BeforeRun must run before
 * AfterRun, because it is the only place that sets systemDeviceBrick, which the success message
 * and ProcessParameterModAttr both rely on.
 */
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;
using BriraTix.Properties;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using System.Collections.Generic;
using System.Linq;

namespace BriraTix.Download
{
    [DefaultService(true)]
    public class FortisDownloadProduct : AsynchronousService
    {
        private const string DownloadDriveServiceId = "DownloadDevice";
        private const string DownloadSystemServiceId = "DownloadSystem";
        /// <summary>
        /// Cache for ProcessParameterModAttr. It stays null, and is looked up again on each access,
        /// as long as the attribute is not found.
        /// </summary>
        IAttribute processParameterModAttr;
        private const string FdtToolIdentificationPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#FdtToolIdentification|ATB#Name";
        private const string ProcessParameterModifiedAttributePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ProcessParameterModified";
        /// <summary>
        /// Set by LaunchTransfer and reported by AfterRun. It is reset to false at the start of
        /// every transfer.
        /// </summary>
        protected bool TranferSuceeded = false;
        protected IDeviceBrick systemDevice;
        /// <summary>
        /// Lets AfterRun end exactly the services it initialised, including those whose execution
        /// returned no result.
        /// </summary>
        private readonly List<IDeviceBrick> initialisedDevices = new List<IDeviceBrick>();
        private SystemDeviceBrick systemDeviceBrick;

        public FortisDownloadProduct(IDeviceBrick serviceOwner) : base(DownloadSystemServiceId, serviceOwner)
        {
            this.systemDevice = serviceOwner;
        }
        /// <summary>
        /// Returns true unless the user answers the warning dialog with Cancel, which stops the
        /// download before it starts.
        /// </summary>
        public override bool BeforeRun(params object[] arguments)
        {
            // An owner that is not a SystemDeviceBrick leaves this null, which skips the warning
            // here and the success message later.
            systemDeviceBrick = systemDevice as SystemDeviceBrick;
            string warningMessage = Resources.Message_Download_Warning;
            if (systemDeviceBrick != null && !systemDeviceBrick.IsPS3FDT())
            {
                if (ProcessParameterModAttr != null && ProcessParameterModAttr.AsBoolean())
                {
                    warningMessage = Resources.Message_Download_Warning_Offline_Build;
                }
                IAttribute fdtConnected = systemDeviceBrick.ExtraDataParametersManager.GetAttribute(FdtToolIdentificationPath);
                // The cancellable dialog appears only when the tool-identification name exists and
                // lacks the literal tested here. Otherwise the warning goes to the error
                // notification at warning level and cannot stop the run.
                if (fdtConnected != null && !fdtConnected.AsString().Contains("Unity"))
                {
                    MsgConf msgConf = new MsgConf(MsgIco.eWarning, MsgStyle.eOKCancel, MsgBt.eOK, Resources.Message_Title_Download_Status);
                    List<string> str = new List<string> { warningMessage };
                    if (systemDeviceBrick.FunctionManager.DisplayMessageDialogBox(msgConf, str) == MsgBt.Cancel)
                    {
                        return false;
                    }
                }
                else
                {
                    kernel.ServicesManager.NotifyError(ErrorLevel.eWarning, warningMessage);
                }
            }
            return true;
        }

        protected override void OnRun(params object[] arguments)
        {
            LaunchTransfer();
        }

        private void LaunchTransfer()
        {
            TranferSuceeded = false;
            initialisedDevices.Clear();
            var resultSeen = false;
            if (systemDevice != null && systemDevice.SubDevices != null && systemDevice.SubDevices.Count > 0)
            {
                foreach (IDeviceBrick subDevice in systemDevice.SubDevices.Values)
                {
                    if (subDevice.SynchronousServiceExists(DownloadDriveServiceId) && subDevice.InitSynchronousDeviceService(DownloadDriveServiceId, null))
                    {
                        initialisedDevices.Add(subDevice);
                        // The cast assumes an object array whose first element is a bool. Any
                        // other shape throws, and nothing here catches it.
                        object[] obj = ((object[])subDevice.ExecuteSynchronousDeviceService(DownloadDriveServiceId, null));
                        if (obj != null && obj.Length > 0)
                        {
                            // A success only if every device that returned a result succeeded.
                            TranferSuceeded = (!resultSeen || TranferSuceeded) && ((bool)obj[0]);
                            // Trace for results true, false, true: the flag becomes true, then
                            // (false||true)&&false gives false, then (false||false)&&true stays
                            // false. If no device returns a result, the flag stays false.
                            resultSeen = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every sub-device initialised by the transfer has its service ended.
        /// </summary>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            foreach (var device in initialisedDevices)
            {
                device.EndSynchronousDeviceService(DownloadDriveServiceId, null);
            }
            // Cleared so that a later run starts with no devices left over from this one.
            initialisedDevices.Clear();
            if (TranferSuceeded)
            {
                if (systemDeviceBrick != null && !systemDeviceBrick.IsPS3FDT())
                {
                    IAttribute fdtConnected = systemDeviceBrick.ExtraDataParametersManager.GetAttribute(FdtToolIdentificationPath);
                    if (fdtConnected != null && !fdtConnected.AsString().Contains("Unity"))
                    {
                        // The OK/Cancel answer is never read; the dialog only informs.
                        MsgConf msgConf = new MsgConf(MsgIco.eInformation, MsgStyle.eOKCancel, MsgBt.eOK, Resources.Message_Title_Download_Status);
                        List<string> str = new List<string> { Resources.MESSAGE_DOWNLOAD_SUCCESSFULL };
                        systemDeviceBrick.FunctionManager.DisplayMessageDialogBox(msgConf, str);
                    }
                    else
                    {
                        kernel.ServicesManager.NotifyError(ErrorLevel.eInformation, Resources.MESSAGE_DOWNLOAD_SUCCESSFULL);
                    }
                }
            }
            return new object[] { TranferSuceeded };
        }



        IAttribute ProcessParameterModAttr
        {
            get
            {
                if (processParameterModAttr == null)
                {
                    // Relies on systemDeviceBrick being set; BeforeRun reaches this property only
                    // after checking that field for null.
                    processParameterModAttr = systemDeviceBrick.ExtraDataParametersManager.GetAttribute(ProcessParameterModifiedAttributePath);
                }
                return processParameterModAttr;
            }
        }
    }
}
