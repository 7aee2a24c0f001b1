namespace Tools.src.BruteForce
{
    /// <summary>
    /// The brute force policy of a channel: the login attempts allowed before a user is locked,
    /// how long the lock lasts, and the password attempts allowed.
    /// </summary>
    public class BruteForceDataModel
    {
        public ushort MaxLoginAttempt { get; set; }

        public uint LockDuration { get; set; }

        public ushort NumberOfPasswordAttempts { get; set; }
    }
}
