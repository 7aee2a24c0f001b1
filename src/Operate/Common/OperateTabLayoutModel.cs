/*
 * Grid layout of a tab: row and column counts, sub-panel placements (an empty list at first), and
 * column and row string lists that stay null until assigned.
 */
using System;
using System.Collections.Generic;

namespace Operate.Common
{
    public class OperateTabLayoutModel
    {
        public int ColumnCount { get; set; }

        public int RowCount { get; set; }

        public List<OperateSubPanels> OperateSubPanelsList = new List<OperateSubPanels>();

        public IList<String> ColumnList;

        public IList<String> RowList;
    }
}
