/*
 * Resolves, once at construction, the parameters manager port of the drive device module from the
 * given system device brick, looking it up by the kernel's domain id plus a fixed model path.
 */
using System;
using CommonParametersManager;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using ParametersManager.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.ProtMgr.Architecture;
using AtsBasicSystemServices.ServiceHelper;
using AtsBasicSystemServices.Properties;

namespace AtsBasicSystemServices
{
    public class ActionRequestHandler
    {
        #region variables
        IDtmParametersManagerPort _atsBasicParameterManagerPort;
        ParametersManager.Valorizations.Model.IModel _deviceParameterModel;
        private readonly DeviceBrick _systemDeviceBrick;
        #endregion
        // variable to store the System device brick
        #region Constructor
        public ActionRequestHandler(DeviceBrick systemDeviceBrick)
        {
            // Any exception during the lookup is swallowed, so the handler is still created and
            // the port stays null.
            try
            {
                _systemDeviceBrick = systemDeviceBrick;
                Initialize();
            }
            catch (Exception)
            {

            }
        }
        #endregion
        private void Initialize()
        {
            // A null brick skips the lookup entirely, leaving the port null.
            if (_systemDeviceBrick != null)
            {
                const string parameterModelPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";
                // The null-conditional and the "as" cast leave the port null when no element
                // exists at that path or its port is not an IDtmParametersManagerPort.
                _atsBasicParameterManagerPort = _systemDeviceBrick.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(_systemDeviceBrick.Kernel.DomainId + parameterModelPath)?.parameterManagerPort as IDtmParametersManagerPort;
            }
        }
    }
}
