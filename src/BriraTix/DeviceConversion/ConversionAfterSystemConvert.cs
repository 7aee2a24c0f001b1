/*
 * Runs, after a system conversion, the owning device's parameters-manager service with the
 * synchronize-device request. It reports in a one-element result whether that service was found
 * and invoked.
 */
namespace BriraTix.DeviceConversion
{
    using ArchitectureLayer.Architecture;
    using ArchitectureLayer.Services;
    using RENLAVO.SysDev.Architecture;
    using RENLAVO.SysDev.System;

    using ParametersManager.Services;
    public class ConversionAfterSystemConvert : SynchronousService
    {
        private readonly IDeviceBrick _systemDevice;
        public ConversionAfterSystemConvert(IArchitectureElement serviceOwner) : base("DeviceConversion.AfterSystemConvert", (IServiceOwner)serviceOwner)
        {
            _systemDevice = serviceOwner as IDeviceBrick;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            var isExecutedSuccessfully = false;

            var parametersManagerServiceId = "ParametersManagerServices";
            // The result only says that the service existed and that its call returned without
            // throwing. Whatever the parameters-manager service itself returns is discarded, and
            // the incoming arguments are ignored.
            if(_systemDevice.SynchronousServiceExists(parametersManagerServiceId))
            {
              var serviceArguments= new object[]
                              { PMServicesType.OnSynchronizeDevice};
                _systemDevice.ExecuteSynchronousDeviceService(parametersManagerServiceId, serviceArguments);
                isExecutedSuccessfully=true;
            }

            return new object[] { isExecutedSuccessfully };
        }
    }
}
