/*
 * Shows a WinForms confirmation box, based on PSDialogBoxGeneric, with an info icon, two text
 * labels and a CompatibilityCommandBar, and records the user's choice in slot 0 of the Result
 * array. BuildLayout seeds that slot with Cancel. SetUserData supplies the two texts and the
 * button style. The bar's ButtonClickedEvent drives OnButtonClicked, which stores the chosen code
 * and closes the box.
 */
using System.Windows.Forms;
using GUILibraryInterfaces.DialogBox;

namespace ATS48PlusServicesCommon
{
    /// <summary>
    /// Warning dialog.
    /// </summary>
    public class CompatConfirmDialogBox : PSDialogBoxGeneric

    {

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;


        /// <summary>
        /// Command bar
        /// </summary>
        protected CompatibilityCommandBar commandBar;

        private Label question;
        private Label confirmationLabel;
        private PictureBox resultPictureBox;

        /// <summary>
        /// Constructor - prepares the component
        /// </summary>
        public CompatConfirmDialogBox()
        {
            // The command bar is created inside InitializeComponent, so its event can only be
            // wired after that call; before it the field is still null.
            InitializeComponent();

            commandBar.ButtonClickedEvent += new CompatibilityCommandBar.CommandBarActionHandler(OnButtonClicked);

        }

        #region DialogBox

        public override void BuildLayout(string context)
        {
            // The base call runs first and Cancel is written afterwards, so slot 0 reads Cancel
            // until a button overwrites it.
            base.BuildLayout(context);
            ((object[])Result)[0] = DialogBoxUtility.DialogBoxResult.Cancel;
        }

        public override void SetUserData(params object[] userData)
        {
            base.SetUserData(userData);
            // userData must hold at least two items, because index 1 is read and cast without
            // checks: the first is expected to be a list of strings and the second a
            // DialogBoxStyle.
            var detail = userData[0] as System.Collections.Generic.IList<string>;
            DialogBoxStyle = (DialogBoxUtility.DialogBoxStyle)userData[1];

            // Only a list of exactly two strings is applied, the first to the confirmation label
            // and the second to the question; a list of any other length, or another type, keeps
            // the designer texts.
            if (detail != null && detail.Count == 2)
            {
                this.confirmationLabel.Text = detail[0];
                this.question.Text = detail[1];
            }
        }

        #endregion

        #region Propertie

        /// <summary>Predefined dialog box display type
        /// </summary>

        [System.ComponentModel.Description("Predefined DialogResult Box")]
        public DialogBoxUtility.DialogBoxStyle DialogBoxStyle
        {
            get { return this.commandBar.DialogBoxStyle; }
            set
            {
                // Setting the bar's style calls its Refresh, which repaints it and shows, places
                // and enables the matching buttons; the null check covers a set made before the
                // bar exists.
                if (this.commandBar != null)
                    this.commandBar.DialogBoxStyle = value;
            }
        }

        #endregion

        /// <summary>
        /// Handler when a command in the command bar is chosen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="result"></param>
        protected void OnButtonClicked(object sender, int result)
        {
            ((object[])Result)[0] = result;

            // The raw code is stored first, and known codes are then rewritten as the enum value,
            // so an unknown code stays in slot 0 as a plain int; an Ignore click ends with
            // Result[0] = DialogBoxResult.Ignore.
            switch (result)
            {
                case (int)(DialogBoxUtility.DialogBoxResult.OK):
                    ValidateDialog(DialogBoxUtility.DialogBoxResult.OK);
                    break;
                case (int)(DialogBoxUtility.DialogBoxResult.Ignore):
                    this.ValidateDialog(DialogBoxUtility.DialogBoxResult.Ignore);
                    break;
                case (int)(DialogBoxUtility.DialogBoxResult.Continue):
                    this.ValidateDialog(DialogBoxUtility.DialogBoxResult.Continue);
                    break;
                case (int)(DialogBoxUtility.DialogBoxResult.Cancel):
                    CancelDialog();
                    break;
                case (int)(DialogBoxUtility.DialogBoxResult.Help):
                    HelpDialog();
                    break;
            }

            // Every code closes the box, Help included.
            CloseDialogBox();
        }

        /// <summary>
        /// OK / Continue / Ignore button is activted
        /// </summary>
        protected void ValidateDialog(DialogBoxUtility.DialogBoxResult result)
        {
            ((object[])this.Result)[0] = result;


        }

        /// <summary>
        /// Cancel button is activated
        /// </summary>
        protected void CancelDialog()
        {
            ((object[])this.Result)[0] = DialogBoxUtility.DialogBoxResult.Cancel;

        }

        /// <summary>
        /// Button Help is activated
        /// </summary>
        protected void HelpDialog()
        {
            ((object[])this.Result)[0] = DialogBoxUtility.DialogBoxResult.Help;
        }



        /// <summary>
        /// Clear the ressources used.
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

        #region Code généré par le Concepteur de composants

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CompatConfirmDialogBox));
            this.question = new System.Windows.Forms.Label();
            this.confirmationLabel = new System.Windows.Forms.Label();
            this.resultPictureBox = new System.Windows.Forms.PictureBox();
            this.commandBar = new ATS48PlusServicesCommon.CompatibilityCommandBar();
            ((System.ComponentModel.ISupportInitialize)(this.resultPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // question
            // 
            resources.ApplyResources(this.question, "question");
            this.question.Name = "question";
            // 
            // confirmationLabel
            // 
            resources.ApplyResources(this.confirmationLabel, "confirmationLabel");
            this.confirmationLabel.Name = "confirmationLabel";
            // 
            // resultPictureBox
            // 
            this.resultPictureBox.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.resultPictureBox, "resultPictureBox");
            this.resultPictureBox.Image = global::ATS48PlusServicesCommon.Properties.Resource.info;
            this.resultPictureBox.Name = "resultPictureBox";
            this.resultPictureBox.TabStop = false;
            // 
            // commandBar
            // 
            this.commandBar.BackColor = System.Drawing.Color.White;
            this.commandBar.DialogBoxStyle = DialogBoxUtility.DialogBoxStyle.OK;
            resources.ApplyResources(this.commandBar, "commandBar");
            this.commandBar.Name = "commandBar";
            // 
            // CompatConfirmDialogBox
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.resultPictureBox);
            this.Controls.Add(this.confirmationLabel);
            this.Controls.Add(this.question);
            this.Controls.Add(this.commandBar);
            this.Name = "CompatConfirmDialogBox";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            this.Title = "Incompatible Firmware";
            ((System.ComponentModel.ISupportInitialize)(this.resultPictureBox)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
