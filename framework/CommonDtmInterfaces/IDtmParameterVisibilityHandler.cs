using System.Collections.Generic;
using CommonParameterTemplates;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmInterfaces
{
    /// <summary>
    /// Shows or hides the parameters as the interpreter says.
    /// </summary>
    public interface IDtmParameterVisibilityHandler : IHandler
    {
        Dictionary<string, IParameter> ParameterByParamHmiId { get; }

        bool HasPendingVisibilityChanges { get; }

        void InitializeParameterForVisibilityMgmt(DeviceParameter deviceParameter);

        void UpdateParametersVisibility(object sender, List<string> listParamsHmiIdToUpdate);

        void UpdateParameterVisibilityState(bool parameterVisibilityState);

        void PrepareVisibilityChanges(bool showAllParameters);

        void ApplyPendingVisibilityChanges();
    }
}
