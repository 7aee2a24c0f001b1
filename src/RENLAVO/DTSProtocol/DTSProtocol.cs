/*
 * Implements the DTS protocol layer. The constructor registers the request types it can run, with
 * the security requests sharing one ModbusSecurityManager and the file requests sharing one
 * FileManager. Connect and Disconnect keep a reference count, so only the first connect calls the
 * secure connect manager service and only the last disconnect closes the physical connection.
 * SendData runs requests under a lock, and when a MODBUS error leaves no reply it asks the connect
 * manager to log in again and retries once. GetSessionId closes and reopens the device session
 * whenever SessionResetRequired is set, and SendRequestCallback passes raw security frames through
 * the sub-protocol chain.
 */
using System;
using System.Diagnostics;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using CALSecureCommunication;
using CALSecureCommunication.BruteForceAndSessionTimeOut;
using CALSecureCommunication.Handshake_Access;
using CALSecureCommunication.PortsAndServices;
using CALSecureCommunication.SystemUseNotification;
using CALSecureCommunication.UserManagementRequests;
using RENLAVO.DTSProtocol.Requests;
using DriveTransportServices;
using RENLAVO.DTSProtocol.Requests.Config_Access;
using RENLAVO.DTSProtocol.Requests.Fdr_Access;
using RENLAVO.DTSProtocol.Requests.Lock_Access;
using RENLAVO.DTSProtocol.Requests.Params_Access;
using RENLAVO.DTSProtocol.Requests.Protection_Access;
using RENLAVO.DTSProtocol.Requests.Service_Access;
using RENLAVO.DTSProtocol.Requests.Session_Access;
using RENLAVO.DTSProtocol.Requests.MasterSlave_Access;
using RENLAVO.DTSProtocol.Requests.SafetyModule_Access;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.ProtMgr.Communication;
using FMP.FileTransfert;
using FMP.Manager;
using QuaveFen;

namespace RENLAVO.DTSProtocol
{
    /// <summary>
    /// Also acts as owner and launcher of the heartbeat asynchronous service, so the services
    /// manager reports the service's end through NotifyAsynchronousServiceExecutionFinished.
    /// </summary>
    public class DTSProtocol : Protocol, IServiceOwner, IAsynchronousServiceLauncher
    {

        private const string ProtocolId = "DTS";
        private const string HeartBeatService = "DTSHeartBeat";
        private const string ConnectManagerService = "SecureConnectManagerService";

        /// <summary>
        /// Zero until SetSessionId stores a value; GetSessionId treats a nonzero value as an open
        /// session that must be closed before a new one is opened.
        /// </summary>
        private byte m_SessionId;
        private bool m_IsHeartBeatRunning;
        /// <summary>
        /// Number of Connect calls not yet matched by Disconnect; only the connect that starts from
        /// 0 and the disconnect that brings the count back to 0 do real work.
        /// </summary>
        private long m_ConnectCounter;
        /// <summary>
        /// Set only while GetSessionId issues CloseSession, so SendData can take the null reply to
        /// that request as expected rather than as a failure.
        /// </summary>
        private bool m_IsCloseSessionInvoked;
        private FileManager m_FileManager;
        private readonly IServicesManager m_ServicesManager;
        /// <summary>
        /// Makes sure one request and its possible retry in SendData finish before the next request
        /// starts.
        /// </summary>
        private readonly object m_LockObj = new object();
        private readonly ProtocolsManagerBrick m_ProtocolsManagerBrick;

        /// <summary>
        /// Starts true so the first GetSessionId opens a session; set again after a MODBUS failure
        /// or after the last disconnect.
        /// </summary>
        public bool SessionResetRequired { get; set; } = true;

        /// <summary>
        /// Passed to every security request registered below, so they all use one security manager
        /// and SendRequestCallback as their transport.
        /// </summary>
        public ModbusSecurityManager SecurityManager = new ModbusSecurityManager();

        public DTSProtocol(IKernel kernel, ProtocolsManagerBrick protocolManager) : base(ProtocolId, kernel, protocolManager)
        {
            RegisterBaseRequests();
            // Fixed admin requester identity; HeartBeatRequest reads it when it encodes its frame.
            RequesterId = new DriveTransportTypes.Requester { accessLevel = DriveTransportTypes.eAccessLevel.ADMIN, deviceType = DriveTransportTypes.eDeviceType.ALTIVAR, familyType =  DriveTransportTypes.eFamilyType.Altivar320};
            m_ServicesManager = kernel.ServicesManager;
            m_ProtocolsManagerBrick = protocolManager;
        }

        private void RegisterBaseRequests()
        {
            // Must exist before the file requests below are registered, since each of them
            // receives this instance.
            m_FileManager = new FileManager(this);
            //Basic Protocol Requests
            RegisterRequest(new GetSecuritySupportRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new GetSecurityChannelPolicyRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new GetSecurityUserPolicyRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new GetSecurityUserPolicyWithUserRoleRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new GetSecurityUserPolicyWithUserNameAndRoleRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new GetSecurityUserPolicyWithUserNameRoleAndPoliciesRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new GetSecurityCETPolicyRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new GetBruteForcePolicy(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new SetBruteForcePolicy(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new GetSessionTimeoutPolicy(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new SetSessionTimeoutPolicy(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new TryHandshakeRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new TryRecallHandshakeRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new RecordGoodbyeRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new PasswordLoginRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new PasswordLoginChangeRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new ChangePinRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new PasswordLogoutRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new SetSecurityChannelPolicyRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new SetSecurityUserPolicyRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new GetAllChannelsUIDRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new ResetSessionRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new SetSecurityProfileRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new CreateUserRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new DeleteUserRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new GetAllUserIDsRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new GETUserRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new SetUserLoginAndPasswordRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new SetUserLoginRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new SetUserPasswordRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new GetAllUsersDataRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new SetUserPinRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new UnlockUser(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new GetPortServicesRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new SetPortServiceRequest(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new GetContentOfHeaderForBannerPolicy(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new GetContentOfBodyForBannerPolicy(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new SetContentOfHeaderForBannerPolicy(kernel, this, SendRequestCallback, SecurityManager));
            RegisterRequest(new SetContentOfBodyForBannerPolicy(kernel, this, SendRequestCallback, SecurityManager));


            RegisterRequest(new ReadParamsNonConsRequest(kernel, this));
            RegisterRequest(new WriteParamsNonConsRequest(kernel, this));

            RegisterRequest(new ReadObjectsRequest(kernel, this));
            RegisterRequest(new WriteObjectsRequest(kernel, this));

            RegisterRequest(new GetParamDescRequest(kernel, this));

            RegisterRequest(new OpenSessionRequest(kernel, this));
            RegisterRequest(new SessionResetRequiredRequest(kernel, this));
            RegisterRequest(new CloseSessionRequest(kernel, this));
            RegisterRequest(new GetSessionInfoRequest(kernel, this));

            RegisterRequest(new HeartBeatRequest(kernel, this));

            RegisterRequest(new LockDeviceRequest(kernel, this));
            RegisterRequest(new UnlockDeviceRequest(kernel, this));
            RegisterRequest(new GetCommandStatusRequest(kernel, this));
            RegisterRequest(new WriteCommandAndTarget(kernel, this));
            RegisterRequest(new PasswordConfigurationRequest(kernel, this));
            RegisterRequest(new LockUnlockRequest(kernel, this));
            RegisterRequest(new DeviceVisualLocalizationRequest(kernel, this));
            RegisterRequest(new FirmwareUpdateRequest(kernel, this));


            RegisterRequest(new DeletePresetConfigRequest(kernel, this));
            RegisterRequest(new DeleteSavedConfigRequest(kernel, this));

            RegisterRequest(new GetAsyncServiceStatus(kernel, this));

            RegisterRequest(new ExecuteManualFdrRequest(kernel,this));

            ///Safety Module 
            RegisterRequest(new SafetyPasswordConfigurationRequest(kernel, this));
            RegisterRequest(new SafetyUnlockRequest(kernel, this));
            RegisterRequest(new SafetyConfigurationValidation(kernel, this));
            RegisterRequest(new SafetyConfigurationReadback(kernel, this));
            RegisterRequest(new SafetyConfigurationRefuse(kernel, this));
            RegisterRequest(new SafetyConfirmConfiguration(kernel, this));

            // Safety Module CMDCHG request
            RegisterRequest(new WriteCommand(kernel, this));


            //For File Manager
            RegisterRequest(new OpenFile(kernel, this, m_FileManager));
            RegisterRequest(new OpenDirectory(kernel, this, m_FileManager));
            RegisterRequest(new CloseFile(kernel, this, m_FileManager));
            RegisterRequest(new CloseDirectory(kernel, this, m_FileManager));
            RegisterRequest(new ReadFile(kernel, this, m_FileManager));
            RegisterRequest(new WriteFile(kernel, this, m_FileManager));
            RegisterRequest(new UploadFile(kernel, this, m_FileManager));
            RegisterRequest(new DownloadFile(kernel, this, m_FileManager));
            RegisterRequest(new DeleteFile(kernel, this, m_FileManager));

            RegisterRequest(new MSMonitorRequest(kernel,this));
        }

        /// <summary>
        /// Example: with a count of 0 and the connect manager registered, the service runs once; if
        /// it returns true the count becomes 1, and if it fails the count stays 0, so the next
        /// Connect tries the service again. Later calls only increment the count, to 2, then 3.
        /// </summary>
        public override object[] Connect(params object[] arguments)
        {

            if (m_ConnectCounter <= 0)
            {
                // Brings a negative count back to 0 so the increments below start from zero.
                m_ConnectCounter = 0; // insuring that counter is accurate

                // Use the ConnectManagerService only when already registerd, done optimize unecessary calls (Exemple DTSCFC)
                if (kernel.ServicesManager.SynchronousServiceRegistered(ConnectManagerService))
                {
                    //Call only one time the ConnectManagerService
                    var result = kernel.ServicesManager.ExecuteInternalService(ConnectManagerService, new object[] { });
                    // A null, empty or false result leaves the count at 0, so the caller receives
                    // 0.
                    if( result != null && result.Length > 0 && (bool)result[0])
                    {
                        m_ConnectCounter++;
                    }
                }
                else
                {
                    // With no connect manager registered there is no secure login to perform, so
                    // the connection is counted at once.
                    m_ConnectCounter++;
                }
            }
            else
            {
                m_ConnectCounter++;
            }
            Trace.WriteLine("DTS::Connect()::ConnectCounter= " + m_ConnectCounter.ToString() );
            // The caller receives the count as it stands after this call.
            return new object[] { m_ConnectCounter };
        }


        public override object[] SendData(Request request, params object[] arguments)
        {
            // The lock also covers the re-login and the retry, so no other request is sent while a
            // session is being renewed.
            lock (m_LockObj)
            {
                var device_response = base.SendData(request, arguments);
                // A null reply right after GetSessionId sent CloseSession is expected, because the
                // device resets; the flag is cleared and null is returned without starting a
                // re-login.
                if (device_response == null && m_IsCloseSessionInvoked)
                {
                    //CloseSessionRequest invokation, exception on request excution since
                    //response is null due to device reset, return null to avoid false negative 
                    //connection failure  
                    m_IsCloseSessionInvoked = false;
                    return null;
                }

                //if session expired or invalid, otherwise close session will be performed if device ip differ on machine 
                if (device_response == null 
                    && !string.IsNullOrEmpty(ProtocolsManager.LastErrorDescription) 
                    && ProtocolsManager.LastErrorDescription.StartsWith("MODBUS")
                    && kernel.ServicesManager.SynchronousServiceRegistered(ConnectManagerService))
                {
                    // Reached only when the reply is null, the last error text starts with MODBUS
                    // and the connect manager is registered; forcing a reset makes the next
                    // GetSessionId close and reopen the session.
                    SessionResetRequired = true;
                    //session timed out, open another session
                    var result = kernel.ServicesManager.ExecuteInternalService(ConnectManagerService, new object[] { "RetryConnectLogin" });
                    // Only a successful re-login leads to sending the request again; if the
                    // re-login fails, the original null is returned.
                    if (result != null && result.Length > 0 && (bool) result[0])
                    {
                        // A successful re-login means the connection is open, so a count of 0 or
                        // below is raised to 1 and a later Disconnect still closes it.
                        if (m_ConnectCounter <= 0)
                        {
                            Trace.WriteLine("QXT:: we reached very bad point, please check response of ProtocolManager.Connect()");
                            m_ConnectCounter = 1;
                        }

                        AuthenticationPerformed = true;
                        device_response = base.SendData(request, arguments); //retry request
                    }
                }

                return device_response;
            }
        }

        /// <summary>
        /// Sends a raw security frame by wrapping it in each sub-protocol down to the physical
        /// layer, sending it, and then unwrapping the reply back up. It returns true only when a
        /// reply came back; otherwise the out reply is null.
        /// </summary>
        public bool SendRequestCallback(byte[] mdbSecurityRequest, out byte[] deviceReplymdbSecurityReply, byte functionCode)
        {
            bool returnFlage = false;

            object[] parentConnectionInfo = null;

            //Wrapp mdbSecurity frame on the fly
            byte[] objToEncapsulate = mdbSecurityRequest; //obj to encapsulate

            // The same header object goes to every encapsulate and decapsulate call, so each layer
            // sees the same function code.
            var secureHeader = new SecureHeaderRequest("SecureConnectionHeaderManagement", this, kernel, functionCode);

            RENLAVO.ProtMgr.Communication.Protocol connection = this;

            // Each pass wraps the frame for the next lower layer; parentConnectionInfo stays null
            // until a physical layer is passed, and from then on carries that layer's connection
            // info to later layers.
            while (connection.SubProtocol != null)
            {
                //encapsulate
                objToEncapsulate = connection.SubProtocol.EncapsulateFrame(parentConnectionInfo, objToEncapsulate, secureHeader);
                connection = connection.SubProtocol;

                if (connection is PhysicalProtocol)
                {
                    var p = (PhysicalProtocol)(connection);
                    parentConnectionInfo = p.GetUserConnectionInfoAsObjects();
                }

            }

            // After the loop, connection is the lowest layer; if it is not a PhysicalProtocol
            // nothing is sent and the reply stays null.
            var p1 = connection as PhysicalProtocol;

            //Send mdbSecurity request
            deviceReplymdbSecurityReply = p1?.SendEncapsulatedRequest(objToEncapsulate);

            // Here we assume Function code and error code are not compressed, can be replaced by the object which try to change this assumption, the object being given in arguments
            if (deviceReplymdbSecurityReply != null)
            {
                // decapsulate from serial physical layer
                deviceReplymdbSecurityReply = connection.DecapsulateFrame(deviceReplymdbSecurityReply, secureHeader);
            }

            // received a response from the device
            if (deviceReplymdbSecurityReply != null)
                returnFlage = true;

            if (returnFlage)
            {
                //decapsulate
                connection = connection.ParentProtocol;
                if (connection != null)
                {
                    // Unwrapping stops at the first layer with no parent and leaves that layer's
                    // wrapping in place; with this, then A, then a physical layer, the physical
                    // layer unwraps above, A unwraps here, and the loop stops at this protocol if
                    // it has no parent.
                    while (connection.ParentProtocol != null)
                    {
                        deviceReplymdbSecurityReply = connection.DecapsulateFrame(deviceReplymdbSecurityReply, secureHeader);
                        connection = connection.ParentProtocol;
                    }
                }

            }
            return returnFlage;
        }

        /// <summary>
        /// Starts the heartbeat only if it is not already running; the flag keeps Start's result,
        /// so a failed start allows another attempt.
        /// </summary>
        public void StartHeartbeatService()
        {
            if (m_ServicesManager.AsynchronousServiceRegistered(HeartBeatService)
                && !m_IsHeartBeatRunning)
            {
                m_IsHeartBeatRunning = m_ServicesManager.Start(HeartBeatService, this, new object[0]);
            }
        }

        /// <summary>
        /// AbortHeartBeat chooses Abort over Stop; in both cases the running flag is cleared.
        /// </summary>
        public void StopHeartBeatSevice()
        {
            if (m_ServicesManager.AsynchronousServiceRegistered(HeartBeatService)
                && m_IsHeartBeatRunning)
            {
                if (AbortHeartBeat)
                {
                    m_ServicesManager.Abort(HeartBeatService);
                }
                else
                {
                    m_ServicesManager.Stop(HeartBeatService);
                }
                m_IsHeartBeatRunning = false;
            }
        }

        /// <summary>
        /// Acts only when a sub-protocol chain exists, otherwise it returns null and leaves the
        /// count as it is. Example: a count of 3 returns 2; a count of 1 with a physical bottom
        /// layer drops to 0, runs SecureDisconnect if it is registered, closes the default
        /// connection and requires a new session on next use.
        /// </summary>
        public override object[] Disconnect(params object[] arguments)
        {
            if (SubProtocol != null) // serial protocol
            {
                var bottom = SubProtocol;
                while (bottom.SubProtocol != null)
                {
                    bottom = bottom.SubProtocol;
                }

                var physical = bottom as PhysicalProtocol;
                // Other users are still connected, so only the count drops and the physical
                // connection stays open.
                if (m_ConnectCounter > 1)
                {
                       m_ConnectCounter--;
                       Trace.WriteLine("DTS::Disconnect()::ConnectCounter= " + m_ConnectCounter.ToString() );
                       return new object[] { m_ConnectCounter };
                }

                if (physical != null)
                {
                    m_ConnectCounter--;

                    if (m_ConnectCounter <= 0 )
                    {
                        if (kernel.ServicesManager.SynchronousServiceRegistered(ConnectManagerService))
                        {
                            kernel.ServicesManager.ExecuteInternalService(ConnectManagerService, new object[] {"SecureDisconnect"});
                        }
                        physical.CloseDefaultConnection();
                        // Also covers a count that was already 0: it falls to -1 above and is
                        // reset to 0 here.
                        m_ConnectCounter = 0;
                        SessionResetRequired = true;
                    }
                    Trace.WriteLine("DTS::Disconnect()::ConnectCounter= " + m_ConnectCounter.ToString() );
                    return new object[] {m_ConnectCounter };
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps the timeout state on ProtocolsManager, where IsAlReadyInTimeOut reads it back.
        /// </summary>
        public void OnTimeoutChange(bool isTimeOut)
        {
            ProtocolsManager.IsInTimeout = isTimeOut;
        }

        public bool IsAlReadyInTimeOut()
        {
            return ProtocolsManager.IsInTimeout;
        }

        public DriveTransportTypes.Requester RequesterId { get; set; }
        public bool AbortHeartBeat { get; set; }

        /// <summary>
        /// When a reset is required, the flag is cleared first, so calls made while CloseSession
        /// and OpenSession run get the current id instead of starting another reset. The returned
        /// value is m_SessionId after OpenSession, which stays 0 unless SetSessionId was called in
        /// between.
        /// </summary>
        public byte GetSessionId()
        {
            if (SessionResetRequired)
            {
                SessionResetRequired = false;
                if (m_SessionId > 0)
                {
                    // Marks this CloseSession so SendData takes its null reply as expected.
                    m_IsCloseSessionInvoked = true;
                    m_ProtocolsManagerBrick.ExecuteCommunicationService("CloseSession", new object[] { true });
                }

                m_SessionId = 0;
                m_ProtocolsManagerBrick.ExecuteCommunicationService("OpenSession", null);
                // Cleared here too in case CloseSession returned a reply and SendData never reset
                // the flag.
                m_IsCloseSessionInvoked = false;
            }
            return m_SessionId;
        }

        public bool SessionOpen { get; set; }

        public void SetSessionId(byte sessionId)
        {
            m_SessionId = sessionId;
        }

        /// <summary>
        /// The services manager calls this when an asynchronous service ends; clearing the
        /// heartbeat flag lets StartHeartbeatService start it again.
        /// </summary>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner owner, object[] result)
        {
            if (serviceId == HeartBeatService)
            {
                m_IsHeartBeatRunning = false;
            }
        }

        public bool AuthenticationPerformed { get; set; }

        /// <summary>
        /// This protocol saves nothing, and LoadSavedData ignores its input to match.
        /// </summary>
        public override string GetDataToSave( ) => "";

        public override void LoadSavedData(string dataToLoad) { }

        protected override bool CanAcceptRequest() => true;
    }
}
