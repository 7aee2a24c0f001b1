namespace CommonDtmShared.Utilities
{
    /// <summary>
    /// A relay or digital output status to read: the object that holds its bits, the code of the
    /// enumeration that names the assignments, and the level label (High, Low or Default).
    /// </summary>
    public class RelayIOStatusDataModel
    {
        public short BitId { get; set; }

        public string EnumerationCode { get; set; }

        public string LiStatus { get; set; }
    }
}
