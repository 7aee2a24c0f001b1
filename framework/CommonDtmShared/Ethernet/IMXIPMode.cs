namespace CommonDtmShared.Ethernet
{
    /// <summary>The IP mode enumeration values written to the model for DHCPEnabled true or false.</summary>
    public enum IMXIPMode : short
    {
        FALSE = 0,
        TRUE = 2
    }
}
