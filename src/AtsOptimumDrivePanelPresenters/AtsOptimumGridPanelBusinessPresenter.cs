/*
 * Extends the grid panel presenter so that each parameter row follows its device parameter's
 * attribute changes, and so that edits to safety-listed parameters first go through a confirmation
 * dialog. InitializePresenter resolves the function manager and subscribes to a lock-UI attribute
 * and an upload-in-progress attribute before base initialisation runs, and ReleasePresenter
 * detaches both. Row trackers are kept in a list compared by row id: one is added when cell
 * settings are applied and released when its row is removed. Cell refresh messages held in
 * CellUpdateEventInfo are sent, then cleared, once the upload attribute turns false.
 */
using System;
using System.Collections.Generic;
using CommonFmkBusinessLib.ExtPSGridGrouping.Model;
using CommonFmkBusinessLib.HierarchicalGrid;
using RENLAVO.FM.Architecture;
using GUIDeviceLibrary.SafetyPopup;
using GUILibraryInterfaces.DataObjects.ExtPSGridGrouplingModel;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using AtsOptimumParameterManager;
using UIMessagesLibrary.UISpecificMessages;

namespace AtsOptimumDrivePanelPresenters
{
    public class AtsOptimumGridPanelBusinessPresenter : GridPanelBusinessPresenter
    {
        /// <summary>
        /// One ParameterRowInformation per row; since Equals compares only RowId, Contains finds a
        /// tracker already held for the same row id.
        /// </summary>
        private readonly List<ParameterRowInformation> _parameterRowsInfoList = new List<ParameterRowInformation>();

        /// <summary>
        /// Public list of refresh messages; UploadProgressAttributeValueChanged sends each entry
        /// and empties the list when the upload flag becomes false.
        /// </summary>
        public List<HMIEventMessage> CellUpdateEventInfo = new List<HMIEventMessage>();
        /// <summary>
        /// Filled from dataSourcePM at initialisation; GetSafetyDialogResult looks parameter codes
        /// up in its SafetyParameters.
        /// </summary>
        private readonly SafetyMessages _mSafetyMsgs = new SafetyMessages();
        /// <summary>
        /// Appended to the kernel domain id after a '#' to find the function manager element.
        /// </summary>
        private string _userFunctions = $"FunctionModule#FunctionModule.DD.UserFunctions";
        private string _safetyWarningDialogId = "SafetyWarningDialogId";
        public string PanelId => panelId;
        public IDictionary<string, RowInfo> RowInformation => rowsInformation;
        private IAttribute _lockUiAttribute;
        private IAttribute _uploadInProgressAttribute;
        private FunctionsManagerBrick _functionManager;
        private AtlasParameterManagerBrick _atlasDevicePm;
        /// <summary>
        /// Set when the lock-UI attribute turns true; the unlock branch of
        /// LockUiAttributeValueChanged runs only after it has been set.
        /// </summary>
        private bool _lockUi;
        public bool UploadInProgress;
        /// <summary>
        /// Together with _lastEditiedParamCode, lets repeated edits of the same parameter skip the
        /// popup once it has been validated.
        /// </summary>
        private bool _safetyValidated;
        private string _lastEditiedParamCode;

        /// <summary>
        /// Subscriptions happen only when kernel is set; an exception during this setup is
        /// swallowed so base initialisation still runs and its result is returned.
        /// </summary>
        public override bool InitializePresenter(string panelID)
        {
            try
            {
                _mSafetyMsgs.FillSafetyDictionaries(dataSourcePM);
                if (kernel != null)
                {
                    _functionManager = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(kernel.DomainId + $"#{_userFunctions}");
                    // Event subscription for Lockui Attribute
                    LockUiAttributeValueChangedEventSubscription();
                    UploadInProgressAttributeValueChangedEventSubscription();
                }
            }
            catch (Exception)
            {
                // ignored
            }
            return base.InitializePresenter(panelID);
        }

        /// <summary>
        /// Extended cell setiings for the first time
        /// </summary>
        /// <param name="cellElements"></param>
        /// <param name="parameter"></param>
        /// <param name="rowId"></param>
        public override void ApplyExtededCellSettingsForTheRow(List<CellElement> cellElements, IParameter parameter, string rowId)
        {
            try
            {
                // The tracker is initialised, and so subscribed, before the duplicate check; when
                // a tracker with the same row id already exists, this new one unsubscribes and is
                // dropped, leaving the existing one in place.
                ParameterRowInformation parameterRowInfo = new ParameterRowInformation(rowId, this);
                parameterRowInfo.Initialise(parameter, cellElements);

                if (!_parameterRowsInfoList.Contains(parameterRowInfo))
                {
                    _parameterRowsInfoList.Add(parameterRowInfo);
                }
                else
                {
                    parameterRowInfo.ReleaseEventHandlers();
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Remove the cell from the grid
        /// </summary>
        /// <param name="info"></param>
        public override void RemoveExtendedCellSettingsForTheRow(RowInfo info)
        {
            try
            {
                // The loop breaks straight after Remove, so the list is not enumerated again after
                // it changes.
                foreach (ParameterRowInformation parameterRowsInfo in _parameterRowsInfoList)
                {
                    if (parameterRowsInfo.RowId == info.ParameterPath)
                    {
                        ParameterRowInformation row = parameterRowsInfo;
                        row.ReleaseEventHandlers();
                        _parameterRowsInfoList.Remove(row);
                        break;
                    }
                }
                base.RemoveExtendedCellSettingsForTheRow(info);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Clear the grid before releasing the presenter
        /// </summary>
        /// <returns></returns>
        public override bool ReleasePresenter()
        {
            try
            {
                // Every tracker is released and the list cleared before the two attribute handlers
                // are detached.
                if (_parameterRowsInfoList != null)
                {
                    foreach (ParameterRowInformation parameterRowsInfo in _parameterRowsInfoList)
                    {
                        parameterRowsInfo.ReleaseEventHandlers();
                    }
                    _parameterRowsInfoList.Clear();
                    if (_lockUiAttribute != null) _lockUiAttribute.ValueChanged -= LockUiAttributeValueChanged;
                    if (_uploadInProgressAttribute != null) _uploadInProgressAttribute.ValueChanged -= UploadProgressAttributeValueChanged;
                }
            }
            catch (Exception)
            {
                // ignored
            }
            // Base release runs even when the cleanup above threw.
            return base.ReleasePresenter();
        }

        /// <summary>
        /// Returns true when the edit may proceed and false when there is no function manager, the
        /// popup is cancelled, or an exception occurs first. Codes with no safety entry, or missing
        /// a hazard or avoidance statement, pass without a popup. Example: editing P1 and
        /// validating, then editing P1 again, returns true with no popup; an edit of P2 in between
        /// makes P1 show the popup again.
        /// </summary>
        public override bool GetSafetyDialogResult(string paramCode)
        {
            bool safety = false;
            try
            {
                if (_functionManager != null)
                {
                    // May replace paramCode with the code of the parameter it is linked to; the
                    // replaced code is used for the lookup and is stored as the last edited code.
                    _atlasDevicePm?.UpdateParamIdIfLinkedParameter(ref paramCode);
                    if (_mSafetyMsgs.SafetyParameters.TryGetValue(paramCode, out SafetyMessages.SafetyParameter objW))
                    {
                        if (objW?.StatementOfHazard != null && objW.StatementOfAvoidance != null)
                        {
                            if (_lastEditiedParamCode != paramCode || (_lastEditiedParamCode == paramCode && !_safetyValidated))
                            {
                                // The popup type comes from parsing the category type's name into
                                // eSafetyType, so a name with no matching enum member throws and
                                // the result stays false.
                                SafetyParams safetyParams = new SafetyParams(
                                    (SafetyParams.eSafetyType)Enum.Parse(typeof(SafetyParams.eSafetyType), objW.Category.Type.ToString()),
                                    objW.Category.Title, SafetyParams.ePopupButtonType.CancelValidate, objW.StatementOfHazard, objW.StatementOfAvoidance, objW.Category.StatementOfConsequence, String.Empty);

                                object[] returnTab = _functionManager.DisplayComplexDialogBoxNoBorder(_safetyWarningDialogId, safetyParams);
                                // Only an int 1 in the first returned element counts as
                                // validation; null, an empty array or any other value is treated
                                // as a cancel and clears _safetyValidated.
                                if (returnTab != null && returnTab.Length != 0 && returnTab[0] is int && ((int)returnTab[0]) == 1)
                                {
                                    safety = true;
                                    _safetyValidated = true;
                                }
                                else
                                {
                                    _safetyValidated = false;
                                }
                            }
                            else
                            {
                                safety = true;
                            }
                        }
                        else
                        {
                            safety = true;
                        }
                    }
                    else
                    {
                        safety = true;
                    }
                    // Recorded for every code checked, including codes with no safety entry.
                    _lastEditiedParamCode = paramCode;
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return safety;
        }

        /// <summary>
        /// Keeps the device parameter manager in _atlasDevicePm, which GetSafetyDialogResult and
        /// the unlock handling also use. A null at any step of the chained lookup below throws, and
        /// InitializePresenter catches it, which also skips the upload subscription.
        /// </summary>
        private void LockUiAttributeValueChangedEventSubscription()
        {
            string devicePmID = $"#DEV#Drive#DeviceModule.CD.ParameterModel";
            // The as cast gives null when the element is not an AtlasParameterManagerBrick, and
            // then nothing is subscribed.
            _atlasDevicePm = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + devicePmID) as AtlasParameterManagerBrick;
            if (_atlasDevicePm != null)
            {
                _lockUiAttribute = _atlasDevicePm.GetModel("DeviceParameters").GetConfiguration("UIManagement").GetParameter("LockUI").GetAttribute("Value");
                if (_lockUiAttribute != null)
                {
                    _lockUiAttribute.ValueChanged += LockUiAttributeValueChanged;
                }
            }
        }

        private void UploadInProgressAttributeValueChangedEventSubscription()
        {
            string systemDevicePMID = $"#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
            ParametersManagerBrick systemDevicePm = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + systemDevicePMID);
            if (systemDevicePm != null)
            {
                _uploadInProgressAttribute = systemDevicePm.parameterManagerPort.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#UploadInProgress");
                if (_uploadInProgressAttribute != null)
                {
                    _uploadInProgressAttribute.ValueChanged += UploadProgressAttributeValueChanged;
                }
            }
        }

        /// <summary>
        /// When the lock turns on, the grid switches to bulk update. When it later reads false,
        /// SetParameterReadOnly is called with the manager's mutable parameter ids and its
        /// gating-off state, and bulk update ends.
        /// </summary>
        private void LockUiAttributeValueChanged(object sender, IAttribute attribute)
        {
            if (attribute != null && attribute.AsBoolean())
            {
                IsBulkUpdate = true;
                _lockUi = attribute.AsBoolean();
            } //Check unlockUI Attribute Value
            else if (_lockUi && _lockUiAttribute != null && !_lockUiAttribute.AsBoolean() && _atlasDevicePm != null)
            {
                SetParameterReadOnly(_atlasDevicePm.GetMutableParameterIds(), _atlasDevicePm.IsGatingOffActivated());
                IsBulkUpdate = false;
            }
        }

        /// <summary>
        /// Records the flag on each change; a false value flushes the held refresh messages in list
        /// order.
        /// </summary>
        private void UploadProgressAttributeValueChanged(object sender, IAttribute attribute)
        {
            if (attribute != null)
            {
                bool uploadInprogress = attribute.AsBoolean();
                UploadInProgress = uploadInprogress;
                if (!uploadInprogress)
                {
                    foreach (HMIEventMessage cellRefreshEventInfo in CellUpdateEventInfo)
                    {
                        NotifyCellRefreshEvent(cellRefreshEventInfo);
                    }
                    CellUpdateEventInfo.Clear();
                }
            }
        }

        /// <summary>
        /// Null entries are skipped rather than sent.
        /// </summary>
        private void NotifyCellRefreshEvent(HMIEventMessage cellRefreshEventInfo)
        {
            if (cellRefreshEventInfo != null)
            {
                NotifyHMIEventOccured(new UiEventMessage[] { cellRefreshEventInfo }, false);
            }
        }
    }
}
