/*
 * Groups three string constants that name ways to locate or copy help content; callers pass or
 * compare these exact strings.
 */
namespace ATS48PlusDtmModel.InformationTopologyConstants {
    public static class InformationTopologyConstants {
        #region InformationTopologyConstants

        public const string LocateHelpDocument = "LOCATE_HELP_DOCUMENT";
        public const string LocateHelpInSeWebsite = "LOCATE_HELP_IN_SE_WEBSITE";
        public const string CopyToDtmHelpLocation = "COPY_TO_DTM_HELP_LOCATION";
        #endregion InformationTopologyConstants

    }
}
