/*
 * Dialog that lists the parameters whose device conversion failed in a read-only grid bound to
 * FailedConversionData rows, and closes when OK is clicked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GUILibraryInterfaces.DialogBox;


namespace ATS48PlusServicesCommon.Dialogs
{
    public partial class DeviceConversionSummary : PSDialogBoxGeneric
    {
        #region Constructor

        public DeviceConversionSummary()
        {
            InitializeComponent();
            SetGridUi();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Binds only a non-empty List of FailedConversionData in the first slot; any other input
        /// leaves the grid unchanged, and exceptions are swallowed.
        /// </summary>
        public override void SetUserData(params object[] userData)
        {
            try
            {
                base.SetUserData(userData);
                if (userData != null && userData.Length != 0)
                {
                    List<ATS48PlusServicesCommon.DeviceConversionSummary.FailedConversionData> source = userData[0] as List<ATS48PlusServicesCommon.DeviceConversionSummary.FailedConversionData>;
                    if (source != null && source.Count > 0)
                    {
                        this.dgViewSummary.DataSource = source;
                        return;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Private Methods

        private void SetGridUi()
        {           
            // With column generation off, only the three designer columns show, each matched to a
            // row property by its DataPropertyName.
            this.dgViewSummary.AutoGenerateColumns = false;
            this.dgViewSummary.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI Semibold", 8.75f, FontStyle.Bold);
        }

        #endregion

        #region Events

        private void btn_ok_Click(object sender, EventArgs e)
        {
            base.CloseDialogBox();
        }

        #endregion
        

    }
}

namespace ATS48PlusServicesCommon.DeviceConversionSummary
{
    #region Public Implementation

    /// <summary>
    /// The property names must stay equal to the columns' DataPropertyName values ParameterCode,
    /// ParameterValue and FailureRemark, or those cells stay empty.
    /// </summary>
    public class FailedConversionData
    {
        public string ParameterCode { get; set; }

        public string ParameterValue { get; set; }

        public string FailureRemark { get; set; }
        
    }

    #endregion
}
