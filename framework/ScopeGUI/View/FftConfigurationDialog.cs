using System;
using System.Windows.Forms;
using GUILibraryInterfaces.DialogBox;
using ScopeCommon;

namespace ScopeGUI.View
{
    /// <summary>
    /// The FFT configuration dialog ("FftConfiguration"): it shows the FftSettings it is given (the
    /// samples the spectrum starts at and takes, and its display mode); OK answers
    /// { { "OK", the new settings }, OK }, Cancel { { "Cancel" }, Cancel }.
    /// </summary>
    public class FftConfigurationDialog : PSDialogBoxGeneric
    {
        private readonly NumericUpDown startingPoint = new NumericUpDown { Name = "startingPoint", Maximum = int.MaxValue, Top = 10, Left = 150 };
        private readonly NumericUpDown numberOfPoints = new NumericUpDown { Name = "numberOfPoints", Maximum = int.MaxValue, Top = 40, Left = 150 };
        private readonly ComboBox displayMode = new ComboBox { Name = "displayMode", DropDownStyle = ComboBoxStyle.DropDownList, Top = 70, Left = 150 };

        public FftConfigurationDialog()
        {
            Title = "FFT configuration";
            Width = 300;
            Height = 140;
            displayMode.Items.AddRange(new object[] { FftDisplayMode.Linear, FftDisplayMode.Logarithmic });
            Controls.Add(new Label { Text = "Starting point", Top = 12, Left = 10 });
            Controls.Add(new Label { Text = "Number of points", Top = 42, Left = 10 });
            Controls.Add(new Label { Text = "Display", Top = 72, Left = 10 });
            Controls.AddRange(new Control[] { startingPoint, numberOfPoints, displayMode });
            Button ok = new Button { Name = "buttonOk", Text = "OK", Top = 100, Left = 110 };
            ok.Click += (sender, e) => Close(new object[] { "OK", new FftSettings((int)startingPoint.Value, (int)numberOfPoints.Value, (FftDisplayMode)displayMode.SelectedItem) }, DialogBoxResult.OK);
            Button cancel = new Button { Name = "buttonCancel", Text = "Cancel", Top = 100, Left = 195 };
            cancel.Click += (sender, e) => Close(new object[] { "Cancel" }, DialogBoxResult.Cancel);
            Controls.Add(ok);
            Controls.Add(cancel);
        }

        public override void SetUserData(params object[] userData)
        {
            base.SetUserData(userData);
            FftSettings settings = new FftSettings(userData != null && userData.Length > 0 ? userData[0] as FftSettings : null);
            startingPoint.Value = Math.Max(0, settings.StartingPoint);
            numberOfPoints.Value = Math.Max(0, settings.NumberOfPoints);
            displayMode.SelectedItem = settings.FftDisplayMode;
        }

        private void Close(object[] answer, DialogBoxResult result)
        {
            Result = new object[] { answer, result };
            CloseDialogBox();
        }
    }
}
