/*
 * Serves a parameter-selection panel with rows built from the device model's parameter groups, and
 * loads the panel's grid columns from an XML configuration. InitializePresenter must run first. It
 * resolves the device model and its "RAM" configuration, then passes the panel's configuration
 * text to SetConfiguration. SetConfiguration loads the embedded model into the named
 * parameter-manager port and turns that model's "Columns" configuration into listOfColumns.
 * Internal and external requests are dispatched by message type; actions flatten a group and its
 * subgroups into one list and convert each parameter into a row with code, label, bit length and
 * address, using the RAM configuration for address lookups.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using GUILibraryInterfaces.DataObjects.ParameterSelection;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Descriptors.DataTypes.Mixed;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary.UISpecificMessages;
using System.Linq;
using ExtGUILibrary.Common;

namespace CommonFmkBusinessLib.ParameterSelection
{
    /// <summary>
    /// This class is to modify Parameter List for customers
    /// </summary>
    public class ParamSelectionModifyBusinessPresenter : PSDialogBoxGenericPresenter
    {

        #region FIELDS
       
        /// <summary>
        /// RAM configuration of the device model, set in InitializePresenter. GetParameterByAddress
        /// searches it, and GetMbAddress uses it as the fallback source of an address.
        /// </summary>
        private IConfiguration ramConfiguration;
        /// <summary>
        /// Appended to the kernel's domain id to find the GUI manager element that holds each
        /// panel's configuration text.
        /// </summary>
        private const string GuiModuleElementId = "#GUIModule#GUIModule.CD.GUIManager";
        /// <summary>
        /// Attribute names read from parameters: Mnemo gives the displayed code (the parameter Id
        /// is used when it is absent), LongLabel the label, Value the data type behind the bit
        /// length, and mbAddress the address.
        /// </summary>
        private const string AttributeMnemo = "Mnemo";
        private const string AttributeLongLabel = "LongLabel";
        private const string AttributeValue = "Value";
        private const string AttributeAddress = "mbAddress";
        
        /// <summary>
        /// Rows from the latest "SupporteParameters" or "CurrentParameters" action; each successful
        /// lookup replaces them, and a failed group lookup leaves the previous rows in place.
        /// </summary>
        protected IList<SupportedRowData> supportedRowData;
        protected IList<RowData> selectedRowData;
       
        /// <summary>
        /// Name of the configuration in the grid model whose parameters each describe one column.
        /// </summary>
        private const string _CONFIG_COLUMNS = "Columns";
        /// <summary>
        /// Message templates handed to ExtGUILibraryException together with the configuration name
        /// that belongs in the "%1" slot.
        /// </summary>
        private const string _EXCEPTION_MODEL_HAS_NO_CONFIG = "The model has no '%1' configuration!";
        private const string _EXCEPTION_CONFIG_HAS_NO_DEFINED_PARAM = "The configuration '%1' has no parameter defined!";
        
        /// <summary>
        /// Columns built by LoadColumnSettings and returned as is by "GetColumnList"; null until a
        /// configuration with columns has been loaded.
        /// </summary>
        private IList<ColumnData> listOfColumns;


        #endregion

        #region PROPERTIES
        /// <summary>
        /// Provides Device Model Element in Step1_PMPorts file
        /// </summary>
        protected IModel DeviceModel { get; set; }
        #endregion

        #region PUBLIC_METHODS

        /// <summary>
        /// Treats the message received from the panel
        /// </summary>
        /// <param name="request">the message coming from panel</param>
        /// <returns>the response to the panel</returns>
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            // Stays null, and is returned as null, for any request that is neither a set, a get
            // nor an action request.
            UiResponseMessage response = null;

            SetInfoRqst setInfo;
            if ((setInfo = request as SetInfoRqst) != null)
            {
                // SetInfoIdValue stores nothing; its response only echoes the info id with Success
                // set to false.
                response = SetInfoIdValue(setInfo.InfoId, setInfo.Value); // assuming setting a variable never fails ...
            }
            else
            {
                GetInfoRqst getInfo;
                if ((getInfo = request as GetInfoRqst) != null)
                {
                    // The info id is used directly as a group id of the device model.
                    response = GetInfoIdValue(getInfo.InfoId);
                }
                else
                {
                    PerformActionRqst perfActRq;
                    if ((perfActRq = request as PerformActionRqst) != null)
                    {
                        response = PerformAction(perfActRq.ActionId, perfActRq.Arguments);
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Looks infoId up as a device-model group. Value becomes that group's own parameter list
        /// (subgroup parameters are not merged in) and stays unset when no group has that id.
        /// </summary>
        private UiResponseMessage GetInfoIdValue(string infoId)
        {
            GetInfoRsp getInfoResp = new GetInfoRsp(this.panelId) { InfoId = infoId, }; // assuming getting of variables never fail ...

            IGroup dataGroup = DeviceModel.GetGroup(infoId);
            
            if (dataGroup != null)
            {
                getInfoResp.Value = dataGroup.GetParameters();
            }
            return getInfoResp;
        }

        /// <summary>
        /// Writes no value anywhere; newValue is not read.
        /// </summary>
        private UiResponseMessage SetInfoIdValue(string infoId, object newValue)
        {
            SetInfoRsp setInfoResp = new SetInfoRsp(this.panelId)
            {
                InfoId = infoId,
                Success = false,
            };
            return setInfoResp as UiResponseMessage;
        }

        /// <summary>
        /// Action ids are matched exactly as spelled, including "SupporteParameters"; an unknown id
        /// returns the empty response created below.
        /// </summary>
        private UiResponseMessage PerformAction(string actionId, object arguments)
        {
            PerformActionRspExt result = new PerformActionRspExt(this.panelId);
            string receivedEvent = string.Empty;

            // Fresh accumulator on each call, filled by reference in FillParameterList, so
            // duplicate removal only applies within a single request.
            IList<IParameter> parameterList = new List<IParameter>();
            
            //CurrentId: Data Id for current parameter list and SubGroupId: Data Id for supported parameter list
            if((receivedEvent = Convert.ToString(arguments)) != null)
            {
                // For the two group actions, the argument text is the id of the group to read from
                // the device model.
                switch (actionId)
                {
                    case "GetColumnList":
                        result.Result = this.listOfColumns;
                        break;
                    case "CurrentParameters":
                        //Get Current Parameter Group
                        IGroup currentGroup = DeviceModel.GetGroup(receivedEvent);
                        // When no group matches, Result stays unset and selectedRowData keeps the
                        // rows from an earlier request.
                        if(currentGroup != null)
                        {
                            //Get All parameters for current rampconfiguration group
                            FillParameterList(currentGroup, ref parameterList); 

                            //Based on filter criteria filter those parameters
                            selectedRowData = PopulateSelectedParameters(parameterList);
                            //prepare parameters to show to user in GUI list
                            result.Result = selectedRowData;
                        }
                        break;
                    case "SupporteParameters":
                        //Get Supported Parameter Group
                        IGroup supportedGroup = DeviceModel.GetGroup(receivedEvent);
                        if(supportedGroup != null)
                        {
                            // Collects the group's parameters and those of all nested subgroups,
                            // in depth-first order.
                            FillParameterList(supportedGroup, ref parameterList);

                            supportedRowData = PopulateSupportededParameters(parameterList);
                            result.Result = supportedRowData;
                        }
                        break;
                    case "GetParameterByAddress":
                        // This action expects an object array whose first element is the address;
                        // any other argument type returns the default empty response.
                        object[] arg = arguments as object[];
                        if (arg != null)
                        {
                            result = this.GetParameterByAddress(arg);
                        }
                        break;
                }
            }
            return result;
        }


        /// <summary>
        /// Walks the RAM configuration in order and stops at the first parameter whose persisted
        /// mbAddress text equals the argument text. On a match, Result is a three-slot array of
        /// code, long label and bit length. For example, "40" parses as ushort 40 and matches a
        /// persisted "40"; "040" also parses, but it matches only a persisted "040", because the
        /// comparison is between strings, not numbers.
        /// </summary>
        private PerformActionRspExt GetParameterByAddress(object[] arguments)
        {
            PerformActionRspExt result = new PerformActionRspExt(this.panelId) { ActionId = "GetParameterByAddress", Success = false };
            // Slot 1 is preset to an empty string so the label slot is filled even without a
            // LongLabel attribute; slot 2 stays null when there is no Value attribute.
            string[] activeMessage = new string[3];
            activeMessage[1] = "";

            // The parse only gates the search to text within 0 to 65535. For example, "70000" or
            // "-1" skip the loop and return Success false.
            if ((arguments.Length > 0) && UInt16.TryParse(arguments[0].ToString(), out ushort address))
            {
                foreach (IParameter parameter in this.ramConfiguration.GetParameters())
                {
                    IExtendedAttribute mbAddress = parameter.GetAttribute(AttributeAddress);
                    if((mbAddress != null) && (mbAddress.PersistedValueAsString() == arguments[0].ToString()))
                    {
                        result.Success = true;
                        IExtendedAttribute longLabel = parameter.GetAttribute(AttributeLongLabel);
                        if(longLabel != null)
                        {
                            string longLabelValue = longLabel.AsString();
                            activeMessage[1] = longLabelValue;
                        }
                        IExtendedAttribute value = parameter.GetAttribute(AttributeValue);
                        if (value != null)
                        {
                            string bitLengthValue = GetBitLengthValue(value.DataType);
                            activeMessage[2] = bitLengthValue;
                        }

                        // The code uses the same Mnemo-or-Id rule as the row builders, so panel
                        // lookups and list rows show the same code.
                        activeMessage[0] = parameter.GetAttribute(AttributeMnemo) != null ? parameter.GetAttributeValue(AttributeMnemo) : parameter.Id;

                        result.Result = activeMessage;

                        break;
                    }
                }
            }
            return result;
        }




        #endregion

        #region PROTECTED_METHODS
        /// <summary>
        /// Converts list of parameters to displayable format(SelectedRowData: To show in selected parameter list)
        /// </summary>
        /// <param name="parameterList">The list of parameters to convert.</param>
        /// <returns>The displayable parameter list.</returns>
        private IList<RowData> PopulateSelectedParameters(IList<IParameter> parameterList)
        {
            // One row per parameter, in input order, with no filtering.
            IList<RowData> selectedRowData = new List<RowData>();

            foreach (IParameter param in parameterList)
            {                
                RowData selectedRowParam = PrepareRowData(param);
                           
                selectedRowData.Add(selectedRowParam);
            }
            return selectedRowData;

        }

        /// <summary>
        /// Like PopulateSelectedParameters, this keeps every parameter and the input order, but
        /// builds SupportedRowData.
        /// </summary>
        private IList<SupportedRowData> PopulateSupportededParameters(IList<IParameter> parameterList)
        {
            IList<SupportedRowData> supportedRowData = new List<SupportedRowData>();
            foreach (IParameter param in parameterList)
            {
                SupportedRowData supportedRowParam = PrepareSupportedRowData(param);
                supportedRowData.Add(supportedRowParam);


            }
            return supportedRowData;
        }

        /// <summary>
        /// Prepares row entry for parameter list(Only for supported parameter list)
        /// </summary>
        /// <param name="param">The parameter which is to be parsed.</param>
        /// <returns>A row of parameter list.</returns>
        private SupportedRowData PrepareSupportedRowData(IParameter param)
        {

            SupportedRowData supportedRowParam = new SupportedRowData();
            supportedRowParam.Code = ((param?.GetAttribute(AttributeMnemo)) != null) ? param.GetAttributeValue(AttributeMnemo) : param.Id;
            // The label falls back to an empty string here, whereas PrepareRowData leaves it null
            // when the attribute is missing.
            supportedRowParam.LongLabel = param.GetAttribute(AttributeLongLabel) != null ? param.GetAttributeValue(AttributeLongLabel) : string.Empty;
            
            IExtendedAttribute attributeValue = param?.GetAttribute(AttributeValue);
            if (attributeValue != null)
            {
                // Without a Value attribute BitLength keeps its default; otherwise it is "32",
                // "16" or empty, as GetBitLengthValue decides.
                supportedRowParam.BitLength = GetBitLengthValue(attributeValue.DataType);
            }

            IExtendedAttribute attributeMbAddress = param?.GetAttribute(AttributeAddress);
            // An address of "0" is shown as "N/A" and a missing attribute gives null; unlike
            // GetMbAddress, the RAM configuration is not consulted.
            supportedRowParam.Address = attributeMbAddress?.AsString() == "0" ? "N/A" : attributeMbAddress?.AsString();
            // Supported rows always start unselected.
            supportedRowParam.Selected = false;

            return supportedRowParam;
        }

        private RowData PrepareRowData(IParameter param)
        {

            RowData paramRow = new RowData();
            paramRow.Code = ((param?.GetAttribute(AttributeMnemo)) != null) ? param.GetAttributeValue(AttributeMnemo) : param.Id;
            IExtendedAttribute attributeLongLabel = param?.GetAttribute(AttributeLongLabel);
            paramRow.LongLabel = attributeLongLabel?.AsString();

            IExtendedAttribute attributeValue = param?.GetAttribute(AttributeValue);
            if (attributeValue != null)
            {
                paramRow.BitLength = GetBitLengthValue(attributeValue.DataType);
            }

            // Unlike the supported rows, the address here may come from the RAM configuration when
            // the parameter's own address is missing or "0".
            paramRow.Address = GetMbAddress(param);
            return paramRow;
        }

        /// <summary>
        /// Returns the parameter's own mbAddress unless it is missing or "0". In that case, if the
        /// Id contains ':', the text before the first colon names a RAM parameter whose mbAddress
        /// is used. For example, Id "P1:3" with own address "0" looks up "P1". An Id without a
        /// colon, or a failed lookup, gives an empty string.
        /// </summary>
        private string GetMbAddress(IParameter param)
        {
            string mbAddress = string.Empty;
            IExtendedAttribute attributeMbAddress = param.GetAttribute(AttributeAddress);

            // A zero address counts as having no address of its own.
            if (attributeMbAddress != null && !attributeMbAddress.AsString().Equals("0")) // in case of modification of model parameter for already existing Ram config parameter, paramdata will not be null and mbaddress value of param will be zero.
            {
                mbAddress = attributeMbAddress.AsString();

            }
            else
            {
                // Split yields more than one part only when the Id contains at least one colon;
                // only the first part is used.
                string[] paramName = param.Id.Split(new char[] { ':' });

                if (paramName.Length > 1) // in case of added new parameter in device model case, paramName will be null if that parameter is not defined in Ram Configuration
                {
                    string name = paramName[0];
                        
                    // If the RAM configuration was never set, the lookup yields null and the
                    // result stays empty.
                    IParameter param1 = this.ramConfiguration?.GetParameter(name);
                       

                    if (param1 != null)
                    {
                        attributeMbAddress = param1.GetAttribute(AttributeAddress);
                        if(attributeMbAddress != null)
                        {
                            // The RAM parameter's address is taken as is, even when it is itself
                            // "0".
                            mbAddress = attributeMbAddress.AsString();
                        }
                    }
                }

            }
            return mbAddress;
        }

        /// <summary>
        /// Classifies the data type by exact type tests: 32-bit integer types (plain, enum, mixed
        /// and register-template forms, signed or unsigned) give "32", and the 16-bit equivalents
        /// give "16". Any other type, such as an 8-bit or floating type, gives an empty string, as
        /// does null, because "is" is false for null.
        /// </summary>
        private string GetBitLengthValue(IDataType dataType)
        {
            string bitLength = string.Empty;
            if (dataType is UInt32Type || dataType is Int32Type || dataType is EnumType<uint> || dataType is EnumType<int> || dataType is MixedType<uint> || dataType is MixedType<int> || dataType is RegisterDataTypeTemplate<uint> || dataType is RegisterDataTypeTemplate <int>)
            {
                bitLength = "32";
            }
            else if (dataType is UInt16Type || dataType is Int16Type || dataType is EnumType<ushort> || dataType is EnumType<short> || dataType is MixedType<ushort> || dataType is MixedType<short> || dataType is RegisterDataTypeTemplate<ushort> || dataType is RegisterDataTypeTemplate<short>)
            {
                bitLength = "16";
            }
            return bitLength;
        }
       
        /// <summary>
        /// Initializes the panel presenter.
        /// </summary>
        /// <param name="id">The id of the panel.</param>
        public override bool InitializePresenter(string id)
        {
            // Stored first because every response built later carries this panel id.
            this.panelId = id;

            string domainId = this.kernel.DomainId;

            // The device model and its RAM configuration are fetched before the panel
            // configuration, so request handlers and GetMbAddress can use them.
            ParametersManagerBrick deviceModelElement = this.kernel.ElementsProvider.GetElement<ParametersManagerBrick>(domainId + @"#DEV#Drive#DeviceModule.CD.ParameterModel");

            // Get Device model
            this.DeviceModel = deviceModelElement.GetModel("DeviceParameters");

            //Get Ram Configuration from model
            this.ramConfiguration = this.DeviceModel.GetConfiguration("RAM");

            // False when the GUI manager element, its panel data or the configuration text is
            // missing; DeviceModel and ramConfiguration are set even then.
            bool successInitialisation = true;
            // load the configuration only after Model Loading(in the ModelLoadedState) since the ramConfiguration (excluded configuation object) is populated at this stage

            GUIManager.Architecture.GUIManagerBrick guiModule = this.kernel.ElementsProvider.GetElement<GUIManager.Architecture.GUIManagerBrick>(kernel.DomainId + GuiModuleElementId);
            if (guiModule != null)
            {
                GUIManager.Common.PanelData panelConfiguration = guiModule.GetPanelData(id);
                if (panelConfiguration != null && !string.IsNullOrEmpty(panelConfiguration.Configuration))
                {
                    // The result stays true whatever SetConfiguration does. XML without the
                    // expected nodes loads nothing silently, while a loaded model lacking a
                    // "Columns" configuration makes LoadColumnSettings throw out of this call.
                    SetConfiguration(panelConfiguration.Configuration);
                }
                else
                {
                    successInitialisation = false;
                }
            }
            else
            {
                successInitialisation = false;
            }

            return successInitialisation;

        }

        /// <summary>
        /// Releases the presenter
        /// </summary>
        public override bool ReleasePresenter()
        {
            // Holds nothing that needs releasing, so it always reports success.
            return true;
        }

        /// <summary>
        /// Treats the message from external panel
        /// </summary>
        /// <param name="request">the message from external panel</param>
        /// <returns>the response</returns>
        public override UiResponseMessage TreatCurrentExternalRequest(UiRequestMessage request)
        {
            // External requests are dispatched exactly like panel requests, to the same three
            // handlers.
            UiResponseMessage response = null;

            // branch behaviors according to the request type
            SetInfoRqst setInfo;
            if ((setInfo = request as SetInfoRqst) != null)
            {
                response = SetInfoIdValue(setInfo.InfoId , setInfo.Value); // assume that variable assignment can not fail ...
            }
            else
            {
                GetInfoRqst getInfo;
                if ((getInfo = request as GetInfoRqst) != null)
                {
                    response = GetInfoIdValue(getInfo.InfoId);
                }
                else
                {
                    PerformActionRqst perfActRq ;
                    if ((perfActRq = request as PerformActionRqst ) != null)
                    {
                        response = PerformAction(perfActRq.ActionId, perfActRq.Arguments);
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Sets the GUIElements List Configuration and the configuration of the Presenter.
        /// </summary>
        /// <param name="buffer">string content of config</param>
        public void SetConfiguration(string buffer)
        {
            // Expects a ParameterManagerPortId element whose "value" attribute names a port's
            // PMId, and a Model element whose "id" attribute names the model to load. Only the
            // first element of each kind is read.
            string PMName = null;
            string modelID = null;
            string modelInner = null;

            XmlDocument xdoc = new XmlDocument();
            // With no resolver, external resources referenced by the XML are not fetched while it
            // is parsed.
            xdoc.XmlResolver = null;
            if (!string.IsNullOrEmpty(buffer) && !xdoc.Equals(string.Empty))
            {

                // Assigning InnerXml parses the buffer; malformed XML throws an XmlException out
                // of this method.
                xdoc.InnerXml = buffer;

                //Step 1 of read Parameter Manager Port from respective model file.
                XmlNodeList pmNodes = xdoc.GetElementsByTagName("ParameterManagerPortId");

                if (pmNodes.Count > 0)
                {
                    XmlAttributeCollection pmNodeAttributes = pmNodes[0].Attributes;
                    if (pmNodeAttributes != null)
                    {
                        XmlAttribute value = pmNodeAttributes["value"];
                        if (value != null)
                        {
                            PMName = value.Value;
                        }
                    }
                }

                //Step 2 of read Model

                XmlNodeList modelNodes = xdoc.GetElementsByTagName("Model");
                if (modelNodes.Count > 0)
                {
                    XmlAttributeCollection pmNodeAttributes = modelNodes[0].Attributes;
                    if (pmNodeAttributes != null)
                    {
                        XmlAttribute value = pmNodeAttributes["id"];
                        if (value != null)
                        {
                            modelID = value.Value;
                        }
                    }
                    // OuterXml includes the Model element's own tag, so the complete element is
                    // handed to the port.
                    modelInner = modelNodes[0].OuterXml;

                }


                // All three values are required; otherwise nothing is loaded and listOfColumns
                // keeps its previous value.
                if (PMName != null && modelID != null && !string.IsNullOrEmpty(modelInner))
                {
                    //Step 3 Get Parameter Manager Port from respective Parameter Manager
                    IParametersManagerPort pmPort = null;
                    // The first brick whose port PMId equals the configured name is used; with no
                    // match, nothing is loaded.
                    foreach (ParametersManagerBrick pbrick in this.kernel.ElementsProvider.GetElements<ParametersManagerBrick>())
                    {
                        if (pbrick.parameterManagerPort.PMId == PMName)
                        {
                            pmPort = pbrick.parameterManagerPort;
                            break;
                        }
                    }

                    // The model has to be loaded into the port before SetConfigurationPM asks the
                    // port for it by modelID.
                    if (pmPort != null)
                    {
                        // Step 4 Load Model from Model Manager
                        pmPort.LoadModelFromResource(modelInner, null);

                        //Step 5 Load Configurations (columns) from Model Manager
                        this.SetConfigurationPM(pmPort, modelID);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the model with the given id from the port and passes it to LoadConfiguration. A
        /// null port or an unknown id leaves the columns unchanged.
        /// </summary>
        public bool SetConfigurationPM(IParametersManagerPort paramManagerPort, string modelId)
        {
            bool resultOk = false;
            if (paramManagerPort != null)
            {
                //Get Model from respective Model manager
                IModel gridConfigPM = paramManagerPort.GetModel(modelId);

                if (gridConfigPM != null)
                {
                    this.LoadConfiguration(gridConfigPM);
                }
            }
            return resultOk;
        }

        #endregion

        #region PRIVATE_METHODS

        /// <summary>
        /// Loads the grid configuration from the model.
        /// </summary>
        public virtual void LoadConfiguration(IModel model)
        {
            // Virtual, so a derived presenter can add more loading; column loading happens only
            // through this call.
            this.LoadColumnSettings(model);
        }


        /// <summary>
        /// Loads the columns settings for the grid.
        /// </summary>
        /// <param name="gridConfigPM">The model containing the grid configuration.</param>
        private void LoadColumnSettings(IModel gridConfigPM)
        {
            // A model without a "Columns" configuration throws ExtGUILibraryException, which
            // propagates through SetConfiguration up to InitializePresenter.
            IConfiguration colConf = gridConfigPM.GetConfiguration(_CONFIG_COLUMNS);
            if (colConf == null)
            {
                // exception
                throw new ExtGUILibraryException("PSGridSetting::LoadColumnSettings()" , _EXCEPTION_MODEL_HAS_NO_CONFIG , _CONFIG_COLUMNS );
            }

            IList<IParameter> columns = colConf.GetParameters();

            // Replaces any earlier column list entirely rather than merging into it.
            listOfColumns = PrepareColumnList(columns);
        }


        /// <summary>
        /// Builds one ColumnData per parameter of the Columns configuration, taking Label,
        /// ColumnDisplayType, DisplayParamAttributeName and ColumnWidth from its attributes. Absent
        /// attributes leave the fields at their defaults, and a null list gives an empty result.
        /// </summary>
        private IList<ColumnData> PrepareColumnList(IList<IParameter> listofColumns)
        {
            IList<ColumnData> columnList = new List<ColumnData>();
            if (listofColumns != null)
            {
                ColumnData column = null;
                foreach (IParameter currentcolumn in listofColumns)
                {
                    //default column width
                    short columnWidth = 70;
                    column = new ColumnData();
                    if ((currentcolumn.GetAttribute("Label")) != null)
                    {
                        column.Label = currentcolumn.GetAttribute("Label").AsString();
                    }
                    if ((currentcolumn.GetAttribute("ColumnDisplayType")) != null)
                    {
                        column.DataType = currentcolumn.GetAttribute("ColumnDisplayType").AsString();
                    }
                    if ((currentcolumn.GetAttribute("DisplayParamAttributeName")) != null)
                    {
                        column.MappedPMAttribute = currentcolumn.GetAttribute("DisplayParamAttributeName").AsString();
                    }
                    if ((currentcolumn.GetAttribute("ColumnWidth")) != null)
                    {
                        // TryParse sets the width to 0 on failure, so "abc" or "40000" yields "0",
                        // not 70; only a missing attribute keeps the default of 70.
                        short.TryParse(currentcolumn.GetAttribute("ColumnWidth").AsString(), out columnWidth);
                    }
                    // The width is stored as text, for example "70".
                    column.ColumnWidth = columnWidth.ToString();
                    columnList.Add(column);

                }
            }
            return columnList;
        }
        

        /// <summary>
        /// This method read the parameter(parameterIds) from xml file and compare with current parameter groups in ram configuration
        /// If parameter in xml not found in current group, then that parameter is added to respective group otherwise ignore it
        /// </summary>
        /// <param name="group"></param>
        /// <param name="parameterList"></param>
        private void FillParameterList(IGroup group, ref IList<IParameter> parameterList)
        {
            // The group's own parameters are added only when GetParameters returns a concrete
            // List<IParameter>; with any other list type they are skipped, although subgroups are
            // still visited. A parameter already collected is not added again, so one shared by
            // several subgroups appears once, at its first position.
            if (group.GetParameters() is List<IParameter> parameters)
            {
                foreach (IParameter currentparameter in parameters)
                {
                    if (!parameterList.Contains(currentparameter))
                    {
                        parameterList.Add(currentparameter);
                    }
                }
            }
            foreach (IGroup subGroup in group.GetSubgroups())
            {
                // Recurses depth-first, so each group's own parameters come before those of its
                // subgroups, and the recursion goes as deep as the groups are nested.
                this.FillParameterList(subGroup, ref parameterList);
            }
        }


        #endregion 

    }
}
