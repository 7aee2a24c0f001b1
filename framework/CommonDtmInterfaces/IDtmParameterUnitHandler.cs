using CommonParameterTemplates;

namespace CommonDtmInterfaces
{
    /// <summary>
    /// Sets the unit of a parameter from the interpreter.
    /// </summary>
    public interface IDtmParameterUnitHandler : IHandler
    {
        void UpdateParameterUnit(DeviceParameter deviceParameter);
    }
}
