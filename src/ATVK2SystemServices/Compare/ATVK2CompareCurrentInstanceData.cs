/*
 * Compares instance XML, such as the DTM document built by the get-current-instance service,
 * against the live sub-devices of a system device and drives the GUI from the outcome. DoExecute
 * checks for three string arguments and that the XML root id matches the kernel's domain.
 * CheckForValueSame then passes each matching device node to that sub-device's
 * GetCompareInstanceData service and ORs the boolean answers into one flag. Compare either shows
 * and labels the compare column and records the compare state in the environment parameters
 * (project mode), or opens a result dialog when the flag is set (upload mode). Missing or
 * malformed input answers true.
 */
using System;
using System.Xml;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace ATVK2SystemServices.Compare
{
    /// <summary>
    /// Compares the given instance data with the current instance.
    /// </summary>
    internal class ATVK2CompareCurrentInstanceData : SynchronousService
    {
        /// <summary>
        /// System device service id.
        /// </summary>
        private const string CompareInstanceDataServiceId = "CompareCurrentInstanceData";

        /// <summary>
        /// Get compare data
        /// Particular as all subservices are execute
        /// </summary>
        private const string GetCompareInstanceData = "GetCompareInstanceData";

        /// <summary>
        /// ATVK2 compare result dialog
        /// </summary>
        private const string ATVK2CompareResult = "ATVK2CompareResult";

        /// <summary>
        /// Gui function name
        /// </summary>
        private const string ShowColumn = "ShowColumn";

        /// <summary>
        /// column name
        /// </summary>
        private const string ColumnName = "CompareValue";

        /// <summary>
        /// Compare-mode values matched against arguments[1]; any other mode leaves the GUI and the
        /// environment parameters untouched.
        /// </summary>
        private const string ProjectCompare = "PROJECT_COMPARE";

        private const string UploadCompare = "UPLOAD_COMPARE";

        private const string SetColumnHeader = "SetColumnHeader";

        /// <summary>
        /// GUI panel ids whose compare column is shown and relabelled in project mode.
        /// </summary>
        private const string DeviceGridPanelId = "PS3GridPanel";

        private const string DeviceMenuGridPanelId = "PS3MenuGridPanel";

        private const string DeviceModifiedPanelId = "PS3ModifiedPanel";

        /// <summary>
        /// The system device.
        /// </summary>
        private readonly SystemDeviceBrick _systemDevice;

        /// <summary>
        /// Initializes a new instance of the <see cref="ATVK2CompareCurrentInstanceData"/> class.
        /// </summary>
        /// <param name="serviceOwner">Service ovner </param>
        public ATVK2CompareCurrentInstanceData(IServiceOwner serviceOwner)
            : base(CompareInstanceDataServiceId, serviceOwner)
        {
            // Null when the owner is not a SystemDeviceBrick; DoExecute then throws on its first
            // dereference, the catch swallows it, and the call answers true.
            this._systemDevice = serviceOwner as SystemDeviceBrick;
        }

        /// <summary>
        /// Called when an instance data is requested.
        /// </summary>
        /// <param name="arguments">Optional arguments.</param>
        /// <returns>Current instance data</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Stays false unless a sub-device reports true, so every early return and any failure
            // before the check yields true.
            bool valuesNotSame = false;

            try
            {
                XmlDocument doc = new XmlDocument();

                // Arguments need at least three entries: index 0 is the instance XML, 1 the
                // compare mode, and 2 the label used as column header and stored project name. A
                // shorter array, or any of these entries not being a string, returns true without
                // comparing.
                const int ArgLength = 2;
                const int Counter = 0;
                const int LogicalModelValue = 1;
                const int LogicalProject = 2;
                if (arguments == null || arguments.Length <= ArgLength)
                {
                    return new object[1] { true };
                }

                string xmlData = arguments[Counter] as string;
                if (xmlData == null)
                {
                    return new object[1] { true };
                }

                string compareMode = arguments[LogicalModelValue] as string;
                if (compareMode == null)
                {
                    return new object[1] { true };
                }

                string properValue = arguments[LogicalProject] as string;
                if (properValue == null)
                {
                    return new object[1] { true };
                }

                // Malformed XML throws here and is caught, so the call answers true.
                doc.LoadXml(xmlData);
                string compareMode_ = compareMode;
                string properValue_ = properValue;
                // A document built for another domain, or one without a root id, skips the
                // comparison entirely and no GUI change happens.
                string currentDomainId = doc.SelectSingleNode("DTM")?.Attributes["id"]?.Value;
                if (_systemDevice.Kernel != null && _systemDevice.Kernel.DomainId.Equals(currentDomainId))
                {
                    if (_systemDevice.SubDevices != null)
                    {
                     
                            // Check for value variation in all subdevices 
                            // if not no need to display the column
                        valuesNotSame =  CheckForValueSame(doc, ref valuesNotSame);
                        // Compare runs whatever the flag, so project mode reconfigures the GUI
                        // even when every sub-device matches.
                        this.Compare(valuesNotSame, compareMode_, properValue_, arguments);
                    }
                }
            }
            catch (Exception)
            {
            }

            // Inverted for the caller: true means no sub-device flagged a difference. Example:
            // domain ids match, mode is "UPLOAD_COMPARE", and one of two sub-devices answers
            // {true}; the flag becomes true, the dialog opens and the call returns {false}.
            return new object[1] { !valuesNotSame };
        }

        /// <summary>
        /// true if values are differrent else false.
        /// </summary>
        /// <param name="doc">xmldoc</param>
        /// <param name="valuesNotSame">bool</param>
        /// <returns>bool</returns>
        private bool CheckForValueSame(XmlDocument doc, ref bool valuesNotSame)
        {
            // A sub-device that returns true sets the flag; later sub-devices do not clear it.
            foreach (IDeviceBrick subDevice in this._systemDevice.SubDevices.Values)
            {
                // Sub-devices with no matching device node in the XML, or without the service, are
                // skipped and do not affect the flag.
                XmlNode subDeviceInstance = doc.SelectSingleNode("DTM/device[@id='" + subDevice.DeviceId + "']");
                if (subDeviceInstance != null && subDevice.SynchronousServiceExists(GetCompareInstanceData))
                {
                    object[] result = subDevice.ExecuteSynchronousDeviceService(GetCompareInstanceData, subDeviceInstance.OuterXml);
                    const int Counter = 0;
                    const int NoValueMatch = 0;
                    // A null or empty result, or a first entry that is not a bool, leaves the flag
                    // unchanged.
                    if (result != null && result.Length > NoValueMatch)
                    {
                        {
                            if (result[Counter] is bool equal)
                            {
                                bool isEqual = equal;
                                valuesNotSame |= isEqual;
                            }
                        }
                    }
                }
            }

            return valuesNotSame;
        }

        /// <summary>
        /// Compare Device settings.
        /// </summary>
        /// <param name="valuesNotSame">bool</param>
        /// <param name="compareMode">Project or Upload Compare</param>
        /// <param name="properValue">current value</param>
        /// <param name="arguments"> arguments.</param>
        private void Compare(bool valuesNotSame, string compareMode, string properValue, params object[] arguments)
        {
            // Project mode never opens the dialog, even when the flag is set.
            if (ProjectCompare.Equals(compareMode))
            {
                _systemDevice.guiManager.SetFunctionalProperty(DeviceGridPanelId, ShowColumn, ColumnName);
                _systemDevice.guiManager.SetFunctionalProperty(DeviceMenuGridPanelId, ShowColumn, ColumnName);
                _systemDevice.guiManager.SetFunctionalProperty(DeviceModifiedPanelId, ShowColumn, ColumnName);
                // The header pair is the column name plus the label taken from arguments[2].
                _systemDevice.guiManager.SetFunctionalProperty(DeviceGridPanelId, SetColumnHeader, new[] { ColumnName, properValue });
                _systemDevice.guiManager.SetFunctionalProperty(DeviceMenuGridPanelId, SetColumnHeader, new[] { ColumnName, properValue });
                _systemDevice.guiManager.SetFunctionalProperty(DeviceModifiedPanelId, SetColumnHeader, new[] { ColumnName, properValue });
                // The same arguments array DoExecute received is passed on, so index 2 is again
                // the label.
                this.UpdateCompareConfiguration(arguments);
            }
            else
            {
                if (UploadCompare.Equals(compareMode) && valuesNotSame)
                {
                    // Display complex dialog box
                    _systemDevice?.functionManager?.DisplayComplexDialogBox(ATVK2CompareResult, compareMode);
                }
            }
        }

        /// <summary>
        /// Compare device.
        /// </summary>
        /// <param name="arguments">properValue.</param>
        private void UpdateCompareConfiguration(params object[] arguments)
        {
            // The lookup uses a fixed "K2" domain prefix rather than the kernel's DomainId, unlike
            // the domain check in DoExecute.
            ParametersManagerBrick environmentPM = _systemDevice?.Kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>("K2#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
            const int ArgLength = 2;
            if (environmentPM != null)
            {
                IAttribute statusAttribute = environmentPM.GetElement("MDL#Environment|CFG#ConfigurationCompare|PRM#ConfigurationCompare|ATB#CompareStatus") as IAttribute;
                IAttribute properValueAttribute = environmentPM.GetElement("MDL#Environment|CFG#ConfigurationCompare|PRM#ConfigurationCompare|ATB#ProjectName") as IAttribute;
                if (statusAttribute != null)
                {
                    // Marks a project compare as active, with this service recorded as the source
                    // of the change.
                    statusAttribute.ChangeFrom(this, true, true);
                }

                // Repeats DoExecute's length guard, so this method does not index past a short
                // array if it is called on its own.
                if (properValueAttribute != null && arguments != null && arguments.Length > ArgLength)
                {
                    if (arguments[ArgLength] is string properValue)
                    {
                        string properValue2 = properValue;
                        properValueAttribute.ChangeFrom(this, properValue2, true);
                    }
                }
            }
        }
    }
}
