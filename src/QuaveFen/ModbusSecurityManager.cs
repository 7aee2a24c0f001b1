using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace QuaveFen
{
    /// <summary>
    /// ISo25 Modbus security class.
    /// </summary>
    public partial class ModbusSecurityManager
    {
        #region Delegate
        /// <summary>
        /// Represents the method that calls a Modbus function. For example : writeSingleRegister.
        /// </summary>
        /// <param name="mdbSecurityRequest">Modbus Security request</param>
        /// <param name="deviceReplymdbSecurityReply">Modbus Security reply</param>
        /// <param name="modbusFunctionCode">Modbus function code (0x53 for applicable Modbus Security functions)</param>
        /// <returns>
        /// True if the reply received mdbSecurityReply is a correct one, false if not.
        /// </returns>
        public delegate bool SendRequestCallback(byte[] mdbSecurityRequest, out byte[] deviceReplymdbSecurityReply, byte modbusFunctionCode);
        #endregion

        /// <summary>
        /// Right level access of the user
        /// </summary>
        public enum E_USER_ROLE
        {
            ADMIN, ROOT, UNKNOWN, SERVICE
        }

        /// <summary>
        /// TLV Modbus security error code header file. Contains all possible Modbus security layer errors.
        /// </summary>
        public enum E_SECURITY_CODE : uint
        {
            MODBUS_CODE_OK = 0,
            MODBUS_CODE_INTERNAL_ERROR = 1,
            MODBUS_CODE_INVALID_PARAMETER = 2,
            MODBUS_CODE_INSUFFICIENT_MEMORY = 3,
            MODBUS_CODE_INVALID_REPLY = 4,
            MODBUS_CODE_DRIVE_SERVICE_FAILED = 5,
            MODBUS_CODE_BUFFER_TOO_SHORT = 6,
            MODBUS_CODE_LIBRARY_NOT_FOUND = 7,

            // Exception codes
            MODBUS_CODE_MDB_EXCEPTION_ILLEGAL_FUNCTION = 50,
            MODBUS_CODE_MDB_EXCEPTION_ILLEGAL_ADDRESS = 51,
            MODBUS_CODE_MDB_EXCEPTION_ILLEGAL_VALUE = 52,
            MODBUS_CODE_MDB_EXCEPTION_SLAVE_FAILURE = 53,
            MODBUS_CODE_MDB_EXCEPTION_ACKNOWLEDGE = 54,
            MODBUS_CODE_MDB_EXCEPTION_SLAVE_BUSY = 55,
            MODBUS_CODE_MDB_EXCEPTION_NEG_ACK = 56,
            MODBUS_CODE_MDB_EXCEPTION_MEM_PARITY_ERROR = 57,
            MODBUS_CODE_MDB_EXCEPTION_GATEWAY_PATH_ERROR = 58,
            MODBUS_CODE_MDB_EXCEPTION_GATEWAY_TARGET_NO_RESPONSE = 59,
            MODBUS_CODE_MDB_EXCEPTION_UNKNOWN_ERROR = 60,

            // Network or communication error codes
            MODBUS_CODE_DRIVE_SEND_ERROR = 128,
            MODBUS_CODE_DRIVE_RECV_ERROR = 129,
            MODBUS_CODE_DRIVE_CONNECTION_ERROR = 130,
            // Socket error codes
            MODBUS_CODE_ERROR_SOCKET_CONNABORTED = 0x01f4,
            MODBUS_CODE_ERROR_SOCKET_CONNRESET = 0x01f5,
            MODBUS_CODE_ERROR_SOCKET_ISCONN = 0x01f6,
            MODBUS_CODE_ERROR_SOCKET_NOTCONN = 0x01f7,
            MODBUS_CODE_ERROR_SOCKET_SHUTDOWN = 0x01f8,
            MODBUS_CODE_ERROR_SOCKET_TIMEDOUT = 0x01f9,
            MODBUS_CODE_ERROR_SOCKET_CONNREFUSED = 0x01fa,

            // Modbus Security codes - warning
            MODBUS_CODE_SECURITY_WARNING_CLOSE_NOTIFY = 800,
            MODBUS_CODE_SECURITY_WARNING_UNEXPECTED_MESSAGE = 801,
            MODBUS_CODE_SECURITY_WARNING_UNSUPPORTED_PROTOCOL = 802,
            MODBUS_CODE_SECURITY_WARNING_UNSUPPORTED_TYPE = 803,
            MODBUS_CODE_SECURITY_WARNING_BAD_RECORD_MAC = 804,
            MODBUS_CODE_SECURITY_WARNING_DECRYPTION_FAILED = 805,
            MODBUS_CODE_SECURITY_WARNING_RECORD_OVERFLOW = 806,
            MODBUS_CODE_SECURITY_WARNING_HANDSHAKE_FAILED = 807,
            MODBUS_CODE_SECURITY_WARNING_BAD_CERTIFICATE = 808,
            MODBUS_CODE_SECURITY_WARNING_CERTIFICATE_REVOKED = 809,
            MODBUS_CODE_SECURITY_WARNING_ACCESS_DENIED = 810,
            MODBUS_CODE_SECURITY_WARNING_ILLEGAL_PARAM = 811,
            MODBUS_CODE_SECURITY_WARNING_ILLEGAL_CONTEXT = 812,
            MODBUS_CODE_SECURITY_WARNING_ILLEGAL_SEQUENCE = 813,
            MODBUS_CODE_SECURITY_WARNING_PROTOCOL_VERSION = 814,
            MODBUS_CODE_SECURITY_WARNING_CIPHER_SUITE = 815,
            MODBUS_CODE_SECURITY_WARNING_UNSUPPORTED_SERVICE = 816,
            MODBUS_CODE_SECURITY_WARNING_INTERNAL_ERROR = 817,

            MODBUS_CODE_SECURITY_ERROR_CLOSE_NOTIFY = 818,
            MODBUS_CODE_SECURITY_ERROR_UNEXPECTED_MESSAGE = 819,
            MODBUS_CODE_SECURITY_ERROR_UNSUPPORTED_PROTOCOL = 820,
            MODBUS_CODE_SECURITY_ERROR_UNSUPPORTED_TYPE = 821,
            MODBUS_CODE_SECURITY_ERROR_BAD_RECORD_MAC = 822,
            MODBUS_CODE_SECURITY_ERROR_DECRYPTION_FAILED = 823,
            MODBUS_CODE_SECURITY_ERROR_RECORD_OVERFLOW = 824,
            MODBUS_CODE_SECURITY_ERROR_HANDSHAKE_FAILED = 825,
            MODBUS_CODE_SECURITY_ERROR_BAD_CERTIFICATE = 826,
            MODBUS_CODE_SECURITY_ERROR_CERTIFICATE_REVOKED = 827,
            MODBUS_CODE_SECURITY_ERROR_ACCESS_DENIED = 828,
            MODBUS_CODE_SECURITY_ERROR_ILLEGAL_PARAM = 829,
            MODBUS_CODE_SECURITY_ERROR_ILLEGAL_CONTEXT = 830,
            MODBUS_CODE_SECURITY_ERROR_ILLEGAL_SEQUENCE = 831,
            MODBUS_CODE_SECURITY_ERROR_PROTOCOL_VERSION = 832,
            MODBUS_CODE_SECURITY_ERROR_CIPHER_SUITE = 833,
            MODBUS_CODE_SECURITY_ERROR_UNSUPPORTED_SERVICE = 834,
            MODBUS_CODE_SECURITY_ERROR_INTERNAL_ERROR = 835,

            MODBUS_CODE_SECURITY_UNKNOWN_ALERT_CODE = 836,
            MODBUS_CODE_SECURITY_PASSWORD_VERIFICATION_FAILED = 837,
            MODBUS_CODE_SECURITY_INVALID_PASSWORD_STRING = 838,
            MODBUS_CODE_SECURITY_UNAUTHORIZED_CET = 839,
            MODBUS_CODE_SECURITY_CHANGE_CIPHER_FAILED = 840,
            MODBUS_CODE_SECURITY_INVALID_RECORD_LAYER = 841,
            MODBUS_CODE_SECURITY_UNEXPECTED_TLV_TYPE = 842,
            MODBUS_CODE_SECURITY_UNEXPECTED_TLV_LENGTH = 843,
            MODBUS_CODE_SECURITY_PASSWORD_ERROR = 844,
            MODBUS_CODE_SECURITY_CLIENT_UNSUPPORTED_CIPHER = 845,

            // Names that the secure communication requests use.
            OK = MODBUS_CODE_OK,
            SECURITY_CODE_OK = MODBUS_CODE_OK,
            SECURITY_CODE_CONNECTION_NOT_ALLOWED = MODBUS_CODE_SECURITY_UNAUTHORIZED_CET,
            SECURITY_CODE_NO_SECURITY_SERVICES = 846,
            CRYPTO_FAILURE = 847,
            SECURITY_CODE_SERVICE_IS_AUTHORISED_TO_MODIFY_FROM_CURRENT_USER_ROLE = 848,
            SECURITY_CODE_SERVICE_IS_UNAUTHORISED_TO_MODIFY_FROM_CURRENT_USER_ROLE = 849,
            MODBUS_CODE_DEFAULT_BANNER = 850,
            // Names that the login and password change services use for the same codes.
            E_SECURITY_CODE_FAILED_PASSWORD_VERIFICATION = MODBUS_CODE_SECURITY_PASSWORD_VERIFICATION_FAILED,
            SECURITY_MODBUS_ERROR_CODE_ERROR = MODBUS_CODE_SECURITY_PASSWORD_VERIFICATION_FAILED,
            E_SECURITY_CODE_PASSWORD_ERROR = MODBUS_CODE_SECURITY_PASSWORD_ERROR,
            SECURITY_MODBUS_ERROR_PASSWORD_INCORRECT = MODBUS_CODE_SECURITY_PASSWORD_ERROR,
            E_SECURITY_CODE_DRIVE_CONNECTION_ERROR = MODBUS_CODE_DRIVE_CONNECTION_ERROR,
            SECURITY_MODBUS_EXCEPTION_CATCHED = MODBUS_CODE_DRIVE_CONNECTION_ERROR,
            MODBUS_CODE_INTERNAL_EXCEPTION = MODBUS_CODE_DRIVE_CONNECTION_ERROR,

            /// <summary>
            /// This code has only the high bit set, so it sits apart from every numeric range
            /// tested in GetSecuritySupport.
            /// </summary>
            MODBUS_CODE_NOT_IMPLEMENTED = 0x80000000
        };

        /// <summary>
        /// Type of security profile taken in charge by the server
        /// </summary>
        public enum E_PROFILE_TYPE
        {
            Essential = 0,
            Standard = 1
        }

        /// <summary>
        /// Operation requested on a channel policy
        /// </summary>
        private enum E_CHANNEL_OPERATION_TYPE
        {
            CHANNEL_GET_POLICY = 1,
            CHANNEL_SET_POLICY = 2
        }

        /// <summary>
        /// Type of policy
        /// </summary>
        private enum E_POLICY_TYPE
        {
            POLICY_CHANNEL = 1,
            POLICY_CET = 2,
            POLICY_USER = 3,
            POLICY_ALL = 4
        }

        // Constants
        private readonly String m_adminLoginName = "ADMIN";
        /// <summary>
        /// Every security frame goes through the callback under Modbus function code 0x53.
        /// </summary>
        private readonly byte MODBUS_SECURITY_FUNCTION_CODE = 0x53;
        /// <summary>
        /// A decoded premaster key is accepted only when it has exactly this many bytes.
        /// </summary>
        private readonly int AES_KEY_SIZE = 16;

        private const byte UInt32_LENGTH = 4;
        private const byte BYTE_LENGTH = 1;
        /// <summary>
        /// These are the nested tags inside a user policy: 12 for the password rules and 13 for
        /// permissions and flags.
        /// </summary>
        private const byte E_USER_POLICY_TYPE = 12;
        private const byte E_PERMISSION_TYPE = 13;

        #region Variables
        /// <summary>
        /// session identifier returned by server
        /// </summary>
        private byte[] m_sessionID;

        /// <summary>
        /// client identifier returned by CET
        /// </summary>
        private UInt16 m_CETClientID;

        /// <summary>
        /// private key in case of use of OAEP mode
        /// </summary>
        private byte[] m_srvKey;
        #endregion

        #region HANDSHAKE OPERATIONS

        /// <summary>
        /// replay an old handshake if a new one is required by the user
        /// </summary>
        /// <param name="sendCB">method to send data to the server</param>
        /// <param name="clientPublicCertificate"> [in] client certificate (public key for RSA) </param>
        /// <param name="clientPrivateCertificate"> [in] client private key (private key for RSA). NULL if not needed (DH) </param>
        /// <param name="supportedCipherSuites"> [in] client supported cipher suites </param>
        /// <param name="supportedExtensionSuites"> [in] client supported extension suites </param>
        /// <returns>0 for OK, error code otherwise</returns>
        public E_SECURITY_CODE RecordHandshakeRecall(SendRequestCallback sendCB,
                                            byte[] clientPublicCertificate,
                                            byte[] clientPrivateCertificate,
                                            byte[] supportedCipherSuites,
                                            byte[] supportedExtensionSuites)
        {
            // A recall is only allowed once a handshake has stored a session ID. The recall then
            // replays a full RecordHandshake that carries that ID in its hello.
            if (m_sessionID == null)
            {
                return E_SECURITY_CODE.MODBUS_CODE_SECURITY_ERROR_ACCESS_DENIED;
            }
            else
            {
                return RecordHandshake(sendCB, clientPublicCertificate, clientPrivateCertificate, supportedCipherSuites, supportedExtensionSuites);
            }
        }

        /// <summary>
        /// Generate a Secure Modbus RecordHandshake
        /// </summary>
        /// <param name="sendCB">method to send data to the server</param>
        /// <param name="clientPublicCertificate"> [in] client certificate (public key for RSA) </param>
        /// <param name="clientPrivateCertificate"> [in] client private key (private key for RSA). NULL if not needed (DH) </param>
        /// <param name="supportedCipherSuites"> [in] client supported cipher suites </param>
        /// <param name="supportedExtensionSuites"> [in] client supported extension suites </param>
        /// <returns>
        /// 0: Success
        /// !=0 : Security reply with a error status or other errors
        /// </returns>
        public E_SECURITY_CODE RecordHandshake(SendRequestCallback sendCB,
                                            byte[] clientPublicCertificate,
                                            byte[] clientPrivateCertificate,
                                            byte[] supportedCipherSuites,
                                            byte[] supportedExtensionSuites)
        {
            // Get Native Modbus Security instance
            NativeModbusSecurity nativeLayer = NativeModbusSecurity.Instance();
            if (nativeLayer == null)
            {
                return E_SECURITY_CODE.MODBUS_CODE_INTERNAL_ERROR;
            }

            // session request
            UInt32 frameSize;
            Byte sessionIDLength = 0;
            // When a previous session ID exists, it is sent in the hello so that the server can
            // offer resumption. Its length must fit in one byte.
            if (m_sessionID != null)
            {
                sessionIDLength = (Byte)m_sessionID.Length;
            }

            Byte[] _clientID = new Byte[4];
            Byte lengthClientID = (Byte)_clientID.Length;
            // isResumption starts at 0xff so that it never reads as 0 or 1 before the decoder has
            // written it.
            byte isResumption = 0xff;

            // The private key is required even on a path that never uses it; only the extension
            // suites may be null. The check comes after the native instance lookup, so a missing
            // library is reported before bad arguments.
            if (sendCB == null || clientPublicCertificate == null || clientPrivateCertificate == null || supportedCipherSuites == null)
            {
                return E_SECURITY_CODE.MODBUS_CODE_INVALID_PARAMETER;
            }

            bool sessionResumption = false;
            // This single 260-byte buffer is reused by every encode step. Before each encode,
            // frameSize is reset to the buffer length because the encoder reads it as capacity and
            // writes back the used length.
            byte[] requestFrame = new byte[260];
            byte[] hello = null;
            byte[] clientCertificate = null;
            byte[] clientKeyExchange = null;
            byte[] requestMsgBody = null;
            List<byte> handshakeBuffer = new List<byte>();

            // 1/ send client hello
            // generate a client random  and fill the request frame with it
            Byte[] clientRandom = new Byte[32];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(clientRandom);
            }

            byte numberOfExtensions = 0;
            // With no extension suites, a count of 0 is passed together with a null array.
            if (supportedExtensionSuites != null)
            {
                numberOfExtensions = (byte)supportedExtensionSuites.Length;
            }

            // framesize is the returned number of byte in the buffer (framesize)
            frameSize = (UInt32)requestFrame.Length;
            UInt32 ret = (UInt32)nativeLayer.encode_MdbSecurity_Handshake_Hello(clientRandom,
                                                                                m_sessionID,
                                                                                sessionIDLength,
                                                                                supportedCipherSuites,
                                                                                (byte)supportedCipherSuites.Length,
                                                                                supportedExtensionSuites,
                                                                                numberOfExtensions,
                                                                                requestFrame,
                                                                                ref frameSize);
            if (ret == 0)
            {
                int requestFrameSize = (int)frameSize;
                hello = new byte[requestFrameSize];

                // A new array sized to the encoded length is sent, so the callback never sees the
                // unused tail of the buffer.
                Array.Copy(requestFrame, hello, frameSize);

                // send hello, then recv message from server
                if (sendCB(hello, out requestMsgBody, MODBUS_SECURITY_FUNCTION_CODE) && (requestMsgBody != null))
                {
                    ret = 0;
                }
                else
                {
                    ret = (uint)E_SECURITY_CODE.MODBUS_CODE_DRIVE_CONNECTION_ERROR;
                }
            }

            // Read Message from Server
            if (ret == 0 && requestMsgBody != null)
            {
                // 2/ read hello response
                // response can be an alert, or a server hello
                // declare the buffer whose data are 0
                // (prevent from unidentified addresses in memory)
                Byte[] _serverRandom = new Byte[32];

                // sessionIDLength is reused here as the capacity of the 32-byte server random
                // buffer. On success, that decoded random becomes the session ID kept for a later
                // resumption.
                sessionIDLength = (Byte)_serverRandom.Length;
                ret = (uint)nativeLayer.decode_MdbSecurity_Handshake_Hello(requestMsgBody, (uint)requestMsgBody.Length,
                    _serverRandom, ref sessionIDLength, out isResumption, _clientID, ref lengthClientID);

                if (ret == 0)
                {
                    // retrieve the session ID
                    m_sessionID = _serverRandom;

                    if (isResumption == 1)
                        sessionResumption = true;
                    else
                        sessionResumption = false;

                    // A resumption flag of 0 or 1 is accepted. Any larger value aborts the
                    // handshake with CLIENT_UNSUPPORTED_CIPHER, even though the hello itself
                    // decoded.
                    if (isResumption > 1)
                        ret = (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_CLIENT_UNSUPPORTED_CIPHER;
                }
                else
                {
                    // check if the message received is an alert
                    byte alertLevel = 0;
                    byte _responseCode;
                    // This tries to read the reply as an alert, using whatever key is current. If
                    // that decode also fails, ret keeps the error from the hello decoder.
                    if ((uint)nativeLayer.decode_MdbSecurity_Alert(requestMsgBody, (uint)requestMsgBody.Length,
                        m_srvKey, null, 0, out alertLevel, out _responseCode) == (uint)E_SECURITY_CODE.MODBUS_CODE_OK)
                    {
                        // example: server warns about unsupported protocol
                        // as it knows the error prior to send a server hello
                        // if alert level == 0, alert level is warning
                        // else error
                        switch (_responseCode)
                        {
                            case 0: // CLOSE NOTIFY
                                ret = (alertLevel == 0) ?
                                    (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_WARNING_CLOSE_NOTIFY : (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_ERROR_CLOSE_NOTIFY;
                                break;
                            case 1: // UNEXPECTED MESSAGE
                                ret = (alertLevel == 0) ?
                                    (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_WARNING_UNEXPECTED_MESSAGE : (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_ERROR_UNEXPECTED_MESSAGE;
                                break;
                            case 2: // UNSUPPORTED PROTOCOL
                                ret = (alertLevel == 0) ?
                                    (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_WARNING_UNSUPPORTED_PROTOCOL : (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_ERROR_UNSUPPORTED_PROTOCOL;
                                break;
                            case 3: // UNSUPPORTED TYPE
                                ret = (alertLevel == 0) ?
                                    (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_WARNING_UNSUPPORTED_TYPE : (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_ERROR_UNSUPPORTED_TYPE;
                                break;
                            case 0x10: // BAD RECORD MAC
                                ret = (alertLevel == 0) ?
                                    (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_WARNING_BAD_RECORD_MAC : (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_ERROR_BAD_RECORD_MAC;
                                break;
                            case 0x11: // DECRYPTION FAILED
                                ret = (alertLevel == 0) ?
                                    (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_WARNING_DECRYPTION_FAILED : (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_ERROR_DECRYPTION_FAILED;
                                break;
                            case 0x20: // RECORD OVERFLOW
                                ret = (alertLevel == 0) ?
                                    (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_WARNING_RECORD_OVERFLOW : (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_ERROR_RECORD_OVERFLOW;
                                break;
                            case 0x21: // HANDSHAKE FAILED
                                ret = (alertLevel == 0) ?
                                    (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_WARNING_HANDSHAKE_FAILED : (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_ERROR_HANDSHAKE_FAILED;
                                break;
                            case 0x22: // BAD CERTIFICATE
                                ret = (alertLevel == 0) ?
                                    (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_WARNING_BAD_CERTIFICATE : (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_ERROR_BAD_CERTIFICATE;
                                break;
                            case 0x23: // CERTIFICATE REVOKED
                                ret = (alertLevel == 0) ?
                                    (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_WARNING_CERTIFICATE_REVOKED : (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_ERROR_CERTIFICATE_REVOKED;
                                break;
                            case 0x30: // ACCESS DENIED
                                ret = (alertLevel == 0) ?
                                    (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_WARNING_ACCESS_DENIED : (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_ERROR_ACCESS_DENIED;
                                break;
                            case 0x40: // ILLEGAL PARAM
                                ret = (alertLevel == 0) ?
                                    (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_WARNING_ILLEGAL_PARAM : (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_ERROR_ILLEGAL_PARAM;
                                break;
                            case 0x41: // ILLEGAL CONTEXT
                                ret = (alertLevel == 0) ?
                                    (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_WARNING_ILLEGAL_CONTEXT : (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_ERROR_ILLEGAL_CONTEXT;
                                break;
                            case 0x42: // ILLEGAL SEQUENCE
                                ret = (alertLevel == 0) ?
                                    (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_WARNING_ILLEGAL_SEQUENCE : (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_ERROR_ILLEGAL_SEQUENCE;
                                break;
                            case 0x50: // PROTOCOL VERSION
                                ret = (alertLevel == 0) ?
                                    (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_WARNING_PROTOCOL_VERSION : (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_ERROR_PROTOCOL_VERSION;
                                break;
                            case 0x51: // CIPHER SUITE
                                ret = (alertLevel == 0) ?
                                    (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_WARNING_CIPHER_SUITE : (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_ERROR_CIPHER_SUITE;
                                break;
                            case 0x52: // UNSUPPORTED SERVICE
                                ret = (alertLevel == 0) ?
                                    (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_WARNING_UNSUPPORTED_SERVICE : (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_ERROR_UNSUPPORTED_SERVICE;
                                break;
                            case 0x80: // INTERNAL ERROR
                                ret = (alertLevel == 0) ?
                                    (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_WARNING_INTERNAL_ERROR : (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_ERROR_INTERNAL_ERROR;
                                break;
                            default: // unknown code
                                ret = (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_UNKNOWN_ALERT_CODE;
                                break;
                        }
                    }
                    // Any hello reply that is not a valid server hello clears the session ID.
                    // After that, RecordHandshakeRecall returns ACCESS_DENIED until a full
                    // RecordHandshake succeeds.
                    m_sessionID = null;
                    sessionIDLength = 0;
                }
            }

            if (ret == 0)
            {
                // Send ClientIDHash stuff to be verified by the server
                m_srvKey = null;
                // The CET client ID is the first two bytes of the client certificate, read
                // big-endian. For example, bytes 0x00 0x35 give 0x0035. GetSecurityCETPolicy later
                // takes this value >> 4, which gives mask ID 3 here.
                m_CETClientID = (UInt16)(clientPublicCertificate[0] << 8 | clientPublicCertificate[1]);

                // Only the first frameSize bytes of the hello frame go into the transcript. The
                // rest of the 260-byte buffer is unused capacity.
                byte[] request = requestFrame;
                Array.Resize<byte>(ref request, (int)frameSize);
                // The handshake transcript holds every request and reply with its first 6 bytes
                // removed. It is built in send order: the client frame first, then the server
                // reply. Changing either the order or the skip count changes the SHA-1 that both
                // sides must agree on.
                handshakeBuffer.AddRange(request.Skip(6).ToList());
                handshakeBuffer.AddRange(requestMsgBody.Skip(6).ToList());
            }

            if (ret == 0)
            {
                // 3/ send client certificate
                // certificate != from the ComponentCertificate such as other informations are added
                // for certificate retrieving
                // certificate starts with 2 bytes length then address, then fields
                frameSize = (uint)requestFrame.Length;

                byte clientCertLength = (byte)clientPublicCertificate.Length;
                if (sessionResumption == false)
                {
                    // Unless the session is being resumed, only 2 bytes of the public certificate
                    // are sent, which is the client ID prefix. The full length is sent only on
                    // resumption.
                    clientCertLength = 2; // send Client certificate length of 2 bytes in buffer
                }

                ret = (uint)nativeLayer.encode_MdbSecurity_Handshake_Exchange(
                                            NativeModbusSecurity.E_HANDSHAKE_EXCHANGE_TYPE.HANDSHAKE_CERTIFICATE_EXCHANGE,
                                            clientPublicCertificate,
                                            clientCertLength,
                                            requestFrame,
                                            ref frameSize);
            }

            if (ret == 0)
            {
                int requestFrameSize = (int)frameSize;
                clientCertificate = new byte[requestFrameSize];

                Array.Copy(requestFrame, clientCertificate, frameSize);

                if (sendCB(clientCertificate, out requestMsgBody, MODBUS_SECURITY_FUNCTION_CODE) && (requestMsgBody != null))
                {
                    ret = 0;
                }
                else
                {
                    ret = (uint)E_SECURITY_CODE.MODBUS_CODE_DRIVE_CONNECTION_ERROR;
                }
            }

            if (ret == 0)
            {
                // 4/ read server certificate response
                byte numberOfCertificates = 0;

                // decode the clientCertificate message from the server
                ret = (uint)nativeLayer.decode_MdbSecurity_Handshake_Exchange(
                    requestMsgBody, (uint)requestMsgBody.Length,
                    NativeModbusSecurity.E_HANDSHAKE_EXCHANGE_TYPE.HANDSHAKE_CERTIFICATE_EXCHANGE,
                    null, 0, null, ref numberOfCertificates);
            }

            if (ret == 0)
            {
                // Send Client certificate stuff to be verified by the server
                byte[] request = clientCertificate;
                Array.Resize<byte>(ref request, (int)frameSize);
                handshakeBuffer.AddRange(request.Skip(6).ToList());
                handshakeBuffer.AddRange(requestMsgBody.Skip(6).ToList());
            }

            // The key exchange and change-cipher steps run only when the server flagged resumption
            // (isResumption == 1). Otherwise the handshake goes straight from the certificate
            // exchange to the Finished hash, and m_srvKey stays null.
            if (sessionResumption == true)
            {
                if (ret == 0)
                {
                    // 5/ send client key exchange
                    frameSize = (uint)requestFrame.Length;
                    ret = (uint)nativeLayer.encode_MdbSecurity_Handshake_Exchange(
                        NativeModbusSecurity.E_HANDSHAKE_EXCHANGE_TYPE.HANDSHAKE_KEY_EXCHANGE,
                        null, 0, requestFrame, ref frameSize);
                }

                if (ret == 0)
                {
                    int requestFrameSize = (int)frameSize;
                    clientKeyExchange = new byte[requestFrameSize];

                    Array.Copy(requestFrame, clientKeyExchange, frameSize);

                    if (sendCB(clientKeyExchange, out requestMsgBody, MODBUS_SECURITY_FUNCTION_CODE) && (requestMsgBody != null))
                    {
                        ret = 0;
                    }
                    else
                    {
                        ret = (uint)E_SECURITY_CODE.MODBUS_CODE_DRIVE_CONNECTION_ERROR;
                    }
                }

                if (ret == 0)
                {
                    // 6/ read key exchange response
                    // data type (same as in send) is only considered
                    Byte[] premasterKey = new Byte[16];
                    Byte premasterKeyLength = (Byte)premasterKey.Length;
                    ret = (uint)nativeLayer.decode_MdbSecurity_Handshake_Exchange(
                                    requestMsgBody, (uint)requestMsgBody.Length,
                                    NativeModbusSecurity.E_HANDSHAKE_EXCHANGE_TYPE.HANDSHAKE_KEY_EXCHANGE,
                                    clientPrivateCertificate, (uint)clientPrivateCertificate.Length, premasterKey, ref premasterKeyLength);
                    if (ret == 0)
                    {
                        // Exactly two premaster lengths are valid. 16 bytes becomes the AES key
                        // used for every later encode and decode. 0 means traffic stays
                        // unencrypted. Any other length is treated as an invalid reply.
                        if (premasterKeyLength == AES_KEY_SIZE)
                        {
                            // in case where encryption is not needed
                            m_srvKey = premasterKey;
                        }
                        else if (premasterKeyLength == 0)
                        {
                            m_srvKey = null;
                        }
                        else
                        {
                            // should not return different from this two results
                            ret = (uint)E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                        }
                    }
                }

                if (ret == 0)
                {
                    // Send Client certificate stuff to be verified by the server
                    byte[] request = clientKeyExchange;
                    Array.Resize<byte>(ref request, (int)frameSize);
                    handshakeBuffer.AddRange(request.Skip(6).ToList());
                    handshakeBuffer.AddRange(requestMsgBody.Skip(6).ToList());
                }

                if (ret == 0)
                {
                    // 7/ send client change cipher spec
                    frameSize = (uint)requestFrame.Length;
                    ret = (uint)nativeLayer.encode_MdbSecurity_ChangeCipherState(
                                1, // change to Read - Write state
                                null,
                                null,
                                0,
                                requestFrame,
                                ref frameSize);
                }

                if (ret == 0)
                {
                    int requestFrameSize = (int)frameSize;
                    clientKeyExchange = new byte[requestFrameSize];
                    Array.Copy(requestFrame, clientKeyExchange, frameSize);
                    if (sendCB(clientKeyExchange, out requestMsgBody, MODBUS_SECURITY_FUNCTION_CODE) && (requestMsgBody != null))
                    {
                        ret = 0;
                    }
                    else
                    {
                        ret = (uint)E_SECURITY_CODE.MODBUS_CODE_DRIVE_CONNECTION_ERROR;
                    }
                }

                if (ret == 0)
                {
                    // 8/ read server cipher spec response
                    ret = (uint)nativeLayer.decode_MdbSecurity_ChangeCipherState(
                                    requestMsgBody, (uint)requestMsgBody.Length,
                                    m_srvKey,
                                    null,
                                    0,
                                    1); // change to Read - Write state
                }
            }

            // calculate and send hash
            Byte[] serverHash = new Byte[20];

            using (SHA1 sha1 = new SHA1CryptoServiceProvider())
            {
                // calculate hash
                byte[] hashOfMessages = sha1.ComputeHash(handshakeBuffer.ToArray());

                // send hash
                if (ret == 0)
                {
                    // 7/8 send finished
                    // encrypted using client write key
                    frameSize = (uint)requestFrame.Length;
                    ret = (uint)nativeLayer.encode_MdbSecurity_Handshake_Finished(
                                                                        hashOfMessages,
                                                                        (byte)hashOfMessages.Length,
                                                                        m_srvKey,
                                                                        null,
                                                                        0,
                                                                        requestFrame,
                                                                        ref frameSize);
                }

                if (ret == 0)
                {
                    Byte[] clientFinished;
                    int requestFrameSize = (int)frameSize;
                    clientFinished = new byte[requestFrameSize];

                    Array.Copy(requestFrame, clientFinished, frameSize);

                    if (sendCB(clientFinished, out requestMsgBody, MODBUS_SECURITY_FUNCTION_CODE) && (requestMsgBody != null))
                    {
                        ret = 0;
                    }
                    else
                    {
                        ret = (uint)E_SECURITY_CODE.MODBUS_CODE_DRIVE_CONNECTION_ERROR;
                    }
                }

                if (ret == 0)
                {
                    // 9/ recv the security response (encrypted)
                    UInt16 responseDataLength = (UInt16)serverHash.Length;
                    ret = (uint)nativeLayer.decode_MdbSecurity_Handshake_Finished(
                                                                        requestMsgBody,
                                                                        (uint)requestMsgBody.Length,
                                                                        m_srvKey,
                                                                        null,
                                                                        0,
                                                                        serverHash,
                                                                        ref responseDataLength);
                }

                if (ret == 0)
                {
                    // 10/ verify server verifyData by comparing hash with verify data
                    handshakeBuffer.Add((byte)serverHash.Length);
                    handshakeBuffer.AddRange(hashOfMessages);

                    byte[] hashToVerify = sha1.ComputeHash(handshakeBuffer.ToArray());

                    // verify
                    for (int i = 0; i < hashToVerify.Length; ++i)
                    {
                        if (hashToVerify[i] != serverHash[i])
                        {
                            ret = (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_ERROR_BAD_RECORD_MAC;
                            break;
                        }
                    }
                }
            }

            return (E_SECURITY_CODE)ret;
        }
        #endregion

        #region SECURITY CHANNEL POLICY

        /// <summary>
        /// Check if the Drive reacts about the security commands. Uses a Security request
        /// to find it.
        /// </summary>
        /// <param name="sendCB">method to send data to the server</param>
        /// <param name="isSecuritySupported">True if the Drive supports security. isSecuritySupported is only updated in this case
        /// False if not. isSecuritySupported is only updated in this case </param>
        /// <returns>0 for OK, error code otherwise</returns>
        public E_SECURITY_CODE GetSecuritySupport(SendRequestCallback sendCB, out bool isSecuritySupported)
        {
            // This defaults to false, so any error outside the two handled ranges also reports no
            // support.
            isSecuritySupported = false;

            byte[] policyValue = null;
            // UID 0xFFFFFFFF is used only as a probe. The reply's error class decides the result,
            // not its content.
            E_SECURITY_CODE retCode = channelPolicy(sendCB,
                                                    E_CHANNEL_OPERATION_TYPE.CHANNEL_GET_POLICY,
                                                    0xFFFFFFFF,
                                                    E_POLICY_TYPE.POLICY_CHANNEL,
                                                    out policyValue);

            // A Modbus exception (codes 50 to 60) means the drive does not handle security. This
            // is reported as OK with false. A security code from 800 to 844 means the drive does
            // handle it, and this is reported as OK with true. Any other code is returned
            // unchanged with isSecuritySupported false. That includes 845, network errors and
            // INVALID_REPLY.
            if (((uint)retCode >= (uint)E_SECURITY_CODE.MODBUS_CODE_MDB_EXCEPTION_ILLEGAL_FUNCTION) &&
                ((uint)retCode <= (uint)E_SECURITY_CODE.MODBUS_CODE_MDB_EXCEPTION_UNKNOWN_ERROR))
            {
                // A Modbus exception error is returned => Security is not managed
                retCode = E_SECURITY_CODE.MODBUS_CODE_OK;
                isSecuritySupported = false;
            }
            else if (retCode == E_SECURITY_CODE.MODBUS_CODE_OK || // No error or security error => Security is managed
                     ((uint)retCode >= (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_WARNING_CLOSE_NOTIFY) && ((uint)retCode <= (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_PASSWORD_ERROR))
            {
                // Security is managed
                retCode = E_SECURITY_CODE.MODBUS_CODE_OK;
                isSecuritySupported = true;
            }

            return retCode;
        }

        /// <summary>
        /// Get Connection Establishing Server (CET) Policy
        /// </summary>
        /// <param name="sendCB">method to send data to the server</param>
        /// <param name="channelUID">UID of the channel</param>
        /// <param name="passwordNeeded">true - a password is needed to connect to this CET</param>
        /// <returns>0 for OK, error code otherwise</returns>
        public E_SECURITY_CODE GetSecurityCETPolicy(SendRequestCallback sendCB, UInt32 channelUID, out bool passwordNeeded)
        {
            passwordNeeded = false;

            //CET ID 1, 2, 3, 4 & 5 are valid only
            Byte maskID = (Byte)(m_CETClientID >> 4);
            // Only CET mask IDs 1 to 5 are accepted. Any other certificate prefix fails here,
            // before anything is sent.
            if (maskID < 1 || maskID > 5)
            {
                return E_SECURITY_CODE.MODBUS_CODE_SECURITY_ERROR_BAD_CERTIFICATE;
            }
            byte[] policyValue = null;
            UInt32 ret = (uint)channelPolicy(sendCB,
                                            E_CHANNEL_OPERATION_TYPE.CHANNEL_GET_POLICY,
                                            channelUID,
                                            E_POLICY_TYPE.POLICY_CET,
                                            out policyValue);
            if (ret == 0)
            {
                // The returned policy must start with the POLICY_CET tag. Its length byte must
                // equal exactly the number of bytes that follow.
                if (policyValue == null || policyValue.Length < 2 || policyValue[0] != (byte)E_POLICY_TYPE.POLICY_CET || policyValue[1] != (policyValue.Length - 2))
                {
                    return E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                }
                bool connectAccepted = false;
                // The mask bit is the bit at the CET's ID. For example, mask ID 3 gives 0x08.
                byte maskBit = (byte)(1 << maskID);
                int i = 2;
                while (i < policyValue.Length)
                {
                    // Parse only if CIP and Modbus channel are in the CETs
                    if (policyValue.Length - i < 3)
                    {
                        return E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                    }
                    Byte tag = policyValue[i++];
                    Byte length = policyValue[i++];
                    if (length != 1)
                    {
                        return E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                    }
                    Byte mask = (byte)policyValue[i++];
                    // Tag 4 grants access without a password and tag 5 with one. If the bit is set
                    // under both tags, passwordNeeded ends up true.
                    if (tag == 4) // access without password
                    {
                        if (((mask & maskBit) == maskBit))
                        {
                            connectAccepted = true;
                        }
                    }
                    else if (tag == 5) // access with password
                    {
                        if ((mask & maskBit) == maskBit)
                        {
                            connectAccepted = true;
                            passwordNeeded = true;
                        }
                    }
                }
                // Access is refused unless at least one entry has this CET's bit set.
                if (!connectAccepted)
                {
                    ret = (uint)E_SECURITY_CODE.MODBUS_CODE_SECURITY_UNAUTHORIZED_CET;
                }
            }
            return (E_SECURITY_CODE)ret;
        }

        /// <summary>
        /// Obtain security policy for a given channel
        /// </summary>
        /// <param name="sendCB">method to send data to the server</param>
        /// <param name="channelUID">UID of the channel</param>
        /// <param name="isSecurityEnabled">True if Modbus security is enable on channelUID</param>
        /// <returns>0 for OK, error code otherwise</returns>
        public E_SECURITY_CODE GetSecurityChannelPolicy(SendRequestCallback sendCB, UInt32 channelUID, out bool isSecurityEnabled)
        {
            isSecurityEnabled = false;

            byte[] serverData;
            Byte[] serverRequest = new byte[]
            {
                (byte)E_CHANNEL_OPERATION_TYPE.CHANNEL_GET_POLICY,             // Operation, channel UID, policy TLV
                (byte)E_POLICY_TYPE.POLICY_CHANNEL,        // Tag
                (byte)UInt32_LENGTH,                    // Length
                (byte)(channelUID >> 24),               // Channel UID
                (byte)(channelUID >> 16),               // Channel UID
                (byte)(channelUID >> 8),                // Channel UID
                (byte)(channelUID >> 0),                // Channel UID
                (byte)E_POLICY_TYPE.POLICY_CHANNEL,     // Security channel policy TLV
                (byte)BYTE_LENGTH
            };
            E_SECURITY_CODE retCode = securitySendApplicationData(sendCB, serverRequest, out serverData);

            // The enable flag is read from byte 9 of the decoded reply. A shorter reply leaves
            // isSecurityEnabled false, yet the call still returns OK.
            if ((retCode == E_SECURITY_CODE.MODBUS_CODE_OK) && (serverData != null) && (serverData.Length > 9))
            {
                // Security value option is in value byte 9
                isSecurityEnabled = (serverData[9] == 1);
            }

            return retCode;
        }

        /// <summary>
        /// Set security policy for a given channel
        /// </summary>
        /// <param name="sendCB">method to send data to the server</param>
        /// <param name="channelUID">UID of the channel</param>
        /// <param name="enableSecurity">True if security should be enabled</param>
        /// <returns>0 for OK, error code otherwise</returns>
        public E_SECURITY_CODE SetSecurityChannelPolicy(SendRequestCallback sendCB, UInt32 channelUID, bool enableSecurity)
        {
            Byte[] serverRequest = new byte[]
            {
                (byte)E_CHANNEL_OPERATION_TYPE.CHANNEL_SET_POLICY,            // Operation, channel UID, policy TLV, channel policy TLV, value type
                (byte)E_POLICY_TYPE.POLICY_CHANNEL,        // Tag
                (byte)UInt32_LENGTH,                    // Length
                (byte)(channelUID >> 24),               // Channel UID
                (byte)(channelUID >> 16),               // Channel UID
                (byte)(channelUID >> 8),                // Channel UID
                (byte)(channelUID >> 0),                // Channel UID
                (byte)E_POLICY_TYPE.POLICY_CHANNEL,     // Security channel policy TLV
                (byte)BYTE_LENGTH,                      // Length
                0                                       // Security enable value (Enabled = 1, Disabled = 0)
            };

            if (enableSecurity)
            {
                // Byte 9 is the value byte of the channel policy TLV, matching the position read
                // by GetSecurityChannelPolicy.
                serverRequest[9] = 1;
            }
            else
            {
                serverRequest[9] = 0;
            }
            byte[] serverData;
            return securitySendApplicationData(sendCB, serverRequest, out serverData);
        }
        #endregion

        #region USER POLICY


        /// <summary>
        /// Get a channel user policy and flags (first login, default password and other fields
        /// not mentioned)
        /// </summary>
        /// <param name="sendCB">method to send data to the server</param>
        /// <param name="channelUID">channel identifier</param>
        /// <param name="policyMode">enabled/disabled</param>
        /// <param name="passwordHistory">history of password</param>
        /// <param name="specialCharacter">number of special character needed</param>
        /// <param name="numericCharacter">number of numeric character needed</param>
        /// <param name="alphaCharacter">number of alpha character needed</param>
        /// <param name="minSize">minimal size of password</param>
        /// <param name="changePasswordRequested">true if user has to change his password</param>
        /// <param name="defaultPasswordUsed">true if default password is used</param>
        /// <returns>0 for OK, error code otherwise</returns>
        public E_SECURITY_CODE GetSecurityUserPolicy(SendRequestCallback sendCB,
                                                UInt32 channelUID,
                                                out byte policyMode, out byte passwordHistory,
                                                out byte specialCharacter, out byte numericCharacter,
                                                out byte alphaCharacter, out byte minSize,
                                                out bool changePasswordRequested,
                                                out bool defaultPasswordUsed)
        {
            E_USER_ROLE userRole;
            return GetSecurityUserPolicy(sendCB, channelUID, out policyMode, out passwordHistory,
                out specialCharacter, out numericCharacter, out alphaCharacter, out minSize,
                out changePasswordRequested, out defaultPasswordUsed, out userRole);
        }


        /// <summary>
        /// Get a channel user policy, role, and flags (first login, default password and other fields
        /// not mentioned)
        /// </summary>
        /// <param name="sendCB">method to send data to the server</param>
        /// <param name="channelUID">channel identifier</param>
        /// <param name="policyMode">enabled/disabled</param>
        /// <param name="passwordHistory">history of password</param>
        /// <param name="specialCharacter">number of special character needed</param>
        /// <param name="numericCharacter">number of numeric character needed</param>
        /// <param name="alphaCharacter">number of alpha character needed</param>
        /// <param name="minSize">minimal size of password</param>
        /// <param name="changePasswordRequested">true if user has to change his password</param>
        /// <param name="defaultPasswordUsed">true if default password is used</param>
        /// <returns>0 for OK, error code otherwise</returns>
        public E_SECURITY_CODE GetSecurityUserPolicy(SendRequestCallback sendCB,
                                                UInt32 channelUID,
                                                out byte policyMode, out byte passwordHistory,
                                                out byte specialCharacter, out byte numericCharacter,
                                                out byte alphaCharacter, out byte minSize,
                                                out bool changePasswordRequested,
                                                out bool defaultPasswordUsed,
                                                out E_USER_ROLE userRole)
        {
            policyMode = 0;
            passwordHistory = 0;
            specialCharacter = 0;
            numericCharacter = 0;
            alphaCharacter = 0;
            minSize = 0;
            changePasswordRequested = false;
            defaultPasswordUsed = false;
            userRole = E_USER_ROLE.UNKNOWN;
            byte[] policyValue;

            UInt32 ret = (uint)channelPolicy(sendCB,
                                        E_CHANNEL_OPERATION_TYPE.CHANNEL_GET_POLICY,
                                        channelUID,
                                        E_POLICY_TYPE.POLICY_USER,
                                        out policyValue);
            if (ret == 0 && policyValue != null)
            {
                // The policy is a list of TLVs. Only POLICY_USER entries are opened, and every
                // other tag is skipped by its length.
                int i = 0;
                while (i < policyValue.Length && ret == 0)
                {
                    // At least tag and length must remain before each TLV header is read.
                    // Otherwise the reply is invalid.
                    if (i + 2 > policyValue.Length)
                    {
                        ret = (uint)E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                        break;
                    }
                    Byte tag = (Byte)policyValue[i++];
                    Byte length = (Byte)policyValue[i++];
                    if (tag == (byte)E_POLICY_TYPE.POLICY_USER)
                    {
                        // The user policy's length bounds a nested TLV list of password rules and
                        // permissions.
                        int offset = i + length;
                        while (i < offset && ret == 0)
                        {
                            if (i + 2 > policyValue.Length)
                            {
                                ret = (uint)E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                                break;
                            }
                            Byte userTag = (Byte)policyValue[i++];
                            Byte userLength = (Byte)policyValue[i++];
                            switch (userTag)
                            {
                                case (Byte)E_USER_POLICY_TYPE:
                                    // The password rule block must be exactly 6 bytes, in this
                                    // order: mode, history, special, numeric, alpha, minimum size.
                                    if (userLength == 6 && i + 6 <= policyValue.Length)
                                    {
                                        policyMode = (byte)policyValue[i++];
                                        passwordHistory = (byte)policyValue[i++];
                                        specialCharacter = (byte)policyValue[i++];
                                        numericCharacter = (byte)policyValue[i++];
                                        alphaCharacter = (byte)policyValue[i++];
                                        minSize = (byte)policyValue[i++];
                                    }
                                    else
                                    {
                                        ret = (uint)E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                                    }
                                    break;
                                case (Byte)E_PERMISSION_TYPE:
                                    // first 9 bits are permissions
                                    // we skip this part
                                    if (i + 1 > policyValue.Length)
                                    {
                                        ret = (uint)E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                                        break;
                                    }
                                    byte permNumber = policyValue[i++];
                                    i = i + permNumber;
                                    if (i + 2 > policyValue.Length)
                                    {
                                        ret = (uint)E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                                        break;
                                    }
                                    // if the tag is the permission, we analyse it
                                    byte role = (byte)policyValue[i++];
                                    switch (role)
                                    {
                                        // Role 0 maps to ROOT and 0xff to ADMIN. Every other value
                                        // leaves UNKNOWN.
                                        case 0:
                                            userRole = E_USER_ROLE.ROOT;
                                            break;
                                        case 0xff:
                                            userRole = E_USER_ROLE.ADMIN;
                                            break;
                                        default:
                                            userRole = E_USER_ROLE.UNKNOWN;
                                            break;
                                    }
                                    // then the flags
                                    byte flags = (byte)policyValue[i++];
                                    // Flag bit 0 means a password change is required and bit 1
                                    // means the default password is in use. Any other bits are
                                    // ignored.
                                    if ((flags & (1 << 0)) == (1 << 0))
                                    {
                                        changePasswordRequested = true;
                                    }
                                    if ((flags & (1 << 1)) == (1 << 1))
                                    {
                                        defaultPasswordUsed = true;
                                    }
                                    break;
                                default:
                                    // Unknown nested tags are skipped by their length, so new
                                    // fields from the server do not break parsing.
                                    i = i + userLength;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        i = i + length;
                    }
                }
            }
            // The role and flags come from the permission TLV. If it is absent, they stay at their
            // UNKNOWN and false defaults.
            return (E_SECURITY_CODE)ret;
        }

        /// <summary>
        /// Class describing a channel
        /// </summary>
        public class ChannelDescription
        {
            private UInt32 m_channelUID;

            /// <summary>
            /// Get the channel ID
            /// </summary>
            public UInt32 ChannelUID
            {
                get { return m_channelUID; }
            }

            private String m_slotID;

            /// <summary>
            /// Get the slot ID
            /// </summary>
            public String SlotID
            {
                get { return m_slotID; }
            }

            private String m_modelID;

            /// <summary>
            /// Get the model ID
            /// </summary>
            public String ModelID
            {
                get { return m_modelID; }
            }

            private String m_protocolID;

            /// <summary>
            /// Get the protocol ID
            /// </summary>
            public String ProtocolID
            {
                get { return m_protocolID; }
            }

            /// <summary>
            /// Constructor of the class
            /// </summary>
            /// <param name="UID"></param>
            /// <param name="slotID"></param>
            /// <param name="modelID"></param>
            /// <param name="protocolID"></param>
            public ChannelDescription(UInt32 UID, String slotID, String modelID, String protocolID)
            {
                m_channelUID = UID;
                m_slotID = slotID;
                m_modelID = modelID;
                m_protocolID = protocolID;
            }
        };


        /// <summary>
        /// Get the list of channels available on the server with their description
        /// </summary>
        /// <param name="sendCB">method to send data to the server</param>
        /// <param name="channelsList">List of channels</param>
        /// <returns>0 for OK, error code otherwise</returns>
        public E_SECURITY_CODE GetAllChannelsUID(SendRequestCallback sendCB, out List<ChannelDescription> channelsList)
        {
            channelsList = new List<ChannelDescription>();

            // Operation 3 with an empty TLV asks for the list of all channels.
            byte[] serverRequest = new byte[]
            {
                3, // Operation
                0, // Tag
                0  // Length
            };
            byte[] serverData;

            E_SECURITY_CODE retCode = securitySendApplicationData(sendCB, serverRequest, out serverData);

            if (retCode == E_SECURITY_CODE.MODBUS_CODE_OK)
            {
                // The reply must echo operation 3 and have 0 in byte 2. The channel TLVs start at
                // byte 3.
                if (serverData == null || serverData.Length < 3 || serverData[0] != 3 ||
                    serverData[2] != 0)
                {
                    retCode = E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                }
                else
                {
                    int i = 3;
                    while (i < serverData.Length && retCode == E_SECURITY_CODE.MODBUS_CODE_OK)
                    {
                        if (i + 2 > serverData.Length)
                        {
                            retCode = E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                            break;
                        }
                        Byte tag = (Byte)serverData[i++];
                        Byte length = (Byte)serverData[i++];

                        // PolicyAll TAG
                        if (tag == 6)
                        {
                            // Gather all Policy information (delimited by length)
                            int policyEndIndex = i + length;
                            while (i < policyEndIndex && retCode == E_SECURITY_CODE.MODBUS_CODE_OK)
                            {
                                if (i + 2 > serverData.Length)
                                {
                                    retCode = E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                                    break;
                                }
                                // tag = TAG 
                                tag = (Byte)serverData[i++];
                                length = (Byte)serverData[i++];

                                // POLICY_INFORMATION Tag
                                if (tag == 7)
                                {
                                    uint channelUid = 0;
                                    String slotID = String.Empty;
                                    String modelID = String.Empty;
                                    String protocolID = String.Empty;

                                    int informationEndIndex = i + length;
                                    while (i < informationEndIndex && retCode == E_SECURITY_CODE.MODBUS_CODE_OK)
                                    {
                                        if (i + 2 > serverData.Length)
                                        {
                                            retCode = E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                                            break;
                                        }
                                        // Tag = Channel_UID, Slot_ID, ModelID, Protocol_ID                                
                                        tag = (Byte)serverData[i++];
                                        length = (Byte)serverData[i++];

                                        switch (tag)
                                        {
                                            case 8:
                                                if (length != 4 || i + 4 > serverData.Length)
                                                {
                                                    retCode = E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                                                }
                                                else
                                                {
                                                    // The channel UID is 4 bytes, big-endian. For
                                                    // example, 00 00 01 02 gives 258.
                                                    channelUid = (UInt32)serverData[i] << 24 | (UInt32)serverData[i + 1] << 16 | (UInt32)serverData[i + 2] << 8 | (UInt32)serverData[i + 3];
                                                    i += 4;
                                                }
                                                break;
                                            case 9:
                                                if (i + length > serverData.Length)
                                                {
                                                    retCode = E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                                                }
                                                else if (length > 0)
                                                {
                                                    for (int y = 0; y < length; ++y)
                                                    {
                                                        // Each byte becomes one char of the same code value.
                                                        // No text decoding is applied.
                                                        slotID += ((char)serverData[i++]).ToString();
                                                    }
                                                }
                                                break;
                                            case 10:
                                                if (i + length > serverData.Length)
                                                {
                                                    retCode = E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                                                }
                                                else if (length > 0)
                                                {
                                                    for (int y = 0; y < length; ++y)
                                                    {
                                                        modelID += ((char)serverData[i++]).ToString();
                                                    }
                                                }
                                                break;
                                            case 11:
                                                if (i + length > serverData.Length)
                                                {
                                                    retCode = E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                                                }
                                                else if (length > 0)
                                                {
                                                    for (int y = 0; y < length; ++y)
                                                    {
                                                        protocolID += ((char)serverData[i++]).ToString();
                                                    }
                                                }
                                                break;
                                            default:
                                                i += length;
                                                break;
                                        }
                                    }
                                    // A description is added for every tag 7 block, even one with
                                    // missing fields. Those fields keep UID 0 and empty strings.
                                    ChannelDescription desc = new ChannelDescription(channelUid, slotID, modelID, protocolID);
                                    channelsList.Add(desc);
                                }
                                else
                                {
                                    i += length;
                                }
                            }
                        }
                        else
                        {
                            i += length;
                        }
                    }
                }
            }
            return retCode;
        }


        /// <summary>
        /// Set a channel user policy and flags (first login, default password and other fields
        /// not mentioned)
        /// </summary>
        /// <param name="sendCB">method to send data to the server</param>
        /// <param name="channelUID">channel identifier</param>
        /// <param name="policyMode">enabled/disabled</param>
        /// <param name="passwordHistory">history of password</param>
        /// <param name="specialCharacter">number of special character needed</param>
        /// <param name="numericCharacter">number of numeric character needed</param>
        /// <param name="alphaCharacter">number of alpha character needed</param>
        /// <param name="minSize">minimal size of password</param>
        /// <returns>0 for OK, error code otherwise</returns>
        public E_SECURITY_CODE SetSecurityUserPolicy(SendRequestCallback sendCB,
                                                    UInt32 channelUID,
                                                    byte policyMode, byte passwordHistory,
                                                    byte specialCharacter, byte numericCharacter,
                                                    byte alphaCharacter, byte minSize)
        {
            Byte[] serverRequest = new byte[]
            {
                (byte)E_CHANNEL_OPERATION_TYPE.CHANNEL_SET_POLICY,             // Operation, channel UID, policy TLV
                (byte)E_POLICY_TYPE.POLICY_CHANNEL,        // Tag
                (byte)UInt32_LENGTH,                    // Length
                (byte)(channelUID >> 24),               // Channel UID
                (byte)(channelUID >> 16),               // Channel UID
                (byte)(channelUID >> 8),                // Channel UID
                (byte)(channelUID >> 0),                // Channel UID
                (byte)E_POLICY_TYPE.POLICY_USER,        // User policy TLV
                8,                                      // Length

                (byte)E_USER_POLICY_TYPE,               // Tag
                6,                                      // Length
                policyMode,                             // Mode
                passwordHistory,                        // passwordHistory
                specialCharacter,                       // specialCharacter
                numericCharacter,                       // numericCharacter
                alphaCharacter,                         // alphaCharacter
                minSize                                 // minSize        
            };

            byte[] serverData;
            return securitySendApplicationData(sendCB, serverRequest, out serverData);
        }

        #endregion

        #region CHANNEL POLICY


        /// <summary>
        /// Send a policy request for a channel
        /// </summary>
        /// <param name="sendCB">method to send data to the server</param>
        /// <param name="operation">operation requested</param>
        /// <param name="channelUID">channel UID</param>
        /// <param name="policyType">policy type</param>
        /// <param name="policyValue">policy value returned</param>
        /// <returns>0 for OK, error code otherwise</returns>
        private E_SECURITY_CODE channelPolicy(SendRequestCallback sendCB,
                                        E_CHANNEL_OPERATION_TYPE operation,
                                        UInt32 channelUID,
                                        E_POLICY_TYPE policyType,
                                        out Byte[] policyValue)
        {
            policyValue = null;

            // channel policy
            Byte[] serverRequest = new byte[]
            {
                (byte)operation,             // Operation, channel UID, policy TLV
                (byte)E_POLICY_TYPE.POLICY_CHANNEL,        // Tag
                (byte)UInt32_LENGTH,                    // Length
                (byte)(channelUID >> 24),               // Channel UID
                (byte)(channelUID >> 16),               // Channel UID
                (byte)(channelUID >> 8),                // Channel UID
                (byte)(channelUID >> 0),                // Channel UID
                (byte)policyType,                       // inputPolicy
                (byte)0xd0
            };
            byte[] serverData;
            E_SECURITY_CODE retCode = securitySendApplicationData(sendCB, serverRequest, out serverData);

            if (retCode == E_SECURITY_CODE.MODBUS_CODE_OK)
            {
                // get result
                // whole answer = 10 bytes
                // we align on the first one
                if (serverData == null || serverData.Length < 10)
                {
                    retCode = E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                }
                else
                {
                    // The copied policy starts at byte 7 (the tag) and spans tag, length byte and
                    // value. The value length is in byte 8. For example, serverData[8] = 4 copies
                    // 6 bytes, 7 to 12, and requires at least 13 bytes.
                    int policyValueSize = serverData[8] + 2;
                    if (7 + policyValueSize > serverData.Length)
                    {
                        retCode = E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                    }
                    else
                    {
                        policyValue = new Byte[policyValueSize];
                        for (int j = 0; j < policyValueSize; j++)
                        {
                            policyValue[j] = serverData[7 + j];
                        }
                    }
                }
            }
            return retCode;
        }

        #endregion

        #region LOGIN, PASSWORD
        /// <summary>
        /// Send a login with a password to the server
        /// </summary>
        /// <param name="sendCB">method to send data to drive</param>
        /// <param name="login">login</param>
        /// <param name="password">password</param>
        /// <returns>0 for OK, error code otherwise</returns>
        public E_SECURITY_CODE PasswordLogin(SendRequestCallback sendCB, String login, SecureString password)
        {
            if (string.IsNullOrEmpty(login))
            {
                return E_SECURITY_CODE.MODBUS_CODE_INVALID_PARAMETER;
            }
            // A null new password makes this a login without a password change. A null or empty
            // current password skips the password phase entirely.
            return performLogin(sendCB, login, password, null);
        }

        /// <summary>
        /// Send a login with a password and an updated password to the server
        /// </summary>
        /// <param name="sendCB">method to send data to drive</param>
        /// <param name="login">login</param>
        /// <param name="oldPassword">password</param>
        /// <param name="newPassword">new password</param>
        /// <returns>0 for OK, error code otherwise</returns>
        public E_SECURITY_CODE PasswordLoginChange(SendRequestCallback sendCB, String login, SecureString oldPassword, SecureString newPassword)
        {
            // A password change requires both passwords. A plain login lets the password be null.
            if (string.IsNullOrEmpty(login) || oldPassword == null || newPassword == null)
            {
                return E_SECURITY_CODE.MODBUS_CODE_INVALID_PARAMETER;
            }
            return performLogin(sendCB, login, oldPassword, newPassword);
        }

        /// <summary>
        /// Send a login with a password and an updated password to the server
        /// </summary>
        /// <param name="sendCB">method to send data to drive</param>
        /// <param name="login">login</param>
        /// <param name="currentPassword">actual password</param>
        /// <param name="newPassword">new password, NULL if not updating</param>
        /// <returns>0 for OK, error code otherwise</returns>
        private E_SECURITY_CODE performLogin(SendRequestCallback sendCB, String login, SecureString currentPassword, SecureString newPassword)
        {
            UInt32 ret = 0;

            // Validate  parameters
            if (sendCB == null || string.IsNullOrEmpty(login))
            {
                return E_SECURITY_CODE.MODBUS_CODE_INVALID_PARAMETER;
            }

            // Get Native Modbus Security instance
            NativeModbusSecurity nativeLayer = NativeModbusSecurity.Instance();
            if (nativeLayer == null)
            {
                return E_SECURITY_CODE.MODBUS_CODE_INTERNAL_ERROR;
            }

            // Get the pointer to Password SecureString object
            IntPtr pCurPwdSecureString = IntPtr.Zero;
            IntPtr pNewPwdSecureString = IntPtr.Zero;
            string curPwd = null;
            string newPwd = null;
            if (currentPassword != null)
            {
                // The unmanaged copies are zeroed and freed at the end of the method. The managed
                // strings built from them stay in memory until collected.
                pCurPwdSecureString = Marshal.SecureStringToGlobalAllocUnicode(currentPassword);
                curPwd = Marshal.PtrToStringUni(pCurPwdSecureString);
            }
            if (newPassword != null)
            {
                pNewPwdSecureString = Marshal.SecureStringToGlobalAllocUnicode(newPassword);
                newPwd = Marshal.PtrToStringUni(pNewPwdSecureString);
            }

            Byte[] requestFrame = new byte[260];
            Byte[] response = null;
            UInt32 frameSize = (UInt32)requestFrame.Length;
            Byte[] responseMessage = new byte[260];
            UInt32 responseMessageSize = (UInt32)responseMessage.Length;

            Byte[] clientRand = new Byte[32];
            Byte[] serverRand = new Byte[32];
            byte[] loginHash = new byte[32];

            ushort tlvDataMessageLen = 0;
            // This buffer is written by the password encoder and later read by the password
            // decoder. It is also shared with responseMessage, so both calls must stay in this
            // order.
            byte[] responseTLVDataResult = new byte[32];

            // generate client random
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(clientRand);
            }
            // With no session key, m_srvKey is null and the login travels without encryption.
            ret = (uint)nativeLayer.encode_MdbSecurity_Login(login, clientRand, m_srvKey,
                null, 0, requestFrame, ref frameSize);

            if (ret == 0)
            {
                // The frame is cut to its encoded length for sending, then grown back to 260
                // before the next encode reuses it as output.
                Array.Resize<byte>(ref requestFrame, (int)frameSize);

                // Send Login request
                if (sendCB(requestFrame, out response, MODBUS_SECURITY_FUNCTION_CODE) && (response != null))
                {
                    ret = 0;
                }
                else
                {
                    ret = (uint)E_SECURITY_CODE.MODBUS_CODE_DRIVE_CONNECTION_ERROR;
                }
            }

            if (ret == 0)
            {
                // decode the login response into server random
                ret = (uint)nativeLayer.decode_MdbSecurity_Login(response, (uint)response.Length,
                    m_srvKey,
                    null, 0,
                    serverRand, loginHash, out tlvDataMessageLen);
            }


            // The password stage only runs after the login reply has supplied the server random
            // and login hash.
            if (!string.IsNullOrEmpty(curPwd) && ret == 0)
            {
                Array.Resize<byte>(ref requestFrame, (int)responseMessage.Length);
                frameSize = (UInt32)requestFrame.Length;
                ret = (uint)nativeLayer.encode_MdbSecurity_Password(login, curPwd, newPwd, clientRand, serverRand, loginHash,
                    tlvDataMessageLen, responseMessage, ref responseMessageSize, responseTLVDataResult, m_srvKey,
                    null, 0, requestFrame, ref frameSize);

                if (ret == 0)
                {
                    Array.Resize<byte>(ref requestFrame, (int)frameSize);

                    // Send Login request
                    if (sendCB(requestFrame, out response, MODBUS_SECURITY_FUNCTION_CODE) && (response != null))
                    {
                        ret = 0;
                    }
                    else
                    {
                        ret = (uint)E_SECURITY_CODE.MODBUS_CODE_DRIVE_CONNECTION_ERROR;
                    }
                }

                if (ret == 0)
                {
                    // verify login response and fill tlv response result
                    ret = (uint)nativeLayer.decode_MdbSecurity_Password(response, (uint)response.Length,
                                                                    m_srvKey,
                                                                    null, 0,
                                                                    responseMessage, responseMessageSize, responseTLVDataResult);
                }
            }

            // destroy
            if (pCurPwdSecureString != IntPtr.Zero)
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pCurPwdSecureString);
            }
            if (pNewPwdSecureString != IntPtr.Zero)
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pNewPwdSecureString);
            }

            return (E_SECURITY_CODE)ret;
        }


        #endregion



        /// <summary>
        /// Send a logout to the server
        /// </summary>
        /// <param name="sendCB">method to send data to the server</param>
        /// <param name="login">login</param>
        /// <returns>0 for OK, error code otherwise</returns>
        public E_SECURITY_CODE PasswordLogout(SendRequestCallback sendCB, String login)
        {
            // Each login char is truncated to one byte, and one length byte precedes the name. A
            // null login throws here, because this method has no parameter check.
            byte[] serverRequest = new byte[6 + login.Length];
            serverRequest[0] = 0x20;                                   // Operation
            serverRequest[1] = 1;
            serverRequest[2] = 1;
            serverRequest[3] = 1;
            serverRequest[4] = 5;
            serverRequest[5] = (byte)login.Length;                     // Login length
            for (int i = 0; i < login.Length; i++)
            {
                serverRequest[6 + i] = (byte)login[i];
            }

            byte[] serverData;
            return securitySendApplicationData(sendCB, serverRequest, out serverData);
        }

        /// <summary>
        /// Send a Goodbye session alert and remove part of the information linked to the
        /// session
        /// </summary>
        /// <param name="sendCB">method to send data to the server</param>
        /// <returns>0 for OK, error code otherwise</returns>
        public E_SECURITY_CODE RecordGoodbye(SendRequestCallback sendCB)
        {
            // Validate  parameters
            if (sendCB == null)
            {
                return E_SECURITY_CODE.MODBUS_CODE_INVALID_PARAMETER;
            }

            // Get Native Modbus Security instance
            NativeModbusSecurity nativeLayer = NativeModbusSecurity.Instance();
            if (nativeLayer == null)
            {
                return E_SECURITY_CODE.MODBUS_CODE_INTERNAL_ERROR;
            }

            Byte[] requestFrame = new byte[260];
            Byte[] response = null;

            UInt32 requestFrameSize = (UInt32)requestFrame.Length;
            // generate the encoded message
            uint ret = (uint)nativeLayer.encode_MdbSecurity_Alert(1, 0, m_srvKey,
                                                null, 0,
                                                requestFrame, ref requestFrameSize);
            if (ret == 0)
            {
                Array.Resize<byte>(ref requestFrame, (int)requestFrameSize);

                // Send Goodbye request
                if (sendCB(requestFrame, out response, MODBUS_SECURITY_FUNCTION_CODE) && (response != null))
                {
                    ret = 0;
                }
                else
                {
                    ret = (uint)E_SECURITY_CODE.MODBUS_CODE_DRIVE_CONNECTION_ERROR;
                }
            }

            // decode the tls response
            if (ret == 0)
            {
                byte alertLevel, alertDescription;
                ret = (uint)nativeLayer.decode_MdbSecurity_Alert(response, (uint)response.Length,
                                                    m_srvKey,
                                                    null, 0,
                                                    out alertLevel, out alertDescription);
            }

            // remove session information
            m_srvKey = null;
            m_sessionID = null;

            return (E_SECURITY_CODE)ret;
        }

        /// <summary>
        /// Select a profile taken in charge by the server
        /// </summary>
        /// <param name="sendCB">method to send data to the server</param>
        /// <param name="password">PBKDF2(HMAC-SHA-256, profile, salt, N, K) with PBKDF2 algorithm with N the iteration count and K the output length in bytes</param>
        /// <param name="profileType">Expected profile</param>
        /// <param name="iterationCount"></param>
        /// <returns>0 for OK, error code otherwise</returns>
        public E_SECURITY_CODE SelectSecurityProfile(SendRequestCallback sendCB, SecureString password, E_PROFILE_TYPE profileType, UInt16 iterationCount)
        {
            // Validate  parameters
            if (sendCB == null)
            {
                return E_SECURITY_CODE.MODBUS_CODE_INVALID_PARAMETER;
            }

            // Get Native Modbus Security instance
            NativeModbusSecurity nativeLayer = NativeModbusSecurity.Instance();
            if (nativeLayer == null)
            {
                return E_SECURITY_CODE.MODBUS_CODE_INTERNAL_ERROR;
            }

            Byte[] requestFrame = new byte[260];
            Byte[] response = null;

            uint requestFrameSize = (uint)requestFrame.Length;

            string pwd = null;
            if (password != null)
            {
                IntPtr pPwdSecureString = IntPtr.Zero;
                pPwdSecureString = Marshal.SecureStringToGlobalAllocUnicode(password);
                pwd = Marshal.PtrToStringUni(pPwdSecureString);
                // The unmanaged copy is freed right away, because only the managed string is
                // passed to the encoder.
                Marshal.ZeroFreeGlobalAllocUnicode(pPwdSecureString);
            }
            // A null password is passed on as null. The profile type is sent as its enum value, 0
            // or 1.
            uint ret = (uint)nativeLayer.encode_MdbSecurity_SelectSecurityProfile(pwd, (byte)profileType, iterationCount, m_srvKey,
                null, 0, requestFrame, ref requestFrameSize);

            if (ret == 0)
            {
                Array.Resize<byte>(ref requestFrame, (int)requestFrameSize);

                // Send profile selection request
                if (sendCB(requestFrame, out response, MODBUS_SECURITY_FUNCTION_CODE) && (response != null))
                {
                    ret = 0;
                }
                else
                {
                    ret = (uint)E_SECURITY_CODE.MODBUS_CODE_DRIVE_CONNECTION_ERROR;
                }
            }

            // decode the security response
            if (ret == 0)
            {
                ret = (uint)nativeLayer.decode_MdbSecurity_SelectSecurityProfile(response, (uint)response.Length,
                    m_srvKey,
                    null, 0);
            }

            return (E_SECURITY_CODE)ret;
        }

        #region Session
        /// <summary>
        /// Reset the session data
        /// </summary>
        /// <returns>OK</returns>
        public E_SECURITY_CODE ResetSessionData()
        {
            m_srvKey = null;
            // This clears all session state, including the CET client ID, so GetSecurityCETPolicy
            // fails until the next handshake.
            m_CETClientID = 0;
            m_sessionID = null;

            return E_SECURITY_CODE.MODBUS_CODE_OK;
        }


        /// <summary>
        /// Send a Modbus Security Request to the server
        /// </summary>
        /// <param name="sendCB">method to send data to drive</param>
        /// <param name="appData">request data</param>
        /// <param name="srvData">data returned</param>
        /// <returns>0 for OK, error code otherwise</returns>
        private E_SECURITY_CODE securitySendApplicationData(SendRequestCallback sendCB,
                                                    byte[] appData,
                                                    out byte[] srvData)
        {
            srvData = null;

            // Validate  parameters
            if (sendCB == null || appData == null)
            {
                return E_SECURITY_CODE.MODBUS_CODE_INVALID_PARAMETER;
            }

            // Get Native Modbus Security instance
            NativeModbusSecurity nativeLayer = NativeModbusSecurity.Instance();
            if (nativeLayer == null)
            {
                return E_SECURITY_CODE.MODBUS_CODE_INTERNAL_ERROR;
            }

            // generate the encoded message
            Byte[] requestFrame = new byte[260];
            Byte[] response = null;
            UInt32 requestFrameSize = (UInt32)requestFrame.Length;
            // The application data length is sent as 16 bits. The encoded frame must still fit in
            // the 260-byte buffer.
            UInt32 ret = (uint)nativeLayer.encode_MdbSecurity_ApplicationData(appData, (ushort)appData.Length, m_srvKey,
                                                null, 0, // local used for signing
                                                requestFrame, ref requestFrameSize);

            if (ret == 0)
            {
                Array.Resize<byte>(ref requestFrame, (int)requestFrameSize);

                // Send Modbus Security request
                if (sendCB(requestFrame, out response, MODBUS_SECURITY_FUNCTION_CODE) && (response != null))
                {
                    ret = 0;
                }
                else
                {
                    ret = (uint)E_SECURITY_CODE.MODBUS_CODE_DRIVE_CONNECTION_ERROR;
                }
            }

            // decode the tls response
            if (ret == 0)
            {
                // The decode buffer allows at most 260 bytes. The decoder writes back the real
                // length, which is used to trim the result.
                UInt16 responseMessageSize = 260;
                // allocate the decode buffer
                byte[] resultData = new byte[responseMessageSize];

                ret = (uint)nativeLayer.decode_MdbSecurity_ApplicationData(response, (uint)response.Length,
                    m_srvKey,
                    null, 0,
                    resultData, ref responseMessageSize);

                if (ret == 0)
                {
                    // reduce buffer to expected size
                    Array.Resize<byte>(ref resultData, responseMessageSize);
                    // srvData stays null on any failure, so callers test the return code before
                    // reading it.
                    srvData = resultData;
                }
            }

            return (E_SECURITY_CODE)ret;
        }

        #endregion


    }
}
