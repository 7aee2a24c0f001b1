/*
 * Reboots the device by reusing DriveRebootService's confirm-write-reset flow. It registers under
 * its own id and writes 1 to the parameter "RP" in place of the base defaults.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using Attribute = ParametersManager.Valorizations.Attributes.Attribute;



// ReSharper disable once CheckNamespace
namespace CommonDtmFunctions.DeviceReboot
{
    public class CommonDeviceRebootService : DriveRebootService
    {
        #region Private constants
        private const string serviceId = "CommonDeviceRebootService";
        #endregion
        #region Constructor
        public CommonDeviceRebootService(IArchitectureElement serviceOwner) : 
            base(serviceId, serviceId, serviceOwner)
        {
        }
        /// <summary>
        /// These two overrides are the only change from the base class. ExecuteFunction reads them
        /// to choose which RAM parameter gets written and with what value.
        /// </summary>
        protected override string ParameterForRestartOperation => "RP";
        protected override int ParameterValueForRestartOperation => 1;
        #endregion
    }
}
