/*
 * Registers ParametersManagerServices as a default service of the system device, adding nothing
 * beyond passing the owner to the base constructor.
 */
namespace RENLAVO.SysDev.System
{
    using global::System;
    using global::System.Xml;

    using ArchitectureLayer.Architecture.Attributes;
    using ArchitectureLayer.Services;

    using ParametersManager.Architecture;
    using ParametersManager.Services;

    [DefaultService(true)]
    public class SystemParametersManagerServices : ParametersManagerServices
    {
        public SystemParametersManagerServices(IServiceOwner serviceOwner) : base (serviceOwner)
        {
        }
    }
}
