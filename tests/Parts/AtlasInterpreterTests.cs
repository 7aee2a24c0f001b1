using System.Collections.Generic;
using ArchitectureLayer.Kernel;
using ArchitectureLayer.Services;
using CommonTools.IO;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// The Atlas interpreters (136 AtsBasic, 042 AtsOptimum) as a parameter manager starts them: the
    /// parameter library and its wrapper are loaded only when their checksums are accepted.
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
        public void AtsBasicInterpreterRefusesAnUncheckedLibraryAndReportsItAsFatal()
        {
            var (kernel, errors) = Kernel();
            var interpreter = new AtsBasicInterpreter.AtlasInterpreter(kernel);

            Assert.False(interpreter.InitializePam("ATS_GP.dll", 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0));

            var error = Assert.Single(errors);
            Assert.Equal(ErrorLevel.Fatal, error.Key);
            Assert.Equal("Error Opening The File Path AtlasWrapper.dll Check if the specified method actually exists... Try again or cancel.", error.Value);
            // Nothing native is loaded: the parameter list is the single empty entry and finalizing is harmless.
            Assert.Equal(new List<string> { string.Empty }, interpreter.ParameterMnemos);
            Assert.False(interpreter.GetParameterVisibility("ACC"));
            interpreter.FinalizePam();
            kernel.Release();
        }

        [Fact]
        public void AtsOptimumInterpreterRefusesAnUncheckedLibraryAndReportsIt()
        {
            var (kernel, errors) = Kernel();
            AtsOptimumInterpreter.IAtlasInterpreter interpreter = new AtsOptimumInterpreter.AtlasInterpreter(kernel);

            Assert.False(interpreter.InitializePam("ATS_GP.dll", 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0));

            var error = Assert.Single(errors);
            Assert.Equal(ErrorLevel.Error, error.Key);
            Assert.StartsWith("Error Opening The File Path AtlasWrapper.dll ", error.Value);
            Assert.False(interpreter.DisableConsistency());
            Assert.False(interpreter.ConsistencyDisabled);
            kernel.Release();
        }
    }
}
