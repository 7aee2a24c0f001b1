namespace CommonDtmShared.Common
{
    /// <summary>The ids of a parameter's attributes.</summary>
    public static class ParameterConstants
    {
        public const string Value = "Value";
    }
}
