using System;

namespace CommonDtmPanels.Common
{
    /// <summary>Event arguments carrying one value, given when the event is raised.</summary>
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
