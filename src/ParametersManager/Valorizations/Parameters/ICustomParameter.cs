namespace ParametersManager.Valorizations.Parameters
{
    using System;

    /// <summary>
    /// A parameter built from a template class, which adds attributes held in code and tells when
    /// one of them changes.
    /// </summary>
    public interface ICustomParameter : IParameter
    {
        event EventHandler<AttributeChangedEventArgs> AttributeChanged;
    }
}
