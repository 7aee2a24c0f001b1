namespace ScopeCommon
{
    using System;

    /// <summary>
    /// Generic EventArgs class
    /// </summary>
    /// <typeparam name="T">being used any value type for eventargs
    /// </typeparam>
    public class EventArgs<T> : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EventArgs&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="value">
        /// value to set
        /// </param>
        public EventArgs(T value)
        {
            // The value is fixed at construction; the setter is private so handlers cannot replace
            // it.
            Value = value;
        }

        /// <summary>
        /// Gets Value
        /// </summary>
        public T Value { get; private set; }
    }
}
