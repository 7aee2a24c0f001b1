using System;
using System.IO;
using System.Reflection;
using DllCheckSumManager;
using Xunit;

namespace Dtm.Tests.Parts
{
    public class CheckFirmwareUpdateSupportedTests
    {
        /// <summary>
        /// The firmware check program answers -1 unless it is given exactly one package; the
        /// libraries it lets load are the released files of the known ones (a changed copy is
        /// refused, an unknown library goes to the signature check).
        /// </summary>
        [Fact]
        public void ProgramNeedsOnePackageAndKnownLibrariesMustBeTheReleasedFiles()
        {
            MethodInfo main = typeof(ValidateDllCheckSum).Assembly.GetType("CheckFirmwareUpdateSupported.Program")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            Assert.Equal(-1, main.Invoke(null, new object[] { new[] { "a.pkg", "b.pkg" } }));

            ValidateDllCheckSum check = new ValidateDllCheckSum();
            string released = Path.Combine(Path.GetDirectoryName(typeof(ValidateDllCheckSum).Assembly.Location), "Newtonsoft.Json.dll");
            Assert.True(check.IsKnownDLL("Newtonsoft.Json.dll"));
            Assert.False(check.IsKnownDLL("Dtm.dll"));
            Assert.True(check.ValidateDllChecksum(released, "Newtonsoft.Json.dll"));
            string changed = Path.GetTempFileName();
            try
            {
                File.WriteAllText(changed, "changed");
                Assert.False(check.ValidateDllChecksum(changed, "Newtonsoft.Json.dll"));
            }
            finally
            {
                File.Delete(changed);
            }
        }
    }
}
