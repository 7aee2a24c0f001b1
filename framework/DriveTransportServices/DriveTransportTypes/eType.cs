namespace DriveTransportServices.DriveTransportTypes
{
    /// <summary>The type of a parameter value: 32-bit types take two words, the others one.</summary>
    public enum eType : byte
    {
        // A value of another kind (013 sends it as one word).
        BOOLEAN = 0,
        INT16 = 1,
        UINT16 = 2,
        INT32 = 3,
        UINT32 = 4,
        // Register-width names for the same types: a 16-bit word and a 32-bit double word.
        Word = UINT16,
        DWord = UINT32,
        // The protocol services' names (059) by width: an 8- or 16-bit value takes one word, a 32-bit one two.
        bits_8 = UINT16,
        bits_16 = UINT16,
        bits_32 = UINT32,
        bits_IN_32 = INT32,
        // The AtsBasic write services' names (139): a word, a double word, and a double word whose
        // low word goes first.
        writeWord = UINT16,
        writeDword = UINT32,
        writeDwordSwapped = 5,
        // The Fortis services' names (159): a boolean, a byte, a read-write word or a 16-bit format
        // takes one word, a 32-bit real two.
        ETYPE_BOOL = UINT16,
        BYTE = UINT16,
        READ_WRITE = UINT16,
        eFormat16 = UINT16,
        REAL32 = UINT32,
        // The Fortis write service's names (158): a byte or a 16-bit value takes one word, a 32-bit
        // one two, and the widest (its CMI command) two, as 149 writes CMI.
        SingleByte = UINT16,
        DoubleByte = UINT16,
        FourByte = UINT32,
        EightByte = INT32
    }
}
