/*
 * Shows a fixed OK/Cancel danger popup whose title and four statements come from resources, and
 * reloads those statements when the UI culture changes.
 */
using System.Drawing;
using RENLAVO.FM.Architecture;
using GUIDeviceLibrary.Properties;
using System.ComponentModel;
using System.Windows.Forms;

namespace GUIDeviceLibrary.SafetyPopup
{
	public class SafetyCommandActiveDanger : GenericSafetyDialogBox
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

		/// <summary>
		/// Because the base constructor receives OKCancel, the inherited Alt+F shortcut stays off.
		/// </summary>
		public SafetyCommandActiveDanger()
			: base(SafetyParams.eSafetyType.SafetyDanger, Resources.Message_CommandActiveDialogTitle, SafetyParams.ePopupButtonType.OKCancel)
		{
			// Runs after the base setup, so the resources applied here override the base layout.
			// The statements are set afterwards because base initialization left them empty.
			InitializeComponent();

            Title = " ";
            StatementOfHazard = Resources.Message_CommandActiveDialogHeader;
			StatementOfAvoidance = Resources.Message_CommandActiveDialogBody;
			StatementOfConsequence = Resources.Message_CommandActiveDialogFailure;
			StatementOfUserAction = Resources.Message_CommandActiveDialogFooter;
		}

		/// <summary>
		/// Reloads only the four statements for the new culture; the popup title given to the base
		/// constructor is not refreshed.
		/// </summary>
		public override void ChangeUICulture(System.Globalization.CultureInfo newCulture)
		{
			StatementOfHazard = Resources.Message_CommandActiveDialogHeader;
			StatementOfAvoidance = Resources.Message_CommandActiveDialogBody;
			StatementOfConsequence = Resources.Message_CommandActiveDialogFailure;
			StatementOfUserAction = Resources.Message_CommandActiveDialogFooter;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SafetyCommandActiveDanger));
			this.SuspendLayout();
			// 
			// safetyPopupControl
			// 
			this.safetyPopupControl.PSBackColor.AttributeName = "";
			this.safetyPopupControl.PSBackColor.AttributeType = "";
			this.safetyPopupControl.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
			this.safetyPopupControl.PSVisible.AttributeName = "";
			this.safetyPopupControl.PSVisible.AttributeType = "";
			this.safetyPopupControl.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
			this.safetyPopupControl.PSWidgetIdentifer.AttributeName = "";
			this.safetyPopupControl.PSWidgetIdentifer.AttributeType = "";
			this.safetyPopupControl.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
			resources.ApplyResources(this.safetyPopupControl, "safetyPopupControl");
			// 
			// SafetyCommandActiveDanger
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.Gainsboro;
			this.Name = "SafetyCommandActiveDanger";
			this.PSBackColor.AttributeName = "";
			this.PSBackColor.AttributeType = "";
			this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
			this.PSVisible.AttributeName = "";
			this.PSVisible.AttributeType = "";
			this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
			this.PSWidgetIdentifer.AttributeName = "";
			this.PSWidgetIdentifer.AttributeType = "";
			this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
			this.ResumeLayout(false);
		}
		#endregion Windows Form Designer generated code
	}
}
