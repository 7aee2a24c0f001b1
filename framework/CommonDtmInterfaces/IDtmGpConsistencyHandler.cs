namespace CommonDtmInterfaces
{
    /// <summary>
    /// Turns the interpreter's consistency mechanism off while a project loads, and on again.
    /// </summary>
    public interface IDtmGpConsistencyHandler : IHandler
    {
        bool IsGpConsistencyEnable { get; set; }

        bool DisableConsistency();

        bool EnableConsistency();
    }
}
