using System;

namespace GUILibraryInterfaces.DataObjects.FlatGridModel
{
    /// <summary>The style of a grid's font.</summary>
    [Flags]
    public enum FontStyle
    {
        Regular = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        Strikeout = 8
    }
}
