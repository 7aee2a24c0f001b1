using GUIDeviceLibrary.SafetyPopup;
using RENLAVO.FM.Architecture;
using Xunit;

namespace Dtm.Tests.Kernel
{
    /// <summary>The safety popup a parameter edit or a document check asks for, as the started kernel shows it.</summary>
    [Collection("TechnoLayer.config.xml")]
    public class SafetyPopupTests
    {
        [Fact]
        public void SafetyWarningDialog_ShowsTheCallersStatementsAndAnswersOne()
        {
            string hazard = null;
            object[] result = ConversionDialogsTests.Answer(() => ConversionDialogsTests.Functions().DisplayComplexDialogBoxNoBorder("SafetyWarningDialogId",
                new SafetyParams(SafetyParams.eSafetyType.Warning, "Unsecured file", SafetyParams.ePopupButtonType.Confirm_Cancel, "Unsigned content", "Check the file", "Wrong settings", string.Empty)),
                "buttonOk", panel => hazard = ((GenericSafetyDialogBox)panel).StatementOfHazard);

            Assert.Equal("Unsigned content", hazard);
            Assert.Equal(1, result[0]);
        }
    }
}
