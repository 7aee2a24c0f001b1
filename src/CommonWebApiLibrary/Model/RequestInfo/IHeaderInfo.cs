namespace CommonWebApiLibrary.Model.RequestInfo
{
    /// <summary>
    /// The headers of a web API request; each implementation's property names give the headers
    /// that a request mapper sends.
    /// </summary>
    public interface IHeaderInfo
    {
    }
}
