using System.Collections.Generic;
using System.IO;
using ArchitectureLayer.Kernel;
using Atv71Interpreter;
using CommonTools.IO;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The ATV71 interpreter (145) over its native wrapper library, which is not beside the DTM.</summary>
    [Collection("ArchitectureKernel")]
    public class Atv71InterpreterTests
    {
        [Fact]
        public void WithoutItsWrapperTheInterpreterStaysUninitialisedAndKnowsNoParameter()
        {
            var kernel = new ArchitectureKernel("DOM", ".", new FilesManager("Atv71InterpreterTests", null));
            string gpDll = Path.GetTempFileName();
            string gpFile = Path.GetTempFileName();
            File.WriteAllBytes(gpDll, new byte[] { 0x4D, 0x5A, 0x90, 0x00 });
            File.WriteAllText(gpFile, "<Gp/>");
            IPs2InterpreterAtv71 interpreter = new Ps2Interpreter(kernel);

            Assert.False(interpreter.InitializePam(gpFile, gpDll, new Dictionary<string, ushort> { { "ACC", 30 } }));

            Assert.False(interpreter.IsParameterExists("ACC"));
            Assert.False(interpreter.SetParameterCurrentValue("ACC", 50));
            Assert.Null(interpreter.GetParameterPossibleValues("ACC"));
            File.Delete(gpDll);
            File.Delete(gpFile);
            kernel.Release();
        }
    }
}
