using System;
using System.Windows.Forms;

namespace CommonDtmPanels.Common
{
    /// <summary>
    /// A two-choice editor (No / Yes): Value is the text of the checked choice, and Validated is
    /// raised when the user checks one.
    /// </summary>
    public class RadioControl : UserControl
    {
        private readonly RadioButton noButton = new RadioButton { AutoSize = true };
        private readonly RadioButton yesButton = new RadioButton { AutoSize = true };

        public RadioControl()
        {
            var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };
            layout.Controls.Add(noButton);
            layout.Controls.Add(yesButton);
            Controls.Add(layout);
            noButton.Click += OnChoiceClicked;
            yesButton.Click += OnChoiceClicked;
        }

        public string NoText
        {
            get => noButton.Text;
            set => noButton.Text = value;
        }

        public string YesText
        {
            get => yesButton.Text;
            set => yesButton.Text = value;
        }

        /// <summary>The text of the checked choice, empty when none is; a value matching neither text clears both.</summary>
        public string Value
        {
            get => noButton.Checked ? noButton.Text : yesButton.Checked ? yesButton.Text : string.Empty;
            set
            {
                noButton.Checked = !string.IsNullOrEmpty(value) && value == noButton.Text;
                yesButton.Checked = !noButton.Checked && !string.IsNullOrEmpty(value) && value == yesButton.Text;
            }
        }

        private void OnChoiceClicked(object sender, EventArgs e)
        {
            OnValidated(e);
        }
    }
}
