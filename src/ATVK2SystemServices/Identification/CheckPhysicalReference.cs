using System;
using ArchitectureLayer.Services;
using ATVK2SystemServices.ServiceHelper;
using RENLAVO.SysDev.Architecture;

namespace ATVK2SystemServices.Identification
{
    /// <summary>
    /// The physical reference check the connect and the upload run (service "CheckPhysicalReference"):
    /// true only if the drive's type, reference and firmware all validate, checked in that order.
    /// </summary>
    [ArchitectureLayer.Architecture.Attributes.DefaultServiceAttribute(true)]
    internal class CheckPhysicalReference : SynchronousService
    {
        private const string ServiceId = "CheckPhysicalReference";
        private readonly IDeviceBrick _deviceBrick;
        private readonly SystemDeviceBrick _systemDeviceBrick;

        public CheckPhysicalReference(IDeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner as IServiceOwner)
        {
            _deviceBrick = serviceOwner;
            _systemDeviceBrick = serviceOwner as SystemDeviceBrick;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            var compatibilityDataHandler = new CompatibilityDataHandler(_deviceBrick, _systemDeviceBrick);
            bool result = compatibilityDataHandler.ValidateDeviceType()
                && compatibilityDataHandler.ValidateDeviceReference()
                && compatibilityDataHandler.ValidateDeviceFirmware();
            return new object[] { result };
        }
    }
}
