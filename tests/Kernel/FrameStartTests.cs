using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using ArchitectureLayer;
using ArchitectureLayer.Kernel;
using ATS48PlusDtm.Kernel;
using AtsBasicDtm.Kernel;
using Jigfdt.COMInterop;
using Jigfdt.Fdt100;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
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
        public void Ats48PlusKernel_ReachesRunningThroughTheFrameAndListsTheFunctionsItsCodeNames()
        {
            ATS48PlusDtmKernel kernel = new ATS48PlusDtmKernel();

            string functions = new global::Frame.Frame().StartDtm(kernel);

            // Running: InitNew is no longer allowed, the functions and the information are.
            Assert.False(kernel.InitNew(DeviceType));
            XmlDocument document = new XmlDocument();
            document.LoadXml(functions);
            List<string> listed = document.GetElementsByTagName("Function").Cast<XmlElement>().Select(f => f.GetAttribute("label")).ToList();
            Assert.Equal(32, listed.Count);
            Assert.Contains("Refresh configuration", listed);
            Assert.Contains("Change password", listed);
            Assert.Equal(functions, kernel.GetFunctions("<FDT/>"));
            Assert.Contains("name=\"ATS480\"", kernel.GetInformation());
            Assert.Equal("ATS48Plus", KernelOf(kernel).DomainId);
            // The UI messenger the system device handed on: a request no panel's presenter treats gets no response.
            Assert.Equal(new UiResponseMessage[] { null }, kernel.SendNoComMessages(new[] { new UiRequestMessage() }));
        }

        [Fact]
        public void FunctionsStates_StayInStepWithTheirParametersModel()
        {
            ArchitectureKernel kernel = KernelOf(StartedKernel(new ATS48PlusDtmKernel()));
            FunctionsManagerBrick functions = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>("ATS48Plus#FunctionModule#FunctionModule.DD.UserFunctions");
            IAttribute refresh = functions.parametersManager.GetAttribute("MDL#SystemFunctions|CFG#SystemDeviceFunctions|CFG#RefreshConfiguration|PRM#Status|ATB#enabled");
            IAttribute panel = functions.parametersManager.GetAttribute("MDL#SystemFunctions|CFG#CommandPanelDisplay|PRM#Status|ATB#hidden");

            Assert.False(refresh.AsBoolean());
            functions.functionsProvider.EnableFunctions("RefreshConfiguration");
            Assert.True(refresh.AsBoolean());
            functions.functionsProvider.HideFunctions("CommandPanelDisplay");
            Assert.True(panel.AsBoolean());
            Assert.Equal(true, functions.functionsProvider.GetFunctionState("SystemFunctions", "CommandPanelDisplay", "Status.hidden"));
        }

        [Fact]
        public void Ats48PlusKernel_AppliedTopologyLoadsItsDriveModuleAndItsServices()
        {
            ArchitectureKernel kernel = KernelOf(StartedKernel(new ATS48PlusDtmKernel()));
            Assert.Null(kernel.ElementsProvider.GetElement<ParametersManagerBrick>("ATS48Plus#DEV#Drive#DeviceModule.CD.ParameterModel"));

            kernel.ElementsProvider.GetElement<SystemDeviceBrick>("ATS48Plus#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice").ApplyTopology(true);

            Assert.IsType<Ats48PlusParameterManager.AtlasParameterManagerBrick>(kernel.ElementsProvider.GetElement<ParametersManagerBrick>("ATS48Plus#DEV#Drive#DeviceModule.CD.ParameterModel"));
            Assert.NotNull(kernel.ElementsProvider.GetElement<DeviceBrick>("ATS48Plus#DEV#Drive#DeviceModule.DD.Device"));
            // A service of each device part: 002's commands, 008's faults, 014's control parameters, 105's security upload.
            foreach (string serviceId in new[] { "CommandBackgroundService", "FaultContextDataService", "GetCurrentControlParameters", "UploadSecurityServices" })
            {
                Assert.True(kernel.ServicesManager.SynchronousServiceRegistered(serviceId) || kernel.ServicesManager.AsynchronousServiceRegistered(serviceId), serviceId);
            }
            Assert.True(kernel.ElementsProvider.GetElement<SystemDeviceBrick>("ATS48Plus#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice").TopologyCreated);
        }

        [Fact]
        public void AtsBasicKernel_WithItsKeyFile_RunsAndLoadsItsDriveModuleWhenATopologyIsApplied()
        {
            AtsBasicDtmKernel dtm = new AtsBasicDtmKernel();
            string functions = new global::Frame.Frame().StartDtm(dtm);

            Assert.Contains("label=\"Factory settings\"", functions);
            ArchitectureKernel kernel = KernelOf(dtm);
            Assert.Equal("AtsBasic", kernel.DomainId);
            kernel.ElementsProvider.GetElement<SystemDeviceBrick>("AtsBasic#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice").ApplyTopology(true);
            Assert.IsType<AtsBasicParameterManager.AtlasParameterManagerBrick>(kernel.ElementsProvider.GetElement<ParametersManagerBrick>("AtsBasic#DEV#Drive#DeviceModule.CD.ParameterModel"));
            Assert.True(kernel.ServicesManager.SynchronousServiceRegistered("UploadSecurityServices"));
        }

        [Fact]
        public void AtsBasicKernel_WhoseDataZipChangedAfterTheBuild_NeverRuns()
        {
            string archive = Path.Combine(BinFolder, "data.zip");
            string backup = archive + ".testbackup";
            File.Copy(archive, backup, true);
            try
            {
                File.AppendAllText(archive, " ");
                AtsBasicDtmKernel kernel = new AtsBasicDtmKernel();

                Assert.Null(new global::Frame.Frame().StartDtm(kernel));
                Assert.False(kernel.InitNew(DeviceType));
                Assert.Equal("<FDT/>", kernel.GetFunctions("<FDT/>"));
            }
            finally
            {
                File.Copy(backup, archive, true);
                File.Delete(backup);
            }
        }

        /// <summary>A new DTM of that kernel type, started by the frame.</summary>
        internal static DtmWrapper Started(global::Frame.Frame frame, Type kernelType)
        {
            DtmWrapper kernel = (DtmWrapper)Activator.CreateInstance(kernelType);
            Assert.NotNull(frame.StartDtm(kernel));
            return kernel;
        }

        internal static DtmWrapper StartedKernel(DtmWrapper kernel)
        {
            Assert.NotNull(new global::Frame.Frame().StartDtm(kernel));
            return kernel;
        }

        /// <summary>The architecture kernel the DTM's architecture layer runs.</summary>
        internal static ArchitectureKernel KernelOf(DtmWrapper kernel)
        {
            object layer = typeof(DtmWrapper).GetField("archiLayer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(kernel);
            return ((ArchiLayer)layer).Kernel;
        }

        [Fact]
        public void SavedDtm_LoadedAgain_KeepsTheDeviceTypeAndTheDriveOfItsTopology()
        {
            DtmWrapper kernel = FrameDataTests.DtmWithItsDrive(new global::Frame.Frame(), new ATS48PlusDtmKernel());
            Assert.True(DriveParameter(kernel, "HMIS").ChangeFrom(this, (ushort)3, true));
            string file = Path.GetTempFileName();
            global::Frame.Frame.SaveDtm(kernel).SaveTo(file);

            ATS48PlusDtmKernel loaded = new ATS48PlusDtmKernel();
            Assert.NotNull(new global::Frame.Frame().LoadDtm(loaded, global::Frame.FilePropertyBag.LoadFrom(file)));
            File.Delete(file);

            Assert.Contains("name=\"ATS480\"", loaded.GetInformation());
            Assert.Equal("3", DriveParameter(loaded, "HMIS").AsString());
        }

        /// <summary>An attribute of the system device's environment, by its path below MDL#Environment.</summary>
        internal static IAttribute EnvironmentAttribute(DtmWrapper kernel, string path) =>
            KernelOf(kernel).ElementsProvider.GetElement<ParametersManagerBrick>(KernelOf(kernel).DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel")
                .parameterManagerPort.GetAttribute("MDL#Environment|" + path);

        internal static IAttribute DriveParameter(DtmWrapper kernel, string mnemonic)
        {
            string domain = KernelOf(kernel).DomainId;
            return KernelOf(kernel).ElementsProvider.GetElement<ParametersManagerBrick>(domain + "#DEV#Drive#DeviceModule.CD.ParameterModel")
                .parameterManagerPort.GetAttribute("MDL#DeviceParameters|CFG#RAM|PRM#" + mnemonic + "|ATB#Value");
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
                    zip["data/ATS480/modules.config.xml"].Extract(content);
                    string modules = Encoding.UTF8.GetString(content.ToArray());
                    zip.UpdateEntry("data/ATS480/modules.config.xml", modules.Replace("DevicesDomain.DeviceServicesBrick", "DevicesDomain.MissingBrick"));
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
