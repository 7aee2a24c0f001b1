/*
 * Shows one time slot's number, time range, days, exception group and season as labels on a white
 * panel. Callers can change the color of the surrounding panel to frame the summary.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace CommonDtmControls.CustomControls
{
    public partial class TimeSlotSummaryControl : UserControl
    {
        #region Constructors

        public TimeSlotSummaryControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// A missing slot number shows blank, while every other missing field shows the
        /// FieldSeparatorHyphen resource; any exception while setting the labels is caught and
        /// ignored.
        /// </summary>
        public void SetSummaryData(string slotNumber, string slotTimeRange, string slotDays,
            string exceptionValues, string seasonValues)
        {
            try
            {
                LblSlotNumber.Text = string.IsNullOrEmpty(slotNumber) ? string.Empty : slotNumber;
                LblSlotTime.Text = string.IsNullOrEmpty(slotTimeRange) ? Properties.Resources.FieldSeparatorHyphen : slotTimeRange;
                LblSlotDays.Text = string.IsNullOrEmpty(slotDays) ? Properties.Resources.FieldSeparatorHyphen : slotDays;
                LblExeceptionValue.Text = string.IsNullOrEmpty(exceptionValues) ? Properties.Resources.FieldSeparatorHyphen : exceptionValues;
                LblSeasonValue.Text = string.IsNullOrEmpty(seasonValues) ? Properties.Resources.FieldSeparatorHyphen : seasonValues;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The white inner panel covers most of this panel, so the color appears as a thin frame
        /// around it.
        /// </summary>
        public void SetOverviewPanelColor(Color color)
        {
            try
            {
                if (OveriviewPanel != null)
                {
                    OveriviewPanel.BackColor = color;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
