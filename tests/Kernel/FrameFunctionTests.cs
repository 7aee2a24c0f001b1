using System;
using System.IO;
using ATS48PlusDtm.Kernel;
using TechnologicalKernel.DtmCore;
using Xunit;
using static Dtm.Tests.Kernel.FrameStartTests;

namespace Dtm.Tests.Kernel
{
    /// <summary>The frame's functions without a screen, invoked by their id as GetFunctions gives it; a compare with a DTM loaded from a bag.</summary>
    [Collection("TechnoLayer.config.xml")]
    public class FrameFunctionTests
    {
        [Fact]
        public void Help_IsInvokedByItsIdAndReportedFinished()
        {
            global::Frame.Frame frame = new global::Frame.Frame();
            DtmWrapper kernel = new ATS48PlusDtmKernel();
            Assert.NotNull(frame.StartDtm(kernel));

            Assert.True(frame.InvokeFunction(kernel, global::Frame.Frame.FindFunction(kernel, "Help")));
        }

        [Fact]
        public void ParameterVisibility_TurnsTheParameterVisibilityModeOnAndOff()
        {
            global::Frame.Frame frame = new global::Frame.Frame();
            DtmWrapper kernel = FrameDataTests.DtmWithItsDrive(frame, new ATS48PlusDtmKernel());
            global::ParametersManager.Valorizations.Attributes.IAttribute modeOn = EnvironmentAttribute(kernel, "CFG#States|CFG#AdditionnalStates|CFG#ParameterVisibilityState|ATB#ParameterVisibilityModeOn");

            foreach (bool on in new[] { true, false })
            {
                Assert.True(frame.InvokeFunction(kernel, global::Frame.Frame.FindFunction(kernel, "Parameter visibility")));
                Assert.Equal(on, modeOn.AsBoolean());
                Assert.Contains("checked=\"" + on.ToString().ToLowerInvariant() + "\"", global::Frame.Frame.FindFunction(kernel, "Parameter visibility").OuterXml);
            }
        }

        [Fact]
        public void AFunctionDisabledOffline_IsNotInvoked_AndTheFrameSaysSo()
        {
            global::Frame.Frame frame = new global::Frame.Frame();
            DtmWrapper kernel = FrameDataTests.DtmWithItsDrive(frame, new ATS48PlusDtmKernel());
            // The drive's reboot service stands behind the function, which waits for the DTM to be online.
            Assert.True(KernelOf(kernel).ServicesManager.AsynchronousServiceRegistered("DriveRebootService"));
            TextWriter error = Console.Error;
            StringWriter said = new StringWriter();
            Console.SetError(said);
            try
            {
                Assert.False(frame.InvokeFunction(kernel, global::Frame.Frame.FindFunction(kernel, "Reboot the device")));
            }
            finally
            {
                Console.SetError(error);
            }
            Assert.Contains("Function Reboot the device is disabled; the DTM is offline.", said.ToString());
        }

        [Fact]
        public void ADtmLoadedFromTheBagOfAnother_VerifiesTheOthersDataAndFindsThemTheSame()
        {
            global::Frame.Frame frame = new global::Frame.Frame();
            DtmWrapper kernel = FrameDataTests.DtmWithItsDrive(frame, new ATS48PlusDtmKernel());
            DtmWrapper loaded = new ATS48PlusDtmKernel();
            Assert.NotNull(frame.LoadDtm(loaded, global::Frame.Frame.SaveDtm(kernel)));

            // The drive's signed temperature (TH1V, -200 to 200) fits the loaded DTM's range.
            Assert.Equal(new[] { true, true }, frame.CompareDtms(loaded, kernel));
        }
    }
}
