using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using BelroRa.Common;
using BelroRa.Common.CompatibilityDialogBoxes;
using CommonDtmServices.BaseTransferService.Utilities;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// The Fortis firmware compatibility dialog (158): it shows the two texts it is handed, answers
    /// Cancel until a button is pressed, and keeps the code of the button pressed; and the
    /// compatibility check's disconnect.
    /// </summary>
    public class BelroRaTests
    {
        private sealed class Dialog : CompatConfirmDialogBox
        {
            public void Press(int code) => OnButtonClicked(this, code);
        }

        [Fact]
        public void ConfirmDialogShowsItsTextsAndAnswersTheButtonPressed()
        {
            using (var dialog = new Dialog())
            {
                dialog.SetUserData(new List<string> { "Warning", "Drive inconsistent" }, DialogBoxUtility.DialogBoxStyle.OK);
                dialog.BuildLayout(string.Empty);
                Assert.Equal(DialogBoxUtility.DialogBoxResult.Cancel, dialog.Result[0]);
                Assert.Contains(dialog.Controls.Find("confirmationLabel", true), c => c.Text == "Warning");
                Assert.Contains(dialog.Controls.Find("question", true), c => c.Text == "Drive inconsistent");

                dialog.Press((int)DialogBoxUtility.DialogBoxResult.OK);
                Assert.Equal(DialogBoxUtility.DialogBoxResult.OK, dialog.Result[0]);
            }
        }

        [Fact]
        public void HelpIsRecordedAndAnUnknownCodeIsKeptAsItIs()
        {
            using (var dialog = new Dialog())
            {
                dialog.Press((int)DialogBoxUtility.DialogBoxResult.Help);
                Assert.Equal(DialogBoxUtility.DialogBoxResult.Help, dialog.Result[0]);
                dialog.Press(42);
                Assert.Equal(42, dialog.Result[0]);
            }
        }

        /// <summary>With the motor running, the disconnect's wait for it to stop ends when the link times out.</summary>
        [Fact]
        public void CompatDisconnectEndsWhenTheLinkTimesOutWhileTheMotorRuns()
        {
            string state = "<Parameter id='{0}'><Attribute id='command.state' type='Boolean' value='{1}'/></Parameter>";
            string environment = DriveModuleKernel.EnvironmentModel.Replace("</Configuration></Model>",
                string.Format(state, "State_IsConnected", "true") + string.Format(state, "State_Running", "true") +
                string.Format(state, "State_RunAllowed", "true") + string.Format(state, "State_RunCommandEnabled", "true") +
                string.Format(state, "Command_Disconnect", "false") + "</Configuration></Model>");
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), DriveModuleKernel.DeviceParameters(),
                       DriveModuleKernel.Services(typeof(DevicesDomain.Services.DisconnectService)), string.Empty, null, environment))
            {
                kernel.SystemDevice.functionManager = new RENLAVO.FM.FunctionsManager.FunctionsManager(new RENLAVO.FM.Architecture.FunctionsManagerBrick());
                kernel.SystemDevice.ProtocolsManager.SetTimeoutFlag(true);
                var monitoring = new CompatibilityMonitoring(kernel.Drive);
                monitoring.LaunchCompatibilityCheck();
                MethodInfo disconnect = typeof(CompatibilityMonitoring).GetMethod("CompatDisconnect", BindingFlags.Instance | BindingFlags.NonPublic);

                Task<object> run = Task.Run(() => disconnect.Invoke(monitoring, null));

                Assert.True(run.Wait(TimeSpan.FromSeconds(10)));
                Assert.Equal(false, run.Result);
            }
        }
    }
}
