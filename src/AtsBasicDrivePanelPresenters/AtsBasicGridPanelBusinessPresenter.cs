/*
 * Extends the base grid presenter so each parameter row tracks its device parameter, and edits of
 * safety-listed parameters need a confirmation dialog. InitializePresenter resolves the function
 * manager and two parameter models, and subscribes to a UI-lock attribute and an
 * upload-in-progress attribute before it runs the base initialisation. For each row the base class
 * sets up, a ParameterRowInformation listens to the parameter's attribute changes. It copies
 * displayed, factory, min, max and visibility values into the row's cells and announces each
 * change as an HMI event message. ReleasePresenter drops every row subscription and both attribute
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using CommonFmkBusinessLib.ExtPSGridGrouping.Model;
using CommonFmkBusinessLib.HierarchicalGrid;
using RENLAVO.FM.Architecture;
using GUIDeviceLibrary.SafetyPopup;
using static GUIDeviceLibrary.SafetyPopup.SafetyMessages;
using GUILibraryInterfaces.DataObjects.ExtPSGridGrouplingModel;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using UIMessagesLibrary.UISpecificMessages;
using AtsBasicParameterManager;

namespace AtsBasicDrivePanelPresenters
{
    public class AtsBasicGridPanelBusinessPresenter : GridPanelBusinessPresenter
    {
        /// <summary>
        /// Value attribute of the LockUI parameter. It is set only when the device parameter model
        /// is found, and its change handler reads it again when it receives false.
        /// </summary>
        private IAttribute _lockUiAttribute;
        /// <summary>
        /// Upload-in-progress attribute of the system device model; its change handler flushes the
        /// queued cell updates when the value turns false.
        /// </summary>
        private IAttribute _uploadInProgressAttribute;
        /// <summary>
        /// Resolved in InitializePresenter; while it is null, GetSafetyDialogResult returns false
        /// without looking at the parameter.
        /// </summary>
        private FunctionsManagerBrick _functionManager;
        /// <summary>
        /// Null if the element is missing or is not an AtlasParameterManagerBrick, in which case no
        /// lock subscription is made.
        /// </summary>
        private AtlasParameterManagerBrick _atlasDevicePm;
        /// <summary>
        /// Holds one entry per RowId (see Equals in ParameterRowInformation); each entry keeps an
        /// AttributeChanged subscription until it is released.
        /// </summary>
        private readonly List<ParameterRowInformation> _parameterRowsInfoList = new List<ParameterRowInformation>();
        /// <summary>
        /// Set on the first LockUI true notification and only ever set to true. After one lock,
        /// every later false notification therefore reapplies the read-only states.
        /// </summary>
        private bool _lockUi;
        /// <summary>
        /// Pending cell refresh messages, sent in order and cleared when the upload-in-progress
        /// attribute becomes false.
        /// </summary>
        public List<HMIEventMessage> CellUpdateEventInfo = new List<HMIEventMessage>();
        /// <summary>
        /// Mirrors the last upload-in-progress value seen by the change handler.
        /// </summary>
        public bool UploadInProgress;

        /// <summary>
        /// Exposes the base panel id so row helpers can address their HMI messages to this panel.
        /// </summary>
        public string PanelId
        {
            get
            {
                return panelId;
            }
        }

        /// <summary>
        /// Exposes the base row map, which ParameterRowInformation reads by RowId to find a row's
        /// cells.
        /// </summary>
        public IDictionary<string, RowInfo> RowInformation
        {
            get
            {
                return rowsInformation;
            }
        }

        /// <summary>
        /// Filled from dataSourcePM during initialisation; it maps parameter codes to the hazard
        /// and avoidance texts that the safety dialog shows.
        /// </summary>
        private readonly SafetyMessages _mSafetyMsgs = new SafetyMessages();
        /// <summary>
        /// True only when the last dialog shown was answered with the int result 1; it decides
        /// whether a repeat edit of the same parameter skips the dialog.
        /// </summary>
        private bool _safetyValidated;
        /// <summary>
        /// Appended to the kernel domain id and a '#' to locate the function manager.
        /// </summary>
        private string _userFunctions = "FunctionModule#FunctionModule.DD.UserFunctions";
        /// <summary>
        /// Parameter code last passed through the safety check; the next code is compared with it
        /// to decide whether to ask again.
        /// </summary>
        private string _lastEditiedParamCode;

        public override bool InitializePresenter(string panelID)
        {
            try
            {
                // Runs before the kernel check, so the safety lookup is filled even without a
                // kernel. A failure here skips all the lookups below, but the base initialisation
                // still runs.
                _mSafetyMsgs.FillSafetyDictionaries(dataSourcePM);

                if (kernel != null)
                {
                    // Get the function manager
                    _functionManager =
                        kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(kernel.DomainId + "#" + _userFunctions);

                    const string atlasDevicePMPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";

                    _atlasDevicePm = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + atlasDevicePMPath) as AtlasParameterManagerBrick;
                    if (_atlasDevicePm != null)
                    {
                        // No step of this chain is null-checked. If one returns null, the
                        // exception leaves the try, so the upload subscription is not made either.
                        _lockUiAttribute = _atlasDevicePm.GetModel("DeviceParameters").GetConfiguration("UIManagement").GetParameter("LockUI").GetAttribute("Value");
                        if (_lockUiAttribute != null)
                        {
                            _lockUiAttribute.ValueChanged += LockUiAttributeValueChanged;
                        }
                    }

                    const string systemDevicePMPath = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
                    var systemDevicePM = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + systemDevicePMPath);
                    if (systemDevicePM != null)
                    {
                        _uploadInProgressAttribute = systemDevicePM.parameterManagerPort.GetAttribute(
                            "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#UploadInProgress");
                        if (_uploadInProgressAttribute != null)
                        {
                            _uploadInProgressAttribute.ValueChanged += UploadProgressAttributeValueChanged;
                        }
                    }


                }

            }
            catch (Exception)
            {


            }

            // Reached whether or not the lookups above succeeded, so the base presenter is
            // initialised in every case.
            return base.InitializePresenter(panelID);

        }

        /// <summary>
        /// Called per row by the base class. Any exception, for example a RowId missing from
        /// RowInformation, leaves the row out of the list.
        /// </summary>
        public override void ApplyExtededCellSettingsForTheRow(List<CellElement> cellElements, ParametersManager.Valorizations.Parameters.IParameter parameter, string rowId)
        {
            try
            {
                var rowInformation = new ParameterRowInformation(rowId, this);
                rowInformation.Initialise(parameter, cellElements);
                // List.Contains uses the overridden Equals, so a row that is set up again does not
                // add a second entry; the new object then drops the subscription Initialise made.
                if (!_parameterRowsInfoList.Contains(rowInformation))
                {
                    _parameterRowsInfoList.Add(rowInformation);
                }
                else
                {
                    rowInformation.ReleaseEventHandlers();
                }

            }
            catch (Exception)
            {


            }
        }

        /// <summary>
        /// Compares each stored RowId with info.ParameterPath, so a row is found only if it was
        /// registered under its parameter path.
        /// </summary>
        public override void RemoveExtendedCellSettingsForTheRow(RowInfo info)
        {
            try
            {
                foreach (var parameterRowInformation in _parameterRowsInfoList)
                {
                    if (parameterRowInformation.RowId == info.ParameterPath)
                    {
                        var rowInfo = parameterRowInformation;
                        rowInfo.ReleaseEventHandlers();
                        _parameterRowsInfoList.Remove(rowInfo);
                        // Leaving the loop right after Remove stops foreach from resuming over a
                        // list it has just changed, which would throw.
                        break;
                    }
                }
                // Skipped if anything above throws, because the call sits inside the same try.
                base.RemoveExtendedCellSettingsForTheRow(info);
            }
            catch (Exception)
            {


            }
        }

        public override bool ReleasePresenter()
        {

            try
            {
                // The field is readonly and initialised at construction, so this block always
                // runs.
                if (_parameterRowsInfoList != null)
                {
                    foreach (var parameterRowInformation in _parameterRowsInfoList)
                    {
                        parameterRowInformation.ReleaseEventHandlers();
                    }
                    _parameterRowsInfoList.Clear();
                    if (_uploadInProgressAttribute != null)
                        _uploadInProgressAttribute.ValueChanged -= UploadProgressAttributeValueChanged;
                    // If _lockUiAttribute is null this throws and the catch swallows it, after the
                    // rows are already cleared.
                    _lockUiAttribute.ValueChanged -= LockUiAttributeValueChanged;
                }
            }
            catch (Exception)
            {


            }

            // Called even when the clean-up above fails.
            return base.ReleasePresenter();

        }

        /// <summary>
        /// Returns true when the edit may go ahead. No function manager gives false, and a
        /// parameter without both hazard and avoidance statements passes at once; otherwise the
        /// dialog decides.
        /// </summary>
        public override bool GetSafetyDialogResult(string paramCode)
        {
            var dialogResult = false;

            try
            {
                if (_functionManager != null)
                {
                    // Replaces paramCode with the code of its linked parameter, if there is one,
                    // before the safety lookup. A null _atlasDevicePm throws here, and the method
                    // then returns false.
                    _atlasDevicePm.UpdateParamIdIfLinkedParameter(ref paramCode);
                    SafetyParameter safetyParam;
                    _mSafetyMsgs.SafetyParameters.TryGetValue(paramCode, out safetyParam);

                    if (safetyParam?.StatementOfHazard != null && safetyParam.StatementOfAvoidance != null)
                    {
                        // Reduces to: a different code from last time, or the same code whose last
                        // dialog was not validated. Example: P1 is asked and validated, a second
                        // P1 edit skips the dialog, P2 with statements asks, and then P1 asks
                        // again.
                        if ((_lastEditiedParamCode != paramCode) || ((_lastEditiedParamCode == paramCode) && (!_safetyValidated)))
                        {
                            object[] dialogResultValue = ShowComplexDialogue(paramCode, safetyParam);
                            dialogResult = ValidateDialogResult(ref dialogResult, dialogResultValue);
                        }
                        else
                        {
                            // A repeat edit of a parameter already validated passes without a
                            // dialog.
                            dialogResult = true;
                            _lastEditiedParamCode = paramCode;
                        }
                    }
                    else
                    {
                        // Parameters without both statements are accepted and still become the
                        // last edited code, so the next safety-listed parameter is asked.
                        dialogResult = true;
                        _lastEditiedParamCode = paramCode;
                    }
                }
            }
            catch (Exception)
            {

                // ignored
            }
            // Also false when any step above throws, such as a failed enum parse in
            // ShowComplexDialogue.
            return dialogResult;
        }

        /// <summary>
        /// Treats only an int 1 in the first slot as confirmation. Example: {1} returns true and
        /// marks the edit validated; {0}, null or an empty array clear the flag and return the
        /// incoming value, which the caller passes as false.
        /// </summary>
        private bool ValidateDialogResult(ref bool dialogResultResp, object[] dialogResult)
        {
            if ((dialogResult != null) && (dialogResult.Length > 0) && (dialogResult[0] is int) && ((int)dialogResult[0] == 1))
            {
                dialogResultResp = true;
                _safetyValidated = true;
            }
            else
            {
                _safetyValidated = false;
            }

            return dialogResultResp;
        }

        /// <summary>
        /// Records paramCode before the dialog is shown, so a cancelled dialog still counts as the
        /// last edited code, with validation false.
        /// </summary>
        private object[] ShowComplexDialogue(string paramCode, SafetyParameter safetyParam)
        {
            _lastEditiedParamCode = paramCode;
            var statementOfAvoidanceString = safetyParam.StatementOfAvoidance;
            var statementOfHazard = safetyParam.StatementOfHazard;
            var statementOfConsequence = safetyParam.Category.StatementOfConsequence;
            var popupTitle = safetyParam.Category.Title;

            // Converts the category type by name into eSafetyType; Enum.Parse throws if no member
            // has that name.
            var safetyParamOjb = new SafetyParams(
                (SafetyParams.eSafetyType)Enum.Parse(typeof(SafetyParams.eSafetyType),
                    safetyParam.Category.Type.ToString()),
                popupTitle, SafetyParams.ePopupButtonType.eValidationCancel, statementOfHazard,
                statementOfAvoidanceString, statementOfConsequence, string.Empty);
            // The raw button result array is returned to the caller for ValidateDialogResult.
            return _functionManager.DisplayComplexDialogBoxNoBorder("SafetyWarningDialogId", safetyParamOjb);
        }


        /// <summary>
        /// A true value puts the grid into bulk update and records the lock. A later false, after a
        /// lock, reapplies read-only states to all mutable parameters using the gating-off flag,
        /// then ends the bulk update.
        /// </summary>
        private void LockUiAttributeValueChanged(object sender, IAttribute attribute)
        {
            if (attribute.AsBoolean())
            {
                IsBulkUpdate = true; // Stop ValueChanged in GridPanelBusinessPresenter from interfering and then setting IsBulkUpdate back to false
                _lockUi = attribute.AsBoolean();
            }
            else if (_lockUi && !_lockUiAttribute.AsBoolean())
            {
                // Done before IsBulkUpdate is cleared, so the read-only changes are made while
                // bulk update is still on.
                SetParameterReadOnly(_atlasDevicePm.GetMutableParameterIds(), _atlasDevicePm.IsGatingOffActivated());
                IsBulkUpdate = false;
            }

        }

        /// <summary>
        /// A null attribute is ignored and leaves UploadInProgress unchanged.
        /// </summary>
        private void UploadProgressAttributeValueChanged(object sender, IAttribute attribute)
        {
            if (attribute != null)
            {
                var isInProgress = attribute.AsBoolean();
                UploadInProgress = isInProgress;
                if (isInProgress == false)
                {
                    // Queued messages are sent in insertion order, and the queue is emptied
                    // afterwards.
                    foreach (var pendingCellUpdateInfo in CellUpdateEventInfo)
                    {
                        NotifyCellRefreshEvent(pendingCellUpdateInfo);
                    }
                    CellUpdateEventInfo.Clear();
                }
            }
        }

        /// <summary>
        /// Null entries in the queue are skipped.
        /// </summary>
        private void NotifyCellRefreshEvent(HMIEventMessage cellRefreshEventInfo)
        {
            if (cellRefreshEventInfo != null)
            {

                NotifyHMIEventOccured(new UiEventMessage[] { cellRefreshEventInfo }, false);

            }
        }
    }
    /// <summary>
    /// Ties one grid row to its parameter. It stores the parameter, subscribes to its
    /// AttributeChanged event and mirrors changes into the row's cells through the owning
    /// presenter.
    /// </summary>
    public class ParameterRowInformation
    {
        /// <summary>
        /// Key for equality and for lookups in the presenter's RowInformation.
        /// </summary>
        public string RowId { get; }
        private readonly AtsBasicGridPanelBusinessPresenter _gridPanelBusinessPresenter;
        /// <summary>
        /// Set only when Initialise receives a DeviceParameter. Otherwise it stays null, and
        /// ReleaseEventHandlers then does nothing.
        /// </summary>
        private CommonParameterTemplates.DeviceParameter _parameterRef;

        public ParameterRowInformation(string rowId, AtsBasicGridPanelBusinessPresenter gridPanelBusinessPresenter)
        {
            RowId = rowId;
            _gridPanelBusinessPresenter = gridPanelBusinessPresenter;
        }

        /// <summary>
        /// Only a DeviceParameter input has any effect; any other parameter leaves this object
        /// without a subscription.
        /// </summary>
        public void Initialise(ParametersManager.Valorizations.Parameters.IParameter parameter, List<CellElement> cellElements)
        {
            var deviceParameter = parameter as CommonParameterTemplates.DeviceParameter;


            if (deviceParameter != null)
            {
                foreach (var cellElement in cellElements)
                {
                    // Only the first CurrentValue cell loses its edit subscription;
                    // DisplayValueChanged then sets its values when the parameter changes.
                    if (cellElement.ColId == "CurrentValue")
                    {
                        cellElement.RemoveEditAttributeValueChnageSubscription();
                        break;
                    }
                }
                _parameterRef = deviceParameter;

                // The indexer throws when RowId is not in the map, which stops Initialise before
                // the subscription is made. The null check covers only a stored null.
                RowInfo rowInfo = _gridPanelBusinessPresenter.RowInformation[RowId];
                if (rowInfo != null)
                {
                    foreach (var cellElementInfo in rowInfo.CellElements)
                    {
                        cellElementInfo.HideRow = _parameterRef.Hidden;
                    }
                }

                // Removing the handler first keeps this instance from being subscribed twice if
                // Initialise is called again.
                _parameterRef.AttributeChanged -= DeviceParameterAttributeChanged;
                _parameterRef.AttributeChanged += DeviceParameterAttributeChanged;
            }

        }

        public override bool Equals(object obj)
        {
            var rowInformation = obj as ParameterRowInformation;
            if (rowInformation != null)
            {
                return (rowInformation.RowId.Equals(RowId));
            }

            return false;
        }

        /// <summary>
        /// Stays reference-based, so only Equals matches by RowId. List.Contains in the presenter
        /// uses Equals alone.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Changes are dropped when the row is no longer in RowInformation or when the attribute
        /// name is not one of the handled cases.
        /// </summary>
        private void DeviceParameterAttributeChanged(object sender, ParametersManager.Valorizations.Parameters.AttributeChangedEventArgs e)
        {
            var deviceParameter = sender as CommonParameterTemplates.DeviceParameter;
            if (deviceParameter != null)
            {
                RowInfo rowInformation;
                if ((_gridPanelBusinessPresenter.RowInformation != null) && (_gridPanelBusinessPresenter.RowInformation.TryGetValue(RowId, out rowInformation)))
                {
                    switch (e.AttributeName)
                    {
                        case "DisplayedValue":
                            DisplayValueChanged(deviceParameter, rowInformation);
                            break;
                        case "DisplayedFactoryValue":
                            DisplayedFactoryValueChanged(deviceParameter, rowInformation);
                            break;
                        case "DisplayedMinValue":
                            DisplayedMinValueChanged(deviceParameter, rowInformation);
                            break;
                        case "DisplayedMaxValue":
                            DisplayedMaxValueChanged(deviceParameter, rowInformation);
                            break;
                        case "Hidden":
                            VisibilityChanged(deviceParameter, rowInformation);
                            break;
                    }


                }
            }
            else
            {
                // Senders that are not device parameters are handled only if they are a
                // CustomEthernetParameter, and only for its Value attribute, which refreshes the
                // CurrentValue cell.
                var customEthernetParameter = sender as ParametersManager.Valorizations.Parameters.CustomEthernetParameter;
                if (customEthernetParameter != null)
                {
                    RowInfo rowInformation;
                    if ((_gridPanelBusinessPresenter.RowInformation != null) && (_gridPanelBusinessPresenter.RowInformation.TryGetValue(RowId, out rowInformation)))
                    {
                        switch (e.AttributeName)
                        {
                            case "Value":
                                CellElementInfo cellElementInfo = rowInformation.CellElements.Find(x => x.ColumnId == "CurrentValue");
                                if (cellElementInfo != null)
                                {
                                    var value = customEthernetParameter.GetAttributeValue("Value");
                                    cellElementInfo.DisplayedValue = value;
                                    cellElementInfo.EditModeValue = value;
                                    var cellValueChangedEventArgs = new GUILibraryInterfaces.DataObjects.Common.CellValueChangedEventArgs(RowId, "CurrentValue", value, value, true);
                                    var cellRefreshEventInfo = new HMIEventMessage(_gridPanelBusinessPresenter.PanelId, "VALUE_CHANGED", cellValueChangedEventArgs);
                                    _gridPanelBusinessPresenter.NotifyHMIEventOccured(new UiEventMessage[] { cellRefreshEventInfo }, false);

                                }

                                break;
                        }
                    }


                }

            }
        }

        /// <summary>
        /// Copies the displayed value into both the shown value and the edit value of the
        /// CurrentValue cell and announces it as VALUE_CHANGED. Nothing is sent if the row has no
        /// such cell.
        /// </summary>
        private void DisplayValueChanged(CommonParameterTemplates.DeviceParameter deviceParameter, RowInfo rowInformation)
        {
            var value = deviceParameter.DisplayedValue;
            var cellElementInfo = rowInformation.CellElements.Find(x => x.ColumnId == "CurrentValue");
            if (cellElementInfo != null)
            {
                cellElementInfo.DisplayedValue = value;
                cellElementInfo.EditModeValue = value;
                var cellValueChangedEventArgs = new GUILibraryInterfaces.DataObjects.Common.CellValueChangedEventArgs(RowId, "CurrentValue", value, value, true);
                var cellRefreshEventInfo = new HMIEventMessage(_gridPanelBusinessPresenter.PanelId, "VALUE_CHANGED", cellValueChangedEventArgs);
                _gridPanelBusinessPresenter.NotifyHMIEventOccured(new UiEventMessage[] { cellRefreshEventInfo }, false);

            }
        }
        /// <summary>
        /// Same pattern for the DefaultValue cell, announced as DISPLAYED_FACTORY_VALUE_CHANGED.
        /// </summary>
        private void DisplayedFactoryValueChanged(CommonParameterTemplates.DeviceParameter deviceParameter, RowInfo rowInformation)
        {
            var cellElementInfo = rowInformation.CellElements.Find(x => x.ColumnId == "DefaultValue");
            if (cellElementInfo != null)
            {
                cellElementInfo.DisplayedValue = deviceParameter.DisplayedFactoryValue;
                cellElementInfo.EditModeValue = deviceParameter.DisplayedFactoryValue;
                var cellValueChangedEventArgs = new GUILibraryInterfaces.DataObjects.Common.CellValueChangedEventArgs(RowId, "DefaultValue", deviceParameter.DisplayedFactoryValue, deviceParameter.DisplayedFactoryValue, true);
                var cellRefreshEventInfo = new HMIEventMessage(_gridPanelBusinessPresenter.PanelId, "DISPLAYED_FACTORY_VALUE_CHANGED", cellValueChangedEventArgs);
                _gridPanelBusinessPresenter.NotifyHMIEventOccured(new UiEventMessage[] { cellRefreshEventInfo }, false);
            }
        }
        /// <summary>
        /// Same pattern for the MinValue cell, with its own event name.
        /// </summary>
        private void DisplayedMinValueChanged(CommonParameterTemplates.DeviceParameter deviceParameter, RowInfo rowInformation)
        {
            var cellElementInfo = rowInformation.CellElements.Find(x => x.ColumnId == "MinValue");
            if (cellElementInfo != null)
            {
                cellElementInfo.DisplayedValue = deviceParameter.DisplayedMinValue;
                cellElementInfo.EditModeValue = deviceParameter.DisplayedMinValue;
                var cellValueChangedEventArgs = new GUILibraryInterfaces.DataObjects.Common.CellValueChangedEventArgs(RowId, "MinValue", deviceParameter.DisplayedMinValue, deviceParameter.DisplayedMinValue, true);
                var cellRefreshEventInfo = new HMIEventMessage(_gridPanelBusinessPresenter.PanelId, "DISPLAYED_MIN_VALUE_CHANGED", cellValueChangedEventArgs);
                _gridPanelBusinessPresenter.NotifyHMIEventOccured(new UiEventMessage[] { cellRefreshEventInfo }, false);

            }
        }
        /// <summary>
        /// Same pattern for the MaxValue cell, with its own event name.
        /// </summary>
        private void DisplayedMaxValueChanged(CommonParameterTemplates.DeviceParameter deviceParameter, RowInfo rowInformation)
        {
            var cellElementInfo = rowInformation.CellElements.Find(x => x.ColumnId == "MaxValue");
            if (cellElementInfo != null)
            {
                cellElementInfo.DisplayedValue = deviceParameter.DisplayedMaxValue;
                cellElementInfo.EditModeValue = deviceParameter.DisplayedMaxValue;
                var cellValueChangedEventArgs = new GUILibraryInterfaces.DataObjects.Common.CellValueChangedEventArgs(RowId, "MaxValue", deviceParameter.DisplayedMaxValue, deviceParameter.DisplayedMaxValue, true);
                var cellRefreshEventInfo = new HMIEventMessage(_gridPanelBusinessPresenter.PanelId, "DISPLAYED_MAX_VALUE_CHANGED", cellValueChangedEventArgs);
                _gridPanelBusinessPresenter.NotifyHMIEventOccured(new UiEventMessage[] { cellRefreshEventInfo }, false);

            }
        }
        /// <summary>
        /// Sets HideRow on every cell of the row, then sends the row id and the hidden flag as a
        /// two-element payload, even when rowInformation is null.
        /// </summary>
        private void VisibilityChanged(CommonParameterTemplates.DeviceParameter deviceParameter, RowInfo rowInformation)
        {
            if (rowInformation != null)
            {
                foreach (var cellElementInfo in rowInformation.CellElements)
                {
                    cellElementInfo.HideRow = deviceParameter.Hidden;
                }
            }
            var hiddenArray = new object[] { RowId, deviceParameter.Hidden };
            var visibilityHmiInfo = new HMIEventMessage(_gridPanelBusinessPresenter.PanelId, "Visibility_Changed",
                hiddenArray);
            _gridPanelBusinessPresenter.NotifyHMIEventOccured(new UiEventMessage[] { visibilityHmiInfo }, false);
        }

        /// <summary>
        /// Undoes the Initialise subscription; it is called for duplicate rows, removed rows and on
        /// presenter release.
        /// </summary>
        internal void ReleaseEventHandlers()
        {
            if (_parameterRef != null)
            {
                _parameterRef.AttributeChanged -= DeviceParameterAttributeChanged;
            }
        }
    }
}
