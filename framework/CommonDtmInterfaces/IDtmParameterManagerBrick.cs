using System.Collections.Generic;
using CommonParameterTemplates;
using ParametersManager.Valorizations.Attributes;

namespace CommonDtmInterfaces
{
    /// <summary>
    /// The device parameters manager brick of a DTM, as its handlers see it.
    /// </summary>
    public interface IDtmParameterManagerBrick
    {
        bool ConfigurationLoadingInProgress { get; }

        bool ModelLoadingInProgress { get; }

        bool ProjectLoadingInProgress { get; }

        string GpDllPath { get; }

        List<string> GetMutableParameterIds();

        string GetParameterDisplayValue(DeviceParameter deviceParameter, long currentValue);

        long GetParameterValueFromModel(string sMnemo, IAttribute attribute);

        void UpdateParameterVisibilityState(bool parameterVisibilityState);
    }
}
