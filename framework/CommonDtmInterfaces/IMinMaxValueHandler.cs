using CommonParameterTemplates;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmInterfaces
{
    /// <summary>
    /// Sets a parameter's minimum or maximum value from the interpreter.
    /// </summary>
    public interface IMinMaxValueHandler : IHandler
    {
        string GetDisplayValue(DeviceParameter deviceParameter);

        string GetRawValue(ICustomParameter parameter);

        long GetValue(string parameterId);

        void UpdateValue(DeviceParameter deviceParameter);
    }
}
