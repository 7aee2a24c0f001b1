using System.Collections.Generic;
using System.IO;
using System.Xml;
using ArchitectureLayer.Kernel;
using ArchitectureLayer.Services;
using CommonTools.IO;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.FM.Architecture;
using Xunit;

namespace Dtm.Tests.Renlavo
{
    public class FunctionsManagerTests
    {
        private const string Configuration =
            "<Modules><Module id='FunctionModule'>" +
            "<Brick id='FunctionModule.DD.UserFunctions' type='RENLAVO.FM.Architecture.FunctionsManagerBrick'><Context>" +
            "<FunctionsManagerDatas><DatasModelDatas modelId='FunctionsDatas'/><UseContext userProfilePath='UserProfile' operationPhasePath='OperationPhase'/></FunctionsManagerDatas>" +
            "</Context></Brick>" +
            "<Brick id='DependenciesEngine' type='DependenciesEngine.DependenciesEngineBrick'/>" +
            "</Module></Modules>";

        private const string Model =
            "<FunctionsModel><Functions name='Device' label='Device' help=''>" +
            "<Function name='Connect' label='Connect' help=''><Status checked='false' enabled='true' hidden='false' separator='false'/></Function>" +
            "<Function name='Monitor' label='Monitor' help='' operationPhase='Online'><Status checked='false' enabled='true' hidden='false' separator='false'/></Function>" +
            "</Functions></FunctionsModel>";

        private class ServiceOwner : IServiceOwner
        {
            public string Id => "Owner";
            public string ModuleId => "FunctionModule";
            public string FullId => "DOM#FunctionModule#Owner";
            public ArchitectureLayer.Architecture.IKernel Kernel => null;
        }

        /// <summary>Counts its runs and asks the function list to check the function.</summary>
        private class ConnectService : SynchronousService
        {
            public int Runs;
            public ConnectService(IServiceOwner owner) : base("ConnectTestService", owner) { }
            protected override object[] DoExecute(params object[] arguments) { Runs++; return new object[] { "Connect='checked'" }; }
        }

        private readonly List<string> events = new List<string>();

        private IFunctionsProvider LoadFunctionsManager(out ConnectService service)
        {
            ArchitectureKernel kernel = new ArchitectureKernel("DOM", Path.GetTempPath(), new FilesManager("RenlavoTests", new object[] { false }));
            XmlDocument configuration = new XmlDocument();
            configuration.LoadXml(Configuration);
            kernel.LoadModules(configuration);
            kernel.Start();
            ServicesManager services = (ServicesManager)kernel.ServicesManager;
            services.EventNotified += (eventId, arguments) => events.Add(eventId);
            service = new ConnectService(new ServiceOwner());
            services.RegisterService(service);

            string modelFile = Path.Combine(Path.GetTempPath(), "RenlavoFunctions" + System.Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(modelFile, Model);
            IFunctionsProvider functions = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>("DOM#FunctionModule#FunctionModule.DD.UserFunctions").functionsProvider;
            Assert.Equal("SystemFunctions", functions.LoadFunctionsModelFile("SystemFunctions", modelFile, null));
            return functions;
        }

        private static int FunctionId(string functionsList, string name)
        {
            XmlDocument list = new XmlDocument();
            list.LoadXml(functionsList);
            XmlElement function = (XmlElement)list.SelectSingleNode("/ProvidedFunctions/Functions/Function[@name='" + name + "']");
            return function == null ? 0 : int.Parse(function.GetAttribute("functionId"));
        }

        [Fact]
        public void LoadedModelListsItsFunctionsAndRunsTheRegisteredService()
        {
            ConnectService service;
            IFunctionsProvider functions = LoadFunctionsManager(out service);

            string list = functions.GetFunctionsList(null);
            int connect = FunctionId(list, "Connect");
            Assert.NotEqual(0, connect);
            Assert.NotEqual(0, FunctionId(list, "Monitor"));

            functions.RegisterFunctionService("SystemFunctions", "Connect", "ConnectTestService");
            Assert.Equal("ConnectTestService", functions.GetFunctionService(connect));
            Assert.Equal("Connect='checked'", functions.RequestFunctionExecution(connect, null));
            Assert.Equal(1, service.Runs);
        }

        [Fact]
        public void StatesAndOperationPhaseDecideWhatIsListedAndRun()
        {
            ConnectService service;
            IFunctionsProvider functions = LoadFunctionsManager(out service);
            functions.RegisterFunctionService("SystemFunctions", "Connect", "ConnectTestService");
            int connect = FunctionId(functions.GetFunctionsList(null), "Connect");

            // A function of another operation phase is not listed.
            Assert.Equal(0, FunctionId(functions.GetFunctionsList("Offline"), "Monitor"));
            Assert.NotEqual(0, FunctionId(functions.GetFunctionsList("Online"), "Monitor"));

            // A disabled function does not run, and the change reaches the frame.
            events.Clear();
            functions.DisableFunctions("Connect");
            Assert.Equal(false, functions.GetFunctionState("SystemFunctions", "Connect", "Status.enabled"));
            Assert.Contains("FunctionsListChanged", events);
            Assert.Null(functions.RequestFunctionExecution(connect, null));
            Assert.False(functions.ExecuteFunctionId("Connect", null));
            Assert.Equal(0, service.Runs);

            // Suspending keeps the states that restoring gives back.
            functions.EnableFunctions("Connect");
            functions.SuspendAllFunctions();
            Assert.Equal(false, functions.GetFunctionState("SystemFunctions", "Connect", "Status.enabled"));
            functions.RestoreAllFunctions();
            Assert.True(functions.ExecuteFunctionId("Connect", null));
            Assert.Equal(1, service.Runs);
        }
        [Fact]
        public void DependenciesFileOfTheContextKeepsAFunctionStateInStepWithAnAttribute()
        {
            string folder = Path.Combine(Path.GetTempPath(), "RenlavoDependencies" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "model.xml"),
                "<Model id='Environment'><Configuration id='States'><Configuration id='ApplicativeStates'>" +
                "<Attribute id='DtmMode' value='DIRECT_MODE'/></Configuration></Configuration></Model>");
            File.WriteAllText(Path.Combine(folder, "dependencies.xml"),
                "<Dependencies><Dependency attribute='MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DtmMode' value='DIRECT_MODE'>" +
                "<FunctionState model='SystemFunctions' function='Connect' state='Status.enabled'/></Dependency></Dependencies>");
            File.WriteAllText(Path.Combine(folder, "functions.xml"), Model.Replace("enabled='true'", "enabled='false'"));

            ArchitectureKernel kernel = new ArchitectureKernel("DOM", folder, new FilesManager("RenlavoTests", new object[] { false }));
            XmlDocument configuration = new XmlDocument();
            configuration.LoadXml(Configuration
                .Replace("</Context>", "<DependenciesEngineFilesPaths><DependenciesEngineFilesPath>" + Path.Combine(folder, "dependencies.xml") +
                    "</DependenciesEngineFilesPath></DependenciesEngineFilesPaths></Context>")
                .Replace("</Module>", "<Brick id='PM' type='ParametersManager.Architecture.ParametersManagerBrick'><BrickDefinition><Model file='" +
                    Path.Combine(folder, "model.xml") + "'/></BrickDefinition></Brick></Module>"));
            kernel.LoadModules(configuration);
            IFunctionsProvider functions = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>("DOM#FunctionModule#FunctionModule.DD.UserFunctions").functionsProvider;
            functions.LoadFunctionsModelFile("SystemFunctions", Path.Combine(folder, "functions.xml"), null);

            // Starting the functions manager loads the dependencies: the attribute holds the value.
            kernel.Start();
            Assert.Equal(true, functions.GetFunctionState("SystemFunctions", "Connect", "Status.enabled"));

            IAttribute dtmMode = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("DOM#FunctionModule#PM").parameterManagerPort
                .GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DtmMode");
            dtmMode.ChangeFromString(this, "OFFLINE_MODE");
            Assert.Equal(false, functions.GetFunctionState("SystemFunctions", "Connect", "Status.enabled"));
        }
    }
}
