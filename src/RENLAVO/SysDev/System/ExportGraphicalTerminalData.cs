/*
 * Forwards export requests to the owning device: the constructor casts the owner to IDeviceBrick
 * and keeps it, and each execution runs that device's GetDataToExport service.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace RENLAVO.SysDev.System
{
    [DefaultService(true)]
    public class ExportGraphicalTerminalData : SynchronousService
    {
        private const string _ServiceID = "ExportGraphicalTerminalData";
        private readonly IDeviceBrick systemDevice;
        private const string _GetExportData = "GetDataToExport";


        public ExportGraphicalTerminalData(IArchitectureElement serviceOwner) : base("ExportGraphicalTerminalData", (IServiceOwner)serviceOwner)
        {
            systemDevice = (IDeviceBrick)serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // Returns the device service's result array as is. Any arguments passed to this
            // service are ignored.
            return systemDevice.ExecuteSynchronousDeviceService(_GetExportData);
        }
    }
}
