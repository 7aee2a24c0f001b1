/*
 * Shows or hides the DPAC option board subgroup in the display presenter according to the O1CT
 * card type in the RAM configuration. InitializePresenter creates the handler once, subscribes to
 * O1CT value changes and applies the current value, and ReleasePresenter unsubscribes. The value
 * ADV adds the subgroup to the possible group and refreshes the supported list. Any other
 * non-empty value removes the subgroup and its parameters from the selected group and sends the
 * selected group to the HMI.
 */
using ParametersManager.Valorizations.Attributes;
using System;

namespace ValdaDor.OperateV2
{
    public class LanratraOperateDisplayBusinessPresenter : global::OperateV2.Model.DisplayBusinessPresenter
    {
        /// <summary>
        /// Exact, case-sensitive O1CT value for the DPAC card.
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

                // Created only on the first initialization and reused afterwards, holding the
                // DeviceModel present at that time.
                if (_dpacOptionBoardParametersHandler == null)
                {
                    _dpacOptionBoardParametersHandler = new OperateDpacOptionBoardParametersHandler(DeviceModel);
                }

                _o1ctAttribute = DeviceModel?.GetConfiguration("RAM")?.GetParameter("O1CT")?.GetAttribute("Value");
                if (_o1ctAttribute != null)
                {
                    _o1ctAttribute.ValueChanged += OptionboardO1CTValueChanged;
                    // Applies the card type already reported, so the sections are correct before
                    // any change event.
                    UpdateDisplaySectionBasedOnOptionBoard(_o1ctAttribute);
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
            // Uses the attribute passed with the event, which is evaluated the same way as at
            // initialization.
            UpdateDisplaySectionBasedOnOptionBoard(attribute);
        }

        // =================================================================================================
        private void UpdateDisplaySectionBasedOnOptionBoard(IAttribute attribute)
        {
            // Checking if the attribute is empty first, if it is we should not adjust the settings subgroup
            if (attribute != null && _dpacOptionBoardParametersHandler != null)
            {
                string attributeValue = attribute.AsString();
                // An empty or null value leaves both groups unchanged, so an unread O1CT neither
                // adds nor removes DPAC parameters.
                if (!string.IsNullOrEmpty(attributeValue))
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
                        // Only the removal path sends the selected group; the add path refreshes
                        // the supported list from the DPAC group instead.
                        SendInfoToHmi("UpdateMonitoringControl", SelectedParameterGroup);
                    }
                }
            }
        }
    }
}
