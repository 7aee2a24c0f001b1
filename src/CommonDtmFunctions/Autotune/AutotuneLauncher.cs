/*
 * Runs as an asynchronous device service that, when the owning device offers a synchronous
 * "AutotuneManager" service, calls it with the argument false. BeforeRun accepts every call and
 * AfterRun returns { true } whatever happens. OnRun does not use the bool that LaunchAutotune
 * returns.
 */
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmFunctions.Autotune
{
    [DefaultService(true)]
    public class AutotuneLauncher : AsynchronousServiceSingle
    {
        #region
        private const string SERVICE_ID = "AutotuneLauncher";
        #endregion
        #region Fields
        private readonly DeviceBrick device;
        #endregion
        #region Constructor
        public AutotuneLauncher(IServiceOwner serviceOwner) : base(SERVICE_ID, serviceOwner)
        {
            // The owner must be a DeviceBrick; any other owner type makes this cast throw during
            // construction.
            device = (DeviceBrick)serviceOwner;
        }
        #endregion
        public override bool  BeforeRun(params object[] arguments)
        {
            return true;
        }
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            return new object[] { true };
        }
        protected override void OnRun(params object[] arguments)
        {
            LaunchAutotune(device);
        }
        private bool LaunchAutotune(DeviceBrick deviceBrick)
        {
            object[] returnvalue = { true };
            if (device.SynchronousServiceExists("AutotuneManager"))
            {                
                // Passes false, where AutoTuneClearLauncher passes true. The reply must be an
                // object[] whose first element is a bool, or the casts throw.
                returnvalue = (object[])device.ExecuteSynchronousDeviceService("AutotuneManager", false);
            }
            return (bool)returnvalue[0];
        }
    }
}
