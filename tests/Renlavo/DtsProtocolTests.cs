using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Xml;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Kernel;
using CommonTools.IO;
using DriveTransportServices.DriveTransportTypes;
using FMP.FileTransfert;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.ProtMgr.Communication;
using RENLAVO.ProtMgr.CommunicationData;
using Xunit;
using static QuaveFen.ModbusSecurityManager;

namespace Dtm.Tests.Renlavo
{
    /// <summary>
    /// A link that carries the DTS protocol to a simulated drive; like a fieldbus layer, it puts a
    /// request's own header on the frame when the request manages one.
    /// </summary>
    public class DtsTestLinkProtocol : PhysicalProtocol
    {
        public const string LinkId = "dts-test-link";

        [ThreadStatic]
        public static Func<byte[], byte[]> Drive;

        /// <summary>The link last loaded on this thread.</summary>
        [ThreadStatic]
        public static DtsTestLinkProtocol Last;

        public DtsTestLinkProtocol(IKernel kernel, ProtocolsManagerBrick protocolsManager)
            : base(LinkId, kernel, protocolsManager)
        {
            Last = this;
            RegisterProtocolEncapsulation("DTS", frame => Drive?.Invoke(frame),
                (frame, request) => request is ISpecialHeaderManagement header ? header.DecapsulateInParentHeaderFrame(frame) : frame,
                (info, frame, request) => request is ISpecialHeaderManagement header ? header.EncapsulateInParentHeaderFrame(frame) : frame);
        }

        protected override bool CanAcceptRequest() => true;
        protected override bool ConnectDefault() => true;
        protected override bool DisconnectDefault() => true;
        protected override void AbortDefault() { }
        protected override ConnectionParams CreateConnectionParams(params object[] arguments) => null;
        protected override string GetConnectionIdFromDisconnect(params object[] arguments) => null;
        protected override string GetConnectionIdFromAbort(params object[] arguments) => null;
        public override bool SetUserConnectionInfo(XmlReader inputReader) => true;
        public override string GetUserConnectionInfoAsXml() => string.Empty;
        public override object[] GetUserConnectionInfoAsObjects() => new object[0];
        public override string GetDataToSave() => string.Empty;
        public override void LoadSavedData(string dataToLoad) { }
    }

    public class DtsProtocolTests
    {
        private const byte SessionId = 5;
        private readonly List<byte[]> frames = new List<byte[]>();

        /// <summary>The drive's file "f" and what it answers to services the test does not set.</summary>
        private readonly byte[] driveFile = Enumerable.Range(0, 250).Select(i => (byte)i).ToArray();

        /// <summary>
        /// Loads the system device's protocols manager with the DTS chain from its configuration,
        /// the protocol assemblies installed in the Protocols folder, and selects the chain.
        /// </summary>
        private IProtocolsManagerPort LoadDtsChain(Func<byte[], byte[]> drive)
        {
            string binFolder = Path.Combine(Path.GetTempPath(), "DtsTests" + Guid.NewGuid().ToString("N"));
            string protocolsFolder = Path.Combine(binFolder, "Protocols");
            Directory.CreateDirectory(protocolsFolder);
            foreach (Type type in new[] { typeof(ProtocolsManagerBrick), typeof(DtsTestLinkProtocol) })
            {
                File.Copy(type.Assembly.Location, Path.Combine(protocolsFolder, Path.GetFileName(type.Assembly.Location)));
            }
            DtsTestLinkProtocol.Drive = frame =>
            {
                frames.Add(frame);
                return drive(frame);
            };

            var kernel = new ArchitectureKernel("DOM", binFolder, new FilesManager("DtsTests", new object[] { false }));
            var configuration = new XmlDocument();
            configuration.LoadXml(
                "<Modules><DatabaseValue key='Protocols\\Chains'><Chains><Chain>" +
                "<Protocol id='dts'/><Protocol id='" + DtsTestLinkProtocol.LinkId + "'/>" +
                "</Chain></Chains></DatabaseValue>" +
                "<Module id='SystemDeviceModule'><Brick id='ProtocolsManager' type='RENLAVO.ProtMgr.Architecture.ProtocolsManagerBrick'>" +
                "<BrickDefinition><LoadProtocolFolder folder='Protocols'/></BrickDefinition></Brick></Module></Modules>");
            var savedData = new XmlDocument();
            savedData.LoadXml("<SavedData><Element id='DOM#SystemDeviceModule#ProtocolsManager'/></SavedData>");
            kernel.LoadModules(configuration, savedData);
            IProtocolsManagerPort port = kernel.ElementsProvider.GetElement<ProtocolsManagerBrick>("DOM#SystemDeviceModule#ProtocolsManager").protocolsManagerPort;
            Assert.True(port.SetWorkingPhysicalProtocol(DtsTestLinkProtocol.LinkId));
            return port;
        }

        /// <summary>Opens session 5 with modifications allowed; answers the other services with the reply given.</summary>
        private static Func<byte[], byte[]> Drive(Func<byte[], byte[]> services)
        {
            return frame => frame[0] == (byte)eDTSService.OpenSession ? new byte[] { frame[0], 0, SessionId, 1 } : services(frame);
        }

        [Fact]
        public void ReadParamsNonConsOpensASessionAndDecodesEachParameter()
        {
            IProtocolsManagerPort port = LoadDtsChain(Drive(frame => new byte[] { frame[0], 0, 2, 0, 0x01, 0x2C, 3, 0, 0 }));

            object[] result = port.ExecuteCommunicationService("ReadParamsNonCons", (ushort)0x0C81, (short)-2);

            // Open session (session 0), then the read in session 5 by the admin requester.
            Assert.Equal(new byte[] { 0x06, 0, 0, 1, 1 }, frames[0]);
            Assert.Equal(new byte[] { 0x01, SessionId, 0, 1, 1, 2, 0x0C, 0x81, 0xFF, 0xFE }, frames[1]);
            Assert.True((bool)result[0]);
            var values = (ReadParamResult[])result[1];
            Assert.Equal(new uint[] { 300, 0 }, values.Select(v => v.value));
            Assert.Equal(eReadWriteParam.OK, values[0].result);
            Assert.Equal(3, (int)values[1].result);
        }

        [Fact]
        public void RefusedOrForeignRepliesGiveNoValues()
        {
            IProtocolsManagerPort port = LoadDtsChain(Drive(frame => new byte[] { frame[0], (byte)eResponseCode.INVALIDSESSION }));
            Assert.Equal(new object[] { false, null }, port.ExecuteCommunicationService("ReadParamsNonCons", 1));

            port = LoadDtsChain(Drive(frame => new byte[] { 0x03, 0, 1, 0, 0, 0 }));
            Assert.Equal(new object[] { false, null }, port.ExecuteCommunicationService("ReadParamsNonCons", 1));
        }

        [Fact]
        public void SessionInfoAndClosingTheSession()
        {
            IProtocolsManagerPort port = LoadDtsChain(Drive(frame =>
                frame[0] == (byte)eDTSService.GetSessionInfo ? new byte[] { frame[0], 0, SessionId, 0 } : new byte[] { frame[0], 0 }));

            Assert.Equal(new object[] { SessionId, false }, port.ExecuteCommunicationService("GetSessionInfo"));
            Assert.Equal(new object[] { true }, port.ExecuteCommunicationService("CloseSession", true));
            Assert.Equal(new byte[] { 0x07, SessionId, 0, 1, 1 }, frames[2]);

            // As after a login check: once a reset is required, the next request opens a new session first.
            Assert.Equal(new object[] { true }, port.ExecuteCommunicationService("SessionResetRequired", true));
            port.ExecuteCommunicationService("GetSessionInfo");
            Assert.Equal((byte)eDTSService.OpenSession, frames[3][0]);
        }

        [Fact]
        public void UploadFileReadsTheFileChunkByChunkAndClosesIt()
        {
            int offset = 0;
            IProtocolsManagerPort port = LoadDtsChain(Drive(frame =>
            {
                switch ((FileManagerRequest)frame[5])
                {
                    case FileManagerRequest.OpenFile:
                        return frame[6] == 'r' && System.Text.Encoding.UTF8.GetString(frame, 7, frame.Length - 7) == "f" ? new byte[] { frame[0], 0, 9 } : new byte[] { frame[0], 2 };
                    case FileManagerRequest.ReadFile:
                        int count = Math.Min((frame[7] << 8) | frame[8], driveFile.Length - offset);
                        byte[] reply = new byte[] { frame[0], 0 }.Concat(driveFile.Skip(offset).Take(count)).ToArray();
                        offset += count;
                        return reply;
                    default:
                        return new byte[] { frame[0], 0 };
                }
            }));
            var args = new FileTransferArgs { FilePath = "f", FileOpenMode = "r" };

            object[] result = port.ExecuteCommunicationService("UploadFile", new object[] { args });

            Assert.True((bool)result[0]);
            Assert.Equal(driveFile, (byte[])result[1]);
            Assert.Equal(250u, args.NumberOfByteTransferred);
            Assert.False(args.OperationAborted);
            // Open, three reads (200, 50, end of file) and the close of handle 9.
            Assert.Equal(new byte[] { 0x13, SessionId, 0, 1, 1, (byte)FileManagerRequest.CloseFile, 9 }, frames.Last());
            Assert.Equal(6, frames.Count);

            result = port.ExecuteCommunicationService("UploadFile", new object[] { new FileTransferArgs { FilePath = "missing", FileOpenMode = "r" } });
            Assert.False((bool)result[0]);
            Assert.Equal("OpenFile failed: missing", result[2]);
        }

        [Fact]
        public void SecureRecordGoesWithTheSecureFunctionCodeAndItsAnswerComesBackUnwrapped()
        {
            IProtocolsManagerPort port = LoadDtsChain(frame => new byte[] { 0x53, 0x17, 0x03 });
            var dts = (RENLAVO.DTSProtocol.DTSProtocol)DtsTestLinkProtocol.Last.ParentProtocol;

            Assert.True(dts.SendRequestCallback(new byte[] { 0x16, 0x03, 0x01 }, out byte[] reply, 0x53));

            Assert.Equal(new byte[] { 0x53, 0x16, 0x03, 0x01 }, frames.Single());
            Assert.Equal(new byte[] { 0x17, 0x03 }, reply);
        }

        [Fact]
        public void LoginWithoutAUserNameIsRefusedBeforeAnythingIsSent()
        {
            IProtocolsManagerPort port = LoadDtsChain(frame => throw new InvalidOperationException("nothing may be sent"));
            var password = new SecureString();
            password.AppendChar('x');

            Assert.Equal(new object[] { false, E_SECURITY_CODE.MODBUS_CODE_INVALID_PARAMETER }, port.ExecuteCommunicationService("PasswordLogin", "", password));
            Assert.Empty(frames);
        }

        [Fact]
        public void ABannerWriteTheLinkFailsIsNotReportedAsWritten()
        {
            IProtocolsManagerPort port = LoadDtsChain(frame => throw new IOException("link lost"));
            var banner = new Tools.CyberSecurity.SystemUseNotificationDataModel { BannerPolicyHeaderContent = "Authorised use only", BannerPolicyBodyContent = "Activity is logged." };

            Assert.NotEqual(E_SECURITY_CODE.SECURITY_CODE_OK, port.ExecuteCommunicationService("SetContentOfHeaderForBannerPolicy", banner)[0]);
            Assert.NotEqual(E_SECURITY_CODE.SECURITY_CODE_OK, port.ExecuteCommunicationService("SetContentOfBodyForBannerPolicy", banner)[0]);
        }
    }
}
