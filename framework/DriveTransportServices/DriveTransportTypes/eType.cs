namespace DriveTransportServices.DriveTransportTypes
{
    /// <summary>The type of a parameter value: 32-bit types take two words, the others one.</summary>
    public enum eType : byte
    {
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
        bits_IN_32 = INT32
    }
}
