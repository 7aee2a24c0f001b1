using System;
using CommonParametersManager;
using ATS48PlusDtm.Kernel;
using AtsBasicDtm.Kernel;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using TechnologicalKernel.DtmCore;
using Xunit;
using static Dtm.Tests.Kernel.FrameStartTests;

namespace Dtm.Tests.Kernel
{
    /// <summary>
    /// The parameter engine behind each kernel's drive (010 for ATS48Plus, 136 for AtsBasic), reached
    /// through the drive's parameters manager once the drive is chosen in Edit topology.
    /// </summary>
    [Collection("TechnoLayer.config.xml")]
    public class ParameterEngineKernelTests
    {
        [Theory]
        [InlineData(typeof(ATS48PlusDtmKernel))]
        [InlineData(typeof(AtsBasicDtmKernel))]
        public void DriveParameters_TakeTheEnginesRange_AndFactorySettingsGiveItsDefaults(Type kernelType)
        {
            DtmWrapper kernel = FrameDataTests.DtmWithItsDrive(new global::Frame.Frame(), (DtmWrapper)Activator.CreateInstance(kernelType));
            string domain = KernelOf(kernel).DomainId;
            IAttribute state = DriveParameter(kernel, "HMIS");

            // The model gives HMIS no range: 0 to 11 is the engine's.
            Assert.False(state.ChangeFromString(this, "12", true));
            Assert.True(state.ChangeFromString(this, "11", true));
            Assert.Equal("11", state.AsString());

            ((IDtmParametersManagerPort)KernelOf(kernel).ElementsProvider.GetElement<ParametersManagerBrick>(domain + "#DEV#Drive#DeviceModule.CD.ParameterModel").parameterManagerPort).ResetToFactorySettings();
            Assert.Equal("0", state.AsString());
        }
    }
}
