/*
 * Counts down a session timeout while the secure channel policy is ON and the command panel is not
 * active, and asks SecureConnectManagerService to disconnect when the count reaches zero.
 * DoExecute fetches the attributes, subscribes the handlers, creates a one-second timer and starts
 * the countdown from the timeout policy. Writing true to the IsSessionResetRequested attribute
 * restarts the countdown through ResetTimer. Changes to the command-panel or motor-running
 * attribute either stop the countdown or request such a reset. Each tick publishes the remaining
 * seconds and shows a reset dialog once in the last tenth of the period. EndExecute unsubscribes
 * everything and publishes zero seconds.
 */
using System;
using System.Timers;
using ParametersManager.Valorizations.Attributes;
using ArchitectureLayer.Services;
using ArchitectureLayer.SecureCommunication;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmServices.SessionTimeOut
{
    public class MonitoringSessionTimeOutService : SynchronousService
    {
        // Session Timout Notification
        private readonly DeviceBrick _systemDeviceBrick;
        private const string MonitoringSessionTimeOutServiceId = "MonitoringSessionTimeOutService";

        private const string SecureConnectManagerServiceId = "SecureConnectManagerService";
        private const string SecureConnectManagerService = "SecureConnectManagerService";

        private const string SessionTimeoutRemainingTimePath = "MDL#Environment|CFG#SessionTimeOutNotification|ATB#SessionTimeoutRemainingTimeInSeconds";
        private const string SessionTimeoutNotificationVisibleAttribute = "MDL#Environment|CFG#SessionTimeOutNotification|ATB#IsSessionVisible";

        private const string ControlActiveStatePath = "MDL#Environment|CFG#ATVCommandState|PRM#State_IsConnected|ATB#command.state";

        private const string MotorRunningStatePath = "MDL#Environment|CFG#States|CFG#DeviceStates|PRM#MotorRunning|ATB#value";

        private const string IsSessionResetRequestedAttributePath = "MDL#Environment|CFG#SessionTimeOutNotification|ATB#IsSessionResetRequested";

        private const string IsHandshakeDoneAttributePath = "MDL#Environment|CFG#AdditionnalStates|CFG#ProtectionStates|ATB#IsHandshakeDone";
        private const string IsLoginSuccessfulAttributePath = "MDL#Environment|CFG#AdditionnalStates|CFG#ProtectionStates|ATB#IsLoginSuccessful";

        // Attributes

        IAttribute commandPanelAttribute;
        IAttribute motorRunningAttribute;
        IAttribute sessionTimeResetAttribute;
        IAttribute isSessionTimeoutNotificationVisibleAttribute;
        IAttribute sessionTimeoutRemainingTimeAttribute;
        IAttribute isHandshakeDoneAttribute;
        IAttribute isLoginSuccessfulAttribute;

        /// <summary>
        /// Obtained once in the constructor and null when the owner is not a DeviceBrick; in that
        /// case every attribute stays null and the attribute writes do nothing.
        /// </summary>
        readonly ParametersManager.Architecture.IParametersManagerPort extraDataParameterMgrPort;

        Timer deviceWriteTimer;
        /// <summary>
        /// Full length of the current period in seconds, kept so the dialog threshold can be a
        /// tenth of it. remainingTimeInSeconds counts down from the same starting value.
        /// </summary>
        int sessionTimeOut;
        int remainingTimeInSeconds;
        /// <summary>
        /// Set only while a positive timeout policy is running; the zero check in
        /// UpdateTimerDisplay disconnects only when it is true.
        /// </summary>
        bool isSessionTimeOutActivated;
        /// <summary>
        /// Keeps the reset dialog to at most one opening per countdown. ResetTimer clears it, and
        /// so does a disconnect.
        /// </summary>
        bool isResetTimerDialogueBoxShown;

        public MonitoringSessionTimeOutService(ArchitectureLayer.Architecture.IArchitectureElement serviceOwner)
            : base(MonitoringSessionTimeOutServiceId, (ArchitectureLayer.Services.IServiceOwner)serviceOwner)
        {
            _systemDeviceBrick = serviceOwner as DeviceBrick;

            extraDataParameterMgrPort = _systemDeviceBrick?.ExtraDataParametersManager;
        }

        /// <summary>
        /// <param name="arguments">None</param>
        /// <returns>result</returns>
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            bool result = false;
            try
            {
                // InitializeTheAttribute first undoes any earlier run, so a repeated DoExecute
                // does not subscribe the handlers twice or leave an old timer ticking.
                InitializeTheAttribute();
                Subscription();

                if (
                    !IsControlPanelEnabled() &&
                     GetSecurityChannelPolicy()
                    )
                {
                    // A timeout of zero or less means no countdown: the timer is stopped and any
                    // pending reset request is cleared.
                    int sessionTimeout = GetSessionTimeoutPolicy(); // Time in seconds

                    if (sessionTimeout > 0)
                    {
                        isSessionTimeOutActivated = true;
                        // For example, a policy of 600 sets both fields to 600; the count then
                        // drops by one each second, and the dialog becomes due at 60.
                        sessionTimeOut = remainingTimeInSeconds = sessionTimeout;
                        StartTimer();
                    }
                    else
                    {
                        isSessionTimeOutActivated = false;
                        StopTimer();
                        SetSessionTimeResetAttributeValue(false);
                    }
                }
                else
                {
                    isSessionTimeOutActivated = false;
                    StopTimer();
                    SetSessionTimeResetAttributeValue(false);
                }

                // result stays false only when something above throws, for example Convert.ToInt32
                // on the policy reply.
                result = true;
            }
            catch (System.Exception)
            {
            }
            return new object[] { result };
        }
        public override void EndExecute()
        {
            try
            {
                // Exceptions while tearing down are swallowed, so EndExecute never fails.
                ResetInitializedObjects();
            }
            catch (System.Exception)
            {
            }
        }

        private void ResetInitializedObjects()
        {
            if (deviceWriteTimer != null)
            {
                // The handler is detached before the timer reference is dropped, so a discarded
                // timer cannot drive UpdateTimerDisplay again.
                deviceWriteTimer.Elapsed -= UpdateTimerDisplay;
                StopTimer();
                deviceWriteTimer = null;
            }
            if (commandPanelAttribute != null)
            {
                commandPanelAttribute.ValueChanged -= CommandPanelAttributeValueChanged;
            }
            if (motorRunningAttribute != null)
            {
                // The motor-running attribute shares the command-panel handler, so both are
                // detached the same way.
                motorRunningAttribute.ValueChanged -= CommandPanelAttributeValueChanged;
            }
            if (sessionTimeResetAttribute != null)
            {
                sessionTimeResetAttribute.ValueChanged -= ResetTimer;
            }
            // Zero is published so that no leftover count stays on display after teardown.
            SetSessionTimeoutRemainingTimeAttributeValue(0);
        }

        private void Subscription()
        {
            if (commandPanelAttribute != null)
            {
                commandPanelAttribute.ValueChanged += CommandPanelAttributeValueChanged;
            }
            if (motorRunningAttribute != null)
            {
                motorRunningAttribute.ValueChanged += CommandPanelAttributeValueChanged;
            }
            if (sessionTimeResetAttribute != null)
            {
                sessionTimeResetAttribute.ValueChanged += ResetTimer;
            }

            // A new timer is created on each run but does not tick until StartTimer.
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so UpdateTimerDisplay
            // runs off the caller's thread.
            deviceWriteTimer = new Timer();
            deviceWriteTimer.Elapsed += UpdateTimerDisplay;
            deviceWriteTimer.Interval = 1000;
        }

        private bool GetSecurityChannelPolicy()
        {
            var securityState = false;
            // Asks for the policy of a default SlotId. The result is true only when the reply's
            // first element is SecurityState.ON, and false on a null, empty or other reply.
            var response = kernel?.ServicesManager?.ExecuteInternalService(SecureConnectManagerService, "GetSecureChannelPolicy", new SlotId());
            if (response != null && response.Length > 0 && response[0] is LoginCredentialInfo.SecurityState state)
            {
                securityState = state == LoginCredentialInfo.SecurityState.ON;
            }
            return securityState;
        }

        private int GetSessionTimeoutPolicy()
        {
            int result = 0;
            var timeout = UInt32.MaxValue;
            // The reply's first element is converted to whole seconds. A null or empty reply
            // yields 0, which callers treat as "no countdown".
            var response = kernel?.ServicesManager?.ExecuteInternalService(SecureConnectManagerService, "GetSessionTimeoutPolicy", timeout);
            if (response != null && response.Length > 0)
            {
                result = Convert.ToInt32(response[0]);
            }
            return result;
        }

        private void InitializeTheAttribute()
        {
            ResetInitializedObjects();
            sessionTimeoutRemainingTimeAttribute = extraDataParameterMgrPort?.GetAttribute(SessionTimeoutRemainingTimePath);
            commandPanelAttribute = extraDataParameterMgrPort?.GetAttribute(ControlActiveStatePath);
            motorRunningAttribute = extraDataParameterMgrPort?.GetAttribute(MotorRunningStatePath);
            sessionTimeResetAttribute = extraDataParameterMgrPort?.GetAttribute(IsSessionResetRequestedAttributePath);
            isSessionTimeoutNotificationVisibleAttribute = extraDataParameterMgrPort?.GetAttribute(SessionTimeoutNotificationVisibleAttribute);
            isHandshakeDoneAttribute = extraDataParameterMgrPort?.GetAttribute(IsHandshakeDoneAttributePath);
            isLoginSuccessfulAttribute = extraDataParameterMgrPort?.GetAttribute(IsLoginSuccessfulAttributePath);
        }

        private void CommandPanelAttributeValueChanged(object sender, IAttribute attribute)
        {
            // This handler runs for both the command-panel and motor-running attributes but tests
            // only the command-panel value. When that value is boxed true, the countdown stops and
            // the reset request is cleared. Otherwise true is written to the reset attribute that
            // ResetTimer listens to.
            if (commandPanelAttribute.AsObject() is true)
            {
                StopTimer();
                SetSessionTimeResetAttributeValue(false);
            }
            else
            {
                SetSessionTimeResetAttributeValue(true);
            }
        }

        private void UpdateTimerDisplay(object sender, EventArgs e)
        {
            // The decrement happens before the try block, so the counter still moves when a later
            // step throws.
            remainingTimeInSeconds--;
            try
            {
                // For example, a 300-second period gives a threshold of 30, so the dialog opens
                // with 30 seconds left. Convert.ToInt32 rounds halves to even, so a 25-second
                // period gives 2.5, which becomes 2.
                var visibilityThresholdTime = Convert.ToInt32(0.1 * sessionTimeOut);
                SetSessionTimeoutRemainingTimeAttributeValue(remainingTimeInSeconds);

                if (remainingTimeInSeconds <= 0)
                {
                    StopTimer();
                    SetSessionTimeResetAttributeValue(false);
                    // A disconnect happens only when the handshake and login attributes are both
                    // true and a countdown is active; otherwise the timer just stops. A missing
                    // attribute throws into the catch, which also stops the timer.
                    if (isHandshakeDoneAttribute.AsBoolean() && isLoginSuccessfulAttribute.AsBoolean() && isSessionTimeOutActivated)
                    {
                        LogoutCurrentUserAndReLogin();
                        isResetTimerDialogueBoxShown = false;
                    }
                }
                else if (remainingTimeInSeconds <= visibilityThresholdTime && deviceWriteTimer != null && isHandshakeDoneAttribute.AsBoolean() && isLoginSuccessfulAttribute.AsBoolean() && !isResetTimerDialogueBoxShown)
                {
                    isResetTimerDialogueBoxShown = true;
                    this._systemDeviceBrick.FunctionManager.DisplayComplexDialogBoxNoBorder("SessionTimeOutResetNotificationView");
                }
            }
            catch (Exception)
            {
                // Any failure during a tick ends the countdown rather than leaving the timer
                // running.
                this.StopTimer();
            }
        }

        private bool LogoutCurrentUserAndReLogin()
        {
            bool result = false;
            // Only SecureDisconnect is requested. The result is true only when the service is
            // registered and replies with bool true.
            if (kernel.ServicesManager.SynchronousServiceRegistered(SecureConnectManagerService))
            {
                var response = kernel.ServicesManager.ExecuteInternalService(SecureConnectManagerService, "SecureDisconnect");
                if (response != null && response.Length > 0 && response[0] is bool secureDisconnectResult)
                {
                    result = secureDisconnectResult;
                }
            }
            return result;
        }

        private void ResetTimer(object sender, IAttribute attribute)
        {
            // Acts only on a boxed true, so the false this method writes back at its end re-enters
            // the handler without restarting anything.
            if (sessionTimeResetAttribute.AsObject() is true)
            {
                // The countdown restarts only when the command-panel attribute holds bool false. A
                // null or non-bool value stops the countdown, the same as an active panel.
                if (GetSecurityChannelPolicy() && commandPanelAttribute.AsObject() is bool isControlPanelActive && !isControlPanelActive)
                {
                    int sessionTimeout = GetSessionTimeoutPolicy(); // Timeout in seconds

                    if (sessionTimeout > 0)
                    {
                        isSessionTimeOutActivated = true;
                        sessionTimeOut = remainingTimeInSeconds = sessionTimeout;
                        StartTimer();
                    }
                    else
                    {
                        isSessionTimeOutActivated = false;
                        StopTimer();
                    }
                }
                else
                {
                    isSessionTimeOutActivated = false;
                    StopTimer();
                }
                // Writing false back consumes the request, so the next write of true starts a
                // fresh reset.
                SetSessionTimeResetAttributeValue(false);
                isResetTimerDialogueBoxShown = false;
            }
        }

        private void SetSessionTimeoutNotificationPanelVisibility(bool visibility)
        {
            isSessionTimeoutNotificationVisibleAttribute?.ChangeFrom(this, visibility, true);
        }

        private void SetSessionTimeResetAttributeValue(bool isSessionResetRequested)
        {
            sessionTimeResetAttribute?.ChangeFrom(this, isSessionResetRequested, true);
        }

        private void SetSessionTimeoutRemainingTimeAttributeValue(int remainingSeconds)
        {
            sessionTimeoutRemainingTimeAttribute?.ChangeFrom(this, remainingSeconds, true);
        }

        private void StopTimer()
        {
            // Panel visibility follows the timer: StopTimer hides the notification and StartTimer
            // shows it.
            deviceWriteTimer?.Stop();
            SetSessionTimeoutNotificationPanelVisibility(false);
        }

        private void StartTimer()
        {
            deviceWriteTimer?.Start();
            SetSessionTimeoutNotificationPanelVisibility(true);
        }

        private bool IsControlPanelEnabled()
        {
            bool result = false;
            if (
                commandPanelAttribute?.AsObject() is bool isControlPanelEnabled && isControlPanelEnabled
                )
            {
                result = true;
            }
            return result;
        }
    }
}
