using ATVK2SystemServices.Common;
using Xunit;

namespace Dtm.Tests.Parts
{
    public class ATVK2SystemServicesTests
    {
        // The drive's current fault (LFT) at its Modbus address, as the status handler reads it.
        private const string SystemModel =
            "<Model id='DeviceParameters'><Configuration id='RAM'>" +
            "<Parameter id='LFT'><Attribute id='Value' type='UInt16' value='0'/><Attribute id='mbAddress' type='UInt16' value='7121'/></Parameter>" +
            "</Configuration></Model>";

        private const byte ReadParamsNonCons = 0x01;
        private const byte ReadObjects = 0x03;
        private const byte GetSessionInfo = 0x08;

        /// <summary>
        /// A drive answering the status word (object 257: motor stopped), the fault given
        /// (LFT) and the session info given (session 1, may modify or not).
        /// </summary>
        private static DriveModuleKernel Kernel(bool statusReadable, byte fault, bool mayModify)
        {
            return new DriveModuleKernel(SystemModel, DriveModuleKernel.DeviceParameters(), DriveModuleKernel.Services(typeof(Atvk2CheckOperationAllowed)), string.Empty,
                frame =>
                {
                    switch (frame[0])
                    {
                        case ReadObjects: return statusReadable ? new byte[] { ReadObjects, 0, 1, 0, 4, 0, 0, 0, 0 } : null;
                        case ReadParamsNonCons: return new byte[] { ReadParamsNonCons, 0, 1, 0, 0, fault };
                        case GetSessionInfo: return new byte[] { GetSessionInfo, 0, 1, (byte)(mayModify ? 1 : 0) };
                        default: return null;
                    }
                });
        }

        private static bool Allowed(DriveModuleKernel kernel, string operation)
        {
            return (bool)kernel.SystemDevice.ExecuteSynchronousDeviceService("CheckOperationAllowed", operation)[0];
        }

        /// <summary>The system device's CheckOperationAllowed lets an upload and a download go on with a drive in no fault.</summary>
        [Fact]
        public void OperationsGoOnWithADriveInNoFault()
        {
            using (var kernel = Kernel(true, 0, true))
            {
                Assert.True(Allowed(kernel, "Upload"));
                Assert.True(Allowed(kernel, "Download"));
            }
        }

        /// <summary>
        /// A drive whose status can't be read, or in the second configuration fault (CFF2), stops
        /// an upload; a second session may not download; other operations are never checked.
        /// </summary>
        [Theory]
        [InlineData(false, 0, true, "Upload", false)]
        [InlineData(true, 219, true, "Connect", false)]
        [InlineData(true, 0, false, "Download", false)]
        [InlineData(true, 0, false, "Upload", true)]
        [InlineData(false, 219, false, "Compare", true)]
        public void TheDriveStatusDecidesWhetherAnOperationGoesOn(bool statusReadable, byte fault, bool mayModify, string operation, bool allowed)
        {
            using (var kernel = Kernel(statusReadable, fault, mayModify))
            {
                Assert.Equal(allowed, Allowed(kernel, operation));
            }
        }
    }
}
