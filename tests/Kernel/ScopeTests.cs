using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ATS48PlusDtm.Kernel;
using RENLAVO.FM.Architecture;
using ScopeCommon;
using ScopeGUI.Architecture;
using ScopeGUI.Architecture.ScopeModel;
using ScopeGUI.Controller;
using ScopeGUI.View;
using TechnologicalKernel.DtmCore;
using TechnologicalKernel.Functions;
using Xunit;
using static Dtm.Tests.Kernel.FrameStartTests;

namespace Dtm.Tests.Kernel
{
    /// <summary>
    /// The oscilloscope of ATS48Plus as the frame reaches it with a drive chosen: its faceplate, its
    /// functions and its offline jobs, its file dialogs answered as a user answers them.
    /// </summary>
    [Collection("TechnoLayer.config.xml")]
    public sealed class ScopeTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "Scope" + Guid.NewGuid().ToString("N"));
        private readonly global::Frame.Frame frame = new global::Frame.Frame();
        private readonly List<HMIActiveX> controls = new List<HMIActiveX>();

        public ScopeTests()
        {
            Directory.CreateDirectory(folder);
        }

        /// <summary>A new ATS48Plus DTM with its drive, its scope's faceplate opened by the Oscilloscope function.</summary>
        private ScopePanel OpenScope(out DtmWrapper kernel)
        {
            kernel = FrameDataTests.DtmWithItsDrive(frame, new ATS48PlusDtmKernel());
            HMIActiveX control = frame.OpenFunction(kernel, "Oscilloscope");
            controls.Add(control);
            return Assert.IsType<ScopePanel>(control.Screen);
        }

        private static ScopeGUIBrick Brick(DtmWrapper kernel) => KernelOf(kernel).ElementsProvider.GetElements<ScopeGUIBrick>().Single();

        private static IScopeConfiguration Configuration(DtmWrapper kernel) => Brick(kernel).Services.GetService<IScopeConfiguration>();

        private static object MenuState(DtmWrapper kernel, string function) =>
            KernelOf(kernel).ElementsProvider.GetElements<FunctionsManagerBrick>().Single().functionsProvider.GetFunctionState("SystemFunctions", function, "Status.checked");

        [Fact]
        public void OscilloscopeFunction_OpensTheFaceplateOnlyWithADrive_AndItsButtonsAndFunctionsSwitchTheScope()
        {
            DtmWrapper alone = new ATS48PlusDtmKernel();
            Assert.NotNull(frame.StartDtm(alone));
            using (HMIActiveX control = frame.OpenFunction(alone, "Oscilloscope"))
            {
                Assert.False(Assert.IsType<ScopePanel>(control.Screen).Controls.Find("buttons", true).Single().Enabled);
            }

            ScopePanel panel = OpenScope(out DtmWrapper kernel);
            Assert.True(panel.Controls.Find("buttons", true).Single().Enabled);
            Assert.Equal("SlowScope", panel.Controls.Find("scopeType", true).Single().Text);

            ((Button)panel.Controls.Find(ScopeFunctionServiceConstants.ScopeFastService, true).Single()).PerformClick();
            Assert.Equal(ScopeType.Fast, Configuration(kernel).ActiveScopeType);
            Assert.Equal(true, MenuState(kernel, "ScopeFastService"));

            Assert.True(frame.InvokeFunction(kernel, global::Frame.Frame.FindFunction(kernel, "Slow scope")));
            Assert.Equal(ScopeType.Slow, Configuration(kernel).ActiveScopeType);
            Assert.Equal(true, MenuState(kernel, "ScopeSlowService"));
            Assert.Equal(false, MenuState(kernel, "ScopeFastService"));
        }

        /// <summary>Clicks the faceplate's button while a user answers the file dialog with the file and each message box with its first button; the message boxes' captions.</summary>
        private static List<string> ClickAnswering(ScopePanel panel, string button, string file)
        {
            using (ConfigurationPackageTests.User user = new ConfigurationPackageTests.User(file))
            {
                ((Button)panel.Controls.Find(button, true).Single()).PerformClick();
                return user.Messages;
            }
        }

        [Fact]
        public void ConfigurationSavedWithTwoChannels_OpenedInANewDtm_GivesTheSameChannels_AndAnUnreadableFileIsRefused()
        {
            ScopePanel panel = OpenScope(out DtmWrapper kernel);
            ScopeController controller = Brick(kernel).Controller;
            List<ChannelInfo> channels = Configuration(kernel).SlowScope.Channels;
            channels[0].ChannelParamInfo = controller.GetChannelParamInfo("MDL#DeviceParameters|CFG#RAM|PRM#HMIS", "Drive");
            channels[2].ChannelParamInfo = controller.GetChannelParamInfo("MDL#DeviceParameters|CFG#RAM|PRM#LFT", "Drive");
            channels[0].ChannelParamInfo.ChannelColor = System.Drawing.Color.Red;
            channels[2].ChannelParamInfo.ChannelColor = System.Drawing.Color.Blue;
            string file = Path.Combine(folder, "scope.xml");
            Assert.Equal(new[] { "Save scope configuration" }, ClickAnswering(panel, ScopeFunctionServiceConstants.ScopeSaveConfigurationService, file));
            Assert.True(File.Exists(file));
            // A write that fails is reported, not taken for saved.
            Assert.False(controller.SaveScopeConfiguration(Path.Combine(folder, "missing", "scope.xml")));

            ScopePanel other = OpenScope(out DtmWrapper otherKernel);
            Assert.Equal(new[] { "Warning" }, ClickAnswering(other, ScopeFunctionServiceConstants.ScopeOpenConfigurationService, file));

            string[] paths = Configuration(otherKernel).SlowScope.Channels.Where(c => c.ChannelParamInfo != null).Select(c => c.ChannelParamInfo.Path).ToArray();
            Assert.Equal(new[] { channels[0].ChannelParamInfo.Path, channels[2].ChannelParamInfo.Path }, paths);
            Assert.Equal(new[] { "HMIS", "LFT" }, ((ListBox)other.Controls.Find("channels", true).Single()).Items.Cast<string>());

            string unreadable = Path.Combine(folder, "unreadable.xml");
            File.WriteAllText(unreadable, "not a scope configuration");
            Assert.Equal(new[] { "Warning", "Error" }, ClickAnswering(other, ScopeFunctionServiceConstants.ScopeOpenConfigurationService, unreadable));
            Assert.Equal(2, Configuration(otherKernel).SlowScope.Channels.Count(c => c.ChannelParamInfo != null));
        }

        [Fact]
        public void TracesExported_ImportedIntoANewDtm_ShowTheSamePoints()
        {
            ScopePanel panel = OpenScope(out DtmWrapper kernel);
            TraceData trace = Configuration(kernel).TraceDataList[0];
            trace.Type = TraceType.Acquired;
            trace.TimeData = new Dictionary<double, double> { { 0, 1.5 }, { 0.01, 2.5 }, { 0.02, -1 } };
            trace.Data = new Dictionary<double, double>(trace.TimeData);
            string file = Path.Combine(folder, "traces.xlsx");
            Assert.Equal(new[] { "Export traces" }, ClickAnswering(panel, ScopeFunctionServiceConstants.ScopeExportService, file));

            ScopePanel other = OpenScope(out _);
            Assert.Empty(ClickAnswering(other, ScopeFunctionServiceConstants.ScopeImportService, file));

            Assert.Equal(new[] { trace.Id }, other.Traces.Keys);
            Assert.Equal(trace.TimeData, other.Traces[trace.Id]);
        }

        [Fact]
        public void FftButton_OpensTheFftDialog_WhoseOkGivesTheScopeItsSettings()
        {
            ScopePanel panel = OpenScope(out DtmWrapper kernel);
            Button fft = (Button)panel.Controls.Find(ScopeFunctionServiceConstants.ScopeFFTConfigurationService, true).Single();

            ConversionDialogsTests.Answer(() => { fft.PerformClick(); return null; }, "buttonOk",
                dialog => ((NumericUpDown)dialog.Controls.Find("numberOfPoints", true).Single()).Value = 64);

            Assert.Equal(64, Configuration(kernel).FftSetting.NumberOfPoints);
        }

        public void Dispose()
        {
            controls.ForEach(c => c?.Dispose());
            Directory.Delete(folder, true);
        }
    }
}

namespace Dtm.Tests.Kernel
{
    using ArchitectureLayer.Kernel;
    using global::ParametersManager.Architecture;

    /// <summary>The rule of a scope brick's definition: the trigger conditions it lists and the attribute that marks its slow scope's parameters.</summary>
    [Collection("ArchitectureKernel")]
    public sealed class ScopeDefinitionTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "Scope" + Guid.NewGuid().ToString("N"));
        private readonly ArchitectureKernel kernel;

        public ScopeDefinitionTests()
        {
            Directory.CreateDirectory(folder);
            kernel = Parts.ScopeGUIControllerTests.ScopeKernel(folder, "<Model id='DeviceParameters'><Configuration id='RAM'>" +
                "<Parameter id='Speed'><Attribute id='Value' type='Int32' value='5'/><Attribute id='Slow' type='Boolean' value='true'/></Parameter>" +
                "<Parameter id='Torque'><Attribute id='Value' type='Int32' value='1'/></Parameter></Configuration></Model>",
                "Channels='1' TracesPerChannel='1'><SlowScope ChannelAttribute='Slow'/><FastScope/><Triggers StandardConditions='Level' Modes='Auto' ConditionTypes='RisingEdge'/>");
        }

        [Fact]
        public void TriggerOfASavedConfiguration_IsReadOnAConditionAndAMarkedParameterTheDefinitionGives()
        {
            ScopeGUIBrick brick = kernel.ElementsProvider.GetElement<ScopeGUIBrick>("DOM#DEV#Drive#Scope");
            ScopeController controller = new ScopeController(brick, brick.Services);
            IScopeConfiguration configuration = brick.Services.GetService<IScopeConfiguration>();
            TriggerCondition condition = configuration.SlowScope.Triggers.Standard.TriggerList[0].Conditions.Single();
            Assert.Equal("Level", condition.Id);
            condition.Type = configuration.FmkTriggerConditionTypeList.Single();
            condition.ParameterDeviceName = "Drive";
            string file = Path.Combine(folder, "scope.xml");
            Func<string, bool> openWithTriggerOn = parameter =>
            {
                condition.ParameterPath = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("DOM#DEV#Drive#PM").GetModel("DeviceParameters").GetConfiguration("RAM").GetParameter(parameter).Path;
                Assert.True(ScopeGUI.Services.Utility.SaveScopeConfiguration(configuration, file, new UserPreference()));
                return controller.OpenScopeConfiguration(file);
            };

            Assert.True(openWithTriggerOn("Speed"));
            Assert.Equal("Speed", condition.TriggerParameter.Id);
            Assert.Equal("RisingEdge", condition.Type.Id);
            Assert.Throws<InvalidScopeConfigFileException>(() => openWithTriggerOn("Torque"));
            File.WriteAllText(file, File.ReadAllText(file).Replace("<Level>", "<Other>").Replace("</Level>", "</Other>"));
            Assert.Throws<InvalidScopeConfigFileException>(() => controller.OpenScopeConfiguration(file));
        }

        public void Dispose()
        {
            kernel.Release();
            Directory.Delete(folder, true);
        }
    }
}
