using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ATS48PlusDtm.Kernel;
using ATS48PlusServicesCommon;
using ATS48PlusServicesCommon.DeviceConversionSummary;
using GUILibraryInterfaces.HMIControlForm;
using RENLAVO.FM.Architecture;
using Xunit;
using static Dtm.Tests.Kernel.FrameStartTests;

namespace Dtm.Tests.Kernel
{
    /// <summary>The ATS48Plus dialogs of 014 that its services open in-process: the conversion summary and the firmware compatibility notice.</summary>
    [Collection("TechnoLayer.config.xml")]
    public class ConversionDialogsTests
    {
        /// <summary>Shows the dialog the call opens, hands its panel to the check once it shows, then clicks the panel's button of that name.</summary>
        internal static object[] Answer(Func<object[]> call, string button, Action<Control> check)
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                Control panel = Application.OpenForms.OfType<DialogBoxForm>().Select(f => (Control)f.Panel).LastOrDefault();
                if (panel == null)
                    return;
                timer.Stop();
                check(panel);
                ((Button)panel.Controls.Find(button, true).Single()).PerformClick();
            };
            timer.Start();
            using (timer)
                return call();
        }

        internal static FunctionsManagerBrick Functions()
        {
            return KernelOf(StartedKernel(new ATS48PlusDtmKernel())).ElementsProvider.GetElement<FunctionsManagerBrick>("ATS48Plus#FunctionModule#FunctionModule.DD.UserFunctions");
        }

        [Fact]
        public void DeviceConversionSummary_ListsTheFailedConversionsAndPaints()
        {
            var failed = new List<FailedConversionData> { new FailedConversionData { ParameterCode = "ACC", ParameterValue = "10", FailureRemark = "Out of range" } };
            object remark = null;
            Exception paintError = null;

            Answer(() => Functions().DisplayComplexDialogBoxNoBorder("DeviceConversionSummaryDialog", failed), "btn_ok", panel =>
            {
                var grid = (DataGridView)panel.Controls.Find("dgViewSummary", true).Single();
                remark = grid.Rows[0].Cells["columnRemark"].Value;
                try
                {
                    using (var bitmap = new Bitmap(grid.Width, grid.Height))
                        grid.DrawToBitmap(bitmap, new Rectangle(Point.Empty, grid.Size));
                }
                catch (Exception e)
                {
                    paintError = e;
                }
            });

            Assert.Null(paintError);
            Assert.Equal("Out of range", remark);
        }

        [Fact]
        public void CompatibilityNotice_ShowsTheServicesTextsAndAnswersOk()
        {
            string[] texts = null;

            object[] result = Answer(() => Functions().DisplayComplexDialogBox("CompatConfirmationId", new List<string> { "Firmware", "Not uploaded" }, DialogBoxUtility.DialogBoxStyle.OK), "buttonOk",
                panel => texts = new[] { panel.Controls.Find("confirmationLabel", true).Single().Text, panel.Controls.Find("question", true).Single().Text });

            Assert.Equal(new[] { "Firmware", "Not uploaded" }, texts);
            Assert.Equal((int)DialogBoxUtility.DialogBoxResult.OK, (int)result[0]);
        }
    }
}
