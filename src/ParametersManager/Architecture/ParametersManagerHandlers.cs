namespace ParametersManager.Architecture
{
    using System.Collections.Generic;
    using ParametersManager.Valorizations.Model;

    /// <summary>Data types were added to, or removed from, a parameters manager.</summary>
    public delegate void SupportedTypesHandler(object sender, IList<string> dataTypesList);

    /// <summary>A model was loaded into a parameters manager.</summary>
    public delegate void ModelLoadedHandler(object sender, IModel model);

    /// <summary>A parameters manager is being released.</summary>
    public delegate void ParametersManagerReleasingHandler(object sender);
}
