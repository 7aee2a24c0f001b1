namespace AtsOptimumCfgCommonNotFactVarFileEncoder
{
    public class CfgCommonNotFactVar
    {
        /// <summary>
        /// Defines the (zero-base) byte position of the fields in the file
        /// </summary>
        public enum CfgCommonNotFactVarBytePosition
        {
            /// <summary>
            /// AUBD fills bytes 0-1; EUBD starts at 2, right after it, so the offsets must track
            /// the sizes.
            /// </summary>
            AUBD = 0,
            EUBD = 2
        }

        public enum CfgCommonNotFactVarByteSize
        {
            AUBD = 2,
            EUBD = 2
        }
    }
}
