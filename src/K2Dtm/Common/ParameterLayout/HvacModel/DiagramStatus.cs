namespace K2Dtm.Common.ParameterLayout.HvacModel
{
    /// <summary>
    /// Enum used to determine show Image or not.
    /// </summary>
    public enum DiagramStatus
    {
        /// <summary>
        /// Yes shows the diagram image, No hides it.
        /// </summary>
        Yes,
        No
    }
}
