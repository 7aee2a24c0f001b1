using System.Collections.Generic;
using System.Windows.Forms;
using GUILibraryInterfaces.DataObjects.ParameterSelection;
using GUILibraryInterfaces.DialogBox;
using GUILibraryInterfaces.UIPresenter;

namespace CommonFmkHmiLib.Dialogs.ParameterSelection
{
    /// <summary>
    /// Dialog in which the user picks the parameters of a group: the parameters the group
    /// supports on the left, those it holds on the right, moved with Add and Remove. The group's
    /// mnemonic is the first user data; on OK the second item of Result lists the codes chosen.
    /// </summary>
    public class ParameterSelectionDialog : PSDialogBoxStandard
    {
        protected ListView lvSupportedParameters;
        protected ListView lvSelectedParamters;
        protected Button btnAdd;
        protected Button btnRemove;
        private string groupMnemo;

        public ParameterSelectionDialog()
        {
            lvSupportedParameters = CreateList("lvSupportedParameters", DockStyle.Left);
            lvSelectedParamters = CreateList("lvSelectedParamters", DockStyle.Fill);
            btnAdd = new Button { Name = "btnAdd", Text = ">>", Dock = DockStyle.Top };
            btnRemove = new Button { Name = "btnRemove", Text = "<<", Dock = DockStyle.Top };
            btnAdd.Click += (sender, e) => MoveItems(lvSupportedParameters, lvSelectedParamters);
            btnRemove.Click += (sender, e) => MoveItems(lvSelectedParamters, lvSupportedParameters);
            var buttons = new Panel { Name = "buttonsPanel", Dock = DockStyle.Left, Width = 50 };
            buttons.Controls.Add(btnRemove);
            buttons.Controls.Add(btnAdd);
            Controls.Add(lvSelectedParamters);
            Controls.Add(buttons);
            Controls.Add(lvSupportedParameters);
            Controls.SetChildIndex(CommandBar, 0);
            Name = "ParameterSelectionDialog";
        }

        public ParamSelectionHmiPresenter ParamSelectionHmiPresenter { get; protected set; }

        public override HMIPresenter CreateHMIPresenter(string id)
        {
            ParamSelectionHmiPresenter = new ParamSelectionHmiPresenter(id, this);
            return ParamSelectionHmiPresenter;
        }

        /// <summary>The first user data is the mnemonic of the group whose parameters are chosen.</summary>
        public override void SetUserData(params object[] userData)
        {
            base.SetUserData(userData);
            groupMnemo = userData != null && userData.Length > 0 ? userData[0] as string : null;
        }

        /// <summary>Asks the business side for the columns, the supported and the current parameters.</summary>
        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            lvSupportedParameters.Items.Clear();
            lvSelectedParamters.Items.Clear();
            var columns = PerformAction("GetColumnList", null) as IList<ColumnData>;
            SetColumns(lvSupportedParameters, columns);
            SetColumns(lvSelectedParamters, columns);
            var current = PerformAction("CurrentParameters", groupMnemo) as IList<RowData> ?? new List<RowData>();
            var selectedCodes = new HashSet<string>();
            foreach (RowData row in current)
            {
                lvSelectedParamters.Items.Add(CreateItem(row, columns));
                selectedCodes.Add(row.Code);
            }
            if (PerformAction("SupporteParameters", groupMnemo) is IList<SupportedRowData> supported)
            {
                foreach (SupportedRowData row in supported)
                {
                    if (!selectedCodes.Contains(row.Code))
                        lvSupportedParameters.Items.Add(CreateItem(row, columns));
                }
            }
        }

        /// <summary>Puts the codes of the chosen parameters in the second item of Result.</summary>
        protected override bool ValidateDialog()
        {
            var codes = new List<string>(lvSelectedParamters.Items.Count);
            foreach (ListViewItem item in lvSelectedParamters.Items)
                codes.Add(item.SubItems[0].Text);
            Result = new[] { Result[0], codes };
            return true;
        }

        /// <summary>Sends an action of the dialog to the business side; returns its result.</summary>
        protected virtual object PerformAction(string actionId, object arguments)
        {
            return ParamSelectionHmiPresenter?.SendPerformActionRequest(actionId, arguments);
        }

        private static ListView CreateList(string name, DockStyle dock)
        {
            return new ListView
            {
                Name = name,
                Dock = dock,
                Width = 300,
                View = View.Details,
                FullRowSelect = true,
                HideSelection = false
            };
        }

        private static void SetColumns(ListView list, IList<ColumnData> columns)
        {
            list.Columns.Clear();
            if (columns == null || columns.Count == 0)
            {
                list.Columns.Add("Code");
                return;
            }
            foreach (ColumnData column in columns)
            {
                int width;
                list.Columns.Add(column.Label ?? string.Empty, int.TryParse(column.ColumnWidth, out width) ? width : 70);
            }
        }

        /// <summary>A row with one cell a column: the code first, then the parameter attribute each column shows.</summary>
        private static ListViewItem CreateItem(RowData row, IList<ColumnData> columns)
        {
            var item = new ListViewItem(row.Code ?? string.Empty) { Tag = row };
            if (columns != null)
            {
                for (int i = 1; i < columns.Count; i++)
                    item.SubItems.Add(CellText(row, columns[i].MappedPMAttribute) ?? string.Empty);
            }
            return item;
        }

        private static string CellText(RowData row, string attribute)
        {
            switch (attribute)
            {
                case "Mnemo":
                    return row.Code;
                case "LongLabel":
                    return row.LongLabel;
                case "mbAddress":
                    return row.Address;
                default:
                    return row.BitLength;
            }
        }

        private static void MoveItems(ListView from, ListView to)
        {
            var moved = new List<ListViewItem>();
            foreach (ListViewItem item in from.SelectedItems)
                moved.Add(item);
            foreach (ListViewItem item in moved)
            {
                from.Items.Remove(item);
                to.Items.Add(item);
            }
        }
    }
}
