using System;
using System.Linq;
using System.Windows.Forms;
using DeviceView;
using GUILibraryInterfaces.BaseClassContainer;
using TechnologicalKernel.DtmCore;
using TechnologicalKernel.Functions;
using Xunit;

namespace Dtm.Tests.Kernel
{
    /// <summary>The "Command panel" function, invoked by the frame, shows and hides the device view's command panel.</summary>
    [Collection("TechnoLayer.config.xml")]
    public class CommandPanelTests
    {
        [Theory]
        [InlineData(typeof(ATS48PlusDtm.Kernel.ATS48PlusDtmKernel))]
        [InlineData(typeof(AtsBasicDtm.Kernel.AtsBasicDtmKernel))]
        public void CommandPanelFunction_TogglesTheCommandPanelOfTheShownDeviceView(Type kernelType)
        {
            global::Frame.Frame frame = new global::Frame.Frame();
            DtmWrapper kernel = FrameStartTests.Started(frame, kernelType);
            using (Form form = new Form())
            using (HMIActiveX control = EditTopologyTests.ShownDeviceView(frame, kernel, form))
            {
                ReferencedPanelContainer commandPanel = DeviceViewTests.Area(control.Screen, DeviceViewPanel.CommandPanelId);
                Assert.IsType<CommandPanel>(commandPanel.Controls.Cast<Control>().Single());
                foreach (bool shown in new[] { true, false })
                {
                    Assert.True(frame.InvokeFunction(kernel, global::Frame.Frame.FindFunction(kernel, "Command panel")));
                    for (int wait = 0; wait < 100 && commandPanel.Visible != shown; wait++)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(50);
                    }
                    Assert.Equal(shown, commandPanel.Visible);
                }
            }
        }
    }
}
