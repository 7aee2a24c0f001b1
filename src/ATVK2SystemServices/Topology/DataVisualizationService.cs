using System;
using AtvK2DtmConstants;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace ATVK2SystemServices.Topology
{
    /// <summary>
    /// Asks the drive to show its visual localization and reports whether the drive confirmed it.
    /// </summary>
    public class DataVisualizationService : SynchronousService
    {
        #region Fields
        /// <summary>
        /// The system device
        /// </summary>
        private SystemDeviceBrick _systemDevice;
        #endregion Fields

        /// <summary>
        /// Initializes a new instance of the <see cref="DataVisualizationService"/> class.
        /// </summary>
        /// <param name="serviceOwner">The parent device brick</param>
        public DataVisualizationService(IServiceOwner serviceOwner)
            : base("DataVisualizationService", serviceOwner)
        {
            _systemDevice = serviceOwner as SystemDeviceBrick;
        }

        #region Methods

        #region Service method

        /// <summary>
        /// Indicate what this service do during the device visualization.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <returns>return false if the visual localization has failed.</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Defaults to false, so a missing device, a missing protocol manager, a bad reply or
            // an exception all report failure.
            object[] result = { false };
            try
            {
                // The check is on ProtocolManager, but the call uses ProtocolsManager.
                if (_systemDevice?.ProtocolManager != null)
                {
                    var persistReply = _systemDevice.ProtocolsManager.ExecuteCommunicationService("DeviceVisualLocalization");
                    // Success needs a first reply element that is a boolean true. Any other reply
                    // counts as failure.
                    if (persistReply != null &&
                        persistReply.Length > 0 &&
                        persistReply[0] is bool &&
                        (bool) persistReply[0])
                    {
                        result[0] = true;
                    }
                }
            }
            catch (Exception exc)
            {
            }
            return result;
        }

        #endregion Service method
        #endregion Methods
    }
}
