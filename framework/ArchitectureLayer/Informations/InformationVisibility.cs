namespace ArchitectureLayer.Informations
{
    /// <summary>
    /// Whether an information is shown to the other domains; OUTPUT is another name for IsVisible.
    /// </summary>
    public enum InformationVisibility
    {
        IsVisible,
        OUTPUT = IsVisible
    }
}
