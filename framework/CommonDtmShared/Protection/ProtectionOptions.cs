namespace CommonDtmShared.Protection
{
    /// <summary>
    /// The drive's protection words as last read from it: the protection state (PSST), the upload
    /// and download rights (ULR, DLR) and the factory settings type (CGTY).
    /// </summary>
    public class ProtectionOptions
    {
        /// <summary>
        /// The protection state word: 0 for a drive without protection, 1 for a protected drive
        /// open to the user, 2 for a protected drive locked by its password (the expert level).
        /// </summary>
        public enum DriveState
        {
            OPEN = 0,
            USER = 1,
            EXPERT = 2,
            LOCKED = EXPERT,
            DRIVE_IN_CLEAR_MODE = USER, // The Fortis services' names (158): protected and open, or locked.
            DRIVE_IN_LOCKED_MODE = LOCKED
        }

        public short Psst { get; set; }

        public short Ulr { get; set; }

        public short Dlr { get; set; }

        public short Cgty { get; set; }
    }
}
