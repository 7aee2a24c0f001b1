using System;
using System.Net;

namespace CommonWebApiLibrary.RequestHandlers
{
    /// <summary>
    /// Sends the request that a mapper prepared and reads the reply text into model objects.
    /// </summary>
    public interface IRequestHandler : IDisposable
    {
        HttpStatusCode ResponseStatus { get; }

        string SendRequestAsync();

        string ProcessResponse(string response);

        T ProcessJsonResponse<T>(string response);

        T ProcessXMLResponse<T>(string response);
    }
}
