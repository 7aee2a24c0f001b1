/*
 * Runs as a looping asynchronous service that keeps the root device's AllowModification attribute
 * in step with the session flag read from the drive. The constructor resolves the protocols
 * manager and two attributes on the root device. BeforeRun sets the loop's wait time, and each
 * DoOneStep then queries GetSessionInfo and may change the attribute. Every step swallows its own
 * exceptions, so a failed query just leaves the attribute as it was until the next step.
 */
using System;
using RENLAVO.ProtMgr.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace AtvK2ProtocolServices.Connect
{
    [DefaultServiceAttribute(enabled: true)]
    public class GetSessionInfoService : AsynchronousServiceLoop
    {
        private readonly IProtocolsManagerPort _protocolsManager;
        private readonly IAttribute _allowModification;
        private readonly IAttribute _editingModeAttribute;

        private const string AllowModificationPath = "MDL#Environment|CFG#ApplicativeStates|ATB#AllowModification";
        private const string EditingModePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#EditingMode";
        private const string ServiceId = "GetSessionInfoService";

        public GetSessionInfoService(IDeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            // A null owner leaves every field null, so each step does nothing.
            if (serviceOwner != null)
            {
                _protocolsManager = serviceOwner.ProtocolsManager;
                // The attributes are looked up on the top of the device tree, not on the owner
                // itself.
                IDeviceBrick rootDevice = GetRootDevice(serviceOwner);
                if (rootDevice != null)
                {
                    // The as casts give null when a path is absent or not an attribute. A null
                    // AllowModification attribute turns off all updates, and a null EditingMode
                    // attribute leaves only the drive's flag deciding.
                    _editingModeAttribute = rootDevice.ExtraDataParametersManager.GetElement(EditingModePath) as IAttribute;
                    _allowModification = rootDevice.ExtraDataParametersManager.GetElement(AllowModificationPath) as IAttribute;
                }       
            }
        }

        /// <summary>
        /// This function cleans up all the data before exiting the service.
        /// </summary>
        /// <param name="interupted">Flag to indicate if the service was interrupted or not.</param>
        /// <param name="arguments">List of arguments</param>
        /// <returns>List of arguments.</returns>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            return new object[] {true};
        }

        /// <summary>
        /// This functions prepares the service to execute.
        /// </summary>
        /// <param name="arguments">List of arguments</param>
        /// <returns>Output</returns>
        public override bool BeforeRun(params object[] arguments)
        {
            // This is the wait between two DoOneStep calls, in the unit ChangeWaitTime uses.
            ChangeWaitTime(2500);
            return true;
        }

        /// <summary>
        /// Walks up ParentDevice links until a parent is null or the device is its own parent. On
        /// any exception it returns the device reached so far. For a null argument the first access
        /// throws, so the method returns null.
        /// </summary>
        protected IDeviceBrick GetRootDevice(IDeviceBrick deviceBrick)
        {
            IDeviceBrick parameterSetOrRootDevice = deviceBrick;
            try
            {
                while (parameterSetOrRootDevice.ParentDevice != null && parameterSetOrRootDevice.ParentDevice != parameterSetOrRootDevice)
                {
                    parameterSetOrRootDevice = parameterSetOrRootDevice.ParentDevice;
                }
            }
            catch (Exception)
            {
            }
            return parameterSetOrRootDevice;
        }

        /// <summary>
        /// This function is called every time.
        /// </summary>
        protected override void DoOneStep()
        {
            try
            {
                // No request is sent while the protocols manager reports a timeout.
                if (_protocolsManager != null && !_protocolsManager.IsInTimeout())
                {
                    var returnValue = _protocolsManager.ExecuteCommunicationService("GetSessionInfo", null);
                    // The flag is read from index 1, and index 0 is not used here. A shorter
                    // result or a non-bool value leaves the attribute unchanged.
                    if (returnValue != null && returnValue.Length >= 2 )
                    {
                        bool allowModification;
                        var result = returnValue[1];
                        if (result is bool)
                        {
                            allowModification = (bool)result;
                            if (_allowModification != null)
                            {
                                // Modification is switched off when the drive denies it or when
                                // editing mode is off. For example, drive true with EditingMode
                                // false gives false.
                                if (!allowModification || (_editingModeAttribute != null && !_editingModeAttribute.AsBoolean()))
                                {
                                    // only update ReadOnly if allowModification is different to the expected value
                                    _allowModification.ChangeFrom(this, false, true);
                                }
                                else
                                {
                                    // only enable edition in remote if User Level is None
                                    if (kernel != null && kernel.UserLevel == KernelInterfaces.Architecture.UserLevel.None)
                                    {
                                        // Enabling needs the drive's flag true, editing mode on or
                                        // absent, user level None, and the attribute currently
                                        // false. Any other user level leaves it unchanged.
                                        if (!_allowModification.AsBoolean())
                                        {
                                            // only update ReadOnly if allowModification is different to the expected value
                                            _allowModification.ChangeFrom(this, true, true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
