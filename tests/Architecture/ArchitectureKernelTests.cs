using System;
using System.IO;
using System.Linq;
using System.Threading;
using ArchitectureLayer.Kernel;
using ArchitectureLayer.Services;
using ArchitectureLayer.Services.Exceptions;
using CommonTools.IO;
using Dtm.Tests.Architecture.SampleServices;
using Xunit;

namespace Dtm.Tests.Architecture
{
    [Collection("ArchitectureKernel")]
    public class ArchitectureKernelTests
    {
        private const string TwoModules =
            "<Modules>" +
            "<DatabaseValue key='Protocols\\Chains'><Chains/></DatabaseValue>" +
            "<Module id='SystemDeviceModule'>" +
            "  <Brick id='Provider' type='Dtm.Tests.Architecture.ProviderBrick'><BrickDefinition><Folder name='p'/></BrickDefinition></Brick>" +
            "</Module>" +
            "<Module id='DEV#Drive'>" +
            "  <Brick id='Consumer' type='Dtm.Tests.Architecture.ConsumerBrick'>" +
            "    <Context><Value>7</Value></Context>" +
            "    <ConsumedPort id='Counter' provider='SystemDeviceModule#Provider'/>" +
            "    <Services namespace='Dtm.Tests.Architecture.SampleServices'/>" +
            "  </Brick>" +
            "</Module>" +
            "</Modules>";

        [Fact]
        public void ModulesConfigurationLoadsBricksBindsPortsAndResolvesElementsById()
        {
            RecordingBrick.Log.Clear();
            ArchitectureKernel kernel = Modules.Load(TwoModules);

            ConsumerBrick consumer = kernel.ElementsProvider.GetElement<ConsumerBrick>("DOM#DEV#Drive#Consumer");
            ProviderBrick provider = kernel.ElementsProvider.GetElement<ProviderBrick>("DOM#SystemDeviceModule#Provider");
            Assert.NotNull(consumer);
            Assert.Same(provider.counterPort, consumer.counter);
            Assert.Equal(1, consumer.FirstCount);
            Assert.Equal("Folder", provider.Definition.DocumentElement.FirstChild.Name);
            Assert.Null(consumer.Definition);
            Assert.Equal("7", consumer.Context.InnerText);
            Assert.Equal("<Chains />", kernel.ReadPS3DBValue("Protocols\\Chains"));
            Assert.Equal(
                new[] { "Provider.Loading", "Consumer.Loading", "Provider.OnLoadContext", "Consumer.OnLoadContext", "Consumer.PortInitialized:Counter",
                        "Provider.Initializing", "Consumer.Initializing" },
                RecordingBrick.Log);

            // An element asked for under the wrong type, or under an unknown id, is null.
            Assert.Null(kernel.ElementsProvider.GetElement<ProviderBrick>("DOM#DEV#Drive#Consumer"));
            Assert.Null(kernel.ElementsProvider.GetElement<ConsumerBrick>("DOM#DEV#Drive$DEV#OB1#Consumer"));
            Assert.False(kernel.ElementsProvider.ContainsElement("#DEV#Drive#Consumer"));
            Assert.Equal(2, kernel.ElementsProvider.GetElements<RecordingBrick>().Count);

            RecordingBrick.Log.Clear();
            kernel.Release();
            Assert.Equal(new[] { "Consumer.BeforeRelease", "Provider.BeforeRelease", "Consumer.PortReleasing:Counter", "CounterPort.DoRelease", "Consumer.Releasing", "Provider.Releasing" }, RecordingBrick.Log);
            Assert.Null(consumer.counter);
            Assert.False(kernel.ElementsProvider.ContainsElement("DOM#DEV#Drive#Consumer"));
            Assert.False(kernel.ServicesManager.SynchronousServiceRegistered("Join"));
        }

        [Fact]
        public void SavedDataGoesBackToTheBrickItCameFrom()
        {
            ArchitectureKernel first = Modules.Load(TwoModules);
            System.Xml.XmlDocument saved = first.SaveData();
            first.Release();

            ArchitectureKernel second = new ArchitectureKernel("DOM", ".", null);
            System.Xml.XmlDocument configuration = new System.Xml.XmlDocument();
            configuration.LoadXml(TwoModules);
            second.LoadModules(configuration, saved);

            Assert.Equal("Consumer-data", second.ElementsProvider.GetElement<ConsumerBrick>("DOM#DEV#Drive#Consumer").Data.InnerText);
            Assert.Equal("Provider-data", second.ElementsProvider.GetElement<ProviderBrick>("DOM#SystemDeviceModule#Provider").Data.InnerText);
        }

        [Fact]
        public void ModulesFileIsCheckedAgainstItsSchemaBeforeAnyBrickLoads()
        {
            // The data folder the program ships beside its binaries (plain, not zipped).
            ArchitectureKernel kernel = new ArchitectureKernel("DOM", ".", new FilesManager("ArchitectureTests", null));
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string valid = Path.Combine(folder, "modules.config.xml");
            File.WriteAllText(valid, TwoModules);
            string invalid = Path.Combine(folder, "invalid.config.xml");
            File.WriteAllText(invalid, "<Modules><Module id='M'><Brick type='Dtm.Tests.Architecture.ProviderBrick'/></Module></Modules>");

            Assert.Throws<System.Xml.Schema.XmlSchemaValidationException>(() => kernel.LoadModules(invalid));
            Assert.Empty(kernel.Bricks);

            kernel.LoadModules(valid);
            Assert.True(kernel.ElementsProvider.ContainsElement("DOM#SystemDeviceModule#Provider"));
            kernel.Release();
        }

        [Fact]
        public void MissingRequiredPortOrBrickTypeStopsTheLoadAndLeavesNothingRegistered()
        {
            ArchitectureKernel kernel = new ArchitectureKernel("DOM", ".", null);
            System.Xml.XmlDocument noProvider = new System.Xml.XmlDocument();
            noProvider.LoadXml("<Modules><Module id='M'><Brick id='Consumer' type='Dtm.Tests.Architecture.ConsumerBrick'/></Module></Modules>");
            Assert.Throws<InvalidOperationException>(() => kernel.LoadModules(noProvider));
            Assert.False(kernel.ElementsProvider.ContainsElement("DOM#M#Consumer"));

            System.Xml.XmlDocument unknownType = new System.Xml.XmlDocument();
            unknownType.LoadXml("<Modules><Module id='M'><Brick id='B' type='No.Such.Brick'/></Module></Modules>");
            Assert.Throws<TypeLoadException>(() => kernel.LoadModules(unknownType));
            Assert.Empty(kernel.Bricks);
        }

        [Fact]
        public void ServiceRegisteredByItsAttributeRunsByItsIdForItsOwner()
        {
            ArchitectureKernel kernel = Modules.Load(TwoModules);
            IServiceOwner consumer = kernel.ElementsProvider.GetElement<ConsumerBrick>("DOM#DEV#Drive#Consumer");
            IServiceOwner provider = kernel.ElementsProvider.GetElement<ProviderBrick>("DOM#SystemDeviceModule#Provider");
            IServicesManager services = kernel.ServicesManager;

            Assert.Equal(new object[] { "Consumer:a,1" }, services.ExecuteInternalService("Join", consumer, "a", 1));
            Assert.Equal(new object[] { "Consumer:" }, services.ExecuteInternalService("Join"));
            Assert.True(services.InitInternalService("Join", consumer));
            Assert.True(services.SynchronousServiceRegistered("Join", consumer));
            Assert.False(services.SynchronousServiceRegistered("Join", provider));
            Assert.True(services.AsynchronousServiceRegistered("Counting", consumer));
            Assert.False(services.SynchronousServiceRegistered("Counting"));
            // [DefaultService(false)] keeps a service out until the configuration names it.
            Assert.False(services.SynchronousServiceRegistered("OptIn"));
            kernel.Release();

            ArchitectureKernel named = Modules.Load("<Modules><Module id='M'><Brick id='P' type='Dtm.Tests.Architecture.ProviderBrick'>" +
                "<Service type='Dtm.Tests.Architecture.SampleServices.OptInService'/></Brick></Module></Modules>");
            Assert.Equal(new object[] { true }, named.ServicesManager.ExecuteInternalService("OptIn"));
            Assert.False(named.ServicesManager.SynchronousServiceRegistered("Join"));
            named.Release();
        }

        [Fact]
        public void UnknownServiceIdThrowsServiceNotFound()
        {
            ArchitectureKernel kernel = Modules.Load(TwoModules);
            IServiceOwner provider = kernel.ElementsProvider.GetElement<ProviderBrick>("DOM#SystemDeviceModule#Provider");

            ServiceNotFoundException unknown = Assert.Throws<ServiceNotFoundException>(() => kernel.ServicesManager.ExecuteInternalService("NoSuchService"));
            Assert.Equal("NoSuchService", unknown.ServiceId);
            Assert.Throws<ServiceNotFoundException>(() => kernel.ServicesManager.ExecuteInternalService("Join", provider));
            Assert.Throws<ServiceNotFoundException>(() => kernel.ServicesManager.Start("Join", null));
            Assert.Throws<ServiceNotFoundException>(() => kernel.ServicesManager.ExecuteExternalService("ValidateModification"));
            kernel.Release();
        }

        [Fact]
        public void AsynchronousLoopRunsItsStepsAndReportsItsEndToItsLauncher()
        {
            ArchitectureKernel kernel = Modules.Load(TwoModules);
            IServiceOwner consumer = kernel.ElementsProvider.GetElement<ConsumerBrick>("DOM#DEV#Drive#Consumer");
            LoopLauncher launcher = new LoopLauncher();

            Assert.True(kernel.ServicesManager.Start("Counting", consumer, launcher, 3));
            Assert.True(launcher.Finished.WaitOne(5000));
            Assert.Equal("Counting", launcher.ServiceId);
            Assert.Same(consumer, launcher.Owner);
            Assert.Equal(new object[] { 3, false }, launcher.Result);
            Assert.False(kernel.ServicesManager.IsRunning("Counting"));

            // A step that throws ends the run as interrupted; the error goes to the kernel's listeners.
            string error = null;
            ((ServicesManager)kernel.ServicesManager).ErrorNotified += (level, message) => error = message;
            LoopLauncher failing = new LoopLauncher();
            Assert.True(kernel.ServicesManager.Start("Counting", consumer, failing, 3, new InvalidOperationException("link lost")));
            Assert.True(failing.Finished.WaitOne(5000));
            Assert.Equal(new object[] { 0, true }, failing.Result);
            Assert.Equal("Counting: link lost", error);

            // BeforeRun refusing means no run and no report.
            Assert.False(kernel.ServicesManager.Start("Counting", consumer, new LoopLauncher(), -1));
            kernel.Release();
        }

        [Fact]
        public void PausedLoopWaitsUntilContinuedAndStopFromOutsideCountsAsInterrupted()
        {
            ArchitectureKernel kernel = Modules.Load(TwoModules);
            LoopLauncher launcher = new LoopLauncher();

            Assert.True(kernel.ServicesManager.Start("Counting", launcher, 0));
            Assert.False(kernel.ServicesManager.Start("Counting", launcher, 0));
            kernel.ServicesManager.Pause("Counting");
            ManualResetEvent stepDone = new ManualResetEvent(false);
            kernel.ServicesManager.Continue("Counting", stepDone);
            Assert.True(stepDone.WaitOne(5000));

            kernel.ServicesManager.Stop("Counting");
            Assert.True(launcher.Finished.WaitOne(5000));
            Assert.Equal(true, launcher.Result[1]);

            // Continue on an id that no longer runs releases its waiter at once.
            ManualResetEvent noRun = new ManualResetEvent(false);
            kernel.ServicesManager.Continue("Counting", noRun);
            Assert.True(noRun.WaitOne(0));
            kernel.Release();
        }
    }
}
