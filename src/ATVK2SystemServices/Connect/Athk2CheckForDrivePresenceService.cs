/*
 * Configures the base drive-presence check for this device: it reports a fixed check interval,
 * identifies the drive by the kernel's domain id, and on each step stops itself once the device's
 * protocol manager reports a timeout.
 */
using ATVK2SystemServices.Properties;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using System;

namespace ATVK2SystemServices.Connect
{
    [DefaultService(false)]
    internal class Athk2CheckForDrivePresenceService : CheckForDrivePresenceService
    {
        private const int CheckInterval = 2000;

        public Athk2CheckForDrivePresenceService(IServiceOwner serviceOwner) : base(serviceOwner)
        {

        }

        public override int GetCheckInterval()
        {
            return CheckInterval;
        }

        public override string GetDriveIdentifier()
        {
            // Falls back to the fixed identifier "K2" when no kernel is attached, so a null kernel
            // is never dereferenced.
            var driveIdentifier = m_systemDevice.Kernel == null ? "K2" : m_systemDevice.Kernel.DomainId;
            return driveIdentifier;
        }

        protected override void DoOneStep()
        {
            // Any exception, including a failed cast of m_systemDevice to DeviceBrick, is
            // swallowed, so this step never throws.
            try
            {
                //checking to see if the protocol manager has an Exception over a limited time 
                if (((DeviceBrick)m_systemDevice).ProtocolManager != null && ((DeviceBrick)m_systemDevice).ProtocolManager.IsInTimeout())
                {
                    //Stop device presence check service.
                    base.Stop();
                }
            }
            catch (Exception)
            {
                // do nothing.
            }
        }
    }
}
