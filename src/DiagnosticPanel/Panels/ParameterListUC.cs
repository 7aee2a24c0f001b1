using System.Data;
using System.Windows.Forms;

namespace DiagnosticPanel.Panels
{
    /// <summary>
    /// The parameters recorded with a notification, in a read-only grid; below it, when asked,
    /// whether and when the notification was acknowledged.
    /// </summary>
    public class ParameterListUC : UserControl
    {
        private readonly DataGridView grid;
        private readonly Label acknowledgeLabel;
        private DataTable dataSource;
        private string acknowlodgeDateTime = string.Empty;
        private bool isAcknowlodge;

        public ParameterListUC()
        {
            grid = new DataGridView
            {
                Name = "grid",
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            acknowledgeLabel = new Label { Name = "acknowledgeLabel", Dock = DockStyle.Bottom, AutoSize = true, Visible = false };
            Controls.Add(grid);
            Controls.Add(acknowledgeLabel);
        }

        public DataTable DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                grid.DataSource = value;
            }
        }

        public bool DisplayAckDetails
        {
            get { return acknowledgeLabel.Visible; }
            set { acknowledgeLabel.Visible = value; }
        }

        public bool IsAcknowlodge
        {
            get { return isAcknowlodge; }
            set { isAcknowlodge = value; UpdateAcknowledgeText(); }
        }

        public string AcknowlodgeDateTime
        {
            get { return acknowlodgeDateTime; }
            set { acknowlodgeDateTime = value ?? string.Empty; UpdateAcknowledgeText(); }
        }

        private void UpdateAcknowledgeText()
        {
            acknowledgeLabel.Text = isAcknowlodge ? acknowlodgeDateTime : string.Empty;
        }
    }
}
