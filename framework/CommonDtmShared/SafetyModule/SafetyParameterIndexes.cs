namespace CommonDtmShared.SafetyModule
{
    /// <summary>
    /// Addresses of the safety module's read-only status words, read with the ReadParamsNonCons
    /// request. The addresses are this project's own.
    /// </summary>
    public enum SafetyParameterIndexes : ushort
    {
        /// <summary>The drive state (HMIS) as the safety module sees it.</summary>
        HMIS_RO = 0x7D00,

        /// <summary>CRC of the configuration the module holds.</summary>
        CRC1_RO = 0x7D01,

        /// <summary>CRC of the configuration the module validated.</summary>
        CRC2_RO = 0x7D02,

        /// <summary>State of the safety configuration, as the encoder's validation and import read it.</summary>
        SAFETY_STATE_RO = 0x7D03,

        /// <summary>Non-zero when the proofed configuration changed since its validation.</summary>
        PROOFED_CHANGED_RO = 0x7D04
    }
}
