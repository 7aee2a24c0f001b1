namespace ArchitectureLayer.Services
{
    /// <summary>
    /// Answer of a service authorization check: the service may run, is refused, or the user
    /// cancelled it. The parts use the names of their own versions, each an alias of one answer.
    /// </summary>
    public enum ServiceResult
    {
        ServiceAccepted,
        ServiceRejected,
        ServiceCancelled,

        AUTHORIZED = ServiceAccepted,
        AuthorizeService = ServiceAccepted,
        DENY = ServiceRejected,
        MakeServiceUnauthorized = ServiceRejected,
        CANCEL = ServiceCancelled,
    }
}
