using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TemplateRes = ATS48PlusServicesCommon.Properties.Resource;

namespace ATS48PlusServicesCommon
{
    /// <summary>
    /// DialogBox'one description control.
    /// </summary>
    public class CompatibilityCommandBar : UserControl
    {
		#region Events

        /// <summary>
        /// Delegate for events sent when commands are activated
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="result">OK, Cancel or Help code sent</param>
        public delegate void CommandBarActionHandler(object sender, int result);

        /// <summary>
        /// This event is throwned when a command has been activated
        /// </summary>
        public event CommandBarActionHandler ButtonClickedEvent;

		#endregion

		#region Fields:

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;


		/// <summary>
		/// Displayed paged dialog box commands
		/// </summary>
		private DialogBoxUtility.DialogBoxStyle dialogBoxStyle;
		/// <summary>
		/// Continue button
		/// </summary>
		private Button buttonContinue;
		/// <summary>
		/// Ignore command button
		/// </summary>
		private Button buttonIgnore;
		/// <summary>
		/// Ok command button
		/// </summary>
		private Button buttonOk;
		/// <summary>
		/// Cancel button
		/// </summary>
		private Button buttonCancel;		
		/// <summary>
		/// Help button
		/// </summary>
		private Button buttonHelp;

		/// <summary>
		/// Space between buttons
		/// </summary>
        private int spaceInterButtons = 6;

		#endregion

		#region Constructor:

        /// <summary>
        /// Constructor initializes the interface
        /// </summary>
		public CompatibilityCommandBar()
		{
			// initialisation of the visual component
			InitializeComponent();
		}

        /// <summary>
        /// Drawing control
        /// CM / CP Paint event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
       
            // Layout lives in OnPaint, so a style or size change applies on the next repaint.
            base.OnPaint(e);

            // Draws an etched line along the top edge. The Top line below gives (Height - button
            // height + 2) / 2, e.g. (40 - 23 + 2) / 2 = 9.
            ControlPaint.DrawBorder3D(e.Graphics, 0, 1, Width, 1, Border3DStyle.Etched, Border3DSide.Top);
         
            // Vertically centers all the buttons
            buttonContinue.Top = buttonIgnore.Top = buttonCancel.Top = buttonOk.Top = buttonHelp.Top = (this.Height - buttonContinue.Height + 2) / 2;
           
			// Depending on the style of command bar, shows or not the corresponding buttons
			switch (dialogBoxStyle)
			{
				// Any style without a case here leaves the buttons as the previous paint or the
				// designer left them.
				case DialogBoxUtility.DialogBoxStyle.OKHelp:
					
					// Desable display of buttons that are not used
					buttonContinue.Enabled = false;
					buttonIgnore.Enabled = false;
					buttonCancel.Enabled = false;
					
					buttonContinue.Visible = false;
					buttonIgnore.Visible = false;
					buttonCancel.Visible = false;
					
					
					// Activates and displays the buttons used
					buttonOk.Left = (this.Width - buttonOk.Width - buttonHelp.Width) / 2;
					buttonHelp.Left = buttonOk.Right + spaceInterButtons;

					buttonOk.Visible = true;
					buttonHelp.Visible = true;

					buttonOk.Enabled = true;
					buttonHelp.Enabled = true;
					break;

				// A single button is centered: width 300 and button 75 give Left = (300 - 75) / 2
				// = 112.
				case DialogBoxUtility.DialogBoxStyle.OK:

					// Desable display of buttons that are not used 
					buttonContinue.Enabled = false;
					buttonIgnore.Enabled = false;
					buttonCancel.Enabled = false;
					buttonHelp.Enabled = false;

					buttonContinue.Visible = false;
					buttonIgnore.Visible = false;
					buttonCancel.Visible = false;
					buttonHelp.Visible = false;

					// Activates and displays the buttons used
					buttonOk.Left = (this.Width - buttonOk.Width) / 2;

					buttonOk.Visible = true;
					buttonOk.Enabled = true;
					break;

				case DialogBoxUtility.DialogBoxStyle.IgnoreCancelHelp:

					// Desable display of buttons that are not used
					buttonContinue.Enabled = false;
					buttonOk.Enabled = false;

					buttonContinue.Visible = false;
					buttonOk.Visible = false;

					// Activates and displays the buttons used
					buttonIgnore.Left = (this.Width - (buttonIgnore.Width + buttonCancel.Width + buttonHelp.Width) + spaceInterButtons) / 2;
					// For example, width 300 and three 75-wide buttons give Ignore at (300 - 225 +
					// 6) / 2 = 40, Cancel at 40 + 75 + 6 = 121, and Help at 202.
					buttonCancel.Left = buttonIgnore.Right + spaceInterButtons;
					buttonHelp.Left = buttonCancel.Right + spaceInterButtons;
					buttonCancel.Top = buttonHelp.Top = buttonIgnore.Top;

					buttonIgnore.Visible = true;
					buttonCancel.Visible = true;
					buttonHelp.Visible = true;

					buttonIgnore.Enabled = true;
					buttonCancel.Enabled = true;
					buttonHelp.Enabled = true;

					break;

				case DialogBoxUtility.DialogBoxStyle.IgnoreCancel:

					// Desable display of buttons that are not used
					buttonContinue.Enabled = false;
					buttonOk.Enabled = false;
					buttonHelp.Enabled = false;

					buttonContinue.Visible = false;
					buttonOk.Visible = false;
					buttonHelp.Visible = false;

					// Activates and displays the buttons used
					buttonIgnore.Left = (this.Width - (buttonIgnore.Width + buttonCancel.Width)) / 2;
					buttonCancel.Left = buttonIgnore.Right + spaceInterButtons;
					buttonCancel.Top = buttonIgnore.Top;


					buttonIgnore.Visible = true;
					buttonCancel.Visible = true;

					buttonIgnore.Enabled = true;
					buttonCancel.Enabled = true;


					break;

				// Every button except OK is shown.
				case DialogBoxUtility.DialogBoxStyle.ContinueIgnoreCancelHelp:

					// Desable display of buttons that are not used
					buttonOk.Enabled = false;

					buttonOk.Visible = false;

					// Activates and displays the buttons used
					buttonContinue.Left = (this.Width - (buttonContinue.Width + buttonIgnore.Width + buttonCancel.Width + buttonHelp.Width) + spaceInterButtons) / 2;
					buttonIgnore.Left = buttonContinue.Right + spaceInterButtons;
					buttonCancel.Left = buttonIgnore.Right + spaceInterButtons;
					buttonHelp.Left = buttonCancel.Right + spaceInterButtons;
					buttonCancel.Top = buttonIgnore.Top = buttonHelp.Top = buttonContinue.Top;


					buttonCancel.Visible = true;
					buttonContinue.Visible = true;
					buttonIgnore.Visible = true;
					buttonHelp.Visible = true;

					buttonCancel.Enabled = true;
					buttonContinue.Enabled = true;
					buttonIgnore.Enabled = true;
					buttonHelp.Enabled = true;

					break;

				case DialogBoxUtility.DialogBoxStyle.ContinueIgnoreCancel:

					// Desable display of buttons that are not used
					buttonOk.Enabled = false;
					buttonHelp.Enabled = false;
					buttonOk.Visible = false;
					buttonHelp.Visible = false;

					// Activates and displays the buttons used
					buttonContinue.Left = (this.Width - (buttonContinue.Width + buttonIgnore.Width + buttonCancel.Width)) / 2;
					buttonIgnore.Left = buttonContinue.Right + spaceInterButtons;
					buttonCancel.Left = buttonIgnore.Right + spaceInterButtons;
					buttonIgnore.Top = buttonContinue.Top = buttonCancel.Top;

					buttonContinue.Visible = true;
					buttonIgnore.Visible = true;
					buttonCancel.Visible = true;

					buttonContinue.Enabled = true;
					buttonIgnore.Enabled = true;
					buttonCancel.Enabled = true;

					break;
			}


        }

        /// <summary>
        /// Command bar display type: Ok, Continue/Ignore/Cancel,OKhHelp
        /// </summary>
		[Description("Predefined DialogResult Box")]
		public DialogBoxUtility.DialogBoxStyle DialogBoxStyle
		{
			get{ return this.dialogBoxStyle;}

			set
			{
				this.dialogBoxStyle = value;

                // Forces an immediate repaint, since the visible buttons are only set in OnPaint.
                Refresh();
			}
		}

		#endregion

		#region Handlers

		/// <summary>
		/// Command bar buttons handler. Catch the button code and concanates it with the sender result 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnClick(object sender, System.EventArgs e)
		{
			// Clicks from anything other than a Button raise no event.
			Button button = sender as Button;

            if (button != null )
			{
				// Cancel is the default for a button not matched below.
				DialogBoxUtility.DialogBoxResult senderResult = DialogBoxUtility.DialogBoxResult.Cancel;

				if (button == buttonOk)
				{
					senderResult = DialogBoxUtility.DialogBoxResult.OK;
				}
				if (button == buttonIgnore)

				{
					senderResult = DialogBoxUtility.DialogBoxResult.Ignore;
				}
				else if (button == buttonCancel)
				{
					senderResult = DialogBoxUtility.DialogBoxResult.Cancel;
				}
				else if (button == buttonContinue)
				{
					senderResult = DialogBoxUtility.DialogBoxResult.Continue;
				}
				else if (button == buttonHelp)
				{
					senderResult = DialogBoxUtility.DialogBoxResult.Help;
				}

                // invocation of the event if it is not null 
                if (ButtonClickedEvent != null)
				{
					// Passes the clicked button as sender, with the result as an int code.
					this.ButtonClickedEvent(sender, (int)(senderResult));
				}
			}


		}


        /// <summary>
        /// Catch for the command bar buttons and description control, when the user does type 'Enter'
        /// Concanates key result with the sender result 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // On teste si les touches enfoncees sont Enter
            if (e.KeyCode == System.Windows.Forms.Keys.Return || e.KeyCode == System.Windows.Forms.Keys.Return)
            {
                // Si button Buttonignore
                if (this.buttonIgnore.Visible == true)
                {
                    // Enter raises Ignore or OK, whichever is visible. No style handled in OnPaint
                    // shows both, so one event is raised. Nothing in this control subscribes
                    // OnKeyDown, and Invoke has no null check, so a handler must be attached
                    // before keys are routed here.
                    this.ButtonClickedEvent.Invoke(sender, (int)DialogBoxUtility.DialogBoxResult.Ignore);
                }
                // Si button Buttonok
                if (this.buttonOk.Visible == true)
                {
                    this.ButtonClickedEvent.Invoke(sender, (int)DialogBoxUtility.DialogBoxResult.OK);
                }
            }

            // On teste si les touches enfoncees sont  ESC
            if (e.KeyCode == System.Windows.Forms.Keys.Escape)
            {
                // Escape reports Cancel even in styles that hide the Cancel button.
                this.ButtonClickedEvent.Invoke(sender, (int)DialogBoxUtility.DialogBoxResult.Cancel);
            }

            // On teste si la touche Enfoncee est F1
            if (e.KeyCode == System.Windows.Forms.Keys.F1)
            {
                // F1 reports Help whatever the style.
                this.ButtonClickedEvent.Invoke(sender, (int)DialogBoxUtility.DialogBoxResult.Help);
            }
        }



		#endregion

		#region Code généré par le Concepteur de composants

        /// <summary> 
        /// Nettoyage des ressources utilisées.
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

		#region Component Designer generated code
        /// <summary> 
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas 
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CompatibilityCommandBar));
            this.buttonContinue = new System.Windows.Forms.Button();
            this.buttonIgnore = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // buttonContinue
            // 
            resources.ApplyResources(this.buttonContinue, "buttonContinue");
           
                this.buttonContinue.Name = "buttonContinue";
         

            this.buttonContinue.UseVisualStyleBackColor = false;
            this.buttonContinue.Click += new System.EventHandler(this.OnClick);
            // 
            // buttonIgnore
            // 
            resources.ApplyResources(this.buttonIgnore, "buttonIgnore");
           
                this.buttonIgnore.Name = "buttonIgnore";
         
            this.buttonIgnore.UseVisualStyleBackColor = false;
            this.buttonIgnore.Click += new System.EventHandler(this.OnClick);
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
           
                this.buttonOk.Name = "buttonOk";
           
            this.buttonOk.UseVisualStyleBackColor = false;
            this.buttonOk.Click += new System.EventHandler(this.OnClick);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
           
                this.buttonCancel.Name = "buttonCancel";
           
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.OnClick);
            // 
            // buttonHelp
            // 
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
           
                this.buttonHelp.Name = "buttonHelp";
           
            this.buttonHelp.UseVisualStyleBackColor = false;
            this.buttonHelp.Click += new System.EventHandler(this.OnClick);
            // 
            // CompatibilityCommandBar
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonIgnore);
            this.Controls.Add(this.buttonContinue);

            this.Name = "CompatibilityCommandBar";
            this.ResumeLayout(false);

        }
        #endregion
		#endregion

	}
}
