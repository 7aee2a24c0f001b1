/*
 * Grid presenter for device parameters that adds per-row parameter tracking, upload-aware cell
 * refresh, extra column headers and a safety confirmation dialog on top of
 * GridPanelBusinessPresenter. InitializePresenter looks up the device and system parameter-manager
 * bricks, subscribes to the LockUI and UploadInProgress attributes, and caches the compare and
 * project-name attributes. For each row the base class extends, it creates one
 * FortisParameterRowInfo. Those row objects read RowInformation, PanelId, UploadInProgress and
 * cellUpdateEventInfo here, and their queued cell updates are sent when UploadInProgress turns
 * false. ReleasePresenter releases every row's handlers and both attribute subscriptions before
 * calling the base.
 */
using System;
using System.Collections.Generic;
using CommonFmkBusinessLib.ExtPSGridGrouping.Model;
using CommonFmkBusinessLib.HierarchicalGrid;
using CommonParameterTemplates;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using ValdaDor.ExtPSGridGrouping.Model;
using FortisParametersManager;
using GUIDeviceLibrary.SafetyPopup;
using GUILibraryInterfaces.DataObjects.ExtPSGridGrouplingModel;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary.UISpecificMessages;

namespace ValdaDor.HierarchicalGrid
{
    public class FortisGridPanelBusinessPresenter : GridPanelBusinessPresenter
    {
        #region Fields
        #region Private Fields

        /// <summary>
        /// The Safety Warning Dialog ID
        /// </summary>
        private const string SafetyWarningDialogId = "SafetyWarningDialogId";

        /// <summary>
        ///  The show column property name
        /// </summary>
        private const string _SHOW_COLUMN = "ShowColumn";
        /// <summary>
        /// The compare column name
        /// </summary>
        private const string _COLUMN_NAME = "CompareValue";
        /// <summary>
        /// Property name sent with a pair of column id and header text to rename a column header.
        /// </summary>
        private const string _SET_COLUMN_HEADER = "SetColumnHeader";

        /// <summary>
        /// Filled from dataSourcePM in InitializePresenter and looked up by parameter code in
        /// GetSafetyDialogResult.
        /// </summary>
        private GUIDeviceLibrary.SafetyPopup.SafetyMessages m_safetyMsgs = new GUIDeviceLibrary.SafetyPopup.SafetyMessages();

        /// <summary>
        /// Appended directly to the domain id, which is why it starts with a separator.
        /// </summary>
        private const string SystemDeviceModuleElementId = @"#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        /// <summary>
        /// Boolean attribute that decides whether the CompareValue column is shown when the
        /// hierarchy level list is requested.
        /// </summary>
        private const string EnviromentCompareStatusAttribute =
                   "MDL#Environment|CFG#ConfigurationCompare|PRM#ConfigurationCompare|ATB#CompareStatus";
        private const string EnviromentProjectNameAttribute =
             "MDL#Environment|CFG#ConfigurationCompare|PRM#ConfigurationCompare|ATB#ProjectName";
        /// <summary>
        /// Supplies the CurrentValue header text in the multi-configuration states checked in
        /// TreatCurrentRequest.
        /// </summary>
        private const string ProjectNameMultiConf =
            "MDL#Environment|CFG#ConfigurationCompare|PRM#MultiConfigDtmGridColumnHeader|ATB#ProjectName";
        private IAttribute lockUiAttribute;
        private FortisParametersManagerBrick devicePm;
        private IAttribute UploadInProgressAttribute;
        private IAttribute compareStatus;
        private IAttribute projectName;
        private IAttribute configName;
        /// <summary>
        /// Set to true by the LockUI handler and never set back to false within this class.
        /// </summary>
        private bool lockUI;
        /// <summary>
        /// Written only by the UploadInProgress handler and read by each row info to decide whether
        /// to queue or send.
        /// </summary>
        public bool UploadInProgress;
        /// <summary>
        /// Row infos append to this list during an upload. The UploadInProgress handler sends its
        /// messages in insertion order and then clears it.
        /// </summary>
        public List<HMIEventMessage> cellUpdateEventInfo = new List<HMIEventMessage>();
        #endregion Private Fields
        #region Public Fields

        /// <summary>
        /// Used to show the safety dialog. If it is null, GetSafetyDialogResult returns false for
        /// every parameter.
        /// </summary>
        private FunctionsManagerBrick _functionManager;
        /// <summary>
        /// Path to the functions manager brick
        /// </summary>
        private const string FunctionsManagerBrickPath = "FunctionModule#FunctionModule.DD.UserFunctions";

        /// <summary>
        /// Indicates that the parameters has been validated by the Safety
        /// </summary>
        private bool _safetyValidated;

        /// <summary>
        /// Manages the last edited parameter code
        /// </summary>
        private string _lastEditiedParamCode;

        /// <summary>
        /// A list of ParameterRowInfo for all the parameter rows
        /// </summary>
        private readonly List<FortisParameterRowInfo> ParameterRowsInfoList = new List<FortisParameterRowInfo>();

        #endregion Fields

        #endregion Fields

        #region Properties

        public string PanelId
        {
            // Row infos use it as the source id of every message they build.
            get { return panelId; }
        }

        public IDictionary<string, RowInfo> RowInformation
        {
            // Returns the base class's dictionary itself, so row infos change the real cell
            // objects when they update values.
            get { return rowsInformation; }
        }
        #endregion Properties

        #region Override Methods

        /// <summary>
        /// To apply multiple cell settings for a parameter row.
        /// </summary>
        /// <param name="listOfCellElements">List of Cell Elements for the row</param>
        /// <param name="param">Parameter for the row</param>
        /// <param name="rowId">Row Id</param>
        public override void ApplyExtededCellSettingsForTheRow(List<CellElement> listOfCellElements, IParameter param, string rowId)
        {
            // A new instance is built just to test Contains, which compares by RowId. If the row
            // is already tracked, the new instance is dropped uninitialised and the first binding
            // keeps its subscription.
            var rowInfoObject = new FortisParameterRowInfo(rowId, this);
            if (!ParameterRowsInfoList.Contains(rowInfoObject))
            {
                rowInfoObject.Initialise(param, listOfCellElements);
                ParameterRowsInfoList.Add(rowInfoObject);
            }
        }

        /// <summary>
        /// To remove custom cell settings for a particular parameter row on row delete.
        /// </summary>
        /// <param name="info">Row information for the parameter</param>
        public override void RemoveExtendedCellSettingsForTheRow(RowInfo info)
        {
            // Matches on ParameterPath. The loop breaks right after Remove because changing a List
            // during foreach would throw on the next iteration.
            foreach (FortisParameterRowInfo rowInfoObject in ParameterRowsInfoList)
            {
                if (rowInfoObject.RowId == info.ParameterPath)
                {
                    FortisParameterRowInfo fortisParameterRowInfo = rowInfoObject;
                    fortisParameterRowInfo.ReleaseEventHandlers();
                    ParameterRowsInfoList.Remove(fortisParameterRowInfo);
                    break;
                }
            }
            // The base clean-up runs whether or not a tracked row was found.
            base.RemoveExtendedCellSettingsForTheRow(info);
        }

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            if (request.GetType() == typeof(GetInfoRqst))
            {
                string infoId = ((GetInfoRqst)request).InfoId;

                object[] arguments = ((GetInfoRqst)request).arguments;

                // Only this request id is handled here. Other requests go straight to the base.
                if (infoId == "GetHierarchyLevelList")
                {
                    // The compare column is shown, and its header set to the project name, only
                    // when the compare status attribute was found and is true.
                    if (compareStatus != null && compareStatus.AsBoolean())
                    {
                        SetPropertyValue(panelId, _SHOW_COLUMN, _COLUMN_NAME);
                        if (projectName != null)
                        {
                            SetPropertyValue(panelId, _SET_COLUMN_HEADER, new object[] { _COLUMN_NAME, projectName.AsString() });
                        }
                    }

                    // The domain id is inserted through the format placeholder.
                    const string deviceElementId = @"{0}#DEV#Drive#DeviceModule.DD.Device";
                    // The domain id is substituted into the {0} placeholder of the device element
                    // id.
                    var deviceBrick = kernel.ElementsProvider.GetElement<DeviceBrick>(string.Format(deviceElementId, kernel.DomainId));
                    var configStateParameter = deviceBrick.ParametersManager.GetModel("DeviceParameters").GetConfiguration("DeviceConfigStateManagement")
                       .GetParameter("DeviceConfigStatePrm") as DeviceConfigStateParameters;

                    if (configStateParameter != null)
                    {
                        var multiconfigState = configStateParameter.MultiConfState.ToString();
                        // Only the MultiConfState values "2" and "3", as strings, rename the
                        // CurrentValue header to the configuration name.
                        if (multiconfigState == "2" || multiconfigState == "3")
                        {
                            if (configName != null)
                            {
                                SetPropertyValue(panelId, _SET_COLUMN_HEADER, new object[] { "CurrentValue", configName.AsString() });
                            }
                        }
                    }
                }
            }
            // Always delegates to the base, so the header changes above only add to the normal
            // response.
            return base.TreatCurrentRequest(request);
        }

        /// <summary>
        /// Releases every row's parameter handlers and then clears the list, so no row info is left
        /// subscribed after release.
        /// </summary>
        public override bool ReleasePresenter()
        {
            // Remove the Parameter AttributeChanged Event handlers
            if (ParameterRowsInfoList != null)
            {
                foreach (FortisParameterRowInfo rowInfoObject in ParameterRowsInfoList)
                {
                    rowInfoObject.ReleaseEventHandlers();
                }
                ParameterRowsInfoList.Clear();
            }

            // Unsubscribe register on the LockUI Attribute
            if (lockUiAttribute != null)
            {
                // Removes the same handler that InitializePresenter added.
                lockUiAttribute.ValueChanged -= lockUiAttribute_ValueChanged;
            }
            if (UploadInProgressAttribute != null)
            {
                UploadInProgressAttribute.ValueChanged -= UploadInProgressAttribute_ValueChanged;
            }
            return base.ReleasePresenter();
        }

        /// <summary>
        /// The safety messages are loaded first, before the device brick lookups and the base
        /// initialisation.
        /// </summary>
        public override bool InitializePresenter(string pnlId)
        {
            // Store Safety messages before loading device
            m_safetyMsgs.FillSafetyDictionaries(dataSourcePM);
            //The function brick to be used to display messageBoxes
            _functionManager = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(kernel.DomainId + "#" + FunctionsManagerBrickPath);

            var brickOfParameterManagerOfDevice = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + "#" + "DEV#Drive" + "#" + "DeviceModule" + "." + "CD" + "." + "ParameterModel");
            // If the brick is missing or not a FortisParametersManagerBrick, devicePm stays null
            // and LockUI is not watched.
            devicePm = brickOfParameterManagerOfDevice as FortisParametersManagerBrick;
            if (devicePm != null)
            {
                //Get Attribute to listen uploadDone
                lockUiAttribute = ((ParametersManagerBrick)devicePm).GetModel("DeviceParameters")
                                                                    .GetConfiguration("UIManagement")
                                                                    .GetParameter("LockUI")
                                                                    .GetAttribute("Value");

                //Subscribe LockUI Attribute
                if (lockUiAttribute != null)
                {
                    lockUiAttribute.ValueChanged += lockUiAttribute_ValueChanged;
                }
            }
            var systemDevicePMBrick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + SystemDeviceModuleElementId);
            if (systemDevicePMBrick != null)
            {
                // The UploadInProgress attribute is read through the system device brick's port.
                // Only this attribute gets a handler; the other three are read later when needed.
                UploadInProgressAttribute = systemDevicePMBrick.parameterManagerPort.GetAttribute(@"MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#UploadInProgress");
                compareStatus = systemDevicePMBrick.parameterManagerPort.GetAttribute(EnviromentCompareStatusAttribute);
                projectName = systemDevicePMBrick.parameterManagerPort.GetAttribute(EnviromentProjectNameAttribute);
                configName = systemDevicePMBrick.parameterManagerPort.GetAttribute(ProjectNameMultiConf);
                if (UploadInProgressAttribute != null)
                {
                    UploadInProgressAttribute.ValueChanged += UploadInProgressAttribute_ValueChanged;
                }
            }
            // Base initialisation runs after all subscriptions are in place.
            return base.InitializePresenter(pnlId);
        }
        #endregion Override Methods

        #region Generic Algorithms

        /// <summary>
        /// Is called when the attribute isn't linked to a parameter (when the "UploadInProgress" state attribute value changes)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="attribute"></param>
        private void UploadInProgressAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            // Stores the new flag. When it becomes false, every queued message is sent and the
            // queue is emptied. For example, two cell updates queued during an upload are sent in
            // that order when it ends. A true value only starts queueing.
            if (attribute != null)
            {
                bool attributeValue = attribute.AsBoolean();
                UploadInProgress = attributeValue;
                if (!attributeValue)
                {
                    foreach (var cellRefreshEventInfo in cellUpdateEventInfo)
                    {
                        NotifyCellRefreshEvent(cellRefreshEventInfo);
                    }
                    cellUpdateEventInfo.Clear();
                }
            }
        }

        /// <summary>
        /// To update cell data on UI at the end of upload.
        /// </summary>
        /// <param name="cellRefreshEventInfo"></param>
        private void NotifyCellRefreshEvent(HMIEventMessage cellRefreshEventInfo)
        {
            // Null entries in the queue are skipped.
            if (cellRefreshEventInfo != null)
                NotifyHMIEventOccured(new UiEventMessage[] { cellRefreshEventInfo }, false);
        }

        /// <summary>
        /// Triggered when the lock UI value changes
        /// </summary>
        /// <param name="sender">Event Sender</param>
        /// <param name="attribute">Attribute used to trigger the event</param>
        private void lockUiAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            // A true value latches lockUI. On a later false value, if the lock had been set,
            // read-only states are reapplied from the device brick's mutable id list and gating
            // flag. lockUI stays true, so each later false value reapplies them again.
            if (attribute.AsBoolean())
            {
                lockUI = attribute.AsBoolean();
            }
            else if (lockUI && !lockUiAttribute.AsBoolean())
            {
                SetParameterReadOnly(devicePm.MutableParameterIdList, devicePm.GatingOffActivated);
            }
        }

        /// <summary>
        /// Get the result of the safety popup for the given paramCode
        /// </summary>
        /// <param name="paramCode">ParamCode used to retrieve safety popup information</param>
        /// <returns>True or False depending of the result of the safety popup</returns>
        public override bool GetSafetyDialogResult(string paramCode)
        {
            // Defaults to false, which is the result when no function manager is available.
            bool hasSafetyRequirementsFullfield = false;

            //If we have no function brick, return default
            if (_functionManager != null)
            {
                SafetyMessages.SafetyParameter safetyParam;
                // A code with no safety entry passes at once and becomes the last edited code.
                if (m_safetyMsgs.SafetyParameters.TryGetValue(paramCode, out safetyParam))
                {
                    if (safetyParam != null)
                    {
                        // The dialog is shown when the code differs from the last one, or when it
                        // is the same code and was not confirmed. For example, P1 confirmed
                        // returns true and a repeat edit of P1 passes silently. P2 declined
                        // returns false and shows the dialog again on the next P2 edit.
                        if (_lastEditiedParamCode != paramCode || (_lastEditiedParamCode == paramCode) && _safetyValidated == false)
                        {
                            _lastEditiedParamCode = paramCode;

                            //Display a message box without border for parameters with safety checks
                            string consequence = safetyParam.StatementOfAvoidance;
                            string hazard = safetyParam.StatementOfHazard;
                            string sequence = safetyParam.Category.StatementOfConsequence;
                            string title = safetyParam.Category.Title;

                            // The safety type is parsed by name from the category type. Enum.Parse
                            // throws if no eSafetyType member has that name.
                            SafetyParams safety = new SafetyParams((SafetyParams.eSafetyType)Enum.Parse(typeof(SafetyParams.eSafetyType), safetyParam.Category.Type.ToString()),
                                                                    title, SafetyParams.ePopupButtonType.YES_NO, hazard, consequence, sequence, string.Empty);

                            object[] diagArgs = _functionManager.DisplayComplexDialogBoxNoBorder(SafetyWarningDialogId, new object[] { safety });

                            // Only a first result element that is the int 1 counts as
                            // confirmation. Any other value, or an empty or null result, counts as
                            // declined.
                            if (diagArgs != null && diagArgs.Length > 0 && diagArgs[0] is int && ((int)diagArgs[0] == 1))
                            {
                                hasSafetyRequirementsFullfield = true;
                                _safetyValidated = true;
                            }
                            else
                            {
                                _safetyValidated = false;
                            }
                        }
                        else
                        {
                            // Same code as last time and already confirmed, so the dialog is not
                            // shown again.
                            hasSafetyRequirementsFullfield = true;
                        }
                    }
                    else
                    {
                        // A null safety entry passes without a dialog and leaves the last edited
                        // code unchanged.
                        hasSafetyRequirementsFullfield = true;
                    }
                }
                else
                {
                    hasSafetyRequirementsFullfield = true;
                    _lastEditiedParamCode = paramCode;
                }
            }
            return hasSafetyRequirementsFullfield;
        }
        #endregion
    }
}
