using ArchitectureLayer.Architecture;
using System.Collections.Generic;

namespace RENLAVO.ProtMgr.Architecture
{
    /// <summary>
    /// ProtocolsManagerPort class
    /// </summary>
    public class ProtocolsManagerPort : FunctionalPort, IProtocolsManagerPort
    {

        #region Fields
        /// <summary>
        /// Every member of the port forwards to this brick, with no state of its own.
        /// </summary>
        private readonly ProtocolsManagerBrick protocolsManagerBrickOwner;
        #endregion

        #region Main methods
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="portOwner">architecture element holding this port.</param>
        public ProtocolsManagerPort(ProtocolsManagerBrick portOwner)
            : base(portOwner)
        {
            this.protocolsManagerBrickOwner = portOwner;
        }


        protected override void DoRelease()
        {
        }
        #endregion

        #region IProtocolsManagerPort Members
        /// <summary>
        /// Execute a communication protocol dedicated service (generaly installed on a logicalprotocol).
        /// </summary>
        /// <param name="serviceId">Service Id to execute</param>
        /// <param name="arguments">Service arguments to use</param>
        /// <returns>Service execution result</returns>
        public object[] ExecuteCommunicationService(string serviceId, params object[] arguments)
        {
            return this.protocolsManagerBrickOwner.ExecuteCommunicationService(serviceId, arguments);
        }



        /// <summary>
        /// Execute a communication protocol dedicated service (generaly installed on a logicalprotocol).
        /// </summary>
        /// <param name="serviceId">Service Id to execute</param>
        /// <param name="arguments">Service arguments to use</param>
        /// <returns>Service execution result</returns>
        public object[] ExecutePhysicalRequest(string serviceId, params object[] arguments)
        {
            return this.protocolsManagerBrickOwner.ExecutePhysicalRequest(serviceId, arguments);
        }


        ///<summary>
        /// Returns current protocol id.
        ///</summary>
        public string GetActiveProtocol()
        {
            return this.protocolsManagerBrickOwner.GetActiveProtocol();
        }

        /// <summary>
        /// Returns phycal protocol id.
        /// </summary>
        public string GetWorkingPhysicalProtocol()
        {
            return this.protocolsManagerBrickOwner.GetWorkingPhysicalProtocol();
        }

        public void SetCommunicationFrameSizeReduced(bool value)
        {
            this.protocolsManagerBrickOwner.SetCommunicationFrameSizeReduced(value);
        }

        /// <summary>
        /// Add protocols chains to communication protocols from a XML representation
        /// of it.
        /// </summary>
        /// <param name="xmlProtocolsChains">XML code representing a list of 
        /// chains to add. This XML code must be conform to the protocols chains
        /// XML schema.</param>
        public void AddProtocolChains(string xmlProtocolsChains)
        {
            this.protocolsManagerBrickOwner.AddProtocolChains(xmlProtocolsChains);
        }

        /// <summary>
        /// Remove protocols chains to communication protocols from a XML representation
        /// of it.
        /// </summary>
        /// <param name="xmlProtocolsChains">XML code representing a list of 
        /// chains to remove. This XML code must be conform to the ChainsToRemove
        /// XML schema. The physicalProtocol Id must be registred with the AddProtocolChains method.</param>
        public void RemoveProtocolChains(string xmlProtocolsChains)
        {
            this.protocolsManagerBrickOwner.RemoveProtocolChains(xmlProtocolsChains);
        }

        /// <summary>
        /// Set last used communication protocol. Data will be exchanged with this protocol
        /// after this call.
        /// </summary>
        /// <param name="protocolId">Protocol Id to use in further communications</param>
        /// <returns>Protocol is choosen to be used in further communications.</returns>
        public bool SetWorkingPhysicalProtocol(string protocolId)
        {
            return this.protocolsManagerBrickOwner.SetWorkingPhysicalProtocol(protocolId);
        }

        /// <summary>
        /// Lock communication usage.
        /// </summary>
        /// <returns></returns>
        public bool LockProtocol()
        {
            return this.protocolsManagerBrickOwner.LockProtocol();
        }

        /// <summary>
        /// Unlock communication usage.
        /// </summary>
        public void ReleaseProtocolLock()
        {
            this.protocolsManagerBrickOwner.ReleaseProtocolLock();
        }

        /// <summary>
        /// Request communication protocol switch. Communication must be released to enter effectively
        /// in switch state.
        /// </summary>
        /// <returns>Already released communication protocol or not.</returns>
        public bool RequestToReleaseProtocol()
        {
            return this.protocolsManagerBrickOwner.RequestToReleaseProtocol();
        }

        /// <summary>
        /// Returns last error code.
        /// </summary>
        /// <returns>Last error code.</returns>
        public string GetLastErrorCode()
        {
            return this.protocolsManagerBrickOwner.GetLastErrorCode();
        }

        /// <summary>
        /// Returns last error.
        /// </summary>
        /// <returns>Last error.</returns>
        public string GetLastError()
        {
            return this.protocolsManagerBrickOwner.GetLastError();
        }

        /// <summary>
        /// Returns last error description.
        /// </summary>
        /// <returns>Last error description.</returns>
        public string GetLastErrorDescription()
        {
            return this.protocolsManagerBrickOwner.GetLastErrorDescription();
        }

        /// <summary>
        /// Initialise communication between computer and instrument.
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public object[] Connect(params object[] arguments)
        {
            return this.protocolsManagerBrickOwner.Connect(arguments);
        }



        /// <summary>
        /// Initialise communication between computer and instrument.
        /// </summary>
        /// <param name="isPhysicalRequest"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public object[] Connect(bool isPhysicalRequest, params object[] arguments)
        {
            return this.protocolsManagerBrickOwner.Connect(isPhysicalRequest, arguments);
        }

        /// <summary>
        /// Stop communication between computer and instrument.
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns> 
        public object[] Disconnect(params object[] arguments)
        {
            return this.protocolsManagerBrickOwner.Disconnect(arguments);
        }

        /// <summary>
        /// Stop communication between computer and instrument.
        /// </summary>
        /// <param name="isPhysicalRequest"></param>
        /// <param name="arguments"></param>
        /// <returns></returns> 
        public object[] Disconnect(bool isPhysicalRequest, params object[] arguments)
        {
            return this.protocolsManagerBrickOwner.Disconnect(isPhysicalRequest, arguments);
        }

        /// <summary>
        /// Abort communication between computer and instrument.May be called only by DOs that are called in Prepare to release communication.
        /// </summary>
        /// <param name="arguments"></param>
        public void Abort(params object[] arguments)
        {
            this.protocolsManagerBrickOwner.Abort(arguments);
        } 

        /// <summary>
        /// Get a list of available physical the specified protocol is bound to.
        /// </summary>
        /// <returns>List of available physical the specified protocol is bound to.</returns>
        public ICollection<string> GetPhysicalProtocolsList()
        {
            return this.protocolsManagerBrickOwner.GetPhysicalProtocolsList();
        }

        public bool SetUserConnectionInfo(string connectionInfoBuffer)
        { 
            return this.protocolsManagerBrickOwner.SetUserConnectionInfo(connectionInfoBuffer);
        }

        public string GetUserConnectionInfoAsString()
        {
            return this.protocolsManagerBrickOwner.GetUserConnectionInfoAsString();
        }

        public object[] GetUserConnectionInfoAsObjects()
        {
            return this.protocolsManagerBrickOwner.GetUserConnectionInfoAsObjects();
        }

        public bool IsInTimeout()
        {
            // This is a method, while the timeout flag on the brick is a property. It reads the
            // brick's flag directly.
            return this.protocolsManagerBrickOwner.IsInTimeout;
        }

        public void SetTimeoutFlag(bool timeOutState)
        {
            // While this flag is true, Connect on the brick returns null without trying.
            // Disconnect is not affected.
            this.protocolsManagerBrickOwner.IsInTimeout = timeOutState;
        }
        public void SetPrepareToReleaseCommunicationCallInProgress(bool isPrepareToReleaseCommunicationInProgress)
        {
            // Only stored and read back here. The brick itself never checks this flag.
            this.protocolsManagerBrickOwner.IsPrepareToReleaseCommunicationInProgress = isPrepareToReleaseCommunicationInProgress;
        }

        public bool IsPrepareToReleaseCommunicationInProgress()
        {
            return this.protocolsManagerBrickOwner.IsPrepareToReleaseCommunicationInProgress;
        }
        #endregion

    }
}
