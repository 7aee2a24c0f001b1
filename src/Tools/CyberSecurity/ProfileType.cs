namespace Tools.CyberSecurity
{
    /// <summary>
    /// Security profile selected on the device; Essential and LocalStandard keep the byte values
    /// of the Modbus security manager's profile types.
    /// </summary>
    public enum ProfileType : byte
    {
        Essential = 0,
        LocalStandard = 1,
        BackupImage = 2,
        UnsecuredUser = 3
    }
}
