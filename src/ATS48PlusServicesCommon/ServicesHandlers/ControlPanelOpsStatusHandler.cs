/*
 * Turns the drive's cached status flags and HMIS state into the boolean command-state attributes
 * that drive the control panel's buttons and indicators. The constructor resolves two
 * configurations: the command-state configuration in the environment parameter model, and the RAM
 * configuration of the device model. UpdateStatus refreshes the run-command flag, then the
 * local-stop flag, then the run-allowed flag. Apart from IsStoppedFromGdt, every value it reads
 * comes from StatusAttributeHandler and StatusParameterHandler snapshots, so it reflects the
 * device only as of their last refresh. Any exception stops the remaining steps of that call
 * without reaching the caller.
 */
using System;
using ATS48PlusServicesCommon.Utilities;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;

namespace ATS48PlusServicesCommon.ServicesHandlers
{
    public class ControlPanelOpsStatusHandler
    {
        private readonly IDeviceBrick _deviceBrick;
        private readonly StatusAttributeHandler _statusAttributeHandler;
        private readonly StatusParameterHandler _statusParameterHandler;

        /// <summary>
        /// Attribute id read on every State_* parameter of the command-state configuration.
        /// </summary>
        private string commandStateAttribute = "command.state";

        /// <summary>
        /// Element path, inside the environment parameter model, of the configuration holding the
        /// State_* parameters.
        /// </summary>
        private const string CommandStateConfig = "MDL#Environment|CFG#ATVCommandState";
        /// <summary>
        /// Concrete port, needed for TransformRealValueToDisplayedValue in ReadAssignmentValue and
        /// for reaching the RAM configuration.
        /// </summary>
        private Ats48PlusParameterManager.AtlasParametersManagerPort _atlasParametersManagerPort;

        public ControlPanelOpsStatusHandler(IDeviceBrick deviceBrick, StatusAttributeHandler statusAttributeHandler, StatusParameterHandler statusParameterHandler)
        {
            _deviceBrick = deviceBrick;
            _statusAttributeHandler = statusAttributeHandler;
            _statusParameterHandler = statusParameterHandler;
            // Both configurations must be resolved before any update; if a lookup returns null,
            // the ?. chains turn the updates that depend on it into no-ops.
            InitializeHandler();
        }

        /// <summary>
        /// Last raw HMIS string seen by UpdateRunStatus, so run-allowed is written only when HMIS
        /// changes.
        /// </summary>
        private string _prevHmisAttributeValue = string.Empty;

        private IConfiguration _commandConfiguration;
        private IConfiguration _ramConfiguration;

        /// <summary>
        /// An exception in UpdateLocalStop skips UpdateRunStatus for this cycle;
        /// UpdateRunOperationEnabledStatus catches its own exceptions.
        /// </summary>
        public void UpdateStatus()
        {
            try
            {
                UpdateRunOperationEnabledStatus();
                UpdateLocalStop();
                UpdateRunStatus();
            }
            catch (Exception ex)
            {
              
            }
        }

        private void UpdateMotorState()
        {
            IExtendedAttribute motorControlAllowedAttribute = _commandConfiguration?.GetParameter("State_Motor2Allowed")?.GetAttribute(commandStateAttribute);
            IExtendedAttribute motorControlAttribute = _commandConfiguration?.GetParameter("State_Motor2State")?.GetAttribute(commandStateAttribute);

            bool currentMotorState = _statusAttributeHandler?.GetMotor2State() ?? false;

            // Mirrors the Motor2 flag from the last status snapshot into the panel attribute,
            // whatever the connection state.
            motorControlAttribute?.ChangeFrom(this, currentMotorState, true);

            // The && chain is evaluated before ?:, so the button is enabled only when the panel is
            // connected, the motor is reported stopped and LIS is assigned. It then shows the
            // inverse of Motor2: stopped with Motor2 off gives true, with Motor2 on gives false. A
            // null status handler makes IsMotorRunning() == false evaluate to false.
            bool motorStateButtonEnabled = IsCommandConnected() && _statusAttributeHandler?.IsMotorRunning() == false && IsMotorSwitchingAssign() ? !(currentMotorState) : false;

            motorControlAllowedAttribute?.ChangeFrom(this, motorStateButtonEnabled, true);
        }

        private bool IsMotorSwitchingAssign()
        {
            // Any displayed value except "NO" counts as assigned, including the empty string
            // ReadAssignmentValue returns when the parameter can't be read.
            return ReadAssignmentValue("LIS") != "NO";
        }

        private void UpdateCoastToStopState()
        {
            IExtendedAttribute stopCmdEnabledAttribute = _commandConfiguration?.GetParameter("State_CoastStopAllowed").GetAttribute(commandStateAttribute);
            // Coast-to-stop is allowed only when the panel is connected and the last snapshot
            // shows the motor running.
            bool canEnableStop = IsCommandConnected() ? _statusAttributeHandler?.IsMotorRunning() ?? false : false;
            stopCmdEnabledAttribute?.ChangeFrom(this, canEnableStop, true);
        }

        private void UpdateRunOperationEnabledStatus()
        {
            try
            {
                IExtendedAttribute runCmdEnabledAttribute = _commandConfiguration?.GetParameter("State_RunCommandEnabled").GetAttribute(commandStateAttribute);
                bool isMotorRunning = _statusAttributeHandler?.IsMotorRunning() ?? false;
                bool isCurrentInjection = _statusAttributeHandler?.IsCurrentInjection() ?? false;
                var hmisStatus = _statusParameterHandler?.GetHmisValue();
                // True when the motor is running, or HMIS is NLP or ACC, or HMIS is DEC without DC
                // current injection. For example, DEC with injection active and the motor stopped
                // yields false. A null HMIS (no parameter handler) matches none of the cases.
                bool canDisableButton = isMotorRunning || ( hmisStatus == Ats48PlusParameterEnums.HmisParameterEnumValues.NLP 
                        || hmisStatus == Ats48PlusParameterEnums.HmisParameterEnumValues.ACC
                        || (hmisStatus == Ats48PlusParameterEnums.HmisParameterEnumValues.DEC && !isCurrentInjection)) ? true : false;

                runCmdEnabledAttribute?.ChangeFrom(this, canDisableButton, true);
            }
            catch(Exception ex)
            {
                
            }
        }

        private void UpdatePreHeatingStatus()
        {
            IExtendedAttribute preHeatingStateAttribute = _commandConfiguration?.GetParameter("State_PreheatingState")?.GetAttribute(commandStateAttribute);
            bool preheatingActivated = _statusAttributeHandler?.GetPreHeatingState() ?? false;

            // The attribute is written only when its current boolean differs, so an unchanged
            // state makes no ChangeFrom call.
            if ((preHeatingStateAttribute != null && preHeatingStateAttribute.AsBoolean() != preheatingActivated))
                preHeatingStateAttribute?.ChangeFrom(this, preheatingActivated, true);

            IExtendedAttribute preHeatingAllowedAttribute = _commandConfiguration?.GetParameter("State_PreheatingAllowed")?.GetAttribute(commandStateAttribute);
            // True only when connected, the snapshot explicitly says the motor is stopped, and
            // PRHA is assigned; every other combination gives false.
            bool canEnable = IsCommandConnected() ? _statusAttributeHandler?.IsMotorRunning() == false ? IsPreHeatAssigned() : false : false;

            if ((preHeatingAllowedAttribute != null && preHeatingAllowedAttribute.AsBoolean() != canEnable))
                preHeatingAllowedAttribute?.ChangeFrom(this, canEnable, true);
        }

        private bool IsPreHeatAssigned()
        {
            return ReadAssignmentValue("PRHA") != "NO";
        }

        private string ReadAssignmentValue(string parameter)
        {
            // Stays empty when the RAM configuration, the parameter or its Value attribute is
            // missing.
            string assignmentValue = string.Empty;

            var param = _ramConfiguration?.GetParameter(parameter);

            var attr = param?.GetAttribute("Value");

            if (attr != null)
            {
                // Converts the stored real value into its displayed text, so callers compare
                // against display strings such as "NO".
                assignmentValue = _atlasParametersManagerPort.TransformRealValueToDisplayedValue(attr, attr.AsString());
            }

            return assignmentValue;
        }

        private void UpdateRunStatus()
        {
            // Reads the raw HMIS string that StatusParameterHandler.UpdateHmisParameter writes
            // into the same RAM configuration.
            var hmisParam = _ramConfiguration?.GetParameter("HMIS");
            var hmisAttributeValue = hmisParam?.GetAttribute("Value")?.AsString();

            if (_prevHmisAttributeValue != hmisAttributeValue)
            {
                // Run is allowed for every HMIS value except "NST". Because of the change check, a
                // repeated "NST" writes nothing after the first time.
                SetRunAllowedState(hmisAttributeValue != "NST" ? true : false);
            }

            // Stored even when unchanged so the next cycle compares against the latest value; a
            // missing attribute stores null.
            _prevHmisAttributeValue = hmisAttributeValue;
        }

        private void SetRunAllowedState(bool allowed)
        {
            IExtendedAttribute runAllowedAttribute = _commandConfiguration?.GetParameter("State_RunAllowed")?.GetAttribute(commandStateAttribute);

            if (runAllowedAttribute != null)
                runAllowedAttribute.ChangeFrom(this, allowed, true);
        }

        private void UpdateLocalStop()
        {
            IExtendedAttribute stopActivated = _commandConfiguration?.GetParameter("State_LocalStopActive")?.GetAttribute(commandStateAttribute);
            var localStopStateActive = _statusAttributeHandler?.IsReadyForGatingRequest();
            var hmisValue = _statusParameterHandler?.GetHmisValue();
            // The non-short-circuit | calls IsStoppedFromGdt, which reads ETA from the device,
            // even when HMIS is already STO.
            bool localStopIsActivated = (hmisValue == Ats48PlusParameterEnums.HmisParameterEnumValues.STO) | (_statusAttributeHandler?.IsStoppedFromGdt() ?? false);

            // The flag is the cached ReadyForGatingRequest bit, and only when connected and a stop
            // source is active; otherwise it is forced to false.
            localStopStateActive = IsCommandConnected() && localStopIsActivated ? localStopStateActive : false;

            if (stopActivated != null)
            {
                stopActivated.ChangeFrom(this, localStopStateActive, true);
            }
        }

        private bool IsCommandConnected()
        {
            IExtendedAttribute isConnected = _commandConfiguration?.GetParameter("State_IsConnected")?.GetAttribute(commandStateAttribute);
            // A missing State_IsConnected attribute counts as disconnected, which disables every
            // button gated on the connection.
            return (isConnected != null && isConnected.AsBoolean());
        }

        private void InitializeHandler()
        {
            // The environment model key is built from the kernel's DomainId; both status handlers
            // build the same key.
            var environment = _deviceBrick.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>($"{_deviceBrick.Kernel.DomainId}#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
            _commandConfiguration = environment?.GetElement(CommandStateConfig) as IConfiguration;
            // The as-cast yields null when the device parameter manager isn't this port type; the
            // RAM configuration then stays null as well.
            _atlasParametersManagerPort = _deviceBrick.ParametersManager as Ats48PlusParameterManager.AtlasParametersManagerPort;
            var deviceModel = _atlasParametersManagerPort?.GetModel("DeviceParameters");
            _ramConfiguration = deviceModel?.GetConfiguration("RAM");
        }
    }
}
