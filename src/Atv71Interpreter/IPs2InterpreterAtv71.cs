/*
 * Declares the contract for a component that is set up from a file path, a DLL path and a table of
 * ushort values keyed by mnemonic, then queried and updated per parameter by mnemonic string.
 */
using System;
using System.Collections.Generic;

namespace Atv71Interpreter
{
    public interface IPs2InterpreterAtv71
    {
        #region methods

        /// <summary>
        /// Initial values arrive as ushort, while current values are set and read as int.
        /// </summary>
        bool InitializePam(string ps2PamFilePath, string ps2PamDllPath, Dictionary<string, ushort> valueByMnemo);
        bool EnableConsistency();
        bool DisableConsistency();
        string GetParameterUnitId(string sMnemo);
        bool SetParameterCurrentValue(string sMnemo, int value);
        Dictionary<int, string> GetParameterPossibleValues(string sMnemo);
        void UpdateParametersProperties();
        string TransformRealValueToDisplayedValue(String sMnemo, int iRealValue);
        /// <summary>
        /// Unlike the overload above, this reports the unit id through an out argument and signals
        /// the outcome in its return value.
        /// </summary>
        Boolean GetParameterUnitId(string sMnemo, out string unitId);
        Boolean IsParameterExists(string sMnemo);
        void FinalizePam();
        uint GetParameterNumberOfDecimal(string sMnemo);
        Int32 GetNumericalParameterDefaultValue(string sMnemo);
        Int32 GetParameterCurrentValue(string sMnemo);
        #endregion
    }
}
