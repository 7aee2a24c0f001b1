using System.Collections.Generic;
using ArchitectureLayer.Kernel;
using CommonParameterTemplates;
using CommonTools.IO;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// The Fortis interpreter (116) on the Atlas wrapper of the stand-in parameter engine, with the
    /// ATS48Plus description the build ships (no Fortis description ships).
    /// </summary>
    [Collection("ArchitectureKernel")]
    public class FortisInterpreterTests
    {
        private static bool Initialize(FortisInterpreter.FortisInterpreter interpreter, string wrapper)
        {
            return interpreter.InitializePam("ATS48P_GP.dll", 0, 0, 0, 0, 0, 0, 0, 0, 0, "ATV930", 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, "1", 0, 0, 0, 0, wrapper);
        }

        [Fact]
        public void ReadsTheDescriptionThroughTheWrapperRefusesAValueOutOfRangeAndGoesBackToFactorySettings()
        {
            var kernel = new ArchitectureKernel("DOM", ".", new FilesManager("FortisInterpreterTests", null));
            var interpreter = new FortisInterpreter.FortisInterpreter(kernel);
            Assert.True(Initialize(interpreter, "AtlasWrapper.dll"));
            interpreter.SetMonitoredParameters(new List<string>());

            Assert.Contains("ACC", interpreter.GetParametersMnemo());
            var acc = interpreter.GetParameterInfo("ACC");
            Assert.Equal((DtmParameter.EnumType.eNUMERICAL, 10L, 600L, 150L, 1u), (acc.Type, acc.MinimumValue, acc.MaximumValue, acc.DefaultValue, acc.NbDecimal));
            Assert.Equal(DtmParameter.EnumType.eMNEMONICAL, interpreter.GetParameterType("CGTY"));
            Assert.Equal(new Dictionary<string, int> { { "CUS", 0 }, { "OEM", 1 } }, interpreter.GetParameterPossibleValues("CGTY"));

            Assert.False(interpreter.SetParameterCurrentValue("ACC", 601));
            Assert.True(interpreter.SetParameterCurrentValue("ACC", 300));
            Assert.Equal(300, interpreter.GetParameterInfo("ACC").CurrentValue);

            Assert.True(interpreter.ResetToFactorySettings());
            Assert.Equal(150, interpreter.GetParameterInfo("ACC").CurrentValue);
            interpreter.FinalizePam();
            kernel.Release();
        }

        /// <summary>A negative value written to a signed parameter is shown negative; a unit carries its step size.</summary>
        [Fact]
        public void ShowsASignedValueWrittenNegativeAndTheUnitWithItsStepSize()
        {
            var kernel = new ArchitectureKernel("DOM", ".", new FilesManager("FortisInterpreterTests", null));
            var interpreter = new FortisInterpreter.FortisInterpreter(kernel);
            Assert.True(Initialize(interpreter, "AtlasWrapper.dll"));
            interpreter.SetMonitoredParameters(new List<string>());

            Assert.True(interpreter.SetParameterCurrentValue("TH1V", -5));
            Assert.Equal("-5", interpreter.GetParameterDisplayedCurrentValue("TH1V"));
            Assert.Equal("s_0_1", interpreter.GetParameterUnitName("ACC"));
            interpreter.FinalizePam();
            kernel.Release();
        }

        [Fact]
        public void WithoutItsWrapperLibraryTheInterpreterDoesNotStart()
        {
            var interpreter = new FortisInterpreter.FortisInterpreter(null);
            Assert.False(Initialize(interpreter, "NoSuchWrapper.dll"));
            Assert.Null(interpreter.ParameterMnemos);
        }
    }
}
