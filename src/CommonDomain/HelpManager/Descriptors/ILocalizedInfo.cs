/*
 * Contract of one localized help file entry from the menu: language code, display name, MIME type
 * and relative path.
 */
namespace CommonDomain.HelpManager.Descriptors
{
    public interface ILocalizedInfo
    {
        string LanguageCode
        {
            get;
            set;
        }

        string DisplayName
        {
            get;
            set;
        }

        string MimeType
        {
            get;
            set;
        }
        string Path
        {
            get;
            set;
        }
    }
}
