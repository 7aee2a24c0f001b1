namespace CommonDtmShared
{
    /// <summary>The drive's word order on byte arrays, as an extension.</summary>
    public static class ByteArrayExtensions
    {
        /// <summary>Swaps the two bytes of each 16-bit word in place; returns the same array.</summary>
        public static byte[] SwapAlternateBytes(this byte[] data)
        {
            return DriveFunctionsUtility.SwapAlternateBytes(data);
        }
    }
}
