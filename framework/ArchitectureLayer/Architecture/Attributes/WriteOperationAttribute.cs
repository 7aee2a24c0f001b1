using System;

namespace ArchitectureLayer.Architecture.Attributes
{
    /// <summary>
    /// Marks a communication request that writes to the device (settings, users, commands), as
    /// opposed to one that only reads.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class WriteOperationAttribute : Attribute
    {
    }
}
