namespace CommonDtmShared.SafetyModule
{
    /// <summary>How the user left a safety transfer or readback dialog.</summary>
    public enum SafetyTransferDialogBtnStatus
    {
        OK,
        Cancel,
        Abort
    }
}
