using System.Net;

namespace CommonWebApiLibrary.Helper
{
    /// <summary>
    /// A helper for one kind of web API call; each reads the fault reply of its own service.
    /// </summary>
    public interface IWebApiHelper
    {
        string ProcessFaultResponse(WebResponse response);
    }
}
