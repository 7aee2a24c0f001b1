using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ArchitectureLayer.Kernel;
using ArchitectureLayer.Services;
using CommonTools.IO;
using Dtm.Tests.Renlavo;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The drive's step before the connected mode, as a product derives it (149), with no services to start.</summary>
    public class DriveBeforeSynchro : CommonDtmServices.Connect.BeforeSynchroDriveService
    {
        public DriveBeforeSynchro(IServiceOwner serviceOwner) : base(serviceOwner) { }

        protected override List<string> ServicesToStartAndStop => new List<string>();
    }

    /// <summary>
    /// The common step before the connected mode (094): it reads the drive's configuration state,
    /// flags a data set that differs from the project's, opens the session and publishes the
    /// connection status.
    /// </summary>
    [Collection("ArchitectureKernel")]
    public class CommonDtmServicesTests
    {
        private const string Environment =
            "<Model id='Environment'><Configuration id='ApplicativeStates'><Parameter id='ConnexionStatus'><Attribute id='value' type='UInt32' value='0'/></Parameter></Configuration>" +
            "<Configuration id='DeviceStates'><Parameter id='DeviceDataSetConfigurationState'><Attribute id='value' type='Boolean' value='false'/></Parameter></Configuration></Model>";

        private const string Device =
            "<Model id='DeviceParameters'><Configuration id='DeviceConfigStateManagement'>" +
            "<Parameter id='DeviceConfigStatePrm' class='CommonParameterTemplates.DeviceConfigStateParameters'/></Configuration></Model>";

        [Fact]
        public void BeforeConnectedModeFlagsADriveConfigurationTheProjectDoesNotHoldAndConnects()
        {
            var reads = new List<byte[]>();
            // Session 1; ReadObjects answers the counters 1, 2, 3 and a two-byte signature.
            DtsTestLinkProtocol.Drive = frame =>
            {
                switch (frame[0])
                {
                    case 0x06: return new byte[] { frame[0], 0, 1, 1 };
                    case 0x03:
                        reads.Add(frame);
                        return new byte[] { frame[0], 0, 2, 0, 6, 0, 1, 0, 2, 0, 3, 0, 2, 0x1A, 0x2B };
                    default: return new byte[] { frame[0], 1 };
                }
            };
            WithDrive((drive, changed, status) =>
            {
                Assert.Equal(new object[] { true }, drive.ExecuteSynchronousDeviceService("BeforeConnectedMode"));

                // The counters and the signature objects are read in one request.
                Assert.Single(reads);
                Assert.Equal(new byte[] { 2, 0x09, 0xA1, 0x09, 0xA2 }, new ArraySegment<byte>(reads[0], reads[0].Length - 5, 5));
                Assert.True(changed.AsBoolean());
                Assert.Equal("1", status.AsString());
            });
        }

        [Fact]
        public void BeforeConnectedModeDoesNotConnectWhenTheDriveOpensNoSession()
        {
            // The drive answers the session request with no session.
            DtsTestLinkProtocol.Drive = frame => frame[0] == 0x06 ? new byte[] { frame[0], 0, 0, 1 } : new byte[] { frame[0], 1 };
            WithDrive((drive, changed, status) =>
            {
                Assert.Equal(new object[] { false }, drive.ExecuteSynchronousDeviceService("BeforeConnectedMode"));
                Assert.Equal("0", status.AsString());
            });
        }

        private static void WithDrive(Action<DeviceBrick, IAttribute, IAttribute> test)
        {
            string folder = Path.Combine(Path.GetTempPath(), "CommonDtmServices" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Protocols"));
            foreach (Type type in new[] { typeof(ProtocolsManagerBrick), typeof(DtsTestLinkProtocol) })
            {
                File.Copy(type.Assembly.Location, Path.Combine(folder, "Protocols", Path.GetFileName(type.Assembly.Location)));
            }
            File.WriteAllText(Path.Combine(folder, "environment.xml"), Environment);
            File.WriteAllText(Path.Combine(folder, "device.xml"), Device);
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
                DriveModuleKernel.Services(typeof(DriveBeforeSynchro)) + "</Brick></Module></Modules>");
            var savedData = new XmlDocument();
            savedData.LoadXml("<SavedData><Element id='DOM#SystemDeviceModule#ProtocolsManager'/></SavedData>");
            var kernel = new ArchitectureKernel("DOM", folder, new FilesManager("CommonDtmServicesTests", new object[] { false }));
            try
            {
                kernel.LoadModules(modules, savedData);
                var system = kernel.ElementsProvider.GetElement<SystemDeviceBrick>("DOM#SystemDeviceModule#SystemDevice");
                var drive = kernel.ElementsProvider.GetElement<DeviceBrick>("DOM#DEV#Drive#Device");
                Assert.True(system.ProtocolsManager.SetWorkingPhysicalProtocol(DtsTestLinkProtocol.LinkId));
                var environment = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("DOM#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
                var changed = (IAttribute)environment.GetElement("MDL#Environment|CFG#DeviceStates|PRM#DeviceDataSetConfigurationState|ATB#value");
                var status = (IAttribute)environment.GetElement("MDL#Environment|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value");

                test(drive, changed, status);
            }
            finally
            {
                kernel.Release();
                Directory.Delete(folder, true);
            }
        }
    }
}
