namespace ParametersManager.Valorizations.Attributes.Ranges
{
    using System.Collections.Generic;

    /// <summary>
    /// A list of single values, in the order they were added.
    /// </summary>
    public interface ISetRange
    {
        List<object> Values { get; }

        int Count { get; }
    }
}
