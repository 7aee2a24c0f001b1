/*
 * Shows a dialog that lists parameter differences in a grid, with wording chosen by the kind of
 * comparison. SetConfiguration reads a port id and the first Model element from its XML, finds the
 * parameter manager brick with a matching port, loads the model when absent, and hands port and
 * model id to the grid. SetUserData sets the messages and column headers. The other public methods
 * forward data sources, headers and filters to the grid. The OK button writes OK into the dialog
 * result before closing.
 */
using GUILibrary.Controls;
using GUILibrary.Controls.Syncfusion;
using GUILibraryInterfaces.Common.PropertyModel;
using GUILibraryInterfaces.DialogBox;
using GUIDeviceLibrary.Properties;
using ParametersManager.Architecture;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace GUIDeviceLibrary.Compare
{
    /// <summary>
    /// Class to show compare result differences.
    /// </summary>
    public class CompareResult : PSDialogBoxGeneric
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Holds the differences; every data, filter and header call on this dialog is delegated to
        /// it.
        /// </summary>
        private ExtGUILibrary.Controls.Syncfusion.ExtPSGridGrouping.ExtPSGridGrouping grid;
        private Label lblInfo;
        private Button btnOK;
        private Panel panel1;
        private Label label1;

        /// <summary>
        /// Initializes a new instance of the <see cref="CompareResult"/> class.
        /// </summary>
        public CompareResult()
        {
            this.InitializeComponent();
        }

        public override void SetKernel(ArchitectureLayer.Architecture.IKernel kernel)
        {
            base.SetKernel(kernel);
            // The grid is given the same kernel as the dialog.
            this.grid.SetKernel(kernel);
        }

        /// <summary>
        /// Method to set the messages for the kind of compare (store, upload or import)
        /// and the grid column headers.
        /// </summary>
        /// <param name="userData">The compare kind</param>
        public override void SetUserData(params object[] userData)
        {
            // The first argument selects the messages; any other value, or no argument, leaves
            // both labels as loaded from the designer resources.
            if (userData != null && userData.Length != 0)
            {
                if (userData[0].ToString().Equals("DOWNLOAD_COMPARE"))
                {
                    this.lblInfo.Text = Resources.Message_StoreCompare;
                    this.label1.Text = Resources.Message_TryStore;
                }
                else if (userData[0].ToString().Equals("UPLOAD_COMPARE"))
                {
                    this.lblInfo.Text = Resources.Message_UploadCompare;
                    this.label1.Text = "";
                }
                else if (userData[0].ToString().Equals("IMPORT_COMPARE"))
                {
                    this.lblInfo.Text = Resources.Message_ImportCompare;
                    this.label1.Text = Resources.Message_TryImport;
                }
            }


            // Headers are reset on every call, with project for current values and device for
            // compared values.
            this.SetColumnHeader("CurrentValue", Resources.ColumnName_Project);
            this.SetColumnHeader("CompareValue", Resources.ColumnName_Device);

            // Import mode is recognized from the prompt set above, and the compared column then
            // names the imported project instead of the device.
            if (this.label1.Text == Resources.Message_TryImport)
            {
                this.SetColumnHeader("CompareValue", Resources.HeaderColumnName_ImportProject);
            }

            base.SetUserData(userData);
        }

        /// <summary>
        /// Method to load the parameter model described in the configuration and set it to the grid.
        /// </summary>
        /// <param name="buffer"></param>
        public override void SetConfiguration(string buffer)
        {
            // All three values have to be found for anything to load; otherwise the grid is left
            // unconfigured.
            string id = null;
            string modelId = null;
            string modelDesc = null;
            XmlDocument xmlDoc = new XmlDocument();
            if (!string.IsNullOrEmpty(buffer))
            {
                if (!xmlDoc.Equals(string.Empty))
                {
                    xmlDoc.InnerXml = buffer;
                    // Only the first ParameterManagerPortId element is read, and its value
                    // attribute gives the port id to match.
                    XmlNodeList nodeList = xmlDoc.GetElementsByTagName("ParameterManagerPortId");
                    if (nodeList.Count > 0)
                    {
                        XmlAttribute idAttribute = nodeList[0].Attributes["value"];

                        if (idAttribute != null)
                        {
                            id = idAttribute.Value;
                        }
                    }

                    // Only the first Model element is read; its id names the model, and its outer
                    // XML is the description loaded into the port.
                    XmlNodeList nodeList2 = xmlDoc.GetElementsByTagName("Model");
                    if (nodeList2.Count > 0)
                    {
                        XmlAttribute modelAttribute = nodeList2[0].Attributes["id"];

                        if (modelAttribute != null)
                        {
                            modelId = modelAttribute.Value;
                        }

                        modelDesc = nodeList2[0].OuterXml;
                    }
                }
            }

            if (id != null && modelId != null && modelDesc != null)
            {
                IParametersManagerPort parametersManagerPort = null;
                // The first brick whose port id equals the configured id is used; when none
                // matches, nothing is loaded.
                foreach (ParametersManagerBrick manager in this.kernel.ElementsProvider.GetElements<ParametersManagerBrick>())
                {
                    if (manager.parameterManagerPort.PMId == id)
                    {
                        parametersManagerPort = manager.parameterManagerPort;
                        break;
                    }
                }

                if (parametersManagerPort != null)
                {
                    // The model is loaded only when the port does not already hold it, so an
                    // existing model is reused.
                    if (parametersManagerPort.GetModel(modelId) == null)
                    {
                        parametersManagerPort.LoadModelFromResource(modelDesc, null);
                    }

                    this.SetConfigurationPM(parametersManagerPort, modelId);
                }
            }
        }

        private void SetConfigurationPM(IParametersManagerPort paramManagerPort, string modelId)
        {
            this.grid.SetConfigurationPM(paramManagerPort, modelId);
        }

        /// <summary>
        /// Method to set the data source for the grid.
        /// </summary>
        /// <param name="port">The parameter manager port.</param>
        /// <param name="modelId">The<see cref="ParametersManager.Valorizations.Model.IModel.Id">model</see> from which parameters need to be shown.</param>
        public void SetDataSourcePM(IParametersManagerPort port, string modelId)
        {
            // Unlike SetConfiguration, the caller supplies the port directly and no model is
            // loaded here.
            this.grid.SetDataSourcePM(port, modelId);
        }

        /// <summary>
        /// Method to set grid column header name.
        /// </summary>
        /// <param name="columnID">The column id.</param>
        /// <param name="coulmnName">The column name.</param>
        public virtual void SetColumnHeader(string columnID, string coulmnName)
        {
            this.grid.SetColumnHeader(columnID, coulmnName);
        }

        /// <summary>
        /// Method to set the filter to dispaly the IO records.
        /// </summary>
        /// <param name="dataSetId">The id of the dispaly data filter
        /// (IO/LabelName).</param>
        public void SelectDisplayedData(string dataSetId)
        {
            this.grid.SelectDisplayedData(dataSetId);
        }

        /// <summary>
        /// Method to set the grid column filter.
        /// </summary>
        /// <param name="filters">The dictionary that holds grid column filters.</param>
        public void SetFilterData(Dictionary<string, string> filters)
        {
            // Column widths are recomputed after the new filters are applied.
            this.grid.SetColumnFilters(filters);
            this.grid.ResizeAllColumns();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The result is written before closing, so it is already OK when the dialog goes away.
            this.ValidateDialog();
            this.CloseDialogBox();
        }

        /// <summary>
        /// Method to set the dialog result to OK.
        /// </summary>
        protected void ValidateDialog()
        {
            ((object[])this.Result)[0] = new object[] { "OK" };
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The component container is disposed only on explicit disposal; the base dialog then
            // releases its own resources.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support -
        /// do not modify the contents of this method
        /// with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GUIDeviceLibrary.Compare.CompareResult));
            this.grid = new ExtGUILibrary.Controls.Syncfusion.ExtPSGridGrouping.ExtPSGridGrouping();
            this.lblInfo = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // grid
            // 
            this.grid.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.grid, "grid");
            this.grid.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Office2007Blue;
            this.grid.InvalidateAllWhenListChanged = false;
            this.grid.Name = "grid";
            this.grid.PropertyObjectType = null;
            this.grid.PSText.AttributeName = "";
            this.grid.PSText.AttributeType = "";
            this.grid.PSText.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Read;
            this.grid.ReadOnlyCellBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(217)))), ((int)(((byte)(217)))));
            this.grid.ReadOnlyColumnBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(217)))), ((int)(((byte)(217)))));
            this.grid.UseDefaultsForFasterDrawing = true;
            // 
            // lblInfo
            // 
            resources.ApplyResources(this.lblInfo, "lblInfo");
            this.lblInfo.Name = "lblInfo";
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.grid);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // CompareResult
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblInfo);
            resources.ApplyResources(this, "$this");
            this.Name = "CompareResult";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Read;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Read;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Read;
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
