using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Tools.CyberSecurity;

namespace QuaveFen
{
    /// <summary>
    /// The policies, users, services and banners of the Modbus security server, read and written
    /// through secured application data. A request is the operation byte and the channel TLV
    /// (as for the channel policies), then the operation's TLVs; the server echoes the operation
    /// and the channel TLV in the first 7 bytes of its reply, followed by the TLVs it returns.
    /// </summary>
    public partial class ModbusSecurityManager
    {
        /// <summary>User, service and banner operations (after the channel policy get/set, 1 and 2).</summary>
        private enum E_USER_OPERATION_TYPE : byte
        {
            USER_GET_IDS = 16,
            USER_GET = 17,
            USER_CREATE = 18,
            USER_SET = 19,
            USER_DELETE = 20,
            USER_SET_PASSWORD = 21,
            USER_SET_PIN = 22,
            USER_UNLOCK = 23,
            USER_GET_ALL = 24,
            SERVICES_GET = 25,
            SERVICE_SET = 26,
            BANNER_GET = 27,
            BANNER_SET = 28,
            USER_LOGOUT = 29,
            USER_CHANGE_PIN = 30
        }

        // Policies beside those of E_POLICY_TYPE, and the TLVs of the operations above.
        private const byte POLICY_BRUTE_FORCE = 6;
        private const byte POLICY_SESSION_TIMEOUT = 7;
        private const byte E_PIN_POLICY_TYPE = 14;
        private const byte E_USER_NAME_TYPE = 15;
        private const byte E_APPLY_POLICY_TYPE = 16;
        private const byte TLV_USER_ID = 40;
        private const byte TLV_USER = 41;
        private const byte TLV_LOGIN = 42;
        private const byte TLV_SECRET_HASH = 43;
        private const byte TLV_SECRET = 44;
        private const byte TLV_SERVICE = 45;
        private const byte TLV_PERMISSION = 46;
        private const byte TLV_BANNER = 47;
        private const byte BANNER_HEADER = 1;
        private const byte BANNER_BODY = 2;
        private const byte USER_FLAG_PASSWORD_CHANGE = 1 << 0;
        private const byte USER_FLAG_DEFAULT_PASSWORD = 1 << 1;
        private const byte USER_FLAG_MANUAL_LOCK = 1 << 2;
        private const byte USER_FLAG_SESSION_LOCK = 1 << 3;
        private const byte BANNER_FLAG_DEFAULT = 1 << 0;
        private const byte BANNER_FLAG_UTF8 = 1 << 1;
        private const int SALT_SIZE = 16;
        private const int HASH_SIZE = 32;
        private const uint ALL_CHANNELS = 0xFFFFFFFF;

        /// <summary>A user of the server, as the user list gives it.</summary>
        public class UserInfo
        {
            public ushort Id { get; set; }
            public string Login { get; set; }
            public E_USER_ROLE Role { get; set; }
            public bool PasswordChangeRequired { get; set; }
            public bool DefaultPassword { get; set; }
            /// <summary>Locked by an administrator.</summary>
            public bool ManualLock { get; set; }
            /// <summary>Locked by too many failed logins.</summary>
            public bool UserLock { get; set; }
        }

        /// <summary>A port service of a channel: whether the user's role may change it, and whether it is on.</summary>
        public class Services
        {
            public ushort Id { get; set; }
            public bool Authorized { get; set; }
            public bool Status { get; set; }
        }

        #region POLICIES

        public E_SECURITY_CODE GetSecurityUserPolicy(SendRequestCallback sendCB, UInt32 channelUID,
            ref byte policyMode, ref byte passwordHistory, ref byte specialCharacter, ref byte numericCharacter,
            ref byte alphaCharacter, ref byte minSize, ref bool changePasswordRequested, ref bool defaultPasswordUsed,
            ref E_USER_ROLE userRole, ref string userName)
        {
            byte pinPolicyMode = 0, pinMinNumeric = 0, pinActivated = 0;
            return GetSecurityUserPolicy(sendCB, channelUID, ref policyMode, ref passwordHistory, ref specialCharacter,
                ref numericCharacter, ref alphaCharacter, ref minSize, ref changePasswordRequested, ref defaultPasswordUsed,
                ref userRole, ref userName, ref pinPolicyMode, ref pinMinNumeric, ref pinActivated);
        }

        /// <summary>
        /// The user policy with the user's name and the PIN policy: the password rules (TLV 12),
        /// role and flags (13), PIN mode, minimum numeric characters and activation (14) and the
        /// user name (15) inside the POLICY_USER TLV. Fields the reply lacks keep their values.
        /// </summary>
        public E_SECURITY_CODE GetSecurityUserPolicy(SendRequestCallback sendCB, UInt32 channelUID,
            ref byte policyMode, ref byte passwordHistory, ref byte specialCharacter, ref byte numericCharacter,
            ref byte alphaCharacter, ref byte minSize, ref bool changePasswordRequested, ref bool defaultPasswordUsed,
            ref E_USER_ROLE userRole, ref string userName, ref byte pinPolicyMode, ref byte pinMinNumericCharacter,
            ref byte pinActivated)
        {
            byte[] policyValue;
            E_SECURITY_CODE ret = channelPolicy(sendCB, E_CHANNEL_OPERATION_TYPE.CHANNEL_GET_POLICY, channelUID,
                E_POLICY_TYPE.POLICY_USER, out policyValue);
            if (ret != E_SECURITY_CODE.MODBUS_CODE_OK)
            {
                return ret;
            }
            List<KeyValuePair<byte, byte[]>> policies;
            if (!readTlvs(policyValue, 0, out policies))
            {
                return E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
            }
            foreach (var policy in policies)
            {
                List<KeyValuePair<byte, byte[]>> fields;
                if (policy.Key != (byte)E_POLICY_TYPE.POLICY_USER)
                {
                    continue;
                }
                if (!readTlvs(policy.Value, 0, out fields))
                {
                    return E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                }
                foreach (var field in fields)
                {
                    byte[] v = field.Value;
                    switch (field.Key)
                    {
                        case E_USER_POLICY_TYPE:
                            if (v.Length != 6)
                            {
                                return E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                            }
                            policyMode = v[0];
                            passwordHistory = v[1];
                            specialCharacter = v[2];
                            numericCharacter = v[3];
                            alphaCharacter = v[4];
                            minSize = v[5];
                            break;
                        case E_PERMISSION_TYPE:
                            // Permission count, the permissions, then the role and the flags.
                            if (v.Length < 1 || v.Length < v[0] + 3)
                            {
                                return E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                            }
                            byte role = v[v[0] + 1];
                            userRole = role == 0 ? E_USER_ROLE.ROOT : role == 0xff ? E_USER_ROLE.ADMIN : E_USER_ROLE.UNKNOWN;
                            changePasswordRequested = (v[v[0] + 2] & USER_FLAG_PASSWORD_CHANGE) != 0;
                            defaultPasswordUsed = (v[v[0] + 2] & USER_FLAG_DEFAULT_PASSWORD) != 0;
                            break;
                        case E_PIN_POLICY_TYPE:
                            if (v.Length != 3)
                            {
                                return E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                            }
                            pinPolicyMode = v[0];
                            pinMinNumericCharacter = v[1];
                            pinActivated = v[2];
                            break;
                        case E_USER_NAME_TYPE:
                            userName = Encoding.UTF8.GetString(v);
                            break;
                    }
                }
            }
            return E_SECURITY_CODE.MODBUS_CODE_OK;
        }

        /// <summary>
        /// Sets the password rules, the PIN policy and how the policy applies (to new passwords
        /// only or to the existing ones too).
        /// </summary>
        public E_SECURITY_CODE SetSecurityUserPolicy(SendRequestCallback sendCB, UInt32 channelUID, byte applyPolicy,
            byte policyMode, byte passwordHistory, byte specialCharacter, byte numericCharacter, byte alphaCharacter,
            byte minSize, byte pinPolicyMode, byte pinMinNumericCharacter, byte pinActivated)
        {
            byte[] userPolicy = concat(
                tlv(E_USER_POLICY_TYPE, policyMode, passwordHistory, specialCharacter, numericCharacter, alphaCharacter, minSize),
                tlv(E_PIN_POLICY_TYPE, pinPolicyMode, pinMinNumericCharacter, pinActivated),
                tlv(E_APPLY_POLICY_TYPE, applyPolicy));
            return securitySendApplicationData(sendCB,
                concat(channelHeader((byte)E_CHANNEL_OPERATION_TYPE.CHANNEL_SET_POLICY, channelUID), tlv((byte)E_POLICY_TYPE.POLICY_USER, userPolicy)),
                out _);
        }

        /// <summary>Login attempts before a user is locked, the lock duration in seconds and the password attempts.</summary>
        public E_SECURITY_CODE GetBruteForcePolicy(SendRequestCallback sendCB, UInt32 channelUID, ref ushort maxLoginAttempts,
            ref uint lockDuration, ref ushort passwordAttempts)
        {
            byte[] v;
            E_SECURITY_CODE ret = getPolicyValue(sendCB, channelUID, POLICY_BRUTE_FORCE, 8, out v);
            if (ret == E_SECURITY_CODE.MODBUS_CODE_OK)
            {
                maxLoginAttempts = (ushort)readNumber(v, 0, 2);
                lockDuration = readNumber(v, 2, UInt32_LENGTH);
                passwordAttempts = (ushort)readNumber(v, 6, 2);
            }
            return ret;
        }

        public E_SECURITY_CODE SetBruteForcePolicy(SendRequestCallback sendCB, UInt32 channelUID, ushort maxLoginAttempts,
            uint lockDuration, ushort passwordAttempts)
        {
            return setPolicyValue(sendCB, channelUID, POLICY_BRUTE_FORCE,
                concat(number(maxLoginAttempts, 2), number(lockDuration, UInt32_LENGTH), number(passwordAttempts, 2)));
        }

        /// <summary>Minutes of inactivity after which the server closes the session.</summary>
        public E_SECURITY_CODE GetSessionTimeoutPolicy(SendRequestCallback sendCB, UInt32 channelUID, ref ushort sessionTimeout)
        {
            byte[] v;
            E_SECURITY_CODE ret = getPolicyValue(sendCB, channelUID, POLICY_SESSION_TIMEOUT, 2, out v);
            if (ret == E_SECURITY_CODE.MODBUS_CODE_OK)
            {
                sessionTimeout = (ushort)readNumber(v, 0, 2);
            }
            return ret;
        }

        public E_SECURITY_CODE SetSessionTimeoutPolicy(SendRequestCallback sendCB, UInt32 channelUID, ushort sessionTimeout)
        {
            return setPolicyValue(sendCB, channelUID, POLICY_SESSION_TIMEOUT, number(sessionTimeout, 2));
        }

        public E_SECURITY_CODE SelectSecurityProfile(SendRequestCallback sendCB, SecureString password, ProfileType profileType, UInt16 iterationCount)
        {
            return SelectSecurityProfile(sendCB, password, (E_PROFILE_TYPE)profileType, iterationCount);
        }

        #endregion

        #region USERS

        public E_SECURITY_CODE GetAllUserIDs(SendRequestCallback sendCB, UInt32 channelUID, out List<ushort> userIds)
        {
            userIds = null;
            List<KeyValuePair<byte, byte[]>> reply;
            E_SECURITY_CODE ret = userOperation(sendCB, E_USER_OPERATION_TYPE.USER_GET_IDS, channelUID, new byte[0], out reply);
            if (ret == E_SECURITY_CODE.MODBUS_CODE_OK)
            {
                userIds = new List<ushort>();
                foreach (var t in reply)
                {
                    if (t.Key == TLV_USER_ID && t.Value.Length == 2)
                    {
                        userIds.Add((ushort)readNumber(t.Value, 0, 2));
                    }
                }
            }
            return ret;
        }

        public E_SECURITY_CODE GetAllUsersData(SendRequestCallback sendCB, UInt32 channelUID, out List<UserInfo> users)
        {
            users = null;
            List<KeyValuePair<byte, byte[]>> reply;
            E_SECURITY_CODE ret = userOperation(sendCB, E_USER_OPERATION_TYPE.USER_GET_ALL, channelUID, new byte[0], out reply);
            if (ret == E_SECURITY_CODE.MODBUS_CODE_OK)
            {
                users = new List<UserInfo>();
                foreach (var t in reply)
                {
                    UserInfo user;
                    if (t.Key == TLV_USER)
                    {
                        if (!readUser(t.Value, out user))
                        {
                            users = null;
                            return E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                        }
                        users.Add(user);
                    }
                }
            }
            return ret;
        }

        public E_SECURITY_CODE GETUser(SendRequestCallback sendCB, UInt32 channelUID, ushort userId, out string login,
            out E_USER_ROLE role, out bool passwordChangeRequired, out bool defaultPassword, out bool isUserLocked,
            out bool isSessionLocked)
        {
            login = null;
            role = E_USER_ROLE.UNKNOWN;
            passwordChangeRequired = defaultPassword = isUserLocked = isSessionLocked = false;
            List<KeyValuePair<byte, byte[]>> reply;
            E_SECURITY_CODE ret = userOperation(sendCB, E_USER_OPERATION_TYPE.USER_GET, channelUID, tlv(TLV_USER_ID, number(userId, 2)), out reply);
            if (ret != E_SECURITY_CODE.MODBUS_CODE_OK)
            {
                return ret;
            }
            UserInfo user = null;
            foreach (var t in reply)
            {
                if (t.Key == TLV_USER && !readUser(t.Value, out user))
                {
                    return E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                }
            }
            if (user == null || user.Id != userId)
            {
                return E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
            }
            login = user.Login;
            role = user.Role;
            passwordChangeRequired = user.PasswordChangeRequired;
            defaultPassword = user.DefaultPassword;
            isUserLocked = user.ManualLock;
            isSessionLocked = user.UserLock;
            return ret;
        }

        /// <summary>Creates a user without a password; the server answers the new user's id.</summary>
        public E_SECURITY_CODE CreateUser(SendRequestCallback sendCB, UInt32 channelUID, string login, UserRole role,
            bool passwordChangeRequired, bool defaultPassword, out ushort userId)
        {
            userId = 0;
            if (string.IsNullOrEmpty(login))
            {
                return E_SECURITY_CODE.MODBUS_CODE_INVALID_PARAMETER;
            }
            List<KeyValuePair<byte, byte[]>> reply;
            E_SECURITY_CODE ret = userOperation(sendCB, E_USER_OPERATION_TYPE.USER_CREATE, channelUID,
                tlv(TLV_USER, userRecord(0, login, role, passwordChangeRequired, defaultPassword, false)), out reply);
            if (ret == E_SECURITY_CODE.MODBUS_CODE_OK)
            {
                byte[] id = find(reply, TLV_USER_ID);
                if (id == null || id.Length != 2)
                {
                    return E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                }
                userId = (ushort)readNumber(id, 0, 2);
            }
            return ret;
        }

        public E_SECURITY_CODE SETUserLogin(SendRequestCallback sendCB, UInt32 channelUID, ushort userId, string login,
            UserRole role, bool passwordChangeRequired, bool defaultPassword, bool isUserLocked)
        {
            return userOperation(sendCB, E_USER_OPERATION_TYPE.USER_SET, channelUID,
                tlv(TLV_USER, userRecord(userId, login, role, passwordChangeRequired, defaultPassword, isUserLocked)), out _);
        }

        /// <summary>Sets a user's record and password in one operation; the password goes as salt and hash.</summary>
        public E_SECURITY_CODE SETUserLoginAndPassword(SendRequestCallback sendCB, UInt32 channelUID, ushort userId, string login,
            UserRole role, bool passwordChangeRequired, bool defaultPassword, SecureString password, bool isUserLocked,
            ushort iterationCount)
        {
            if (password == null || password.Length == 0)
            {
                return E_SECURITY_CODE.MODBUS_CODE_INVALID_PARAMETER;
            }
            return userOperation(sendCB, E_USER_OPERATION_TYPE.USER_SET, channelUID,
                concat(tlv(TLV_USER, userRecord(userId, login, role, passwordChangeRequired, defaultPassword, isUserLocked)),
                       tlv(TLV_SECRET_HASH, secretHash(password, iterationCount))), out _);
        }

        public E_SECURITY_CODE SETUserPassword(SendRequestCallback sendCB, UInt32 channelUID, ushort userId, SecureString password,
            ushort iterationCount)
        {
            return setUserSecret(sendCB, E_USER_OPERATION_TYPE.USER_SET_PASSWORD, channelUID, userId, password, iterationCount);
        }

        public E_SECURITY_CODE SETUserPIN(SendRequestCallback sendCB, UInt32 channelUID, ushort userId, SecureString pin,
            ushort iterationCount)
        {
            return setUserSecret(sendCB, E_USER_OPERATION_TYPE.USER_SET_PIN, channelUID, userId, pin, iterationCount);
        }

        public E_SECURITY_CODE DeleteUser(SendRequestCallback sendCB, UInt32 channelUID, ushort userId)
        {
            return userOperation(sendCB, E_USER_OPERATION_TYPE.USER_DELETE, channelUID, tlv(TLV_USER_ID, number(userId, 2)), out _);
        }

        /// <summary>Lifts the lock of a user that too many failed logins locked, on every channel.</summary>
        public E_SECURITY_CODE DisableUserLockAsAdmin(SendRequestCallback sendCB, ushort userId)
        {
            return userOperation(sendCB, E_USER_OPERATION_TYPE.USER_UNLOCK, ALL_CHANNELS, tlv(TLV_USER_ID, number(userId, 2)), out _);
        }

        /// <summary>Ends the login session of the user on the channel.</summary>
        public E_SECURITY_CODE PasswordLogout(SendRequestCallback sendCB, String login, UInt32 channelUID)
        {
            if (string.IsNullOrEmpty(login))
            {
                return E_SECURITY_CODE.MODBUS_CODE_INVALID_PARAMETER;
            }
            return userOperation(sendCB, E_USER_OPERATION_TYPE.USER_LOGOUT, channelUID, tlv(TLV_LOGIN, Encoding.UTF8.GetBytes(login)), out _);
        }

        /// <summary>Changes the user's PIN; the server checks the current one.</summary>
        public E_SECURITY_CODE ChangePin(SendRequestCallback sendCB, String login, SecureString currentPin, SecureString newPin)
        {
            if (string.IsNullOrEmpty(login) || currentPin == null || newPin == null || newPin.Length == 0)
            {
                return E_SECURITY_CODE.MODBUS_CODE_INVALID_PARAMETER;
            }
            byte[] current = secretBytes(currentPin);
            byte[] next = secretBytes(newPin);
            try
            {
                List<KeyValuePair<byte, byte[]>> reply;
                return userOperation(sendCB, E_USER_OPERATION_TYPE.USER_CHANGE_PIN, ALL_CHANNELS,
                    concat(tlv(TLV_LOGIN, Encoding.UTF8.GetBytes(login)), tlv(TLV_SECRET, current), tlv(TLV_SECRET, next)), out reply);
            }
            finally
            {
                Array.Clear(current, 0, current.Length);
                Array.Clear(next, 0, next.Length);
            }
        }

        #endregion

        #region SERVICES AND BANNERS

        public E_SECURITY_CODE GetAllServices(SendRequestCallback sendCB, UInt32 channelUID, out List<Services> services)
        {
            services = null;
            List<KeyValuePair<byte, byte[]>> reply;
            E_SECURITY_CODE ret = userOperation(sendCB, E_USER_OPERATION_TYPE.SERVICES_GET, channelUID, new byte[0], out reply);
            if (ret == E_SECURITY_CODE.MODBUS_CODE_OK)
            {
                services = new List<Services>();
                foreach (var t in reply)
                {
                    if (t.Key != TLV_SERVICE)
                    {
                        continue;
                    }
                    if (t.Value.Length != 4)
                    {
                        services = null;
                        return E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                    }
                    services.Add(new Services { Id = (ushort)readNumber(t.Value, 0, 2), Authorized = t.Value[2] != 0, Status = t.Value[3] != 0 });
                }
            }
            return ret;
        }

        /// <summary>
        /// Switches a port service on or off. The server answers whether the user's role may
        /// modify it: SECURITY_CODE_SERVICE_IS_AUTHORISED_... when the change is made,
        /// SECURITY_CODE_SERVICE_IS_UNAUTHORISED_... when it is refused.
        /// </summary>
        public E_SECURITY_CODE SetService(SendRequestCallback sendCB, UInt32 channelUID, ushort serviceId, ushort status)
        {
            List<KeyValuePair<byte, byte[]>> reply;
            E_SECURITY_CODE ret = userOperation(sendCB, E_USER_OPERATION_TYPE.SERVICE_SET, channelUID,
                tlv(TLV_SERVICE, concat(number(serviceId, 2), number(status, 2))), out reply);
            if (ret == E_SECURITY_CODE.MODBUS_CODE_OK)
            {
                byte[] permission = find(reply, TLV_PERMISSION);
                if (permission == null || permission.Length != 1)
                {
                    return E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                }
                ret = permission[0] != 0
                    ? E_SECURITY_CODE.SECURITY_CODE_SERVICE_IS_AUTHORISED_TO_MODIFY_FROM_CURRENT_USER_ROLE
                    : E_SECURITY_CODE.SECURITY_CODE_SERVICE_IS_UNAUTHORISED_TO_MODIFY_FROM_CURRENT_USER_ROLE;
            }
            return ret;
        }

        public E_SECURITY_CODE GetContentOfHeaderForBannerPolicy(SendRequestCallback sendCB, out string content)
        {
            return getBanner(sendCB, BANNER_HEADER, out content);
        }

        public E_SECURITY_CODE GetContentOfBodyForBannerPolicy(SendRequestCallback sendCB, out string content)
        {
            return getBanner(sendCB, BANNER_BODY, out content);
        }

        public E_SECURITY_CODE SetContentOfHeaderForBannerPolicy(SendRequestCallback sendCB, string content, bool isDefault, bool isUtf8)
        {
            return setBanner(sendCB, BANNER_HEADER, content, isDefault, isUtf8);
        }

        public E_SECURITY_CODE SetContentOfBodyForBannerPolicy(SendRequestCallback sendCB, string content, bool isDefault, bool isUtf8)
        {
            return setBanner(sendCB, BANNER_BODY, content, isDefault, isUtf8);
        }

        /// <summary>
        /// A banner TLV holds the part (header or body), the flags and the text, in UTF-8 when the
        /// UTF-8 flag is set and in ASCII otherwise. A banner the server still has by default is
        /// answered with its text and MODBUS_CODE_DEFAULT_BANNER.
        /// </summary>
        private E_SECURITY_CODE getBanner(SendRequestCallback sendCB, byte part, out string content)
        {
            content = string.Empty;
            List<KeyValuePair<byte, byte[]>> reply;
            E_SECURITY_CODE ret = userOperation(sendCB, E_USER_OPERATION_TYPE.BANNER_GET, ALL_CHANNELS, tlv(TLV_BANNER, part), out reply);
            if (ret == E_SECURITY_CODE.MODBUS_CODE_OK)
            {
                byte[] banner = find(reply, TLV_BANNER);
                if (banner == null || banner.Length < 2 || banner[0] != part)
                {
                    return E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                }
                Encoding encoding = (banner[1] & BANNER_FLAG_UTF8) != 0 ? Encoding.UTF8 : Encoding.ASCII;
                content = encoding.GetString(banner, 2, banner.Length - 2);
                if ((banner[1] & BANNER_FLAG_DEFAULT) != 0)
                {
                    ret = E_SECURITY_CODE.MODBUS_CODE_DEFAULT_BANNER;
                }
            }
            return ret;
        }

        private E_SECURITY_CODE setBanner(SendRequestCallback sendCB, byte part, string content, bool isDefault, bool isUtf8)
        {
            byte flags = (byte)((isDefault ? BANNER_FLAG_DEFAULT : 0) | (isUtf8 ? BANNER_FLAG_UTF8 : 0));
            byte[] text = (isUtf8 ? Encoding.UTF8 : Encoding.ASCII).GetBytes(content ?? string.Empty);
            if (text.Length > byte.MaxValue - 2)
            {
                return E_SECURITY_CODE.MODBUS_CODE_INVALID_PARAMETER;
            }
            return userOperation(sendCB, E_USER_OPERATION_TYPE.BANNER_SET, ALL_CHANNELS, tlv(TLV_BANNER, concat(new[] { part, flags }, text)), out _);
        }

        #endregion

        #region FRAMES

        private E_SECURITY_CODE getPolicyValue(SendRequestCallback sendCB, UInt32 channelUID, byte policy, int size, out byte[] value)
        {
            value = null;
            byte[] policyValue;
            E_SECURITY_CODE ret = channelPolicy(sendCB, E_CHANNEL_OPERATION_TYPE.CHANNEL_GET_POLICY, channelUID, (E_POLICY_TYPE)policy, out policyValue);
            if (ret == E_SECURITY_CODE.MODBUS_CODE_OK)
            {
                if (policyValue[0] != policy || policyValue.Length != size + 2)
                {
                    return E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                }
                value = new byte[size];
                Array.Copy(policyValue, 2, value, 0, size);
            }
            return ret;
        }

        private E_SECURITY_CODE setPolicyValue(SendRequestCallback sendCB, UInt32 channelUID, byte policy, byte[] value)
        {
            return securitySendApplicationData(sendCB,
                concat(channelHeader((byte)E_CHANNEL_OPERATION_TYPE.CHANNEL_SET_POLICY, channelUID), tlv(policy, value)), out _);
        }

        private E_SECURITY_CODE setUserSecret(SendRequestCallback sendCB, E_USER_OPERATION_TYPE operation, UInt32 channelUID,
            ushort userId, SecureString secret, ushort iterationCount)
        {
            if (secret == null || secret.Length == 0)
            {
                return E_SECURITY_CODE.MODBUS_CODE_INVALID_PARAMETER;
            }
            return userOperation(sendCB, operation, channelUID,
                concat(tlv(TLV_USER_ID, number(userId, 2)), tlv(TLV_SECRET_HASH, secretHash(secret, iterationCount))), out _);
        }

        /// <summary>
        /// Sends an operation on a channel and gives the TLVs of the reply, after the echoed
        /// operation and channel TLV.
        /// </summary>
        private E_SECURITY_CODE userOperation(SendRequestCallback sendCB, E_USER_OPERATION_TYPE operation, UInt32 channelUID,
            byte[] tlvs, out List<KeyValuePair<byte, byte[]>> reply)
        {
            reply = null;
            byte[] serverData;
            byte[] header = channelHeader((byte)operation, channelUID);
            E_SECURITY_CODE ret = securitySendApplicationData(sendCB, concat(header, tlvs), out serverData);
            if (ret == E_SECURITY_CODE.MODBUS_CODE_OK)
            {
                for (int i = 0; i < header.Length; i++)
                {
                    if (serverData == null || serverData.Length < header.Length || serverData[i] != header[i])
                    {
                        return E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                    }
                }
                if (!readTlvs(serverData, header.Length, out reply))
                {
                    return E_SECURITY_CODE.MODBUS_CODE_INVALID_REPLY;
                }
            }
            return ret;
        }

        private static byte[] channelHeader(byte operation, UInt32 channelUID)
        {
            return concat(new[] { operation }, tlv((byte)E_POLICY_TYPE.POLICY_CHANNEL, number(channelUID, UInt32_LENGTH)));
        }

        /// <summary>Id, role, flags, then the login in UTF-8.</summary>
        private static byte[] userRecord(ushort userId, string login, UserRole role, bool passwordChangeRequired,
            bool defaultPassword, bool manualLock)
        {
            byte flags = (byte)((passwordChangeRequired ? USER_FLAG_PASSWORD_CHANGE : 0) | (defaultPassword ? USER_FLAG_DEFAULT_PASSWORD : 0)
                | (manualLock ? USER_FLAG_MANUAL_LOCK : 0));
            return concat(number(userId, 2), new[] { (byte)role, flags }, Encoding.UTF8.GetBytes(login ?? string.Empty));
        }

        private static bool readUser(byte[] record, out UserInfo user)
        {
            user = null;
            if (record.Length < 4)
            {
                return false;
            }
            user = new UserInfo
            {
                Id = (ushort)readNumber(record, 0, 2),
                Role = record[2] <= (byte)E_USER_ROLE.SERVICE ? (E_USER_ROLE)record[2] : E_USER_ROLE.UNKNOWN,
                PasswordChangeRequired = (record[3] & USER_FLAG_PASSWORD_CHANGE) != 0,
                DefaultPassword = (record[3] & USER_FLAG_DEFAULT_PASSWORD) != 0,
                ManualLock = (record[3] & USER_FLAG_MANUAL_LOCK) != 0,
                UserLock = (record[3] & USER_FLAG_SESSION_LOCK) != 0,
                Login = Encoding.UTF8.GetString(record, 4, record.Length - 4)
            };
            return true;
        }

        /// <summary>
        /// The server keeps only a salted hash of a password or PIN: iteration count, a random
        /// salt and the PBKDF2 (SHA-1) hash of the UTF-8 secret.
        /// </summary>
        private static byte[] secretHash(SecureString secret, ushort iterationCount)
        {
            byte[] salt = new byte[SALT_SIZE];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }
            byte[] bytes = secretBytes(secret);
            try
            {
                using (var pbkdf2 = new Rfc2898DeriveBytes(bytes, salt, iterationCount))
                {
                    return concat(number(iterationCount, 2), salt, pbkdf2.GetBytes(HASH_SIZE));
                }
            }
            finally
            {
                Array.Clear(bytes, 0, bytes.Length);
            }
        }

        private static byte[] secretBytes(SecureString secret)
        {
            IntPtr text = Marshal.SecureStringToGlobalAllocUnicode(secret);
            try
            {
                return Encoding.UTF8.GetBytes(Marshal.PtrToStringUni(text, secret.Length));
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(text);
            }
        }

        private static bool readTlvs(byte[] data, int start, out List<KeyValuePair<byte, byte[]>> tlvs)
        {
            tlvs = new List<KeyValuePair<byte, byte[]>>();
            int i = start;
            while (data != null && i < data.Length)
            {
                if (i + 2 > data.Length || i + 2 + data[i + 1] > data.Length)
                {
                    return false;
                }
                byte[] value = new byte[data[i + 1]];
                Array.Copy(data, i + 2, value, 0, value.Length);
                tlvs.Add(new KeyValuePair<byte, byte[]>(data[i], value));
                i += 2 + value.Length;
            }
            return true;
        }

        private static byte[] find(List<KeyValuePair<byte, byte[]>> tlvs, byte tag)
        {
            foreach (var t in tlvs)
            {
                if (t.Key == tag)
                {
                    return t.Value;
                }
            }
            return null;
        }

        private static byte[] tlv(byte tag, params byte[] value)
        {
            return concat(new[] { tag, (byte)value.Length }, value);
        }

        private static byte[] number(uint value, int size)
        {
            byte[] bytes = new byte[size];
            for (int i = 0; i < size; i++)
            {
                bytes[i] = (byte)(value >> (8 * (size - 1 - i)));
            }
            return bytes;
        }

        private static uint readNumber(byte[] bytes, int start, int size)
        {
            uint value = 0;
            for (int i = 0; i < size; i++)
            {
                value = (value << 8) | bytes[start + i];
            }
            return value;
        }

        private static byte[] concat(params byte[][] parts)
        {
            var all = new List<byte>();
            foreach (byte[] part in parts)
            {
                all.AddRange(part);
            }
            return all.ToArray();
        }

        #endregion
    }
}
