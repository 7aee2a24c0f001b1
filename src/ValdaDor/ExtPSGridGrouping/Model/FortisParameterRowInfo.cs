/*
 * Keeps one grid row's cells in step with the device parameter bound to that row, found by RowId.
 * Initialise subscribes a handler to the parameter's AttributeChanged event and applies the hidden
 * state at once if the parameter is already hidden. Each handler looks the row up in the
 * presenter's RowInformation dictionary, writes the new value into the matching cell and builds an
 * HMI event. While the presenter reports an upload in progress the event is queued in its
 * cellUpdateEventInfo list; otherwise it is sent at once. ReleaseEventHandlers removes the
 * subscriptions, and the presenter calls it when the row is removed or the presenter is released.
 */
using System.Collections.Generic;
using System;
using CommonFmkBusinessLib.ExtPSGridGrouping.Model;
using CommonParameterTemplates;
using ValdaDor.HierarchicalGrid;
using GUILibraryInterfaces.DataObjects.Common;
using GUILibraryInterfaces.DataObjects.ExtPSGridGrouplingModel;
using KernelInterfaces.Techno;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary.UISpecificMessages;
using System.Collections.Concurrent;

namespace ValdaDor.ExtPSGridGrouping.Model
{
    /// <summary>
    /// Equality depends on RowId alone, so the presenter's Contains check treats any two instances
    /// for the same row as the same entry, whatever parameter each is bound to.
    /// </summary>
    public class FortisParameterRowInfo
    {
        #region Fields

        /// <summary>
        /// Back-reference that supplies RowInformation, PanelId, the UploadInProgress flag and the
        /// queue, and through which every notification is sent.
        /// </summary>
        private FortisGridPanelBusinessPresenter gridPanelBusinessPresenter;
        /// <summary>
        /// Kept after Initialise so that ReleaseEventHandlers can unsubscribe from the same
        /// instance it subscribed to.
        /// </summary>
        private DeviceParameter parameterRef = null;
        /// <summary>
        /// Same role as parameterRef, for the BaseDeviceParameter subscription.
        /// </summary>
        private BaseDeviceParameter parameterBaseRef = null;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Key used to look this row up in the presenter's RowInformation. It is also compared with
        /// RowInfo.ParameterPath when the presenter removes a row, so the two must hold the same
        /// string for removal to find this object.
        /// </summary>
        public string RowId
        {
            get; private set;
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Only stores its arguments and subscribes nothing, which lets the presenter build a
        /// throwaway instance just to test whether the row is already in its list.
        /// </summary>
        public FortisParameterRowInfo(string rowId, FortisGridPanelBusinessPresenter gridPanelBusinessPresenter)
        {
            RowId = rowId;
            this.gridPanelBusinessPresenter = gridPanelBusinessPresenter;
        }
        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// The DeviceParameter and BaseDeviceParameter checks are separate ifs rather than an else
        /// chain, so a parameter that passes both checks gets both handlers. Any other IParameter
        /// gets no subscription.
        /// </summary>
        public void Initialise(IParameter parameter, List<CellElement> cellElements)
        {
            // Ensure that any AttributeChanged event handler is removed
            if (parameter is DeviceParameter)
            {
                // Clears the edit-value subscription of the first cell whose column is
                // CurrentValue and then stops. Cells in other columns are left as they are.
                foreach (CellElement cellElement in cellElements)
                {
                    if (cellElement.ColId == "CurrentValue")
                    {
                        cellElement.RemoveEditAttributeValueChnageSubscription();
                        break;
                    }
                }
                if (parameter is DeviceParameter)
                {
                    // remove the event
                    parameterRef = (DeviceParameter)parameter;
                    // Removing the handler before adding it keeps a single subscription if
                    // Initialise runs again on the same parameter. Removing a handler that was
                    // never attached has no effect in C#.
                    parameterRef.AttributeChanged -= DeviceParameterAttributeChanged;
                    // add the event
                    parameterRef.AttributeChanged += DeviceParameterAttributeChanged;
                    if (parameterRef != null)
                    {
                        // The handler reacts only to changes of Hidden, so a parameter that is
                        // already hidden at this point has its hidden state applied here directly.
                        if (parameterRef?.Hidden ?? false)
                        {
                            var rowInfoS = this.gridPanelBusinessPresenter;
                            if (rowInfoS != null)
                            {
                                IDictionary<string, RowInfo> rowInformations = rowInfoS.RowInformation;
                                RowInfo rowInfoId;
                                // If RowId has no entry yet, or the entry is null, the hidden
                                // state is not applied during initialisation.
                                if (rowInformations != null && rowInformations.TryGetValue(RowId, out rowInfoId) && rowInfoId != null)
                                {
                                    VisibilityChanged(parameterRef, rowInfoId);
                                }
                            }
                        }
                    }
                }
            }
            // Uses the same unsubscribe-then-subscribe order as above, with the handler that
            // reacts only to DisplayedConf0Value.
            if (parameter is BaseDeviceParameter)
            {
                parameterBaseRef = (BaseDeviceParameter)parameter;
                parameterBaseRef.AttributeChanged -= BaseDeviceParameterAttributeChanged;
                parameterBaseRef.AttributeChanged += BaseDeviceParameterAttributeChanged;
            }
        }

        /// <summary>
        /// Returns false for null or for any other type. Two row infos are equal when their RowId
        /// strings match exactly.
        /// </summary>
        public override bool Equals(object obj)
        {
            FortisParameterRowInfo toCompareWith = obj as FortisParameterRowInfo;
            return toCompareWith != null && toCompareWith.RowId.Equals(RowId);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Called when the Base DeviceParameter Attribute Changes
        /// </summary>
        /// <param name="sender">BaseDeviceParameter</param>      
        /// <param name="e">AttributeChangedEventArgs</param>
        private void BaseDeviceParameterAttributeChanged(object sender, AttributeChangedEventArgs e)
        {
            // Handles only DisplayedConf0Value and writes it into the PresetValue column. Events
            // from a sender of another type, for a row not in RowInformation, or for any other
            // attribute are ignored.
            BaseDeviceParameter deviceParameter = sender as BaseDeviceParameter;
            if (deviceParameter != null && gridPanelBusinessPresenter.RowInformation.TryGetValue(RowId, out RowInfo rowInformation)
                               && e.AttributeName == "DisplayedConf0Value")
            {
                CellElementInfo cellElementInfo;
                string newValue = deviceParameter.DisplayedConf0Value;
                // Find returns the first cell with that column id, or null if the row has no
                // PresetValue cell. In the null case nothing is updated.
                cellElementInfo = rowInformation.CellElements.Find(x => x.ColumnId == "PresetValue");
                if (cellElementInfo != null)
                {
                    // The update is skipped only when both values already equal the new one. For
                    // example, DisplayedValue "5", EditModeValue "5" and new value "5" sends
                    // nothing. With EditModeValue "4", both values become "5" and an event is
                    // sent. A null DisplayedValue always counts as changed.
                    if (!(cellElementInfo.DisplayedValue != null && cellElementInfo.DisplayedValue.Equals(newValue)
                          && cellElementInfo.EditModeValue.Equals(newValue)))
                    {
                        cellElementInfo.DisplayedValue = newValue;
                        cellElementInfo.EditModeValue = newValue;
                        // The same value is passed twice, as the cell's displayed and edit values
                        // are both set to it above.
                        CellValueChangedEventArgs e2 = new CellValueChangedEventArgs(RowId, "PresetValue", newValue, newValue, true);
                        var cellRefreshEventInfo = new HMIEventMessage(@gridPanelBusinessPresenter.PanelId, "VALUE_CHANGED", e2);

                        // During an upload the message is queued instead of sent. The presenter
                        // sends the queue in insertion order once UploadInProgress becomes false,
                        // so the UI sees the latest value for each cell after the upload.
                        if (gridPanelBusinessPresenter.UploadInProgress)
                        {
                            gridPanelBusinessPresenter.cellUpdateEventInfo.Add(cellRefreshEventInfo);
                        }
                        else
                        {
                            // Sent as a one-element array.
                            gridPanelBusinessPresenter.NotifyHMIEventOccured(new UiEventMessage[] { cellRefreshEventInfo }, false);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Called when the Device Parameter Attribute Changes
        /// </summary>
        /// <param name="sender">DeviceParameter</param>      
        /// <param name="e">AttributeChangedEventArgs</param>

        private void DeviceParameterAttributeChanged(object sender, AttributeChangedEventArgs e)
        {
            // Dispatches on the attribute name and maps each one to a column. DisplayedValue goes
            // to CurrentValue, DisplayedConf0Value to PresetValue, DisplayedFactoryValue to
            // DefaultValue, DisplayedMinValue to MinValue and DisplayedMaxValue to MaxValue.
            // Hidden changes the row's visibility. Any other name is ignored.
            DeviceParameter deviceParameter = sender as DeviceParameter;
            if (deviceParameter != null && this.gridPanelBusinessPresenter.RowInformation.TryGetValue(RowId, out RowInfo rowInformation))
            {
                CellElementInfo cellElementInfo;
                if (e.AttributeName == "DisplayedValue")
                {
                    // The property is read once, so the comparison, the cell update and the event
                    // all use the same value.
                    string newValue = deviceParameter.DisplayedValue;
                    cellElementInfo = rowInformation.CellElements.Find(x => x.ColumnId == "CurrentValue");
                    if (cellElementInfo != null)
                    {
                        if (!(cellElementInfo.DisplayedValue != null && cellElementInfo.DisplayedValue.Equals(newValue)
                              && cellElementInfo.EditModeValue.Equals(newValue)))
                        {
                            cellElementInfo.DisplayedValue = newValue;
                            cellElementInfo.EditModeValue = newValue;
                            CellValueChangedEventArgs e2 = new CellValueChangedEventArgs(RowId, "CurrentValue", newValue, newValue, true);
                            // The CurrentValue and PresetValue branches both send the generic
                            // VALUE_CHANGED id. The default, min and max branches each send their
                            // own id.
                            var cellRefreshEventInfo = new HMIEventMessage(@gridPanelBusinessPresenter.PanelId, "VALUE_CHANGED", e2);

                            if (gridPanelBusinessPresenter.UploadInProgress)
                            {
                                gridPanelBusinessPresenter.cellUpdateEventInfo.Add(cellRefreshEventInfo);
                            }
                            else
                            {
                                gridPanelBusinessPresenter.NotifyHMIEventOccured(new UiEventMessage[] { cellRefreshEventInfo }, false);
                            }
                        }
                    }
                }
                else if (e.AttributeName == "DisplayedConf0Value")
                {
                    // Same logic as the CurrentValue branch and as the base-parameter handler, for
                    // the PresetValue column.
                    string newValue = deviceParameter.DisplayedConf0Value;
                    cellElementInfo = rowInformation.CellElements.Find(x => x.ColumnId == "PresetValue");
                    if (cellElementInfo != null)
                    {
                        if (!(cellElementInfo.DisplayedValue != null && cellElementInfo.DisplayedValue.Equals(newValue)
                              && cellElementInfo.EditModeValue.Equals(newValue)))
                        {
                            cellElementInfo.DisplayedValue = newValue;
                            cellElementInfo.EditModeValue = newValue;
                            CellValueChangedEventArgs e2 = new CellValueChangedEventArgs(RowId, "PresetValue", newValue, newValue, true);
                            var cellRefreshEventInfo = new HMIEventMessage(@gridPanelBusinessPresenter.PanelId, "VALUE_CHANGED", e2);

                            if (gridPanelBusinessPresenter.UploadInProgress)
                            {
                                gridPanelBusinessPresenter.cellUpdateEventInfo.Add(cellRefreshEventInfo);
                            }
                            else
                            {
                                gridPanelBusinessPresenter.NotifyHMIEventOccured(new UiEventMessage[] { cellRefreshEventInfo }, false);
                            }
                        }
                    }
                }
                else if (e.AttributeName == "DisplayedFactoryValue")
                {
                    cellElementInfo = rowInformation.CellElements.Find(x => x.ColumnId == "DefaultValue");
                    if (cellElementInfo != null)
                    {
                        // Here the property is read again on each use instead of being cached in a
                        // local variable.
                        if (!(cellElementInfo.DisplayedValue != null && cellElementInfo.DisplayedValue.Equals(deviceParameter.DisplayedFactoryValue)
                              && cellElementInfo.EditModeValue.Equals(deviceParameter.DisplayedFactoryValue)))
                        {
                            cellElementInfo.DisplayedValue = deviceParameter.DisplayedFactoryValue;
                            cellElementInfo.EditModeValue = deviceParameter.DisplayedFactoryValue;
                            CellValueChangedEventArgs e2 = new CellValueChangedEventArgs(RowId, "DefaultValue", deviceParameter.DisplayedFactoryValue,
                                                                                        deviceParameter.DisplayedFactoryValue, true);
                            // Uses an attribute-specific message id rather than VALUE_CHANGED.
                            var cellRefreshEventInfo = new HMIEventMessage(@gridPanelBusinessPresenter.PanelId, "DISPLAYED_FACTORY_VALUE_CHANGED", e2);

                            if (gridPanelBusinessPresenter.UploadInProgress)
                            {
                                gridPanelBusinessPresenter.cellUpdateEventInfo.Add(cellRefreshEventInfo);
                            }
                            else
                            {
                                gridPanelBusinessPresenter.NotifyHMIEventOccured(new UiEventMessage[] { cellRefreshEventInfo }, false);
                            }
                        }
                    }
                }
                else if (e.AttributeName == "DisplayedMinValue")
                {
                    cellElementInfo = rowInformation.CellElements.Find(x => x.ColumnId == "MinValue");
                    if (cellElementInfo != null)
                    {
                        if (!(cellElementInfo.DisplayedValue != null && cellElementInfo.DisplayedValue.Equals(deviceParameter.DisplayedMinValue)
                              && cellElementInfo.EditModeValue.Equals(deviceParameter.DisplayedMinValue)))
                        {
                            cellElementInfo.DisplayedValue = deviceParameter.DisplayedMinValue;
                            cellElementInfo.EditModeValue = deviceParameter.DisplayedMinValue;
                            CellValueChangedEventArgs e2 = new CellValueChangedEventArgs(RowId, "MinValue", deviceParameter.DisplayedMinValue,
                                                                                        deviceParameter.DisplayedMinValue, true);
                            // Same pattern as the default-value branch, for the MinValue column.
                            var cellRefreshEventInfo = new HMIEventMessage(@gridPanelBusinessPresenter.PanelId, "DISPLAYED_MIN_VALUE_CHANGED", e2);

                            if (gridPanelBusinessPresenter.UploadInProgress)
                            {
                                gridPanelBusinessPresenter.cellUpdateEventInfo.Add(cellRefreshEventInfo);
                            }
                            else
                            {
                                gridPanelBusinessPresenter.NotifyHMIEventOccured(new UiEventMessage[] { cellRefreshEventInfo }, false);
                            }
                        }
                    }
                }
                else if (e.AttributeName == "DisplayedMaxValue")
                {
                    cellElementInfo = rowInformation.CellElements.Find(x => x.ColumnId == "MaxValue");
                    if (cellElementInfo != null)
                    {
                        if (!(cellElementInfo.DisplayedValue != null && cellElementInfo.DisplayedValue.Equals(deviceParameter.DisplayedMaxValue)
                              && cellElementInfo.EditModeValue.Equals(deviceParameter.DisplayedMaxValue)))
                        {
                            cellElementInfo.DisplayedValue = deviceParameter.DisplayedMaxValue;
                            cellElementInfo.EditModeValue = deviceParameter.DisplayedMaxValue;
                            CellValueChangedEventArgs e2 = new CellValueChangedEventArgs(RowId, "MaxValue", deviceParameter.DisplayedMaxValue,
                                                                                        deviceParameter.DisplayedMaxValue, true);
                            // Same pattern as the default-value branch, for the MaxValue column.
                            var cellRefreshEventInfo = new HMIEventMessage(@gridPanelBusinessPresenter.PanelId, "DISPLAYED_MAX_VALUE_CHANGED", e2);

                            if (gridPanelBusinessPresenter.UploadInProgress)
                            {
                                gridPanelBusinessPresenter.cellUpdateEventInfo.Add(cellRefreshEventInfo);
                            }
                            else
                            {
                                gridPanelBusinessPresenter.NotifyHMIEventOccured(new UiEventMessage[] { cellRefreshEventInfo }, false);
                            }
                        }
                    }
                }
                else if (e.AttributeName == "Hidden")
                {
                    // Visibility updates go through VisibilityChanged, which sends its message at
                    // once, even during an upload.
                    VisibilityChanged(deviceParameter, rowInformation);
                }
            }
        }
        /// <summary>
        /// Copies the parameter's Hidden flag into HideRow on every cell of the row, then sends a
        /// Visibility_Changed message carrying RowId and the flag. Any exception inside is caught
        /// and discarded, so it does not reach the code that raised the event or called Initialise.
        /// </summary>
        private void VisibilityChanged(DeviceParameter deviceParameter, RowInfo rowInformation)
        {
            try
            {
                // With a null row the cells are skipped, but the message is still sent.
                if (rowInformation != null)
                {
                    foreach (CellElementInfo elementInfo in rowInformation.CellElements)
                    {
                        elementInfo.HideRow = deviceParameter.Hidden;
                    }
                }
                // The message arguments are, in order, the row id and the new hidden flag.
                object[] args = { RowId, deviceParameter.Hidden };
                HMIEventMessage eMsg = new HMIEventMessage(this.gridPanelBusinessPresenter.PanelId, "Visibility_Changed", args);
                this.gridPanelBusinessPresenter.NotifyHMIEventOccured(new UiEventMessage[] { eMsg }, false);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The references are not cleared, so calling this twice only repeats removals that have no
        /// effect.
        /// </summary>
        internal void ReleaseEventHandlers()
        {
            if (parameterRef != null)
            {
                parameterRef.AttributeChanged -= DeviceParameterAttributeChanged;
            }
            if (parameterBaseRef != null)
            {
                parameterBaseRef.AttributeChanged -= BaseDeviceParameterAttributeChanged;
            }
        }
        #endregion Private Methods
    }
}
