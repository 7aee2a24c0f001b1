/*
 * Asynchronous loop that polls the drive's session information and mirrors it into the
 * AllowModification attribute of the root device's extra data. The constructor resolves the
 * protocols manager and both attributes once. Each DoOneStep, spaced by the wait time set in
 * BeforeRun, calls GetSessionInfo and then grants or withdraws the right to modify.
 */
using System;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using KernelInterfaces.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using Ats48PlusProtocolServices.Properties;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Configurations;
using RENLAVO.SysDev.System;

namespace Ats48PlusProtocolServices.Connect
{
    [DefaultService(true)]
    public class GetSessionInfoService : AsynchronousServiceLoop
    {
        private const string ServiceId = "GetSessionInfoService";
        private readonly IProtocolsManagerPort _protocolsManager;
        private readonly IAttribute _allowModification;
        private readonly IAttribute _editingModeAttribute;

        /// <summary>
        /// Path for the element which tells whether modifications are allowed
        /// </summary>
        public const string AllowModificationPath = "MDL#Environment|CFG#ApplicativeStates|ATB#AllowModification";

        /// <summary>
        /// Path for the element which keeps the editing mode
        /// </summary>
        public const string EditingModePath =
            "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#EditingMode";

        public GetSessionInfoService(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            // A null owner leaves every field null, so DoOneStep then does nothing.
            if (serviceOwner == null)
            {
                return;
            }

            _protocolsManager = serviceOwner.ProtocolsManager;

            var rootDevice = GetRootDevice(serviceOwner);
            if (rootDevice != null)
            {
                _editingModeAttribute = rootDevice.ExtraDataParametersManager.GetElement(EditingModePath) as IAttribute;
                _allowModification = rootDevice.ExtraDataParametersManager.GetElement(AllowModificationPath) as IAttribute;
            }
        }

        /// <summary>
        /// Climbs ParentDevice until it is null or points back to the same device, and returns that
        /// top device. A device with no parent is its own root.
        /// </summary>
        protected IDeviceBrick GetRootDevice(IDeviceBrick deviceBrick)
        {
            var topLevel = deviceBrick;
            while (topLevel.ParentDevice != null && topLevel.ParentDevice != topLevel)
            {
                topLevel = topLevel.ParentDevice;
            }
            return topLevel;

        }

        protected override void DoOneStep()
        {
            if (_protocolsManager != null && !_protocolsManager.IsInTimeout())
            {
                var result = _protocolsManager.ExecuteCommunicationService("GetSessionInfo", null);
                // Only a two-element result is used, and its second element is read as a bool.
                if (result != null && result.Length == 2)
                {
                    // A missing editing-mode attribute counts as editing allowed. Example: flag
                    // true, editing mode true and a non-User level sets AllowModification true if
                    // it is not already; flag true at User level leaves it unchanged; flag false
                    // or editing mode false sets it false.
                    if ((bool)result[1] && _editingModeAttribute?.AsBoolean() != false)
                    {
                        if (kernel.UserLevel != UserLevel.User)
                        {
                            if (_allowModification?.AsBoolean() != true)
                            {
                                _allowModification?.ChangeFrom(this, true, true);
                            }
                        }
                    }
                    else
                    {
                        _allowModification?.ChangeFrom(this, false, true);
                    }
                }
            }
        }

        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            // Always reports success, whether or not the loop was interrupted.
            return new object[] { true };
        }

        public override bool BeforeRun(params object[] arguments)
        {
            // Delay is 2.5 seconds
            ChangeWaitTime(2500);

            return true;
        }
    }
}
