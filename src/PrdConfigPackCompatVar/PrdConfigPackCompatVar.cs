/*
 * Maps each parameter name to its place in the encoded image. One enum gives the byte offset and
 * the other the length, and the encoder looks up both by the attribute's parent Id.
 */
namespace PrdConfigPackCompatVar
{
    /// <summary>
    /// Offsets step by 2 from 0 to 62, so the 32 two-byte fields fill bytes 0 through 63 without
    /// gaps.
    /// </summary>
    public enum CfgCommonNotFactVarBytePosition : int
    {
        PN0 = 0,
        PN1 = 2,
        SPN = 4,
        SFE1 = 6,
        SFE2 = 8,
        SFE3 = 10,
        SFE4 = 12,
        VGP = 14,
        VFDC = 16,
        C1CT = 18,
        CTVU = 20, 
        NCV = 22,
        VCAL = 24,
        PWVU = 26,
        PWT = 28,
        O1CT = 30,
        O1CG = 32,
        O2CT = 34,
        O2CG = 36,
        CODA = 38,
        CODB = 40,
        CODC = 42,
        OCCT = 44,
        CRC1 = 46,
        CRC2 = 48,
        O3CT = 50,
        O3CG = 52,
        O3SV = 54,
        SFMPWDA = 56,
        SFMPWDB = 58,
        SFMPWDC = 60,
        PRFD = 62,
    }
    /// <summary>
    /// A size above 2 would overwrite the next field's bytes.
    /// </summary>
    public enum CfgCommonNotFactVarByteSize : int
    {
        PN0 = 2,
        PN1 = 2,
        SPN = 2,
        SFE1 = 2,
        SFE2 = 2,
        SFE3 = 2,
        SFE4 = 2,
        VGP = 2,
        VFDC = 2,
        C1CT = 2,
        CTVU = 2,
        NCV = 2,
        VCAL = 2,
        PWVU = 2,
        PWT = 2,
        O1CT = 2,
        O1CG = 2,
        O2CT = 2,
        O2CG = 2,
        CODA = 2,
        CODB = 2,
        CODC = 2,
        OCCT = 2,
        CRC1 = 2,
        CRC2 = 2,
        O3CT = 2,
        O3CG = 2,
        O3SV = 2,
        SFMPWDA = 2,
        SFMPWDB = 2,
        SFMPWDC = 2,
        PRFD = 2,
    }
}
