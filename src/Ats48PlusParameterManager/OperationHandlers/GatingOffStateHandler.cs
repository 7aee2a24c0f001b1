/*
 * Tracks whether gating off is active, meaning the environment model reports current injection or
 * a running motor. When that state flips, the UI is shown as busy, the new state is published and
 * every mutable RAM parameter's ReadOnly property is set to match. InitializeHandler finds the
 * attributes and subscribes to both status values and to editing mode; ReleaseHandler removes
 * those three subscriptions. A status change always triggers a recheck, while editing mode
 * triggers one only when it turns on.
 */
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using Ats48PlusParameterManager.Properties;
using System;

namespace Ats48PlusParameterManager.OperationHandlers
{
	public class GatingOffStateHandler : BaseHandler
	{
		private IAttribute                  _editingMode;
		private IAttribute                  _currentInjectionStatus;
		private IAttribute                  _motorRunningStatus;
		private StringAttribute             _currentOperationLabelAttribute;
		private BooleanAttribute            _rollingAttribute;
		/// <summary>
		/// Result of the last evaluation; the update work runs only when the new state differs from
		/// this value.
		/// </summary>
		private bool                        _gatingOffActivated         = false;
		private readonly AtlasParameterManagerBrick _atlasParameterManagerBrick;
		public bool GatingOffActivated
		{
			get => _gatingOffActivated;
		}
		public GatingOffStateHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
		{
			_atlasParameterManagerBrick = pmBrick as AtlasParameterManagerBrick;
		}

		public override void InitializeHandler()
		{
			var model = GetExtraDataParameterManagerPort()?.GetModel("Environment");

			var applicativeStateConfiguration = model?.GetConfiguration("ApplicativeStates");

			_editingMode              = applicativeStateConfiguration?.GetAttribute("EditingMode");
			if(_editingMode != null)
			{
				_editingMode.ValueChanged += _editingMode_ValueChanged;
			}

			var deviceStateConfiguration    = model?.GetConfiguration("DeviceStates");
            // The device-state attributes are looked up under the lowercase id "value".
            _currentInjectionStatus         = deviceStateConfiguration?.GetParameter("CurrentInjection")?.GetAttribute("value");
			if(_currentInjectionStatus != null)
			{
				_currentInjectionStatus.ValueChanged += StatusAttributeChanged;
			}
            _motorRunningStatus             = deviceStateConfiguration?.GetParameter("MotorRunning")?.GetAttribute("value");
			if (_motorRunningStatus != null)
			{
				_motorRunningStatus.ValueChanged += StatusAttributeChanged;
			}

            var dtmStatusBarConfiguration               = model?.GetConfiguration("DTMStatusBar");
            _currentOperationLabelAttribute             = dtmStatusBarConfiguration?.GetParameter("CurrentOperation_Area")?.GetAttribute("label.Text") as StringAttribute;
            _rollingAttribute                           = dtmStatusBarConfiguration?.GetParameter("ProgressAction_Area")?.GetAttribute("progressBar.UseRollingMode") as BooleanAttribute;
		}

		public override void ReleaseHandler()
		{
			if(_editingMode != null)
			{
				_editingMode.ValueChanged -= _editingMode_ValueChanged;
			}
			if(_currentInjectionStatus != null)
			{
				_currentInjectionStatus.ValueChanged -= StatusAttributeChanged;
			}
			if(_motorRunningStatus != null)
			{
				_motorRunningStatus.ValueChanged -= StatusAttributeChanged;
			}
			base.ReleaseHandler();
		}
		void StatusAttributeChanged(object sender, IAttribute attribute)
		{
			UpdateGatingOffStatus();
		}
        private void _editingMode_ValueChanged(object sender, IAttribute attribute)
        {
			// Turning editing mode off is ignored; only a true value causes a recheck.
			if (attribute != null && attribute.AsBoolean())
			{
				UpdateGatingOffStatus();
			}
        }
		public void UpdateGatingOffStatus()
		{
			// Unsubscribing stops attribute changes made below from re-entering this method
			// through the editing mode event. _editingMode is null when the model lacks it.
			if (_editingMode != null) _editingMode.ValueChanged -= _editingMode_ValueChanged;

            var gatingOffStatus = _gatingOffActivated;
			// A missing attribute counts as false. For example, injection false and motor true
			// gives true, so with a cached false the update runs.
			var localGatingActivated = (_currentInjectionStatus?.AsBoolean() ?? false) || (_motorRunningStatus?.AsBoolean() ?? false);
			if (gatingOffStatus != localGatingActivated)
			{
				_gatingOffActivated = (_currentInjectionStatus?.AsBoolean() ?? false) || (_motorRunningStatus?.AsBoolean() ?? false);
				 // The label and rolling progress bar set here mark the update as in progress;
				 // both are cleared once the ReadOnly changes are done.
				 _currentOperationLabelAttribute?.ChangeFrom(this, Resources.Update_GatingOff);
				_rollingAttribute?.ChangeFrom(this, true);
				// When LockUI exists, it is held true for the length of the ReadOnly changes and
				// set back to false afterwards.
				var lockUi = GetDtmDeviceBrick()?.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration("UIManagement")?.GetParameter("LockUI")?.GetAttribute("Value");
				if (lockUi != null)
				{
					lockUi.ChangeFrom(this, true);
				}
				var gatingOffActivated = GetDtmDeviceBrick()?.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration("UIManagement")?.GetParameter("GatingOffActivated")?.GetAttribute("Value");
				if (gatingOffActivated != null)
				{
					gatingOffActivated.ChangeFrom(this, _gatingOffActivated);
				}
				var ramConfig					= GetDtmDeviceBrick()?.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration("RAM");
				// Parameters that are missing from the RAM configuration, or that have no ReadOnly
				// property, are skipped.
				foreach (var item in _atlasParameterManagerBrick.GetMutableParameterIds())
				{
					var readOnly = ramConfig?.GetParameter(item)?.GetAttribute("Value")?.GetProperty("ReadOnly");
					if (readOnly == null) continue;
					// ReadOnly takes the text form of the bool, "True" or "False".
					readOnly.ChangeFrom(this, _gatingOffActivated.ToString());
				}
				if (lockUi != null)
				{
					lockUi.ChangeFrom(this, false);
				}
				 _currentOperationLabelAttribute?.ChangeFrom(this, string.Empty);
				_rollingAttribute?.ChangeFrom(this, false);
			}
			if (_editingMode != null) _editingMode.ValueChanged += _editingMode_ValueChanged;
		}
	}
}
