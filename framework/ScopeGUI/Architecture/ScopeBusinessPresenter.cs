using ScopeGUI.IView;

namespace ScopeGUI.Architecture
{
    /// <summary>Joins the scope controllers to the faceplate that shows the scope.</summary>
    public class ScopeBusinessPresenter
    {
        public ScopeBusinessPresenter(IScopeView view)
        {
            View = view;
        }

        public IScopeView View { get; }
    }
}
