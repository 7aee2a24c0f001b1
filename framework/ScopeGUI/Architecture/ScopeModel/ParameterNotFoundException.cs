using System;

namespace ScopeGUI.Architecture.ScopeModel
{
    /// <summary>A parameter a scope file names that the device model doesn't hold.</summary>
    public class ParameterNotFoundException : Exception
    {
        public ParameterNotFoundException(string parameterPath)
            : base(parameterPath)
        {
        }
    }
}
