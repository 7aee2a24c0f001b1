namespace ScopeCommon
{
    /// <summary>
    /// The Fft Display modes.
    /// </summary>
    public enum FftDisplayMode
    {
        /// <summary>
        /// The Fft display in linear mode.
        /// </summary>
        Linear,

        /// <summary>
        /// The Fft display in Logarithmic mode.
        /// </summary>
        Logarithmic
    }
}
