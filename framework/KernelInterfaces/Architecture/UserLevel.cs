namespace KernelInterfaces.Architecture
{
    /// <summary>
    /// Access level of the user working with the DTM, lowest first.
    /// </summary>
    public enum UserLevel
    {
        None,
        Operator,
        User,
        Maintenance,
        Configurator,
        Expert,
        System,

        ExpertUser = Expert,
    }
}
