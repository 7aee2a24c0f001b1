using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Services;
using ParametersManager.Valorizations;
using System.Threading;
using RENLAVO.ProtMgr.Architecture;
using CommonDtmFunctions.Properties;
using CommonDtmShared.Common;
using ParametersManager.Valorizations.Attributes;

// ReSharper disable once CheckNamespace
namespace CommonDtmFunctions.Compare
{
    /// <summary>
    /// This service is used to refresh the device before starting the online compare service. 
    /// This will ensure that online data is up to date
    /// </summary>
    public class OnlineCompareService : AsynchronousServiceSingle, IAsynchronousServiceLauncher
    {
        #region Private constants

        private const string SERVICE_ID = "OnlineRefreshCompareService";
        private const string REFRESH_CONFIGURATION_SERVICE_ID = "RefreshConfigurationSystem";
        private const string EDITING_MODE_PARAM_PATH = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#EditingMode";
        private const string PARAM_SERVICE_ID = "ParametersManagerServices";
        private const string SYNCHRO_ON = "YES";
        private const string SYNCHRONIZED_PARAM_PATH = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
        private const string REFRESH_FUN_ID = "RefreshConfiguration";
        private const string ONLINE_COMPARE_SERVICE_ID = "OnlineCompare";
        private const string CONTINUE_IN_LOCKMODE = "MDL#Environment|CFG#ProtectionStates|PRM#ContinueInLockMode|ATB#value";
        #endregion

        #region Private fields

        private readonly SystemDeviceBrick systemDevice;
        private ManualResetEvent connectFinishedEvent;
        private IAttribute editingMode;
        private IAttribute continueInLockMode;
        #endregion

        #region Constructor

        public OnlineCompareService(IServiceOwner serviceOwner) :
            base(SERVICE_ID, serviceOwner)
        {
            var device = (DeviceBrick)serviceOwner;
            systemDevice = (SystemDeviceBrick)device.GetRootDevice();
        }

        #endregion

        /// <summary>
        /// Turns off editing unless ContinueInLockMode is true, then refreshes the parameter set
        /// with timestamps. Returns false if the EditingMode attribute is missing.
        /// </summary>
        public override bool BeforeRun(params object[] arguments)
        {
            // get a reference to editing mode parameter
            bool editingModeSuccess = true;

            if (editingMode == null)
            {
                editingMode = systemDevice.ExtraDataParametersManager.GetAttribute(EDITING_MODE_PARAM_PATH);
            }

            if (editingMode == null)
            {
                editingModeSuccess = false;
            }

            continueInLockMode = systemDevice.ExtraDataParametersManager.GetAttribute(CONTINUE_IN_LOCKMODE);
            if (continueInLockMode != null)
            {
                if (!continueInLockMode.AsBoolean() && editingMode != null)
                {
                    editingMode.ChangeFrom(this, false);
                }
            }
            else if (editingMode != null)
            {
                editingMode.ChangeFrom(this, false);
            }

            // This check comes too late to help, because systemDevice was already dereferenced
            // above.
            if (systemDevice != null)
            {
                if (systemDevice.SynchronousServiceExists(PARAM_SERVICE_ID))
                {
                    object[] parameters = new object[] { PMServicesType.RefreshSetWithTimestamp, false };

                    systemDevice.ExecuteSynchronousDeviceService(PARAM_SERVICE_ID, parameters);
                }
            }
            return editingModeSuccess;
        }

        /// <summary>
        /// Refresh service is executed before the sending request if device is connected and synchronized
        /// </summary>
        /// <param name="arguments"></param>
        protected override void OnRun(params object[] arguments)
        {
            // Blocks the service thread until the refresh service calls back. Editing and the
            // refresh function are restored in NotifyAsynchronousServiceExecutionFinished, or
            // here if the refresh service cannot be launched.
            if (systemDevice.ProtocolManager.GetActiveProtocol() != null)
            {
                if (systemDevice.extraDataParametersManager.GetAttribute(SYNCHRONIZED_PARAM_PATH).AsString() == SYNCHRO_ON)
                {
                    systemDevice.functionManager.DisableFunctions(REFRESH_FUN_ID);

                    connectFinishedEvent = new ManualResetEvent(false);

                    //launch service that reads full configuration from device
                    if (systemDevice.ExecuteAsynchronousDeviceService(REFRESH_CONFIGURATION_SERVICE_ID, this, new object[] { ONLINE_COMPARE_SERVICE_ID }))
                    {
                        // This waits with no timeout. If the refresh never reports completion, the
                        // thread stays blocked.
                        connectFinishedEvent.WaitOne();
                    }
                    else
                    {
                        systemDevice.functionManager.EnableFunctions(REFRESH_FUN_ID);
                        if (editingMode != null)
                        {
                            editingMode.ChangeFrom(this, true);
                        }
                    }
                }
                else
                {
                    // When not synchronized or offline, editing is turned back on, because
                    // BeforeRun may have turned it off.
                    if (editingMode != null)
                    {
                        editingMode.ChangeFrom(this, true);
                    }
                    kernel.ServicesManager.NotifyError(ErrorLevel.Error, Resource.SUPPORTED_ONLY_IN_SYNCHRONIZED);
                }
            }
            else
            {
                if (editingMode != null)
                {
                    editingMode.ChangeFrom(this, true);
                }
                kernel.ServicesManager.NotifyError(ErrorLevel.Error, Resource.DTM_IS_OFFLINE);
            }
        }

        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            return new object[] { true };
        }

        /// <summary>
        /// Only completion of the refresh service releases the wait in OnRun. Callbacks from other
        /// services are ignored.
        /// </summary>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner owner, object[] result)
        {
            // if synchronization is complete , then Enabling the editing
            if (!string.IsNullOrEmpty(serviceId) &&
                  serviceId.Equals(REFRESH_CONFIGURATION_SERVICE_ID))
            {
                systemDevice.functionManager.EnableFunctions(REFRESH_FUN_ID);
                if (editingMode != null)
                {
                    editingMode.ChangeFrom(this, true);
                }
                connectFinishedEvent.Set();
            }
        }


    }
}
