/*
 * Binds one grid row, keyed by RowId, to a device parameter. Changes to the parameter's displayed
 * value, factory value, minimum, maximum or hidden state update the matching cells in the grid
 * presenter's RowInformation and are announced to the grid as HMI event messages. Initialise
 * clears the CurrentValue cell's own edit subscription, sets the row's initial visibility and
 * attaches the change handler; ReleaseEventHandlers detaches it. The same handler also accepts
 * CustomEthernetParameter senders and reflects their "Value" changes in the CurrentValue cell. Two
 * instances are equal when their RowIds match.
 */
using CommonFmkBusinessLib.ExtPSGridGrouping.Model;
using GUILibraryInterfaces.DataObjects.Common;
using GUILibraryInterfaces.DataObjects.ExtPSGridGrouplingModel;
using GUILibraryInterfaces.UIPresenter;
using ParametersManager.Valorizations.Parameters;
using System.Collections.Generic;
using UIMessagesLibrary.UISpecificMessages;
namespace Ats48PlusDrivePanelPresenters
{
    public class ParameterRowInformation
    {
        /// <summary>
        /// Owns the RowInformation map and the PanelId that every cell update and notification goes
        /// through.
        /// </summary>
        private readonly Ats48PlusGridPanelBusinessPresenter _gridPanelBusinessPresenter;  
        /// <summary>
        /// Set only when Initialise receives a DeviceParameter. It stays null otherwise, and
        /// ReleaseEventHandlers then does nothing.
        /// </summary>
        private CommonParameterTemplates.DeviceParameter _parameterRef;
        /// <summary>
        /// Gets the unique row identifier.
        /// </summary>
        public string RowId { get; }

        public ParameterRowInformation(string rowId, Ats48PlusGridPanelBusinessPresenter gridPanelBusinessPresenter)
        {
            RowId = rowId;
            _gridPanelBusinessPresenter = gridPanelBusinessPresenter;
        }
        
        /// <summary>
        /// Any parameter that is not a DeviceParameter is ignored completely. The loop removes the
        /// edit subscription only from the first cell whose ColId is "CurrentValue" and then stops.
        /// </summary>
        public void Initialise(IParameter parameter, List<CellElement> cellElements)
        {
            if(parameter is CommonParameterTemplates.DeviceParameter deviceParameter)
            {
                foreach(var column in cellElements)
                {
                    if( column.ColId == "CurrentValue")
                    {
                        column.RemoveEditAttributeValueChnageSubscription();
                        break;
                    }
                }
                _parameterRef = deviceParameter;
                RowInfo rowInformation = _gridPanelBusinessPresenter.RowInformation[RowId] as RowInfo;
                // Guards against a stored entry that is not a RowInfo, since the as cast then
                // yields null; in that case the initial visibility is not applied.
                if (null != rowInformation)
                {
                    foreach (var cell in rowInformation.CellElements)
                    {
                        cell.HideRow = _parameterRef.Hidden;
                    }
                }
                // suppress subscription prior to subscribing value change events 
                _parameterRef.AttributeChanged -= DeviceParameterAttributeChanged;                 
                // Because the handler is removed just before it is added, calling Initialise again
                // with the same parameter still leaves one handler, so each change is announced
                // once.
                _parameterRef.AttributeChanged += DeviceParameterAttributeChanged;
            }
        }

        public override bool Equals(object obj)
        {
            // Only RowId is compared; the presenter and the bound parameter play no part in
            // equality.
            var result = obj is ParameterRowInformation parameterrowinformation && parameterrowinformation.RowId.Equals(RowId);
            return result;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        // Converts IParameter property which has been changed to relevant
        // ExtGrid cell column and sends notifications to the table.
        private void DeviceParameterAttributeChanged(object sender, AttributeChangedEventArgs e)
        {
            if(sender is CommonParameterTemplates.DeviceParameter param)
            {
                // Changes are applied only to rows still present in RowInformation. Attribute
                // names that are not in the switch are ignored.
                if(_gridPanelBusinessPresenter.RowInformation != null && _gridPanelBusinessPresenter.RowInformation.TryGetValue(RowId, out RowInfo row))
                {
                    switch (e.AttributeName)
                    {
                        case "DisplayedValue":
                            DisplayValueChanged(param, row);
                            break;
                        case "DisplayedFactoryValue":
                            DisplayedFactoryValueChanged(param, row);
                            break;
                        case "DisplayedMinValue":
                            DisplayedMinValueChanged(param, row);
                            break;
                        case "DisplayedMaxValue":
                            DisplayedMaxValueChanged(param, row);
                            break;
                        case "Hidden":
                            VisibilityChanged(param, row);
                            break;
                    }
                }
            }
            else if(sender is CustomEthernetParameter ethernetParam)
            {
                if (_gridPanelBusinessPresenter.RowInformation != null && _gridPanelBusinessPresenter.RowInformation.TryGetValue(RowId, out RowInfo row))
                {
                    // For an Ethernet parameter only "Value" changes count. The string is read
                    // back through GetAttributeValue and handled like DisplayValueChanged: it is
                    // written to the CurrentValue cell and a VALUE_CHANGED event is sent.
                    if (e.AttributeName == "Value")
                    {
                        CellElementInfo cellInfo = row.CellElements.Find(x => x.ColumnId == "CurrentValue");
                        if(cellInfo != null)
                        { 
                            string val = ethernetParam.GetAttributeValue("Value");
                            cellInfo.DisplayedValue = val;
                            cellInfo.EditModeValue = val;
                            CellValueChangedEventArgs eventArgs = new CellValueChangedEventArgs(RowId, "CurrentValue", val, val, true);
                            var msg = new HMIEventMessage(_gridPanelBusinessPresenter.PanelId, "VALUE_CHANGED", eventArgs);
                            _gridPanelBusinessPresenter.NotifyHMIEventOccured(new KernelInterfaces.Techno.UiEventMessage[] { msg }, false);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Releases subscribed events of this instance.
        /// </summary>
        internal void ReleaseEventHandlers()
        {
            // Removing a handler that is not attached has no effect in C#, so a second call
            // changes nothing.
            if(null != _parameterRef)
            {
                _parameterRef.AttributeChanged -= DeviceParameterAttributeChanged;
            }
        }

        private void DisplayValueChanged(CommonParameterTemplates.DeviceParameter deviceParameter, RowInfo rowInformation)
        {
            // The value is read once, so the cell and the event carry the same string even if the
            // parameter changes again meanwhile.
            string displayedValue = deviceParameter.DisplayedValue;
            //Find cell element and update its value then notify the framework(Global grid will take care of refreshing cell value.)
            var cellInfo = rowInformation.CellElements.Find(x => x.ColumnId == "CurrentValue");
            if (null != cellInfo)
            {
                // Display and edit values are set to the same string, so editing starts from the
                // value currently shown.
                cellInfo.DisplayedValue = displayedValue;
                cellInfo.EditModeValue = displayedValue;
                CellValueChangedEventArgs eventArgs = new CellValueChangedEventArgs(RowId, "CurrentValue", displayedValue, displayedValue, true);
                var msg = new HMIEventMessage(_gridPanelBusinessPresenter.PanelId, "VALUE_CHANGED", eventArgs);
                _gridPanelBusinessPresenter.NotifyHMIEventOccured(new KernelInterfaces.Techno.UiEventMessage[] { msg }, false);
            }

        }

        /// <summary>
        /// Follows the DisplayValueChanged pattern, but targets the DefaultValue column and uses
        /// its own event name, so the grid can tell which column changed. A row without that column
        /// is neither updated nor announced.
        /// </summary>
        private void DisplayedFactoryValueChanged(CommonParameterTemplates.DeviceParameter deviceParameter, RowInfo rowInformation)
        {
            var cellInfo = rowInformation.CellElements.Find(x => x.ColumnId == "DefaultValue");
            if (null != cellInfo)
            {
                cellInfo.DisplayedValue = deviceParameter.DisplayedFactoryValue;
                cellInfo.EditModeValue = deviceParameter.DisplayedFactoryValue;
                CellValueChangedEventArgs eventArgs = new CellValueChangedEventArgs(RowId, "DefaultValue", deviceParameter.DisplayedFactoryValue, deviceParameter.DisplayedFactoryValue, true);
                var msg = new HMIEventMessage(_gridPanelBusinessPresenter.PanelId, "DISPLAYED_FACTORY_VALUE_CHANGED", eventArgs);
                _gridPanelBusinessPresenter.NotifyHMIEventOccured(new KernelInterfaces.Techno.UiEventMessage[] { msg }, false);
            }
        }

        /// <summary>
        /// Same pattern for the MinValue column, with the DISPLAYED_MIN_VALUE_CHANGED event.
        /// </summary>
        private void DisplayedMinValueChanged(CommonParameterTemplates.DeviceParameter deviceParameter, RowInfo rowInformation)
        {
            var cellInfo = rowInformation.CellElements.Find(x => x.ColumnId == "MinValue");
            if (null != cellInfo)
            {
                cellInfo.DisplayedValue = deviceParameter.DisplayedMinValue;
                cellInfo.EditModeValue = deviceParameter.DisplayedMinValue;
                CellValueChangedEventArgs eventArgs = new CellValueChangedEventArgs(RowId, "MinValue", deviceParameter.DisplayedMinValue, deviceParameter.DisplayedMinValue, true);
                var msg = new HMIEventMessage(_gridPanelBusinessPresenter.PanelId, "DISPLAYED_MIN_VALUE_CHANGED", eventArgs);
                _gridPanelBusinessPresenter.NotifyHMIEventOccured(new KernelInterfaces.Techno.UiEventMessage[] { msg }, false);
            }
        }

        /// <summary>
        /// Same pattern for the MaxValue column, with the DISPLAYED_MAX_VALUE_CHANGED event.
        /// </summary>
        private void DisplayedMaxValueChanged(CommonParameterTemplates.DeviceParameter deviceParameter, RowInfo rowInformation)
        {
            var cellInfo = rowInformation.CellElements.Find(x => x.ColumnId == "MaxValue");
            if (null != cellInfo)
            {
                cellInfo.DisplayedValue = deviceParameter.DisplayedMaxValue;
                cellInfo.EditModeValue = deviceParameter.DisplayedMaxValue;
                CellValueChangedEventArgs eventArgs = new CellValueChangedEventArgs(RowId, "MaxValue", deviceParameter.DisplayedMaxValue, deviceParameter.DisplayedMaxValue, true);
                var msg = new HMIEventMessage(_gridPanelBusinessPresenter.PanelId, "DISPLAYED_MAX_VALUE_CHANGED", eventArgs);
                _gridPanelBusinessPresenter.NotifyHMIEventOccured(new KernelInterfaces.Techno.UiEventMessage[] { msg }, false);
            }
        }

        /// <summary>
        /// Applies the hidden state to every cell of the row, as Initialise does. Unlike the value
        /// handlers, it sends its event even when the row is null. The event carries an object
        /// array of RowId and the hidden flag, for example [RowId, true], instead of cell change
        /// arguments.
        /// </summary>
        private void VisibilityChanged(CommonParameterTemplates.DeviceParameter deviceParameter, RowInfo rowInformation)
        {
            if(null != rowInformation)
            {
                foreach (var cell in rowInformation.CellElements)
                {
                    cell.HideRow = deviceParameter.Hidden;
                }
            }
            object[] evntArgs = { RowId, deviceParameter.Hidden };
            var msg = new HMIEventMessage(_gridPanelBusinessPresenter.PanelId, "Visibility_Changed", evntArgs);
            _gridPanelBusinessPresenter.NotifyHMIEventOccured(new KernelInterfaces.Techno.UiEventMessage[] { msg }, false);
        }
    }
}
