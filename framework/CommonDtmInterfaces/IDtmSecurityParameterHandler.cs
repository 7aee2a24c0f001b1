using System.Collections.Generic;

namespace CommonDtmInterfaces
{
    /// <summary>
    /// Lists the security parameters of the device.
    /// </summary>
    public interface IDtmSecurityParameterHandler : IHandler
    {
        List<string> GetSecurityParameters();
    }
}
