namespace CommonWebApiLibrary.RequestMappers
{
    /// <summary>
    /// Mapper of the access-token request; the caller gives its form-encoded body and content type.
    /// </summary>
    public class ApigeeTokenRequestMapper : PlainRequestMapper
    {
        public ApigeeTokenRequestMapper(string url) : base(url)
        {
        }
    }
}
