using ArchitectureLayer.Architecture;
using CommonDtmServiceBase;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>A command service of a product on the common base: it answers whether the drive is online and the command flags it sees.</summary>
    public class CommonCommandProbe : CommandBaseService
    {
        public CommonCommandProbe(IArchitectureElement serviceOwner) : this("CommonCommandProbe", serviceOwner) { }

        protected CommonCommandProbe(string serviceId, IArchitectureElement serviceOwner) : base(serviceId, serviceOwner) { }

        protected override object[] DoExecute(params object[] arguments)
        {
            return new object[] { IsOnline(), CommandStatus };
        }
    }

    public class OtherCommonCommandProbe : CommonCommandProbe
    {
        public OtherCommonCommandProbe(IArchitectureElement serviceOwner) : base("OtherCommonCommandProbe", serviceOwner) { }
    }

    public class CommonDtmServiceBaseTests
    {
        private const string SynchronizedPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";

        [Fact]
        public void CommandServicesShareOneStatusAndFollowTheSynchronizedState()
        {
            string model = DriveModuleKernel.DeviceParameters();
            using (var kernel = new DriveModuleKernel(model, model, string.Empty, DriveModuleKernel.Services(typeof(CommonCommandProbe), typeof(OtherCommonCommandProbe))))
            {
                object[] first = kernel.Drive.ExecuteSynchronousDeviceService("CommonCommandProbe");
                object[] second = kernel.Drive.ExecuteSynchronousDeviceService("OtherCommonCommandProbe");
                Assert.True((bool)first[0]);
                Assert.IsType<CommandStatus>(first[1]);
                Assert.Same(first[1], second[1]);

                kernel.SystemDevice.ExtraDataParametersManager.GetAttribute(SynchronizedPath).ChangeFrom(this, "no", true);
                Assert.False((bool)kernel.Drive.ExecuteSynchronousDeviceService("CommonCommandProbe")[0]);
            }
        }
    }
}
