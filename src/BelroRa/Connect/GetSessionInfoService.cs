/*
 * Repeatedly polls the drive's session info and keeps the AllowModification attribute of the root
 * device's extra-data model in step with it. Each step turns modification off when the drive
 * reports no support or the editing-mode attribute is false. Otherwise it turns modification on,
 * unless the user is an expert or it is already on. BeforeRun sets the loop's wait time before any
 * step runs.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using KernelInterfaces.Architecture;

namespace BelroRa.Connect
{
    [DefaultService(true)]
    public class GetSessionInfoService : AsynchronousServiceLoop
    {
        private const string ServiceId = "GetSessionInfoService";

        private readonly IProtocolsManagerPort _protocolsManager;

        public const string AllowmodificationPath = "MDL#Environment|CFG#ApplicativeStates|ATB#AllowModification";
        public const string EditingModePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#EditingMode";

        /// <summary>
        /// Both attributes come from the top-most device found by GetRootDevice. Either stays null
        /// if its path is not found, and DoOneStep checks for null before using them.
        /// </summary>
        private ParametersManager.Valorizations.Attributes.IAttribute _allowModification;

        private ParametersManager.Valorizations.Attributes.IAttribute _refreshInProgress;

        public GetSessionInfoService(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            IDeviceBrick rootDevice = null;
            if (serviceOwner != null)
            {
                _protocolsManager = serviceOwner.ProtocolsManager;
                rootDevice = GetRootDevice(serviceOwner);
            }

            if (rootDevice != null)
            {
                var editingModeAttribute =
                    rootDevice.ExtraDataParametersManager.GetElement(EditingModePath) as ParametersManager.Valorizations.Attributes.IAttribute;
                if (editingModeAttribute != null)
                {
                    _refreshInProgress = editingModeAttribute;
                }

                var allowModification =
                    rootDevice.ExtraDataParametersManager.GetElement(AllowmodificationPath) as ParametersManager.Valorizations.Attributes.IAttribute;
                if (allowModification != null)
                {
                    _allowModification = allowModification;
                }
            }
        }

        protected IDeviceBrick GetRootDevice(IDeviceBrick deviceBrick)
        {
            IDeviceBrick currentDevice = deviceBrick;
            // Climbs ParentDevice links until there is no parent or a device names itself as its
            // parent.
            while (currentDevice.ParentDevice != null && currentDevice.ParentDevice != currentDevice)
            {
                currentDevice = currentDevice.ParentDevice;
            }

            return currentDevice;
        }

        protected override void DoOneStep()
        {
            if (_protocolsManager != null && !_protocolsManager.IsInTimeout())
            {
                object[] result = _protocolsManager?.ExecuteCommunicationService("GetSessionInfo", null);

                // Reply item 1 is cast directly to bool, so a two-element reply must carry a
                // boolean there.
                if (result != null && result.Length == 2)
                {
                    var supportsCc = (bool)result[1];

                    // For example, supportsCc true with editing mode false forces
                    // AllowModification to false. With editing mode true, or no such attribute,
                    // the step goes on to the enabling branch.
                    if (!supportsCc || (_refreshInProgress != null && !_refreshInProgress.AsBoolean()))
                    {
                        if (_allowModification != null)
                        {
                            _allowModification.ChangeFrom(this, false);
                        }
                        return;
                    }

                    // For expert users this step never switches modification on, though the branch
                    // above can still switch it off.
                    if (kernel.UserLevel == UserLevel.ExpertUser || _allowModification == null ||
                        _allowModification.AsBoolean())
                    {
                        return;
                    }


                    _allowModification.ChangeFrom(this, true);
                }
            }
        }

        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            // Reports true whether or not the loop was interrupted.
            return new object[] { true };
        }

        public override bool BeforeRun(params object[] arguments)
        {
            // 2500 goes to the loop's wait setting before the first step, and returning true lets
            // the run start.
            ChangeWaitTime(2500);
            return true;
        }
    }
}
