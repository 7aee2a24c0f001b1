/*
 * Tracks one grid row bound to a device parameter. Initialise removes the CurrentValue cell's own
 * edit subscription, copies the parameter's Hidden flag to the row's cells and subscribes to
 * AttributeChanged. Each change is routed to a column and sent as an HMI event through the owning
 * presenter: DisplayedValue, DisplayedFactoryValue, DisplayedMinValue and DisplayedMaxValue update
 * CurrentValue, DefaultValue, MinValue and MaxValue, while Hidden toggles the row's visibility.
 * ReleaseEventHandlers detaches the subscription.
 */
using System.Collections.Generic;
using CommonFmkBusinessLib.ExtPSGridGrouping.Model;
using CommonParameterTemplates;
using GUILibraryInterfaces.DataObjects.Common;
using GUILibraryInterfaces.DataObjects.ExtPSGridGrouplingModel;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary.UISpecificMessages;

namespace AtsOptimumDrivePanelPresenters
{
    public class ParameterRowInformation
    {
        /// <summary>
        /// Supplies RowInformation, PanelId and NotifyHMIEventOccured for every update.
        /// </summary>
        private readonly AtsOptimumGridPanelBusinessPresenter _gridPanelBusinessPresenter;
        public string RowId { get; }
        private DeviceParameter _parameterRef;
        /// <summary>
        /// Attribute read from CustomEthernetParameter senders.
        /// </summary>
        private const string _value = "Value";
        /// <summary>
        /// Column ids of the row cells that updates are written to.
        /// </summary>
        private const string _minValue = "MinValue";
        private const string _maxValue = "MaxValue";
        private const string _currentValue = "CurrentValue";
        private const string _defaultValue = "DefaultValue";

        /// <summary>
        /// DeviceParameter attribute names that are acted on; any other name is ignored.
        /// </summary>
        private const string _displayedValue = "DisplayedValue";
        private const string _displayedFactoryValue = "DisplayedFactoryValue";
        private const string _displayedMinValue = "DisplayedMinValue";
        private const string _displayedMaxValue = "DisplayedMaxValue";
        private const string _hidden = "Hidden";

        /// <summary>
        /// HMI event names, one per kind of column update.
        /// </summary>
        private const string _valueChangedHmiEvent = "VALUE_CHANGED";
        private const string _displayedFactoryValueChangedHmiEvent = "DISPLAYED_FACTORY_VALUE_CHANGED";
        private const string _displayedMinValueChangedHmiEvent = "DISPLAYED_MIN_VALUE_CHANGED";
        private const string _displayedMaxValueChangedHmiEvent = "DISPLAYED_MAX_VALUE_CHANGED";
        private const string _visiblityChangedHmiEvent = "Visibility_Changed";

        public ParameterRowInformation(string rowId, AtsOptimumGridPanelBusinessPresenter gridPanelBusinessPresenter)
        {
            RowId = rowId;
            _gridPanelBusinessPresenter = gridPanelBusinessPresenter;
        }

        /// <summary>
        /// Input that is not a DeviceParameter leaves no parameter reference, so
        /// ReleaseEventHandlers then does nothing.
        /// </summary>
        public void Initialise(IParameter parameter, List<CellElement> cellElements)
        {
            try
            {
                if (parameter is DeviceParameter deviceParameter)
                {
                    foreach (CellElement cellElement in cellElements)
                    {
                        if (cellElement.ColId == _currentValue)
                        {
                            cellElement.RemoveEditAttributeValueChnageSubscription();
                            break;
                        }
                    }

                    _parameterRef = deviceParameter;
                    // The indexer throws when RowId is missing; the exception is swallowed and the
                    // handler is not attached.
                    RowInfo rowInformation = _gridPanelBusinessPresenter.RowInformation[RowId];
                    if (rowInformation != null)
                    {
                        foreach (CellElementInfo info in rowInformation.CellElements)
                        {
                            info.HideRow = _parameterRef.Hidden;
                        }
                    }
                    // Removing before adding keeps this instance's handler attached once even if
                    // Initialise is called again.
                    _parameterRef.AttributeChanged -= DeviceParameterAttributeChanged;
                    _parameterRef.AttributeChanged += DeviceParameterAttributeChanged;
                }
            }
            catch (System.Exception)
            {
                // ignored
            }
        }

        public override bool Equals(object obj)
        {
            return (obj is ParameterRowInformation info && info.RowId.Equals(RowId));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Uses TryGetValue, so changes for a row no longer in RowInformation are ignored; for
        /// ethernet parameters only Value is handled and goes to the CurrentValue column.
        /// </summary>
        private void DeviceParameterAttributeChanged(object sender, AttributeChangedEventArgs e)
        {
            if (_gridPanelBusinessPresenter.RowInformation != null && _gridPanelBusinessPresenter.RowInformation.TryGetValue(RowId, out RowInfo rowInformation))
            {
                if (sender is DeviceParameter deviceParameter)
                {
                    DeviceParameterValueChanged(rowInformation, deviceParameter, e.AttributeName);
                }
                else if (sender is CustomEthernetParameter ethernetParameter)
                {
                    if (e.AttributeName == _value)
                    {
                        string strvalue = ethernetParameter?.GetAttributeValue(_value);
                        ParameterValueChanged(rowInformation, _currentValue, strvalue, _valueChangedHmiEvent);
                    }
                }
            }
        }

        private void DeviceParameterValueChanged(RowInfo rowInformation, DeviceParameter deviceParameter, string attributeName)
        {
            if (rowInformation != null && deviceParameter != null && !string.IsNullOrEmpty(attributeName) && rowInformation != null)
            {
                switch (attributeName)
                {
                    case _displayedValue:
                        ParameterValueChanged(rowInformation, _currentValue, deviceParameter.DisplayedValue, _valueChangedHmiEvent);
                        break;
                    case _displayedFactoryValue:
                        ParameterValueChanged(rowInformation, _defaultValue, deviceParameter.DisplayedFactoryValue, _displayedFactoryValueChangedHmiEvent);
                        break;
                    case _displayedMinValue:
                        ParameterValueChanged(rowInformation, _minValue, deviceParameter.DisplayedMinValue, _displayedMinValueChangedHmiEvent);
                        break;
                    case _displayedMaxValue:
                        ParameterValueChanged(rowInformation, _maxValue, deviceParameter.DisplayedMaxValue, _displayedMaxValueChangedHmiEvent);
                        break;
                    case _hidden:
                        VisibilityChanged(rowInformation, deviceParameter.Hidden);
                        break;
                }
            }
        }

        /// <summary>
        /// Sets both the displayed and edit-mode values of the matching cell before notifying; a
        /// null or empty value, or a row with no such column, sends nothing.
        /// </summary>
        private void ParameterValueChanged(RowInfo rowInformation, string columnId, string displayValue, string hmiEvent)
        {
            if (rowInformation != null && !string.IsNullOrEmpty(columnId) && !string.IsNullOrEmpty(displayValue) && !string.IsNullOrEmpty(hmiEvent) && _gridPanelBusinessPresenter != null)
            {
                CellElementInfo cellElement = rowInformation.CellElements.Find(x => x.ColumnId == columnId);
                if (cellElement != null)
                {
                    cellElement.DisplayedValue = displayValue;
                    cellElement.EditModeValue = displayValue;
                    CellValueChangedEventArgs changedEventArgs = new CellValueChangedEventArgs(RowId, columnId, displayValue, displayValue, true);
                    HMIEventMessage tempEvent = new HMIEventMessage(_gridPanelBusinessPresenter.PanelId, hmiEvent, changedEventArgs);
                    _gridPanelBusinessPresenter.NotifyHMIEventOccured(new[] { tempEvent }, false);
                }
            }
        }

        /// <summary>
        /// Marks every cell of the row, then sends the row id and the hidden flag as event
        /// arguments.
        /// </summary>
        private void VisibilityChanged(RowInfo rowInformation, bool hidden)
        {
            if (rowInformation != null)
            {
                foreach (CellElementInfo e in rowInformation.CellElements)
                {
                    e.HideRow = hidden;
                }

                object[] eventArgs = { RowId, hidden };
                HMIEventMessage tempEvent = new HMIEventMessage(_gridPanelBusinessPresenter.PanelId, _visiblityChangedHmiEvent, eventArgs);
                _gridPanelBusinessPresenter.NotifyHMIEventOccured(new[] { tempEvent }, false);
            }
        }

        /// <summary>
        /// Calling it again has no further effect, since removing a handler that is not attached
        /// does nothing.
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
