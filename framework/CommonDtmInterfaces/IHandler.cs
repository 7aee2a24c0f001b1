namespace CommonDtmInterfaces
{
    /// <summary>
    /// A DTM handler: started once its parameter model is loaded, released with its brick.
    /// </summary>
    public interface IHandler
    {
        void InitializeHandler();

        void ReleaseHandler();
    }
}
