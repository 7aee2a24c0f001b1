using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using SYSATIX.PrintManager.Services;
using GUILibraryInterfaces.DialogBox;

namespace SYSATIX.PrintManagerScreen.display
{
    /// <summary>
    /// "printManagerScreen" dialog box class providing printing GUI functionalities
    /// </summary>
    internal class PrintManagerScreen : PSDialogBoxStandard
    {
        #region Child classes

        /// <summary>
        /// Data structure associated on each tree node stored on "printableDatasTreeView"
        /// and storing some attributes associated to each registered 
        /// <see cref="SYSATIX.PrintManager.Services.PrintableDataSet"/> or
        /// <see cref="SYSATIX.PrintManager.Services.PrintableDataElement"/> : slectio state ...
        /// </summary>
        private class PrintableDatasTreeViewNodeData
        {
            protected const string _ErrorMsgInvalidPrintableDataElement = "{0}-{1} : the given printable data element (parameter \"{2}\") is not the one managed by this instance : \"{3}\" is not valid, \"{4}\" is expected.";
            protected const string _ErrorMsgNullParameter = "{0}-{1} : null is not allowed for parameter : \"{2}\".";
            protected const string _FunctionNamePrintableDatasTreeViewNodeData = "PrintableDatasTreeViewNodeData";
            protected const string _FunctionNameUpdateTreeNodeFromPrintableDataElementSelectedState = "UpdateTreeNodeFromPrintableDataElementSelectedState";
            protected const string _ParameterNameChangedElement = "changedElement";
            protected const string _ParameterNameMyElement = "myElement";
            protected const string _ParameterNameMyElementTreeNode = "myElementTreeNode";

            #region Private attributes

            /// <summary>
            /// The <see cref="SYSATIX.PrintManager.Services.PrintableDataElement"/> nested tree structure
            /// of the PrintableDataSet
            /// </summary>
            private readonly PrintableDataElement printableDataElement;

            /// <summary>
            /// The <see cref="TreeNode"/> associated to this node
            /// </summary>
            private readonly TreeNode treeNode;

            #endregion

            #region Manage attributes

            /// <summary>
            /// X<see cref="SYSATIX.PrintManager.Services.PrintableDataElement"/> associated to this node
            /// </summary>
            public PrintableDataElement MyPrintableDataElement
            {
                get { return printableDataElement; }
            }

            #endregion

            #region Constructor

            /// <summary>
            /// Constructor preset all node datas to be processed in a dedicated tree view
            /// </summary>
            /// <param name="myElement">
            /// The associated <see cref="SYSATIX.PrintManager.Services.PrintableDataElement"/>
            /// </param>
            /// <param name="myElementTreeNode">
            /// The <see cref="TreeNode"/> tree node associated to this data structure
            /// </param>
            public PrintableDatasTreeViewNodeData(PrintableDataElement myElement, TreeNode myElementTreeNode)
            {
                printableDataElement = myElement;
                treeNode = myElementTreeNode;
            }

            #endregion

            #region Public behavior

            /// <summary>
            /// <see cref="SYSATIX.PrintManager.Services.PrintableDataElement.selectedStateChangedEvent"/>
            /// callback : allow to synchronize in real-time the node selection
            /// on the tree view from the corresponding
            /// <see cref="SYSATIX.PrintManager.Services.PrintableDataElement"/>
            /// </summary>
            /// <param name="changedElement">
            /// The modified <see cref="SYSATIX.PrintManager.Services.PrintableDataElement"/>
            /// </param>
            /// <param name="isSelected">The associated element new selected state</param>
            public void UpdateTreeNodeFromPrintableDataElementSelectedState(PrintableDataElement changedElement, bool isSelected)
            {
                // Assigning Checked only when it differs avoids a redundant AfterCheck. A change
                // made here raises AfterCheck with Action Unknown, which the tree handler ignores,
                // so the node and the element do not bounce updates back and forth.
                if ( treeNode.Checked != isSelected )
                    treeNode.Checked = isSelected;
            }

            #endregion
        }

        #endregion

        protected const string _ErrorMsgNoPrintableDataSetContextManager = "{0}-{1} : no PrintableDataSetContextManager available.";
        protected const string _FunctionNameBuildLayout = "BuildLayout";
        protected const string _ParameterNameMyPrintableDataSetManager = "myPrintableDataSetManager";

        #region Private attributes

        /// <summary>
        /// Snapshot of each element's selection when the tree was built, keyed by Id followed by
        /// Title. It is static, so every instance of this dialog shares it. Keys are only ever
        /// added during a build and the whole map is emptied on release, so it holds only the last
        /// build's entries.
        /// </summary>
        private static Dictionary<string, bool> checkStatusDictionary = new Dictionary<string, bool>();
        // Dialog box content table layout panel
        private System.Windows.Forms.TableLayoutPanel layoutPanel;

        private PrintableDataSetContextManager printableDataSetContextManager;

        // Dialog box #1 tree view managing available PrintableDatas to be printed
        private System.Windows.Forms.TreeView printableDatasTreeView;

        // Trace that changes can applied (when click ok)
        private bool _areChangesApplied;

        #endregion

        #region Public attributes

        // PrintableDataSetContextManager property name property model
        public readonly string printableDataSetContextManagerProperty = "PrintableDataSetContextManager";

        #endregion

        #region Constructor

        /// <summary>
        /// Do nothing more than base class (PSDialogBoxStandard) constructor
        /// </summary>
        public PrintManagerScreen()
        {
            // Build screen layout
            InitializeComponent();
        }

        #endregion

        #region PrintableDatas TreeView management

        /// <summary>
        /// Build datas (from printableDataSetContextManager)
        /// listing available PrintableDatas used to construct
        /// the printableDatasTreeView
        /// </summary>
        protected void BuildPrintableDatasTreeView()
        {
            // First get PrintableDataSetContext storing printable datas to display
            PrintableDataSetContext currentContext = printableDataSetContextManager.ActivatedContext;
            // With no activated context the tree stays empty, and ExpandAll below has nothing to
            // expand.
            if ( currentContext != null )
            {
                // Then iterate throw PrintableDataSet
                IList<PrintableDataSet> rootPrintableDataSetList = currentContext.RootPrintableDataSetList;
                int nbRootPrintableDataSetToIterate = rootPrintableDataSetList.Count;
                TreeNode rootPrintableDataSetNode;
                for ( int rootPrintableDataSetIndex = 0; rootPrintableDataSetIndex < nbRootPrintableDataSetToIterate; ++rootPrintableDataSetIndex )
                {
                    rootPrintableDataSetNode = _BuildPrintableDataSetTreeViewNodes(rootPrintableDataSetList[rootPrintableDataSetIndex]);
                    if ( rootPrintableDataSetNode != null )
                    {
                        printableDatasTreeView.Nodes.Add(rootPrintableDataSetNode);
                    }
                }
            }

            // finish by extending all nodes
            printableDatasTreeView.ExpandAll();
        }


        /// <summary>
        /// Remove datas from printableDatasTreeView and clear
        /// the stored check states
        /// </summary>
        protected void ReleasePrintableDatasTreeView()
        {
            _DetachPrintableDatasTreeViewNodes(printableDatasTreeView.Nodes);
            printableDatasTreeView.Nodes.Clear();
            // The snapshot is dropped here, so any reset has to happen before this call, as
            // DestroyLayout does.
            checkStatusDictionary.Clear();
        }

        /// <summary>
        /// Unsubscribe each node data from its element selectedStateChangedEvent
        /// </summary>
        /// <param name="nodes">Tree nodes to process recursively</param>
        private static void _DetachPrintableDatasTreeViewNodes(TreeNodeCollection nodes)
        {
            foreach ( TreeNode node in nodes )
            {
                PrintableDatasTreeViewNodeData nodeData = (PrintableDatasTreeViewNodeData)node.Tag;
                nodeData.MyPrintableDataElement.selectedStateChangedEvent -= new PrintableDataElement.SelectedStateChangedHandler(nodeData.UpdateTreeNodeFromPrintableDataElementSelectedState);
                _DetachPrintableDatasTreeViewNodes(node.Nodes);
            }
        }

        #endregion

        #region PrintableDatas and TreeView managements
        /// <summary>
        /// Construct treeView datas and synchronization with provided
        /// printable datas set by instanciation of
        /// <see cref="SYSATIX.PrintableDataSet"/>
        /// </summary>
        /// <param name="printableDataSet">Element providing TreeView datas</param>
        /// <returns>The tree view root node associated to these datas</returns>
        protected static TreeNode _BuildPrintableDataSetTreeViewNodes(PrintableDataSet printableDataSet)
        {
            // Null means nothing to show, and BuildPrintableDatasTreeView then adds no root node
            // for this set.
            TreeNode printableDataSetTreeViewNode = null;

            // Iterate only through enabled elements
            if ( printableDataSet.IsEnabled  &&  printableDataSet.HasPrintableDatas )
            {
                // First get elements to be printed
                PrintableDataGroup rootPrintableDataElement = printableDataSet.RootPrintableDataElement;
                // Same filter as in ResetPrintableDataCheckStatus. The two must stay in step, or a
                // reset would miss or add elements compared to the snapshot.
                if ( rootPrintableDataElement != null  &&  rootPrintableDataElement.IsEnabled )
                {
                    // build nested tree view nodes from printable datas nested tree structure
                    printableDataSetTreeViewNode = _BuildPrintableDataTreeViewNodes(rootPrintableDataElement);
                }
            }

            return printableDataSetTreeViewNode;
        }


        /// <summary>
        /// Construct treeView datas and synchronization with provided
        /// printable datas element by instanciation of
        /// <see cref="SYSATIX.PrintableDataElement"/>
        /// </summary>
        /// <param name="printableDataElement">Element providing TreeView datas</param>
        /// <returns>The tree view node associated to these datas</returns>
        protected static TreeNode _BuildPrintableDataTreeViewNodes(PrintableDataElement printableDataElement)
        {
            TreeNode printableDataElementTreeNode = null;

            // Iterate only through enabled elements
            if ( printableDataElement.IsEnabled  &&  printableDataElement.Owner.IsEnabled )
            {
                // First create the node matching element itself
                printableDataElementTreeNode = new TreeNode(printableDataElement.Title);

                // store various datas on this node (selection state...)
                PrintableDatasTreeViewNodeData printableDatasTreeViewNodeData = new PrintableDatasTreeViewNodeData(printableDataElement, printableDataElementTreeNode);
                // The AfterCheck handler casts Tag to this type without a check, so every node
                // added to the tree must carry this data.
                printableDataElementTreeNode.Tag = printableDatasTreeViewNodeData;

                // Manage private activate behavior
                printableDataElementTreeNode.Checked = printableDataElement.IsSelected;
                // Id and Title are joined with nothing between them, so two elements whose
                // concatenations match share one entry. Only the first one met keeps its state,
                // and on reset both get that state.
                string printableDataId = printableDataElement.Id + printableDataElement.Title;
                // The first value recorded for a key wins. A duplicate key later in the same build
                // neither throws nor overwrites the earlier snapshot.
                if ( ! checkStatusDictionary.ContainsKey( printableDataId ) )
                {
                    // Recorded before any user action, this is the state Cancel or an unconfirmed
                    // close puts back.
                    checkStatusDictionary.Add( printableDataId, printableDataElement.IsSelected );
                }
                // synchronize tick/untick actions on tree view node (performed from user interface)
                // application to printabledata element selected state
                printableDataElement.selectedStateChangedEvent += new PrintableDataElement.SelectedStateChangedHandler(printableDatasTreeViewNodeData.UpdateTreeNodeFromPrintableDataElementSelectedState);

                // Then iterate on enabled childs
                IList<PrintableDataElement> childs = printableDataElement.Childs;
                int nbTotalChilds = childs.Count;
                for ( int childIndex = 0 ; childIndex < nbTotalChilds ; ++childIndex )
                {
                    PrintableDataElement childElement = childs[childIndex];
                    // A child is visited only if enabled and its owner has printable datas.
                    // ResetPrintableDataNodes uses the same test, so a reset reaches the same
                    // elements that were snapshotted.
                    if ( childElement.IsEnabled  &&  childElement.Owner.HasPrintableDatas )
                    {
                        // build nested tree view nodes from printable data
                        // nested tree structure
                        TreeNode childElementTreeNode = _BuildPrintableDataTreeViewNodes(childElement);
                        if ( childElementTreeNode != null )
                        {
                            printableDataElementTreeNode.Nodes.Add(childElementTreeNode);
                        }
                    }
                }
            }

            return printableDataElementTreeNode;
        }

        #endregion

        #region Initialize screen layout
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintManagerScreen));

            this.layoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.printableDatasTreeView = new System.Windows.Forms.TreeView();

            this.layoutPanel.SuspendLayout();
            this.SuspendLayout();

            // Dialog box content table layout ...
            resources.ApplyResources(this.layoutPanel, "layoutPanel");
            this.layoutPanel.Controls.Add(this.printableDatasTreeView, 0, 0);
            this.layoutPanel.Name = "layoutPanel";

            // Printable datas tree view ...
            this.printableDatasTreeView.CheckBoxes = true;
            resources.ApplyResources(this.printableDatasTreeView, "printableDatasTreeView");
            this.printableDatasTreeView.Name = "printableDatasTreeView";
            this.printableDatasTreeView.AfterCheck += new TreeViewEventHandler(this._PrintableDatasTreeViewItemSelection);
            
            // ... and content panel
            this.Controls.Add(this.layoutPanel);
            this.Name = "PrintManagerScreen";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.EQ;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.EQ;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.EQ;
            resources.ApplyResources(this, "$this");
            this.Controls.SetChildIndex(this.layoutPanel, 0);

            this.layoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        
        #region Manage behavior when user select/unselect an existing item

        /// <summary>
        /// Callback to manage tick/untick action performed by user interface on each TreeView item
        /// </summary>
        /// <param name="sender">the triggered treeview</param>
        /// <param name="eventDatas">Datas associated to event</param>
        private void _PrintableDatasTreeViewItemSelection(object sender, TreeViewEventArgs eventDatas)
        {
            // only process action relative to user interface
            if ( eventDatas.Action != TreeViewAction.Unknown )
            {
                TreeNode printableDataTreeNode = eventDatas.Node;
                PrintableDatasTreeViewNodeData printableDatasTreeViewNodeData = (PrintableDatasTreeViewNodeData)printableDataTreeNode.Tag;

                // Writing IsSelected raises selectedStateChangedEvent, which calls back into the
                // node data. The node already holds this value, so that callback changes nothing.
                printableDatasTreeViewNodeData.MyPrintableDataElement.IsSelected = printableDataTreeNode.Checked;
            }
        }

        #endregion

        #region Interface implementation

        /// <summary>
        /// <para>From IBaseScreen - Called when the dialog is displayed</para>
        /// <para>We initialize the Screen</para>
        /// </summary>
        public override void BuildLayout(string context)
        {
            // Handlers are added on each BuildLayout and removed in DestroyLayout, so the two
            // calls have to stay paired to avoid stacking Click handlers.
            HandleCommandBarButtonEvents(true);
            base.BuildLayout(context);

            // Reset on every display, so a previous OK does not carry over and skip the restore on
            // the next close.
            _areChangesApplied = false;
            // The cast throws if the property holds another type. If it is null, the dereference
            // in BuildPrintableDatasTreeView throws.
            printableDataSetContextManager = (PrintableDataSetContextManager)GetPropertyValue(this.printableDataSetContextManagerProperty);

            SuspendLayout();
            layoutPanel.SuspendLayout();

            printableDatasTreeView.SuspendLayout();
            // Building while layout is suspended avoids relayout for each node added.
            BuildPrintableDatasTreeView();
            printableDatasTreeView.ResumeLayout();

            layoutPanel.ResumeLayout();
            ResumeLayout();
        }

        private void HandleCommandBarButtonEvents(bool subscribe)
        {
            if (subscribe)
            {
                this.CommandBar.buttonCancel.Click += new System.EventHandler(ButtonCancel_Click);
                this.CommandBar.buttonOK.Click += new System.EventHandler(ButtonOk_Click);
            }
            else
            {
                this.CommandBar.buttonCancel.Click -= new System.EventHandler(ButtonCancel_Click);
                this.CommandBar.buttonOK.Click -= new System.EventHandler(ButtonOk_Click);
            }
        }

        private void ButtonCancel_Click(object sender, System.EventArgs e)
        {
            // Selections are put back right away. The tree follows through each element's
            // selectedStateChangedEvent.
            ResetPrintableDataCheckStatus();
        }

        private void ButtonOk_Click(object sender, System.EventArgs e)
        {
            // Only marks the changes as confirmed. Selections were already applied live as the
            // user ticked them.
            _areChangesApplied = true;
        }

        private void ResetPrintableDataCheckStatus()
        {
            if (this.printableDataSetContextManager.ActivatedContext != null)
            {
                IList<PrintableDataSet> rootPrintableDataSetList = this.printableDataSetContextManager.ActivatedContext.RootPrintableDataSetList;
                for (int rootPrintableDataSetIndex = 0; rootPrintableDataSetIndex < rootPrintableDataSetList.Count; rootPrintableDataSetIndex++)
                {
                    PrintableDataSet printableDataSet = rootPrintableDataSetList[rootPrintableDataSetIndex];
                    // Iterate only through enabled elements
                    if (printableDataSet.IsEnabled && printableDataSet.HasPrintableDatas)
                    {
                        // First get elements to be printed
                        PrintableDataGroup rootPrintableDataElement = printableDataSet.RootPrintableDataElement;
                        if (rootPrintableDataElement != null && rootPrintableDataElement.IsEnabled)
                        {
                            // restore selection states from printable datas nested tree structure
                            ResetPrintableDataNodes(rootPrintableDataElement);
                        }
                    }
                }
            }
        }

        private void ResetPrintableDataNodes(PrintableDataElement dataElement)
        {
            // Iterate only through enabled elements
            if (dataElement.IsEnabled && dataElement.Owner.IsEnabled)
            {
                string dataElementID = dataElement.Id + dataElement.Title;
                if (checkStatusDictionary.ContainsKey(dataElementID))
                {
                    // Elements with no snapshot entry, such as ones enabled after the build, keep
                    // their current state.
                    dataElement.IsSelected = checkStatusDictionary[dataElementID];
                }
                // Then iterate on enabled childs
                IList<PrintableDataElement> childs = dataElement.Childs;
                int nbTotalChilds = childs.Count;
                for (int childIndex = 0; childIndex < nbTotalChilds; ++childIndex)
                {
                    PrintableDataElement childElement = childs[childIndex];
                    if (childElement.IsEnabled && childElement.Owner.HasPrintableDatas)
                    {
                        // restore selection states from printable data
                        // nested tree structure
                        ResetPrintableDataNodes(childElement);
                    }
                }
            }
        }
        
        /// <summary>
        /// <para>From IBaseScreen - Called when the screen is suppressed (after OnBeforeClose)</para>
        /// </summary>
        public override void DestroyLayout()
        {
            // Handlers are detached first so that no Click can arrive while the screen is being
            // torn down.
            HandleCommandBarButtonEvents(false);
            // Any close without OK, including Cancel, which has already restored once, restores
            // again. Repeating it is harmless because the same snapshot values are applied.
            if (! _areChangesApplied)
            {
                // This must run before ReleasePrintableDatasTreeView, because that call empties
                // the snapshot the reset reads.
                ResetPrintableDataCheckStatus();
            }
            SuspendLayout();
            layoutPanel.SuspendLayout();

            // Clear tree view datas
            printableDatasTreeView.SuspendLayout();
            ReleasePrintableDatasTreeView();
            printableDatasTreeView.ResumeLayout();

            layoutPanel.ResumeLayout();
            ResumeLayout();

            // Release dialog parent resources (destroy widgets)
            base.DestroyLayout();
        }

        #endregion
    }
}
