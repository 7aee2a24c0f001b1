/*
 * Exposes a single settable string property named RequestContnet.
 */
namespace CommonWebApiLibrary.Model.RequestInfo
{
    public interface IRequestContentInfo
    {
        string RequestContnet { get; set; }
    }
}
