using System.Text;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.SysDev.System;
using DriveTransportServices.DriveTransportTypes;

namespace BriraTix.Connect
{
    /// <summary>
    /// FortisCheckForDrivePresenceService overrides the standard CheckForDrivePresenceService in order to provide the product
    /// identifier which is read from the drive.
    /// </summary>
    [DefaultService(false)]
    class FortisCheckForDrivePresenceService : CheckForDrivePresenceService
    {
        /// <summary>
        /// Milliseconds between presence checks.
        /// </summary>
        private const int checkInterval = 2000;
        private const string readObjectsActionID = "ReadObjects";
        private const ushort statusIndex = 0;
        private const ushort resultIndex = 1;
        private const ushort productCodeId = 1;
        private const ushort productCodeIndex = 0;
        private const int expectedResultLength = 1;
        private const int retryCount = 3;
        private bool _isDtrModeEnabled;
        /// <summary>
        /// The read request asks for a single object, the product code. That is why exactly one
        /// read result is expected.
        /// </summary>
        private readonly object[] identityobjectIds = new object[] { productCodeId };
        private string produtReference = string.Empty;

        /// <summary>
        /// Get Check interval
        /// </summary>
        /// <returns></returns>
        public override int GetCheckInterval()
        {
            return checkInterval;
        }

        /// <summary>
        /// FortisCheckForDrivePresenceService constructor.
        /// </summary>
        /// <param name="serviceOwner"></param>
        public FortisCheckForDrivePresenceService(ArchitectureLayer.Services.IServiceOwner serviceOwner) : base(serviceOwner)
        {
        }

        /// <summary>
        /// Gets the product identifier by reading the product code object from the drive.
        /// </summary>
        public override string GetDriveIdentifier()
        {
            // Reset on each call. Null is returned when no device exists, on timeout, or when
            // every attempt fails.
            produtReference = null;
            
            if (m_systemDevice != null)
            {                
                // If there is a communication error, retry reading the product code 3 times.
                var retry = 0;
                // Failed or empty reads count as retries; in recovery mode an empty product code
                // answers at once.
                while (retry < retryCount)
                {
                    if (m_systemDevice.ProtocolManager.IsInTimeout())
                    {
                        break;
                    }
                    // Recovery mode is re-read on each attempt, because it decides the answer when
                    // the drive returns an empty product code.
                    _isDtrModeEnabled = m_systemDevice.ExtraDataParametersManager.GetAttribute(@"MDL#Environment|CFG#ApplicativeStates|ATB#DeviceRecoveryMode").AsBoolean(); 
                    var executionResult = m_systemDevice.ProtocolsManager.ExecuteCommunicationService(readObjectsActionID, identityobjectIds);

                    // A valid reply has two elements: a bool status at index 0 and the read
                    // results at index 1.
                    if (executionResult != null && executionResult.Length == 2 && executionResult[statusIndex] is bool)
                    {
                        var readResults = executionResult[resultIndex] as ReadObjectResult[];
                        if (readResults != null && readResults.Length == expectedResultLength)
                        {
                            if ((readResults[productCodeIndex].value != null) && (readResults[productCodeIndex].value.Length != 0))
                            {
                                // The raw product code bytes are decoded as ASCII text.
                                string productCode = Encoding.ASCII.GetString(readResults[productCodeIndex].value);
                                produtReference = productCode;
                                if (!string.IsNullOrEmpty(produtReference))
                                {
                                    break;
                                }
                                
                                retry++;
                            }
                            else
                            {
                                if (_isDtrModeEnabled == true)
                                {
                                    // In recovery mode an empty product code yields this fixed
                                    // identifier instead of retrying.
                                    return "ATV9";
                                }

                                retry++;
                            }
                        }
                        else
                        {
                            retry++;
                        }
                    }
                    else
                    {
                        retry++;
                    }
                }
            }

            return produtReference;
        }

        /// <summary>
        /// Stops the check when the communication is in timeout.
        /// </summary>
        protected override void DoOneStep()
        {
            // Once the communication is in timeout the presence loop stops itself.
            if (m_systemDevice.ProtocolManager != null)
            {
                // If the communication is in timeout the check of the drive presence needs to stop.
                if (m_systemDevice.ProtocolManager.IsInTimeout())
                {
                    Stop();
                }
            }
        }

    }
}
