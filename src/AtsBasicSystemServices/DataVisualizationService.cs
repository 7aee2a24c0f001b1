/*
 * Asks the owning system device's protocol layer to run its "DeviceVisualLocalization"
 * communication service and turns the outcome into a one-element result array.
 */
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace AtsBasicSystemServices
{
    public class DataVisualizationService : SynchronousService
    {
        RENLAVO.SysDev.Architecture.SystemDeviceBrick _systemDevice;
        #region Constructor

        public DataVisualizationService(ArchitectureLayer.Services.IServiceOwner serviceOwner) : base("DataVisualizationService", serviceOwner)
        {
            // The as-cast leaves the field null for any other owner type, and DoExecute then skips
            // the protocol call.
            _systemDevice = serviceOwner as RENLAVO.SysDev.Architecture.SystemDeviceBrick;
        }

        #endregion

        #region overided Methods

        protected override object[] DoExecute(params object[] arguments)
        {
            // Stays false unless the protocol call returns a non-empty array whose first element
            // is the boolean true; null, empty or non-boolean replies all yield { false }.
            var results = new object[] { false };

            if (_systemDevice?.ProtocolManager != null)
            {
                var protResults = _systemDevice.ProtocolsManager.ExecuteCommunicationService("DeviceVisualLocalization");

                if (protResults != null && protResults.Length > 0 && protResults[0] is bool)
                {
                    if((bool)protResults[0])
                        results[0] = true;
                }
               
            }

            return results;
        }

        #endregion
    }
}
