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
    /// class LaunchProgrammingHelpService
    /// </summary> 
    public class LaunchProgrammingHelpService : FunctionService
    {
        /// <summary>
        /// The function modelId.
        /// </summary>
        public const string _FunctionModelId = "LaunchProgrammingHelpService";

        /// <summary>
        /// The id of the service.
        /// </summary>
        public const string ServiceId = "LaunchProgrammingHelpService";

        /// <summary>
        /// The device brick.
        /// </summary>
        private readonly DeviceBrick deviceBrick;
        private GUIManagerBrick _guiManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="LaunchProgrammingHelpService" /> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public LaunchProgrammingHelpService(IArchitectureElement serviceOwner)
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
                // The HMI manager handles the "ShowProgMnCHMFile" event and opens the programming
                // help file.
                _guiManager.SendEventToHmiManager("ShowProgMnCHMFile", null);
            }
            return true;
        }
    }
}
