using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GUILibraryInterfaces.Common.PropertyModel;
using RENLAVO.FM.Architecture;

namespace GUIDeviceLibrary.SafetyPopup
{
    /// <summary>
    /// The body of a safety popup: a header in the colour of the safety level with its signal word
    /// and the title, the statements of hazard, avoidance, consequence and user action, and the
    /// OK and Cancel buttons (DialogResult OK and Cancel) that the hosting dialog box listens to.
    /// </summary>
    public class SafetyPopupControl : UserControl
    {
        public Button buttonOk;
        public Button buttonCancel;
        private readonly Label lblSignalWord;
        private readonly Label lblTitle;
        private readonly Label lblHazard;
        private readonly Label lblAvoidance;
        private readonly Label lblConsequence;
        private readonly Label lblUserAction;
        private readonly TableLayoutPanel layout;
        private readonly FlowLayoutPanel buttons;

        public SafetyPopupControl()
        {
            PSBackColor = new PropertyLink();
            PSVisible = new PropertyLink();
            PSWidgetIdentifer = new PropertyLink();

            lblSignalWord = NewLabel(new Font(Font, FontStyle.Bold));
            lblTitle = NewLabel(new Font(Font, FontStyle.Bold));
            lblHazard = NewLabel(new Font(Font, FontStyle.Bold));
            lblAvoidance = NewLabel(Font);
            lblConsequence = NewLabel(Font);
            lblUserAction = NewLabel(Font);
            buttonOk = new Button { Name = "buttonOk", Text = "OK", DialogResult = DialogResult.OK, AutoSize = true };
            buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, AutoSize = true };
            buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.Add(buttonCancel);
            buttons.Controls.Add(buttonOk);

            layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1 };
            foreach (Control control in new Control[] { lblSignalWord, lblTitle, lblHazard, lblAvoidance, lblConsequence, lblUserAction, buttons })
            {
                layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                layout.Controls.Add(control);
            }
            Controls.Add(layout);
            InitializeSafetyPopup(SafetyParams.eSafetyType.Danger, string.Empty, SafetyParams.ePopupButtonType.Ok_Cancel);
        }

        private static Label NewLabel(Font font)
        {
            return new Label { AutoSize = true, Font = font, Padding = new Padding(6), MaximumSize = new Size(700, 0) };
        }

        #region Designer settings

        [DefaultValue(false)]
        public bool AllowModification { get; set; }

        public bool CanBeClosed { get; set; }

        public bool DisplayWarningBeforeClosing { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object PanelContainerOwner { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Type PropertyObjectType { get; set; }

        public PropertyLink PSBackColor { get; }

        public PropertyLink PSVisible { get; }

        public PropertyLink PSWidgetIdentifer { get; }

        #endregion

        public SafetyParams.ePopupButtonType ButtonType { get; private set; }

        public SafetyParams.eSafetyType SafetyType { get; private set; }

        public string SafetyTitle => lblTitle.Text;

        public string StatementOfHazard
        {
            get { return lblHazard.Text; }
            set { lblHazard.Text = value; }
        }

        public string StatementOfAvoidance
        {
            get { return lblAvoidance.Text; }
            set { lblAvoidance.Text = value; }
        }

        public string StatementOfConsequence
        {
            get { return lblConsequence.Text; }
            set { lblConsequence.Text = value; }
        }

        public string StatementOfUserAction
        {
            get { return lblUserAction.Text; }
            set { lblUserAction.Text = value; }
        }

        /// <summary>Shows the signal word and colour of the level, the title, and the buttons of the button type.</summary>
        public void InitializeSafetyPopup(SafetyParams.eSafetyType type, string title, SafetyParams.ePopupButtonType buttonType)
        {
            SafetyType = type;
            ButtonType = buttonType;
            lblTitle.Text = title;
            switch (type)
            {
                case SafetyParams.eSafetyType.Danger:
                    ShowSignalWord("DANGER", Color.Red, Color.White);
                    break;
                case SafetyParams.eSafetyType.Warning:
                    ShowSignalWord("WARNING", Color.Orange, Color.Black);
                    break;
                case SafetyParams.eSafetyType.Caution:
                    ShowSignalWord("CAUTION", Color.Yellow, Color.Black);
                    break;
                case SafetyParams.eSafetyType.CautionWithoutExclam:
                    ShowSignalWord("CAUTION", Color.Yellow, Color.Black);
                    break;
                default:
                    ShowSignalWord("NOTICE", Color.RoyalBlue, Color.White);
                    break;
            }

            buttonOk.Visible = buttonType != SafetyParams.ePopupButtonType.AltF_Cancel;
            buttonCancel.Visible = buttonType != SafetyParams.ePopupButtonType.Ok && buttonType != SafetyParams.ePopupButtonType.Ok_CB;
            switch (buttonType)
            {
                case SafetyParams.ePopupButtonType.Continue_Cancel:
                    buttonOk.Text = "Continue";
                    break;
                case SafetyParams.ePopupButtonType.Confirm_Cancel:
                    buttonOk.Text = "Confirm";
                    break;
                case SafetyParams.ePopupButtonType.Accept_Cancel:
                    buttonOk.Text = "Accept";
                    break;
                default:
                    buttonOk.Text = "OK";
                    break;
            }
        }

        /// <summary>Shows the level and title of a category of the device's safety messages.</summary>
        public void InitializeSafetyPopup(SafetyMessages.SafetyCategory category, SafetyParams.ePopupButtonType buttonType)
        {
            InitializeSafetyPopup(category.Type, category.Title, buttonType);
        }

        private void ShowSignalWord(string signalWord, Color backColor, Color foreColor)
        {
            lblSignalWord.Text = signalWord;
            lblSignalWord.BackColor = backColor;
            lblSignalWord.ForeColor = foreColor;
        }
    }
}
