using System;
using Operate.Common;

namespace OperateV2.HMI
{
    /// <summary>
    /// Defines the <see cref="SettingsPanelHmiPresenter" />
    /// </summary>
    public class SettingsPanelHmiPresenter : ChildOperatePanelHmiPresenter
    {
        /// <summary>
        /// Defines the <see cref="settingsPanel"/>
        /// </summary>
        private readonly SettingsPanel settingsPanel;

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsPanelHmiPresenter"/> class.
        /// </summary>
        /// <param name="panelId">The panelId<see cref="string"/>.</param>
        /// <param name="panelContainer">The panelContainer<see cref="SettingsPanel"/>.</param>
        public SettingsPanelHmiPresenter(string panelId, SettingsPanel panelContainer)
            : base(panelId, panelContainer)
        {
            // A typed reference is kept so UpdateSettingsControl can be called directly on the
            // panel.
            this.settingsPanel = panelContainer;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets edit mode value.
        /// </summary>
        /// <param name="controlInfo">The controlinfo<see cref="SettingParamControlInfo"/>.</param>
        /// <returns>The <see cref="object"/>.</returns>
        public object GetEditModeValue(SettingParamControlInfo controlInfo)
        {
            try
            {
                // Each action name must match the name the receiving side handles for this
                // request.
                return this.SendPerformActionRequest("GetEditModeValue", controlInfo);
            }
            catch (Exception)
            {
            }

            // It returns an empty string rather than null on failure, so the focused control shows
            // a blank value.
            return string.Empty;
        }

        /// <summary>
        /// Writes edit mode value.
        /// </summary>
        /// <param name="writeObject">The write object<see cref="object[]"/>.</param>
        /// <returns>The <see cref="object"/>.</returns>
        public object WriteEditModeValue(object[] writeObject)
        {
            try
            {
                return this.SendPerformActionRequest("WriteEditModeValue", writeObject);
            }
            catch (Exception)
            {
            }

            // It returns null on failure, and the panel assigns this result to the control's Value
            // as is.
            return null;
        }

        /// <summary>
        /// Restores the previously validated time of the parameter.
        /// </summary>
        /// <param name="controlInfo">Parameter control information.</param>
        public void RestorePreviousValidatedValue(ParamControlInfo controlInfo)
        {
            // There is no exception handling here, so a failure reaches the panel's validation
            // handler.
            this.SendSetInfoRequest("RestorePreviouslyValidatedNumericValue", controlInfo);
        }

        /// <summary>
        /// Gets the incremented edit mode value.
        /// </summary>
        /// <param name="controlInfo">The controlinfo<see cref="ParamControlInfo"/>.</param>
        /// <returns>The <see cref="object"/>.</returns>
        public object GetIncrementedEditModeValue(ParamControlInfo controlInfo)
        {
            try
            {
                return this.SendPerformActionRequest("GetIncrementedEditModeValue", controlInfo);
            }
            catch (Exception)
            {
            }

            // It returns null on failure, which the panel assigns as the control's value.
            return null;
        }

        /// <summary>
        /// Gets the decremented edit mode value.
        /// </summary>
        /// <param name="controlInfo">The controlinfo<see cref="ParamControlInfo"/>.</param>
        /// <returns>The <see cref="object"/>.</returns>
        public object GetDecrementedEditModeValue(ParamControlInfo controlInfo)
        {
            try
            {
                return this.SendPerformActionRequest("GetDecrementedEditModeValue", controlInfo);
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Marks the parameter validated status of the parameter.
        /// </summary>
        /// <param name="controlInfo">The controlinfo<see cref="ParamControlInfo"/>.</param>
        public void MarkParameterValidatedStatusChanged(ParamControlInfo controlInfo)
        {
            this.SendSetInfoRequest("MarkParameterValidatedStatusChanged", controlInfo);
        }

        /// <summary>
        /// Gets the safety message response for the setting parameter.
        /// </summary>
        /// <param name="controlInfo">The control information<see cref="ParamControlInfo"/>.</param>
        /// <returns>The <see cref="object[]"/>.</returns>
        public object[] GetSafetyMessageResponse(ParamControlInfo controlInfo)
        {
            try
            {
                // A result that is not an object array becomes null, which the panel treats as no
                // answer and lets entry continue.
                return this.SendPerformActionRequest("GetSafetyMessageResult", controlInfo) as object[];
            }
            catch (Exception)
            {
                // A failed request refuses the entry as a rejection (0) does, without ending the
                // panel's UI thread; the next entry asks again.
                return new object[] { 0 };
            }
        }

        /// <summary>
        /// The SetEventInfoIdValue.
        /// </summary>
        /// <param name="infoId">The infoId<see cref="object"/>.</param>
        /// <param name="newValue">The newValue<see cref="object"/>.</param>
        protected override void SetEventInfoIdValue(string infoId, object newValue)
        {
            try
            {
                // This info id is handled here and never passed to the base class.
                if (infoId == "UpdateSettingsControl")
                {
                    this.settingsPanel.UpdateSettingsControl();
                    return;
                }
                base.SetEventInfoIdValue(infoId, newValue);
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
