using System.Collections.Generic;
using System.IO;
using ArchitectureLayer.Kernel;
using Atv71Interpreter;
using CommonDtmShared.Common;
using CommonTools.IO;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The ATV71 interpreter (145) on the GP interpreter and wrapper the build ships beside Dtm.dll.</summary>
    [Collection("ArchitectureKernel")]
    public class Atv71InterpreterTests
    {
        [Fact]
        public void TheInterpreterReadsItsDictionaryAndKeepsOnlyValuesInRange()
        {
            var kernel = new ArchitectureKernel("DOM", ".", new FilesManager("Atv71InterpreterTests", null));
            IPs2InterpreterAtv71 interpreter = new Ps2Interpreter(kernel);

            Assert.True(interpreter.InitializePam(kernel.GetFullAbsoluteBinPath("RSXS_InterpretedGp_A6.5IE76#01.xml"),
                kernel.GetFullAbsoluteBinPath("ATV71_1_GpInterpreter.dll"), new Dictionary<string, ushort> { { "HSP", 400 } }));

            Assert.True(interpreter.IsParameterExists("AI1A"));
            Assert.Equal(400, interpreter.GetParameterCurrentValue("HSP"));
            Assert.Equal(30, interpreter.GetNumericalParameterDefaultValue("ACC"));
            Assert.Equal(new Dictionary<int, string> { { 0, "STD" }, { 1, "HDG" }, { 2, "GEN" } }, interpreter.GetParameterPossibleValues("CFG"));
            Assert.Equal("3", interpreter.TransformRealValueToDisplayedValue("ACC", 30));

            Assert.True(interpreter.SetParameterCurrentValue("ACC", 50));
            Assert.True(interpreter.SetParameterCurrentValue("ACC", 20000));
            interpreter.UpdateParametersProperties();
            Assert.Equal(50, interpreter.GetParameterCurrentValue("ACC"));
            interpreter.FinalizePam();
            kernel.Release();
        }

        /// <summary>An interpreter finalized once reads its dictionary again when initialized anew.</summary>
        [Fact]
        public void TheInterpreterStartsAgainAfterItWasFinalized()
        {
            var kernel = new ArchitectureKernel("DOM", ".", new FilesManager("Atv71InterpreterTests", null));
            IPs2InterpreterAtv71 interpreter = new Ps2Interpreter(kernel);
            string dictionaryPath = kernel.GetFullAbsoluteBinPath("RSXS_InterpretedGp_A6.5IE76#01.xml");
            string gpPath = kernel.GetFullAbsoluteBinPath("ATV71_1_GpInterpreter.dll");

            Assert.True(interpreter.InitializePam(dictionaryPath, gpPath, new Dictionary<string, ushort>()));
            interpreter.FinalizePam();
            Assert.True(interpreter.InitializePam(dictionaryPath, gpPath, new Dictionary<string, ushort>()));
            Assert.Equal(new Dictionary<int, string> { { 0, "STD" }, { 1, "HDG" }, { 2, "GEN" } }, interpreter.GetParameterPossibleValues("CFG"));
            interpreter.FinalizePam();
            kernel.Release();
        }

        [Fact]
        public void OnlyTheShippedEngineFilesPassTheChecksum()
        {
            string folder = Path.GetDirectoryName(typeof(Ps2Interpreter).Assembly.Location);
            string gpPath = Path.Combine(folder, "ATV71_1_GpInterpreter.dll");
            string changed = Path.GetTempFileName();
            File.WriteAllText(changed, File.ReadAllText(gpPath) + "NSP 9603 num 1500 0..9999\n");

            Assert.True(ChecksumValidator.ValidateChecksum(gpPath, Atv71ChecksumManager.PossibleGHashKeys));
            Assert.True(ChecksumValidator.ValidateChecksum(Path.Combine(folder, "ATV71PS2Wrapper.dll"), Atv71ChecksumManager.PossibleWHashKeys));
            Assert.False(ChecksumValidator.ValidateChecksum(changed, Atv71ChecksumManager.PossibleGHashKeys));
            File.Delete(changed);
        }
    }
}
