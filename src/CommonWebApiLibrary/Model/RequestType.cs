/*
 * Exposes three media-type strings, for XML, JSON and plain text, through read-only static
 * properties; each getter returns its private constant, so callers cannot change the values.
 */
namespace CommonWebApiLibrary.Model
{
    public static class RequestType
    {
        const string applicationXML = "application/xml";
        const string applicationJson = "application/json";
        const string applicationJavascript = "application/javascript";
        const string textXML = "text/xml";
        const string textPlain = "text/plain";
        const string textHtml = "text/html";

        public static string ApplicationXml { get { return applicationXML; } }
        public static string ApplicationJson { get { return applicationJson; } }
        public static string TextPlain { get { return textPlain; } }
    }
}
