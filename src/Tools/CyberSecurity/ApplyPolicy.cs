namespace Tools.CyberSecurity
{
    /// <summary>
    /// Policy that a security user policy request applies; sent to the device as a byte.
    /// </summary>
    public enum ApplyPolicy : byte
    {
        PasswordPolicy = 1
    }
}
