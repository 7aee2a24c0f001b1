using ArchitectureLayer.Services;

namespace RENLAVO.SysDev.System
{
    /// <summary>A service authorization rule that replaces the built-in one for a service id.</summary>
    public delegate ServiceResult AddCustomizedServiceAutorization(string serviceId, object[] serviceArgs);
}
