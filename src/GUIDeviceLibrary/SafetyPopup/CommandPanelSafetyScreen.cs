using System.Globalization;
using GUIDeviceLibrary.Properties;
using RENLAVO.FM.Architecture;

namespace GUIDeviceLibrary.SafetyPopup
{
	/// <summary>
	/// A safety screen of the device view's command panel, which carries its own message: the
	/// resources Message_{name}Title, Header, Body and Footer, with the command panel's statement
	/// of consequence. OK answers 1, Cancel 3.
	/// </summary>
	public abstract class CommandPanelSafetyScreen : GenericSafetyDialogBox
	{
		private readonly string name;

		protected CommandPanelSafetyScreen(string name, SafetyParams.eSafetyType type, SafetyParams.ePopupButtonType buttonType)
			: base(type, Resources.ResourceManager.GetString("Message_" + name + "Title", Resources.Culture), buttonType)
		{
			this.name = name;
			ChangeUICulture(Resources.Culture);
		}

		public override void ChangeUICulture(CultureInfo newCulture)
		{
			StatementOfHazard = Resources.ResourceManager.GetString("Message_" + name + "Header", newCulture);
			StatementOfAvoidance = Resources.ResourceManager.GetString("Message_" + name + "Body", newCulture);
			StatementOfConsequence = Resources.Message_CommandActiveDialogFailure;
			StatementOfUserAction = Resources.ResourceManager.GetString("Message_" + name + "Footer", newCulture);
		}
	}

	/// <summary>DeviceView.CommandPanel.LocalStopWarningScreen: the run zone shows it when the drive is stopped locally.</summary>
	public class LocalStopWarningScreen : CommandPanelSafetyScreen
	{
		public LocalStopWarningScreen() : base("LocalStopDialog", SafetyParams.eSafetyType.SafetyWarning, SafetyParams.ePopupButtonType.OK)
		{
		}
	}

	/// <summary>DeviceView.CommandPanel.ControlPanelDisableDangerScreen: the user confirms that this software gives up the control of the motor.</summary>
	public class ControlPanelDisableDangerScreen : CommandPanelSafetyScreen
	{
		public ControlPanelDisableDangerScreen() : base("ControlPanelDisableDialog", SafetyParams.eSafetyType.SafetyDanger, SafetyParams.ePopupButtonType.OKCancel)
		{
		}
	}

	/// <summary>DeviceView.CommandPanel.LocalForcingWarningScreen: the drive is forced to local control.</summary>
	public class LocalForcingWarningScreen : CommandPanelSafetyScreen
	{
		public LocalForcingWarningScreen() : base("LocalForcingDialog", SafetyParams.eSafetyType.SafetyWarning, SafetyParams.ePopupButtonType.OK)
		{
		}
	}
}
