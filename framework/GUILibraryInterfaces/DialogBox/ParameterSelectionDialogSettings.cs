using System.Collections.Generic;

namespace GUILibraryInterfaces.DialogBox
{
    /// <summary>
    /// What a parameter selection dialog box works on: the group of parameters the user may choose
    /// from, the group that holds the chosen ones, their current order, and whether internal
    /// parameters may be chosen too.
    /// </summary>
    public class ParameterSelectionDialogSettings
    {
        public ParameterSelectionDialogSettings(string possibleParametersGroupId, string selectedParametersGroupId, List<string> parametersInOrder)
        {
            PossibleParametersGroupId = possibleParametersGroupId;
            SelectedParametersGroupId = selectedParametersGroupId;
            ParametersInOrder = parametersInOrder;
        }

        public string PossibleParametersGroupId { get; }

        public string SelectedParametersGroupId { get; }

        public List<string> ParametersInOrder { get; }

        public bool AllowInternalParameters { get; set; }
    }
}
