namespace ScopeCommon
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    /// <summary>
    /// Holds the Scope custom cursor information
    /// </summary>
    [Serializable]
    public class ScopeCustomCursorInfo
    {
        /// <summary>
        /// Gets or sets the cursor name
        /// </summary>
        public string CursorName { get; set; }
       
        /// <summary>
        /// Gets or sets the cursor orientation.
        /// </summary>
        public CursorOrientation CursorOrientation { get; set; }
                
        /// <summary>
        /// Gets or sets the cursor color.
        /// </summary>
        public Color CursorColor { get; set; }

        /// <summary>
        /// Gets or sets the cursor data.
        /// </summary>
        public Dictionary<double, double> CursorData { get; set; }
    }
}
