/*
 * Keeps a login password policy (security on or off, policy mode, password history, required
 * alpha, numeric and special character counts, minimum length) as two copies of each value: a
 * current, editable copy and a persisted copy. Callers edit the current copy through the
 * properties or the string-keyed attribute methods. They compare it with the persisted copy to
 * detect pending edits, then either commit it with ApplyAttributeChanges or roll it back with
 * CancelAttributeChanges. Each commit pushes the persisted policy into a
 * LoginCredentialInfoCollection shared through the kernel's elements provider, under the entry for
 * the current slot. Change notifications to listeners all pass through one override that
 * NotifyAttributeChanges can mute.
 */
using System;
using ParametersManager.Descriptors.Parameters;
using ParametersManager.Valorizations.Parameters;
using Tools.CyberSecurity;
using ArchitectureLayer.SecureCommunication;
using ArchitectureLayer.Architecture;

namespace CommonParameterTemplates
{
    /// <summary>
    /// Attribute ids are the public string constants below, and every switch in the class
    /// dispatches on them, so a new policy value needs its own current and persisted field pair
    /// plus a case in each switch.
    /// </summary>
    public class CALSecurityPolicyParameters : CustomParameter
    {
        #region Private members
        /// <summary>
        /// Kept separately from the base so UpdateLogInCredential can reach the elements provider;
        /// when it is null, committing changes updates only the fields here.
        /// </summary>
        private IKernel kernel;
        /// <summary>
        /// Default policy values: they initialize both field copies and are the reference that
        /// decides IsModifiedFromDefault.
        /// </summary>
        private const byte PASSWORD_HISTORY = 5;
        private const byte SPECIAL_CHARACTER = 1;
        private const byte ALPHA_CHARACTER = 1;
        private const byte NUMERIC_CHARACTER = 1;
        private const byte MINIMUM_LENGTH = 8;
        private const bool SECURITY_ENABLED = true;
        #endregion

        #region Public Constants
        /// <summary>
        /// Attribute ids used both as switch keys and as the names sent with change notifications;
        /// callers must pass these exact strings.
        /// </summary>
        public const string SecurityEnabledStatus = "SecurityEnabled";
        public const string PolicyModeStatus = "PolicyMode";
        public const string PasswordHistoryCount = "PasswordHistory";
        public const string SpecialCharacterCount = "SpecialCharacter";
        public const string NumericCharacterCount = "NumericCharacters";
        public const string AlphaCharacterCount = "AlphaCharacters";
        public const string MinimumLengthCount = "MinimumLength";
        /// <summary>
        /// Slot and login ids are read and written through GetAttributeValue and SetAttributeValue,
        /// but this class's HasAttribute does not list them, they have no persisted copy, and the
        /// modified, apply and cancel methods ignore them.
        /// </summary>
        public const string SlotIdDetails = "SlotId";
        public const string LoginIdDetails = "LoginId";
        #endregion

        #region Public Constructor
        /// <summary>
        /// The kernel is handed to the base and also kept in the local field for the credential
        /// update.
        /// </summary>
        public CALSecurityPolicyParameters(IParameterDescriptor parameterDescriptor, IKernel kernel) 
                                : base(parameterDescriptor, kernel)
        {
            this.kernel = kernel;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Property to Enable and Disable notification of prpoertyy changed events all lretaed with securtiy.
        /// By setting this to false the event will not be notified to listner.
        /// </summary>
        public bool NotifyAttributeChanges
        {
            // When false, NotifyAttributeChanged drops every notification, including those from
            // setters and cancel methods; the values themselves still change.
            get { return notifyAttributeChanges; }
            set { notifyAttributeChanges = value; }   
        }
        /// <summary>
        /// Slot Id mandatory to update CAL LoginPolicy
        /// </summary>
        public SlotId SlotId
        {
            set
            {
                // Notifies only on an actual change, so assigning the same slot is silent; the new
                // slot also decides which credential entry the next commit updates.
                if (value != slotID)
                {
                    slotID = value;
                    NotifyAttributeChanged(SlotIdDetails);
                }
            }
            get { return slotID; }
        }

        /// <summary>
        /// Login Id it is a mandatory information to validate the Credential with CAL
        /// </summary>
        public string LoginID
        {
            set
            {
                // A null assignment is ignored and LoginID keeps its previous value; assigning an
                // equal string raises no notification.
                if ((value != null) && (value != loginID))
                {
                    loginID = value;
                    NotifyAttributeChanged(LoginIdDetails);
                }
            }
            get { return loginID; }
        }

        /// <summary>
        /// Get or sets mode of security.
        /// </summary>
        public PolicyMode PolicyMode
        {
            get
            {
                return this.currentPolicyMode;
            }
            set
            {
                // Like every policy setter, this changes only the current copy; the persisted copy
                // moves only on an apply, or on SetAttributeValue with persistedValueChanged true.
                if (value != this.currentPolicyMode)
                {
                    this.currentPolicyMode = value;
                    NotifyAttributeChanged(PolicyModeStatus);
                }
            }
        }
        /// <summary>
        /// Get or sets password History.
        /// </summary>
        public byte PasswordHistory
        {
            get
            {
                return currentPasswordHistory;
            }
            set
            {
                // No range check is done in the byte setters; any value from 0 to 255 is stored
                // and notified.
                if (value != this.currentPasswordHistory)
                {
                    currentPasswordHistory = value;
                    NotifyAttributeChanged(PasswordHistoryCount);
                }
            }
        }
        /// <summary>
        /// Get oe sets special character.
        /// </summary>
        public byte SpecialCharacter
        {
            get
            {
                return currentSpecialCharater;
            }
            set
            {
                if (value != this.currentSpecialCharater)
                {
                    currentSpecialCharater = value;
                    NotifyAttributeChanged(SpecialCharacterCount);
                }
            }
            
        }
        /// <summary>
        /// Get or sets neumeric character
        /// </summary>
        public byte NumericCharacters
        {
            get
            {
                return currentNumericCharacters;
            }
            set
            {
                if (value != this.currentNumericCharacters)
                {
                    currentNumericCharacters = value;
                    NotifyAttributeChanged(NumericCharacterCount);
                }
            }
        }

        /// <summary>
        /// Get or sets alphabet character
        /// </summary>
        public byte AlphaCharacters
        {
            get
            {
                return currentAlphaCharacters;
            }
            set
            {
                if (value != this.currentAlphaCharacters)
                {
                    currentAlphaCharacters = value;
                    NotifyAttributeChanged(AlphaCharacterCount);
                }
            }
        }

        /// <summary>
        /// Get or sets minimum length of password
        /// </summary>
        public byte MinimumLength
        {
            get
            {
                return currentMinimumCharacters;
            }
            set
            {
                if (value != this.currentMinimumCharacters)
                {
                    currentMinimumCharacters = value;
                    NotifyAttributeChanged(MinimumLengthCount);
                }
            }
        }

        /// <summary>
        /// Gets or sets SecurityEnabled or Not
        /// </summary>
        public bool SecurityEnabled
        {
            get
            {
                return currentSecurityEnabled;
            }
            set
            {
                // Turning security off is just a pending edit until it is applied; nothing reaches
                // the credential info before that.
                if (value != this.currentSecurityEnabled)
                {
                    currentSecurityEnabled = value;
                    NotifyAttributeChanged(SecurityEnabledStatus);
                }
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Checks whether the attribute supplied has been modified from its persisted value.
        /// This is valid only in editable mode.
        /// </summary>
        /// <param name="attributeId">Attribute Identifier to check for modification.</param>
        /// <returns>True in case the attribute has been modified, false otherwise.</returns>

        public override bool IsAttributeModified(string attributeId)
        {
            // Compares current against persisted for a single id; slot, login and unknown ids
            // match no case and return false.
            bool modified = false;
            switch (attributeId)
            {
                case SecurityEnabledStatus:
                    if (currentSecurityEnabled != persistedSecurityEnabled)
                    {
                        modified = true;
                    }
                    break;
                case PolicyModeStatus:
                    if (currentPolicyMode != persistedPolicyMode)
                    {
                        modified = true;
                    }
                    break;
                case AlphaCharacterCount:
                    if (currentAlphaCharacters != persistedAlphaCharacters)
                    {
                        modified = true;
                    }
                    break;
                case NumericCharacterCount:
                    if (currentNumericCharacters != persistedNumericCharacters)
                    {
                        modified = true;
                    }
                    break;
                case SpecialCharacterCount:
                    if (currentSpecialCharater != persistedSpecialCharater)
                    {
                        modified = true;
                    }
                    break;
                case MinimumLengthCount:
                    if (currentMinimumCharacters != persistedMinimumCharacters)
                    {
                        modified = true;
                    }
                    break;
                case PasswordHistoryCount:
                    if (currentPasswordHistory != persistedPasswordHistory)
                    {
                        modified = true;
                    }
                    break;
            }
            return modified;
        }
        public bool HasPolicyModified()
        {
            // Same comparison as HasModifiedAttributes except that SecurityEnabled is not
            // included, so toggling only security leaves this false.
            return ((currentPolicyMode != persistedPolicyMode) ||
                (currentPasswordHistory != persistedPasswordHistory) ||
                (currentSpecialCharater != persistedSpecialCharater) ||
                (currentAlphaCharacters != persistedAlphaCharacters) ||
                (currentNumericCharacters != persistedNumericCharacters) ||
                (currentMinimumCharacters != persistedMinimumCharacters));
        }
        /// <summary>
        /// Applies changes to the supplied attribute.
        /// </summary>
        /// <param name="attributeId">Attribute id of the attribute for which to apply changes.</param>
        /// <param name="newValue">The new value of the given attribute.</param>

        public override void ApplyAttributeChanges(string attributeId, string newValue)
        {
            // Commits a value given as a string into the persisted copy only and leaves the
            // current copy alone, so if they now differ HasModifiedAttributes reports a pending
            // change. Unparsable values are skipped silently, and the credential update at the end
            // still runs.
            switch (attributeId)
            {
                case SecurityEnabledStatus:
                    bool tempSecurityEnabled;
                    if (bool.TryParse(newValue, out tempSecurityEnabled))
                    {
                        persistedSecurityEnabled = tempSecurityEnabled;
                        // This method can only raise IsModifiedFromDefault; a value equal to the
                        // default leaves the flag as it was, so clearing the flag needs the
                        // parameterless ApplyAttributeChanges.
                        if (!persistedSecurityEnabled)
                        {
                            base.IsModifiedFromDefault = true;
                        }
                    }
                    break;

                case PolicyModeStatus:
                    // Enum.IsDefined with a string matches only an exact member name, so a
                    // different case or a numeric string fails here and the persisted mode stays
                    // unchanged, which keeps Enum.Parse from throwing.
                    if (Enum.IsDefined(typeof(PolicyMode), newValue))
                    {
                        persistedPolicyMode = (PolicyMode)Enum.Parse(typeof(PolicyMode), newValue);
                        if (persistedPolicyMode != PolicyMode.Normal)
                        {
                            base.IsModifiedFromDefault = true;
                        }
                    }
                    break;

                case AlphaCharacterCount:
                    byte tempAlphaCharacter;
                    if (byte.TryParse(newValue, out tempAlphaCharacter))
                    {
                        persistedAlphaCharacters = tempAlphaCharacter;
                        // The literals 1, 5 and 8 in these checks equal ALPHA_CHARACTER,
                        // NUMERIC_CHARACTER, SPECIAL_CHARACTER, PASSWORD_HISTORY and
                        // MINIMUM_LENGTH.
                        if (persistedAlphaCharacters != 1)
                        {
                            base.IsModifiedFromDefault = true;
                        }
                    }
                    break;
                case NumericCharacterCount:
                    byte tempNumericCharacter;
                    if (byte.TryParse(newValue, out tempNumericCharacter))
                    {
                        persistedNumericCharacters = tempNumericCharacter;
                        if (persistedNumericCharacters != 1)
                        {
                            base.IsModifiedFromDefault = true;
                        }
                    }
                    break;

                case SpecialCharacterCount:
                    byte tempSpecialCharacter;
                    if (byte.TryParse(newValue, out tempSpecialCharacter))
                    {
                        persistedSpecialCharater = tempSpecialCharacter;
                        if (persistedSpecialCharater != 1)
                        {
                            base.IsModifiedFromDefault = true;
                        }
                    }
                    break;

                case PasswordHistoryCount:
                    byte tempPasswordHistory;
                    if (byte.TryParse(newValue, out tempPasswordHistory))
                    {
                        persistedPasswordHistory = tempPasswordHistory;
                        if (persistedPasswordHistory != 5)
                        {
                            base.IsModifiedFromDefault = true;
                        }
                    }
                    break;
                case MinimumLengthCount:
                    byte tempMinLength;
                    if (byte.TryParse(newValue, out tempMinLength))
                    {
                        persistedMinimumCharacters = tempMinLength;
                        if (persistedMinimumCharacters != 8)
                        {
                            base.IsModifiedFromDefault = true;
                        }
                    }
                    break;
            }
            // Runs for every id, unknown ones included, and always copies the whole persisted
            // policy rather than only the attribute just applied.
            UpdateLogInCredential();
        }       

        /// <summary>
        /// Updates CommunicationServices LogInCredential instance.
        /// </summary>
        private void UpdateLogInCredential()
        {
            if (kernel != null)
            {
                LoginCredentialInfoCollection information = null;
                // The collection is created and registered by whichever call first finds it
                // absent, then fetched by the same key afterwards, so one collection holds the
                // entries for all slots.
                if (!kernel.ElementsProvider.ContainsElement("CALLoginCredentials"))
                {
                    information = new LoginCredentialInfoCollection();
                    kernel.ElementsProvider.RegisterElement("CALLoginCredentials", information);
                }
                else
                {
                    information = kernel.ElementsProvider.GetElement<LoginCredentialInfoCollection>("CALLoginCredentials");
                }

                // Entry for the current slotID; changing SlotId before a commit redirects where
                // the policy is written.
                LoginCredentialInfo info = information.GetLoginCredentialInfo(slotID);

                // Only persisted values are copied, so uncommitted edits in the current copy never
                // reach the credential info.
                info.SecurityEnabled = (persistedSecurityEnabled ? LoginCredentialInfo.SecurityState.Enabled : LoginCredentialInfo.SecurityState.Disabled);

                // A fresh rules object replaces the entry's previous rules instead of updating
                // them in place.
                CredentialRules rules = new CredentialRules();
                rules.PolicyMode = persistedPolicyMode;
                rules.AlphaCharacters = persistedAlphaCharacters;
                rules.NumericCharacters = persistedNumericCharacters;
                rules.SpecialCharacter = persistedSpecialCharater;
                rules.PasswordHistory = persistedPasswordHistory;
                rules.MinimumLength = persistedMinimumCharacters;

                info.LoginCredentialRules= rules;
            }
            
        }
        /// <summary>
        /// Applies the changes to all the modified attributes
        /// </summary>
        public override void ApplyAttributeChanges()
        {
            // Copies every current value to the persisted copy, then recomputes
            // IsModifiedFromDefault from scratch. Example: with MinimumLength 10 and all else at
            // defaults the flag becomes true; set it back to 8, apply again, and the flag becomes
            // false.
            persistedPasswordHistory = currentPasswordHistory;
            persistedMinimumCharacters = currentMinimumCharacters;
            persistedAlphaCharacters = currentAlphaCharacters;
            persistedPolicyMode = currentPolicyMode;
            persistedNumericCharacters = currentNumericCharacters;
            persistedSpecialCharater = currentSpecialCharater;
            persistedSecurityEnabled = currentSecurityEnabled;
            base.IsModifiedFromDefault = ((persistedPasswordHistory != PASSWORD_HISTORY) ||
                (persistedMinimumCharacters != MINIMUM_LENGTH) ||
                (persistedAlphaCharacters != ALPHA_CHARACTER) ||
                (persistedPolicyMode != PolicyMode.Normal) ||
                (persistedNumericCharacters != NUMERIC_CHARACTER) ||
                (persistedSpecialCharater != SPECIAL_CHARACTER) ||
                (!persistedSecurityEnabled));
            // Runs after the copy so the shared credential info receives the values just
            // committed.
            UpdateLogInCredential();
        }
        /// <summary>
        /// Cancels changes to the attribute if its modified from its real value
        /// </summary>

        public override void CancelAttributeChanges(string attributeName)
        {
            // Resets one current value and notifies even if it already matched the persisted one;
            // slot, login and unknown names do nothing.
            switch (attributeName)
            {
                case SecurityEnabledStatus:
                    currentSecurityEnabled = persistedSecurityEnabled;
                    NotifyAttributeChanged(attributeName);
                    break;
                case PolicyModeStatus:
                    currentPolicyMode = persistedPolicyMode;
                    NotifyAttributeChanged(attributeName);
                    break;
                case PasswordHistoryCount:
                    currentPasswordHistory = persistedPasswordHistory;
                    NotifyAttributeChanged(attributeName);
                    break;
                case NumericCharacterCount:
                    currentNumericCharacters = persistedNumericCharacters;
                    NotifyAttributeChanged(attributeName);
                    break;
                case AlphaCharacterCount:
                    currentAlphaCharacters = persistedAlphaCharacters;
                    NotifyAttributeChanged(attributeName);
                    break;
                case SpecialCharacterCount:
                    currentSpecialCharater = persistedSpecialCharater;
                    NotifyAttributeChanged(attributeName);
                    break;
                case MinimumLengthCount:
                    currentMinimumCharacters = persistedMinimumCharacters;
                    NotifyAttributeChanged(attributeName);
                    break;
            }
        }                    

        /// <summary>
        /// Cancels changes to all the attributes whose changes are yet to be persisted.
        /// </summary>
        public override void CancelAttributeChanges()
        {
            // Resets only the values that differ and notifies just for those, so cancelling with
            // no pending edits raises no events.
            if (currentSecurityEnabled != persistedSecurityEnabled)
            {
                currentSecurityEnabled = persistedSecurityEnabled;
                NotifyAttributeChanged(SecurityEnabledStatus);
            }

            if (currentPolicyMode != persistedPolicyMode)
            {
                currentPolicyMode = persistedPolicyMode;
                NotifyAttributeChanged(PolicyModeStatus);
            }

            if (currentPasswordHistory != persistedPasswordHistory)
            {
                currentPasswordHistory = persistedPasswordHistory;
                NotifyAttributeChanged(PasswordHistoryCount);
            }

            if (currentNumericCharacters != persistedNumericCharacters)
            {
                currentNumericCharacters = persistedNumericCharacters;
                NotifyAttributeChanged(NumericCharacterCount);
            }

            if (currentAlphaCharacters != persistedAlphaCharacters)
            {
                currentAlphaCharacters = persistedAlphaCharacters;
                NotifyAttributeChanged(AlphaCharacterCount);
            }

            if (currentSpecialCharater != persistedSpecialCharater)
            {
                currentSpecialCharater = persistedSpecialCharater;
                NotifyAttributeChanged(SpecialCharacterCount);
            }

            if (currentMinimumCharacters != persistedMinimumCharacters)
            {
                currentMinimumCharacters = persistedMinimumCharacters;
                NotifyAttributeChanged(MinimumLengthCount);
            }
        }
        /// <summary>
        /// Returns true if any of the custom parameter's attribute has been modified.
        /// </summary>
        /// <returns>True if a custom parameter has been modified.</returns>

        public override bool HasModifiedAttributes()
        {
            // Unlike HasPolicyModified, this also counts a pending SecurityEnabled change.
            return ((currentPolicyMode != persistedPolicyMode) ||
                (currentPasswordHistory != persistedPasswordHistory) ||
                (currentSpecialCharater != persistedSpecialCharater) ||
                (currentAlphaCharacters != persistedAlphaCharacters) ||
                (currentNumericCharacters != persistedNumericCharacters) ||
                (currentMinimumCharacters != persistedMinimumCharacters) ||
                (currentSecurityEnabled != persistedSecurityEnabled));
        }
        /// <summary>
        /// Returns the value of the attribute based on its attribute Identifier.
        /// </summary>
        /// <param name="attributeId">Idenfier of the given attribute.</param>
        /// <returns>Returns attribute's attribute value. In case the attribute id is invalid, 
        /// null is returned.</returns>
        public override string GetAttributeValue(string attributeId)
        {
            // Values come from the current copy; bool yields "True" or "False" and PolicyMode its
            // member name, both of which the parses in SetAttributeValue accept, so values
            // round-trip.
            string returnValue = null;
            switch (attributeId)
            {
                case SecurityEnabledStatus:
                    returnValue = currentSecurityEnabled.ToString();
                    break;

                case PolicyModeStatus:
                    returnValue = currentPolicyMode.ToString();
                    break;

                case PasswordHistoryCount:
                    returnValue = currentPasswordHistory.ToString();
                    break;

                case SpecialCharacterCount:
                    returnValue = currentSpecialCharater.ToString();
                    break;

                case NumericCharacterCount:
                    returnValue = currentNumericCharacters.ToString();
                    break;

                case AlphaCharacterCount:
                    returnValue = currentAlphaCharacters.ToString();
                    break;

                case MinimumLengthCount:
                    returnValue = currentMinimumCharacters.ToString();
                    break;
                case SlotIdDetails:
                    returnValue = slotID.ToString();
                    break;
                case LoginIdDetails:
                    returnValue = loginID;
                    break;
            }

            // base.HasAttribute is called directly, bypassing this class's override; when the base
            // knows the id, its value replaces whatever the switch produced. An id neither side
            // knows returns null.
            if (base.HasAttribute(attributeId))
            {
                returnValue = base.GetAttributeValue(attributeId);
            }

            return returnValue;
        }
        public override bool SetAttributeValue(string attributeId, string attributeValue)
        {
            // Passing true means a plain set updates both copies, so the value counts as committed
            // rather than pending.
            return SetAttributeValue(attributeId, attributeValue, true);
        }
        public override bool SetAttributeValue(string attributeId, string attributeValue, bool persistedValueChanged)
        {
            // Stays true on every path shown; bad input surfaces instead as an exception from
            // bool.Parse, byte.Parse or Enum.Parse, for example "300" for a byte id overflows and
            // "abc" is a format error.
            bool returnValue = true;
            switch (attributeId)
            {
                case SecurityEnabledStatus:
                    // With persistedValueChanged false only the current copy changes, leaving a
                    // pending edit for Apply or Cancel to resolve.
                    if (persistedValueChanged)
                    {
                        persistedSecurityEnabled = bool.Parse(attributeValue);
                    }
                    currentSecurityEnabled = bool.Parse(attributeValue);
                    // As in each case here, IsModifiedFromDefault is only ever raised, never
                    // cleared, and the notification is sent even when the value did not change.
                    if (!currentSecurityEnabled)
                    {
                        base.IsModifiedFromDefault = true;
                    }
                    NotifyAttributeChanged(SecurityEnabledStatus);
                    break;

                case PolicyModeStatus:
                    if (persistedValueChanged)
                    {
                        persistedPolicyMode = (PolicyMode)Enum.Parse(typeof(PolicyMode), attributeValue);
                    }
                    currentPolicyMode = (PolicyMode)Enum.Parse(typeof(PolicyMode), attributeValue);
                    if (currentPolicyMode != PolicyMode.Normal)
                    {
                        base.IsModifiedFromDefault = true;
                    }
                    NotifyAttributeChanged(PolicyModeStatus);
                    break;

                case PasswordHistoryCount:
                    if (persistedValueChanged)
                    {
                        persistedPasswordHistory = byte.Parse(attributeValue);
                    }
                    currentPasswordHistory = byte.Parse(attributeValue);
                    if (currentPasswordHistory != PASSWORD_HISTORY)
                    {
                        base.IsModifiedFromDefault = true;
                    }
                    NotifyAttributeChanged(PasswordHistoryCount);
                    break;

                case AlphaCharacterCount:
                    if (persistedValueChanged)
                    {
                        persistedAlphaCharacters = byte.Parse(attributeValue);
                    }
                    currentAlphaCharacters = byte.Parse(attributeValue);
                    if (currentAlphaCharacters != ALPHA_CHARACTER)
                    {
                        base.IsModifiedFromDefault = true;
                    }
                    NotifyAttributeChanged(AlphaCharacterCount);
                    break;

                case SpecialCharacterCount:
                    if (persistedValueChanged)
                    {
                        persistedSpecialCharater = byte.Parse(attributeValue);
                    }
                    currentSpecialCharater = byte.Parse(attributeValue);
                    if (currentSpecialCharater != SPECIAL_CHARACTER)
                    {
                        base.IsModifiedFromDefault = true;
                    }
                    NotifyAttributeChanged(SpecialCharacterCount);
                    break;

                case NumericCharacterCount:
                    if (persistedValueChanged)
                    {
                        persistedNumericCharacters = byte.Parse(attributeValue);
                    }
                    currentNumericCharacters = byte.Parse(attributeValue);
                    if (currentNumericCharacters != NUMERIC_CHARACTER)
                    {
                        base.IsModifiedFromDefault = true;
                    }
                    NotifyAttributeChanged(NumericCharacterCount);
                    break;

                case MinimumLengthCount:
                    if (persistedValueChanged)
                    {
                        persistedMinimumCharacters = byte.Parse(attributeValue);
                    }
                    currentMinimumCharacters = byte.Parse(attributeValue);
                    if (currentMinimumCharacters != MINIMUM_LENGTH)
                    {
                        base.IsModifiedFromDefault = true;
                    }
                    NotifyAttributeChanged(MinimumLengthCount);
                    break;

                case SlotIdDetails:
                    // Matched against the enum member names with case-sensitive string equality;
                    // any other text selects SlotId.Invalid. Unlike the property setters, slot and
                    // login changes here raise no notification.
                    if (attributeValue.Equals(SlotId.MMISlotID.ToString()))
                    {
                        slotID = SlotId.MMISlotID;
                    }
                    else if (attributeValue.Equals(SlotId.ServiceSlotID.ToString()))
                    {
                        slotID = SlotId.ServiceSlotID;
                    }
                    else
                    {
                        slotID = SlotId.Invalid;
                    }
                    break;

                case LoginIdDetails:
                    // Unlike the LoginID setter, this stores null as given.
                    loginID = attributeValue;
                    break;
            }
            return returnValue;
        }
        /// <summary>
        /// Validates whether the supplied attribute identifier is present in the given parameter's weakly typed model
        /// </summary>
        /// <param name="attributeId">Attribute identifier.</param>
        /// <returns>True if the parameter contains the attribute, false otherwise.</returns>
        public override bool HasAttribute(string attributeId)
        {
            bool returnValue;
            switch (attributeId)
            {
                case SecurityEnabledStatus:
                case PolicyModeStatus:
                case PasswordHistoryCount:
                case AlphaCharacterCount:
                case SpecialCharacterCount:
                case NumericCharacterCount:
                case MinimumLengthCount:
                    {
                        returnValue = true;
                    }
                    break;
                // Slot and login ids, and any id not listed above, are answered by the base.
                default:
                    {
                        returnValue = base.HasAttribute(attributeId);
                    }
                    break;
            }
            return returnValue;
        }
        /// <summary>
        /// Notifies the event handler only when notifyAttributeChanges is true
        /// </summary>
        /// <param name="attributeId">attributeId to notify about modified attribute</param>
        protected override void NotifyAttributeChanged(string attributeId)
        {
            // Gate for every notification in this class; setters and cancel methods call this
            // override, so muting here silences them all.
            if (notifyAttributeChanges)
            {
                base.NotifyAttributeChanged(attributeId);
            }
        }
        #endregion

        /// <summary>
        /// Starts true, so notifications flow until a caller mutes them.
        /// </summary>
        private bool notifyAttributeChanges = true;
        #region Persisted Data
        /// <summary>
        /// Both copies start at the same defaults, so a new instance reports no pending changes.
        /// </summary>
        private PolicyMode persistedPolicyMode = PolicyMode.Normal;
        private byte persistedPasswordHistory = PASSWORD_HISTORY;
        private byte persistedSpecialCharater = SPECIAL_CHARACTER;
        private byte persistedNumericCharacters = NUMERIC_CHARACTER;
        private byte persistedAlphaCharacters = ALPHA_CHARACTER;
        private byte persistedMinimumCharacters = MINIMUM_LENGTH;
        private bool persistedSecurityEnabled = SECURITY_ENABLED;
        #endregion

        #region Current Data
        private PolicyMode currentPolicyMode = PolicyMode.Normal;
        private byte currentPasswordHistory = PASSWORD_HISTORY;
        private byte currentSpecialCharater = SPECIAL_CHARACTER;
        private byte currentNumericCharacters = NUMERIC_CHARACTER;
        private byte currentAlphaCharacters = ALPHA_CHARACTER;
        private byte currentMinimumCharacters = MINIMUM_LENGTH;
        private bool currentSecurityEnabled = SECURITY_ENABLED;
        #endregion

        /// <summary>
        /// Default slot and login id; neither has a persisted copy, so the cancel methods do not
        /// restore them.
        /// </summary>
        private SlotId slotID = SlotId.MMISlotID;
        private string loginID = "ADMIN";
    }
}
