/*
 * Specializes the drive-presence check. It reports a 2000 ms check interval and names the drive by
 * the kernel's domain id, or by a fixed id when no kernel is attached. On each step it stops the
 * check once the protocol manager reports a timeout.
 */
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using ParametersManager.Valorizations.Attributes;
using System;

namespace AtsBasicSystemServices.Connect
{
    [DefaultService(false)]
    internal class AtsBasicCheckForDrivePresenceService : CheckForDrivePresenceService
    {
        /// <summary>
        /// Interval in milliseconds, handed to the base class through GetCheckInterval.
        /// </summary>
        private const int CheckInterval = 2000;
        private const string DomainID = "ATS430";

        public AtsBasicCheckForDrivePresenceService(ArchitectureLayer.Services.IServiceOwner serviceOwner) : base(serviceOwner)
        {
        }

        public override int GetCheckInterval() 
        {
            return CheckInterval;
        }

        public override string GetDriveIdentifier() {

            // Without a kernel the constant DomainID is returned, so a missing kernel still yields
            // an identifier.
            if (m_systemDevice.Kernel == null)
            {
                return DomainID;
            }
            return m_systemDevice.Kernel.DomainId;
        }

        protected override void DoOneStep()
        {
            try
            {
                // Any exception from the timeout query is swallowed, and the check keeps running.
                if (m_systemDevice.ProtocolManager != null && m_systemDevice.ProtocolManager.IsInTimeout())
                {
                    this.Stop();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
