/*
 * Builds an OptionBoardDataHandler for the owning device and the system device passed as the first
 * argument, and has it check the communication settings; the service always returns true.
 */
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using KernelInterfaces.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using Ats48PlusSystemServices;

namespace Ats48PlusProtocolServices.Connect
{
    [DefaultService(true)]
    public class CheckAddressMismatchDrive : SynchronousService, IAsynchronousServiceLauncher
    {
        private const string ServiceId = "CheckAddressMismatchDrive";
        private SystemDeviceBrick _systemDevice;
        private readonly IDeviceBrick _deviceBrick;
        public CheckAddressMismatchDrive(IServiceOwner serviceOwner) : base(ServiceId, serviceOwner)
        {
            // This is a direct cast, so an owner that is not a DeviceBrick throws during
            // construction.
            _deviceBrick = (DeviceBrick)serviceOwner;
        }

        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
        {
        }
        protected override object[] DoExecute(params object[] arguments)
        {
            var result = new object[] { true };
            // The arguments array must hold at least one element. A non-null first element must be
            // a SystemDeviceBrick or the cast throws, while null skips the check and still returns
            // true.
            if (arguments[0] != null)
            {
                _systemDevice = (SystemDeviceBrick)arguments[0];

                if (_systemDevice != null)
                {
                    var optionBoardDataHandler = new OptionBoardDataHandler(_deviceBrick, _systemDevice);
                    optionBoardDataHandler.CheckForCommunicationSettings();
                }
            }
            return result;
        }
    }
}
