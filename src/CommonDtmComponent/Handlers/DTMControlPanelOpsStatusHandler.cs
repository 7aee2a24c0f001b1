/*
 * Mirrors device state into the command-state parameters of the environment parameter model, one
 * State_* parameter per flag, each written through its CommandStateAttribute attribute with this
 * handler as the change source. The constructor resolves the command configuration and the RAM
 * configuration of the DeviceParameters model once. UpdateStatus then refreshes run-enabled, local
 * stop, run-allowed, small motor test, anti-jam and jog flags, in that order. Values come from
 * DeviceStatusHandler, DTMStatusAttributeHandler and two virtual hooks that subclasses override.
 * Run-allowed is rewritten only when the HMIS value changes, which relies on
 * _prevHmisAttributeValue persisting between calls.
 */
using System;
using CommonDtmComponent.ServicesHandlers;
using CommonDtmShared;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;

namespace CommonDtmComponent.Handlers
{
    public class DTMControlPanelOpsStatusHandler
    {
        #region Fields

        private readonly IDeviceBrick _deviceBrick;
        /// <summary>
        /// Path of the configuration that holds every State_* parameter read or written below; it
        /// is resolved once in InitializeHandler.
        /// </summary>
        private const string CommandStateConfig = "MDL#Environment|CFG#ATVCommandState";
        public String CommandStateAttribute = "command.state";
        private ParametersManagerPort _dtmParametersManagerPort;
        public IConfiguration CommandConfiguration;
        private IConfiguration _ramConfiguration;
        protected readonly DeviceStatusHandler _deviceStatusHandler;
        protected readonly DTMStatusParameterHandler _statusParameterHandler;
        protected readonly DTMStatusAttributeHandler _statusAttributeHandler;
        /// <summary>
        /// An HMIS value equal to this, ignoring case, turns run-allowed off; any other value, null
        /// included, turns it on.
        /// </summary>
        protected string AllowedStateString = "NST";
        /// <summary>
        /// Starts empty, so the first UpdateRunStatus call writes run-allowed for any HMIS value
        /// other than an empty string, null included.
        /// </summary>
        private string _prevHmisAttributeValue = string.Empty;

        #endregion


        public DTMControlPanelOpsStatusHandler(IDeviceBrick deviceBrick, DeviceStatusHandler deviceStatusHandler,
            DTMStatusParameterHandler dtmStatusParameterHandler, DTMStatusAttributeHandler dtmStatusAttributeHandler)
        {
            _deviceBrick = deviceBrick;
            _deviceStatusHandler = deviceStatusHandler;
            _statusParameterHandler = dtmStatusParameterHandler;
            _statusAttributeHandler = dtmStatusAttributeHandler;
            // The lookups must run before any update can reach CommandConfiguration. They are not
            // guarded, so a failing kernel lookup throws out of the constructor.
            InitializeHandler();
        }

        /// <summary>
        /// Any exception ends the cycle silently, so the steps after the failing one are skipped
        /// until the next call.
        /// </summary>
        public void UpdateStatus()
        {
            try
            {
                UpdateRunOperationEnabledStatus();
                UpdateLocalStop();
                UpdateRunStatus();

                UpdateSmallMotorTestState();
                UpdateAntiJamSequenceRunningStatus();
                UpdateJogActiveStatus();
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Hook whose return value is written unchanged to State_RunCommandEnabled; the base
        /// returns null, and null is written.
        /// </summary>
        protected virtual object RunOperation(bool motorRunning, bool currentInjection)
        {
            return null;
        }

        /// <summary>
        /// Hook used by UpdateLocalStop: returning true lets the gating-ready value through even
        /// when there is no stop from GDT.
        /// </summary>
        protected virtual bool IsDeviceAtSto()
        {
            return false;
        }

        private void UpdateRunOperationEnabledStatus()
        {
            var attribute = CommandConfiguration?.GetParameter("State_RunCommandEnabled")
                ?.GetAttribute(CommandStateAttribute);

            // Both flags default to false when no status handler was supplied, and both are read
            // before the attribute check.
            var motorRunning = _deviceStatusHandler?.IsMotorRunning() ?? false;
            var currentInjection = _deviceStatusHandler?.IsCurrentInjected() ?? false;
            
            if(attribute == null)
            {
                return;
            }

            attribute.ChangeFrom(this, RunOperation(motorRunning,currentInjection));
        }

        private void UpdateRunStatus()
        {
            var hmisParameter = _ramConfiguration?.GetParameter("HMIS");

            // ReSharper disable once StringLiteralTypo
            var hmisProperty = hmisParameter?.GetAttribute("Value")?.AsString();

            // The comparison ignores case, so a change from "nst" to "NST" writes nothing, while a
            // change from null to any text writes.
            if (!string.Equals(_prevHmisAttributeValue, hmisProperty, StringComparison.OrdinalIgnoreCase))
            {
                SetRunAllowedState(
                    !string.Equals(hmisProperty, AllowedStateString,
                        StringComparison.OrdinalIgnoreCase));
            }

            // Stored even when unchanged or null, so the next call compares against this call's
            // value.
            _prevHmisAttributeValue = hmisProperty;
        }

        private void SetRunAllowedState(bool allowed)
        {
            var attribute = CommandConfiguration?.GetParameter("State_RunAllowed")
                ?.GetAttribute(CommandStateAttribute);

            if(attribute == null)
            {
                return;
            }

            attribute.ChangeFrom(this, allowed);
        }

        private void UpdateLocalStop()
        {
            var attribute = CommandConfiguration?.GetParameter("State_LocalStopActive")
                    ?.GetAttribute(CommandStateAttribute);

            var readyForGating = _statusAttributeHandler?.IsReadyForGatingRequest();
            var stopFromGdt = _statusAttributeHandler?.IsStoppedFromGdt() ?? false;
            // The gating-ready value survives only when the command side is connected and the
            // device is at STO or stopped from GDT; otherwise false is written. Example:
            // connected, not at STO, GDT stop true and ready true gives true; disconnected gives
            // false whatever the rest. With no attribute handler the value stays null, and null is
            // written when the conditions hold.
            readyForGating = IsCommandConnected() && (IsDeviceAtSto() || stopFromGdt) ? readyForGating : false;
            
            if(attribute == null)
            {
                return;
            }

            attribute.ChangeFrom(this, readyForGating);
        }

        private void UpdateSmallMotorTestState()
        {
            var attribute =
                CommandConfiguration?.GetParameter("State_SmallMotorTest")
                    ?.GetAttribute(CommandStateAttribute);

            var isSmallMotorTestActivated = _deviceStatusHandler?.ReadSmallMotorTestValue() ?? false;
            
            if(attribute == null)
            {
                return;
            }

            attribute.ChangeFrom(this, isSmallMotorTestActivated);
        }

        private void UpdateAntiJamSequenceRunningStatus()
        {
            var attribute =
                CommandConfiguration?.GetParameter("State_AntiJamSequenceRunning")
                    ?.GetAttribute(CommandStateAttribute);

            var isAntiJamSequenceRunning = _deviceStatusHandler?.IsAntiJamSequenceRunning() ?? false;
            
            if(attribute == null)
            {
                return;
            }

            attribute.ChangeFrom(this, isAntiJamSequenceRunning);
        }

        private void UpdateJogActiveStatus()
        {
            var attribute =
                CommandConfiguration?.GetParameter("State_JogActive")
                    ?.GetAttribute(CommandStateAttribute);

            var jogActive = _deviceStatusHandler?.IsJogActive() ?? false;
            
            if(attribute == null)
            {
                return;
            }

            attribute.ChangeFrom(this, jogActive);
        }

        public bool IsCommandConnected()
        {
            var attribute = CommandConfiguration?.GetParameter("State_IsConnected")
                ?.GetAttribute(CommandStateAttribute);
            
            // Returns false when the configuration, parameter or attribute is missing, not only
            // when the attribute reads false.
            return attribute != null && attribute.AsBoolean();
        }
        
        private void InitializeHandler()
        {
            // The key is the kernel DomainId followed by a fixed suffix. A missing element leaves
            // CommandConfiguration null, so every update then writes nothing.
            var environmentPm =
                _deviceBrick.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(_deviceBrick.Kernel.DomainId +
                                                                                       "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");

            CommandConfiguration = environmentPm?.GetElement(CommandStateConfig) as IConfiguration;
            // The as cast gives null when ParametersManager is some other type; _ramConfiguration
            // then stays null and UpdateRunStatus sees a null HMIS value.
            _dtmParametersManagerPort = _deviceBrick.ParametersManager as ParametersManagerPort;
            var deviceParametersModel = _dtmParametersManagerPort?.GetModel("DeviceParameters");
            _ramConfiguration = deviceParametersModel?.GetConfiguration("RAM");
        }
    }
}
