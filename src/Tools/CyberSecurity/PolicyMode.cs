namespace Tools.CyberSecurity
{
    /// <summary>
    /// Password policy mode, read from and written to the device as a byte.
    /// </summary>
    public enum PolicyMode : byte
    {
        None = 0,
        Normal = 1,
        WLAN = 2
    }
}
