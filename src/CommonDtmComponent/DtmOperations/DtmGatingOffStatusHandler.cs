/*
 * Keeps a gating-off flag in step with the device's injection and motor-running states. Whenever
 * that flag flips, it writes the flag to the device parameters and makes each mutable parameter
 * read-only or writable to match. InitializeHandler looks up the Environment model's attributes
 * once and subscribes to the injection, motor-running and EditingMode changes. The status changes
 * always lead into UpdateGatingOffStatus, and EditingMode does so only when it becomes true. While
 * parameters are rewritten, the status bar shows a label with a rolling progress bar and the
 * device UI is locked. ReleaseHandler detaches the same handlers and drops every reference.
 */
using CommonDtmInterfaces;
using System;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Configurations;
using CommonDtmComponent.Properties;

namespace CommonDtmComponent.DtmOperations
{
    public class DtmGatingOffStatusHandler : IDtmGatingOffStatusHandler
    {
        #region --- attributes ---  
        private IAttribute _editingMode;
        private IDtmParameterManagerBrick _dtmParameterManagerBrick;
        /// <summary>
        /// Last computed gating-off state; UpdateGatingOffStatus compares against it so the
        /// parameter rewrite runs only when the state actually changes.
        /// </summary>
        private bool _gatingOffActivated;
        private IAttribute _motorRunningStatus;
        private IAttribute _currentInjectionStatus;
        private StringAttribute _currentOperationLabelAttribute;
        private BooleanAttribute _rollingAttribute;
        IBaseHandlerManager _baseHandlerManager;
        /// <summary>
        /// Is the handler Initialized or not.
        /// </summary>
        private bool _isInitialized;
        #endregion
        #region --- constructor ---

        public DtmGatingOffStatusHandler(IBaseHandlerManager baseHandlerManager)
        {
            _baseHandlerManager = baseHandlerManager;
            // When the parameters manager brick is not an IDtmParameterManagerBrick the field
            // stays null, and UpdateGatingOffStatus then fails inside its parameter loop and keeps
            // the previous flag.
            if (_baseHandlerManager?.GetParametersManagerBrick() is IDtmParameterManagerBrick)
            {
                _dtmParameterManagerBrick = _baseHandlerManager?.GetParametersManagerBrick() as IDtmParameterManagerBrick;
            }
        }

        #endregion

        #region --- IHandler Implementation ---

        public virtual void InitializeHandler()
        {
            try
            {
                // The flag is set only after every lookup below completes, so an exception part
                // way leaves it false.
                if (!this._isInitialized)
                    {
                    IModel envModel = _baseHandlerManager.GetExtraDataParameterManagerPort()?.GetModel("Environment");
                    IConfiguration envConf = envModel?.GetConfiguration("ApplicativeStates");

                    //For Gating Off activation
                    _editingMode = envConf?.GetAttribute("EditingMode");
                    if (_editingMode != null)
                    {
                        _editingMode.ValueChanged += _editingMode_ValueChanged;

                    }
                    //Gating Off release - Related to this operation current device state and status bar values are involved.
                    // Following attributes changes are monitored to identify the real time transition due to microlancers like FILTPURGE.
                    IConfiguration deviceStateConf = envModel?.GetConfiguration("DeviceStates");

                    // Both status attributes are optional; a missing one is simply not watched and
                    // counts as false in the gating-off test.
                    _currentInjectionStatus = deviceStateConf?.GetParameter("CurrentInjection")?.GetAttribute("value");
                    if (_currentInjectionStatus != null)
                    {
                        _currentInjectionStatus.ValueChanged += StatusAttributeChanged;
                    }
                    _motorRunningStatus = deviceStateConf?.GetParameter("MotorRunning")?.GetAttribute("value");
                    if (_motorRunningStatus != null)
                    {
                        _motorRunningStatus.ValueChanged += StatusAttributeChanged;
                    }
                    IConfiguration statusBarConf = envModel?.GetConfiguration("DTMStatusBar");
                    // The `as` casts yield null when the status bar attributes have another type,
                    // and every later use of them is null-conditional.
                    _currentOperationLabelAttribute = statusBarConf?.GetParameter("CurrentOperation_Area")?.GetAttribute("label.Text") as StringAttribute;
                    _rollingAttribute = statusBarConf?.GetParameter("ProgressAction_Area")?.GetAttribute("progressBar.UseRollingMode") as BooleanAttribute;
                    this._isInitialized = true;
                }
            }
            catch (Exception)
            {
                // All the initialization errors are logged from the respective DTMs.
            }
        }

        public virtual void ReleaseHandler()
        {
            try
            {
                if (_editingMode != null)
                {
                    _editingMode.ValueChanged -= _editingMode_ValueChanged;
                }
                if (_currentInjectionStatus != null)
                {
                    _currentInjectionStatus.ValueChanged -= StatusAttributeChanged;
                }
                if (_motorRunningStatus != null)
                {
                    _motorRunningStatus.ValueChanged -= StatusAttributeChanged;
                }
                _dtmParameterManagerBrick = null;
                _baseHandlerManager = null;
                _rollingAttribute = null;
                _editingMode = null;
                _currentInjectionStatus = null;
                _currentOperationLabelAttribute = null;
                _motorRunningStatus = null;
            }
            catch (Exception)
            {
                // no critical error
            }
        }
        #endregion
        #region --- IDtmGatingOffStatusHandler Implementation ---
        public virtual void UpdateGatingOffStatus()
        {
            // Saved so the catch can roll the flag back, which keeps the state different from the
            // device values and lets the next status change retry the update.
            bool previousGatingOffActivated = _gatingOffActivated;
            try
            {
                // The EditingMode handler is detached during the update so that a change to it
                // while this method runs does not call back into this method.
                _editingMode.ValueChanged -= _editingMode_ValueChanged;
                // Gating off is active when injection or motor running is true. For example, with
                // injection true, motor false and a stored false, the state becomes true and the
                // block runs; if nothing changed, it is skipped.
                if (_gatingOffActivated != ((_currentInjectionStatus?.AsBoolean() ?? false) || (_motorRunningStatus?.AsBoolean() ?? false)))
                {
                    _gatingOffActivated = (_currentInjectionStatus?.AsBoolean() ?? false) || (_motorRunningStatus?.AsBoolean() ?? false);
                    // Status bar feedback for the duration of the rewrite, cleared again after the
                    // finally block.
                    _currentOperationLabelAttribute?.ChangeFrom(this, Resource.Update_GatingOff);
                    _rollingAttribute?.ChangeFrom(this, true, true);
                    IDeviceBrick systemDevice = _baseHandlerManager?.GetDtmDeviceBrick();
                    // The LockUI attribute may be absent, in which case the rewrite runs without
                    // locking the UI.
                    IAttribute dtmLockUIParam = systemDevice?.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration("UIManagement")?.GetParameter("LockUI")?.GetAttribute("Value");

                    if (dtmLockUIParam != null)
                    {
                        // The UI is locked while the ReadOnly flags are rewritten and unlocked
                        // after, even when an exception occurs in between.
                        dtmLockUIParam.ChangeFrom(this, true, true);
                    }
                    // The finally block unlocks the UI even when writing the parameters throws.
                    try
                    {
                        IExtendedAttribute gatingOffActivated = systemDevice?.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration("UIManagement")?.GetParameter("GatingOffActivated")?.GetAttribute("Value");

                        //Update GatingOffActivated to BO to avoid flash push of runtime change
                        gatingOffActivated?.ChangeFrom(this, _gatingOffActivated, true);

                        IConfiguration ramConf = systemDevice?.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration("RAM");
                        foreach (string paramHmiId in _dtmParameterManagerBrick.GetMutableParameterIds())
                        {
                            // bool.ToString gives "True" or "False", so each mutable parameter
                            // becomes read-only exactly while gating off is active.
                            ramConf?.GetParameter(paramHmiId)?.GetAttribute("Value")?.GetProperty("ReadOnly")?.ChangeFrom(this, _gatingOffActivated.ToString(), true);
                        }
                    }
                    finally
                    {
                        if (dtmLockUIParam != null)
                        {
                            dtmLockUIParam.ChangeFrom(this, false, true);
                        }
                    }
                    _currentOperationLabelAttribute?.ChangeFrom(this, string.Empty, true);
                    _rollingAttribute?.ChangeFrom(this, false, true);
                }
                _editingMode.ValueChanged += _editingMode_ValueChanged;
            }
            catch (Exception)
            {
                // no critical error
                _gatingOffActivated = previousGatingOffActivated;
            }
        }
        /// <summary>
        /// Reflects the last successfully applied state, not the live device attributes.
        /// </summary>
        public bool GatingOffActivated { get { return _gatingOffActivated; } }
        #endregion
        #region --- Private methods ---
        /// <summary>
        /// Shared by both status attributes, so a change to either re-evaluates the combined state.
        /// </summary>
        private void StatusAttributeChanged(object sender, IAttribute attribute)
        {

            UpdateGatingOffStatus();
        }
        private void _editingMode_ValueChanged(object sender, IAttribute attribute)
        {
            // Only a transition of EditingMode to true triggers a re-evaluation; switching it to
            // false does nothing here.
            if (attribute != null && attribute.AsBoolean())
            {
                UpdateGatingOffStatus();
            }
        }
        #endregion
    }
}
