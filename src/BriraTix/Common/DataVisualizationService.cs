/*
 * Runs the DeviceVisualLocalization communication service through the owning system device's
 * protocol manager and returns a one-element array saying whether that call answered true.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace BriraTix.Common
{
    public class DataVisualizationService : SynchronousService
    {
        private SystemDeviceBrick systemDevice;

        public DataVisualizationService(IServiceOwner serviceOwner)
          : base("DataVisualizationService", serviceOwner)
        {
            // An owner that is not a SystemDeviceBrick leaves this null, and DoExecute then
            // returns false without calling anything.
            systemDevice = serviceOwner as SystemDeviceBrick;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            object[] resultCommand = new object[] { false };

            if (systemDevice != null && systemDevice.ProtocolManager != null)
            {
                object[] serviceResult = systemDevice.ProtocolsManager.ExecuteCommunicationService("DeviceVisualLocalization", new object[] { });
                
                // Any reply other than a leading boolean true leaves the result false, including a
                // null or empty reply.
                if (serviceResult != null && serviceResult.Length > 0 && serviceResult[0] is bool && (bool)serviceResult[0])
                {
                    resultCommand[0] = true;
                }
            }
            return resultCommand;
        }
    }
}
