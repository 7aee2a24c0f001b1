/*
 * Sets the drive's active configuration to CNF2 by writing the CNFS parameter of the RAM
 * configuration. The RAM configuration is looked up once in the constructor. Each execution checks
 * again that CNFS resolves as a parameter before reading or writing it, and ExecuteFunction
 * reports true even when nothing is written.
 */
using ArchitectureLayer.Architecture;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmFunctions.MultiConfiguration
{
    /// <summary>
    /// Function that sets the active configuration to CNF2.
    /// </summary>
    public class Config2Service : FunctionService
    {
        private const string FUNCTION_MODEL_ID = "Config2Service";
        private const string SERVICE_ID = "Config2Service";
        public const string _ConfParametersManagerPath = "MDL#DeviceParameters|CFG#RAM|PRM#CNFS";

        private readonly DeviceBrick _deviceBrick;
        private readonly IConfiguration _ramConfiguration;

        public Config2Service(IArchitectureElement serviceOwner)
            : base(FUNCTION_MODEL_ID, SERVICE_ID, serviceOwner)
        {
            // A non-DeviceBrick owner leaves this null, and the next line then throws.
            _deviceBrick = serviceOwner as DeviceBrick;
            IModel deviceParameterModel = _deviceBrick.ParametersManager.GetModel("DeviceParameters");
            // A missing DeviceParameters model leaves _ramConfiguration null, which turns
            // SetActiveConfiguration into a no-op.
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
            // The path lookup and the null check together guard the CNFS read below.
            if (_deviceBrick.ParametersManager.GetElement(_ConfParametersManagerPath) is IParameter && _ramConfiguration != null)
            {
                IAttribute activeConfiguration = _ramConfiguration.GetParameter("CNFS").GetAttribute("Value");
                // CNF2 is written as value 3. Nothing is written if CNF2 is already active.
                if (activeConfiguration.AsString() != "CNF2")
                {
                    activeConfiguration.ChangeFrom(this, 3, true);
                }
            }
        }
    }
}
