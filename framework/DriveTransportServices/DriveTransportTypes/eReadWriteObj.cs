namespace DriveTransportServices.DriveTransportTypes
{
    /// <summary>What the device answers for each object read or written; 0 is success, other values are its error codes.</summary>
    public enum eReadWriteObj : byte
    {
        OK = 0,

        /// <summary>The object was read (the name the drive panels use for OK).</summary>
        RWO_READ_OK = OK,

        /// <summary>The object was read (the name the Fortis diagnostics use for OK).</summary>
        CMP_OK = OK,

        /// <summary>The object was read (the names the Fortis system services use for OK).</summary>
        just_Ok = OK,
        ACCEPTED = OK
    }
}
