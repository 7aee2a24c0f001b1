using System;

namespace ArchitectureLayer.Architecture.Attributes
{
    /// <summary>
    /// Marks a brick field holding an information object the brick publishes: after Loading the
    /// kernel registers its value in the elements provider under its full id (for an Information)
    /// or under the brick's full id, a '#' and the field's name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class ProvidedInformationAttribute : Attribute
    {
    }
}
