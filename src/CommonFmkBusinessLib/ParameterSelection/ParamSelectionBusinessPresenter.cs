/*
 * Serves a parameter-selection dialog from a device parameter model. InitializePresenter first
 * resolves the device model and its RAM configuration through the kernel, then reads the panel's
 * XML configuration to build the grid column list. Requests are dispatched by their runtime type
 * to get-info, set-info or perform-action handlers. Actions return the column list, flattened
 * parameter lists of a group turned into row data, or a single RAM parameter found by its address.
 * Row building derives code, label, bit length and address from parameter attributes, falling back
 * to the RAM configuration for the address. Request handling reads DeviceModel, RamConfiguration
 * and listOfColumns, so it depends on InitializePresenter having run.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ExtGUILibrary.Common;
using GUILibraryInterfaces.DataObjects.ParameterSelection;
using GUILibraryInterfaces.UIPresenter;
using GUIManager.Common;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;
using ParametersManager.Architecture;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Valorizations;
using GUIManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Configurations;


namespace CommonFmkBusinessLib.ParameterSelection
{
    public class ParamSelectionBusinessPresenter : PSDialogBoxGenericPresenter
    {
        //Model attribute names
        protected IConfiguration RamConfiguration;
        /// <summary>
        /// Suffix appended to kernel.DomainId to build the element id of the GUI manager brick.
        /// </summary>
        private const string GuiModuleElementId = "#GUIModule#GUIModule.CD.GUIManager";
        private const string AttributeMnemo = "Mnemo";
        private const string AttributeLongLabel = "LongLabel";
        private const string AttributeValue = "Value";
        /// <summary>
        /// Address attribute: GetParameterByAddress compares its persisted string, and GetMbAddress
        /// reads it for row data.
        /// </summary>
        private const string AttributeAddress = "mbAddress";
        /// <summary>
        /// Rows from the last "SupporteParameters" action, replaced each time that action finds its
        /// group.
        /// </summary>
        protected IList<SupportedRowData> supportedRowData;
        /// <summary>
        /// Rows from the last "CurrentParameters" action, replaced each time that action finds its
        /// group.
        /// </summary>
        protected IList<RowData> selectedRowData;

        /// <summary>
        /// Set by the "CurrentParameters" action to the group resolved from its argument.
        /// </summary>
        protected IGroup CurrentParameterGroup;
        /// <summary>
        /// "DeviceParameters" model of the drive's parameter manager brick, assigned in
        /// InitializePresenter.
        /// </summary>
        protected IModel DeviceModel { get; set; }

        // Supported list in the model.
        protected IList<IParameter> SupportedParameterList;

        // Hidden list in the model.
        protected Dictionary<string, IParameter> HiddenParameters;

        #region For DM only

        /// <summary>
        /// Name of the configuration in the grid model that holds one parameter per column.
        /// </summary>
        private const string _CONFIG_COLUMNS = "Columns";
        /// <summary>
        /// Message passed to ExtGUILibraryException together with _CONFIG_COLUMNS when the model
        /// lacks that configuration.
        /// </summary>
        private const string _EXCEPTION_MODEL_HAS_NO_CONFIG = "The model has no '%1' configuration!";
        private const string _EXCEPTION_CONFIG_HAS_NO_DEFINED_PARAM = "The configuration '%1' has no parameter defined!";
        /// <summary>
        /// Column definitions built by LoadColumnSettings. They stay null until SetConfiguration
        /// loads a model, and "GetColumnList" returns them as they are.
        /// </summary>
        private IList<ColumnData> listOfColumns;
        #endregion

        /// <summary>
        /// Dispatches on the runtime type of the request. Any other request type yields a null
        /// response.
        /// </summary>
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            UiResponseMessage response = null;
            if (request is SetInfoRqst setInfoValueRqst)
            {
                response = SetInfoIdValue(setInfoValueRqst.InfoId, setInfoValueRqst.Value);
            }
            else if (request is GetInfoRqst getInfoValueRqst)
            {
                response = GetInfoIdValue(getInfoValueRqst.InfoId);
            }
            else if (request is PerformActionRqst doActionRqst)
            {
                response = PerformAction(doActionRqst.ActionId, doActionRqst.Arguments);
            }

            return response;
        }

        // 269640 - Manage message type UIInfoMsgs.GET_INFO_RQST for LIN View 
        private UiResponseMessage GetInfoIdValue(string infoId)
        {
            // Case Issue # 14780
            GetInfoRsp response = new GetInfoRsp(panelId) { InfoId = infoId };
            // infoId is used directly as the group id. If no group matches, the response is
            // returned with Value unset.
            IGroup grp = DeviceModel.GetGroup(infoId);

            if (grp != null)
            {
                response.Value = grp.GetParameters();
            }

            return response;
        }

        private UiResponseMessage SetInfoIdValue(string infoId, object newValue)
        {
            // Every set request is answered with Success = false, and the model is left unchanged.
            SetInfoRsp response = new SetInfoRsp(panelId) { InfoId = infoId, Success = false };

            return response;
        }

        // PARENT : order : 3672190 . CASE # 06863450 Browser freeze
        protected virtual UiResponseMessage PerformAction(string actionId, object arguments)
        {
            // Case 17113 RMA #1374849 : This is a parameter selection panel, so GetInfoRsp has been replaced by PerformActionRspExt
            PerformActionRspExt response = new PerformActionRspExt(panelId);
            // Accumulator for FillParameterList, passed by ref. Each call to this method starts it
            // empty.
            IList<IParameter> currentParameterList = new List<IParameter>();
            String guiModuleMnemo;
            IGroup group;
            switch (actionId)
            {
                // Returns the list built from the panel configuration, or null if none was loaded.
                case "GetColumnList":
                    response.Result = this.listOfColumns;
                    break;
                case "CurrentParameters":
                    // The argument is a group mnemonic. If DeviceModel has no group with that
                    // mnemonic, Result stays unset.
                    guiModuleMnemo = Convert.ToString(arguments);
                    if (guiModuleMnemo != null)
                    {
                        group = DeviceModel.GetGroup(guiModuleMnemo);
                        if (group != null)
                        {
                            // Issue 244933 RAM local tracking DM. For performance enhancement we have store the group
                            CurrentParameterGroup = group;
                            // The steps run in order: flatten the group and its subgroups, let a
                            // subclass drop hidden parameters, then convert the list to rows and
                            // cache them in selectedRowData.
                            FillParameterList(group, ref currentParameterList);
                            ApplyFilterForHiddenParameters(ref currentParameterList);
                            selectedRowData = PopulateSelectedParameters(currentParameterList);

                            response.Result = selectedRowData;
                        }
                    }

                    break;
                // Unlike "CurrentParameters", no hidden-parameter filter is applied here. The
                // flattened list is kept in SupportedParameterList and the rows in
                // supportedRowData.
                case "SupporteParameters":
                    guiModuleMnemo = Convert.ToString(arguments);
                    if (guiModuleMnemo != null)
                    {
                        group = DeviceModel.GetGroup(guiModuleMnemo);
                        if (group != null)
                        {
                            FillParameterList(group, ref currentParameterList);
                            // Issue 233421 : Performance enhancement. Now the list is getting stored here.
                            SupportedParameterList = currentParameterList;
                            supportedRowData = PopulateSupportedParameters(currentParameterList);
                            response.Result = supportedRowData;
                        }
                    }

                    break;
                // arguments must be an object[] whose first element is the address. Otherwise the
                // default response, with no Result, is returned.
                case "GetParameterByAddress":
                    var args = arguments as object[];
                    if (args != null)
                    {
                        response = this.GetParameterByAddress(args);
                    }
                    break;
                // Remedy 175644
                case "IsDeviceParameter":
                    // The first element of the argument array is the parameter id. A null or empty
                    // id leaves Result unset.
                    object argIsDeviceParameter = (arguments as object[])[0];
                    string idArgIsDeviceParameter = argIsDeviceParameter == null ? null : argIsDeviceParameter.ToString();
                    if (!String.IsNullOrEmpty(idArgIsDeviceParameter))
                    {
                        // Result is true unless the RAM parameter carries the template "device
                        // parameter".
                        response.Result = IsParameterAllowed(idArgIsDeviceParameter);
                    }
                    break;
            }

            return response;
        }

        /// <summary>
        /// Hook for subclasses to remove hidden parameters from the current list; the base version
        /// keeps it unchanged. Because the list is passed by ref, an override may also replace it.
        /// </summary>
        protected virtual void ApplyFilterForHiddenParameters(ref IList<IParameter> currentParameterList)
        {
        }

        /// <summary>
        /// Scans the RAM configuration in order and returns the first parameter that is not hidden
        /// and whose address attribute's persisted string equals arguments[0].ToString(). With no
        /// match, or an empty argument array, the response keeps Success = false and no Result.
        /// </summary>
        private PerformActionRspExt GetParameterByAddress(object[] arguments)
        {
            PerformActionRspExt response = new PerformActionRspExt(base.panelId)
            {
                ActionId = "GetParameterByAddress",
                Success = false
            };

            // Index 0 holds the parameter id, 1 the long label (default ""), and 2 the bit length,
            // which stays null without a Value attribute.
            String[] rowParam = new String[3];
            rowParam[1] = "";
            //0 id,1 long label, 2 value
            if (arguments.Length != 0)
            {
                foreach (IParameter param in RamConfiguration.GetParameters())
                {
                    IExtendedAttribute attribute = param.GetAttribute(AttributeAddress);
                    // The comparison is textual, so an argument of int 100 and one of string "100"
                    // both match a persisted value "100".
                    if (attribute != null && attribute.PersistedValueAsString() == arguments[0].ToString())
                    {
                        bool hidden = false; //default value
                        // A hidden parameter with a matching address is skipped and the scan goes
                        // on, so a later visible parameter with the same address can still match.
                        if (param.HasAttribute("Hidden"))
                        {
                            // A Hidden attribute that is absent or returns null counts as not
                            // hidden.
                            hidden = param.GetAttribute("Hidden")?.AsBoolean() ?? false;
                        }
                        if (!hidden)
                        {
                            response.Success = true;
                            IExtendedAttribute long_label = param.GetAttribute(AttributeLongLabel);
                            if (long_label != null)
                            {
                                string LongLabel = long_label.AsString();
                                rowParam[1] = LongLabel;
                            }
                            IExtendedAttribute val = param.GetAttribute(AttributeValue);
                            if (val != null)
                            {
                                string bitLength = GetBitLengthValue(val);
                                rowParam[2] = bitLength;
                            }

                            rowParam[0] = param.Id;
                            response.Result = rowParam;
                            // Stops at the first visible match.
                            break;
                        }
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Builds one RowData per parameter, in list order, without catching exceptions.
        /// </summary>
        private IList<RowData> PopulateSelectedParameters(IList<IParameter> parameterList)
        {
            IList<RowData> rowDataList = new List<RowData>();
            foreach (IParameter param in parameterList)
            {
                RowData rowData = PrepareRowData(param);
                rowDataList.Add(rowData);
            }

            return rowDataList;
        }

        // PARENT : order : 3672190 . CASE # 06863450 Browser freeze
        protected virtual IList<SupportedRowData> PopulateSupportedParameters(IList<IParameter> parameterList)
        {   
            IList<SupportedRowData> rowDataList = new List<SupportedRowData>();
            // Any exception stops the loop, and the rows built so far are returned.
            try
            {
                foreach (IParameter param in parameterList)
                {
                    SupportedRowData rowData = PrepareSupportedRowData(param);
                    rowDataList.Add(rowData);
                }
            }
            catch (Exception)
            {
            };
            return rowDataList;
        }

        /// <summary>
        /// Builds a row that is never selected. Any exception leaves the remaining fields at their
        /// defaults, and the partly filled row is still returned.
        /// </summary>
        protected SupportedRowData PrepareSupportedRowData(IParameter param)
        {
            SupportedRowData rowData = new SupportedRowData();
            //Suppress exception which is caused via call from PopulateSupportedParameters
            try
            {
                // Code is the Mnemo attribute value when present, otherwise the parameter Id.
                // LongLabel falls back to an empty string.
                rowData.Code = (param?.GetAttribute(AttributeMnemo) != null) ? param.GetAttributeValue(AttributeMnemo) : param.Id;
                rowData.LongLabel = (param?.GetAttribute(AttributeLongLabel) != null) ? param.GetAttributeValue(AttributeLongLabel) : string.Empty;
                IExtendedAttribute valueAttribute = param.GetAttribute(AttributeValue);
                if (valueAttribute != null)
                {
                    rowData.BitLength = GetBitLengthValue(valueAttribute);
                }
                //Get Modbus Address and add Mb to the address
                rowData.Address = GetMbAddress(param);
                rowData.Selected = false;
            }
            catch (Exception)
            {
            };
            return rowData;
        }

        /// <summary>
        /// Uses the parameter's own address unless the attribute is missing or equals "0".
        /// Otherwise, for an id such as "P1:2", it looks up "P1" (the text before the first colon)
        /// in the RAM configuration and takes that parameter's address as it is, even "0". An id
        /// without a colon, or one with no RAM match, yields an empty string.
        /// </summary>
        private string GetMbAddress(IParameter param)
        {
            string address = string.Empty;
            IExtendedAttribute extAtrribute = param.GetAttribute(AttributeAddress);
            if ((extAtrribute != null) && (!extAtrribute.AsString().Equals("0")))
            {
                address = extAtrribute.AsString();
            }
            else
            {
                string[] relativeId = param.Id.Split(':');
                if (relativeId.Length > 1)
                {
                    string uniqueId = relativeId[0];
                    IParameter RAMparam = RamConfiguration?.GetParameter(uniqueId);
                    if (RAMparam != null)
                    {
                        extAtrribute = RAMparam.GetAttribute(AttributeAddress);
                        if (extAtrribute != null)
                        {
                            address = extAtrribute.AsString();
                        }
                    }
                }
            }

            return address;
        }

        /// <summary>
        /// Same fields as PrepareSupportedRowData, except that LongLabel is null when missing,
        /// Selected is not set, and exceptions propagate to the caller.
        /// </summary>
        private RowData PrepareRowData(IParameter param)
        {
            RowData rowData = new RowData();
            rowData.Code = (param?.GetAttribute(AttributeMnemo) != null) ? param.GetAttributeValue(AttributeMnemo) : param.Id;
            IExtendedAttribute longLabel = param?.GetAttribute(AttributeLongLabel);
            rowData.LongLabel = (longLabel != null) ? longLabel.AsString() : null;
            IExtendedAttribute valueAttribute = param.GetAttribute(AttributeValue);
            if (valueAttribute != null)
            {
                rowData.BitLength = GetBitLengthValue(valueAttribute);
            }

            //Get Modbus Address and add Mb to the address
            rowData.Address = GetMbAddress(param);
            return rowData;
        }

        /// <summary>
        /// Maps the attribute's data type to a width string. 32-bit integer, enum, mixed and
        /// register types give "32", the 16-bit ones give "16", a boolean attribute gives "1", and
        /// anything else or a null attribute gives an empty string. The tests run in order, so the
        /// first match wins.
        /// </summary>
        private string GetBitLengthValue(IAttribute atrribute)
        {
            string bitLength = string.Empty;

            if (atrribute != null)
            {
                IDataType dataType = atrribute.DataType;

                if (dataType is ParametersManager.Descriptors.DataTypes.UInt32Type ||
                       dataType is ParametersManager.Descriptors.DataTypes.Int32Type ||
                       dataType is ParametersManager.Descriptors.DataTypes.Enums.EnumType<uint> ||
                       dataType is ParametersManager.Descriptors.DataTypes.Enums.EnumType<int> ||
                       dataType is ParametersManager.Descriptors.DataTypes.Mixed.MixedType<uint> ||
                       dataType is ParametersManager.Descriptors.DataTypes.Mixed.MixedType<int> ||
                       dataType is ParametersManager.Descriptors.DataTypes.RegisterDataTypeTemplate<uint> ||
                       dataType is ParametersManager.Descriptors.DataTypes.RegisterDataTypeTemplate<int>)
                {
                    bitLength = "32";
                }
                else if (dataType is ParametersManager.Descriptors.DataTypes.UInt16Type ||
                   dataType is ParametersManager.Descriptors.DataTypes.Int16Type ||
                   dataType is ParametersManager.Descriptors.DataTypes.Enums.EnumType<ushort> ||
                   dataType is ParametersManager.Descriptors.DataTypes.Enums.EnumType<Int16> ||
                   dataType is ParametersManager.Descriptors.DataTypes.Mixed.MixedType<ushort> ||
                   dataType is ParametersManager.Descriptors.DataTypes.Mixed.MixedType<Int16> ||
                   dataType is ParametersManager.Descriptors.DataTypes.RegisterDataTypeTemplate<ushort> ||
                   dataType is ParametersManager.Descriptors.DataTypes.RegisterDataTypeTemplate<short>)
                {
                    bitLength = "16";
                }
                else if (atrribute is BooleanAttribute)
                {
                    bitLength = "1";
                }
            }

            return bitLength;
        }

        /// <summary>
        /// Stores id as panelId and resolves the device model and RAM configuration first, whatever
        /// the final result. It returns false when the GUI manager brick is missing or the panel
        /// has no configuration text.
        /// </summary>
        public override bool InitializePresenter(string id)
        {
            base.panelId = id;

            string domainId = kernel.DomainId;
            // The brick is looked up under the domain's drive device-module element id.
            ParametersManagerBrick parameterManagerBrickObject = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(domainId + "#DEV#Drive#DeviceModule.CD.ParameterModel");

            DeviceModel = parameterManagerBrickObject.GetModel("DeviceParameters");
            RamConfiguration = DeviceModel.GetConfiguration("RAM");

            // Issue [143236]
            HiddenParameters = new Dictionary<string, IParameter>();

            // Starts as true and is set to false only when the GUI manager brick or the panel's
            // configuration text is missing.
            bool successful = true;
            GUIManagerBrick guiManagerBrick = kernel.ElementsProvider.GetElement<GUIManagerBrick>(kernel.DomainId + GuiModuleElementId);

            if (guiManagerBrick != null)
            {
                PanelData panelData = guiManagerBrick.GetPanelData(id);
                if ((panelData != null) && (!string.IsNullOrEmpty(panelData.Configuration)))
                {
                    // May throw from XML parsing or from LoadColumnSettings, and the exception
                    // propagates out of InitializePresenter.
                    SetConfiguration(panelData.Configuration);
                }
                else
                {
                    successful = false; // Case 41899
                }
            }
            else
            {
                successful = false; // Case 41899
            }

            return successful;
        }

        /// <summary>
        /// Remedy 167275 Optimize memory
        /// </summary>
        /// <returns></returns>
        public override bool ReleasePresenter()
        {
            // Clears and drops the hidden-parameter map, then returns true. The other cached lists
            // are kept.
            HiddenParameters.Clear();
            HiddenParameters = null;
            return true;
        }

        /// <summary>
        /// To treat external request from another HMI.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns> The response message of the method.</returns>
        public override UiResponseMessage TreatCurrentExternalRequest(UiRequestMessage request)
        {
            // External requests take the same path as TreatCurrentRequest.
            UiResponseMessage response = null;
            if (request is SetInfoRqst setInfoValueRqst)
            {
                response = SetInfoIdValue(setInfoValueRqst.InfoId, setInfoValueRqst.Value);
            }
            else if (request is GetInfoRqst getInfoValueRqst)
            {
                response = GetInfoIdValue(getInfoValueRqst.InfoId);
            }
            else if (request is PerformActionRqst doActionRqst)
            {
                response = PerformAction(doActionRqst.ActionId, doActionRqst.Arguments);
            }

            return response;
        }

        /// <summary>
        /// Reads the value attribute of the first ParameterManagerPortId element, and the id
        /// attribute and outer XML of the first Model element. The model is loaded only when all
        /// three are found and some parameter manager brick's port has a PMId equal to that value;
        /// otherwise nothing changes. Malformed XML throws from InnerXml.
        /// </summary>
        public void SetConfiguration(string buffer)
        {
            if (!string.IsNullOrEmpty(buffer) && !buffer.Equals(String.Empty))
            {
                string paramId = null;
                string modelId = null;
                string xmlModel = null;
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external references in the buffer are not fetched while
                // loading.
                xmlDoc.XmlResolver = null;
                xmlDoc.InnerXml = buffer;
                //load the Xml Document with its content
                XmlNodeList portNode = xmlDoc.GetElementsByTagName("ParameterManagerPortId");
                if (portNode.Count > 0)
                {
                    XmlAttributeCollection attributecollection = portNode[0].Attributes;
                    if (attributecollection != null)
                    {
                        XmlAttribute xmlAttribute = attributecollection["value"];
                        if (xmlAttribute != null)
                        {
                            paramId = xmlAttribute.Value;
                        }
                    }
                }

                XmlNodeList modelNode = xmlDoc.GetElementsByTagName("Model");
                if (modelNode.Count > 0)
                {
                    XmlAttributeCollection attributecollection = modelNode[0].Attributes;
                    if (attributecollection != null)
                    {
                        XmlAttribute xmlAttribute = attributecollection["id"];
                        if (xmlAttribute != null)
                        {
                            modelId = xmlAttribute.Value;
                        }
                    }

                    // The whole Model element, including its own tag, becomes the resource handed
                    // to the port.
                    xmlModel = modelNode[0].OuterXml;
                }

                //If the port id and the model are found then only set configuration
                if ((paramId != null) && (modelId != null) && (!string.IsNullOrEmpty(xmlModel)))
                {
                    IParametersManagerPort paramManagerPort = null;
                    // Takes the port of the first brick whose PMId equals the configured port id.
                    IEnumerable<ParametersManagerBrick> param = this.kernel.ElementsProvider.GetElements<ParametersManagerBrick>();
                    foreach (var parameterMgmtBrickObject in param)
                    {
                        if (parameterMgmtBrickObject.parameterManagerPort.PMId == paramId)
                        {
                            paramManagerPort = parameterMgmtBrickObject.parameterManagerPort;
                            break;
                        }
                    }

                    if (paramManagerPort != null)
                    {
                        // The model must be loaded into the port before SetConfigurationPM can
                        // fetch it by modelId.
                        paramManagerPort.LoadModelFromResource(xmlModel, null);
                        SetConfigurationPM(paramManagerPort, modelId);
                    }
                }
            }
        }

        #region PM info exchange

        /// <summary>
        /// Set the configuration.
        /// </summary>
        /// <param name="paramManagerPort">The parameter manager port.</param>
        /// <param name="modelId">The model identifier.</param>
        public bool SetConfigurationPM(IParametersManagerPort paramManagerPort, string modelId)
        {
            // Returns false on every path. The effect of a successful load shows only in
            // listOfColumns.
            bool result = false;
            if (paramManagerPort != null)
            {
                IModel model = paramManagerPort.GetModel(modelId);

                if (model != null)
                {
                    LoadConfiguration(model);
                }
            }

            return result;
        }

        /// <summary>
        /// Virtual, so subclasses can read more from the model; the base version loads only the
        /// column settings.
        /// </summary>
        public virtual void LoadConfiguration(IModel model)
        {
            LoadColumnSettings(model);
        }

        /// <summary>
        /// Throws when the model has no "Columns" configuration, and the exception reaches
        /// SetConfiguration's caller.
        /// </summary>
        private void LoadColumnSettings(IModel gridConfigPM)
        {
            IConfiguration paramConfig = gridConfigPM.GetConfiguration(_CONFIG_COLUMNS);
            if (paramConfig == null)
            {
                throw new ExtGUILibraryException(string.Format("{0}::{1}", "PSGridSetting", "LoadColumnSettings()"), _EXCEPTION_MODEL_HAS_NO_CONFIG, _CONFIG_COLUMNS);
            }

            IList<IParameter> columnList = paramConfig.GetParameters();
            this.listOfColumns = this.PrepareColumnList(columnList);
        }

        /// <summary>
        /// Turns each column parameter into a ColumnData, in the same order. Missing Label, display
        /// type or mapped attribute leave those fields at their defaults, and width defaults to
        /// "70".
        /// </summary>
        private IList<ColumnData> PrepareColumnList(IList<IParameter> listofColumns)
        {
            IList<ColumnData> columnlist = new List<ColumnData>();
            if (listofColumns != null)
            {
                ColumnData gridViewschema = null;
                foreach (IParameter column in listofColumns)
                {
                    short columnWidth = 70;
                    gridViewschema = new ColumnData();
                    //label
                    if (column.GetAttribute("Label") != null)
                    {
                        gridViewschema.Label = column.GetAttribute("Label").AsString();
                    }

                    if (column.GetAttribute("ColumnDisplayType") != null)
                    {
                        gridViewschema.DataType = column.GetAttribute("ColumnDisplayType").AsString();
                    }

                    if (column.GetAttribute("DisplayParamAttributeName") != null)
                    {
                        gridViewschema.MappedPMAttribute = column.GetAttribute("DisplayParamAttributeName").AsString();
                    }

                    if (column.GetAttribute("ColumnWidth") != null)
                    {
                        // TryParse sets columnWidth to 0 on failure. So "abc", or "40000" (above
                        // Int16's 32767), gives "0" rather than 70.
                        Int16.TryParse(column.GetAttribute("ColumnWidth").AsString(), out columnWidth);
                    }

                    gridViewschema.ColumnWidth = columnWidth.ToString();
                    //maintain the order of columns
                    columnlist.Add(gridViewschema);
                }
            }

            return columnlist;
        }
        #endregion

        // Fill the list from the tables up to RAM
        private void FillParameterList(IGroup group, ref IList<IParameter> parameterList)
        {
            // Walks depth-first, adding the group's own parameters before recursing into each
            // subgroup, and skips parameters already present. Any exception is swallowed, leaving
            // the list partly filled.
            try
            {
                //  Fill list for the DeviceModel selected as a RAM
                var groupParamList = group.GetParameters() as List<IParameter>;

                // The parameters are added only when GetParameters returns a List<IParameter>; for
                // another list type they are skipped, but subgroups are still visited.
                if (groupParamList != null)
                {
                    foreach (IParameter parameter in groupParamList)
                    {
                        if (!parameterList.Contains(parameter))
                        {
                            parameterList.Add(parameter);
                        }
                    }
                }

                // The recursion shares the same accumulator, so a parameter that appears in
                // several subgroups is kept once, at its first position.
                foreach (IGroup subGroup in group.GetSubgroups())
                {
                    this.FillParameterList(subGroup, ref parameterList);
                }
            }
            catch (Exception)
            {
            };
        }

        // REMEDY : Expected result : #175644 To filter Device Parameter in DM without hiding it.
        private bool IsParameterAllowed(string id)
        {
            // Returns true unless the RAM configuration has a parameter with this id whose
            // TemplateId is exactly "device parameter". Unknown ids and a null RamConfiguration
            // also give true.
            bool isParamAllowed = true;

            IParameter param = RamConfiguration?.GetParameter(id);
            if (param != null && param.TemplateId == "device parameter")
            {
                isParamAllowed = false;
            }

            return isParamAllowed;
        }
    }
}
