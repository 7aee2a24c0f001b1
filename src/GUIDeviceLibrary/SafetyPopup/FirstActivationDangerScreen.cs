using GUIDeviceLibrary.Properties;
using RENLAVO.FM.Architecture;

namespace GUIDeviceLibrary.SafetyPopup
{
	/// <summary>
	/// The danger popup shown before the DTM first goes online (SafetyPopup.FirstActivationDangerScreen):
	/// it carries its own message, and OK, which answers 1, acknowledges it.
	/// </summary>
	public class FirstActivationDangerScreen : GenericSafetyDialogBox
	{
		public FirstActivationDangerScreen()
			: base(SafetyParams.eSafetyType.SafetyDanger, Resources.Message_FirstActivationDialogTitle, SafetyParams.ePopupButtonType.OKCancel)
		{
			ChangeUICulture(null);
		}

		public override void ChangeUICulture(System.Globalization.CultureInfo newCulture)
		{
			StatementOfHazard = Resources.Message_FirstActivationDialogHeader;
			StatementOfAvoidance = Resources.Message_FirstActivationDialogBody;
			StatementOfConsequence = Resources.Message_CommandActiveDialogFailure;
			StatementOfUserAction = Resources.Message_FirstActivationDialogFooter;
		}
	}
}
