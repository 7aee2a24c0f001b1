namespace ScopeCommon
{
    /// <summary>
    /// orientation of cursor.
    /// </summary>
    public enum CursorOrientation
    {
        /// <summary>
        /// Horizontal orientation of cursor.
        /// </summary>
        Horizontal,

        /// <summary>
        /// Vertical orientation of cursor.
        /// </summary>
        Vertical,

        /// <summary>
        /// The cursor will be customised one
        /// </summary>
        Custom
    }
}
