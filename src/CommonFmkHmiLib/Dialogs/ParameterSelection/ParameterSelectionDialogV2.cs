/*
 * Extends the parameter selection dialog so that, on validation, the names listed in the
 * selected-parameters view are sent in one request through a V2 presenter. CreateHMIPresenter must
 * run first so the presenter property holds a V2 presenter; otherwise the cast below gives null,
 * nothing is sent, and validation still succeeds.
 */
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.UIPresenter;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CommonFmkHmiLib.Dialogs.ParameterSelection
{
    public class ParameterSelectionDialogV2 : ParameterSelectionDialog
    {
        private System.ComponentModel.IContainer components;

        public ParameterSelectionDialogV2() : base()
        {
            InitializeComponent();
        }        

        public override HMIPresenter CreateHMIPresenter(string id)
        {
            ParamSelectionHmiPresenter = new ParameterSelectionV2HmiPresenter(id, this);
            return ParamSelectionHmiPresenter;
        }

        protected override bool ValidateDialog()
        {
            List<string> selectedParams = new List<string>(lvSelectedParamters.Items.Count);
            foreach (ListViewItem item in lvSelectedParamters.Items)
            {
                // SubItems[0] is the item's own first-column text, so only that column is
                // collected.
                selectedParams.Add(item.SubItems[0].Text);
            }
            (ParamSelectionHmiPresenter as ParameterSelectionV2HmiPresenter)?.AddOrRemoveParameters(selectedParams);
            // Returns true even when sending failed, because AddOrRemoveParameters swallows
            // exceptions.
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ParameterSelectionDialogV2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ParameterSelectionDialogV2";
            this.ResumeLayout(false);

        }
    }
}
