using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace FortisCommandServices.Commands
{
    /// <summary>
    /// Base class of the command services.
    /// Gives access to the device, the system device and the shared service tool.
    /// </summary>
    public abstract class FortisCommandBaseService : SynchronousService
    {
        #region Attributes

        /// <summary>
        /// The device owning the service.
        /// </summary>
        private readonly DeviceBrick _device;

        /// <summary>
        /// The parent system device.
        /// </summary>
        protected SystemDeviceBrick systemDevice;

        /// <summary>
        /// Function name of DoExecute.
        /// </summary>
        protected const string _FunctionNameDoExecute = "DoExecute";

        /// <summary>
        /// Error message: the communication service has returned an unexpected count of data.
        /// </summary>
        protected const string _ErrorMsgCommunicationServiceReturnBadLength = "{0}-{1} : the communication service has returned an unexpected count of data.";

        /// <summary>
        /// Error message: can not get the communication result data.
        /// </summary>
        protected const string _ErrorMsgCanNotGetCommunicationResultData = "{0}-{1} : can not get the communication result data.";

        /// <summary>
        /// Error message: the protocol manager is in timeout.
        /// </summary>
        protected const string _ErrorMsgCanNotGetProtocolManager = "{0}-{1} : Connection Lost Occuared. Protocol manager in Timout !!!";

        /// <summary>
        /// The extra data parameters manager of the system device.
        /// </summary>
        private IParametersManagerPort port;

        /// <summary>
        /// The shared service tool.
        /// </summary>
        protected FortisCommandServiceTool serviceTool;

        /// <summary>
        /// Command active state.
        /// </summary>
        protected bool isCommandActive;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceId">service id</param>
        /// <param name="serviceOwner">service owner</param>
        protected FortisCommandBaseService(string serviceId, IArchitectureElement serviceOwner)
            : base(serviceId, (IServiceOwner)serviceOwner)
        {
            // The owner may not be a DeviceBrick; then the device, system device and port all stay
            // null and IsOnline always returns false.
            _device = serviceOwner as DeviceBrick;
            // The system device is the parent of the owning device; any other parent type leaves
            // it null.
            systemDevice = _device == null ? null : _device.ParentDevice as SystemDeviceBrick;
            // The extra data manager of the system device holds the applicative states read by
            // IsOnline.
            port = systemDevice == null ? null : systemDevice.ExtraDataParametersManager;
        }

        #endregion

        #region Accessors

        /// <summary>
        /// Gets the device owning the service.
        /// </summary>
        protected DeviceBrick DeviceBrick
        {
            get
            {
                return _device;
            }
        }

        /// <summary>
        /// Gets the parent system device.
        /// </summary>
        protected SystemDeviceBrick SystemDevice
        {
            get
            {
                return systemDevice;
            }
        }

        /// <summary>
        /// Gets the shared service tool, registering it in the kernel if needed.
        /// </summary>
        protected FortisCommandServiceTool ServiceTool
        {
            get
            {
                // The tool is created once and shared through the kernel under "ServiceTool", so
                // every command service reads and writes the same orders.
                if (kernel != null && !kernel.ElementsProvider.ContainsElement("ServiceTool"))
                {
                    FortisCommandServiceTool tool = new FortisCommandServiceTool();
                    kernel.ElementsProvider.RegisterElement("ServiceTool", tool);
                }

                // Re-read from the kernel so a tool registered by another service wins over a
                // cached field; with no kernel the last cached value, possibly null, is returned.
                if (kernel != null && kernel.ElementsProvider.ContainsElement("ServiceTool"))
                {
                    serviceTool = kernel.ElementsProvider.GetElement("ServiceTool") as FortisCommandServiceTool;
                }

                return serviceTool;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Tells if the device is synchronized.
        /// </summary>
        /// <returns>true if the device is online, else false</returns>
        protected bool IsOnline()
        {
            bool online = false;

            if (port != null)
            {
                // Synchronization is read from the environment model, not asked of the drive, so
                // it reflects the tool's own view.
                IAttribute synchronizedAttrib = port.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value");
                if (synchronizedAttrib != null)
                {
                    // Only the exact string "YES" counts as online; a missing attribute or any
                    // other value means offline.
                    online = synchronizedAttrib.AsString() == "YES";
                }
            }

            return online;
        }

        #endregion
    }
}
