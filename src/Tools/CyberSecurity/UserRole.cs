namespace Tools.CyberSecurity
{
    /// <summary>
    /// Access level of a user. Admin and RootUser keep the byte values of the Modbus security
    /// manager's E_USER_ROLE; ADMINISTRATOR and ENGINEER are the names other parts give to
    /// Admin and Service.
    /// </summary>
    public enum UserRole : byte
    {
        Admin = 0,
        RootUser = 1,
        Unknown = 2,
        Service = 3,
        ADMINISTRATOR = Admin,
        ENGINEER = Service
    }
}
