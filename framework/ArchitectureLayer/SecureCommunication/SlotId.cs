namespace ArchitectureLayer.SecureCommunication
{
    /// <summary>
    /// The slot (board, port or channel) a secure communication setting or security policy belongs
    /// to. The model stores it by name (ToString); the names of one slot parse to its value.
    /// </summary>
    public enum SlotId
    {
        /// <summary>The default slot (default(SlotId)): the one the login's credentials are kept under.</summary>
        None,
        Invalid,
        NotDefined,
        MMISlotID,
        ServiceSlotID,
        User,
        Advanced,
        SecurityPolicy,
        SlotId3,
        SLOT_NONE,
        SLOT_0,
        SLOT_1,
        SLOT_APP,
        SLOT_CPU,
        Mother_Board,
        Option_Board,
        OptionBoard,
        Slot_Drive,
        Modbus,
        // The ATS48Plus channels' slots: the embedded serial Modbus one and the option board's
        // (Modbus TCP and EtherNet/IP).
        MBSL = Modbus,
        MBTCP = OptionBoard,
        MBAPPORT,
        MBPORT0,
        MBPORT3,
        COM2,
        COM3,
        COM4,
        CAL_DPAC,
        Scilogic,
        PM,
        Prm,
        WOB,
        // The slot of the background session: the login's, the default slot.
        Background = None
    }
}
