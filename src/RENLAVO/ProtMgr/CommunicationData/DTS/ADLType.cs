namespace RENLAVO.ProtMgr.CommunicationData.DTS
{
    #region This enumeration reflects the actual assignments in the input/output lists.

    /// <summary>
    /// This enumeration reflects the actual assignments in the current analyzer
    /// input/output lists. It should not be exposed outside of the application.
    /// Actually this data is completed by ADL names.
    /// If modifications are needed an protocol update is a must!
    /// </summary>
    public enum ADLType
    {
        /// <summary>
        /// The numeric values are part of the protocol, so renumbering them requires a protocol
        /// update.
        /// </summary>
        List08 = 0,
        Num16 = 1,
        Num32 = 2,
        Register16 = 3,
        List16 = 4
    }
    #endregion

}
