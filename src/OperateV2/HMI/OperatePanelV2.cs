/*
 * Builds the operate view as a resizable grid of child panels described by a layout model.
 * BuildLayout fetches the model through the OperatePanelHmiPresenterV2 made by CreateHMIPresenter,
 * so the presenter must exist before BuildLayout runs. setTableLayoutPanelProperties turns each
 * column and row size string into a table style. Each listed sub-panel is then laid out and placed
 * at its cell with its spans, and the finished SplitterTableLayoutPanel is added to this panel.
 */
using GUILibraryInterfaces.UIPresenter;
using Operate.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.FunctionalPanel;

namespace OperateV2.HMI
{
    public class OperatePanelV2 : GUILibraryInterfaces.FunctionalPanel.FunctionalPanel
    {
        public OperatePanelV2()
        {
            InitializeComponent();
        }

        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            BuildOperatePanel();
        }

        public override HMIPresenter CreateHMIPresenter(string id)
        {
            // Created on the first call and reused on later calls.
            return hmiPresenter ?? (hmiPresenter = new OperatePanelHmiPresenterV2(id, this));
        }

        private void BuildOperatePanel()
        {
            var operateTableLayout = ((OperatePanelHmiPresenterV2)hmiPresenter).GetOperateTableLayoutModel();

            // Column and row counts come from the model, and the style loops read that many size
            // strings.
            var opPanel = new SplitterTableLayoutPanel
            {
                ColumnCount = operateTableLayout.ColumnCount,
                RowCount = operateTableLayout.RowCount,
                Dock = DockStyle.Fill,
                CellBorderStyle = TableLayoutPanelCellBorderStyle.None,
                GrowStyle = TableLayoutPanelGrowStyle.AddRows,
                AutoSize = true
            };

            setTableLayoutPanelProperties(opPanel, operateTableLayout);

            foreach (var p in operateTableLayout.OperateSubPanelsList)
            {
                // Entries whose id does not resolve to a PanelContainer are skipped.
                var subPanel = GetPanel(p.PanelId) as PanelContainer;
                if (subPanel != null)
                {
                    // Each sub-panel builds its own layout, with an empty context, before it is
                    // placed.
                    subPanel.BuildLayout("");
                    var col = p.Column;
                    var row = p.Row;
                    var colSpan = p.ColumnSpan;
                    var rowSpan = p.RowSpan;

                    subPanel.Dock = DockStyle.Fill;
                    subPanel.BorderStyle = BorderStyle.None;
                    subPanel.Padding = new Padding(5);
                    // Placed at its cell, then given its spans; for example, a column span of 2 at
                    // column 0 covers columns 0 and 1.
                    opPanel.Controls.Add(subPanel, col, row);
                    opPanel.SetColumnSpan(subPanel, colSpan);
                    opPanel.SetRowSpan(subPanel, rowSpan);
                }
            }

            // Added only after all cells are filled.
            Controls.Add(opPanel);
        }

        private void setTableLayoutPanelProperties(SplitterTableLayoutPanel operatePanel,
            OperateTabLayoutModel operateTableLayout)
        {
            // Cleared so that the style list ends up with exactly one entry per column.
            operatePanel.ColumnStyles.Clear();

            for (var i = 0; i < operatePanel.ColumnCount; i++)
            {
                // ColumnList needs at least ColumnCount entries, and fewer entries throw an index
                // error.
                var colum = operateTableLayout.ColumnList[i];

                // Size strings map as follows: "Auto" (case-sensitive) sizes to content, "30*"
                // becomes 30 percent, and "120" becomes 120 pixels. Any other text makes int.Parse
                // throw.
                if (colum.Equals("Auto"))
                {
                    operatePanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                }
                else if (colum.EndsWith("*"))
                {
                    var val = int.Parse(colum.Remove(colum.Length - 1));
                    operatePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, val));
                }
                else
                {
                    var val = int.Parse(colum);
                    operatePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, val));
                }
            }

            operatePanel.RowStyles.Clear();

            for (var i = 0; i < operatePanel.RowCount; i++)
            {
                // Rows follow the same rules, with RowList read up to RowCount.
                var row = operateTableLayout.RowList[i];

                if (row.Equals("Auto"))
                {
                    operatePanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }
                else if (row.EndsWith("*"))
                {
                    var val = int.Parse(row.Remove(row.Length - 1));
                    operatePanel.RowStyles.Add(new RowStyle(SizeType.Percent, val));
                }
                else
                {
                    var val = int.Parse(row);
                    operatePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, val));
                }
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OperatePanelV2));
            base.SuspendLayout();
            resources.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(230, 230, 230);
            base.Name = "OperatePanelV2";
            base.PSBackColor.AttributeName = "";
            base.PSBackColor.AttributeType = "";
            base.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.READ_WRITE;
            base.PSVisible.AttributeName = "";
            base.PSVisible.AttributeType = "";
            base.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.READ_WRITE;
            base.PSWidgetIdentifer.AttributeName = "";
            base.PSWidgetIdentifer.AttributeType = "";
            base.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.READ_WRITE;
            base.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Created in InitializeComponent and disposed in Dispose.
        /// </summary>
        private IContainer components;
    }
}
