/*
 * Periodically asks the drive for session info and mirrors it into the root device's
 * AllowModification attribute. The constructor resolves the protocol manager and the root device's
 * EditingMode and AllowModification attributes once. BeforeRun sets the wait time, and DoOneStep
 * calls GetSessionInfo only while the link is not in timeout.
 */
using System;
using System.Diagnostics;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using KernelInterfaces.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace CommonDtmServices.Connect
{
    [DefaultService(true)]
    public class GetSessionInfoService : AsynchronousServiceLoop
    {
        private readonly IProtocolsManagerPort _protocolsManager;
        private readonly IAttribute _allowModification;
        private readonly IAttribute _editingModeAttribute;
        public const string AllowModificationPath = "MDL#Environment|CFG#ApplicativeStates|ATB#AllowModification";
        public const string EditingModePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#EditingMode";
        private const string ServiceId = "GetSessionInfoService";

        public GetSessionInfoService(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            // The attributes are resolved once here from the root device, so one that is missing
            // at construction stays null for the service's lifetime.
            if (serviceOwner != null)
            {
                _protocolsManager = serviceOwner.ProtocolsManager;
                var rootDevice = GetRootDevice(serviceOwner);
                if (rootDevice != null)
                {
                    _editingModeAttribute = rootDevice.ExtraDataParametersManager.GetElement(EditingModePath) as IAttribute;
                    _allowModification = rootDevice.ExtraDataParametersManager.GetElement(AllowModificationPath) as IAttribute;
                }
            }
        }

        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            return new object[] { true };
        }

        public override bool BeforeRun(params object[] arguments)
        {
            // Sets the loop's wait time to 2500 before the first step.
            ChangeWaitTime(2500);
            return true;
        }

        /// <summary>
        /// Walks ParentDevice until it is null or points back to the same device. If anything
        /// throws, the device reached so far is returned, so a null argument comes back as null.
        /// </summary>
        protected IDeviceBrick GetRootDevice(IDeviceBrick deviceBrick)
        {
            var rootDevice = deviceBrick;
            try
            {
                while (rootDevice.ParentDevice != null && rootDevice.ParentDevice != rootDevice)
                {
                    rootDevice = rootDevice.ParentDevice;
                }

            }
            catch (Exception e)
            {
                Debug.Assert(false, e.Message);
            }

            return rootDevice;
        }

        protected override void DoOneStep()
        {
            try
            {
                if (_protocolsManager != null && !_protocolsManager.IsInTimeout())
                {
                    var result = _protocolsManager.ExecuteCommunicationService("GetSessionInfo");
                    if (result != null && result.Length >= 2)
                    {
                        // Slot 1 must be a bool; anything else leaves AllowModification untouched.
                        // Example: slot 1 false sets it false, and slot 1 true with EditingMode
                        // false also sets it false. Slot 1 true with EditingMode true or missing
                        // sets it true, unless the user is Expert or it is already true.
                        var second = result[1];
                        if (second is bool isManual)
                        {
                            if (_allowModification != null)
                            {
                                if (!isManual || _editingModeAttribute?.AsBoolean() == false)
                                {
                                    _allowModification.ChangeFrom(this, false, true);
                                }
                                else if (kernel?.UserLevel != UserLevel.Expert && !_allowModification.AsBoolean())
                                {
                                    _allowModification.ChangeFrom(this, true, true);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Assert(false, e.Message);
            }
        }
    }
}
