namespace ScopeCommon
{
    /// <summary>
    /// Label unit type to be used by clients. Currently only duration is supported.
    /// </summary>
    public enum AxisLabelType
    {
        /// <summary>
        /// None label type
        /// </summary>
        None,

        /// <summary>
        /// Milli second
        /// </summary>
        MiliSecond,

        /// <summary>
        /// second
        /// </summary>
        Second,

        /// <summary>
        /// minute
        /// </summary>
        Minute,

        /// <summary>
        /// hour
        /// </summary>
        Hour
    }
}
