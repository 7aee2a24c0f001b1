/*
 * Places one sub-panel in a grid by panel id, starting column and row, and the number of columns
 * and rows it spans.
 */
using System;

namespace Operate.Common
{
    public class OperateSubPanels
    {
        public OperateSubPanels()
        {
        }

        public int Column { get; set; }

        public int Row { get; set; }

        public String PanelId { get; set; }

        public int ColumnSpan { get; set; }

        public int RowSpan { get; set; }
    }
}
