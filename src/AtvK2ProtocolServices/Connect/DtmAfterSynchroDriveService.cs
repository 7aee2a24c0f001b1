/*
 * Supplies the after-synchronization drive service with the shared list of services to start and
 * stop; all other behaviour comes from the base class.
 */
using System.Collections.Generic;
using AtvK2DtmConstants;
using ArchitectureLayer.Services;
using CommonDtmServices.Connect;

namespace AtvK2ProtocolServices.Connect
{
    public class DtmAfterSynchroDriveService : AfterSynchroDriveService
    {
        private const string ServiceId = "AfterConnectedMode";

        public DtmAfterSynchroDriveService(IServiceOwner serviceOwner)
            : base(serviceOwner)
        {
        }

        protected override List<string> ServicesToStartAndStop
        {
            get
            {
                return CommonServicesConstants.ServicesToStartAndStop;
            }

            // An assigned value goes to the base property, while the getter above keeps returning
            // the shared constant list.
            set
            {
                base.ServicesToStartAndStop = value;
            }
        }
    }
}
