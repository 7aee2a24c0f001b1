using System;
using System.IO;
using System.Threading;
using System.Xml;
using ArchitectureLayer.Kernel;
using AtsOptimumDtmServices.DeviceConfigurationStateService;
using CommonParameterTemplates;
using CommonTools.IO;
using Dtm.Tests.Renlavo;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// The AtsOptimum device services (088): the configuration state loop on the drive compares the
    /// drive's configuration counters with the project's and marks the project synchronized or not.
    /// The simulated drive answers on the test's thread, so the steps are taken there.
    /// </summary>
    [Collection("ArchitectureKernel")]
    public class AtsOptimumDtmServicesTests
    {
        private const string ApplicativeStates = "MDL#Environment|CFG#States|CFG#ApplicativeStates|";

        private class SteppedStateService : DeviceConfigurationStateService
        {
            public SteppedStateService(IDeviceBrick drive) : base(drive) { }
            public void Step() => DoOneStep();
        }

        [Fact]
        public void TheConfigurationStateLoopMarksTheProjectSynchronizedOnlyWhileItsCountersAreTheDrives()
        {
            string folder = Path.Combine(Path.GetTempPath(), "atsoptimum-services-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Protocols"));
            foreach (Type type in new[] { typeof(ProtocolsManagerBrick), typeof(DtsTestLinkProtocol) })
            {
                File.Copy(type.Assembly.Location, Path.Combine(folder, "Protocols", Path.GetFileName(type.Assembly.Location)));
            }
            File.WriteAllText(Path.Combine(folder, "environment.xml"),
                "<Model id='Environment'><Configuration id='States'><Configuration id='ApplicativeStates'><Attribute id='IsEthSignatureDifferent' type='Boolean' value='false'/>" +
                "<Parameter id='DtmSynchronized'><Attribute id='value' value=''/></Parameter></Configuration></Configuration>" +
                "<Configuration id='DeviceStates'><Parameter id='DeviceDataSetConfigurationState'><Attribute id='value' type='Boolean' value='false'/></Parameter></Configuration></Model>");
            File.WriteAllText(Path.Combine(folder, "device.xml"),
                "<Model id='DeviceParameters'><Configuration id='DeviceConfigStateManagement'>" +
                "<Parameter id='DeviceConfigStatePrm' class='CommonParameterTemplates.DeviceConfigStateParameters'/>" +
                "<Parameter id='SecurityParameterStatePrm'><Attribute id='Value' type='Boolean' value='false'/></Parameter></Configuration></Model>");
            // Session 1; the drive's counters (reset 1, loaded 2, saved 3, high byte first) and its signature.
            DtsTestLinkProtocol.Drive = frame => frame[0] == 0x06 ? new byte[] { frame[0], 0, 1, 1 }
                : frame[0] == 0x03 ? new byte[] { frame[0], 0, 2, 0, 9, 0, 1, 0, 2, 0, 3, 0, 0, 0, 0, 2, 0x1A, 0x2B }
                : new byte[] { frame[0], 1 };
            var modules = new XmlDocument();
            modules.LoadXml(
                "<Modules><DatabaseValue key='Protocols\\Chains'><Chains><Chain><Protocol id='dts'/><Protocol id='" + DtsTestLinkProtocol.LinkId + "'/></Chain></Chains></DatabaseValue>" +
                "<Module id='SystemDeviceModule'>" +
                "<Brick id='ProtocolsManager' type='RENLAVO.ProtMgr.Architecture.ProtocolsManagerBrick'><BrickDefinition><LoadProtocolFolder folder='Protocols'/></BrickDefinition></Brick>" +
                "<Brick id='SystemDeviceModule.CD.ExtraData.ParameterModel' type='ParametersManager.Architecture.ParametersManagerBrick'><BrickDefinition><Model file='" + Path.Combine(folder, "environment.xml") + "'/></BrickDefinition></Brick>" +
                "<Brick id='SystemDevice' type='RENLAVO.SysDev.Architecture.SystemDeviceBrick'>" +
                "<ConsumedPort id='ExtraDataParametersManager' provider='SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel' port='ParametersManager'/>" +
                "<ConsumedPort id='ProtocolsManager' provider='SystemDeviceModule#ProtocolsManager'/></Brick></Module>" +
                "<Module id='DEV#Drive'><Brick id='PM' type='ParametersManager.Architecture.ParametersManagerBrick'><BrickDefinition><Model file='" + Path.Combine(folder, "device.xml") + "'/></BrickDefinition></Brick>" +
                "<Brick id='Device' type='RENLAVO.SysDev.Architecture.DeviceBrick'>" +
                "<ConsumedPort id='ParametersManager' provider='DEV#Drive#PM'/>" +
                "<ConsumedPort id='ProtocolsManager' provider='SystemDeviceModule#ProtocolsManager'/>" +
                "<Service type='AtsOptimumDtmServices.DeviceConfigurationStateService.DeviceConfigStateServiceLauncher'/>" +
                "<Service type='AtsOptimumDtmServices.DeviceConfigurationStateService.DeviceConfigurationStateService'/></Brick></Module></Modules>");
            var savedData = new XmlDocument();
            savedData.LoadXml("<SavedData><Element id='DOM#SystemDeviceModule#ProtocolsManager'/></SavedData>");
            var kernel = new ArchitectureKernel("DOM", folder, new FilesManager("AtsOptimumDtmServicesTests", new object[] { false }));
            try
            {
                kernel.LoadModules(modules, savedData);
                Assert.True(kernel.ElementsProvider.GetElement<SystemDeviceBrick>("DOM#SystemDeviceModule#SystemDevice").ProtocolsManager.SetWorkingPhysicalProtocol(DtsTestLinkProtocol.LinkId));
                var drive = kernel.ElementsProvider.GetElement<DeviceBrick>("DOM#DEV#Drive#Device");
                var environment = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("DOM#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel").parameterManagerPort;
                IAttribute synchronized = environment.GetAttribute(ApplicativeStates + "PRM#DtmSynchronized|ATB#value");
                IAttribute dataSetChanged = environment.GetAttribute("MDL#Environment|CFG#DeviceStates|PRM#DeviceDataSetConfigurationState|ATB#value");
                var project = (DeviceConfigStateParameters)drive.ParametersManager.GetModel("DeviceParameters").GetConfiguration("DeviceConfigStateManagement").GetParameter("DeviceConfigStatePrm");

                // The launcher runs the loop on the drive until it ends.
                Assert.Equal(new object[] { true }, drive.ExecuteSynchronousDeviceService("DeviceConfigStateServiceLauncher"));
                Assert.True(kernel.ServicesManager.IsRunning("DeviceConfigurationStateService"));
                drive.EndSynchronousDeviceService("DeviceConfigStateServiceLauncher");
                Assert.True(SpinWait.SpinUntil(() => !kernel.ServicesManager.IsRunning("DeviceConfigurationStateService"), 5000));

                var state = new SteppedStateService(drive);
                Assert.True(state.BeforeRun());
                // The project holds no counters yet: the drive's configuration is another one.
                state.Step();
                Assert.Equal("NOSYNC", synchronized.AsString());
                Assert.True(dataSetChanged.AsBoolean());

                project.ConfigResetCounter = 1;
                project.ConfigLoadedCounter = 2;
                project.ConfigSavedCounter = 3;
                state.Step();
                Assert.Equal("SYNC", synchronized.AsString());
                Assert.False(dataSetChanged.AsBoolean());
                // The drive's signature is kept for the next comparisons.
                Assert.Equal("1A-2B", project.ConfigSignature);

                // A security parameter changed in the project makes it differ again.
                drive.ParametersManager.GetAttribute("MDL#DeviceParameters|CFG#DeviceConfigStateManagement|PRM#SecurityParameterStatePrm|ATB#Value").ChangeFrom(this, true);
                state.Step();
                Assert.Equal("NOSYNC", synchronized.AsString());
            }
            finally
            {
                kernel.Release();
                Directory.Delete(folder, true);
            }
        }
    }
}
