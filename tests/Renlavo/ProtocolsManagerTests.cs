using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Kernel;
using ArchitectureLayer.Services;
using CommonTools.IO;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.ProtMgr.Communication;
using Xunit;

namespace Dtm.Tests.Renlavo
{
    /// <summary>
    /// A serial fieldbus protocol plug-in that the EtherNet/IP physical protocol carries: its one
    /// request reads a register, frame [0x03, address], reply [value].
    /// </summary>
    public class ModbusSerialTestProtocol : Protocol
    {
        public const string ModbusSerialId = "59629a40-285f-11db-a98b-0800200c9a66";

        public ModbusSerialTestProtocol(IKernel kernel, ProtocolsManagerBrick protocolsManager)
            : base(ModbusSerialId, kernel, protocolsManager)
        {
            RegisterRequest(new ReadRegisterRequest(this, kernel));
        }

        public override string GetDataToSave() => string.Empty;

        public override void LoadSavedData(string dataToLoad) { }

        protected override bool CanAcceptRequest() => true;

        private class ReadRegisterRequest : Request
        {
            public ReadRegisterRequest(Protocol owner, IKernel kernel) : base("ReadRegister", owner, kernel) { }

            public override byte[] EncodeInNativeFormat(params object[] arguments) => new byte[] { 0x03, Convert.ToByte(arguments[0]) };

            public override object[] DecodeFromNativeFormat(byte[] response) => new object[] { (int)response[0] };
        }
    }

    public class ProtocolsManagerTests
    {
        private const string EtherNetIPId = "6cd80f51-019d-4e60-aeac-b10144943b4b";

        private static readonly string Configuration =
            "<Modules>" +
            "<DatabaseValue key='Protocols\\Chains'><Chains><Chain>" +
            "<Protocol id='" + ModbusSerialTestProtocol.ModbusSerialId + "'/><Protocol id='" + EtherNetIPId + "'/>" +
            "</Chain></Chains></DatabaseValue>" +
            "<Module id='SystemDeviceModule'>" +
            "<Brick id='ProtocolsManager' type='RENLAVO.ProtMgr.Architecture.ProtocolsManagerBrick'>" +
            "<BrickDefinition><LoadProtocolFolder folder='Protocols'/></BrickDefinition>" +
            "</Brick></Module></Modules>";

        /// <summary>The requests the technological kernel received, and the data exchange status it answers.</summary>
        private readonly List<string> comRequests = new List<string>();
        private string dataExchangeStatus = "0";

        /// <summary>
        /// Loads the protocols manager brick from the modules configuration, with the protocol
        /// assemblies installed in the Protocols folder beside the binaries, and plays the
        /// technological kernel's part of the "ComRequest" service.
        /// </summary>
        private IProtocolsManagerPort LoadProtocolsManager()
        {
            string binFolder = Path.Combine(Path.GetTempPath(), "RenlavoTests" + Guid.NewGuid().ToString("N"));
            string protocolsFolder = Path.Combine(binFolder, "Protocols");
            Directory.CreateDirectory(protocolsFolder);
            foreach (Type type in new[] { typeof(ProtocolsManagerBrick), typeof(ModbusSerialTestProtocol) })
            {
                File.Copy(type.Assembly.Location, Path.Combine(protocolsFolder, Path.GetFileName(type.Assembly.Location)));
            }

            ArchitectureKernel kernel = new ArchitectureKernel("DOM", binFolder, new FilesManager("RenlavoTests", new object[] { false }));
            ((ServicesManager)kernel.ServicesManager).ExternalServicesHandler = TechnologicalKernel;
            XmlDocument configuration = new XmlDocument();
            configuration.LoadXml(Configuration);
            // The project saved the extended identifier of the EtherNet/IP link.
            XmlDocument savedData = new XmlDocument();
            savedData.LoadXml("<SavedData><Element id='DOM#SystemDeviceModule#ProtocolsManager'><ProtocolManager>" +
                "<protocol_" + EtherNetIPId + ">192.168.1.10</protocol_" + EtherNetIPId + "></ProtocolManager></Element></SavedData>");
            kernel.LoadModules(configuration, savedData);
            return kernel.ElementsProvider.GetElement<ProtocolsManagerBrick>("DOM#SystemDeviceModule#ProtocolsManager").protocolsManagerPort;
        }

        private object[] TechnologicalKernel(string serviceId, object[] arguments)
        {
            Assert.Equal("ComRequest", serviceId);
            XmlDocument request = new XmlDocument();
            request.LoadXml((string)arguments[0]);
            XmlElement root = request.DocumentElement;
            comRequests.Add(root.Name + ":" + root.GetAttribute("extendedIdentifier") + root.GetAttribute("communicationReference") + ":" + root.GetAttribute("byteArray"));
            switch (root.Name)
            {
                case "EIPConnectRequest":
                    return new object[] { "<EIPConnectResponse communicationReference='c1'/>" };
                case "EIPDisconnectRequest":
                    return new object[] { "<EIPDisconnectResponse communicationReference='c1'/>" };
                case "EIPDataExchangeRequest":
                    return new object[] { "<EIPDataExchangeResponse statusCode='" + dataExchangeStatus + "' byteArray='2A'/>" };
            }
            return new object[] { "<Error type='unknown request'/>" };
        }

        [Fact]
        public void ChainFromConfigurationCarriesAServiceOverTheDefaultConnection()
        {
            IProtocolsManagerPort port = LoadProtocolsManager();

            Assert.Contains(EtherNetIPId, port.GetPhysicalProtocolsList());
            Assert.True(port.SetWorkingPhysicalProtocol(EtherNetIPId));
            Assert.Equal(ModbusSerialTestProtocol.ModbusSerialId, port.GetActiveProtocol());
            Assert.Equal(EtherNetIPId, port.GetWorkingPhysicalProtocol());

            Assert.Equal(new object[] { 42 }, port.ExecuteCommunicationService("ReadRegister", 5));
            Assert.Equal(new[] { "EIPConnectRequest:192.168.1.10:", "EIPDataExchangeRequest:c1:0305" }, comRequests);

            // Deselecting the chain closes the default connection it opened.
            Assert.True(port.SetWorkingPhysicalProtocol(null));
            Assert.Equal("EIPDisconnectRequest:c1:", comRequests[2]);
            Assert.Null(port.GetActiveProtocol());
        }

        [Fact]
        public void FieldbusErrorGivesNoResultAndBecomesTheLastError()
        {
            IProtocolsManagerPort port = LoadProtocolsManager();
            port.SetWorkingPhysicalProtocol(EtherNetIPId);
            dataExchangeStatus = "136";

            Assert.Null(port.ExecuteCommunicationService("ReadRegister", 1));
            Assert.Equal("8", port.GetLastErrorCode());
            Assert.Equal("MODBUS ILLEGAL FUNCTION", port.GetLastErrorDescription());

            // While a release is requested, no service goes out.
            Assert.True(port.RequestToReleaseProtocol());
            Assert.False(port.LockProtocol());
            Assert.Null(port.ExecuteCommunicationService("ReadRegister", 1));
            Assert.Equal(2, comRequests.Count);
        }

        [Fact]
        public void ChainsAreCheckedAgainstTheirSchemaAndTheLoadedProtocols()
        {
            IProtocolsManagerPort port = LoadProtocolsManager();

            Assert.Throws<XmlSchemaValidationException>(() => port.AddProtocolChains("<Chains><Chain/></Chains>"));
            Assert.Throws<KeyNotFoundException>(() => port.AddProtocolChains("<Chains><Chain><Protocol id='unknown'/></Chain></Chains>"));

            port.RemoveProtocolChains("<ChainsToRemove><Chain physProtocolId='" + EtherNetIPId + "'/></ChainsToRemove>");
            Assert.Empty(port.GetPhysicalProtocolsList());
        }
    }
}
