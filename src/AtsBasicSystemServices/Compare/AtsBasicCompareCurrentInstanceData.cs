using System;
using System.Xml;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace AtsBasicSystemServices.Compare
{
    /// <summary>
    /// Get the instance data and compares it with the existing data
    /// </summary>
    internal class AtsBasicCompareCurrentInstanceData : SynchronousService
    {
        /// <summary>
        /// Id of service get instance data.
        /// </summary>
        private const string CompareInstaceDataServiceId = "CompareCurrentInstanceData";

        /// <summary>
        /// Service id to get compare instance data from devices
        /// </summary>
        private const string GetCompareInstanceData = "GetCompareInstanceData";

        /// <summary>
        /// Function call for compare result
        /// </summary>
        private const string AtsBasicCompareResult = "AtsBasicCompareResult";

        /// <summary>
        /// Show column
        /// </summary>
        private const string ShowColumn = "ShowColumn";

        /// <summary>
        /// Column name
        /// </summary>
        private const string ColumnName = "CompareValue";

        /// <summary>
        /// Compare mode
        /// </summary>
        private const string ProjectCompare = "PROJECT_COMPARE";

        /// <summary>
        /// Compare mode.
        /// </summary>
        private const string UploadCompare = "UPLOAD_COMPARE";

        /// <summary>
        /// Function property
        /// </summary>
        private const string SetColumnHeader = "SetColumnHeader";

        /// <summary>
        /// Grid panel id of device editor
        /// </summary>
        private const string DeviceGridPanelId = "PS3GridPanel";

        /// <summary>
        /// Grid panel id of device menu
        /// </summary>
        private const string DeviceMenuGridPanelId = "PS3MenuGridPanel";

        /// <summary>
        /// Grid panel id of device modified panel
        /// </summary>
        private const string DeviceModifiedPanelId = "PS3ModifiedPanel";

        /// <summary>
        /// The path to find in Tree to get the ExtraData of Device
        /// </summary>
        private const string Extradatapm = "AtsBasic#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        /// <summary>
        /// The path to find in the Tree for compare status
        /// </summary>
        private const string CompareStatus = "MDL#Environment|CFG#ConfigurationCompare|PRM#ConfigurationCompare|ATB#CompareStatus";

        /// <summary>
        /// The path to find in the Tree for the compared project name
        /// </summary>
        private const string ProjectName = "MDL#Environment|CFG#ConfigurationCompare|PRM#ConfigurationCompare|ATB#ProjectName";

        /// <summary>
        /// Device brick.
        /// </summary>
        private readonly SystemDeviceBrick _systemDevice = null;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceOwner">Owner of service.</param>
        public AtsBasicCompareCurrentInstanceData(IServiceOwner serviceOwner)
          : base(CompareInstaceDataServiceId, serviceOwner)
        {
            this._systemDevice = serviceOwner as SystemDeviceBrick;
        }

        /// <summary>
        /// Method for service execution.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <returns>Object array.</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            bool valuesNotSame = false;
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                // Three string arguments are needed: index 0 XML, 1 compare mode, 2 project name
                // (the header value); Length must be greater than 2.
                int count = 2;
                int valueIndex = 0;  // device
                int resultIndex = 2; // project name
                int compareModeIndex = 1; // UPLOAD_COMPARE/PROJECT_COMPARE
                if (arguments != null && arguments.Length > count && arguments[valueIndex] is string
                    && arguments[resultIndex] is string && arguments[compareModeIndex] is string)
                {
                    xmlDocument.LoadXml(arguments[valueIndex] as string);
                    var properValue = arguments[resultIndex] as string;
                    var compareMode = arguments[compareModeIndex] as string;
                    var device = xmlDocument.SelectSingleNode("DTM");
                    if (device != null && device.Attributes != null)
                    {
                        // A DTM element without an id attribute throws here and the result stays
                        // "same".
                        string id = device.Attributes["id"].Value;
                        // XML from another domain is ignored, and the values count as the same.
                        if (this._systemDevice?.Kernel != null && this._systemDevice.Kernel.DomainId.Equals(id) && this._systemDevice.SubDevices != null)
                        {
                            // Also updates valuesNotSame through ref; the returned value is the
                            // same flag.
                            valuesNotSame = this.CheckForValueSame(xmlDocument, ref valuesNotSame);
                            this.Compare(valuesNotSame, compareMode, properValue, arguments);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // True means every compared device reported its values as the same, or nothing was
            // compared.
            return new object[] { !valuesNotSame };
        }

        /// <summary>
        /// Checks for value same.
        /// </summary>
        /// <param name="doc">The doc.</param>
        /// <param name="valuesNotSame">if set to <c>true</c> [values not same].</param>
        /// <returns>True or false.</returns>
        private bool CheckForValueSame(XmlDocument doc, ref bool valuesNotSame)
        {
            foreach (var subDevice in this._systemDevice.SubDevices.Values)
            {
                // Devices are matched by id inside the DTM root; a sub-device absent from the XML
                // is skipped.
                var devicenode = doc.SelectSingleNode($"DTM/device[@id='{subDevice.DeviceId}']");
                if ((devicenode != null) && subDevice.SynchronousServiceExists(GetCompareInstanceData))
                {
                    object[] arrayResult = subDevice.ExecuteSynchronousDeviceService(GetCompareInstanceData, new object[] { devicenode.OuterXml });
                    const int ResultIndex = 0;
                    // Zero means any array with at least one element is accepted.
                    const int ResultCount = 0;
                    if ((arrayResult != null) && (arrayResult.Length > ResultCount) && arrayResult[ResultIndex] is bool)
                    {
                        var result = (bool)arrayResult[ResultIndex];
                        // Any device reporting differing values marks the result as not same.
                        valuesNotSame = valuesNotSame || result;
                    }
                }
            }

            return valuesNotSame;
        }

        /// <summary>
        /// Compares the specified values
        /// </summary>
        /// <param name="valuesNotSame">if set to <c>true</c> [values not same].</param>
        /// <param name="compareMode">The compare mode.</param>
        /// <param name="properValue">The proper value.</param>
        /// <param name="arguments">The arguments.</param>
        private void Compare(bool valuesNotSame, string compareMode, string properValue, params object[] arguments)
        {
            // Project compare shows the column whatever the result; upload compare opens the
            // dialog only when values differ.
            if (ProjectCompare.Equals(compareMode))
            {
                // Set the HMI Column heading
                this._systemDevice.guiManager.SetFunctionalProperty(DeviceGridPanelId, ShowColumn, ColumnName);
                // The same column is shown on all three panels so they stay consistent.
                this._systemDevice.guiManager.SetFunctionalProperty(DeviceMenuGridPanelId, ShowColumn, ColumnName);
                this._systemDevice.guiManager.SetFunctionalProperty(DeviceModifiedPanelId, ShowColumn, ColumnName);

                this._systemDevice.guiManager.SetFunctionalProperty(DeviceGridPanelId, SetColumnHeader, new string[] { ColumnName, properValue });
                this._systemDevice.guiManager.SetFunctionalProperty(DeviceMenuGridPanelId, SetColumnHeader, new string[] { ColumnName, properValue });
                this._systemDevice.guiManager.SetFunctionalProperty(DeviceModifiedPanelId, SetColumnHeader, new string[] { ColumnName, properValue });
                this.UpdateCompareConfiguration(arguments);
            }
            else if (UploadCompare.Equals(compareMode) & valuesNotSame)
            {
                this._systemDevice?.functionManager?.DisplayComplexDialogBox(AtsBasicCompareResult, compareMode);
            }
        }

        /// <summary>
        /// Updates the compare configuration.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        private void UpdateCompareConfiguration(params object[] arguments)
        {
            ParametersManagerBrick pm = this._systemDevice?.Kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(Extradatapm);
            // Index 2 is the compared project's name.
            var projectNameArgumentIndex = 2;

            if (pm != null)
            {
                IAttribute compareStatusAttribute = pm.GetElement(CompareStatus) as IAttribute;
                IAttribute projectNameAttribute = pm.GetElement(ProjectName) as IAttribute;
                if (compareStatusAttribute != null)
                {
                    // The status is set to true before the project name is written.
                    compareStatusAttribute.ChangeFrom(this, true, true);
                }

                if (projectNameAttribute != null)
                {
                    var projectName = arguments[projectNameArgumentIndex] as string;
                    if (projectName != null)
                    {
                        var name = projectName;
                        projectNameAttribute.ChangeFrom(this, name, true);
                    }
                }
            }
        }
    }
}
