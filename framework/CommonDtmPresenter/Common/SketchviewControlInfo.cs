namespace CommonDtmPresenter.Common
{
    /// <summary>A control of a sketch view: the drive parameter it shows, its value and whether it may be edited.</summary>
    public class SketchviewControlInfo
    {
        public string Id { get; set; }

        /// <summary>The code (mnemonic) of the parameter the control shows.</summary>
        public string ParameterCode { get; set; }

        /// <summary>The parameter's displayed value.</summary>
        public string Value { get; set; }

        /// <summary>False while the parameter is hidden.</summary>
        public bool ValueControlEnabled { get; set; }
    }
}
