/*
 * Holds a response status that only the class itself can set.
 */
namespace CommonWebApiLibrary.Helper
{
    public class UserAuthenticationHelper
    {
        public string ResponseStatus { get; private set; }
    }
}
