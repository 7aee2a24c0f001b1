namespace ScopeCommon
{
    using System;

    /// <summary>
    /// Holds the state of widgets
    /// </summary>
    [Serializable]
    public struct WidgetState
    {
        /// <summary>
        /// The widget type.
        /// </summary>
        public readonly WidgetType Type;

        /// <summary>
        /// The visibility of widget.
        /// </summary>
        public readonly bool Visible;

        /// <summary>
        /// Initializes a new instance of the <see cref="WidgetState"/> struct.
        /// </summary>
        /// <param name="type">
        /// Widget type
        /// </param>
        /// <param name="visible">
        /// Visibiity
        /// </param>
        public WidgetState(WidgetType type, bool visible)
        {
            // The fields are readonly; a change of visibility needs a new WidgetState.
            this.Type = type;
            this.Visible = visible;
        }
    }
}
