namespace BriraTix.Identification
{
    /// <summary>
    /// The small numbers the identification services name for indexes, lengths and board types.
    /// </summary>
    internal static class ConstValues
    {
        internal const int ZERO = 0, ONE = 1, TWO = 2, THREE = 3, FOUR = 4, FIVE = 5, SIX = 6, SEVEN = 7, EIGHT = 8, SIXTEEN = 16;
    }
}
