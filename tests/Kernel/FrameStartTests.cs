using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using ATS48PlusDtm.Kernel;
using AtsBasicDtm.Kernel;
using Jigfdt.COMInterop;
using Jigfdt.Fdt100;
using KernelInterfaces.Techno;
using TechnologicalKernel.DtmCore;
using Xunit;

namespace Dtm.Tests.Kernel
{
    /// <summary>The kernels' start as the example frame drives it, through the architecture layer the config names.</summary>
    [Collection("TechnoLayer.config.xml")]
    public class FrameStartTests
    {
        private static readonly string BinFolder = Path.GetDirectoryName(typeof(DtmWrapper).Assembly.Location);
        private static readonly string DeviceType = Path.Combine(Path.GetTempPath(), "ATS480.dtm");

        [Fact]
        public void Ats48PlusKernel_ReachesRunningThroughTheFrameAndListsTheFunctionsOfItsModel()
        {
            ATS48PlusDtmKernel kernel = new ATS48PlusDtmKernel();

            string functions = new global::Frame.Frame().StartDtm(kernel);

            // Running: InitNew is no longer allowed, the functions and the information are.
            Assert.False(kernel.InitNew(DeviceType));
            XmlDocument document = new XmlDocument();
            document.LoadXml(functions);
            List<XmlElement> listed = document.GetElementsByTagName("Function").Cast<XmlElement>().ToList();
            Assert.Equal(new[] { "Configuration", "Diagnostics" }, listed.Select(f => f.GetAttribute("label")));
            Assert.Equal(new[] { "1", "2" }, listed.Select(f => f.GetAttribute("functionId")));
            Assert.Equal(functions, kernel.GetFunctions("<FDT/>"));
            Assert.Contains("name=\"ATS480\"", kernel.GetInformation());
            // The UI messenger the system device handed on: a request no panel's presenter treats gets no response.
            Assert.Equal(new UiResponseMessage[] { null }, kernel.SendNoComMessages(new[] { new UiRequestMessage() }));
        }

        [Fact]
        public void AtsBasicKernel_WithoutItsDataKeyFile_NeverRunsThroughTheFrame()
        {
            AtsBasicDtmKernel kernel = new AtsBasicDtmKernel();

            Assert.Null(new global::Frame.Frame().StartDtm(kernel));
            Assert.False(kernel.InitNew(DeviceType));
            Assert.Equal("<FDT/>", kernel.GetFunctions("<FDT/>"));
        }

        [Fact]
        public void SavedDtm_LoadedAgain_KeepsTheDeviceTypeTheFrameGaveIt()
        {
            ATS48PlusDtmKernel kernel = new ATS48PlusDtmKernel();
            new global::Frame.Frame().StartDtm(kernel);
            kernel.Config("<FDT><FDTUserInformation userLevel=\"Engineer\" /></FDT>");
            PropertyBag bag = new PropertyBag();
            kernel.Save(bag, true, true);

            ATS48PlusDtmKernel loaded = new ATS48PlusDtmKernel();
            loaded.Load(bag, null);
            Assert.True(loaded.Environment("tag", new RecordingFrame()));
            Assert.True(loaded.SetLanguage(1033));

            Assert.Contains("name=\"ATS480\"", loaded.GetInformation());
        }

        [Fact]
        public void SetLanguage_WithAnIdNoCultureHas_IsRefused()
        {
            ATS48PlusDtmKernel kernel = new ATS48PlusDtmKernel();
            kernel.InitNew();
            kernel.Environment("tag", new RecordingFrame());

            Assert.False(kernel.SetLanguage(0x7FFFF));
            Assert.True(kernel.SetLanguage(1036));
        }

        [Fact]
        public void Environment_WhenAModuleNamesAMissingBrick_ReportsItAndRefuses()
        {
            string archive = Path.Combine(BinFolder, "data.zip");
            string backup = archive + ".testbackup";
            File.Copy(archive, backup, true);
            try
            {
                using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(archive))
                {
                    MemoryStream content = new MemoryStream();
                    zip["data/System/modules.config.xml"].Extract(content);
                    string modules = Encoding.UTF8.GetString(content.ToArray());
                    zip.UpdateEntry("data/System/modules.config.xml", modules.Replace("DevicesDomain.DeviceServicesBrick", "DevicesDomain.MissingBrick"));
                    zip.Save();
                }
                RecordingFrame frame = new RecordingFrame();
                ATS48PlusDtmKernel kernel = new ATS48PlusDtmKernel();
                kernel.InitNew();

                Assert.False(kernel.Environment("tag", frame));
                Assert.Contains(frame.Errors, e => e.Contains("DevicesDomain.MissingBrick"));
                Assert.False(kernel.InitNew(DeviceType));
            }
            finally
            {
                File.Copy(backup, archive, true);
                File.Delete(backup);
            }
        }

        private class PropertyBag : UCOMIPropertyBag
        {
            private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

            public void Read(string propertyName, out object value, UCOMIErrorLog errorLog) => properties.TryGetValue(propertyName, out value);
            public void Write(string propertyName, ref object value) => properties[propertyName] = value;
        }

        /// <summary>The frame's side of the start: the container and the events it receives.</summary>
        private class RecordingFrame : IFdtContainer, IDtmEvents
        {
            public List<string> Errors { get; } = new List<string>();

            public bool LockDataSet(string systemTag) => true;
            public bool UnlockDataSet(string systemTag) => true;
            public void SaveRequest(string systemTag) { }
            public void OnOnlineStateChanged(string systemTag, bool online) { }
            public void OnFunctionChanged(string systemTag) { }
            public void OnErrorMessage(string systemTag, string errorMessage) => Errors.Add(errorMessage);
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
