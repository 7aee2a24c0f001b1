using System;
using System.IO;
using System.Xml;
using ATS48PlusDtm.Kernel;
using Jigfdt.Fdt100;
using TechnologicalKernel.DtmCore;
using Xunit;

namespace Dtm.Tests.Kernel
{
    /// <summary>The kernels' start as the frame drives it, up to the architecture layer's loading.</summary>
    [Collection("TechnoLayer.config.xml")]
    public class KernelStartTests
    {
        private static readonly string BinFolder = Path.GetDirectoryName(typeof(DtmWrapper).Assembly.Location);
        private static readonly string ConfigFile = Path.Combine(BinFolder, "TechnoLayer.config.xml");

        [Fact]
        public void Automaton_RefusesWhatTheStateDoesNotAllow()
        {
            ATS48PlusDtmKernel kernel = new ATS48PlusDtmKernel();

            // Up: only InitNew (the persistence one) or Load may come first.
            Assert.False(kernel.InitNew("device.dtm"));
            Assert.Equal("<FDT/>", kernel.GetFunctions("<FDT/>"));
            Assert.False(kernel.Environment("tag", new Container()));
            Assert.False(kernel.PrepareToRelease());
            Assert.Equal(string.Empty, kernel.GetInformation());
        }

        [Fact]
        public void Environment_WithoutConfigFile_FailsTheStart()
        {
            WithConfigFile(null, () =>
            {
                ATS48PlusDtmKernel kernel = new ATS48PlusDtmKernel();
                kernel.InitNew();

                FileNotFoundException error = Assert.Throws<FileNotFoundException>(() => kernel.Environment("tag", new Container()));
                Assert.Contains("TechnoLayer.config.xml", error.Message);
                Assert.Equal("<FDT/>", kernel.GetFunctions("<FDT/>"));
            });
        }

        [Fact]
        public void Environment_WithMalformedConfigFile_FailsTheStart()
        {
            WithConfigFile("<TechnoLayer><AKLayerToLoad path=\"ArchitectureLayer.dll\"></TechnoLayer>", () =>
            {
                ATS48PlusDtmKernel kernel = new ATS48PlusDtmKernel();
                kernel.InitNew();

                Assert.Throws<XmlException>(() => kernel.Environment("tag", new Container()));
            });
        }

        /// <summary>Runs the action with the config file beside the binaries replaced (or removed for null).</summary>
        private static void WithConfigFile(string content, Action action)
        {
            string backup = ConfigFile + ".testbackup";
            if (File.Exists(ConfigFile))
            {
                File.Copy(ConfigFile, backup, true);
                File.Delete(ConfigFile);
            }
            try
            {
                if (content != null)
                {
                    File.WriteAllText(ConfigFile, content);
                }
                action();
            }
            finally
            {
                File.Delete(ConfigFile);
                if (File.Exists(backup))
                {
                    File.Move(backup, ConfigFile);
                }
            }
        }

        private class Container : IFdtContainer, IDtmEvents
        {
            public bool LockDataSet(string systemTag) => true;
            public bool UnlockDataSet(string systemTag) => true;
            public void SaveRequest(string systemTag) { }
            public void OnOnlineStateChanged(string systemTag, bool online) { }
            public void OnFunctionChanged(string systemTag) { }
            public void OnErrorMessage(string systemTag, string errorMessage) { }
            public void OnParameterChanged(string systemTag, string parameter) { }
            public void OnPreparedToRelease(string systemTag) { }
            public void OnPreparedToReleaseCommunication(string systemTag) { }
            public void OnProgress(string systemTag, string title, short percent, bool indeterminate) { }
            public void OnInvokedFunctionFinished(string invokeId, bool success) { }
            public void OnApplicationClosed(string invokeId) { }
            public void OnUploadFinished(string invokeId, bool success) { }
            public void OnDownloadFinished(string invokeId, bool success) { }
        }
    }
}
