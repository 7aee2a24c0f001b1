/*
 * Provides the pre-conversion step of a system conversion; it does no work and always answers a
 * one-element array holding true, so this step never stops the conversion.
 */
namespace BriraTix.DeviceConversion
{
    using ArchitectureLayer.Architecture;
    using ArchitectureLayer.Services;
    using RENLAVO.SysDev.Architecture;
    using RENLAVO.SysDev.System;
    public class ConversionBeforeSystemConvert : SynchronousService
    {   
        private readonly IDeviceBrick _systemDevice;
        public ConversionBeforeSystemConvert(IArchitectureElement serviceOwner) : base("DeviceConversion.BeforeSystemConvert", (IServiceOwner)serviceOwner)
        {
            _systemDevice = serviceOwner as IDeviceBrick;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            return new object[] { true };
        }
    }
}
