using System.Collections.Generic;
using RENLAVO.SysDev.Architecture;

namespace AtsOptimumServicesCommon.BaseTransferService
{
    public partial class ConfigurationDataHandler
    {
        /// <summary>
        /// A system-level brick is swapped for its drive device brick, so the kernel and the
        /// parameter model come from the drive.
        /// </summary>
        private void Initialize()
        {
            if (_deviceBrick is SystemDeviceBrick systemDeviceBrick)
            {
                _deviceBrick = GetDeviceBrick(systemDeviceBrick);
            }

            _kernel = _deviceBrick?.Kernel;
            _parametersManagerPort = _deviceBrick?.ParametersManager;
            _deviceParameterModel = _parametersManagerPort?.GetModel("DeviceParameters");
            _dictionaryOfFileNamesAndTheirVersion = _deviceParameterModel?.GetSupportedFileDetails();

            // Files in this list are placed once under ConfCmn instead of in each profile folder.
            _confCommonFiles = new List<string> { "CfgCommonNotFactVar.cfg", "CfgCommonPrm.cfg",
                "CfgParametersProtectionVar.cfg", "CfgHmiConfigurationsNameVar.cfg", "CfgBaseNotFactVar.cfg" };
        }
    }
}
