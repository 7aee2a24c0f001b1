using System.Collections.Generic;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmInterfaces
{
    /// <summary>
    /// Maps the configuration's parameters to the interpreter's mnemonics and refreshes them.
    /// </summary>
    public interface IDtmParameterHandler : IHandler
    {
        Dictionary<string, IParameter> DicoParamByMnemo { get; }

        bool IsPreTreatmentCompleted { get; }

        List<string> GetMutableParameterIds();

        uint GetParameterNbDecimalValue(string sMnemo);

        void ResetAnyPersistedAttributes();

        void ResetReadOnlyPropertyOfParameters();

        void UpdateParameter(object sender, string sMnemo);

        void UpdateParameters(object sender, List<string> listParamsMnemoToUpdate);
    }
}
