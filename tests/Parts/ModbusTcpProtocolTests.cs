using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ATS48PlusDtm.Kernel;
using DriveTransportServices.DriveTransportTypes;
using RENLAVO.ProtMgr.Architecture;
using TechnologicalKernel.DtmCore;
using Xunit;
using static Dtm.Tests.Kernel.FrameStartTests;

namespace Dtm.Tests.Parts
{
    /// <summary>The drive stand-in (stubs/Drive) started on a free loopback port with a register table.</summary>
    public sealed class DriveProcess : IDisposable
    {
        private readonly Process process;

        public DriveProcess(string configuration)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, configuration);
            string exe = Path.Combine(Path.GetDirectoryName(typeof(DriveProcess).Assembly.Location), "Drive.exe");
            process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" 0 \"" + file + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            Port = int.Parse(process.StandardOutput.ReadLine().Split(' ')[1]);
        }

        public int Port { get; }

        public void Dispose()
        {
            process.Kill();
            process.Dispose();
        }
    }

    public class ModbusTcpProtocolTests
    {
        private const string ModbusTcpId = "59629a41-285f-11db-a98b-0800200c9a66";

        /// <summary>The ATS48Plus kernel started by the frame, online through the frame's channel to the port.</summary>
        private static IProtocolsManagerPort Online(int port)
        {
            DtmWrapper kernel = StartedKernel(new ATS48PlusDtmKernel());
            kernel.SetCommunication(new global::Frame.FrameCommunication("127.0.0.1", port));
            IProtocolsManagerPort protocols = KernelOf(kernel).ElementsProvider
                .GetElement<ProtocolsManagerBrick>("ATS48Plus#SystemDeviceModule#SystemDeviceModule.CD.ProtocolsManager").protocolsManagerPort;
            Assert.Equal(ModbusTcpId, protocols.GetWorkingPhysicalProtocol());
            return protocols;
        }

        [Fact]
        public void DtsRequestsGoInModbusFramesToTheDriveAndChangeItsRegisters()
        {
            using (var drive = new DriveProcess("<Drive><Register address='3100' value='150'/><Register address='3101' value='7'/></Drive>"))
            {
                IProtocolsManagerPort protocols = Online(drive.Port);

                object[] read = protocols.ExecuteCommunicationService("ReadParamsNonCons", (ushort)3100, (ushort)9999);
                Assert.True((bool)read[0]);
                var values = (ReadParamResult[])read[1];
                Assert.Equal(150u, values[0].value);
                Assert.NotEqual(eReadWriteParam.OK, values[1].result);

                var write = new Dictionary<ushort, WriteParamArgs> { { 3101, new WriteParamArgs { value = 42, type = eType.UINT16 } } };
                Assert.True((bool)protocols.ExecuteCommunicationService("WriteParamsNonCons", write)[0]);
                Assert.Equal(42u, ((ReadParamResult[])protocols.ExecuteCommunicationService("ReadParamsNonCons", (ushort)3101)[1])[0].value);
            }
        }

        [Fact]
        public void GoingOnlineToALiveDriveStopsAtTheSignatureCheckOfTheSecurityLibrary()
        {
            using (var drive = new DriveProcess("<Drive><Register address='3100' value='150'/></Drive>"))
            {
                DtmWrapper kernel = StartedKernel(new ATS48PlusDtmKernel());
                var services = KernelOf(kernel).ServicesManager;

                // DTS counts a connection only when 053's secure connection service agrees, and that service checks the
                // code signature of the security library (not shipped) before any subcommand.
                Assert.True(services.SynchronousServiceRegistered("SecureConnectManagerService"));
                Assert.Null(services.ExecuteInternalService("SecureConnectManagerService", "CheckSecureConnectionRequired"));
                Assert.False(kernel.SetCommunication(new global::Frame.FrameCommunication("127.0.0.1", drive.Port)));
            }
        }

        [Fact]
        public void ConnectToAPortWhereNothingListensFails()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            IProtocolsManagerPort protocols = Online(port);

            Assert.Null(protocols.Connect(true, "127.0.0.1", (ushort)port, (byte)248, 2000));
            Assert.Null(protocols.ExecuteCommunicationService("GetSessionInfo"));
        }
    }
}
