namespace ParametersManager.Descriptors.Model
{
    using System.Collections.Generic;

    /// <summary>
    /// Where a loaded model came from and which data types it declared.
    /// </summary>
    public interface IModelDescriptor
    {
        string Id { get; }

        /// <summary>The model file's path, or "resource" for a model given as text.</summary>
        string Source { get; }

        IList<string> DataTypeIds { get; }
    }
}
