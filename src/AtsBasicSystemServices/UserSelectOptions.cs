namespace AtsBasicSystemServices
{
    /// <summary>
    /// The options the topology mismatch dialog (ModifyTopologyMismatch) answers with, as the int
    /// in the first item of its result.
    /// </summary>
    public enum UserSelectOptions
    {
        Modify = 1
    }
}
