namespace CommonDtmControls.CustomControls
{
    /// <summary>
    /// Drawing direction for the Gradient Mode.
    /// </summary>
    public enum LinearGradientMode
    {
        /// <summary>
        /// Horizontal Draw.
        /// </summary>
        Horizontal,

        /// <summary>
        /// Vertical Draw.
        /// </summary>
        Vertical,

        /// <summary>
        /// Forward Diagonal.
        /// </summary>
        ForwardDiagonal,

        /// <summary>
        /// Backward Diagonal.
        /// </summary>
        BackwardDiagonal,

        /// <summary>
        /// No Draw.
        /// </summary>
        None
    }
}
