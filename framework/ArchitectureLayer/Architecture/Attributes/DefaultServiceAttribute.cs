using System;

namespace ArchitectureLayer.Architecture.Attributes
{
    /// <summary>
    /// Marks a service class as registered by default: a brick whose modules configuration names
    /// the service's namespace gets every class of it marked enabled, or whose base is. A class
    /// marked false (or not marked) is registered only when the configuration names it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class DefaultServiceAttribute : Attribute
    {
        public DefaultServiceAttribute(bool enabled)
        {
            Enabled = enabled;
        }

        public bool Enabled { get; private set; }
    }
}
