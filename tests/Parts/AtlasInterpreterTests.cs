using System.Collections.Generic;
using System.IO;
using ArchitectureLayer.Kernel;
using ArchitectureLayer.Services;
using CommonTools.IO;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// The Atlas interpreters (010 ATS48Plus, 136 AtsBasic, 042 AtsOptimum) as a parameter manager
    /// starts them, on the parameter engine and device descriptions the build ships beside Dtm.dll.
    /// </summary>
    [Collection("ArchitectureKernel")]
    public class AtlasInterpreterTests
    {
        private static (ArchitectureKernel, List<KeyValuePair<ErrorLevel, string>>) Kernel()
        {
            var kernel = new ArchitectureKernel("DOM", ".", new FilesManager("AtlasInterpreterTests", null));
            var errors = new List<KeyValuePair<ErrorLevel, string>>();
            ((ServicesManager)kernel.ServicesManager).ErrorNotified += (level, message) => errors.Add(new KeyValuePair<ErrorLevel, string>(level, message));
            return (kernel, errors);
        }

        [Fact]
        public void Ats48PlusInterpreterReadsItsDescriptionRefusesAValueOutOfRangeAndGoesBackToFactorySettings()
        {
            var (kernel, _) = Kernel();
            Ats48PlusInterpreter.IAtlasInterpreter interpreter = new Ats48PlusInterpreter.AtlasInterpreter(kernel);
            Assert.True(interpreter.InitializePam("ATS48P_GP.dll", 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0));
            interpreter.SetMonitoredParameters(new List<string>());

            Assert.Contains("HMIS", interpreter.GetParametersMnemo());
            var acc = interpreter.GetParameterInfo("ACC");
            Assert.Equal((10L, 600L, 150L, 1u), (acc.MinimumValue, acc.MaximumValue, acc.DefaultValue, acc.NbDecimal));
            Assert.Equal(new Dictionary<string, int> { { "CUS", 0 }, { "OEM", 1 } }, interpreter.GetParameterPossibleValues("CGTY"));
            Assert.Equal("15", interpreter.TransformRealValueToDisplayedValue("ACC", 150));

            Assert.False(interpreter.SetParameterCurrentValue("ACC", 601));
            Assert.Equal(150, interpreter.GetParameterInfo("ACC").CurrentValue);
            Assert.True(interpreter.SetParameterCurrentValue("ACC", 300));
            Assert.Equal(new List<string> { "ACC" }, interpreter.GetParametersThatHaveBeenModified());

            interpreter.ResetToFactorySettings();
            Assert.Equal(150, interpreter.GetParameterInfo("ACC").CurrentValue);
            interpreter.FinalizePam();
            kernel.Release();
        }

        [Fact]
        public void ANegativeValueWrittenToASignedParameterReadsBackNegative()
        {
            var (kernel, _) = Kernel();
            var ats48Plus = new Ats48PlusInterpreter.AtlasInterpreter(kernel);
            Assert.True(ats48Plus.InitializePam("ATS48P_GP.dll", 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0));
            ats48Plus.SetMonitoredParameters(new List<string>());
            Assert.True(ats48Plus.SetParameterCurrentValue("TH1V", -5));
            Assert.Equal(-5, ats48Plus.GetParameterInfo("TH1V").CurrentValue);
            ats48Plus.FinalizePam();

            // The AtsOptimum interpreter writes before any monitored parameters list is set.
            var atsOptimum = new AtsOptimumInterpreter.AtlasInterpreter(kernel);
            Assert.True(atsOptimum.InitializePam("ATS_GP.dll", 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0));
            Assert.True(atsOptimum.SetParameterCurrentValue("TH1V", -5));
            Assert.Equal(-5, atsOptimum.GetParameterInfo("TH1V").CurrentValue);
            atsOptimum.FinalizePam();
            kernel.Release();
        }

        [Fact]
        public void AtsBasicInterpreterGathersTheWritesMadeWhileConsistencyIsDisabled()
        {
            var (kernel, errors) = Kernel();
            var interpreter = new AtsBasicInterpreter.AtlasInterpreter(kernel);
            Assert.True(interpreter.InitializePam("ATS_GP.dll", 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0));
            interpreter.SetMonitoredParameters(new List<string>());
            Assert.Empty(errors);
            Assert.Contains("IPR", interpreter.ParameterMnemos);

            Assert.True(interpreter.DisableConsistency());
            Assert.True(interpreter.SetParameterCurrentValue("ACC", 200));
            Assert.False(interpreter.SetParameterCurrentValue("CGTY", 5));
            Assert.True(interpreter.SetParameterCurrentValue("CGTY", 1));
            Assert.True(interpreter.EnableConsistency());
            Assert.Equal(new List<string> { "ACC", "CGTY" }, interpreter.GetParametersThatHaveBeenModified());

            interpreter.ResetToFactorySettings();
            Assert.Equal(new List<string> { "CGTY", "ACC" }, interpreter.GetParametersThatHaveBeenModified());
            Assert.Equal(0, interpreter.GetParameterInfo("CGTY").CurrentValue);
            interpreter.FinalizePam();
            kernel.Release();
        }

        [Fact]
        public void AtsOptimumInterpreterLoadsTheShippedDescription()
        {
            var (kernel, errors) = Kernel();
            var interpreter = new AtsOptimumInterpreter.AtlasInterpreter(kernel);

            Assert.True(interpreter.InitializePam("ATS_GP.dll", 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0));

            Assert.Empty(errors);
            Assert.Equal(new Dictionary<string, int> { { "NO", 0 }, { "YES", 1 } }, interpreter.GetParameterPossibleValues("FRY"));
            Assert.Equal(-200, interpreter.GetParameterInfo("TH1V").MinimumValue);
            interpreter.FinalizePam();
            kernel.Release();
        }

        [Fact]
        public void AChangedDescriptionFailsTheChecksumAndIsReportedAsFatal()
        {
            var (kernel, errors) = Kernel();
            string folder = Path.GetDirectoryName(typeof(AtsBasicInterpreter.AtlasInterpreter).Assembly.Location);
            string changed = Path.Combine(folder, "ATS_GP.changed.dll");
            File.WriteAllText(changed, File.ReadAllText(Path.Combine(folder, "ATS_GP.dll")).Replace("ACC 3100 num 150", "ACC 3100 num 160"));
            try
            {
                var interpreter = new AtsBasicInterpreter.AtlasInterpreter(kernel);

                Assert.False(interpreter.InitializePam("ATS_GP.changed.dll", 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0));

                var error = Assert.Single(errors);
                Assert.Equal(ErrorLevel.Fatal, error.Key);
                Assert.Equal("Error Opening The File Path AtlasWrapper.dll Check if the specified method actually exists... Try again or cancel.", error.Value);
                Assert.Equal(new List<string> { string.Empty }, interpreter.ParameterMnemos);
                Assert.False(interpreter.GetParameterVisibility("ACC"));
            }
            finally
            {
                File.Delete(changed);
                kernel.Release();
            }
        }
    }
}
