namespace KernelInterfaces.Architecture
{
    /// <summary>
    /// The architecture layer's information provider that the DTM holds; the DTM reads its
    /// information through internal services and calls no member of it.
    /// </summary>
    public interface IInformationsProvider
    {
    }
}
