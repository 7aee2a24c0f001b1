using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ATS48PlusDtm.Kernel;
using GUILibraryInterfaces.HMIControlForm;
using TechnologicalKernel.DtmCore;
using Xunit;
using static Dtm.Tests.Kernel.FrameStartTests;

namespace Dtm.Tests.Kernel
{
    /// <summary>The device functions the frame invokes that open a dialog of their own: Units, Save and Restore configuration, Parameter visibility mode.</summary>
    [Collection("TechnoLayer.config.xml")]
    public class DeviceFunctionDialogsTests
    {
        /// <summary>
        /// Invokes the function of that label through the frame and answers the dialogs it opens, in
        /// turn, on their own thread (each answer gets the dialog's panel); the frame's outcome.
        /// </summary>
        internal static bool Invoked(global::Frame.Frame frame, DtmWrapper kernel, string label, params Action<Control>[] answers)
        {
            Task<bool> invoked = Task.Run(() => frame.InvokeFunction(kernel, global::Frame.Frame.FindFunction(kernel, label)));
            var answered = new HashSet<Form>();
            int next = 0;
            while (!invoked.Wait(50))
            {
                DialogBoxForm form = Application.OpenForms.OfType<DialogBoxForm>().LastOrDefault(f => f.IsHandleCreated && f.Visible && !answered.Contains(f));
                if (form != null && next < answers.Length)
                {
                    answered.Add(form);
                    Action<Control> answer = answers[next++];
                    form.Invoke(new Action(() => answer(form.Panel)));
                }
            }
            Assert.Equal(answers.Length, next);
            return invoked.Result;
        }

        internal static void Click(Control panel, string button) => ((Button)panel.Controls.Find(button, true).Single()).PerformClick();

        [Fact]
        public void Units_ShowsTheTwoUnitParameters_AndOkWritesTheChosenUnitToTheModel()
        {
            global::Frame.Frame frame = new global::Frame.Frame();
            DtmWrapper kernel = FrameDataTests.DtmWithItsDrive(frame, new ATS48PlusDtmKernel());
            string[] shown = null;

            Assert.True(Invoked(frame, kernel, "Units", panel =>
            {
                ComboBox[] units = panel.Controls.Find("SUTP", true).Concat(panel.Controls.Find("SUCU", true)).Cast<ComboBox>().ToArray();
                shown = units.Select(unit => unit.Name + "=" + unit.SelectedItem).ToArray();
                units[0].SelectedItem = "°F";
                Click(panel, "buttonOK");
            }));

            Assert.Equal(new[] { "SUTP=°C", "SUCU=EUR" }, shown);
            Assert.Equal("DEGF", DriveParameter(kernel, "SUTP").AsString());
            Assert.Equal("EUR", DriveParameter(kernel, "SUCU").AsString());
        }
    }
}
