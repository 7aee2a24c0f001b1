namespace ArchitectureLayer.Languages
{
    /// <summary>
    /// The element that knows the language the DTM shows; the help manager and the help services
    /// ask the registered one for its id.
    /// </summary>
    public interface ILanguagesManager
    {
        /// <summary>Windows language id of the current language, e.g. "1033".</summary>
        string GetCurrentLanguageId();
    }
}
