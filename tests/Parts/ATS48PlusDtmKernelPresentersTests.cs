using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using ArchitectureLayer.Kernel;
using ATS48PlusDtmKernelPresenters.InformationTopologyPanel;
using CommonDtmShared.MyDevice;
using CommonTools.IO;
using GUILibraryInterfaces.BaseClassContainer;
using GUIManager.Architecture;
using ParametersManager.Architecture;
using UIMessagesLibrary.UISpecificMessages;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The ATS48Plus device communication table (006) served through the GUI manager, following the drive identification.</summary>
    public class ATS48PlusDtmKernelPresentersTests : IDisposable
    {
        private const string Identification = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#";
        private const string TopologyModel =
            "<Model id='Topology'><Configuration id='System_Current'><Configuration id='Drive_Current'><Parameter id='Drive_Identification'>" +
            "<Attribute id='Drive_FieldbusAddress' value='3'/><Attribute id='Drive_Internal Card 7 Info.Address' value='1'/>" +
            "<Attribute id='Drive_Option Board 1 Fieldbus' value='None'/><Attribute id='Drive_Option Board 1 Fieldbus Address' value=''/>" +
            "</Parameter></Configuration></Configuration></Model>";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "Ats48PlusCommunication" + Guid.NewGuid().ToString("N"));
        private ArchitectureKernel kernel;

        private GUIManagerBrick Load()
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "topology.xml"), TopologyModel);
            var modules = new XmlDocument();
            modules.LoadXml(
                "<Modules><Module id='SystemDeviceModule'>" +
                "<Brick id='SystemDeviceModule.CD.ParameterModel' type='ParametersManager.Architecture.ParametersManagerBrick'><BrickDefinition><Model file='" + Path.Combine(folder, "topology.xml") + "'/></BrickDefinition></Brick>" +
                "</Module><Module id='GUIModule'><Brick id='GUIModule.CD.GUIManager' type='GUIManager.Architecture.GUIManagerBrick'><Context>" +
                "<Panel id='DeviceCommunication' type='" + typeof(PanelContainer).FullName + "' presenter='" + typeof(Ats48PlusMyDeviceCommunicationTableBusinessPresenter).FullName + "'/>" +
                "</Context></Brick></Module></Modules>");
            kernel = new ArchitectureKernel("Ats48", folder, new FilesManager("Ats48PlusCommunicationTests", new object[] { false }));
            kernel.LoadModules(modules);
            kernel.Start();
            return kernel.ElementsProvider.GetElement<GUIManagerBrick>("Ats48#" + GUIManagerHasToBeRemove.GUIManagerName + "#GUIModule.CD.GUIManager");
        }

        private void Change(string attribute, string value)
        {
            Assert.True(kernel.ElementsProvider.GetElement<ParametersManagerBrick>("Ats48#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel")
                .parameterManagerPort.GetAttribute(Identification + attribute).ChangeFrom(this, value));
        }

        [Fact]
        public void CommunicationTable_AddsAndRemovesTheOptionCardRowAsTheFittedCardChanges()
        {
            GUIManagerBrick guiManager = Load();
            List<DeviceInformationCommunicationModel> rows = null;
            guiManager.DtmSpecificEventOccured += events =>
            {
                foreach (EventInfo info in events.OfType<EventInfo>().Where(e => e.InfoId == "DeviceCommunication"))
                {
                    rows = (List<DeviceInformationCommunicationModel>)info.Value;
                }
            };
            Assert.NotNull(guiManager.GetBusinessPresenter("DeviceCommunication"));

            // No card: the two Modbus rows with the addresses of the identification.
            Change("Drive_FieldbusAddress", "5");
            Assert.Equal(new[] { "Modbus", "Modbus HMI" }, rows.Select(r => r.Fieldbus));
            Assert.Equal(new[] { "5", "1" }, rows.Select(r => r.Address));

            Change("Drive_Option Board 1 Fieldbus", "Profibus DP");
            Change("Drive_Option Board 1 Fieldbus Address", "12");
            Assert.Equal(3, rows.Count);
            Assert.Equal("Option Card", rows[2].Material);
            Assert.Equal("Profibus DP", rows[2].Fieldbus);
            Assert.Equal("12", rows[2].Address);

            // "none", whatever its case, takes the card row out.
            Change("Drive_Option Board 1 Fieldbus", "NONE");
            Assert.Equal(new[] { "Modbus", "Modbus HMI" }, rows.Select(r => r.Fieldbus));

            // Released with the kernel, the presenter follows the identification no more.
            var card = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("Ats48#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel")
                .parameterManagerPort.GetAttribute(Identification + "Drive_Option Board 1 Fieldbus");
            kernel.Release();
            kernel = null;
            rows = null;
            card.ChangeFrom(this, "CANopen");
            Assert.Null(rows);
        }

        public void Dispose()
        {
            kernel?.Release();
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
