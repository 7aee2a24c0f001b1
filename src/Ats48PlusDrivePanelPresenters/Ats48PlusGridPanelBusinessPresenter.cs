/*
 * Parameter grid presenter that hooks two device attributes when it initializes. The UI lock flag
 * turns bulk update mode on, and once cleared it recomputes read-only parameters. The
 * upload-in-progress flag replays the queued cell refresh events when it falls to false. Each
 * row's extended cell settings are wrapped in a ParameterRowInformation, which is kept in a list
 * until its row is removed or the presenter is released; at that point its event handlers are
 * released. Before an edit, GetSafetyDialogResult may show a hazard dialog, and it remembers the
 * last code and whether it was confirmed.
 */
using System.Collections.Generic;
using ArchitectureLayer;
using Ats48PlusParameterManager;
using CommonFmkBusinessLib.ExtPSGridGrouping;
using CommonFmkBusinessLib.ExtPSGridGrouping.Model;
using CommonFmkBusinessLib.HierarchicalGrid;
using RENLAVO.FM.Architecture;
using GUIDeviceLibrary.SafetyPopup;
using GUILibraryInterfaces.DataObjects.ExtPSGridGrouplingModel;
using KernelInterfaces;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary.UISpecificMessages;

namespace Ats48PlusDrivePanelPresenters
{
    /// <summary>
    /// Parameter grid that asks for safety confirmation before risky edits and holds back cell
    /// refreshes while an upload runs.
    /// </summary>
    public class Ats48PlusGridPanelBusinessPresenter : GridPanelBusinessPresenter
    {
        #region Fields

        /// <summary>
        /// Rows registered by ApplyExtededCellSettingsForTheRow; each entry holds event handlers
        /// that are released before it leaves the list.
        /// </summary>
        private readonly List<ParameterRowInformation> _parameterRowsInfoList = new List<ParameterRowInformation>();
        /// <summary>
        /// Cell refresh events stored during an upload; they are replayed and cleared once
        /// UploadInProgress turns false.
        /// </summary>
        public List<HMIEventMessage> CellUpdateEventInfo = new List<HMIEventMessage>();

        private readonly SafetyMessages _mSafetyMsgs = new SafetyMessages();
        
        /// <summary>
        /// The attributes are kept so ReleasePresenter can detach the same handlers that
        /// InitializePresenter attached.
        /// </summary>
        private IAttribute _lockUiAttribute;
        private IAttribute _uploadInProgressAttribute;

        private FunctionsManagerBrick _functionManager;
        private AtlasParameterManagerBrick _atlasDevicePm;

        /// <summary>
        /// Set when the lock is raised; clearing the lock triggers the read-only recompute only
        /// after it has been set.
        /// </summary>
        private bool _lockUi;
        /// <summary>
        /// Written from the upload attribute's value changes; while true, cell refresh events are
        /// expected to wait in CellUpdateEventInfo.
        /// </summary>
        public bool UploadInProgress;
        /// <summary>
        /// Together with _lastEditiedParamCode, lets a confirmed parameter be edited again without
        /// a second dialog.
        /// </summary>
        private bool _safetyValidated;
        private string _lastEditiedParamCode;
        #endregion Fields

        #region Methods

        public override bool InitializePresenter(string panelID)
        {
            // The safety dictionaries must be filled before GetSafetyDialogResult can find any
            // hazard entries.
            _mSafetyMsgs.FillSafetyDictionaries(dataSourcePM);
            // Used to display the safety dialog; while it is null, GetSafetyDialogResult returns
            // false for every code.
            _functionManager = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(kernel.DomainId + "#FunctionModule#FunctionModule.DD.UserFunctions");
            const string modelPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";
            // The as cast yields null for any other brick type, and the lock attribute is then
            // never hooked.
            _atlasDevicePm = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + modelPath) as AtlasParameterManagerBrick;
            if (_atlasDevicePm != null)
            {
                _lockUiAttribute =
                    ((ParametersManagerBrick) _atlasDevicePm).GetModel("DeviceParameters")
                        .GetConfiguration("UIManagement").GetParameter("LockUI").GetAttribute("Value");

                if (_lockUiAttribute != null)
                    _lockUiAttribute.ValueChanged += LockUiAttributeValueChanged;
            }

            const string environmentModelPath = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
            var environmentPm = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + environmentModelPath) ;
            if (environmentPm != null)
            {
                // The path names the environment model, its configuration chain and the
                // UploadInProgress attribute.
                _uploadInProgressAttribute = environmentPm.parameterManagerPort.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#UploadInProgress");
                if (_uploadInProgressAttribute != null)
                    _uploadInProgressAttribute.ValueChanged += UploadProgressAttributeValueChanged;
                
            }

            // The base result is returned, but the subscriptions above are made whatever it is.
            return base.InitializePresenter(panelID);
        }


        /// <summary>
        /// Apply the extended cell settings against walk rows
        /// </summary>
        public override void ApplyExtededCellSettingsForTheRow(List<CellElement> cellElements, IParameter parameter, string rowId)
        {
            // A new row object is built on each call and keyed by rowId.
            ParameterRowInformation rowInfo = new ParameterRowInformation(rowId, this);
            
            rowInfo.Initialise(parameter, cellElements);

            // Contains relies on ParameterRowInformation equality; with reference equality a new
            // object is always added.
            if (!_parameterRowsInfoList.Contains(rowInfo))
                _parameterRowsInfoList.Add(rowInfo);
        }

        /// <summary>
        /// Remove the extended cell settings for the row
        /// </summary>
        public override void RemoveExtendedCellSettingsForTheRow(RowInfo info)
        {
            foreach (var parameterRowInformation in _parameterRowsInfoList)
            {
                // Only the first row whose RowId equals the parameter path is released.
                if (parameterRowInformation.RowId == info.ParameterPath)
                {
                    var parameterRowInfo = parameterRowInformation;
                    parameterRowInfo.ReleaseEventHandlers();
                    // The break is required: removing an item from the list inside foreach and
                    // then going on would throw.
                    _parameterRowsInfoList.Remove(parameterRowInfo);
                    break;
                }
            }
            // The base removal runs even when no matching row was found.
            base.RemoveExtendedCellSettingsForTheRow(info);
        }

        /// <summary>
        /// Exposes the base panel id to callers such as the row objects, which receive this
        /// presenter in their constructor.
        /// </summary>
        public string PanelId
        {
            get { return panelId; }
        }

        public IDictionary<string, RowInfo> RowInformation
        {
            get { return rowsInformation; }
        }

        /// <summary>
        /// Release presenter
        /// </summary>
        public override bool ReleasePresenter()
        {
            if (_parameterRowsInfoList != null)
            {
                foreach (ParameterRowInformation rowInformation in _parameterRowsInfoList)
                {
                    rowInformation.ReleaseEventHandlers();
                }
                _parameterRowsInfoList.Clear();
            }
            // Detaches the handlers attached in InitializePresenter, so later attribute changes no
            // longer reach this presenter.
            if (_lockUiAttribute != null)
                _lockUiAttribute.ValueChanged -= LockUiAttributeValueChanged;
            if (_uploadInProgressAttribute != null)
                _uploadInProgressAttribute.ValueChanged -= UploadProgressAttributeValueChanged;
            return base.ReleasePresenter();
        }

        /// <summary>
        /// Gets safety dialog result
        /// </summary>
        public override bool GetSafetyDialogResult(string paramCode)
        {
            // Starts as false, so an exception or a missing function manager blocks the edit.
            bool result = false;
            try
            {
                if (_functionManager != null)
                {
                    // The code may be redirected to its linked parameter, so safety entries are
                    // looked up by the resolved id.
                    _atlasDevicePm.UpdateParamIdIfLinkedParameter(ref paramCode);

                    // A code with no safety entry passes without a dialog and becomes the last
                    // edited code.
                    if (_mSafetyMsgs.SafetyParameters.TryGetValue(paramCode, out SafetyMessages.SafetyParameter safetyParameter))
                    {
                        if (safetyParameter?.StatementOfHazard != null && safetyParameter.StatementOfAvoidance != null)
                        {
                            // Trace: editing A and confirming sets _safetyValidated, so a second
                            // edit of A returns true with no dialog. Editing B shows B's dialog.
                            // Cancelling on A clears the flag, so the next edit of A asks again.
                            if ((_lastEditiedParamCode != paramCode) ||
                                (_lastEditiedParamCode == paramCode) && !_safetyValidated)
                            {
                                _lastEditiedParamCode = paramCode;
                                var actions = safetyParameter.StatementOfAvoidance;
                                var hazard = safetyParameter.StatementOfHazard;
                                var consequences = safetyParameter.Category.StatementOfConsequence;
                                var title = safetyParameter.Category.Title;
                                // The category type is matched to eSafetyType by name; a name with
                                // no match throws, and the catch returns false.
                                var msgparams = new SafetyParams((SafetyParams.eSafetyType)System.Enum.Parse(typeof(SafetyParams.eSafetyType), safetyParameter.Category.Type.ToString()),
                                    title,
                                    SafetyParams.ePopupButtonType.OKCANCEL,
                                    hazard,
                                    actions,
                                    consequences,
                                    string.Empty);

                                // Shows the OK/Cancel safety dialog with the hazard, avoidance and
                                // consequence texts.
                                var retValues = _functionManager.DisplayComplexDialogBoxNoBorder("SafetyWarningDialogId", msgparams);
                                // The edit is accepted only when the dialog returns the integer 1.
                                if (retValues != null && retValues.Length > 0 && retValues[0] is int && (int)retValues[0] == 1)
                                {
                                    result = true;
                                    _safetyValidated = true;
                                }
                                else
                                    _safetyValidated = false;
                            }
                            else
                                result = true;
                        }
                        else
                        {
                            // An entry that lacks a hazard or avoidance statement lets the edit
                            // through, and _safetyValidated keeps its value.
                            result = true;
                            _lastEditiedParamCode = paramCode;
                        }
                    }
                    else
                    {
                        result = true;
                        _lastEditiedParamCode = paramCode;
                    }
                }
            }
            catch (System.Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Setting the lock starts bulk update mode; clearing it recomputes read-only states and
        /// ends bulk mode only if a lock was recorded before.
        /// </summary>
        private void LockUiAttributeValueChanged(object sender, IAttribute attribute)
        {
            // A true value starts bulk update mode so the grid can take many changes at once.
            if (attribute.AsBoolean())
            {
                IsBulkUpdate = true;
                _lockUi = attribute.AsBoolean();
            }
            else
            {
                // Rechecks the stored attribute, not the event argument, before leaving bulk mode.
                if (_lockUi && !_lockUiAttribute.AsBoolean())
                {
                    // Passes the device's mutable parameter ids and its gating-off state to
                    // SetParameterReadOnly before bulk mode ends.
                    SetParameterReadOnly(_atlasDevicePm.GetMutableParameterIds(), _atlasDevicePm.IsGatingOffActivated());
                    IsBulkUpdate = false;
                }
            }
        }

        private void UploadProgressAttributeValueChanged(object sender, IAttribute attribute)
        {
            if (attribute != null)
            {
                bool isUploadInProgress = attribute.AsBoolean();
                // Set before the replay, so refreshes raised during it are not queued again.
                UploadInProgress = isUploadInProgress;

                // The queued refreshes are sent only when the upload ends, so cells show the final
                // uploaded values.
                if (!isUploadInProgress)
                {
                    foreach (HMIEventMessage cellUpdateEvent in CellUpdateEventInfo)
                    {
                        NotifyCellRefreshEvent(cellUpdateEvent);
                    }

                    // Cleared only after the loop, because changing the list inside the foreach
                    // would throw.
                    CellUpdateEventInfo.Clear();
                }

            }
        }


        private void NotifyCellRefreshEvent(HMIEventMessage cellRefreshEventInfo)
        {
            // Null events are skipped; each event is sent alone in a one-item array.
            if (cellRefreshEventInfo != null)
                NotifyHMIEventOccured(new UiEventMessage[] { cellRefreshEventInfo }, false);
        }


        #endregion Methods
    }
}
