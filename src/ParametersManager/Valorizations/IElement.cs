namespace ParametersManager.Valorizations
{
    /// <summary>
    /// A node of a loaded model: model, configuration, group, parameter, attribute or property.
    /// Its path names each level with its kind, e.g. "MDL#Environment|CFG#States|PRM#Mode|ATB#value".
    /// </summary>
    public interface IElement
    {
        string Id { get; }

        IElement Parent { get; }

        /// <summary>Path from the model down to this element, without the manager id.</summary>
        string Path { get; }

        /// <summary>Full id of the parameters manager that holds the model.</summary>
        string PMId { get; }

        /// <summary>Gets a direct child from its kind and id, e.g. "ATB#value"; null if unknown.</summary>
        IElement GetChild(string childKey);
    }
}
