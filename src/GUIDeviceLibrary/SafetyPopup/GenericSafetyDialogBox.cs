/*
 * Hosts a single SafetyPopupControl as a dialog whose own title bar is hidden and whose size
 * follows the control. Each constructor runs designer setup first, then hooks the control's OK and
 * Cancel buttons, its size changes and the key presses of its children. It can then fill the popup
 * from a type, title and button set, or from a SafetyMessages.SafetyParameter. Closing writes an
 * integer into element 0 of the base Result array: either the DialogBoxResult of the pressed
 * button, or 1 when Alt+F is accepted.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Permissions;


using RENLAVO.FM.Architecture;

using GUILibraryInterfaces.DialogBox;

#endregion

namespace GUIDeviceLibrary.SafetyPopup
{
	/// <summary>
	/// Generic dialog box hosting a safety popup control.
	/// </summary>
	public class GenericSafetyDialogBox : PSDialogBoxGeneric
	{
		/// <summary>
		/// Set to true by InitializeSafetyPopup only when the button set is OK alone. Nothing here
		/// sets it back to false, so a later initialization with another button set keeps the Alt+F
		/// shortcut active.
		/// </summary>
		protected bool use_ALT_F_AS_OK;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		#region Controls Declaration

		protected SafetyPopupControl safetyPopupControl;
		#endregion Controls Declaration

		#region Constructor

		public GenericSafetyDialogBox()
		{
			// InitializeComponent must run first because it creates safetyPopupControl, and
			// InitializeSafetyControl dereferences that control.
			InitializeComponent();
			InitializeSafetyControl();
		}

		public GenericSafetyDialogBox(SafetyParams.eSafetyType type, string title, SafetyParams.ePopupButtonType buttonType)
		{
			InitializeComponent();
			InitializeSafetyControl();
			InitializeSafetyPopup(type, title, buttonType);
		}

		public GenericSafetyDialogBox(SafetyMessages.SafetyParameter safetyParam, SafetyParams.ePopupButtonType buttonType)
		{
			InitializeComponent();
			InitializeSafetyControl();
			// If safetyParam is null, the popup stays a Danger popup with an empty title and empty
			// statements.
			InitializeSafetyPopup(safetyParam, buttonType);
		}
		#endregion Constructor

		#region Private Methods

		/// <summary>
		/// Every constructor calls this once. Calling it again would attach each handler a second
		/// time.
		/// </summary>
		public void InitializeSafetyControl()
		{
			this.safetyPopupControl.Location = new Point(0, 0);
			this.safetyPopupControl.buttonOk.Click += new EventHandler(OnButtonClicked);
			this.safetyPopupControl.buttonCancel.Click += new EventHandler(OnButtonClicked);
			this.safetyPopupControl.SizeChanged += new EventHandler(OnSizeChanged);
			SubscribeToKeyDownEvents(this.safetyPopupControl);

			// Hide original title bar
			this.ShowTitleBar = false;
		}

		/// <summary>
		/// Walks the control tree depth first and hooks KeyDown on every descendant, but not on
		/// ctrl itself. Controls added after construction are not hooked.
		/// </summary>
		private void SubscribeToKeyDownEvents(Control ctrl)
		{
			foreach (Control control in ctrl.Controls)
			{
				control.KeyDown += new KeyEventHandler(this.safetyPopupControl_Button_KeyDown);
				if (control.Controls.Count > 0)
				{
					SubscribeToKeyDownEvents(control);
				}
			}
		}

		private void OnSizeChanged(object sender, EventArgs e)
		{
			// Keeps the form exactly as large as the hosted control.
			this.Size = this.safetyPopupControl.Size;
		}

		private void InitializeSafetyPopup(SafetyParams.eSafetyType type, string title, SafetyParams.ePopupButtonType buttonType)
		{
            if(buttonType == SafetyParams.ePopupButtonType.OK)
            {
                use_ALT_F_AS_OK = true;
            }

			safetyPopupControl.InitializeSafetyPopup(type, title, buttonType);
			// The statements are cleared after the control is initialized, so callers must assign
			// them afterwards, as the other overload and SetUserData do.
			StatementOfHazard = String.Empty;
			StatementOfAvoidance = String.Empty;
			StatementOfConsequence = String.Empty;
		}

		private void InitializeSafetyPopup(SafetyMessages.SafetyParameter safetyParam, SafetyParams.ePopupButtonType buttonType)
		{
			// Runs the general overload first to set the Alt+F flag and clear the statements. It
			// then re-initializes the control from the parameter's category, which supplies the
			// type and title.
			InitializeSafetyPopup(SafetyParams.eSafetyType.SafetyDanger, String.Empty, buttonType);
			if (safetyParam != null)
			{
				this.safetyPopupControl.InitializeSafetyPopup(safetyParam.Category, buttonType);
				StatementOfHazard = safetyParam.StatementOfHazard;
				StatementOfAvoidance = safetyParam.StatementOfAvoidance;
				StatementOfConsequence = safetyParam.Category.StatementOfConsequence;
			}
		}

		#endregion Private Methods

		#region Properties

		public SafetyParams.ePopupButtonType ButtonType
		{
			get
			{
				return safetyPopupControl.ButtonType;
			}
		}
		public SafetyParams.eSafetyType SafetyType
		{
			get
			{
				return safetyPopupControl.SafetyType;
			}
		}
		public string SafetyTitle
		{
			get
			{
				return safetyPopupControl.SafetyTitle;
			}
		}
		public string StatementOfHazard
		{
			get
			{
				return safetyPopupControl.StatementOfHazard;
			}
			set
			{
				safetyPopupControl.StatementOfHazard = value;
			}
		}
		public string StatementOfAvoidance
		{
			get
			{
				return safetyPopupControl.StatementOfAvoidance;
			}
			set
			{
				safetyPopupControl.StatementOfAvoidance = value;
			}
		}
		public string StatementOfConsequence
		{
			get
			{
				return safetyPopupControl.StatementOfConsequence;
			}
			set
			{
				safetyPopupControl.StatementOfConsequence = value;
			}
		}
		public string StatementOfUserAction
		{
			get
			{
				return safetyPopupControl.StatementOfUserAction;
			}
			set
			{
				safetyPopupControl.StatementOfUserAction = value;
			}
		}
		#endregion Properties

		/// <summary>
		/// The base handling always runs first and its return value is passed through. Only
		/// afterwards, if Alt+F arrived with one of the two tested message codes, is the result set
		/// to 1 and the dialog closed.
		/// </summary>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message message, System.Windows.Forms.Keys keyData)
		{
			bool AltF = false;

            if(use_ALT_F_AS_OK)
            {
                if ((message.Msg == 0x100) || (message.Msg == 0x104))
                {
                    if (keyData == (Keys.F | Keys.Alt))
                    {
                        AltF = true;
                    }
                }
            }

			bool ret = base.ProcessCmdKey(ref message, keyData);
			if (AltF)
			{
				    (Result as object[])[0] = 1;
					CloseDialogBox();
			}
			return ret;
		}

		/// <summary>
		/// Covers Alt+F pressed while a child of the popup has focus, writing the same result as
		/// ProcessCmdKey.
		/// </summary>
		private void safetyPopupControl_Button_KeyDown(object sender, KeyEventArgs e)
		{
			if (this.use_ALT_F_AS_OK)
			{
				if (e.KeyData == (Keys.F | Keys.Alt))
				{
					(Result as object[])[0] = 1;
					CloseDialogBox();
				}
			}
		}
		#region Event Handlers

		protected virtual void OnButtonClicked(object sender, EventArgs eventArguments)
		{
			DialogBoxResult dialogBoxResult;

			// Any DialogResult other than OK, including None, counts as Cancel. The sender is one
			// of the two buttons hooked in InitializeSafetyControl.
			if ((sender as Button).DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				dialogBoxResult = DialogBoxResult.OkAction;
			}
			else
			{
				dialogBoxResult = DialogBoxResult.CancelAction;
			}

			(Result as object[])[0] = (int)dialogBoxResult;
			CloseDialogBox();
		}
		#endregion Event Handlers

		public Size GetSize()
		{
			return this.safetyPopupControl.Size;
		}

		/// <summary>
		/// Accepts either a single SafetyParams, or a SafetyParameter followed by a button type;
		/// any other shape only reaches the base. InitializeSafetyPopup clears the statements, so
		/// they must be assigned after it. Only the SafetyParams form sets StatementOfUserAction.
		/// </summary>
		public override void SetUserData(params object[] userData)
		{
			if ((userData != null) && (userData.Length == 1) && (userData[0] is SafetyParams))
			{
				SafetyParams safetyParams = (SafetyParams)userData[0];
				InitializeSafetyPopup(safetyParams.SafetyType, safetyParams.Title, safetyParams.PopupButtonType);
				this.StatementOfHazard = safetyParams.StatementOfHazard;
				this.StatementOfAvoidance = safetyParams.StatementOfAvoidance;
				this.StatementOfConsequence = safetyParams.StatementOfConsequence;
				this.StatementOfUserAction = safetyParams.StatementOfUserAction;
			}
			else if ((userData != null) && (userData.Length == 2) && (userData[0] is SafetyMessages.SafetyParameter) && (userData[1] is SafetyParams.ePopupButtonType))
			{
				SafetyMessages.SafetyParameter safetyParam = (SafetyMessages.SafetyParameter)userData[0];
				SafetyParams.ePopupButtonType buttonType = (SafetyParams.ePopupButtonType)userData[1];
				InitializeSafetyPopup(safetyParam.Category.Type, safetyParam.Category.Title, buttonType);
				this.StatementOfHazard = safetyParam.StatementOfHazard;
				this.StatementOfAvoidance = safetyParam.StatementOfAvoidance;
				this.StatementOfConsequence = safetyParam.Category.StatementOfConsequence;
			}

			// The base receives the same array whether or not it matched one of the two shapes.
			base.SetUserData(userData);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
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
			this.safetyPopupControl = new SafetyPopupControl();
			this.SuspendLayout();
			// 
			// safetyPopupControl
			// 
			this.safetyPopupControl.AllowModification = false;
			this.safetyPopupControl.AutoScroll = true;
			this.safetyPopupControl.BackColor = Color.White;
			this.safetyPopupControl.BorderStyle = BorderStyle.FixedSingle;
			this.safetyPopupControl.CanBeClosed = true;
			this.safetyPopupControl.DisplayWarningBeforeClosing = false;
			this.safetyPopupControl.Dock = DockStyle.Fill;
			this.safetyPopupControl.Location = new Point(0, 0);
			this.safetyPopupControl.Margin = new Padding(0);
			this.safetyPopupControl.Name = "safetyPopupControl";
			this.safetyPopupControl.PanelContainerOwner = null;
			this.safetyPopupControl.PropertyObjectType = null;
			this.safetyPopupControl.PSBackColor.AttributeName = "";
			this.safetyPopupControl.PSBackColor.AttributeType = "";
			this.safetyPopupControl.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
			this.safetyPopupControl.PSVisible.AttributeName = "";
			this.safetyPopupControl.PSVisible.AttributeType = "";
			this.safetyPopupControl.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
			this.safetyPopupControl.PSWidgetIdentifer.AttributeName = "";
			this.safetyPopupControl.PSWidgetIdentifer.AttributeType = "";
			this.safetyPopupControl.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
			this.safetyPopupControl.Size = new Size(730, 400);
			this.safetyPopupControl.StatementOfAvoidance = "DT_StatementOfAvoidance";
			this.safetyPopupControl.StatementOfConsequence = "DT_StatementOfConsequence";
			this.safetyPopupControl.StatementOfHazard = "DT_StatementOfHazard";
			this.safetyPopupControl.StatementOfUserAction = "If you agree to follow these instructions, press 'Alt+F'.";
			this.safetyPopupControl.TabIndex = 0;
			// 
			// GenericSafetyDialogBox
			// 
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.safetyPopupControl);
			this.Margin = new Padding(0);
			this.Name = "GenericSafetyDialogBox";
			this.PSBackColor.AttributeName = "";
			this.PSBackColor.AttributeType = "";
			this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
			this.PSVisible.AttributeName = "";
			this.PSVisible.AttributeType = "";
			this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
			this.PSWidgetIdentifer.AttributeName = "";
			this.PSWidgetIdentifer.AttributeType = "";
			this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
			this.Size = new Size(730, 400);
			this.ResumeLayout(false);
		}
        #endregion Windows Form Designer generated code
    }
}
