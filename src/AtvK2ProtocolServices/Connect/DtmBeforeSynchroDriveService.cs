/*
 * Supplies the before-synchronization drive service with the same shared start-and-stop service
 * list as the after-synchronization service.
 */
using AtvK2DtmConstants;
using System.Collections.Generic;
using CommonDtmServices.Connect;
using ArchitectureLayer.Services;

namespace AtvK2ProtocolServices.Connect
{
    public class DtmBeforeSynchroDriveService : BeforeSynchroDriveService
    {
        private const string ServiceId = "BeforeConnectedMode";

        public DtmBeforeSynchroDriveService(IServiceOwner serviceOwner)
            : base(serviceOwner)
        {
        }

        /// <summary>
        /// Only the getter is overridden, so the list always comes from the shared constants.
        /// </summary>
        protected override List<string> ServicesToStartAndStop
        {
            get
            {
                return CommonServicesConstants.ServicesToStartAndStop;
            }
        }
    }
}
