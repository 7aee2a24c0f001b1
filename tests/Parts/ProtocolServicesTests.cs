using System.Collections.Generic;
using System.Linq;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The drives' protocol services: the online parameter writes of the AtsBasic (139) and ATS48Plus (013) drives.</summary>
    public class ProtocolServicesTests
    {
        private const string Acc = "<Model id='DeviceParameters'><Configuration id='RAM'>" +
            "<Parameter id='ACC'><Attribute id='Value' type='UInt16' value='50'/><Attribute id='mbAddress' type='UInt16' value='9001'/></Parameter>" +
            "</Configuration></Model>";

        /// <summary>The ATS48Plus writer reads the synchronisation state as an enumeration.</summary>
        private const string EnumEnvironment =
            "<Model id='Environment'><DataType id='YesNo' type='Enum' base='UInt32' defaultValue='YES'>" +
            "<Item id='NO' value='0' label='NO'/><Item id='YES' value='1' label='YES'/></DataType>" +
            "<Configuration id='ApplicativeStates'><Parameter id='Synchronized'><Attribute id='value' type='YesNo' value='YES'/></Parameter></Configuration></Model>";

        private static IParameter AccOf(DriveModuleKernel kernel)
        {
            return kernel.Drive.ParametersManager.GetModel("DeviceParameters").GetConfiguration("RAM").GetParameter("ACC");
        }

        private static byte[] WriteData(DriveModuleKernel kernel, int length)
        {
            byte[] request = kernel.Frames.Last(f => f[0] == 0x02);
            return request.Skip(request.Length - length).ToArray();
        }

        /// <summary>A write goes to the drive at the parameter's address, followed by the commit word 8504 = 2, its low word first.</summary>
        [Fact]
        public void AtsBasicWrite_SendsTheParameterAndTheSwappedCommitWord()
        {
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), Acc, string.Empty,
                       DriveModuleKernel.Services(typeof(AtsBasicProtocolServices.Write.WriteParamDriveService)),
                       frame => frame[0] == 0x02 ? new byte[] { 0x02, 0, 2, 0, 0 } : null))
            {
                object[] result = kernel.Drive.ExecuteSynchronousDeviceService("WriteSynchronizedParameter", AccOf(kernel));

                Assert.Equal(true, result[0]);
                Assert.Empty((List<IParameter>)result[1]);
                Assert.Equal(new byte[] { 2, 0x23, 0x29, 1, 0, 50, 0x21, 0x38, 2, 0, 2, 0, 0 }, WriteData(kernel, 13));
            }
        }

        /// <summary>A value the drive refuses is reported and goes back to the value last persisted.</summary>
        [Fact]
        public void AtsBasicWrite_AValueTheDriveRefusesGoesBackToItsPersistedValue()
        {
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), Acc, string.Empty,
                       DriveModuleKernel.Services(typeof(AtsBasicProtocolServices.Write.WriteParamDriveService)),
                       frame => frame[0] == 0x02 ? new byte[] { 0x02, 0, 2, 3, 0 } : null))
            {
                IParameter acc = AccOf(kernel);
                acc.GetAttribute("Value").ChangeFrom(this, (ushort)80);

                object[] result = kernel.Drive.ExecuteSynchronousDeviceService("WriteSynchronizedParameter", acc);

                Assert.Equal(false, result[0]);
                Assert.Equal(new[] { acc }, (List<IParameter>)result[1]);
                Assert.Equal(new byte[] { 0, 80 }, WriteData(kernel, 9).Skip(4).Take(2));
                Assert.Equal("50", acc.GetAttribute("Value").AsString());
            }
        }

        /// <summary>The ATS48Plus writer sends the parameter and the commit word as one word each, and nothing while the DTM is not synchronised.</summary>
        [Fact]
        public void Ats48PlusWrite_SendsTheParameterOnlyWhileSynchronised()
        {
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), Acc, string.Empty,
                       DriveModuleKernel.Services(typeof(Ats48PlusProtocolServices.Write.WriteParamDriveService)),
                       frame => frame[0] == 0x02 ? new byte[] { 0x02, 0, 2, 0, 0 } : null, EnumEnvironment))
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
    }
}
