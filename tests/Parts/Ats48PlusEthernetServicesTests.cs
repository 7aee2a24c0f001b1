using System.Reflection;
using System.Xml;
using ArchitectureLayer;
using ArchitectureLayer.Kernel;
using ATS48PlusDtm.Kernel;
using Ats48PlusSystemServices;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;
using TechnologicalKernel.DtmCore;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The ATS48Plus Ethernet services (009) on the drive of a started ATS48Plus kernel.</summary>
    [Collection("TechnoLayer.config.xml")]
    public class Ats48PlusEthernetServicesTests
    {
        private static ArchitectureKernel StartedKernelWithDrive()
        {
            ATS48PlusDtmKernel dtm = new ATS48PlusDtmKernel();
            Assert.NotNull(new global::Frame.Frame().StartDtm(dtm));
            object layer = typeof(DtmWrapper).GetField("archiLayer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dtm);
            ArchitectureKernel kernel = ((ArchiLayer)layer).Kernel;
            kernel.ElementsProvider.GetElement<SystemDeviceBrick>("ATS48Plus#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice").ApplyTopology(true);
            return kernel;
        }

        [Fact]
        public void PrintService_WritesTheEthernetTableItsDataSourceNames_AndAnEmptyTableOtherwise()
        {
            ArchitectureKernel kernel = StartedKernelWithDrive();

            var printed = (string)kernel.ServicesManager.ExecuteInternalService("CustomDataToPrint", new object[] { null, "Ethernet", "EtherNetIPModbusTCPCustom" })[0];
            var empty = (string)kernel.ServicesManager.ExecuteInternalService("CustomDataToPrint", new object[] { null, "Ethernet", "Other" })[0];

            Assert.Contains("Ethernet", printed);
            new XmlDocument().LoadXml(printed);
            Assert.Contains("\"Empty\"", empty);
            Assert.DoesNotContain("\"Empty\"", printed);
        }

        [Fact]
        public void OptionBoardReference_FollowsTheOptionWordsLastKnown_WhenTheDriveCannotBeRead()
        {
            ArchitectureKernel kernel = StartedKernelWithDrive();
            var system = kernel.ElementsProvider.GetElement<SystemDeviceBrick>("ATS48Plus#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice");
            var drive = kernel.ElementsProvider.GetElement<DeviceBrick>("ATS48Plus#DEV#Drive#DeviceModule.DD.Device");
            IParametersManagerPort topology = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("ATS48Plus#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel").parameterManagerPort;
            IAttribute reference = topology.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB1_Current|PRM#OB1_Identification|ATB#OB1_Reference");
            IAttribute mlf = topology.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_MLFA1");

            // Nothing known: the generic reference.
            new OptionBoardDataHandler(drive, system).UpdateOptionBoardReference();
            Assert.Equal("VW3A372x", reference.AsString());

            Assert.True(mlf.ChangeFrom(this, "0", true));
            new OptionBoardDataHandler(drive, system).UpdateOptionBoardReference();
            Assert.Equal("VW3A3720", reference.AsString());

            Assert.True(mlf.ChangeFrom(this, "1", true));
            new OptionBoardDataHandler(drive, system).UpdateOptionBoardReference();
            Assert.Equal("VW3A372x", reference.AsString());
        }
    }
}
