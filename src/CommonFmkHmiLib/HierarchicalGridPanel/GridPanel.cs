using CommonFmkHmiLib.Controls.ExtPSGridGrouping;
using CommonFmkHmiLib.Controls.ExtPSGridGrouping.UIModel;
using System;
using System.Collections.Generic;
using System.Threading;
using GUILibrary;
using GUILibraryInterfaces;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.Common.PropertyModel;
using GUILibraryInterfaces.DataObjects;
using GUILibraryInterfaces.DataObjects.Common;
using GUILibraryInterfaces.DataObjects.ExtPSGridGrouplingModel;
using GUILibraryInterfaces.DataObjects.HierarchicalGridPanel;
using GUILibraryInterfaces.DirectLink;
using GUILibraryInterfaces.FunctionalPanel;
using GUILibraryInterfaces.UIPresenter;
using Syncfusion.Windows.Forms;

using System.Drawing;
using System.Windows.Forms;

namespace CommonFmkHmiLib.HierarchicalGridPanel
{
    /// <summary>
    /// Functional panel containing an ExtPSGridGrouping item used for displaying hierarchical data into a grid.
    /// Data are displayed depending on the data source property value.
    /// </summary>
    public class GridPanel : FunctionalPanel
    {
        #region Private methods and class memebers

        // Members used to identify container property for storing PMPortModelId
        protected const string _DATA_SOURCE_PMPORT_MODELID = "DATA_SOURCE_PMPORT_MODELID";

        // Members used to identify container property for storing Data Source Id
        protected const string _DATA_SOURCE_DATASET = "DATA_SOURCE_DATASET";
        public const string _DATA_SOURCE_FILTERSET = "DATA_SOURCE_FILTERSET";

        // Members used to identify container property for storing EnvironmentModelId
        protected const string _ENVIRONMENT_PMPORT_MODELID = "ENVIRONMENT_PMPORT_MODELID";

        // Supported propertyName for SetPropertyValue
        protected const string _EXPAND_ALL = "EXPAND_ALL";

        // Supported propertyName for GetPropertyValue
        protected const string _EXPAND_SUPPORTED = "EXPAND_SUPPORTED";

        protected const string _SEARCH_SUPPORTED = "SEARCH_SUPPORTED";
        protected const string _SEARCH = "SEARCH";
        protected const string _LAST_SEARCH_SUCCESSFULL = "LAST_SEARCH_SUCCESSFULL";

        // Ticket 1329: HMI / InputVoltage graph: parameter list presented to the user is not the same than graphics
        protected const string _VISIBLE_COLUMNS_ORDER = "VISIBLE_COLUMNS_ORDER";

        protected const string _COLORS = "COLORS";

        // 5430: scope panel : keep the scope panel when selecting another application
        protected const string _OWNER_REMOVED = "OWNER_REMOVED";

        // 111465 : CM : Problem de synchro entre la configuration interne et la grille
        protected const string _SYNCHRONIZED_STATE = "SYNCHRONIZED_STATE";

        // Ticket 131018 : IHM : Scope Panel : il faut supprimer le message au démarrage
        protected const string _DTM_THREADING_MODEL = "DTM_THREADING_MODEL";

        private const string _HIDE_COLUMN = "HideColumn";
        private const string _SHOW_COLUMN = "ShowColumn";
        private const string _SET_COLUMN_HEADER = "SetColumnHeader";
        private const string _POPULATE_GRID = "POPULATE_GRID";

        // To handle visibility at parameter level
        private const string _SET_ROW_VISIBILITY = "SET_ROW_VISIBILITY";

        private const string _EDITING_MODE = "EDITING_MODE";

        protected bool m_bLastSearchSuccessfull = false;

        protected ExtPSGridGrouping psGrid1;
        private bool m_bDisposed = false;

        private Color currentBarMainColor;
        private Color currentBarDarkColor;

        #endregion
        #region Public methods and members

        protected const string _LOAD_GRID_CONFIG_AND_DATA = "LOAD_GRID_CONFIG_AND_DATA";

        // 111465 : CM : Problem de synchro entre la configuration interne et la grille
        private bool isSynchronized = false;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Constructor
        /// </summary>
        public GridPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.psGrid1 = new CommonFmkHmiLib.Controls.ExtPSGridGrouping.ExtPSGridGrouping();
            ((System.ComponentModel.ISupportInitialize)(this.psGrid1)).BeginInit();
            this.SuspendLayout();
            //
            // psGrid1
            //
            this.psGrid1.BackColor = Color.WhiteSmoke;
            this.psGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.psGrid1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
                                                        ((byte)(0)));
            this.psGrid1.GridSetting = null;
            this.psGrid1.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Office2007Blue;
            this.psGrid1.HierarchyLevels = null;
            this.psGrid1.InvalidateAllWhenListChanged = false;
            this.psGrid1.Location = new System.Drawing.Point(0, 0);
            this.psGrid1.Name = "psGrid1";
            this.psGrid1.NodeInformation = null;
            this.psGrid1.PropertyObjectType = null;
            this.psGrid1.PSText.AttributeName = "";
            this.psGrid1.PSText.AttributeType = "";
            this.psGrid1.PSText.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.UnedfinedOperation;
            this.psGrid1.ReadOnlyCellBackColor = System.Drawing.Color.FromArgb(217, 217, 217);
            this.psGrid1.ReadOnlyColumnBackColor = System.Drawing.Color.FromArgb(217, 217, 217);
            this.psGrid1.SelectedDisplayedDataSet = null;
            this.psGrid1.Size = new System.Drawing.Size(910, 403);
            this.psGrid1.TabIndex = 0;
            this.psGrid1.Text = "psGrid1";
            this.psGrid1.UseDefaultsForFasterDrawing = true;
            this.psGrid1.VersionInfo = "1.0.0.0";

            //
            // GridPanel
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.psGrid1);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "GridPanel";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.UnedfinedOperation;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.UnedfinedOperation;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.UnedfinedOperation;
            this.Size = new System.Drawing.Size(910, 403);
            this.Resize += new System.EventHandler(this.GridPanel_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.psGrid1)).EndInit();
            this.ResumeLayout(false);
        }

        private GridPanelHMIPresenter gridPanelHmiPresenter;
        private string currentDataSource;
        private string currentClientOwnerId;

        //CRM121161 Parameter Lock infrastructure
        private string _onEditParameterPath = null;

        // tk 84826, 115975
        public bool test = false;
        private bool _rebuildDataSource = false;

        /// <summary>
        /// CreateHMIPresenter
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override HMIPresenter CreateHMIPresenter(string id)
        {
            this.panelId = id;
            // The presenter is created once and reused, so calling this again with another id
            // keeps the first presenter.
            this.hmiPresenter = gridPanelHmiPresenter ?? (gridPanelHmiPresenter = new GridPanelHMIPresenter(id, this));
            this.psGrid1.SetHmiPresenter(this.hmiPresenter as GridPanelHMIPresenter);
            return this.hmiPresenter;
        }

        /// <summary>
        /// Build the layout
        /// </summary>
        /// <param name="context">COntext information to build desired layout</param>
        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);

            // The defaults and callback registrations run only until the grid is built. Later
            // BuildLayout calls only run the base layout, so handlers are not registered twice.
            if (!this.psGrid1.GridBuilt)
            {
                // Custom panel building requested by the footer panel 
                // Custom handling for panel building requested by the footer panel
                string footerId = gridPanelHmiPresenter.GetInfo("FooterPanelId") as string;
                if (!string.IsNullOrEmpty(footerId))
                {
                    var footerDesignPanel = (this.GetPanel(footerId) as PanelContainer);
                    if (footerDesignPanel != null)
                    {
                        footerDesignPanel.Dock = DockStyle.Bottom;
                        this.Controls.Add(footerDesignPanel);

                        // to ensure that the bottom tool bar has priority to dock, we place the grid in front of it
                        psGrid1.BringToFront();
                    }
                }

                this.Dock = DockStyle.Fill;

                KeyValuePair<string, KeyValuePair<string, string>> whishedSearch = new KeyValuePair<string, KeyValuePair<string, string>>();
                Dictionary<string, string> colOrderValue = new Dictionary<string, string>();

                // Ticket 1334: HMI : Scope on Voltages Input graph and user modified gain doe
                Dictionary<string, string> dataFilters = new Dictionary<string, string>();

                // No PMPORT model id is defined
                SetPropertyValue(_DATA_SOURCE_PMPORT_MODELID, new KeyValuePair<string, string>());

                // No data source Id is defined
                SetPropertyValue(_DATA_SOURCE_DATASET, "");

                // POPULATE_GRID has no case in SetPropertyValue, so this empty value is only
                // stored. It does not build anything.
                SetPropertyValue(_POPULATE_GRID, "");

                // By default, if empty group cannot be expanded or collapsed
                SetPropertyValue(_EXPAND_ALL, false);

                // tk 58917
                SetPropertyValue(_EXPAND_SUPPORTED, ExpandCollapseSupported());

                // tk 68334
                SetPropertyValue(_COLORS, null);

                // tk 74338 by default, if empty group cannot be searched
                SetPropertyValue(_SEARCH_SUPPORTED, SearchSupported());

                // tk 84438
                SetPropertyValue(_LAST_SEARCH_SUCCESSFULL, false);

                // tk 84438
                SetPropertyValue(_SEARCH, whishedSearch);

                // Ticket 1329
                SetPropertyValue(_VISIBLE_COLUMNS_ORDER, colOrderValue);

                // Ticket 1333: [OBS] HMI : scope on range =1A does not work
                SetPropertyValue(_SYNCHRONIZED_STATE, false);

                // Ticket 131018
                SetPropertyValue(_DTM_THREADING_MODEL, "");
                // Ticket 1334: HMI : Scope on Voltages Input graph and user modified gain doe
                SetPropertyValue(_DATA_SOURCE_FILTERSET, dataFilters);

                // Register function for being called before any transition states of the Grid
                this.psGrid1.RegisterFunctionOnBeforeStateTransition(OnBeforeStateTransition);
                this.psGrid1.RegisterFunctionOnAfterStateTransition(OnAfterStateTransition);

                this.FontChanged += GridPanel_FontChanged;
            }
        }

        /// <summary>
        /// Destroy the layout associated with this panel
        /// </summary>
        public override void DestroyLayout()
        {
            // This releases the lock of the parameter last active or edited, so closing the panel
            // mid-edit does not leave it locked. Null and empty both mean nothing is held.
            if (!string.IsNullOrEmpty(this._onEditParameterPath))
            {
                this.gridPanelHmiPresenter.SetEditingAttribute(this._onEditParameterPath, false);
                this._onEditParameterPath = string.Empty;
            }
            base.DestroyLayout();
        }

        /// <summary>
        /// overrides on contextl help
        /// </summary>
        /// <param name="helpEventArgs"></param>
        protected override void OnDTMHelpRequested(System.ComponentModel.CancelEventArgs helpEventArgs)
        {
            // Retrieve all cells selected by the user
            CellDescriptorCollection lstCell = psGrid1.GetSelectedCells();

            // Case 1: no cell are selected in the grid
            // The query cannot be executed by the CC
            if (lstCell != null && lstCell.Count > 0)
            {
                // retrieve the object responsible of showing searchform in CC application
                HMIPresenter mi = this.GetHMIPresenter(this.panelId);

                // Without a presenter the help request is left to the default handling.
                if (mi == null)
                    return;

                // retrieve the filter / range id to be used
                string idId = this.gridPanelHmiPresenter.GetInfo("GetHelpContext") as string;


                // Case 2: one cell selected
                // The query is made on the param id of this cell
                // filtered on range if necessary (for VSWR graph par exemple)
                if (idId != null)
                {
                    // The help key is "HHID=" followed by the context id and the parameter id of
                    // the first selected cell only. When the presenter handles it, the default
                    // help is cancelled.
                    bool bHandled = mi.ShowHelp2("HHID=" + idId + lstCell[0].ParamId);
                    helpEventArgs.Cancel = bHandled;

                }
            }

        }

        /// <summary>
        /// SetConfiguration
        /// </summary>
        /// <param name="buffer"></param>
        public override void SetConfiguration(string buffer)
        {
        }

        public ExtPSGridGrouping Grid { get { return psGrid1; } }

        /// <summary>
        /// Method called before any transition states of the grid
        /// </summary>
        protected virtual void OnBeforeStateTransition(object sender, StateTransitionEventArgs e)
        {
            // Verify if the user would like to switch in Edition mode
            // and if the cell is really editable
            if (e.CellState == eCellStates.Edition && e.StateValue)
            {
                // notify the HMiPresenter of the modification request and
                // verify if a modification is allowed
                bool bMessageHandling = false;
                if (e.AttributePath != null)
                {
                    bMessageHandling = this.gridPanelHmiPresenter.GetSafetyMessageResult(e.AttributePath);
                }

                // Edition is refused when no attribute path is given, because bMessageHandling
                // then stays false.
                e.Cancel = !bMessageHandling;

                // The parameter is locked only when editing was accepted, so every lock taken here
                // is released by OnAfterStateTransition or DestroyLayout.
                if (!e.Cancel)
                {
                    // store the attribute path for later unlocking on gripanel dispose
                    this.gridPanelHmiPresenter.SetEditingAttribute(e.AttributePath, true);
                }
            }
            // CRM121161 Parameter Lock infrastructure
            if (e.CellState == eCellStates.NormalActive)
            {
                // Any cell becoming active records its path, so DestroyLayout can release the lock
                // if the panel closes while a cell is being edited.
                _onEditParameterPath = e.AttributePath;
            }
        }

        /// <summary>
        /// Method called after any transition states of the grid
        /// </summary>
        protected virtual void OnAfterStateTransition(object sender, StateTransitionEventArgs e)
        {

            // Verify if the user would like to switch in Edition mode
            // and if the cell is really editable
            if (e.CellState == eCellStates.Edition && !e.StateValue)
            {
                this.gridPanelHmiPresenter.SetEditingAttribute(e.AttributePath, false);
                // The path is reset to empty rather than null; DestroyLayout treats both as
                // "nothing locked".
                _onEditParameterPath = string.Empty;
                // Ticket #1334
                object spsFilter = GetPropertyValue(_DATA_SOURCE_FILTERSET);
                // A null filter set is passed through to the grid as null. A value of any other
                // type leaves the filters unchanged.
                if (spsFilter is Dictionary<string, string> || spsFilter == null)
                {
                    this.psGrid1.SetColumnFilters(spsFilter as Dictionary<string, string>);
                }
            }

        }

        private void GridPanel_FontChanged(object sender, EventArgs e)
        {
            // The font is assigned only when it differs, which avoids a redundant font change and
            // relayout on the grid.
            if (!this.psGrid1.Font.Equals(this.Font))
            {
                this.psGrid1.Font = this.Font;
            }
        }
        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Unload calls Dispose and the container may call it again, so the flag makes sure the
            // callbacks are unregistered and the grid disposed only once. base.Dispose still runs
            // on every call.
            if (!m_bDisposed)
            {
                //unRegister function for being called before any transition states of the Grid
                psGrid1.UnregisterFunctionOnBeforeStateTransition(OnBeforeStateTransition);
                psGrid1.UnregisterFunctionOnAfterStateTransition(OnAfterStateTransition);
                psGrid1.Dispose();
                this.FontChanged -= new System.EventHandler(GridPanel_FontChanged);
                m_bDisposed = true;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// UpdatePropertyValue
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        /// <returns></returns>
        public override bool UpdatePropertyValue(string propertyName, object propertyValue)
        {
            if (InvokeRequired)
            {
                // The call is marshalled synchronously with Invoke so the caller on the background
                // thread still gets the real success flag.
                object iInvokeValue = Invoke(new Func<bool>(() =>
                {
                    return UpdatePropertyValue(propertyName, propertyValue);
                }));
                // Invoke returns the delegate result as object; any non-bool result reports the
                // update as failed.
                return iInvokeValue is bool ? (bool)iInvokeValue : false;
            }

            bool bSuccess = base.UpdatePropertyValue(propertyName, propertyValue);

            // Property value has been updated
            if (bSuccess)
            {
                switch (propertyName)
                {
                    case _EXPAND_ALL:
                        // 56139
                        ExpandCollapseAll((bool)propertyValue);
                        break;
                    case _COLORS:
                        // COLORS expects a Color array of at least two entries: index 0 is the
                        // main bar colour and index 1 the dark one. The null default set in
                        // BuildLayout goes through SetPropertyValue, which has no COLORS case, so
                        // it is not cast here.
                        Color[] lstColor = (Color[])propertyValue;
                        Color mainColor = lstColor[0];
                        Color darkColor = lstColor[1];
                        this.SetColors(mainColor, darkColor);
                        break;
                    case _SEARCH:
                        KeyValuePair<string, KeyValuePair<string, string>> whishedSearch = (KeyValuePair<string, KeyValuePair<string, string>>)propertyValue;
                        m_bLastSearchSuccessfull =
                            Search(whishedSearch.Key, whishedSearch.Value.Key, whishedSearch.Value.Value);
                        break;
                    case _SYNCHRONIZED_STATE:
                        // 111465 : Synchronize stored variable with received value
                        this.isSynchronized = (bool)propertyValue;
                        break;
                    case _DATA_SOURCE_FILTERSET:
                        var dataFilters = propertyValue as Dictionary<string, string>;
                        if (dataFilters == null)
                            break;

                        this.psGrid1.SetColumnFilters(dataFilters);
                        break;
                    case _DATA_SOURCE_DATASET:
                        var settings = propertyValue as LinkSetting;
                        // Values from the sketch representation, or values that are not a
                        // LinkSetting, are ignored, and the previous owner and source are kept.
                        // Build and RebuildOnGroupUpdate reuse those fields later.
                        if (settings == null || settings.RepresentationId == "SketchRepresentation")
                            break;

                        currentClientOwnerId = settings.ClientOwnerId;
                        currentDataSource = settings.DataSourceId;

                        // The grid loads its initial data for the owner and source just stored,
                        // which later rebuilds also use.
                        this.psGrid1.GetInitialGridPanelData(currentClientOwnerId, currentDataSource, _rebuildDataSource);

                        break;
                    case _POPULATE_GRID:
                        {
                            // The modification right is copied to the grid before building, so the
                            // new cells are created with the current right.
                            psGrid1._allowModification = this.AllowModification;
                            var displayID = propertyValue as LinkSetting;
                            if (displayID != null && displayID.RepresentationId != "SketchRepresentation")
                            {
                                this.currentDataSource = displayID.DataSourceId;
                                this.psGrid1.BuildGridByDataSourceId(this.currentDataSource);
                            }
                        }
                        break;
                }
            }

            return bSuccess;
        }

        public override void SetPropertyValue(string propertyName, object propertyValue)
        {
            if (InvokeRequired)
            {
                // Off the UI thread the call is only posted and returns at once, so the value is
                // stored and applied later. A GetPropertyValue made right after may still see the
                // old value.
                BeginInvoke(new Action(() =>
                {
                    SetPropertyValue(propertyName, propertyValue);
                }));

                return;
            }

            base.SetPropertyValue(propertyName, propertyValue);

            switch (propertyName)
            {
                case _OWNER_REMOVED:
                    break;

                case _EDITING_MODE:
                    // The value must be a bool: true resumes editing and false suspends it.
                    if ((bool)propertyValue)
                    {
                        psGrid1.ResumeEditing();
                    }
                    else
                    {
                        psGrid1.SuspendEditing();
                    }
                    break;

                case _SEARCH:
                    KeyValuePair<string, KeyValuePair<string, string>> whishedSearch = (KeyValuePair<string, KeyValuePair<string, string>>)propertyValue;
                    m_bLastSearchSuccessfull =
                        Search(whishedSearch.Key, whishedSearch.Value.Key, whishedSearch.Value.Value);
                    break;

                // 111465 : Synchronize stored variable with received value
                case _SYNCHRONIZED_STATE:
                    this.isSynchronized = (bool)propertyValue;
                    break;

                case _DATA_SOURCE_FILTERSET:
                    var dataFilters = propertyValue as Dictionary<string, string>;
                    if (dataFilters != null)
                        psGrid1.SetColumnFilters(dataFilters);
                    break;

                case _SHOW_COLUMN:
                    {
                        var itemNameToShow = propertyValue as string;
                        if (itemNameToShow != null)
                        {
                            psGrid1.ShowColumn(itemNameToShow);
                        }
                        break;
                    }
                case _HIDE_COLUMN:
                    {
                        var itemNameToHide = propertyValue as string;
                        if (itemNameToHide != null)
                        {
                            psGrid1.HideColumn(itemNameToHide);
                        }
                        break;
                    }
                case _SET_COLUMN_HEADER:
                    {
                        var info = propertyValue as object[];
                        // The header call needs exactly two entries, the column name and then the
                        // header text. Any other shape is ignored.
                        if (info != null && info.Length == 2)
                        {
                            psGrid1.SetColumnHeader(info[0] as string, info[1] as string);
                        }
                        break;
                    }

            }
        }

        /// <summary>
        /// GetPropertyValue
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public override object GetPropertyValue(string propertyName)
        {
            object rPropertyValue = null;
            if (propertyName != null)
            {
                switch (propertyName)
                {
                    // These values are computed from the grid on each call, not read from stored
                    // properties.
                    case _EXPAND_SUPPORTED:
                        rPropertyValue = ExpandCollapseSupported(); break;

                    case _SEARCH_SUPPORTED:
                        rPropertyValue = SearchSupported(); break;

                    case _LAST_SEARCH_SUCCESSFULL:
                        rPropertyValue = m_bLastSearchSuccessfull; break;

                    case _VISIBLE_COLUMNS_ORDER:
                        rPropertyValue = VisibleColumnsOrder(); break;

                    default:
                        rPropertyValue = base.GetPropertyValue(propertyName); break;
                }
            }
            return rPropertyValue;
        }

        //tk 68334
        /// <summary>
        /// Set the colors of the bars
        /// </summary>
        /// <param name="mainColor">Main color</param>
        /// <param name="darkColor">Second color</param>
        public void SetColors(Color mainColor, Color darkColor)
        {
            // tk 74082 set colors again only of there are different from previous ones
            if (!this.currentBarMainColor.Equals(mainColor) ||
                !this.currentBarDarkColor.Equals(darkColor))
            {
                this.currentBarMainColor = mainColor;
                this.currentBarDarkColor = darkColor;
                this.psGrid1.SetBarsColors(GridVisualStyles.Office2007Blue, Office2007ColorScheme.Custom, mainColor,
                                    darkColor);
            }

        }

        #region 56139
        /// <summary>
        /// Toggles on or off the location of expanders on caption records.
        /// </summary>
        /// <param name="bExpand">If true, expand all hierarchy , if no, collapse all</param>
        private void ExpandCollapseAll(bool bExpand)
        {
            if (bExpand)
            {
                psGrid1.ExpandAllGroups();
            }
            else
            {
                psGrid1.CollapseAllGroups();
            }
        }

        #endregion

        #region 58917 tk 56139

        /// <summary>
        /// Check if the grid can be expanded and collapsed 
        /// </summary>
        /// <returns></returns>
        protected bool ExpandCollapseSupported()
        {
            return this.psGrid1.CanExpandAndCollapse;
        }

        #endregion

        #region tk 74338

        /// <summary>
        /// The grid can be search for string pattern only when the hierarchy is flat
        /// </summary>
        protected bool SearchSupported()
        {
            return this.psGrid1.CanSearch;
        }
        #endregion

        #region tk 84438

        /// <summary>
        /// Search in the grid a pattern
        /// </summary>
        /// <param name="dataValue">data to search</param>
        /// <param name="columnName">column name where start the search from</param>
        /// <param name="strWay">direction of search : FromTop, FromSelected, SearchBackward</param>
        private bool Search(string dataValue, string columnName, string strWay)
        {
            bool bRes = false;
            // A null direction returns false without searching.
            if (strWay != null)
            {
                eSearchWay way = default(eSearchWay);
                try
                {
                    // If the direction text is not an eSearchWay name, the exception is swallowed
                    // and the search runs with default(eSearchWay), the member whose value is 0.
                    way = (eSearchWay)System.Enum.Parse(typeof(eSearchWay), strWay);
                }
                catch
                {
                    // effets de bords non traités -> exception si pas trouvé
                }

                bRes = psGrid1.Search(dataValue, columnName, way);
            }
            return bRes;
        }

        #endregion

        #region tk 84438

        /// <summary>
        /// Returns the actual visible columns order
        /// </summary>
        protected ColumnDescriptorCollection VisibleColumnsOrder()
        {
            return this.psGrid1.GetColumnOrder();
        }
        #endregion

        // tk 98390 : Called by HmiForm when cleaning all GUIs. To delete when HmiPanel can be deleted (graphics)
        public override void Unload()
        {
            // The panel is disposed before the base unload runs.
            base.Dispose();
            base.Unload();
        }

        // tk 60271
        /// <summary>
        /// Overriden for minimizing pointer motion (need to focus on windows then on the ps cell)
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSizeChanged(EventArgs e)
        {
            // The base size handling is posted to the message queue so it runs after the current
            // layout pass. Before the handle exists, it is not run at all.
            if (IsHandleCreated)
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    base.OnSizeChanged(e);
                }));
            }
        }

        /// <summary>
        /// ReSize the grid when the pannel is resized
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridPanel_Resize(object sender, EventArgs e)
        {
            // The grid is kept the same size as the panel on every resize, in addition to its Fill
            // docking.
            psGrid1.Height = this.Height;
            psGrid1.Width = this.Width;
        }

        #region Display Id handling

        /// <summary>
        /// Change the displayed value associated with a given display Id
        /// 
        /// </summary>
        /// <param name="displayValueArgs">Display value event arguments</param>
        public void SetCellValue(CellValueChangedEventArgs displayValueArgs)
        {
            if (InvokeRequired)
            {
                // BeginInvoke posts are handled in order, so successive cell updates from one
                // thread reach the grid in the order they were sent.
                this.BeginInvoke(new SetCellChangesInvoker(this.SetCellValue), displayValueArgs);
                return;
            }

            this.psGrid1.SetCellValue(displayValueArgs);
        }
        /// <summary>
        /// Change the displayed value associated with a given display Id
        /// 
        /// </summary>
        /// <param name="readOnlyValueArgs">CellValueChangedEventArgs event arguments</param>
        public void SetCellReadOnlyState(CellValueChangedEventArgs cellReadonlyChangedEventArgs)
        {
            if (InvokeRequired)
            {
                this.BeginInvoke(new SetCellChangesInvoker(this.SetCellReadOnlyState), cellReadonlyChangedEventArgs);
                return;
            }

            this.psGrid1.SetCellReadOnlyState(cellReadonlyChangedEventArgs, this.AllowModification);
        }

        /// <summary>
        /// One delegate type is shared by all the CellValueChangedEventArgs setters for marshalling
        /// them to the UI thread.
        /// </summary>
        private delegate void SetCellChangesInvoker(CellValueChangedEventArgs displayValueArgs);

        public void SetParameterReadOnly(List<string> parameterIdList, bool readOnly)
        {
            if (InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    this.SetParameterReadOnly(parameterIdList, readOnly);
                }));
                return;
            }

            this.psGrid1.SetParameterReadOnly(parameterIdList, readOnly, this.AllowModification);
        }

        public void SetDefaultAndRangeCells(CellValueChangedEventArgs cellDefaultAndRangeChangedEventArgs)
        {
            if (InvokeRequired)
            {
                this.BeginInvoke(new SetCellChangesInvoker(this.SetDefaultAndRangeCells), cellDefaultAndRangeChangedEventArgs);
                return;
            }

            this.psGrid1.SetDefaultAndRangeCells(cellDefaultAndRangeChangedEventArgs);
        }

        public void EnableDisableGrid(bool editingMode)
        {
            if (InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    EnableDisableGrid(editingMode);
                }));
                return;
            }

            // Disabling the grid blocks all user input on it, not only editing.
            this.psGrid1.Enabled = editingMode;
        }
        #endregion

        public void Build()
        {
            if (InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    Build();
                }));
                return;
            }

            this.Grid.BuildGridOnModification(this.currentDataSource);
        }

        public void Rebuild(Dictionary<NodeInfo, RowsInfo> newNodeInfo, Dictionary<NodeInfo, RowsInfo> originalNodeInfo)
        {
            if (InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    Rebuild(newNodeInfo, originalNodeInfo);
                }));
                return;
            }
            this.Grid.BuildGridOnGrpModified(newNodeInfo, originalNodeInfo);
        }

        public void RebuildOnGroupUpdate(Dictionary<NodeInfo, RowsInfo> updatedNodeInfo)
        {
            if (InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    RebuildOnGroupUpdate(updatedNodeInfo);
                }));
                return;
            }
            this.Grid.BuildGridOnUpdate(updatedNodeInfo, this.currentClientOwnerId, this.currentDataSource);
        }

        public void UpdateOnGroupRemoval(Dictionary<NodeInfo, RowsInfo> updatedNodeInfo)
        {
            if (InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    UpdateOnGroupRemoval(updatedNodeInfo);
                }));
                return;
            }
            this.Grid.BuildGridOnGrpRemoved(updatedNodeInfo);
        }

        public override void SetAllowModificationValue(bool allowModification)
        {
            base.SetAllowModificationValue(allowModification);

            // Every cell gets the new right, then the grid is refreshed so read-only colouring is
            // repainted at once.
            this.Grid.SetAllowModificationValueInIndividualCells(allowModification);
            this.Grid.Refresh();
        }

        public void SetParameterRowVisibility(object[] parameterVisibilityInfo)
        {
            try
            {
                if (InvokeRequired)
                {
                    // Unlike the other setters, this one waits synchronously for the UI thread, so
                    // the row state is applied before the call returns.
                    this.Invoke(new MethodInvoker(() =>
                    {
                        SetParameterRowVisibility(parameterVisibilityInfo);
                    }));
                }
                else
                {
                    // The array holds the parameter id at index 0 and a bool at index 1: true
                    // hides the row, false shows it. Shorter arrays are ignored.
                    if (parameterVisibilityInfo.Length >= 2)
                    {
                        var parameterId = parameterVisibilityInfo[0].ToString();
                        if (string.IsNullOrEmpty(parameterId))
                            return;

                        var rowToHide = new RowDescriptor(parameterId);

                        // A non-bool value at index 1 throws an InvalidCastException, and the
                        // catch rethrows it to the caller.
                        if ((bool)parameterVisibilityInfo[1])
                        {
                            psGrid1.HideRow(rowToHide);
                        }
                        else
                        {
                            psGrid1.ShowRow(rowToHide);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion
    }
}
