namespace LanratraSketchViewCommon
{
    /// <summary>The kind of a sketch view user control; the maintenance report control keeps one but reads no value of it.</summary>
    public enum SketchviewUserControlType
    {
    }
}
