/*
 * Supplies the two settings the base drive-presence check asks for: a fixed interval of 1000, and
 * the owning device brick's DeviceId as the identifier of the drive to look for.
 */
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;

using System;
using RENLAVO.SysDev.Architecture;

namespace RENLAVO.SysDev.System
{
    [DefaultService(true)]
    public class SystemCheckForDrivePresenceService : CheckForDrivePresenceService
    {
        #region Constants
        private const int           _CHECK_INTERVAL = 1000;
        #endregion
        #region Variables
        private readonly DeviceBrick deviceBrick;
        #endregion
        #region Initialization
        public SystemCheckForDrivePresenceService(IServiceOwner serviceOwner) : base(serviceOwner)
        {
            // This is a direct cast, so an owner that is not a DeviceBrick throws
            // InvalidCastException here, at construction.
            this.deviceBrick = (DeviceBrick)serviceOwner;
        }
        #endregion
        #region Operating - CheckForDrivePresenceService
        public override int         GetCheckInterval()
        {
            return SystemCheckForDrivePresenceService._CHECK_INTERVAL;
        }

        public override String      GetDriveIdentifier()
        {
            return this.deviceBrick.DeviceId;
        }
        #endregion
    }
}
