using System.Collections.Generic;
using BelroRa.Common.CompatibilityDialogBoxes;
using CommonDtmServices.BaseTransferService.Utilities;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// The Fortis firmware compatibility dialog (158): it shows the two texts it is handed, answers
    /// Cancel until a button is pressed, and keeps the code of the button pressed.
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
    }
}
