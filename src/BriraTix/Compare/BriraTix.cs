/*
 * Implements instance-data compare for a system device and its sub-devices. GetCurrentInstanceData
 * gathers each sub-device's instance XML under a DTM root carrying the kernel's DomainId, adding a
 * Topology group with the C1CT value; CompareCurrentInstanceData and VerifyCurrentInstanceData
 * take that XML back, accept it only when the root id matches the DomainId, and route each device
 * element to its sub-device. In project mode Compare shows a CompareValue column and records
 * compare status and project name, which RemoveProjectCompare hides and clears. Verify matches the
 * stored C1CT against the drive's current value; LanratraCompareResult shows a filtered parameter
 * view.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using GUIDeviceLibrary.Compare;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

namespace BriraTix.Compare
{
    /// <summary>
    /// Service registered as CompareCurrentInstanceData; it expects the instance XML, a mode string
    /// and a third string that serves as both column header and project name.
    /// </summary>
    internal class LanratraCompareCurrentInstanceData : SynchronousService
    {
        private const string COMPARE_INSTACE_DATA_SERVICE_ID = "CompareCurrentInstanceData";
        private const string _SHOW_COLUMN = "ShowColumn";
        private const string _COLUMN_NAME = "CompareValue";
        private const string PROJECT_COMPARE = "PROJECT_COMPARE";
        private const string DOWNLOAD_COMPARE = "DOWNLOAD_COMPARE";
        private const string UPLOAD_COMPARE = "UPLOAD_COMPARE";
        private const string _SET_COLUMN_HEADER = "SetColumnHeader";
        private const string DEVICE_GRID_PANEL_ID = "PS3GridPanel";
        private const string DEVICE_MENU_GRID_PANEL_ID = "PS3MenuGridPanel";
        private const string DEVICE_MODIFIED_PANEL_ID = "PS3ModifiedPanel";
        private const string DEVICE_MCE_GRID_PANEL_ID = "PS3MCEGridPanel";
        private const string DEVICE_MCE_MENU_GRID_PANEL_ID = "PS3MCEMenuGridPanel";
        private const string CANOPEN_OPTION_CARD_GRID_PANEL_ID = "CANOpenGridPanel";
        private const string DEVICENET_OPTION_CARD_MENU_PANEL_ID = "DeviceNetMenuPanel";
        private const string POWERLINK_OPTION_CARD_MENU_PANEL_ID = "PowerlinkMenuPanel";
        private const string PROFIBUSDPV_OPTION_CARD_MENU_PANEL_ID = "ProfibusDPV1MenuPanel";
        private const string ETHERCAT_OPTION_CARD_MENU_PANEL_ID = "EtherCATMenuPanel";
        private const string DIGITAL_ENCODER_OPTION_CARD_PANEL_ID = "DigitalEncoderPanel";
        private const string HTL_DIGITAL_ENCODER_OPTION_CARD_PANEL_ID = "HTLDigitalEncoderPanel";
        /// <summary>
        /// These are element paths in the extra-data parameter model, where project mode records
        /// that a compare is active and which project was used; RemoveProjectCompare uses the same
        /// CompareStatus path.
        /// </summary>
        private const string EXTRADATAPM = "LANRATRA#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private const string CompareStatus = "MDL#Environment|CFG#ConfigurationCompare|PRM#ConfigurationCompare|ATB#CompareStatus";
        private const string ProjectName = "MDL#Environment|CFG#ConfigurationCompare|PRM#ConfigurationCompare|ATB#ProjectName";
        private readonly SystemDeviceBrick _systemDevice;

        public LanratraCompareCurrentInstanceData(IServiceOwner serviceOwner)
              : base(COMPARE_INSTACE_DATA_SERVICE_ID, serviceOwner)
        {
            _systemDevice = serviceOwner as SystemDeviceBrick;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // Set once any sub-device that answers reports differing values.
            bool isCheckSumCompatible = false;
            XmlDocument xDoc = new XmlDocument();

            // All three leading arguments must be strings; otherwise nothing runs and the method
            // returns true. Malformed XML in the first argument makes LoadXml throw.
            if (arguments != null && arguments.Length > 2 && arguments[0] is string && arguments[1] is string && arguments[2] is string)
            {
                xDoc.LoadXml(arguments[0] as string);
                string mode = arguments[1] as string;

                XmlNode dtmNode = xDoc.SelectSingleNode("DTM");
                if (dtmNode != null && dtmNode.Attributes != null)
                {
                    // The root must carry an id attribute. Only XML produced for this kernel's
                    // DomainId is processed; XML with another id is ignored and the result stays
                    // true.
                    string dtmId = dtmNode.Attributes["id"].Value;
                    if (_systemDevice.Kernel.DomainId.Equals(dtmId) && _systemDevice.SubDevices != null)
                    {
                        foreach (IDeviceBrick device in _systemDevice.SubDevices.Values)
                        {
                            // A sub-device with no device element in the XML, or without the
                            // GetCompareInstanceData service, is skipped and does not affect the
                            // result.
                            XmlNode deviceNode = xDoc.SelectSingleNode("DTM/device[@id='" + device.DeviceId + "']");
                            if (deviceNode != null && device.SynchronousServiceExists("GetCompareInstanceData"))
                            {
                                // Each sub-device receives only its own device element, passed as
                                // outer XML.
                                object[] resultCommand = device.ExecuteSynchronousDeviceService("GetCompareInstanceData", new object[1] { deviceNode.OuterXml });
                                if (resultCommand != null && resultCommand.Length > 0 && resultCommand[0] != null)
                                {
                                    // The first element goes through Convert.ToBoolean, so both a
                                    // bool and a "True" string count. Once the flag is true, ||
                                    // skips the conversion for later devices, but their service
                                    // calls still run.
                                    isCheckSumCompatible = isCheckSumCompatible || Convert.ToBoolean(resultCommand[0]);
                                }
                            }
                        }

                        // Project mode shows the CompareValue column on each of the twelve listed
                        // panels, then sets that column's header on the same twelve panels to the
                        // third argument.
                        if (PROJECT_COMPARE.Equals(mode))
                        {
                            _systemDevice.guiManager.SetFunctionalProperty(DEVICE_GRID_PANEL_ID, _SHOW_COLUMN, _COLUMN_NAME);
                            _systemDevice.guiManager.SetFunctionalProperty(DEVICE_MENU_GRID_PANEL_ID, _SHOW_COLUMN, _COLUMN_NAME);
                            _systemDevice.guiManager.SetFunctionalProperty(DEVICE_MODIFIED_PANEL_ID, _SHOW_COLUMN, _COLUMN_NAME);
                            _systemDevice.guiManager.SetFunctionalProperty(DEVICE_MCE_GRID_PANEL_ID, _SHOW_COLUMN, _COLUMN_NAME);
                            _systemDevice.guiManager.SetFunctionalProperty(DEVICE_MCE_MENU_GRID_PANEL_ID, _SHOW_COLUMN, _COLUMN_NAME);
                            _systemDevice.guiManager.SetFunctionalProperty(CANOPEN_OPTION_CARD_GRID_PANEL_ID, _SHOW_COLUMN, _COLUMN_NAME);
                            _systemDevice.guiManager.SetFunctionalProperty(DEVICENET_OPTION_CARD_MENU_PANEL_ID, _SHOW_COLUMN, _COLUMN_NAME);
                            _systemDevice.guiManager.SetFunctionalProperty(POWERLINK_OPTION_CARD_MENU_PANEL_ID, _SHOW_COLUMN, _COLUMN_NAME);
                            _systemDevice.guiManager.SetFunctionalProperty(PROFIBUSDPV_OPTION_CARD_MENU_PANEL_ID, _SHOW_COLUMN, _COLUMN_NAME);
                            _systemDevice.guiManager.SetFunctionalProperty(ETHERCAT_OPTION_CARD_MENU_PANEL_ID, _SHOW_COLUMN, _COLUMN_NAME);
                            _systemDevice.guiManager.SetFunctionalProperty(DIGITAL_ENCODER_OPTION_CARD_PANEL_ID, _SHOW_COLUMN, _COLUMN_NAME);
                            _systemDevice.guiManager.SetFunctionalProperty(HTL_DIGITAL_ENCODER_OPTION_CARD_PANEL_ID, _SHOW_COLUMN, _COLUMN_NAME);

                            // The header payload is a pair of column name and header text, e.g. {
                            // "CompareValue", "MyProject" }.
                            _systemDevice.guiManager.SetFunctionalProperty(DEVICE_GRID_PANEL_ID, _SET_COLUMN_HEADER, new object[2] { _COLUMN_NAME, arguments[2] });
                            _systemDevice.guiManager.SetFunctionalProperty(DEVICE_MENU_GRID_PANEL_ID, _SET_COLUMN_HEADER, new object[2] { _COLUMN_NAME, arguments[2] });
                            _systemDevice.guiManager.SetFunctionalProperty(DEVICE_MODIFIED_PANEL_ID, _SET_COLUMN_HEADER, new object[2] { _COLUMN_NAME, arguments[2] });
                            _systemDevice.guiManager.SetFunctionalProperty(DEVICE_MCE_GRID_PANEL_ID, _SET_COLUMN_HEADER, new object[2] { _COLUMN_NAME, arguments[2] });
                            _systemDevice.guiManager.SetFunctionalProperty(DEVICE_MCE_MENU_GRID_PANEL_ID, _SET_COLUMN_HEADER, new object[2] { _COLUMN_NAME, arguments[2] });
                            _systemDevice.guiManager.SetFunctionalProperty(CANOPEN_OPTION_CARD_GRID_PANEL_ID, _SET_COLUMN_HEADER, new object[2] { _COLUMN_NAME, arguments[2] });
                            _systemDevice.guiManager.SetFunctionalProperty(DEVICENET_OPTION_CARD_MENU_PANEL_ID, _SET_COLUMN_HEADER, new object[2] { _COLUMN_NAME, arguments[2] });
                            _systemDevice.guiManager.SetFunctionalProperty(POWERLINK_OPTION_CARD_MENU_PANEL_ID, _SET_COLUMN_HEADER, new object[2] { _COLUMN_NAME, arguments[2] });
                            _systemDevice.guiManager.SetFunctionalProperty(PROFIBUSDPV_OPTION_CARD_MENU_PANEL_ID, _SET_COLUMN_HEADER, new object[2] { _COLUMN_NAME, arguments[2] });
                            _systemDevice.guiManager.SetFunctionalProperty(ETHERCAT_OPTION_CARD_MENU_PANEL_ID, _SET_COLUMN_HEADER, new object[2] { _COLUMN_NAME, arguments[2] });
                            _systemDevice.guiManager.SetFunctionalProperty(DIGITAL_ENCODER_OPTION_CARD_PANEL_ID, _SET_COLUMN_HEADER, new object[2] { _COLUMN_NAME, arguments[2] });
                            _systemDevice.guiManager.SetFunctionalProperty(HTL_DIGITAL_ENCODER_OPTION_CARD_PANEL_ID, _SET_COLUMN_HEADER, new object[2] { _COLUMN_NAME, arguments[2] });

                            // The extra-data model and either attribute may be absent; each
                            // missing one is skipped without error. CompareStatus is set to true
                            // here and is cleared again by RemoveProjectCompare.
                            ParametersManagerBrick extraDataPMBrick = _systemDevice.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(EXTRADATAPM);
                            if (extraDataPMBrick != null)
                            {
                                IAttribute compareStatus = (IAttribute)extraDataPMBrick.GetElement(CompareStatus);
                                IAttribute projectName = (IAttribute)extraDataPMBrick.GetElement(ProjectName);
                                if (compareStatus != null)
                                {
                                    compareStatus.ChangeFrom(this, true, true);
                                }
                                if (projectName != null)
                                {
                                    // The stored project name is the same third argument used as
                                    // the column header.
                                    string value = arguments[2] as string;
                                    projectName.ChangeFrom(this, value, true);
                                }
                            }
                        }
                        else if (DOWNLOAD_COMPARE.Equals(mode) || UPLOAD_COMPARE.Equals(mode) && isCheckSumCompatible)
                        {
                            _systemDevice.functionManager.DisplayComplexDialogBox("UploadCompareResult", new object[] { mode });
                        }
                    }
                }
            }

            // The result is the inverse of the flag. It is true when no sub-device reported
            // differing values, including when the input was rejected.
            return new object[] { !isCheckSumCompatible };
        }
    }

    /// <summary>
    /// Compare-result view over the drive's device parameters, filtered with IsDifferentFromValue
    /// set to "True".
    /// </summary>
    public class LanratraCompareResult : CompareResult
    {
        private IContainer components = null;
        public LanratraCompareResult()
        {
            InitializeComponent();
        }

        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);

            IParametersManagerPort pmPort = null;
            // Scans every parameters manager for the drive's parameter model. If several match,
            // the last one wins; if none match, pmPort stays null and is passed on as null.
            foreach (ParametersManagerBrick pm in kernel.ElementsProvider.GetElements<ParametersManagerBrick>())
            {
                if (pm.parameterManagerPort.PMId.Equals("LANRATRA#DEV#Drive#DeviceModule.CD.ParameterModel"))
                {
                    pmPort = pm.parameterManagerPort;
                }
            }

            // Binds the view to the DeviceParameters model of the port found above and selects the
            // AllParameters set before the filter is applied.
            this.SetDataSourcePM(pmPort, "DeviceParameters");
            this.SelectDisplayedData("AllParameters");

            // IsDifferentFromValue is the only filter, and its value is the string "True" rather
            // than a bool.
            Dictionary<string, string> filtersData = new Dictionary<string, string>
            {
                { "IsDifferentFromValue", "True" }
            };

            this.SetFilterData(filtersData);
        }

        /// <summary>
        /// The component container is released only on an explicit dispose; the base class then
        /// handles the rest in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the control's scaling, white background and name, and clears the attribute bindings
        /// of the three PS properties, with layout suspended until all are applied.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // LanratraCompareResult
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "LanratraCompareResult";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    /// <summary>
    /// Builds the instance XML that LanratraCompareCurrentInstanceData and
    /// LanratraVerifyCurrentInstanceData later read back. The result is a DTM root with this
    /// kernel's DomainId and one device element for each sub-device that answers.
    /// </summary>
    internal class LanratraGetCurrentInstanceData : SynchronousService
    {
        private const string GET_INSTANCE_DATA_SERVICE_ID = "GetCurrentInstanceData";
        private readonly IDeviceBrick _systemDevice;

        public LanratraGetCurrentInstanceData(IServiceOwner serviceOwner)
             : base(GET_INSTANCE_DATA_SERVICE_ID, serviceOwner)
        {
            _systemDevice = serviceOwner as IDeviceBrick;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            object[] returnValues = new object[1];
            if (_systemDevice.SubDevices != null)
            {
                // Each sub-device's data, with its own Topology group, follows the previous one's.
                string instanceData = string.Empty;
                foreach (IDeviceBrick device in _systemDevice.SubDevices.Values)
                {
                    string deviceData = null;
                    // A sub-device without the child-data service, or one that returns a
                    // non-string, contributes nothing: the helper passes null on as null, and +=
                    // null appends nothing.
                    if (device.SynchronousServiceExists("GetCurrentInstanceChildData"))
                    {
                        var resultCommand = device.ExecuteSynchronousDeviceService("GetCurrentInstanceChildData", null);
                        if (resultCommand != null && resultCommand.Length > 0)
                        {
                            deviceData = resultCommand[0] as string;
                        }
                    }
                    instanceData += AppendC1CtValueToCompareInstanceData(device, deviceData);
                }

                XmlDocument xDoc = new XmlDocument();
                XmlElement rootElement = xDoc.CreateElement("DTM");
                XmlAttribute dtmId = xDoc.CreateAttribute("id");
                // The root id ties the XML to this kernel; Compare and Verify ignore XML whose id
                // differs.
                dtmId.Value = _systemDevice.Kernel.DomainId;
                rootElement.Attributes.Append(dtmId);
                xDoc.AppendChild(rootElement);

                // The devices' elements become the root's children; ill-formed child XML throws.
                if (!string.IsNullOrEmpty(instanceData))
                {
                    rootElement.InnerXml = instanceData;
                }
                // With no child data the result is just the empty root, e.g. <DTM id="D" />.
                returnValues[0] = xDoc.InnerXml;
            }

            return returnValues;
        }

        /// <summary>
        /// Builds a Topology group holding the device's C1CT id and value from its RAM
        /// configuration, and inserts it just before every closing device tag. That makes it the
        /// device element's last child, which IsProjectAndDriveC1CtValueMatch reads through
        /// LastChild. A null input gives null, and a self-closing device element gets no group.
        /// </summary>
        private string AppendC1CtValueToCompareInstanceData(IDeviceBrick device, string instancedata)
        {
            XmlDocument xDoc = new XmlDocument();
            // The ?. chain gives a null parameter when the parameters manager or the
            // DeviceParameters model is absent.
            IParameter c1CtParam = device.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration("RAM").GetParameter("C1CT");
            string c1CtValue = c1CtParam?.GetAttribute("Value")?.AsString();
            XmlElement groupNode = xDoc.CreateElement("group");
            XmlAttribute xmlAttribute = xDoc.CreateAttribute("id");
            xmlAttribute.Value = "Topology";
            groupNode.Attributes.Append(xmlAttribute);
            XmlElement paramNode = xDoc.CreateElement("parameter");
            XmlAttribute property = xDoc.CreateAttribute("id");
            XmlAttribute valueProperty = xDoc.CreateAttribute("value");
            property.Value = c1CtParam?.Id;
            valueProperty.Value = c1CtValue;
            paramNode.Attributes.Append(property);
            paramNode.Attributes.Append(valueProperty);
            groupNode.AppendChild(paramNode);
            xDoc.AppendChild(groupNode);
            // Replace changes every occurrence, so a string holding several device elements would
            // get a group in each.
            instancedata = instancedata?.Replace("</device>", xDoc.InnerXml + "</device>");

            return instancedata;
        }
    }

    /// <summary>
    /// Service registered as VerifyCurrentInstanceData; it checks each listed sub-device's stored
    /// C1CT against the drive and opens an InconsistentTopology dialog on that device for each
    /// mismatch.
    /// </summary>
    internal class LanratraVerifyCurrentInstanceData : SynchronousService
    {
        private const string VerifyInstanceDataServiceId = "VerifyCurrentInstanceData";
        private readonly SystemDeviceBrick _systemDevice;

        public LanratraVerifyCurrentInstanceData(IServiceOwner serviceOwner)
              : base(VerifyInstanceDataServiceId, serviceOwner)
        {
            _systemDevice = serviceOwner as SystemDeviceBrick;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // Stays true when the input is rejected, when the DomainId differs or when no
            // sub-device has an element.
            bool isC1CTMatch = true;
            XmlDocument xDoc = new XmlDocument();

            // Needs at least three arguments, with the first two being strings; the third and a
            // fourth are read only in project mode.
            if (arguments.Length > 2 && arguments[0] is string && arguments[1] is string)
            {
                xDoc.LoadXml((string)arguments[0]);
                string mode = arguments[1] as string;

                XmlNode dtmNode = xDoc.SelectSingleNode("DTM");
                if (dtmNode?.Attributes != null)
                {
                    string dtmId = dtmNode.Attributes["id"].Value;
                    if (_systemDevice.Kernel.DomainId.Equals(dtmId) && _systemDevice.SubDevices != null)
                    {
                        foreach (IDeviceBrick device in _systemDevice.SubDevices.Values)
                        {
                            if (xDoc.SelectSingleNode("DTM/device[@id='" + device.DeviceId + "']") != null)
                            {
                                // Reassigned for each sub-device that has an element, so the
                                // returned flag is the outcome of the last one checked; earlier
                                // mismatches still show their dialog.
                                isC1CTMatch = IsProjectAndDriveC1CtValueMatch(xDoc, device, out string c1CtValueFromDrive, out string c1CtOfflineValue);
                                if (!isC1CTMatch)
                                {
                                    // The dialog arguments pair the drive's online value with the
                                    // stored offline value, and add name and time in project mode.
                                    var args = GetUserDataToDisplay(arguments, c1CtOfflineValue, c1CtValueFromDrive, mode);
                                    (device as DeviceBrick)?.functionManager.DisplayComplexDialogBox("InconsistentTopology", args);
                                }
                            }
                        }
                    }
                }
            }
            return new object[] { isC1CTMatch };
        }

        /// <summary>
        /// Each side is a single row of id, label and value, with online placed before offline. In
        /// project mode, arguments[2] and arguments[3] follow as name and time; they are read with
        /// as string, so non-strings become null. That mode therefore needs a fourth argument.
        /// </summary>
        private object[] GetUserDataToDisplay(object[] arguments, string c1CtOfflineValue, string c1CtValueFromDrive, string compareMode)
        {
            var offlineValueArray = new List<string[]> { new string[] { "C1CT", "Card 1 Card Type", c1CtOfflineValue } };
            var onlineValueArray = new List<string[]> { new string[] { "C1CT", "Card 1 Card Type", c1CtValueFromDrive } };
            object[] userData;

            if ("PROJECT_COMPARE".Equals(compareMode))
            {
                string name = arguments[2] as string;
                string time = arguments[3] as string;
                userData = new object[] {
                    onlineValueArray,
                    offlineValueArray,
                    name,
                    time
                };
            }
            else
            {
                userData = new object[]
                {
                    onlineValueArray,
                    offlineValueArray
                };
            }
            return userData;
        }

        /// <summary>
        /// Reads the first parameter of the device element's last child, which
        /// GetCurrentInstanceData writes as the Topology group. The result is true only when that
        /// id is C1CT and its value equals the drive's RAM C1CT value as a case-sensitive string.
        /// Example: stored "2" and drive "2" give true; stored "2" and drive "5" give false, with
        /// both values returned.
        /// </summary>
        private bool IsProjectAndDriveC1CtValueMatch(XmlDocument doc, IDeviceBrick device, out string c1CtValueFromDrive, out string c1CtOfflineValue)
        {
            c1CtOfflineValue = string.Empty;
            c1CtValueFromDrive = string.Empty;

            XmlAttributeCollection xmlAttributeCollection = doc.SelectSingleNode("DTM/device[@id='" + device.DeviceId + "']")?.LastChild?.SelectSingleNode("parameter")?.Attributes;

            // A device element without that group or parameter, or with an id other than C1CT,
            // counts as a mismatch and leaves both outputs empty.
            if (xmlAttributeCollection != null)
            {
                string id = xmlAttributeCollection["id"].Value;
                if ("C1CT".Equals(id))
                {
                    c1CtOfflineValue = xmlAttributeCollection["value"].Value;

                    IParameter c1CtParam = device.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration("RAM")?.GetParameter("C1CT");
                    IAttribute c1CtValue = c1CtParam?.GetAttribute("Value");
                    // Becomes null when the parameter or its Value attribute is missing, and null
                    // never equals the stored value.
                    c1CtValueFromDrive = c1CtValue?.AsString();
                    if (c1CtOfflineValue != null && c1CtOfflineValue.Equals(c1CtValueFromDrive))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Service RemoveProjectCompare_DTM, which undoes the project-mode part of
    /// CompareCurrentInstanceData.
    /// </summary>
    public class RemoveProjectCompare : SynchronousService
    {
        private const string SERVICE_ID = "RemoveProjectCompare_DTM";
        private const string _HIDE_COLUMN = "HideColumn";
        private const string _COLUMN_NAME = "CompareValue";
        private readonly SystemDeviceBrick systemDevice;
        private const string EXTRADATAPM = "LANRATRA#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private const string CompareStatus = "MDL#Environment|CFG#ConfigurationCompare|PRM#ConfigurationCompare|ATB#CompareStatus";

        public RemoveProjectCompare(IServiceOwner serviceOwner)
        : base(SERVICE_ID, serviceOwner)
        {
            systemDevice = serviceOwner as SystemDeviceBrick;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            bool isSetCompareStatus = true;
            // Unlike the compare service, this call passes no panel id, only the HideColumn
            // property and the column name.
            systemDevice.guiManager.SetFunctionalProperty(_HIDE_COLUMN, _COLUMN_NAME);
            ParametersManagerBrick extraDataPMBrick = systemDevice.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(EXTRADATAPM);
            if (extraDataPMBrick != null)
            {
                IAttribute compareStatus = extraDataPMBrick.GetElement(CompareStatus) as IAttribute;
                // The status is written only when it is currently true, so a second call changes
                // nothing.
                if (compareStatus != null && compareStatus != null && compareStatus.AsBoolean() == true)
                {
                    compareStatus.ChangeFrom(this, false, true);
                }
            }

            // Always returns true, whether or not the model or the attribute was found.
            return new object[1] { isSetCompareStatus };
        }
    }
}
