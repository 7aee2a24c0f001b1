using System.ComponentModel;

namespace GUILibraryInterfaces.DataObjects.ExtPSGridGrouplingModel
{
    /// <summary>
    /// A cell entering (StateValue true) or leaving (false) a state; before the transition a
    /// handler may refuse it with Cancel.
    /// </summary>
    public class StateTransitionEventArgs : CancelEventArgs
    {
        public StateTransitionEventArgs(eCellStates cellState, bool stateValue, string attributePath)
        {
            CellState = cellState;
            StateValue = stateValue;
            AttributePath = attributePath;
        }

        public eCellStates CellState { get; }

        public bool StateValue { get; }

        /// <summary>The path of the parameter the cell shows (its row id).</summary>
        public string AttributePath { get; }
    }
}
