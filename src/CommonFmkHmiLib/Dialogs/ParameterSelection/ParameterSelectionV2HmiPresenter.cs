/*
 * Forwards the V2 dialog's full list of selected parameter names as one "AddOrRemoveParameters"
 * action, using the base presenter's synchronous send.
 */
using GUILibraryInterfaces.BaseClassContainer;
using System;
using System.Collections.Generic;

namespace CommonFmkHmiLib.Dialogs.ParameterSelection
{
    public class ParameterSelectionV2HmiPresenter : ParamSelectionHmiPresenter
    {
        private ParameterSelectionDialogV2 selectionDialog;

        public ParameterSelectionV2HmiPresenter(string panelId, PanelContainer panel) : base(panelId, panel)
        {
            selectionDialog = panel as ParameterSelectionDialogV2;
        }

        public void AddOrRemoveParameters(List<string> updatedParameterList)
        {
            // Exceptions are discarded and the action's result is dropped, so callers get no
            // signal of failure.
            try
            {
                SendPerformActionRequest("AddOrRemoveParameters", updatedParameterList);
            }
            catch (Exception)
            {
                //Ignore
            }
        }
    }
}
