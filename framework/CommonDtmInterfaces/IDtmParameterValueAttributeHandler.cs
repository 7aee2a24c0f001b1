using ParametersManager.Valorizations.Parameters;

namespace CommonDtmInterfaces
{
    /// <summary>
    /// Refreshes the value attributes that derive from a parameter's value.
    /// </summary>
    public interface IDtmParameterValueAttributeHandler : IHandler
    {
        void UpdateValueAttributes(IParameter parameter);
    }
}
