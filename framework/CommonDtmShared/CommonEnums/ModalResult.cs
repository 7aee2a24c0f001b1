namespace CommonDtmShared.CommonEnums
{
    /// <summary>How a modal dialog box of the DTM was closed: the first item of its result.</summary>
    public enum ModalResult
    {
        Success,
        Cancel,
        OK = Success // Another name of Success (158).
    }
}
