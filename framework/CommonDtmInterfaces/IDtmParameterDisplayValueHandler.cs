using CommonParameterTemplates;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmInterfaces
{
    /// <summary>
    /// Turns the parameters' values into displayed text and back.
    /// </summary>
    public interface IDtmParameterDisplayValueHandler : IHandler
    {
        string GetCurrentValue(DeviceParameter deviceParameter);

        string GetFactoryValue(DeviceParameter deviceParameter);

        string GetPercentageModeValueOfAttribute(ICustomParameter customParameter, string attributeId);

        string GetValue(DeviceParameter deviceParameter, long curValue);

        string TransformDisplayedValueToRealValue(IAttribute relatedAttribute, string displayedValue);

        string TransformDisplayedValueToRealValue(ICustomParameter deviceParameter, string attributeId, string displayedValue);

        string TransformRealValueToDisplayValue(IAttribute relatedAttribute, string realValue);

        void UpdateFactoryValue(DeviceParameter deviceParameter);

        void UpdateValue(DeviceParameter deviceParameter);
    }
}
