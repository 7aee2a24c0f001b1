/*
 * Generic event argument that carries a single value of any type to handlers.
 */
using System;

namespace Operate.Common
{
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
