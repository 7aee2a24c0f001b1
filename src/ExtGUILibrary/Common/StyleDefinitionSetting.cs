namespace ExtGUILibrary.Common
{
    /// <summary>
    /// A style the grid settings define under an id; StyleApplicationSetting finds it by its
    /// StyleId attribute and applies it to a cell, a group bar or a node.
    /// </summary>
    public sealed class StyleDefinitionSetting
    {
    }
}
