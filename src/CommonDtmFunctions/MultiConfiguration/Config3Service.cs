/*
 * Switches the drive's active configuration to CNF3 when run as a function. It works like the CNF0
 * service but passes 4 to ChangeFrom. The constructor also finds the system device brick by domain
 * id and reads its Synchronized state attribute into _isSynchroMode. Each lookup tolerates a
 * missing element and leaves the matching field null.
 */
using System;
using ArchitectureLayer.Architecture;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmFunctions.MultiConfiguration
{
    public class Config3Service : FunctionService
    {
        private const string FUNCTION_MODEL_ID = "Config3Service";
        private const string SERVICE_ID = "Config3Service";
        public const string _ConfParametersManagerPath = "MDL#DeviceParameters|CFG#RAM|PRM#CNFS";
        private const string SYNC_ATTR_PATH = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
        private const string SystemDeviceBrickPath = "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";
        private readonly DeviceBrick _deviceBrick;
        private readonly IConfiguration _ramConfiguration;
        private readonly IAttribute _isSynchroMode;
        private readonly IDeviceBrick _systemDevice;

        public Config3Service(IArchitectureElement serviceOwner)
            : base(FUNCTION_MODEL_ID, SERVICE_ID, serviceOwner)
        {
            _deviceBrick = serviceOwner as DeviceBrick;
            // An owner that is not a DeviceBrick leaves every field null, and
            // SetActiveConfiguration then does nothing.
            if (_deviceBrick != null)
            {
                string domainId = _deviceBrick.Kernel.DomainId;
                _systemDevice = _deviceBrick.Kernel.ElementsProvider.GetElement<DeviceBrick>(domainId + SystemDeviceBrickPath);
                if (_systemDevice != null)
                {
                    _isSynchroMode = _systemDevice.ExtraDataParametersManager.GetAttribute(SYNC_ATTR_PATH);
                }
                IModel deviceParameterModel = _deviceBrick.ParametersManager.GetModel("DeviceParameters");
                if(deviceParameterModel != null)
                    _ramConfiguration = deviceParameterModel.GetConfiguration("RAM");
            }
        }

        /// <summary>
        /// Always reports true, whether or not a change was made.
        /// </summary>
        protected override bool ExecuteFunction()
        {
            SetActiveConfiguration();
            return true;
        }

        public void SetActiveConfiguration()
        {  
            // _ramConfiguration is tested first. It is only ever set when _deviceBrick is
            // non-null, so a null _deviceBrick is not dereferenced. The CNFS path must also
            // resolve to a parameter.
            if (_ramConfiguration != null && _deviceBrick.ParametersManager.GetElement(_ConfParametersManagerPath) is IParameter)
            {
                IAttribute activeConfiguration = _ramConfiguration.GetParameter("CNFS").GetAttribute("Value");
                // With a null attribute the comparison is true, but the null-conditional
                // ChangeFrom is skipped, so nothing changes. Otherwise the value changes only when
                // it does not already read CNF3.
                if (activeConfiguration?.AsString() != "CNF3")
                {
                    activeConfiguration?.ChangeFrom(this, 4, true);
                }
            }
        }
    }
}
