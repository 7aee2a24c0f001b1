using System;
using System.Globalization;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations;

namespace FortisCommandServices.Commands
{
    /// <summary>
    /// Disconnect command service.
    /// Used to disconnect to a drive.
    /// </summary>
    public class FortisDisconnectCommandService : FortisCommandBaseService
    {
        #region Attributes

        /// <summary>
        /// Service id const.
        /// </summary>
        public const string ServiceId = "DisconnectCommandService";

        /// <summary>
        /// The current device.
        /// </summary>
        private readonly IDeviceBrick _currentDevice;

        /// <summary>
        /// Reset to false on a successful unlock so the UI stops showing local forcing after
        /// command is released.
        /// </summary>
        private ParametersManager.Valorizations.Attributes.IAttribute forcedLocalAttrib;        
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
        public FortisDisconnectCommandService(IArchitectureElement serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            // Owner is cast to the interface here, independent of the base class DeviceBrick cast.
            this._currentDevice = serviceOwner as IDeviceBrick;
            this._protocolsManager = _currentDevice == null ? null : _currentDevice.ProtocolsManager;


            // Assumes the owner is a DeviceBrick with a parent; otherwise the constructor throws.
            ParametersManager.Architecture.IParametersManagerPort environment = DeviceBrick.ParentDevice.ExtraDataParametersManager;

            if (environment != null)
            {
                ParametersManager.Valorizations.Model.IModel model = environment.GetModel("Environment");
                this.forcedLocalAttrib = model.GetConfiguration("ATVCommandState").GetParameter("State_LocalForcingActive").GetAttribute("command.state");
            }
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
			if( (_protocolsManager != null) && ( !_protocolsManager.IsInTimeout() ) )
            {
				// IsOnLine() → Is the device connected?
				if( this.IsOnline() )	// Then the TimeOut issue arises
				{	// command protocol unlock
					// Unlock is only sent when the device is online; offline, there is nothing to
					// release.
					object[] resultUnlock = _protocolsManager.ExecuteCommunicationService("UnlockDevice", null);
					// A failed unlock leaves IsCommandActive set, though the method still returns
					// true.
					if( (resultUnlock != null) && (bool)resultUnlock[0] )
					{
						FortisCommandServiceTool serviceTool = ServiceTool;
						if( serviceTool != null )
						{
							serviceTool.IsCommandActive = false;
							// Skipped if the environment model was missing when this service was
							// built.
							if( this.forcedLocalAttrib != null )
								this.forcedLocalAttrib.ChangeFrom(this, false, true);
						}
						
						// If the device is connected and if the command Unlock DV has succeeded
						// then the result of this service is true
						return (new object[] { true });
					} // if UnlockDevice is false
				}
				else	// If the device is not connected, no TO issue therefore we return true
				{
					// Offline counts as success: no unlock is needed.
					return (new object[] { true });
				}
            }
            else
            {
                string.Format(CultureInfo.InvariantCulture,
                              _ErrorMsgCanNotGetProtocolManager,
                              GetType().FullName,
                              _FunctionNameDoExecute);
            }

            // Every path returns true, even a timeout or a failed unlock.
            return (new object[] { true });
        }

        #endregion
    }
}
