namespace FortisParametersManager
{
    /// <summary>
    /// Names and values the brick's pieces use and none of them holds.
    /// </summary>
    public partial class FortisParametersManagerBrick
    {
        /// <summary>The identification attributes of the drive.</summary>
        const string Drive_Reference = "Drive_Reference";
        const string Drive_Family = "Drive_Family";
        const string Drive_O3CT = "Drive_O3CT";

        /// <summary>The card types of slot C (O3CT): the safety module, and the Profisafe module.</summary>
        const ushort PROFISAFECARDTYPE = 136;
        const ushort PROFISAFECARDTYPE1 = 143;
    }
}
