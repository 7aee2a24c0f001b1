namespace ScopeCommon
{
    /// <summary>
    /// Cursor Type.
    /// </summary>
    public enum CursorType
    {
        /// <summary>
        /// No performance cursor
        /// </summary>
        None,

        /// <summary>
        /// MultiMeter single cursor
        /// </summary>
        Single,

        /// <summary>
        /// Vertical type cursor
        /// </summary>
        Vertical,

        /// <summary>
        /// Horizontal type cursor
        /// </summary>
        Horizontal
    }
}
