/*
 * Tracks whether gating-off is active, computed as "an injection is in progress or the motor is
 * running", and mirrors that flag into the device parameters. InitializeHandler resolves the
 * environment-model attributes and subscribes to their changes. ReleaseHandler removes those
 * subscriptions. UpdateGatingOffStatus recomputes the flag and acts only when the flag flips. On a
 * flip it shows a status-bar label with a rolling progress bar and locks the UI. It then publishes
 * the flag and sets the ReadOnly property of each mutable RAM parameter to match. Finally it
 * unlocks the UI and clears the status bar.
 */
using AtsBasicParameterManager.Properties;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using System;

namespace AtsBasicParameterManager.OperationHandlers
{
    /// <summary>
    /// The class GatingOffStateHandler which handles the update of gatingOff Display status.
    /// </summary>
    public class GatingOffStateHandler : BaseHandler
    {
        private IAttribute _editingMode;
        private readonly AtlasParameterManagerBrick _atlasParameterManagerBrick;
        /// <summary>
        /// Starts false, so the first recompute does work only if either status attribute reads
        /// true.
        /// </summary>
        private bool _gatingOffActivated;
        private IAttribute _motorRunningStatus;
        private IAttribute _currentInjectionStatus;
        private StringAttribute _currentOperationLabelAttribute;
        private BooleanAttribute _rollingAttribute;

        /// <summary>
        /// Initialize a new instance of class <see cref="GatingOffStateHandler"/>.
        /// </summary>
        /// <param name="pmBrick">The ParameterManagerBrick object.</param>
        public GatingOffStateHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
            // Supplies the mutable parameter ids that UpdateGatingOffStatus walks.
            _atlasParameterManagerBrick = pmBrick as AtlasParameterManagerBrick;
        }

        /// <summary>
        /// Gets the GatingOff status.
        /// </summary>
        public bool GatingOffActivated
        {
            get { return _gatingOffActivated; }
        }

        /// <summary>
        /// Handles the status attribute changed event.
        /// </summary>
        /// <param name="sender">The Sender Object.</param>
        /// <param name="attribute">The change event arguments.</param>
        private void StatusAttributeChanged(object sender, IAttribute attribute)
        {
            UpdateGatingOffStatus();
        }

        /// <summary>
        /// Handles the editingmode attribute changed event.
        /// </summary>
        /// <param name="sender">The Sender Object.</param>
        /// <param name="attribute">The change event arguments.</param>
        private void _editingMode_ValueChanged(object sender, IAttribute attribute)
        {
            // Only a change to true triggers a recompute; a change to false is ignored.
            if (attribute != null && attribute.AsBoolean())
            {
                UpdateGatingOffStatus();
            }
        }

        /// <summary>
        /// Initializes all the handler.
        /// </summary>
        public override void InitializeHandler()
        {
            var environmentModel = GetExtraDataParameterManagerPort()?.GetModel("Environment");
            var applicativeStateConfig = environmentModel?.GetConfiguration("ApplicativeStates");
            // Lookups are null-safe, so a missing model or configuration leaves the field null and
            // no subscription is made.
            _editingMode = applicativeStateConfig != null ? applicativeStateConfig.GetAttribute("EditingMode") : null;
            if (_editingMode != null)
            {
                _editingMode.ValueChanged += _editingMode_ValueChanged;
            }

            var deviceStatesConfig = environmentModel?.GetConfiguration("DeviceStates");
            _currentInjectionStatus = deviceStatesConfig != null ? deviceStatesConfig.GetParameter("CurrentInjection")?.GetAttribute("value") : null;
            if (_currentInjectionStatus != null)
            {
                _currentInjectionStatus.ValueChanged += StatusAttributeChanged;
            }

            _motorRunningStatus = deviceStatesConfig != null ? deviceStatesConfig.GetParameter("MotorRunning")?.GetAttribute("value") : null;
            if (_motorRunningStatus != null)
            {
                _motorRunningStatus.ValueChanged += StatusAttributeChanged;
            }

            var dtmStatusBarConfig = environmentModel?.GetConfiguration("DTMStatusBar");
            // The as casts yield null for other attribute types, and the status-bar updates are
            // then skipped through the null-conditional calls.
            _currentOperationLabelAttribute = dtmStatusBarConfig?.GetParameter("CurrentOperation_Area")?.GetAttribute("label.Text") as StringAttribute;
            _rollingAttribute = dtmStatusBarConfig?.GetParameter("ProgressAction_Area")?.GetAttribute("progressBar.UseRollingMode") as BooleanAttribute;
        }

        /// <summary>
        /// Handles all the handler.
        /// </summary>
        public override void ReleaseHandler()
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

            // The base release runs after this handler's own subscriptions are removed.
            base.ReleaseHandler();
        }

        /// <summary>
        /// Updates the GatingOff Status.
        /// </summary>
        public void UpdateGatingOffStatus()
        {
            // Detaching the handler means any EditingMode change raised while this update runs
            // does not call back into this method. It is reattached at the end.
            _editingMode.ValueChanged -= _editingMode_ValueChanged;

            var oldGatingOffActivated = _gatingOffActivated;
            // This parses as (injection ?? false) ? true : (motor ?? false), which is a logical OR
            // in which a missing attribute counts as false. Example: injection false and motor
            // true gives true.
            var currentGatingOffActivated = _currentInjectionStatus?.AsBoolean() ?? false ? true : _motorRunningStatus?.AsBoolean() ?? false;

            // Repeated notifications that leave the flag unchanged do nothing.
            if (oldGatingOffActivated != currentGatingOffActivated)
            {
                // This re-reads both attributes, so it matches the value from the earlier line
                // unless they changed between the two reads.
                _gatingOffActivated = _currentInjectionStatus?.AsBoolean() ?? false ? true : _motorRunningStatus?.AsBoolean() ?? false;
                _currentOperationLabelAttribute?.ChangeFrom(this, Resources.Update_GatingOff);
                _rollingAttribute?.ChangeFrom(this, true, true);
                var lockUiAttribute = GetDtmDeviceBrick()?.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration("UIManagement")?.GetParameter("LockUI")?.GetAttribute("Value");
                // The UI is locked before the ReadOnly flags are changed and unlocked afterwards.
                lockUiAttribute?.ChangeFrom(this, true, true);
                var gatingOffActivatedAttribute = GetDtmDeviceBrick()?.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration("UIManagement")?.GetParameter("GatingOffActivated")?.GetAttribute("Value");
                gatingOffActivatedAttribute?.ChangeFrom(this, _gatingOffActivated, true);

                var ramConfig = GetDtmDeviceBrick()?.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration("RAM");
                foreach (var id in _atlasParameterManagerBrick.GetMutableParameterIds())
                {
                    var readOnlyAttribute = ramConfig?.GetParameter(id)?.GetAttribute("Value")?.GetProperty("ReadOnly");
                    // bool.ToString gives "True" or "False". Active gating-off therefore makes
                    // every listed mutable parameter read-only, and inactive gating-off makes them
                    // writable again.
                    readOnlyAttribute?.ChangeFrom(this, _gatingOffActivated.ToString(), true);
                }

                lockUiAttribute?.ChangeFrom(this, false, true);
                _currentOperationLabelAttribute?.ChangeFrom(this, String.Empty, true);
                // The status-bar label and rolling mode are reset only after the RAM loop and the
                // unlock.
                _rollingAttribute?.ChangeFrom(this, false, true);
            }

            _editingMode.ValueChanged += _editingMode_ValueChanged;
        }
    }
}
