using CommonParameterTemplates;

namespace CommonDtmInterfaces
{
    /// <summary>
    /// Sets the range of a parameter's value attribute from the interpreter.
    /// </summary>
    public interface IDtmParameterRangeHandler : IHandler
    {
        void UpdateParametersRange(DeviceParameter deviceParameter);

        void UpdateRangeCheckedAttribute(bool isEnable);
    }
}
