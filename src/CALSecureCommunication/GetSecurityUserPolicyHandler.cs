/*
 * Reads the password policy stored on the device through ModbusSecurityManager and turns it into a
 * CredentialRules object. The caller's flags pick one of four GetSecurityUserPolicy overloads, and
 * each one fills more values than the one before: the base policy, then the user role, then the
 * user name, then three PIN values. Every overload writes into locals declared up front. Those
 * locals are copied into a new CredentialRules only when the manager reports E_SECURITY_CODE.OK. A
 * missing dependency, a non-OK code, a flag combination that matches no branch, or an exception
 * each leaves the result null.
 */
using System;
using static QuaveFen.ModbusSecurityManager;
using Tools.CyberSecurity;

namespace CALSecureCommunication
{
    public class GetSecurityUserPolicyHandler
    {
        /// <summary>
        /// Passed unchanged to every manager call. If it is null, GetSecurityUserPolicy returns
        /// null without calling the manager.
        /// </summary>
        private readonly SendRequestCallback _sendCommunicationCallback;
        private readonly ModbusSecurityManager _modbusSecurityManager;

        /// <summary>
        /// Stores both dependencies without checking them. A null here does not throw; it makes
        /// every later GetSecurityUserPolicy call return null.
        /// </summary>
        public GetSecurityUserPolicyHandler(SendRequestCallback communicationCallback,
                                            ModbusSecurityManager securityManager)
        {
            _sendCommunicationCallback = communicationCallback;
            _modbusSecurityManager = securityManager;
        }

        /// <summary>
        /// Get password policy from the TPM.
        /// </summary>
        /// <param name="getUserRole">True to get UserRole</param>
        /// <param name="getUserName">True to get userName</param>
        /// <returns>Password policy available on the TPM or null if the request is not successful</returns>
        public CredentialRules GetSecurityUserPolicy(uint channelId, bool getUserRole = false, bool getUserName = false
                , bool getPinPolicyMode = false , bool getPinMinimumCharacter = false , bool getPinActivatedState = false)
        {
            // Stays null unless a manager call reports OK, so null is the only failure signal,
            // whatever the cause.
            CredentialRules credentialRules = null;
            // The code reads these four locals after the branches no matter which overload ran,
            // and the ref overloads need definitely assigned variables, so they start at default
            // or zero. Any value an overload does not fill keeps its starting value.
            E_USER_ROLE userRole = default(E_USER_ROLE);
            byte pinPolicyMode = 0x00;
            byte pinMinNumericCharacterCount = 0x00;
            byte pinActivN = 0x00;

            try
            {
                if (_sendCommunicationCallback != null && _modbusSecurityManager != null)
                {
                    // Because this starts as a failure code, a flag combination that matches no
                    // branch leaves the result non-OK and the method returns null. Two examples
                    // are getUserName alone, or role and name with only some of the PIN flags.
                    E_SECURITY_CODE result = E_SECURITY_CODE.CRYPTO_FAILURE;

                    // These start with values because the third and fourth overloads take them by
                    // ref, and C# passes only assigned variables by ref.
                    byte passwordPolicy = 0x00;
                    byte passwordHistory = 0x00;
                    byte passwordSpecialCharacters = 0x00;
                    byte passwordNumericCharacters = 0x00;
                    byte passwordAlphaCharacters = 0x00;
                    byte passwordMinLength = 0x00;
                    bool passwordResetRequest = false;
                    bool defaultPasswordUsed = false;
                    string username = null;

                    if (!getUserRole && !getUserName)
                    {
                        // Neither role nor name was requested. This overload fills the six policy
                        // bytes and the two booleans. The PIN flags are not checked here, so
                        // username stays null.
                        result = _modbusSecurityManager.GetSecurityUserPolicy(_sendCommunicationCallback, channelId,
                        out passwordPolicy,
                        out passwordHistory,
                        out passwordSpecialCharacters,
                        out passwordNumericCharacters,
                        out passwordAlphaCharacters,
                        out passwordMinLength,
                        out passwordResetRequest,
                        out defaultPasswordUsed);
                    }
                    else if(getUserRole && !getUserName)
                    {
                        // Role was requested without name. The PIN flags are not checked in this
                        // branch, so this overload runs even when they are set, and username stays
                        // null.
                        result = _modbusSecurityManager.GetSecurityUserPolicy(_sendCommunicationCallback, channelId,
                        out passwordPolicy,
                        out passwordHistory,
                        out passwordSpecialCharacters,
                        out passwordNumericCharacters,
                        out passwordAlphaCharacters,
                        out passwordMinLength,
                        out passwordResetRequest,
                        out defaultPasswordUsed,
                        out userRole);
                    }
                    else if(getUserRole && getUserName && !getPinPolicyMode && !getPinMinimumCharacter && !getPinActivatedState)
                    {
                        // Role and name were requested with no PIN flag set. This is the first
                        // branch that can fill username, so UserName can be non-null only here or
                        // in the next branch.
                        result = _modbusSecurityManager.GetSecurityUserPolicy(_sendCommunicationCallback, channelId,
                        ref passwordPolicy,
                        ref passwordHistory,
                        ref passwordSpecialCharacters,
                        ref passwordNumericCharacters,
                        ref passwordAlphaCharacters,
                        ref passwordMinLength,
                        ref passwordResetRequest,
                        ref defaultPasswordUsed,
                        ref userRole,
                        ref username);
                    }
                    else if (getUserRole && getUserName && getPinPolicyMode && getPinMinimumCharacter && getPinActivatedState)
                    {
                        // This overload runs only when all five flags are set. It is the only call
                        // that writes the three PIN locals.
                        result = _modbusSecurityManager.GetSecurityUserPolicy(_sendCommunicationCallback, channelId,
                        ref passwordPolicy,
                        ref passwordHistory,
                        ref passwordSpecialCharacters,
                        ref passwordNumericCharacters,
                        ref passwordAlphaCharacters,
                        ref passwordMinLength,
                        ref passwordResetRequest,
                        ref defaultPasswordUsed,
                        ref userRole,
                        ref username,
                        ref pinPolicyMode,
                        ref pinMinNumericCharacterCount,
                        ref pinActivN);
                    }

                    if (result == E_SECURITY_CODE.OK)
                    {
                        // PolicyMode is a plain numeric cast of the byte, so a byte with no named
                        // PolicyMode member is kept as it is and not rejected.
                        credentialRules = new CredentialRules
                        {
                            AlphaCharacters = passwordAlphaCharacters,
                            MinimumLength = passwordMinLength,
                            NumericCharacters = passwordNumericCharacters,
                            PasswordHistory = passwordHistory,
                            PolicyMode = (PolicyMode)passwordPolicy,
                            SpecialCharacter = passwordSpecialCharacters,
                            PasswordResetRequested = passwordResetRequest,
                            DefaultPasswordUsed = defaultPasswordUsed,
                            UserName = username
                        };

                        if (getUserRole)
                        {
                            // The cast goes through byte, so the role maps into UserRole by its
                            // numeric value, not by its name. When getUserRole is false, this
                            // method does not set the property.
                            credentialRules.UserRole = (UserRole)(byte)userRole;
                        }

                        // Needs all three PIN flags. The values copied are whatever the PIN locals
                        // hold. For example, role false, name false and all PIN flags true runs
                        // the first branch and still copies 0, 0 and 0 here.
                        if (getPinPolicyMode & getPinMinimumCharacter & getPinActivatedState)
                        {
                            credentialRules.PinPolicyMode = (PolicyMode)pinPolicyMode;
                            credentialRules.PinMinimumNumericCharacter = pinMinNumericCharacterCount;
                            credentialRules.PinActivated = pinActivN;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Null covers missing dependencies, non-OK codes, unmatched flags and caught
            // exceptions alike; the return value does not tell them apart.
            return credentialRules;
        }
    }
}
