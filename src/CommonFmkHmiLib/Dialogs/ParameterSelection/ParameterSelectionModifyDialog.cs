using GUILibraryInterfaces.UIPresenter;

namespace CommonFmkHmiLib.Dialogs.ParameterSelection
{
    /// <summary>The parameter selection dialog of a configuration being modified, with its own presenter.</summary>
    public class ParameterSelectionModifyDialog : ParameterSelectionDialog
    {
        public ParamSelectionModifyHmiPresenter ParamSelectionModifyHmiPresenter { get; private set; }

        public override HMIPresenter CreateHMIPresenter(string id)
        {
            ParamSelectionModifyHmiPresenter = new ParamSelectionModifyHmiPresenter(id, this);
            return ParamSelectionModifyHmiPresenter;
        }

        protected override object PerformAction(string actionId, object arguments)
        {
            return ParamSelectionModifyHmiPresenter?.SendPerformActionRequest(actionId, arguments);
        }
    }
}
