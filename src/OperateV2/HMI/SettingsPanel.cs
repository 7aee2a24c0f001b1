using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Architecture;
using Operate.Common;
using Operate.HMIControls;

namespace OperateV2.HMI
{
    /// <summary>
    /// Defines the settings panel in OperateController.
    /// </summary>
    public class SettingsPanel : BaseChildOperatePanel
    {
        /// <summary>
        /// Defines the <see cref="previousSettingControlInfo"/>
        /// </summary>
        private readonly SettingParamControlInfo previousSettingControlInfo;

        /// <summary>
        /// Defines the <see cref="currentParameter"/>
        /// </summary>
        private string currentParameter;

        /// <summary>
        /// Defines the <see cref="isRemoveinProgress"/>
        /// </summary>
        private bool isRemoveinProgress;

        /// <summary>
        /// Gets or sets the value indicating whether IsControlValidated
        /// </summary>
        private bool isControlValidated = false;

        /// <summary>
        /// Defines the dtmMode.
        /// </summary>
        private DtmMode dtmMode;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsPanel"/> class.
        /// </summary>
        public SettingsPanel()
        {
            this.InitializeComponent();
            // One instance lives for the panel's lifetime and is changed in place to track the
            // previously entered parameter.
            this.previousSettingControlInfo = new SettingParamControlInfo();
        }

        #endregion

        #region Methods

        /// <summary>
        /// The UpdateSettingsControl.
        /// </summary>
        public void UpdateSettingsControl()
        {
            // Before the handle exists the call does nothing, since BeginInvoke needs a window
            // handle.
            if (this.IsHandleCreated)
            {
                if (this.InvokeRequired)
                {
                    // The refresh re-runs on the UI thread asynchronously, so the caller does not
                    // wait for the rebuild.
                    this.BeginInvoke((MethodInvoker)(() => this.UpdateSettingsControl()));
                    return;
                }

                this.InitializeSettingsPanel();
            }
        }

        /// <summary>
        /// The BuildLayout.
        /// </summary>
        /// <param name="context">The context<see cref="string"/>.</param>
        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            // The DTM mode must be read before the controls are built, because each control's
            // IsDirectMode is taken from it.
            this.SetDtmMode();
            this.InitializeSettingsPanel();
        }

        /// <summary>
        /// The CreateHMIPresenter.
        /// </summary>
        /// <param name="id">Id parameter.</param>
        /// <returns>The <see cref="HMIPresenter"/>.</returns>
        public override HMIPresenter CreateHMIPresenter(string id)
        {
            // The presenter is created once and reused. The casts to SettingsPanelHmiPresenter in
            // this class rely on this being its type.
            return this.hmiPresenter ?? (this.hmiPresenter = new SettingsPanelHmiPresenter(id, this));
        }

        /// <summary>
        /// Adds setting parameter control to the settings panel at runtime.
        /// </summary>
        /// <param name="parameterControlInfo">The setting parameter control infomation to add.</param>
        public override void AddParameter(ParamControlInfo parameterControlInfo)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    // The call is re-posted to the UI thread, so the add happens after this call
                    // returns.
                    this.BeginInvoke((MethodInvoker)(() => this.AddParameter(parameterControlInfo)));
                    return;
                }

                base.AddParameter(parameterControlInfo);

                var settingParameterControl = this.GetSettingParameterControl(parameterControlInfo as SettingParamControlInfo);
                if (settingParameterControl != null)
                {
                    this.AddParameterControl(settingParameterControl);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Updates the specified settings parameter control at runtime.
        /// </summary>
        /// <param name="controlInfo">The setting parameter control information to update.</param>
        public override void UpdateParameterControl(ParamControlInfo controlInfo)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)(() => this.UpdateParameterControl(controlInfo)));
                return;
            }

            try
            {
                base.UpdateParameterControl(controlInfo);

                if (this.ParameterControls == null)
                {
                    return;
                }

                Control parameterControl;
                if (!this.ParameterControls.TryGetValue(controlInfo.Code, out parameterControl))
                {
                    return;
                }

                if (parameterControl == null)
                {
                    return;
                }

                if (parameterControl is SettingParameterControl settingParameterControl)
                {
                    if (!(controlInfo is SettingParamControlInfo settingParameterControlInfo))
                    {
                        return;
                    }

                    // Enum items are reassigned only when they differ, so an unchanged list is not
                    // pushed back into the control.
                    if (settingParameterControl.ValueControlType == ValueControlType.Combobox && !Utilities.AreEnumItemsEqual(settingParameterControl.EnumItems, settingParameterControlInfo.EnumItems))
                    {
                        settingParameterControl.EnumItems = settingParameterControlInfo.EnumItems;
                    }

                    settingParameterControl.Value = controlInfo.Value;
                    settingParameterControl.ModifiedCv = controlInfo.ModifiedCv;
                    settingParameterControl.ModifiedFs = controlInfo.ModifiedFs;
                    settingParameterControl.ValueControlEnabled = settingParameterControlInfo.ValueControlEnabled;
                    // The permission comes from the panel, not from controlInfo, so an update
                    // cannot grant editing that the panel withholds.
                    settingParameterControl.AllowModification = this.AllowModification;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets the allow modify status of child controls of this panel.
        /// </summary>
        /// <param name="allowModification">Allow modification flag.</param>
        public override void SetAllowModificationValue(bool allowModification)
        {
            try
            {
                base.SetAllowModificationValue(allowModification);

                foreach (var parameterControl in this.ParameterControls.Values)
                {
                    if (parameterControl is SettingParameterControl settingParameterControl)
                    {
                        // for settings... remove button should be always hidden/enabled based on permission
                        settingParameterControl.AllowModification = allowModification;
                        // The remove button follows the edit permission exactly.
                        settingParameterControl.RemoveButtonEnabled = allowModification;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles ValueControlEnabled status for Settings that come under safety functions.
        /// </summary>
        /// <param name="dictParameterControlInfo">Dictionary containing ParamControlInfo.</param>
        internal override void ApplyGatingOffStatus(Dictionary<string, ParamControlInfo> dictParameterControlInfo)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    // Invoke, unlike the BeginInvoke used elsewhere, blocks the caller until the
                    // gating state is applied to the controls.
                    this.Invoke((MethodInvoker)(() => this.ApplyGatingOffStatus(dictParameterControlInfo)));
                    return;
                }

                foreach (var paramControlInfo in dictParameterControlInfo.Values)
                {
                    if (paramControlInfo is SettingParamControlInfo settingParamControlInfo)
                    {
                        // Codes with no control on this panel, or whose control is not a
                        // SettingParameterControl, are skipped.
                        this.ParameterControls.TryGetValue(paramControlInfo.Code, out var parameterControl);
                        if (parameterControl is SettingParameterControl settingParameterControl)
                        {
                            settingParameterControl.ValueControlEnabled = settingParamControlInfo.ValueControlEnabled;
                        }
                    }
                }

                // The per-control enable states are set before the base handling runs.
                base.ApplyGatingOffStatus(dictParameterControlInfo);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Initializes the shown settings panel with setting controls.
        /// </summary>
        private void InitializeSettingsPanel()
        {
            var listOfParamControlInfo = ((SettingsPanelHmiPresenter)this.hmiPresenter).GetListOfParameterControlInfo();
            // A fresh map replaces the previous one, so later lookups by Code see only the
            // controls built in this pass.
            this.ParameterControls = new Dictionary<string, Control>();
            if (listOfParamControlInfo != null)
            {
                var settingControlsToAdd = this.GetSettingControlsToAdd(listOfParamControlInfo as List<SettingParamControlInfo>);
                this.PopulateControls(settingControlsToAdd);
            }
        }

        /// <summary>
        /// Gets the setting controls to add.
        /// </summary>
        /// <param name="listOfParamControlInfo">The list of setting control information</param>
        /// <returns>Returns the list of setting control information.</returns>
        private Control[] GetSettingControlsToAdd(IList<SettingParamControlInfo> listOfParamControlInfo)
        {
            var settingControlsToAddList = new List<Control>(listOfParamControlInfo.Count);

            foreach (var controlInfo in listOfParamControlInfo)
            {
                if (controlInfo != null)
                {
                    // GetSettingParameterControl also registers each control in ParameterControls.
                    settingControlsToAddList.Add(this.GetSettingParameterControl(controlInfo));
                }
            }

            return settingControlsToAddList.ToArray();
        }

        /// <summary>
        /// Gets the setting parameter control based on the setting parameter control information from the presenter.
        /// </summary>
        /// <param name="controlInfo">Setting parameter control information.</param>
        /// <returns>Returns the setting parameter control.</returns>
        private SettingParameterControl GetSettingParameterControl(SettingParamControlInfo controlInfo)
        {
            bool isDirectMode;

            if (this.dtmMode == DtmMode.Direct)
            {
                isDirectMode = true;
            }
            else
            {
                isDirectMode = false;
            }

            // Value is assigned inside the initializer, before RegisterControlEvents, so setting
            // the initial value does not reach this panel's handlers.
            var settingParameterControlToAdd = new SettingParameterControl
            {
                Name = controlInfo.Id, // Id attribute refers to the Parameter Id in the backend model
                Code = controlInfo.Code,
                LongLabel = controlInfo.LongLabel,
                ValueControlType = controlInfo.ValueControlType,
                EnumItems = controlInfo.EnumItems,
                ValueControlEnabled = controlInfo.ValueControlEnabled,
                AllowModification = this.AllowModification,
                RemoveButtonEnabled = this.AllowModification, // for settings...remove button should be always hidden/enabled based on permission
                Value = controlInfo.Value, // setting the value before the events are wired
                IsDirectMode = isDirectMode,
                ModifiedCv = controlInfo.ModifiedCv,
                ModifiedFs = controlInfo.ModifiedFs,
                Visible = !controlInfo.IsParameterHidden
            };

            this.RegisterControlEvents(settingParameterControlToAdd);

            // Controls are keyed by Code, not by Name, which holds Id. For a duplicate Code the
            // first control stays in ParameterControls, and the later one is still returned and
            // shown.
            if (!this.ParameterControls.ContainsKey(settingParameterControlToAdd.Code))
            {
                this.ParameterControls.Add(settingParameterControlToAdd.Code, settingParameterControlToAdd);
            }

            return settingParameterControlToAdd;
        }

        /// <summary>
        /// The SetDtmMode.
        /// </summary>
        private void SetDtmMode()
        {
            this.dtmMode = ((SettingsPanelHmiPresenter)this.hmiPresenter).GetDtmMode();
        }

        /// <summary>
        /// Registers the settings parameter control events.
        /// </summary>
        /// <param name="settingParameterControl">Setting parameter control to handle events.</param>
        private void RegisterControlEvents(SettingParameterControl settingParameterControl)
        {
            settingParameterControl.ControlRemoved += this.OnControlRemoved;
            settingParameterControl.Validated += this.OnControlValidated;
            settingParameterControl.GotFocus += this.OnGotFocus;
            settingParameterControl.Enter += this.OnEnter;

            // The stepping and validation-state events exist only for numeric values.
            if (settingParameterControl.ValueControlType == ValueControlType.NumericUpDown)
            {
                settingParameterControl.NumericNotValidatedChanged += this.OnNumericNotValidatedChanged;
                settingParameterControl.NumericIncremented += this.OnNumericIncremented;
                settingParameterControl.NumericDecremented += this.OnNumericDecremented;
            }
        }

        /// <summary>
        /// Unregisters the setting parameter control events.
        /// </summary>
        /// <param name="parameterControl">Setting Parameter Control to detach events.</param>
        internal override void UnRegisterControlEvents(Control parameterControl)
        {
            try
            {
                if (parameterControl is SettingParameterControl settingParameterControl)
                {
                    // Only setting controls reach the base unregister.
                    base.UnRegisterControlEvents(parameterControl);
                    settingParameterControl.ControlRemoved -= this.OnControlRemoved;
                    settingParameterControl.Validated -= this.OnControlValidated;
                    settingParameterControl.GotFocus -= this.OnGotFocus;
                    settingParameterControl.Enter -= this.OnEnter;

                    // This mirrors registration, so ValueControlType must be unchanged since
                    // registration for the numeric handlers to be detached.
                    if (settingParameterControl.ValueControlType == ValueControlType.NumericUpDown)
                    {
                        settingParameterControl.NumericNotValidatedChanged -= this.OnNumericNotValidatedChanged;
                        settingParameterControl.NumericIncremented -= this.OnNumericIncremented;
                        settingParameterControl.NumericDecremented -= this.OnNumericDecremented;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles the decrement event of numeric control.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="EventArgs{string}"/>.</param>
        private void OnNumericDecremented(object sender, EventArgs<string> e)
        {
            if (sender is SettingParameterControl settingParameterControl)
            {
                // A null value is sent as an empty string. The presenter's answer, null on
                // failure, replaces the shown value.
                var settingParamControlInfo = new SettingParamControlInfo
                {
                    Code = settingParameterControl.Code,
                    Value = settingParameterControl.Value == null ? string.Empty : settingParameterControl.Value.ToString()
                };

                settingParameterControl.Value = ((SettingsPanelHmiPresenter)this.hmiPresenter).GetDecrementedEditModeValue(settingParamControlInfo);
            }
        }

        /// <summary>
        /// Handles the increment event of numeric control.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="EventArgs{string}"/>.</param>
        private void OnNumericIncremented(object sender, EventArgs<string> e)
        {
            if (sender is SettingParameterControl settingParameterControl)
            {
                // This uses the same conversion as the decrement handler. The incremented value,
                // or null on failure, replaces the shown value.
                var settingParamControlInfo = new SettingParamControlInfo
                {
                    Code = settingParameterControl.Code,
                    Value = settingParameterControl.Value == null ? string.Empty : settingParameterControl.Value.ToString()
                };

                settingParameterControl.Value = ((SettingsPanelHmiPresenter)this.hmiPresenter).GetIncrementedEditModeValue(settingParamControlInfo);
            }
        }

        /// <summary>
        /// Handles the numeric not validated changed event of the control.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="EventArgs"/>.</param>
        private void OnNumericNotValidatedChanged(object sender, EventArgs e)
        {
            if (sender is SettingParameterControl settingParameterControl)
            {
                // It reports the control's current NumericNotValidated flag for this code only.
                var settingParamControlInfo = new SettingParamControlInfo
                {
                    Code = settingParameterControl.Code,
                    ControlNotValidated = settingParameterControl.NumericNotValidated
                };

                ((SettingsPanelHmiPresenter)this.hmiPresenter).MarkParameterValidatedStatusChanged(settingParamControlInfo);
            }
        }

        /// <summary>
        /// Handles the OnEnter event of the control.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="CancelEventArgs"/>.</param>
        private void OnEnter(object sender, CancelEventArgs e)
        {
            // While control events are suspended, entry is refused without asking for safety
            // confirmation.
            if (this.SuspendControlsEvent)
            {
                e.Cancel = true;
                return;
            }

            if (sender is SettingParameterControl settingParameterControl)
            {
                var settingParamControlInfo = new SettingParamControlInfo
                {
                    Code = settingParameterControl.Code,
                    ValueControlType = settingParameterControl.ValueControlType,
                    Value = settingParameterControl.Value == null ? string.Empty : settingParameterControl.Value.ToString()
                };

                // Passing false means a prompt depends only on the tracked parameter and the
                // validation state.
                if (!this.GetSafetyMessageResult(settingParamControlInfo, false))
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Gets the safety message status for the setting parameter selected.
        /// </summary>
        /// <param name="settingParamControlInfo">Setting's param control information.</param>
        /// <param name="isSafetyMsgForParamValue">Safety Msg must be shown for parameter or not.</param>
        /// <returns>Returns the safety message status.</returns>
        private bool GetSafetyMessageResult(SettingParamControlInfo settingParamControlInfo, bool isSafetyMsgForParamValue)
        {
            bool isSafetyMsgValidate = true;

            // An empty code never prompts and always allows entry.
            if (!string.IsNullOrEmpty(settingParamControlInfo.Code))
            {
                // Prompt only when no parameter is tracked, focus moves to a different code, the
                // tracked control has been validated since the last answer, or the caller forces
                // it. Re-entering the same parameter before validating it skips the prompt.
                if (string.IsNullOrEmpty(this.currentParameter) || (!string.Equals(this.currentParameter, settingParamControlInfo.Code) || this.isControlValidated) || isSafetyMsgForParamValue)
                {
                    // The tracked code moves into previousSettingControlInfo. A non-empty previous
                    // code always loses its confirmation, so the check below can only be skipped
                    // while the previous code is null or empty and an earlier answer of 1 is still
                    // held.
                    this.previousSettingControlInfo.Code = this.currentParameter;
                    if (!string.IsNullOrEmpty(this.previousSettingControlInfo.Code))
                    {
                        this.previousSettingControlInfo.SafetyValidated = false;
                    }

                    this.currentParameter = settingParamControlInfo.Code;
                    // This reduces to "not confirmed, or validated since". After an answer of 1
                    // the flags are SafetyValidated=true and isControlValidated=false. Validating
                    // sets isControlValidated=true, so the next entry prompts again.
                    if (!this.previousSettingControlInfo.SafetyValidated || (this.previousSettingControlInfo.SafetyValidated && this.isControlValidated))
                    {
                        var result = ((SettingsPanelHmiPresenter)this.hmiPresenter).GetSafetyMessageResponse(settingParamControlInfo);
                        // The response must be an object array whose first element is a boxed int.
                        // 0 means rejected and 1 means confirmed. Null, an empty array, a non-int
                        // element or any other number leaves the flags as they are and returns
                        // true, so entry goes ahead.
                        if (result != null && result.Length > 0 && result[0] is int resultFlag)
                        {
                            if (resultFlag == 0)
                            {
                                this.previousSettingControlInfo.SafetyValidated = false;
                                // Clearing the tracked code makes the next entry on this parameter
                                // prompt again.
                                this.currentParameter = null;
                                isSafetyMsgValidate = false;
                            }
                            else if (resultFlag == 1)
                            {
                                this.previousSettingControlInfo.SafetyValidated = true;
                                this.isControlValidated = false;
                            }
                        }
                    }
                }
            }

            return isSafetyMsgValidate;
        }

        /// <summary>
        /// Handles the GotFocus event of the control.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="EventArgs"/>.</param>
        private void OnGotFocus(object sender, EventArgs e)
        {
            if (sender is SettingParameterControl settingParameterControl)
            {
                var settingParamControlInfo = new SettingParamControlInfo
                {
                    Code = settingParameterControl.Code
                };

                // Focusing swaps the shown value for the presenter's edit-mode value, which is an
                // empty string if the request fails.
                settingParameterControl.Value = ((SettingsPanelHmiPresenter)this.hmiPresenter).GetEditModeValue(settingParamControlInfo);
            }
        }

        /// <summary>
        /// Handles the validated event of the control.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="EventArgs"/>.</param>
        private void OnControlValidated(object sender, EventArgs e)
        {
            if (sender is SettingParameterControl settingParameterControl)
            {
                var settingParamControlInfo = new SettingParamControlInfo
                {
                    Code = settingParameterControl.Code,
                    ValueControlType = settingParameterControl.ValueControlType,
                    Value = settingParameterControl.Value == null ? string.Empty : settingParameterControl.Value.ToString()
                };

                var allowPanelNavigatation = false;
                var valueToRestore = false;
                // Only key-driven validation carries a KeyEventArgs. Plain EventArgs leaves both
                // flags false, which writes the value without requesting panel navigation.
                if (e is KeyEventArgs keyEventArgs)
                {
                    switch (keyEventArgs.KeyCode)
                    {
                        case Keys.Return:
                            {
                                allowPanelNavigatation = true;
                                break;
                            }

                        case Keys.Escape:
                            {
                                valueToRestore = true;
                                break;
                            }
                    }
                }

                // The confirmation is dropped before writing or restoring, so a later entry on any
                // parameter has to be confirmed again.
                this.previousSettingControlInfo.SafetyValidated = false;
                // On Escape the presenter restores the last accepted value, and Value is not
                // reassigned here.
                if (valueToRestore)
                {
                    ((SettingsPanelHmiPresenter)this.hmiPresenter).RestorePreviousValidatedValue(settingParamControlInfo);
                }
                else
                {
                    // The write result replaces the shown value, and the presenter returns null
                    // when the write fails.
                    settingParameterControl.Value = ((SettingsPanelHmiPresenter)this.hmiPresenter).WriteEditModeValue(new object[] { settingParamControlInfo, allowPanelNavigatation });
                }

                // This is set after every validation, Escape included, so the next entry prompts
                // even on the same parameter.
                this.isControlValidated = true;
            }
        }

        /// <summary>
        /// Handles the setting parameter control removed event.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="EventArgs"/>.</param>
        private void OnControlRemoved(object sender, EventArgs e)
        {
            if (sender is SettingParameterControl settingParameterControl)
            {
                ((SettingsPanelHmiPresenter)this.hmiPresenter)?.RemoveParameterFromGroup(settingParameterControl.Code);
                // All safety tracking is cleared, so the next entry on any remaining parameter
                // prompts again.
                this.currentParameter = string.Empty;
                this.previousSettingControlInfo.Code = string.Empty;
                this.previousSettingControlInfo.SafetyValidated = false;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }

        #endregion
    }
}
