using System.Drawing;
using System.Windows.Forms;
using GUILibraryInterfaces.DialogBox;

namespace CommonDtmPanels.SaveRestoreConfig
{
    /// <summary>
    /// The message box of the configuration functions ("ConfigurationConfirmationBox"), opened with
    /// its title, its text, its kind ("info" or "alert") and its buttons ("ok": OK alone).
    /// </summary>
    public class ConfigurationConfirmationBox : PSDialogBoxStandard
    {
        private readonly Label message = new Label { Name = "message", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
        private readonly PictureBox icon = new PictureBox { Name = "icon", Dock = DockStyle.Left, Width = 48, SizeMode = PictureBoxSizeMode.CenterImage };

        public ConfigurationConfirmationBox()
        {
            Size = new Size(400, 130);
            Controls.Add(message);
            Controls.Add(icon);
            message.BringToFront();
        }

        public override void SetUserData(params object[] userData)
        {
            base.SetUserData(userData);
            string[] texts = new string[4];
            for (int i = 0; userData != null && i < userData.Length && i < texts.Length; i++)
                texts[i] = userData[i] as string;
            Title = texts[0];
            message.Text = texts[1];
            icon.Image = (texts[2] == "alert" ? SystemIcons.Warning : SystemIcons.Information).ToBitmap();
            DialogBoxStyle = texts[3] == "ok" ? DialogBoxStyle.Ok : DialogBoxStyle.OkCancel;
        }
    }
}
