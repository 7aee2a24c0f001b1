using System;

namespace ScopeGUI.Architecture.ScopeModel
{
    /// <summary>A scope configuration or trace file that this scope can't read.</summary>
    public class InvalidScopeConfigFileException : Exception
    {
    }
}
