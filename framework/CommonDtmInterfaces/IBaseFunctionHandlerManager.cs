namespace CommonDtmInterfaces
{
    /// <summary>
    /// Owns the handlers that enable, disable, show or hide the DTM's functions.
    /// </summary>
    public interface IBaseFunctionHandlerManager : IBaseHandler
    {
    }
}
