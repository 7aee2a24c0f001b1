using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Kernel;
using ArchitectureLayer.Services;
using Dtm.Tests.Kernel;
using TechnologicalKernel.DtmCore;
using CommonDtmFunctions.OfflineFdrTransfer;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The drives' protocol services: the online parameter writes of the AtsBasic (139), ATS48Plus (013), AtsOptimum (059) and ATVK2 (149) drives.</summary>
    [Collection("TechnoLayer.config.xml")]
    public class ProtocolServicesTests
    {
        /// <summary>Each kernel's drive module, loaded by the applied topology, holds its part's transfer and write services.</summary>
        [Theory]
        [InlineData("ATS48Plus")]
        [InlineData("AtsBasic")]
        public void TheAppliedTopologyLoadsTheDrivesProtocolServices(string domain)
        {
            DtmWrapper dtm = domain == "AtsBasic" ? new AtsBasicDtm.Kernel.AtsBasicDtmKernel() : new ATS48PlusDtm.Kernel.ATS48PlusDtmKernel();
            ArchitectureKernel kernel = FrameStartTests.KernelOf(FrameStartTests.StartedKernel(dtm));
            kernel.ElementsProvider.GetElement<RENLAVO.SysDev.Architecture.SystemDeviceBrick>(domain + "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice").ApplyTopology(true);

            var drive = kernel.ElementsProvider.GetElement<RENLAVO.SysDev.Architecture.DeviceBrick>(domain + "#DEV#Drive#DeviceModule.DD.Device");
            foreach (string serviceId in new[] { "UploadDevice", "DownloadDevice", "RefreshConfigurationDevice", "WriteSynchronizedParameter", "AfterConnectedMode" })
            {
                Assert.True(drive.SynchronousServiceExists(serviceId), serviceId);
            }
        }

        private const string Acc = "<Model id='DeviceParameters'><Configuration id='RAM'>" +
            "<Parameter id='ACC'><Attribute id='Value' type='UInt16' value='50'/><Attribute id='mbAddress' type='UInt16' value='9001'/></Parameter>" +
            "</Configuration></Model>";

        /// <summary>The DTM synchronised with the drive (the ATS48Plus writer reads the state as an enumeration).</summary>
        private const string Environment =
            "<Model id='Environment'><DataType id='YesNo' type='Enum' base='UInt32' defaultValue='YES'>" +
            "<Item id='NO' value='0' label='NO'/><Item id='YES' value='1' label='YES'/></DataType>" +
            "<Configuration id='ApplicativeStates'><Parameter id='Synchronized'><Attribute id='value' type='YesNo' value='YES'/></Parameter></Configuration></Model>";

        private static IParameter AccOf(DriveModuleKernel kernel)
        {
            return kernel.Drive.ParametersManager.GetModel("DeviceParameters").GetConfiguration("RAM").GetParameter("ACC");
        }

        private static byte[] WriteData(DriveModuleKernel kernel, int length)
        {
            byte[] request = kernel.Frames.First(f => f[0] == 0x02);
            return request.Skip(request.Length - length).ToArray();
        }

        /// <summary>
        /// The AtsOptimum writer (059) writes only while the DTM is synchronised, reports a
        /// parameter the drive refuses, and writes nothing otherwise.
        /// </summary>
        [Fact]
        public void AtsOptimumWrite_WritesWhileSynchronised_AndReportsARefusedParameter()
        {
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), Acc, string.Empty,
                       DriveModuleKernel.Services(typeof(AtsOptimumProtocolServices.Write.WriteParamsInDriveService)),
                       frame => frame[0] == 0x02 ? new byte[] { 0x02, 0, 2, 3, 0 } : null, Environment))
            {
                object[] result = kernel.Drive.ExecuteSynchronousDeviceService("WriteSynchronizedParameters", new List<IParameter> { AccOf(kernel) });

                Assert.Equal(false, result[0]);
                Assert.Equal(new[] { AccOf(kernel) }, (List<IParameter>)result[1]);
                Assert.Contains(kernel.Frames, f => f[0] == 0x02);
            }
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), Acc, string.Empty,
                       DriveModuleKernel.Services(typeof(AtsOptimumProtocolServices.Write.WriteParamsInDriveService)),
                       frame => new byte[] { frame[0], 0 }, Environment.Replace("value='YES'", "value='NO'")))
            {
                Assert.Equal(new object[] { null, null }, kernel.Drive.ExecuteSynchronousDeviceService("WriteSynchronizedParameters", new List<IParameter> { AccOf(kernel) }));
                Assert.DoesNotContain(kernel.Frames, f => f[0] == 0x02);
            }
        }

        /// <summary>A write goes to the drive at the parameter's address, followed by the commit word 8504 = 2, its low word first.</summary>
        [Fact]
        public void AtsBasicWrite_SendsTheParameterAndTheSwappedCommitWord()
        {
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), Acc, string.Empty,
                       DriveModuleKernel.Services(typeof(AtsBasicProtocolServices.Write.WriteParamDriveService)),
                       frame => frame[0] == 0x02 ? new byte[] { 0x02, 0, 2, 0, 0 } : null, Environment))
            {
                object[] result = kernel.Drive.ExecuteSynchronousDeviceService("WriteSynchronizedParameter", AccOf(kernel));

                Assert.Equal(true, result[0]);
                Assert.Empty((List<IParameter>)result[1]);
                Assert.Equal(new byte[] { 2, 0x23, 0x29, 1, 0, 50, 0x21, 0x38, 2, 0, 2, 0, 0 }, WriteData(kernel, 13));
            }
        }

        /// <summary>A negative signed value is written as its two's-complement word.</summary>
        [Fact]
        public void AtsBasicWrite_SendsANegativeSignedValueAsItsTwosComplement()
        {
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), Acc.Replace("type='UInt16' value='50'", "type='Int16' value='-5'"), string.Empty,
                       DriveModuleKernel.Services(typeof(AtsBasicProtocolServices.Write.WriteParamDriveService)),
                       frame => frame[0] == 0x02 ? new byte[] { 0x02, 0, 2, 0, 0 } : null, Environment))
            {
                object[] result = kernel.Drive.ExecuteSynchronousDeviceService("WriteSynchronizedParameter", AccOf(kernel));

                Assert.Equal(true, result[0]);
                Assert.Equal(new byte[] { 0xFF, 0xFB }, WriteData(kernel, 13).Skip(4).Take(2));
            }
        }

        /// <summary>A value the drive refuses is reported and goes back to the value last persisted.</summary>
        [Fact]
        public void AtsBasicWrite_AValueTheDriveRefusesGoesBackToItsPersistedValue()
        {
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), Acc, string.Empty,
                       DriveModuleKernel.Services(typeof(AtsBasicProtocolServices.Write.WriteParamDriveService)),
                       frame => frame[0] == 0x02 ? new byte[] { 0x02, 0, 2, 3, 0 } : null, Environment))
            {
                IParameter acc = AccOf(kernel);
                acc.GetAttribute("Value").ChangeFrom(this, (ushort)80);

                object[] result = kernel.Drive.ExecuteSynchronousDeviceService("WriteSynchronizedParameter", acc);

                Assert.Equal(false, result[0]);
                Assert.Equal(new[] { acc }, (List<IParameter>)result[1]);
                Assert.Equal(new byte[] { 0, 80 }, WriteData(kernel, 13).Skip(4).Take(2));
                Assert.Equal("50", acc.GetAttribute("Value").AsString());
            }
        }

        /// <summary>
        /// Two parameters bound to one address go out as one entry, so the drive's statuses stay
        /// matched to the addresses sent: a refusal of the next address names that parameter.
        /// </summary>
        [Theory]
        [InlineData(typeof(AtsBasicProtocolServices.Write.WriteParamDriveService), "WriteSynchronizedParameter")]
        [InlineData(typeof(AtsBasicProtocolServices.Write.WriteParamsInDriveService), "WriteSynchronizedParameters")]
        [InlineData(typeof(AtsOptimumProtocolServices.Write.WriteParamsInDriveService), "WriteSynchronizedParameters")]
        [InlineData(typeof(Ats48PlusProtocolServices.Write.WriteParamDriveService), "WriteSynchronizedParameter")]
        [InlineData(typeof(AtvK2ProtocolServices.Write.WriteParamsInDriveService), "WriteSynchronizedParameters")]
        public void Write_TwoParametersAtOneAddress_ARefusalNamesTheParameterOfTheRefusedAddress(Type service, string serviceId)
        {
            string model = Acc.Replace("</Configuration>",
                "<Parameter id='DEC'><Attribute id='Value' type='UInt16' value='60'/><Attribute id='mbAddress' type='UInt16' value='9001'/></Parameter>" +
                "<Parameter id='LSP'><Attribute id='Value' type='UInt16' value='70'/><Attribute id='mbAddress' type='UInt16' value='9002'/></Parameter></Configuration>");
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), model, string.Empty, DriveModuleKernel.Services(service),
                       frame => frame[0] == 0x02 ? new byte[] { 0x02, 0, 3, 0, 3, 0 } : null, Environment))
            {
                IConfiguration ram = kernel.Drive.ParametersManager.GetModel("DeviceParameters").GetConfiguration("RAM");
                var parameters = new List<IParameter> { ram.GetParameter("ACC"), ram.GetParameter("DEC"), ram.GetParameter("LSP") };

                object[] result = kernel.Drive.ExecuteSynchronousDeviceService(serviceId, parameters);

                Assert.Equal(false, result[0]);
                Assert.Equal(new[] { parameters[2] }, (List<IParameter>)result[1]);
            }
        }

        /// <summary>A value the drive refuses is reported by its parameter's name, though its write is queued again.</summary>
        [Theory]
        [InlineData(typeof(AtsBasicProtocolServices.Write.WriteParamDriveService))]
        [InlineData(typeof(Ats48PlusProtocolServices.Write.WriteParamDriveService))]
        [InlineData(typeof(BelroRa.Write.FortisWriteParamInDriveV1))]
        public void Write_AValueTheDriveRefusesIsReportedByName(Type service)
        {
            // The Fortis writer reads the synchronised state under the environment's States.
            string environment = Environment.Replace("</Model>", "<Configuration id='States'><Configuration id='ApplicativeStates'><Parameter id='Synchronized'>" +
                "<Attribute id='value' type='YesNo' value='YES'/></Parameter></Configuration></Configuration></Model>");
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), Acc, string.Empty, DriveModuleKernel.Services(service),
                       frame => frame[0] == 0x02 ? new byte[] { 0x02, 0, 2, 3, 0 } : null, environment))
            {
                var errors = new List<string>();
                ((ServicesManager)kernel.Kernel.ServicesManager).ErrorNotified += (level, message) => errors.Add(message);

                Assert.Equal(false, kernel.Drive.ExecuteSynchronousDeviceService("WriteSynchronizedParameter", AccOf(kernel))[0]);
                Assert.Contains(errors, e => e.Contains("ACC"));
            }
        }

        /// <summary>The ATS48Plus writer sends the parameter and the commit word as one word each, and nothing while the DTM is not synchronised.</summary>
        [Fact]
        public void Ats48PlusWrite_SendsTheParameterOnlyWhileSynchronised()
        {
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), Acc, string.Empty,
                       DriveModuleKernel.Services(typeof(Ats48PlusProtocolServices.Write.WriteParamDriveService)),
                       frame => frame[0] == 0x02 ? new byte[] { 0x02, 0, 2, 0, 0 } : null, Environment))
            {
                object[] result = kernel.Drive.ExecuteSynchronousDeviceService("WriteSynchronizedParameter", AccOf(kernel));

                Assert.Equal(true, result[0]);
                Assert.Equal(new byte[] { 2, 0x23, 0x29, 1, 0, 50, 0x21, 0x38, 1, 0, 2 }, WriteData(kernel, 11));

                kernel.SystemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ApplicativeStates|PRM#Synchronized|ATB#value")
                    .ChangeFromString(this, "NO", true);
                kernel.Drive.ExecuteSynchronousDeviceService("WriteSynchronizedParameter", AccOf(kernel));
                Assert.Single(kernel.Frames.Where(f => f[0] == 0x02));
            }
        }
    
        /// <summary>A drive part's parameter file body, as the test gives it.</summary>
        private sealed class PrmTransfer : PrmFileTransferService
        {
            public PrmTransfer(IArchitectureElement owner, byte[] body) : base(owner)
            {
                Body = body;
            }

            private byte[] Body { get; }

            protected override byte[] PreparePrmFileBody() => Body;
        }

        /// <summary>
        /// The offline FDR transfer hands the frame the parameter file (the standard header, its size
        /// field holding the body's length, then the body) as base64 download data; with no body
        /// it fails and sends nothing.
        /// </summary>
        [Fact]
        public void PrmFileTransfer_HandsTheFrameTheHeaderAndBody_AndSendsNothingWithoutABody()
        {
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), Acc, string.Empty, string.Empty))
            {
                var sent = new List<Tuple<string, string>>();
                ((ServicesManager)kernel.Kernel.ServicesManager).ExternalServicesHandler = (id, arguments) =>
                {
                    sent.Add(Tuple.Create(id, (string)arguments[0]));
                    return new object[] { true, string.Empty };
                };

                Assert.Equal(new object[] { true }, new PrmTransfer(kernel.Drive, new byte[] { 7, 8, 9 }).Execute());

                Assert.Equal("OnDownloadData ", sent.Single().Item1);
                XElement stream = XDocument.Parse(sent.Single().Item2).Descendants("Stream").Single();
                byte[] file = Convert.FromBase64String(stream.Attribute("dataStream").Value);
                Assert.Equal("83", stream.Attribute("dataSize").Value);
                Assert.Equal(new byte[] { 1, 0, 0, 0, 0, 3 }, file.Skip(58).Take(6));
                Assert.Equal(new byte[] { 7, 8, 9 }, file.Skip(80));

                Assert.Equal(new object[] { false }, new PrmTransfer(kernel.Drive, null).Execute());
                Assert.Single(sent);
            }
        }
    }
}
