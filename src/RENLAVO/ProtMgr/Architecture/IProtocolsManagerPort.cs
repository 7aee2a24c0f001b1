namespace RENLAVO.ProtMgr.Architecture
{
    /// <summary>
    /// The port contract of the protocols manager. Callers that send services should take
    /// LockProtocol, and release it, around their use of the link.
    /// </summary>
    public interface IProtocolsManagerPort : ArchitectureLayer.Architecture.IFunctionalPort
    {
        /// <summary>
        /// Execute a communication protocol dedicated service (generaly installed on a logicalprotocol).
        /// </summary>
        /// <param name="serviceId">Service Id to execute</param>
        /// <param name="arguments">Service arguments to use</param>
        /// <returns>Service execution result</returns>
        object[] ExecuteCommunicationService(string serviceId, params object[] arguments);

        /// <param name="serviceId">Service id to execute.</param>
        /// <param name="arguments">Service arguments to use.</param>
        /// <returns>Service execution result.</returns>
        object[] ExecutePhysicalRequest(string serviceId, params object[] arguments);

        /// <summary>
        /// Initialise communication between computer and instrument.
        /// </summary>
        /// <param name="arguments">Initialization parameters.</param> 
        /// <returns>-</returns>
        object[] Connect(params object[] arguments);

        /// <summary>
        /// Initialise communication between computer and instrument.
        /// </summary>
        /// <param name="isPhysicalRequest"> indicate if it's a physical connexion (exple :Opening FBI6 port)</param>
        /// <param name="arguments">Initialization parameters.</param> 
        /// <returns>-</returns>
        object[] Connect(bool isPhysicalRequest, params object[] arguments);

        /// <summary>
        /// This takes effect only on one particular physical link. On all other links the frame
        /// size stays at full size.
        /// </summary>
        void SetCommunicationFrameSizeReduced(bool value);

        /// <summary>
        /// Stop communication between computer and instrument.
        /// </summary>
        /// <param name="arguments">Initialization parameters.</param> 
        /// <returns>-</returns>
        object[] Disconnect(params object[] arguments);

        /// <summary>
        /// Stop communication between computer and instrument.
        /// </summary>
        /// <param name="isPhysicalRequest"> indicate if it's a physical deconnexion (exple :closing FBI6 port)</param>
        /// <param name="arguments">Initialization parameters.</param> 
        /// <returns>-</returns>
        object[] Disconnect(bool isPhysicalRequest, params object[] arguments);

        /// <summary>
        /// Abort communication between computer and instrument.May be called only by DOs that are called in Prepare to release communication.
        /// </summary>
        /// <param name="arguments">Initialization parameters.</param>
        void Abort(params object[] arguments);

        /// <summary>
        /// Get a list of physical protocols.
        /// </summary>
        /// <returns>List of available physical the specified protocol is bound to.</returns>
        System.Collections.Generic.ICollection<string> GetPhysicalProtocolsList();

        /// <summary>
        /// Indicates if there is a physical protocol in use
        /// </summary>
        string GetWorkingPhysicalProtocol();

        /// <summary>
        /// Set last used communication protocol. Data will be exchanged with this protocol
        /// after this call.
        /// </summary>
        /// <param name="protocolId">Physical protocol to use for communication</param>
        /// <returns>Physical protocol is choosen to be used for the communication.</returns>
        bool SetWorkingPhysicalProtocol(string protocolId);

        /// <summary>
        /// Add protocols chains to communication protocols from a XML representation
        /// of it
        /// </summary>
        /// <param name="xmlProtocolsChains">XML code representing a list of 
        /// chains to add. This XML code must be conform to the protocols chains
        /// XML schema.</param>
        void AddProtocolChains(string xmlProtocolsChains);

        /// <summary>
        /// Remove protocols chains to communication protocols from a XML representation
        /// of it.
        /// </summary>
        /// <param name="xmlProtocolsChains">XML code representing a list of 
        /// chains to remove. This XML code must be conform to the ChainsToRemove
        /// XML schema. The physicalProtocol Id must be registred with the AddProtocolChains method.</param>
        void RemoveProtocolChains(string xmlProtocolsChains);

        /// <summary>
        /// Returns the current protocol Id
        /// </summary>
        string GetActiveProtocol();

        /// <summary>
        /// Lock communication usage
        /// </summary>
        bool LockProtocol();

        /// <summary>
        /// Unlock communication usage
        /// </summary>
        void ReleaseProtocolLock();

        /// <summary>
        /// Request communication protocol switch. Communication must be released to enter effectively
        /// in switch state.
        /// </summary>
        /// <returns>Already released communication protocol or not.</returns>
        bool RequestToReleaseProtocol();

        /// <summary>
        /// Returns last error code.
        /// </summary>
        /// <returns>Last error code.</returns>
        string GetLastErrorCode();

        /// <summary>
        /// Returns last error description.
        /// </summary>
        /// <returns>Last error description.</returns>
        string GetLastErrorDescription();

        /// <summary>
        /// The buffer's first element must carry a protocolId attribute that names a registered
        /// physical protocol.
        /// </summary>
        bool SetUserConnectionInfo(string connectionInfoBuffer);
        //Considering that the protocols manager is single instance, a manager dedicated to handling UCI for a given protocol could be added
        //that would avoid using the IProtocolsManagerPort that would be shared by another physical protocol than the one the UCI is really
        //concerned with. For instance, if a FBI (and therefore the 3964-R protocol) is in use and the maintenance wants to modify the UCI
        //of the ethernet protocol by theUI the PM will return a WRONG STATE exception (see how it works on the DM side).
        string GetUserConnectionInfoAsString();
        /// <summary>
        /// Returns the working physical protocol's info as objects. A physical protocol must
        /// already be selected.
        /// </summary>
        object[] GetUserConnectionInfoAsObjects();

        /// <summary>
        /// While this is true, Connect calls return null.
        /// </summary>
        bool IsInTimeout();
        void SetTimeoutFlag(bool timeOutState);


        /// <summary>
        /// Only stored by the manager. Callers decide what the flag means.
        /// </summary>
        void SetPrepareToReleaseCommunicationCallInProgress(bool prepareToReleaseCommunicationInProgress);
        bool IsPrepareToReleaseCommunicationInProgress();

    }
}
