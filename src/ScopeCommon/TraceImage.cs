namespace ScopeCommon
{
    using System;
    using System.Drawing.Imaging;

    /// <summary>
    /// Holds the image properties of a trace
    /// </summary>
    [Serializable]
    public struct TraceImage
    {
        /// <summary>
        /// The file path and name of the trace
        /// </summary>
        public readonly string FilePath;

        /// <summary>
        /// The format (jpeg, bmp, ect) of the trace
        /// </summary>
        public readonly ImageFormat ImageFormat;

        /// <summary>
        /// Initializes a new instance of the <see cref="TraceImage"/> struct.
        /// </summary>
        /// <param name="filePath">
        /// The file path.
        /// </param>
        /// <param name="format">
        /// The format.
        /// </param>
        public TraceImage(string filePath, ImageFormat format)
        {
            // The path and format are kept as given; nothing here checks that the path's extension
            // matches the format.
            this.FilePath = filePath;
            this.ImageFormat = format;
        }
    }
}
