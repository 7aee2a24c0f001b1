using System.Drawing;
using System.Windows.Forms;

namespace DiagnosticPanel.Panels
{
    /// <summary>Raised when the user selects a notification: its id and its key in the panel.</summary>
    public delegate void NotificationSelectionChangedHandler(string id, int controlId);

    /// <summary>Raised when the mouse rests on the probable-cause picture of a notification.</summary>
    public delegate void ProbableCauseMouseHoveredHandler(PictureBox probableCausePictureBox, string id);

    /// <summary>
    /// One notification (an alarm, a fault...) shown in a notification panel; Key 0 marks the
    /// first one, which the panel highlights in red.
    /// </summary>
    public interface INotificationControl
    {
        string Id { get; }

        int Key { get; }

        bool Selected { get; set; }

        Color BorderColor { get; set; }

        Color HighLightColor { get; set; }

        event NotificationSelectionChangedHandler SelectionChanged;

        event ProbableCauseMouseHoveredHandler ProbableCauseMouseHovered;
    }
}
