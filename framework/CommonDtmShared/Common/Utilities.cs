namespace CommonDtmShared.Common
{
    /// <summary>
    /// Texts the DTMs show when a library or program shipped beside them fails its checksum.
    /// </summary>
    public static class Utilities
    {
        public static string Checksum_Validation_Warning_Message =>
            "A file shipped with the DTM failed its integrity check and was not loaded. Reinstall the DTM.";

        public static string Warning_Title => "Warning";
    }
}
