namespace AtsBasicDtmModel.Architecture
{
    /// <summary>
    /// The ids of the AtsBasic kernel's dialog panels that the services show (the kernel's panel list).
    /// </summary>
    public static class FunctionNames
    {
        public const string InconsistentTopology = "InconsistentTopology";
    }
}
