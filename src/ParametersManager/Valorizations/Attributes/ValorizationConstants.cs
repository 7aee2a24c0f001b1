namespace ParametersManager.Valorizations.Attributes
{
    /// <summary>
    /// Ids of the attributes and properties that a device parameter carries beside its value.
    /// </summary>
    public static class ValorizationConstants
    {
        public const string ValueAttributeName = "Value";
        public const string OemConf0ValueAttributeName = "OemConf0Value";
        public const string ModifiedCVAttributeName = "ModifiedCV";
        public const string ModifiedFSAttributeName = "ModifiedFS";
        public const string ModifiedExAttributeName = "ModifiedEx";
    }
}
