/*
 * Shows or hides the DPAC option board subgroup in the drive settings presenter according to the
 * O1CT card type in the RAM configuration. InitializePresenter creates the shared handler once,
 * subscribes to O1CT value changes and applies the current value at once, and ReleasePresenter
 * detaches the handler. ADV adds the subgroup to the possible group and refreshes the supported
 * list. Any other non-empty value removes the subgroup and its selected parameters and sends the
 * result to the HMI.
 */
using ParametersManager.Valorizations.Attributes;
using System;

namespace ValdaDor.OperateV2
{
    public class LanratraOperateDriveSettingsBusinessPresenter : global::OperateV2.Model.SettingBusinessPresenter
    {
        /// <summary>
        /// Matched with string ==, so only ADV in exactly this case counts as the DPAC card.
        /// </summary>
        private const string DpacOptionCard = "ADV";
        private IAttribute _o1ctAttribute;
        private OperateDpacOptionBoardParametersHandler _dpacOptionBoardParametersHandler;

        // =================================================================================================
        public override bool InitializePresenter(string id)
        {
            bool ret = false;

            try
            {
                ret = base.InitializePresenter(id);

                if (_dpacOptionBoardParametersHandler == null)
                {
                    // Built once per presenter; later initializations reuse it and the group it
                    // looked up.
                    _dpacOptionBoardParametersHandler = new OperateDpacOptionBoardParametersHandler(DeviceModel);
                }

                _o1ctAttribute = DeviceModel?.GetConfiguration("RAM")?.GetParameter("O1CT")?.GetAttribute("Value");
                if (_o1ctAttribute != null)
                {
                    _o1ctAttribute.ValueChanged += OptionboardO1CTValueChanged;
                    // Runs at once so settings match the card already fitted, not only after the
                    // next change.
                    UpdateDriveSettingsSectionBasedOnOptionBoard(_o1ctAttribute);
                }
            }
            catch (Exception ex)
            {

            }

            return ret;
        }

        // =================================================================================================
        public override bool ReleasePresenter()
        {
            try
            {
                if (_o1ctAttribute != null)
                {
                    _o1ctAttribute.ValueChanged -= OptionboardO1CTValueChanged;
                }
            }
            catch (Exception ex)
            {

            }
            return base.ReleasePresenter();
        }

        // =================================================================================================
        private void OptionboardO1CTValueChanged(object sender, IAttribute attribute)
        {
            // Same evaluation as initialization, driven by the attribute passed with the event.
            UpdateDriveSettingsSectionBasedOnOptionBoard(attribute);
        }

        // =================================================================================================
        private void UpdateDriveSettingsSectionBasedOnOptionBoard(IAttribute attribute)
        {
            // Checking if the attribute is empty first, if it is we should not adjust the settings subgroup
            if(attribute != null && _dpacOptionBoardParametersHandler != null)
            {
                string attributeValue = attribute.AsString();
                // An empty or null value leaves the possible and selected groups unchanged.
                if(!string.IsNullOrEmpty(attributeValue))
                {
                    // Check if the O1CT value is ADV
                    if (attributeValue == DpacOptionCard)
                    {
                        // This will add the DPAC option board subgroup to the possible group
                        _dpacOptionBoardParametersHandler.AddSubGroupToGroup(PossibleParameterGroup);

                        // We need to refresh the supported list of parameters after adding the new subgroup in the possible group
                        PopulateSupportedListOfParameters(_dpacOptionBoardParametersHandler.dpacOptionBoardGroup);
                    }
                    else
                    {
                        _dpacOptionBoardParametersHandler.RemoveDpacParametersFromGroup(PossibleParameterGroup, SelectedParameterGroup);
                        // Only the removal path notifies the HMI, under the settings message name;
                        // the add path refreshes the supported list instead.
                        SendInfoToHmi("UpdateSettingsControl", SelectedParameterGroup);
                    }
                }
            }
        }
    }
}
