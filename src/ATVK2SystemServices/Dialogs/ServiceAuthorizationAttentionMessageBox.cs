namespace ATVK2SystemServices.Dialogs
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using GUILibraryInterfaces.DialogBox;

    /// <summary>
    /// Base class for informations dialog.
    /// </summary>
    public partial class ServiceAuthorizationAttentionMessageBox : PSDialogBoxGeneric
    {
        #region Constructors explicit

        public ServiceAuthorizationAttentionMessageBox(): base()
        {
            this.InitializeComponent();

            commandBar.ButtonClickedEvent += this.OnButtonClicked;
        }

		#endregion

		#region Methods overrides

		public override void BuildLayout(string context)
		{
			// Result must be an object[] with at least one slot once the base layout is built.
			// Cancel is the default, so closing without a button press reads as Cancel.
			base.BuildLayout(context);

			// By default, failed
			((object[])this.Result)[0] = DialogBoxResult.Cancel;
		}

		#endregion

		#region IDialogBox Methods

		/// <summary>
		/// Set the user data
		/// </summary>
		/// <param name="userData">the informations</param>
		/// <remarks>Expected Data Type: first item is a list of 2 strings (confirmation text and question), second item is the dialog box style and third item is the title.</remarks>
		public override void SetUserData(params object[] userData)
		{
			base.SetUserData(userData);

			// Needs three items: the second must be a DialogBoxStyle or the cast throws. A
			// non-null list must hold at least two strings.
			IList<string> statements = userData[0] as IList<string>;
			this.DialogBoxStyle = (DialogBoxStyle)userData[1];
            this.Title = userData[2].ToString();

			if (statements != null)
		       {
                  confirmationLabel.Text = statements[0];
                  question.Text = statements[1];
               }            
		}
		#endregion

		#region private method
		/// <summary>
		/// Validate modal dialog
		/// </summary>
		protected void ValidateDialog( DialogBoxResult result )
		{
			((object[])this.Result)[0] = result;
		}

		private void OnButtonClicked(object sender,int result)
		{
			((object[])this.Result)[0] = result;

			// Button value 1 is replaced by ValidateDialog. Any other value stays stored as the
			// raw int.
			if (result == 1)
            {
		    ValidateDialog(DialogBoxResult.ValidateDialog);
		    }

		// The dialog closes on every button press, whichever button it was.
		this.CloseDialogBox();
		}
		#endregion

		#region Properties

		[Description("Predefined DialogResult Box")]
		public DialogBoxStyle DialogBoxStyle
		{
            get { return commandBar.DialogBoxStyle; }
            set { commandBar.DialogBoxStyle = value; }
		}	

		#endregion
    }
}
