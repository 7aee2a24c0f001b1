namespace CommonDtmShared.Common
{
    /// <summary>The answer a warning dialog panel gives back as an int, as Windows Forms numbers it.</summary>
    public enum DialogReturn
    {
        Yes = 6,
        No = 7
    }
}
