/*
 * Switches the drive's active configuration to CNF0 when run as a function. The constructor caches
 * the RAM configuration of the DeviceParameters model. SetActiveConfiguration changes the CNFS
 * value only when it does not already read CNF0, so repeated runs make at most one change.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using GUILibraryInterfaces.DialogBox;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmFunctions.MultiConfiguration
{
    public class Config0Service : FunctionService
    {
        private const string FUNCTION_MODEL_ID = "Config0Service";
        private const string SERVICE_ID = "Config0Service";
        private const string DeviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        private const string DeviceBrickPath = "DEV#Drive#DeviceModule.DD.Device";
        private const string SystemDeviceBrickPath = "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";
        /// <summary>
        /// Path to the CNFS parameter in the RAM configuration. It is used only to check that the
        /// parameter exists before it is read through _ramConfiguration.
        /// </summary>
        public const string _ConfParametersManagerPath = "MDL#DeviceParameters|CFG#RAM|PRM#CNFS";
        private readonly IConfiguration _ramConfiguration;
        private readonly DeviceBrick _deviceBrick;

        public Config0Service(IArchitectureElement serviceOwner)
            : base(FUNCTION_MODEL_ID, SERVICE_ID, serviceOwner)
        {
            // The owner must be a DeviceBrick, because its ParametersManager is read at once. A
            // missing DeviceParameters model leaves _ramConfiguration null, and
            // SetActiveConfiguration then does nothing.
            _deviceBrick = serviceOwner as DeviceBrick;
            IModel deviceParameterModel = _deviceBrick.ParametersManager.GetModel("DeviceParameters");
            if(deviceParameterModel != null)
                _ramConfiguration = deviceParameterModel.GetConfiguration("RAM");
        }

        /// <summary>
        /// Always reports true, whether or not the configuration changed.
        /// </summary>
        protected override bool ExecuteFunction()
       { 
            SetActiveConfiguration();
            return true;
        }

        public void SetActiveConfiguration()
        {
            if (_deviceBrick.ParametersManager.GetElement(_ConfParametersManagerPath) is IParameter && _ramConfiguration != null)
            {
                IAttribute activeConfiguration = _ramConfiguration.GetParameter("CNFS").GetAttribute("Value");
                if (activeConfiguration.AsString() != "CNF0")
                {
                    // Passes 1 to ChangeFrom with this service as the source. The CNF0 comparison
                    // above keeps the change from being made again.
                    activeConfiguration.ChangeFrom(this, 1, true);
                }
            }
        }
    }
}
