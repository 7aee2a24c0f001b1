using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using CommonParameterTemplates;
using RENLAVO.SysDev.Architecture;
using GUIManager.Architecture;
using KernelInterfaces;
using KernelInterfaces.Architecture;
using Tools;
namespace CommonDtmFunctions.Help
{
   /// <summary>
   /// class LaunchHelpChmService 
   /// </summary>
    public class LaunchHelpChmService : FunctionService
    {
       /// <summary>
        /// The function modelId.
        /// </summary>
        public const string _FunctionModelId = "LaunchHelpChmService";

        /// <summary>
        /// The id of the service.
        /// </summary>
        public const string ServiceId = "LaunchHelpChmService";

        /// <summary>
        /// The device brick.
        /// </summary>
        private readonly DeviceBrick deviceBrick;
        private GUIManagerBrick _guiManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="LaunchHelpChmService" /> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public LaunchHelpChmService(IArchitectureElement serviceOwner)
            : base(_FunctionModelId, ServiceId, serviceOwner)
        {
            this.deviceBrick = (DeviceBrick)serviceOwner;
        }
        /// <summary>
        /// executes the services
        /// </summary> 
        protected override bool ExecuteFunction()
        {
            // This takes the first GUI manager brick. An empty list throws before the null check
            // can run.
            _guiManager = deviceBrick.Kernel.ElementsProvider.GetElements<GUIManagerBrick>()[0];
            if (_guiManager != null)
            {
                // The HMI manager handles the "ShowDtmCHMFile" event and opens the device help
                // file.
                _guiManager.SendEventToHmiManager("ShowDtmCHMFile", null);
            }
            return true;
        }
    }
}
