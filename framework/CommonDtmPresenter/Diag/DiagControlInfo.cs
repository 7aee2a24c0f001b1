using System;

namespace CommonDtmPresenter.Diag
{
    /// <summary>One value of a diagnostics page: the parameter it shows and that parameter's displayed value.</summary>
    [Serializable]
    public class DiagControlInfo
    {
        public string ParameterName { get; set; }

        public string Value { get; set; }
    }
}
