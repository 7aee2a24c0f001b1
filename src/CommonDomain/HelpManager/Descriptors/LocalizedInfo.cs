/*
 * Plain holder for one LocalizedInfo element of the help menu. InitializeHelpMenu copies the four
 * attributes in as they are read, while the dictionary key uses the lower-cased language code.
 * Path stays relative until HelpManagerBrick.TreatFilePath resolves it, and MimeType decides
 * whether GetHelpData validates the file.
 */
namespace CommonDomain.HelpManager.Descriptors
{
    public class LocalizedInfo : ILocalizedInfo
    {
        public LocalizedInfo()
        {
        }

        public string LanguageCode
        {
            get
            {
                return languageCode;
            }
            set
            {
                languageCode = value;
            }
        }


        public string DisplayName
        {
            get
            {
                return displayName;
            }
            set
            {
                displayName = value;
            }
        }

        public string MimeType
        {
            get
            {
                return mimeType;
            }
            set
            {
                mimeType = value;
            }
        }

        public string Path
        {
            get
            {
                return path;
            }
            set
            {
                path = value;
            }
        }
        private string languageCode;
        private string displayName;
        private string mimeType;
        private string path;
    }
}
