namespace RENLAVO.SysDev.Scope.ScopeInterface
{
    /// <summary>
    /// The scope interface a scope service is started with (its first argument); the services keep
    /// it and hand it on, none reads into it.
    /// </summary>
    public class ScopeInterfaceAttributes
    {
    }
}
