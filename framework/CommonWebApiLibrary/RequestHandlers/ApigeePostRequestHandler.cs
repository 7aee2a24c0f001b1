using CommonWebApiLibrary.RequestMappers;

namespace CommonWebApiLibrary.RequestHandlers
{
    /// <summary>
    /// Handler of the access-token request: a POST of the mapped form body.
    /// </summary>
    public class ApigeePostRequestHandler : PostRequestHandler
    {
        public ApigeePostRequestHandler(IRequestMapper mapper) : base(mapper)
        {
        }
    }
}
