using System.Collections.Generic;
using CommonParameterTemplates;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmInterfaces
{
    /// <summary>
    /// Keeps the parameters' value attributes and the interpreter's values in step.
    /// </summary>
    public interface IDtmParameterValueHandler : IHandler
    {
        Dictionary<IAttribute, string> DicoParamMnemoByAttribute { get; }

        long GetCurrentValue(string parameterId);

        string GetEditModeValueOfAttribute(ICustomParameter deviceParameter, string attributeId);

        long GetFactoryValue(string parameterId);

        string GetRawValueOfAttribute(ICustomParameter deviceParameter, string attributeId);

        long GetValueFromModel(string sMnemo, IAttribute attribute);

        bool InitializeParameterValues(DeviceParameter deviceParameter, long currentValue);

        void UpdateModelValue(DeviceParameter deviceParameter);

        void UpdateValueToGp(IParameter parameter);
    }
}
