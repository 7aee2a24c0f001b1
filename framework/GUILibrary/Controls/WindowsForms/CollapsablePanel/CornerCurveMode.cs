using System;

namespace GUILibrary.Controls.WindowsForms.CollapsablePanel
{
    /// <summary>The corners of a CustomPanel that are rounded.</summary>
    [Flags]
    public enum CornerCurveMode
    {
        None = 0,
        TopLeft = 1,
        TopRight = 2,
        BottomLeft = 4,
        BottomRight = 8,
        ALL = TopLeft | TopRight | BottomLeft | BottomRight,
        PanelAll = ALL
    }
}
