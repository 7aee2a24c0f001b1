using System.ComponentModel;
using System.Windows.Forms;
using GUILibraryInterfaces.BaseClassContainer;

namespace GUILibraryInterfaces.DialogBox
{
    /// <summary>
    /// A panel shown in a dialog box: the first item of Result holds its answer, and
    /// CloseDialogBox closes the form that hosts it.
    /// </summary>
    public class PSDialogBoxGeneric : PanelContainer
    {
        protected const int WM_KEYDOWN = 0x100;
        protected const int WM_SYSKEYDOWN = 0x104;

        public PSDialogBoxGeneric()
        {
            Result = new object[] { DialogBoxResult.None };
        }

        /// <summary>The answer of the dialog box, an object array whose first item is the result.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object[] Result { get; set; }

        /// <summary>The title of the dialog box, which the form hosting it shows.</summary>
        [Browsable(false)]
        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>Whether the form hosting the dialog box shows its title bar (when it has a border).</summary>
        [Browsable(false)]
        [DefaultValue(true)]
        public bool ShowTitleBar { get; set; } = true;

        /// <summary>Checks the dialog's data before it is accepted.</summary>
        protected virtual bool ValidateDialog()
        {
            return ValidateChildren();
        }

        /// <summary>Closes the form hosting the dialog box.</summary>
        public void CloseDialogBox()
        {
            Form form = FindForm();
            if (form != null)
            {
                form.DialogResult = DialogResult.OK;
                form.Close();
            }
        }
    }
}
