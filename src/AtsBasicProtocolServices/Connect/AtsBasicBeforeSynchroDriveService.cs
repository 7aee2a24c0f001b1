using System.Collections.Generic;
using ArchitectureLayer.Services;
using AtsBasicDtmConstants;
using CommonDtmServices.Connect;

namespace AtsBasicProtocolServices.Connect
{
    /// <summary>
    /// Before connected mode on the AtsBasic drive: opens the session and starts the services the
    /// AtsBasic constants list, which AfterSynchroDriveService stops.
    /// </summary>
    public class AtsBasicBeforeSynchroDriveService : BeforeSynchroDriveService
    {
        #region Constructor

        public AtsBasicBeforeSynchroDriveService(IServiceOwner serviceOwner)
            : base(serviceOwner)
        {
        }

        #endregion

        protected override List<string> ServicesToStartAndStop
        {
            get
            {
                return CommonServicesConstants.ServicesToStartAndStop;
            }
        }
    }
}
