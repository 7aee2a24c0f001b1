/*
 * A looping asynchronous service that, on each step, asks its device's protocols manager to upload
 * the drive's fault history CSV in read mode, as long as that manager exists and is not in
 * timeout. It then checks whether the reply carries a byte array. The constructor captures the
 * owner's protocols manager and looks up an AllowModification attribute on the root of the device
 * tree. BeforeRun always allows a run, and AfterRun returns an empty result.
 */
using FMP.FileTransfert;
using ArchitectureLayer.Services;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace ValriZo.Fault
{
    public class FortisUploadFaultContextService : AsynchronousServiceLoop
    {
        private const string ServiceId = "UploadFaultContextParameters";
        private readonly IProtocolsManagerPort _protocolsManager;
        /// <summary>
        /// Looked up once in the constructor from the root device's extra-data parameters. It stays
        /// null if the owner, the root or the attribute is missing.
        /// </summary>
        private readonly IAttribute _allowModification = null;

        private IDeviceBrick systemDevice = null;

        public const string AllowmodificationPath = "MDL#Environment" + "|CFG#" + "ApplicativeStates" + "|ATB#" + "AllowModification";


        public FortisUploadFaultContextService(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            if (serviceOwner != null)
            {
                systemDevice = serviceOwner;
                _protocolsManager = serviceOwner.ProtocolsManager;
            }

            if (systemDevice != null)
            {
                IDeviceBrick rootDevice = GetRootDevice(systemDevice);
                if (rootDevice != null)
                {
                    IAttribute attr = rootDevice.ExtraDataParametersManager.GetElement(AllowmodificationPath) as IAttribute;
                    if (attr != null)
                    {
                        _allowModification = attr;
                    }
                }               
            }
        }

        /// <summary>
        /// Follows ParentDevice links until a device has no parent or is its own parent. The
        /// argument must be non-null.
        /// </summary>
        protected IDeviceBrick GetRootDevice(IDeviceBrick deviceBrick)
        {
            var device = deviceBrick;
            while (device.ParentDevice != null && device.ParentDevice != device)
            {
                device = device.ParentDevice;
            }

            return device;
        }

        protected override void DoOneStep()
        {
            if (_protocolsManager != null && !_protocolsManager.IsInTimeout())
            {
                bool ok = false;
                string error = null;

                var args = new FileTransferArgs();
                args.FileOpenMode = "r";
                args.FilePath = "User:/Drive/Log/FaultHistory.csv";
                args.OperationAborted = false;
                
                var result = _protocolsManager.ExecuteCommunicationService("UploadFile", args);
                if (result != null && result.Length > 0)
                {
                    // TryParse on the first element's text sets ok. Anything that isn't a bool
                    // string leaves it false.
                    bool.TryParse(result[0].ToString(), out ok);

                    // A success flag is overridden when element 1 is not a byte array, and element
                    // 2 is then read as an error string.
                    if (ok && !(bool)(result[1] is byte[]))
                    {
                        ok = false;
                        error = result[2] as string;
                    }
                }
            }
        }

        public override bool BeforeRun(params object[] arguments)
        {
          return true;
        }

        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            return new object[0];
        }
    }
}
