/*
 * Holds the DPAC parameter subgroup looked up once from the device model and lets presenters
 * attach it to their possible group or detach it. Detaching also prunes DPAC parameters from the
 * selected group, matched by Id.
 */
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace ValdaDor.OperateV2
{
    public class OperateDpacOptionBoardParametersHandler
    {
        // =================================================================================================
        private IModel _deviceModel;
        /// <summary>
        /// Set in the constructor by id lookup and null when the model is null or lacks the group.
        /// It is public so presenters can pass it to PopulateSupportedListOfParameters.
        /// </summary>
        public IGroup dpacOptionBoardGroup;

        // This is the subgroup id to which all DPAC parameters are attached
        private const string DpacOptionBoardGroupId = "DpacSupportedParameters";

        // =================================================================================================
        public OperateDpacOptionBoardParametersHandler(IModel deviceModel)
        {
            _deviceModel = deviceModel;
            dpacOptionBoardGroup = _deviceModel?.GetGroup(DpacOptionBoardGroupId);
        }

        // =================================================================================================
        public void RemoveDpacParametersFromGroup(IGroup PossibleParameterGroup, IGroup SelectedParameterGroup)
        {
            if (PossibleParameterGroup != null)
            {
                // The subgroup is removed by its id, so this works whichever instance was added.
                PossibleParameterGroup.RemoveSubGroup(DpacOptionBoardGroupId);
            }

            if (SelectedParameterGroup != null)
            {
                // Each selected parameter is compared by Id with every DPAC parameter, and a match
                // is removed from the selected group by that Id.
                foreach (var selectedParameter in SelectedParameterGroup.GetParameters())
                {
                    foreach (var subDpacParameter in dpacOptionBoardGroup.GetParameters())
                    {
                        if (selectedParameter.Id == subDpacParameter.Id)
                        {
                            SelectedParameterGroup.RemoveParameter(subDpacParameter.Id);
                        }
                    }
                }
            }
        }

        // =================================================================================================
        public void AddSubGroupToGroup(IGroup PossibleParameterGroup)
        {
            if (PossibleParameterGroup != null)
            {
                // Attaches the group found at construction and is called each time O1CT is
                // evaluated as ADV.
                PossibleParameterGroup.AddSubGroup(dpacOptionBoardGroup);
            }
        }
    }
}
