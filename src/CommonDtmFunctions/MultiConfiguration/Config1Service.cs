/*
 * Switches the drive's CNFS parameter in the RAM configuration to CNF1 when run as a function. The
 * constructor resolves the RAM configuration once from the owner's DeviceParameters model.
 * SetActiveConfiguration then checks that CNFS exists at the parameter-manager path before reading
 * its Value attribute and changing it if needed. ExecuteFunction returns true in every case, so
 * callers cannot tell whether a write happened.
 */
using ArchitectureLayer.Architecture;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using GUILibraryInterfaces.DialogBox;
using CommonDtmFunctions;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;

namespace CommonDtmFunctions.MultiConfiguration
{
    /// <summary>
    /// Function that sets the active configuration to CNF1. It follows the same pattern as
    /// Config0Service.
    /// </summary>
    public class Config1Service : FunctionService
    {
        private readonly DeviceBrick _deviceBrick;
        private const string FUNCTION_MODEL_ID = "Config1Service";
        private const string SERVICE_ID = "Config1Service";
        public const string _ConfParametersManagerPath = "MDL#DeviceParameters|CFG#RAM|PRM#CNFS";
        private readonly IConfiguration _ramConfiguration;

        public Config1Service(IArchitectureElement serviceOwner)
            : base(FUNCTION_MODEL_ID, SERVICE_ID, serviceOwner)
        {
            // The owner must be a DeviceBrick, because the next line dereferences it without a
            // null check.
            _deviceBrick = serviceOwner as DeviceBrick;
            IModel deviceParameterModel = _deviceBrick.ParametersManager.GetModel("DeviceParameters");
            // Without a DeviceParameters model, _ramConfiguration stays null and every later
            // SetActiveConfiguration call does nothing.
            if (deviceParameterModel != null)
                _ramConfiguration = deviceParameterModel.GetConfiguration("RAM");
        }

        protected override bool ExecuteFunction()
        {
            SetActiveConfiguration();
            return true;
        }

        public void SetActiveConfiguration()
        {

            // Both conditions must hold before GetParameter("CNFS") is called on the RAM
            // configuration below.
            if (_deviceBrick.ParametersManager.GetElement(_ConfParametersManagerPath) is IParameter && _ramConfiguration != null)
            {
                IAttribute activeConfiguration = _ramConfiguration.GetParameter("CNFS").GetAttribute("Value");
                // CNF1 is written as value 2, which is the index plus one. Nothing is written if
                // it is already active.
                if (activeConfiguration.AsString() != "CNF1")
                {   
                    activeConfiguration.ChangeFrom(this, 2, true);
                }
            }
        }
    }
}
