namespace CommonDtmShared.BruteForceMitigationAndSessionTimeOut.Model
{
    /// <summary>The header of a communication port shown by the brute force and session time-out settings.</summary>
    public class PortHeader
    {
    }
}
