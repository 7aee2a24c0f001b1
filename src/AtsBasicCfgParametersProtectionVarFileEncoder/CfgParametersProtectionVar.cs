namespace AtsBasicCfgParametersProtectionVarFileEncoder
{
    public class CfgParametersProtectionVar
    {
        public CfgParametersProtectionVar() { }
        public enum CfgParametersProtectionVarByteSize : int // Number of bytes
        {
            /// <summary>
            /// One byte, so LAC ends at offset 1 and the file is one byte long.
            /// </summary>
            LAC = 1,
        }

        public enum CfgParametersProtectionVarBytePosition : int // Starting file position for this data
        {
            /// <summary>
            /// LAC is the first and only field, at the file start.
            /// </summary>
            LAC = 0,
        }
    }
}
