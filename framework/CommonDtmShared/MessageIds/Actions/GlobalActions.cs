namespace CommonDtmShared.MessageIds.Actions
{
    /// <summary>The actions a page offers for all its parameters at once.</summary>
    public enum GlobalActions
    {
        Apply,
        Cancel,
        Reset
    }
}
