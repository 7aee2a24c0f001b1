/*
 * Opens a command session on the drive that owns this service. If its protocols manager is present
 * and not in timeout, it asks for the command status and then locks the device, and each step
 * proceeds only when the reply's first element is true. On success it sets IsCommandActive in the
 * shared tool, which the background service checks before publishing the forced-local state and
 * which the disconnect service clears.
 */
using System.Globalization;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;

namespace FortisCommandServices.Commands
{
    /// <summary>
    /// Connect command service.
    /// Used to connect to a drive.
    /// </summary>
    public class FortisCommandConnectService : FortisCommandBaseService
    {
        #region Attributes

        /// <summary>
        /// Service id const.
        /// </summary>
        public const string ServiceId = "ConnectCommandService";

        /// <summary>
        /// The current device.
        /// </summary>
        private readonly IDeviceBrick _currentDevice;
        
        /// <summary>
        /// The current protocol manager.
        /// </summary>
        private readonly IProtocolsManagerPort _protocolsManager;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceOwner">service owner</param>
        public FortisCommandConnectService(IArchitectureElement serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            // A null owner, or one that is not an IDeviceBrick, leaves the protocols manager null,
            // so every DoExecute call returns false.
            _currentDevice = serviceOwner as IDeviceBrick;
			_protocolsManager = _currentDevice == null ? null : _currentDevice.ProtocolsManager;
        }

        #endregion

        #region IService implementation

        /// <summary>
        /// Really performs the service work.
        /// </summary>
        /// <param name="arguments">service entry</param>
        /// <returns>service result(true if is synchronized, else false)</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            bool result = false;

			if( (_protocolsManager != null) && ( !_protocolsManager.IsInTimeout() ) )
            {
                // command protocol status
                object[] resultStatus = _protocolsManager.ExecuteCommunicationService("GetCommandStatus", null);
                // A non-null reply must hold a bool in element 0, which is cast without a length
                // check.
                if (resultStatus == null || !(bool)resultStatus[0])
                {
                    string.Format(CultureInfo.InvariantCulture, _ErrorMsgCanNotGetCommunicationResultData, GetType().FullName, _FunctionNameDoExecute);
                }
                else
                {
                    // command protocol lock
                    object[] resultUnlock = _protocolsManager.ExecuteCommunicationService("LockDevice", null);
                    if (resultUnlock == null || !(bool)resultUnlock[0])
                    {
                        string.Format(CultureInfo.InvariantCulture, _ErrorMsgCanNotGetCommunicationResultData, GetType().FullName, _FunctionNameDoExecute);
                    }
                    else
                    {
                        // True is reported only after both the status request and the lock
                        // succeed; a failed lock leaves IsCommandActive unchanged.
                        result = true;
                        FortisCommandServiceTool serviceTool = ServiceTool;
                        if (serviceTool != null)
                        {
                            serviceTool.IsCommandActive = true;
                        }
                    }
                }
            }
            else
            {
                string.Format(CultureInfo.InvariantCulture, _ErrorMsgCanNotGetCommunicationResultData, GetType().FullName, _FunctionNameDoExecute);               
            }

            // The result is always a one-element array, and false covers a timeout, a missing
            // manager and either failed reply.
            return new object[] { result };
        }

      
        #endregion
    }
}
