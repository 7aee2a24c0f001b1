using ArchitectureLayer.Services;
using CommonDtmSystemServices.Connect;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The drive's own step before the connected mode: it accepts only the argument "go".</summary>
    public class DriveBeforeConnectedMode : SynchronousService
    {
        public DriveBeforeConnectedMode(IServiceOwner serviceOwner) : base("BeforeConnectedMode", serviceOwner) { }

        protected override object[] DoExecute(params object[] arguments)
        {
            return new object[] { arguments.Length == 1 && "go".Equals(arguments[0]) };
        }
    }

    public class CommonDtmSystemServicesConnectTests
    {
        [Fact]
        public void SystemConnectStepsRunOnTheDriveThatOffersThem()
        {
            string model = DriveModuleKernel.DeviceParameters();
            string system = DriveModuleKernel.Services(typeof(BeforeSynchro), typeof(AfterSynchro));
            using (var kernel = new DriveModuleKernel(model, model, system, DriveModuleKernel.Services(typeof(DriveBeforeConnectedMode))))
            {
                Assert.Equal(new object[] { true }, kernel.SystemDevice.ExecuteSynchronousDeviceService("BeforeConnectedMode", "go"));
                Assert.Equal(new object[] { false }, kernel.SystemDevice.ExecuteSynchronousDeviceService("BeforeConnectedMode", "stop"));
                // No device offers the step after the connected mode: nothing runs.
                Assert.Empty(kernel.SystemDevice.ExecuteSynchronousDeviceService("AfterConnectedMode"));
            }
        }
    }
}
