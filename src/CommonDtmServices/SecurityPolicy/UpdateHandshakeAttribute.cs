/*
 * Writes a boolean into the IsHandshakeDone attribute of the root system device. The constructor
 * walks from the owning device up to its root. DoExecute looks up the attribute by its fixed path
 * on each call and changes it when the first argument is a bool.
 */
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using System;

namespace CommonDtmServices.SecurityPolicy
{
    public class UpdateHandshakeAttribute : SynchronousService
    {
        private const string ServiceId = "UpdateHandshakeAttribute";
        private readonly SystemDeviceBrick _systemDevice;
        private IAttribute _isHandshakeDoneAttribute;
        private const string IsHandshakeDoneAttributePath = "MDL#Environment|CFG#AdditionnalStates|CFG#ProtectionStates|ATB#IsHandshakeDone";

        public UpdateHandshakeAttribute(IDeviceBrick serviceOwner) : base(ServiceId, (IServiceOwner)serviceOwner)
        {
            if (serviceOwner != null)
            {
                _systemDevice = GetRootDevice(serviceOwner) as SystemDeviceBrick;
            }
        }

        private IDeviceBrick GetRootDevice(IDeviceBrick deviceBrick)
        {
            IDeviceBrick topDevice = deviceBrick;
            // The walk stops at a device with no parent or one that is its own parent, so a
            // self-reference cannot loop forever.
            while (topDevice.ParentDevice != null && topDevice.ParentDevice != topDevice)
            {
                topDevice = topDevice.ParentDevice;
            }
            return topDevice;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            object[] result = null;
            bool isAttributeUpdated = false;
            // Null or empty arguments give a null result. Otherwise the result holds one flag,
            // which is false when the attribute is missing or the argument is not a bool.
            if (arguments != null && arguments.Length > 0)
            {
                // The attribute is looked up on every call. It is null when the root is not a
                // SystemDeviceBrick or the path does not resolve.
                _isHandshakeDoneAttribute = _systemDevice?.ExtraDataParametersManager?.GetAttribute(IsHandshakeDoneAttributePath);
                if (_isHandshakeDoneAttribute != null)
                {
                    // ChangeFrom is called with this service as the source, and its return value
                    // becomes the result flag.
                    if (arguments[0] is bool isHandShakeData)
                    {
                        // DTM internal atribute so IHM attribute modifiability is true.
                        isAttributeUpdated = _isHandshakeDoneAttribute.ChangeFrom(this, isHandShakeData, true);
                    }
                }

                result = new object[] { isAttributeUpdated };
            }
            return result;
        }
    }
}
