/*
 * Holds the system device's services: choosing which device modules can load from topology
 * parameter values, detecting the format of an import buffer, forwarding instance-data and
 * UI-messenger requests, building a printable topology table as XML, running deep identification,
 * importing conversion data, and reacting to communication timeouts and aborted connections. The
 * input services split their work across DecodeParameters, ExecuteService and EncodeResult. The
 * synchronous services do everything in DoExecute and answer with an object array. Several
 * services work through the owning SystemDeviceBrick (its parameters manager, function manager and
 * GUI manager) and through the kernel's services manager, which launches sub-services and receives
 * error notifications. ImportConversionData drives a fixed chain of conversion sub-services, and
 * each step's boolean answer decides whether the next one runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using ArchitectureLayer.Services;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using System.Xml;
using ArchitectureLayer.Architecture;
using System.Threading;
using System.IO;
using Tools.Xml;

namespace RENLAVO.SysDev.System
{
    /// <summary>
    /// Derived classes fill topologyModulesList in RegisterTopologyData. Each execution then
    /// rebuilds, for every module, the string-list attribute at its path so that it holds only the
    /// modules whose topology parameters currently read supported values.
    /// </summary>
    public abstract class GetDevicesModulesToLoad : SynchronousService
    {
        protected const string SERVICE_ID = "GetDevicesModulesToLoad";

        /// <summary>
        /// Cast from the owner in the constructor; gives access to the parameters manager, which
        /// holds both the module list attributes and the topology parameters that decide them.
        /// </summary>
        protected readonly SystemDeviceBrick systemDevice;

        // this structure represents the dictionary with key = module (search path) and
        // with value = a dictionary which 
        // has key = parameter and 
        // has value = list of supported values -
        // this structure will be updated based on a call to AddModuleWithSupportedValues
        private Dictionary<string, Dictionary<string, List<string>>> modulesAndSupportedValues = new Dictionary<string, Dictionary<string, List<string>>>();

        /// <summary>
        /// Called by DoExecute only while topologyModulesList is empty. An implementation that
        /// fills the list therefore runs once, and one that leaves it empty is called again on
        /// every execution.
        /// </summary>
        protected abstract void RegisterTopologyData();

        /// <summary>
        /// Modules checked by AnalyseModulesToLoad, in list order; several modules may share one
        /// modulePath and so end up in the same list attribute.
        /// </summary>
        protected List<TopologyModule> topologyModulesList = new List<TopologyModule>();

        /// <summary>
        /// The owner must be a SystemDeviceBrick; any other IDeviceBrick makes the cast below throw
        /// InvalidCastException.
        /// </summary>
        public GetDevicesModulesToLoad(IDeviceBrick serviceOwner)
            : base(SERVICE_ID, (IServiceOwner)serviceOwner)
        {
            this.systemDevice = (SystemDeviceBrick)serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // Start time for the debug timing written after the analysis.
            DateTime debug1 = DateTime.Now;

            if(this.topologyModulesList.Count == 0)
            {
                // we need to register the topology data
                // this function will be implemented in derivates
                // classes and will call AddModuleWithSupportedValues
                // for each module
                RegisterTopologyData();
            }
           
                 
            bool isSomeThingAvailable = this.AnalyseModulesToLoad();
            DateTime debug2 = DateTime.Now;
            TimeSpan diff = debug2 - debug1;
            // Prints only the seconds component of the elapsed time (0 to 59), so a run of 1
            // minute 5 seconds prints 5.
            Debug.WriteLine("------ timing for service -- " + diff.Seconds.ToString());

            // Single element: true when at least one module was added to its list attribute during
            // this execution.
            return new object[] { isSomeThingAvailable};
        }
        



        /// <summary>
        /// Registers a module's parameter-to-supported-values map under its name; registering the
        /// same name a second time throws instead of overwriting. The argument must really be a
        /// Dictionary&lt;string, List&lt;string&gt;&gt;, or the cast throws.
        /// </summary>
        protected void AddModuleWithSupportedValues(string moduleName, IEnumerable moduleAndSupportedValues)
        {
            if (!this.modulesAndSupportedValues.ContainsKey(moduleName))
            {
                this.modulesAndSupportedValues.Add(moduleName, (Dictionary<string, List<string>>)moduleAndSupportedValues);
            }
            else
            {
                throw new Exception("GetDevicesModulesToLoad Service:AddModuleWithSupportedValues - module already registered");
            }
        }

        /// <summary>
        /// Works in two passes. The first clears the list attribute at every module path, so a
        /// module that no longer qualifies disappears and modules sharing a path start from empty.
        /// The second re-adds the qualifying modules. Example: a module with P1 supporting
        /// {"A","B"} and P2 supporting {"X"} is added when P1 reads "B" and P2 reads "X", and left
        /// out when P2 reads "Y".
        /// </summary>
        private bool AnalyseModulesToLoad()
        {
            bool isSomeThingAvailable = false;
            foreach (TopologyModule m in this.topologyModulesList)
            {
                ListOfStringsAttribute los = (ListOfStringsAttribute)this.systemDevice.parametersManager.GetAttribute(m.modulePath);
                if (los != null)
                {
                    los.Clear();
                }
            }
            foreach (TopologyModule m in this.topologyModulesList)
            {
                
                // A module with no topology parameters keeps this true and is always added.
                bool isModuleSupported = true;
                
                ListOfStringsAttribute los = (ListOfStringsAttribute)this.systemDevice.parametersManager.GetAttribute(m.modulePath);
                
                foreach (TopologyParameter tp in m.topologyConfiguration.supportedTopologyParametersList)
                {
                    IAttribute a = this.systemDevice.parametersManager.GetAttribute(tp.parameterPath);
                    string value = null;
                    // A missing parameter attribute rejects the module; value stays null, so the
                    // check below also breaks out unless null itself is listed as supported.
                    if (a == null)
                    {
                        isModuleSupported = false;
                    }
                    else
                    {
                        value = a.AsString();
                    }

                    // Any value outside the supported list rejects the module and skips its
                    // remaining parameters, since one mismatch is enough.
                    if (!tp.supportedValues.Contains(value))
                    {
                        isModuleSupported = false;
                        break;
                    }
                }
                if (isModuleSupported)
                {
                    // The entry is "data\" followed by the module name, not the module path; a
                    // module named Axis adds "data\Axis".
                    los.Add("data\\" + m.moduleName, true);
                    isSomeThingAvailable = true;
                }
            }
            return isSomeThingAvailable;
        }

       

        /// <summary>
        /// One condition of a module: the parameter at parameterPath must read, as a string, one of
        /// supportedValues.
        /// </summary>
        public class TopologyParameter
        {
            public readonly string parameterPath;
            public readonly List<string> supportedValues;

            public TopologyParameter(string parameterPath, IEnumerable supportedValues)
            {
                this.parameterPath = parameterPath;
                // Requires an actual List<string>; any other enumerable makes the cast throw
                // InvalidCastException.
                this.supportedValues = (List<string>)supportedValues;
            }
        }

        public class TopologyConfiguration
        {
            public readonly List<TopologyParameter> supportedTopologyParametersList;

            public TopologyConfiguration(IEnumerable supportedTopologyParametersList)
            {
                // Requires an actual List<TopologyParameter>; the list order is the order in which
                // AnalyseModulesToLoad checks the parameters.
                this.supportedTopologyParametersList = (List<TopologyParameter>)supportedTopologyParametersList;
            }
        }



        /// <summary>
        /// Pairs the name written into the list with the path of the list attribute it goes into
        /// and the conditions that decide it.
        /// </summary>
        public class TopologyModule
        {
            public readonly string moduleName;
            public readonly string modulePath;
            public TopologyConfiguration topologyConfiguration;

            public TopologyModule(string moduleName, string modulePath, TopologyConfiguration topologyConfiguration)
            {
                this.moduleName = moduleName;
                this.modulePath = modulePath;
                this.topologyConfiguration = topologyConfiguration;
            }
        }
    }

    /// <summary>
    /// Classifies an XML import buffer by the root's formatId attribute and, for the loader format,
    /// also by the namespace of the root's child. The detected format goes back to the caller
    /// inside an ImportFormat XML element.
    /// </summary>
    [DefaultServiceAttribute(true)]
    class GetImportExportFormat : ArchitectureLayer.Services.InputService
    {
        /// <summary>
        /// Returned by GetImportFormat only when the parsed document has no root element; every
        /// parsed root yields one of the named formats.
        /// </summary>
        private const string FORMAT_UNKNOWN = "FORMAT_UNKNWOWN";
        private const string DEFAULT_IMPORT_EXPORT_FORMAT = "DefaultFormat";
        private const string MULTILOADER_FORMAT = "Loader";
        private const string GRAPHICAL_TERMINAL_FORMAT = "GraphicalTerminal";
        private const string CONVERSION_FORMAT = "Conversion";
        private const string EXCEL_FORMAT = "ExcelData";
        private const string PS2_IMPORT_FORMAT = "PS2Import";

        private const string IMPORT_FORMATID_ARGS = "formatId";
        private const string EXPORT_FORMATID_ARGS = "formatId";

        private readonly SystemDeviceBrick systemDevice;
        public GetImportExportFormat(SystemDeviceBrick serviceOwner)
            : base("GetImportExportFormat",serviceOwner)
        {
            systemDevice = serviceOwner;
        }


        /// <summary>
        /// Returns {success, format}. When no string buffer is given, success is false, the format
        /// is empty and no dialog appears. When parsing fails, the error and buffer are reported
        /// and the import error dialog is shown.
        /// </summary>
        protected override object[] DecodeParameters(object[] parameters)
        {
            bool result = false;
            string importExportFormat = string.Empty;
            if ((0 < parameters.Length) && (parameters[0] is string))
            {
                string buffer = (string)parameters[0];
                try
                {
                    // An XmlException from parsing lands in the catch below; other exception types
                    // are not caught here.
                    importExportFormat = GetImportFormat(buffer);
                    result = true;
                }
                catch (XmlException e)
                {
                    // Something goes wrong: failure.
                    kernel.ServicesManager.NotifyError(ErrorLevel.Error,e.Message+"\tBUFFER IMPORT : "+buffer);
                }

                if (result == false)
                {
                    systemDevice.functionManager.DisplayMessageDialogBox(new FM.MsgConf(FM.MsgIco.Stop, FM.MsgStyle.Ok, FM.MsgBt.Ok, Properties.Resources.MESSAGE_IMPORT_ERROR_TITLE), new List<string>() { Properties.Resources.MESSAGE_IMPORT_ERROR });
                }
            }
            return new object[] { result, importExportFormat };
        }

        /// <summary>
        /// Throws XmlException for a malformed buffer, so callers must catch it. The loader test
        /// comes first, so a child in the loader configuration namespace wins over any formatId.
        /// Example: formatId "Conversion" with such a child gives "Loader"; formatId "Excel" or no
        /// formatId gives "DefaultFormat".
        /// </summary>
        public static string GetImportFormat(string buffer)
        {
            string result = FORMAT_UNKNOWN;
            XmlDocument newxmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the buffer are not
            // fetched while parsing.
            newxmlDoc.XmlResolver = null;
            newxmlDoc.LoadXml(buffer);

            if (newxmlDoc.DocumentElement != null)
            {
                string formatId = string.Empty;
                // A missing formatId leaves formatId empty, which falls through to the default
                // format unless the namespace test matches.
                XmlNode curNode = newxmlDoc.DocumentElement.Attributes.GetNamedItem(IMPORT_FORMATID_ARGS);
                if (curNode != null)
                {
                    formatId = curNode.Value;
                }

                XmlDocument testDoc = new XmlDocument();
                testDoc.XmlResolver = null;
                // Reparses the root's inner XML so the first child's namespace can be checked.
                // When the root has no single child element the namespace check is skipped.
                bool hasSingleChildElement;
                try
                {
                    testDoc.InnerXml = newxmlDoc.DocumentElement.InnerXml;
                    hasSingleChildElement = (testDoc.DocumentElement != null);
                }
                catch (XmlException)
                {
                    // Several child elements, or text beside the child, cannot form one document
                    // and throw here; that only disables the namespace test.
                    hasSingleChildElement = false;
                }

                // The short-circuit keeps NamespaceURI from being read when testDoc has no root
                // element.
                if ((formatId == MULTILOADER_FORMAT) ||
                     (hasSingleChildElement && testDoc.DocumentElement.NamespaceURI.StartsWith("http://schemas.vendor.example/ML/configuration/")))
                {
                    result = MULTILOADER_FORMAT;
                }
                else
                    if (formatId == CONVERSION_FORMAT)
                    {
                        result = CONVERSION_FORMAT;
                    }
                    else
                        if (formatId == PS2_IMPORT_FORMAT)
                        {
                            result = PS2_IMPORT_FORMAT;
                        }
                        else
                            if (formatId == GRAPHICAL_TERMINAL_FORMAT)
                            {
                                result = GRAPHICAL_TERMINAL_FORMAT;
                            }
                            else
                            if (formatId == EXCEL_FORMAT)
                            {
                                result = EXCEL_FORMAT;
                            }
                            else
                            {
                                result = DEFAULT_IMPORT_EXPORT_FORMAT;
                            }
            }
            return result;
        }

        /// <summary>
        /// Returns the root's formatId when it is non-empty, otherwise the default format. Unlike
        /// GetImportFormat it does no namespace test and maps no values, so any formatId text comes
        /// back as it is.
        /// </summary>
        public static string GetExportFormat(string buffer)
        {
            XmlDocument newxmlDoc = new XmlDocument();
            newxmlDoc.XmlResolver = null;
            newxmlDoc.LoadXml(buffer);
            
            string formatId = newxmlDoc.DocumentElement.Attributes[EXPORT_FORMATID_ARGS].Value;
            if (!string.IsNullOrEmpty(formatId))
            {
                return formatId;
            }
            else
            {
                return DEFAULT_IMPORT_EXPORT_FORMAT;
            }
        }

        /// <summary>
        /// Returns its input unchanged; given the array from DecodeParameters, index 1 holds the
        /// detected format.
        /// </summary>
        protected override object[] ExecuteService(object[] parameters)
        {
            return parameters;
        }

        /// <summary>
        /// Writes the format string, the second element, as the success attribute of an
        /// ImportFormat element and returns the XML text as the only result element; a failed
        /// decode yields an empty string there.
        /// </summary>
        protected override object[] EncodeResult(object[] parameters)
        {
            object[] result = new object[1];
            string resultString = parameters[1].ToString();

            // - create XML node to return the reply to the service caller

            StringBuilder sb = new StringBuilder();
            XmlWriter writer = Writing.CreateXmlWriter(true, true, sb);
            Writing.StartBuffer(writer, "ImportFormat", null);
            writer.WriteAttributeString("success", resultString);
            Writing.CloseBuffer(writer);

            result[0] = sb.ToString();
            return result;
        }
    }

    /// <summary>
    /// Forwards to the GetCurrentInstanceData internal service when it is registered, otherwise
    /// answers with a single empty string.
    /// </summary>
    [DefaultServiceAttribute(false)]
    class GetInstanceData : ArchitectureLayer.Services.InputService
    {
        private const string GET_INSTANCE_SUB_SERVICE = "GetCurrentInstanceData";

        public GetInstanceData(RENLAVO.SysDev.Architecture.DeviceBrick serviceOwner)
            : base("GetInstanceData", serviceOwner)
        {

        }

        protected override object[] DecodeParameters(object[] parameters)
        {
            return parameters;
        }

        protected override object[] ExecuteService(object[] parameters)
        {
            ArchitectureLayer.Services.IServicesManager m = this.kernel.ServicesManager;
            try
            {
                if (m.SynchronousServiceRegistered(GET_INSTANCE_SUB_SERVICE))
                {
                    return m.ExecuteInternalService(GET_INSTANCE_SUB_SERVICE, parameters);
                }
                return new object[] { "" };
            }
            catch (Exception e)
            {
                // Failures are logged only at Info level and answered with the same empty-string
                // result as an unregistered sub-service, so callers get the same shape either way.
                this.kernel.ServicesManager.NotifyError(ErrorLevel.Info, "Error occured while getting instance data.\r\n" +
                    "Message:"+e.Message);
                return new object[] { "" };
            }
        }

        protected override object[] EncodeResult(object[] parameters)
        {
            return parameters;
        }
    }

    /// <summary>
    /// Builds a TopologyTable XML string for printing. Derived classes supply the rows and images
    /// through the virtual members and may read m_topologyConfig and m_title, which DoExecute sets
    /// before building the table.
    /// </summary>
    public abstract class GetTopologyTableToPrint : ArchitectureLayer.Services.SynchronousService
    {
        private const string _SERVICE_ID = "SystemGetTopologyTableToPrint";

        protected const string _XMLELEMENT_TOPOLOGYTABLE    = "TopologyTable";
        protected const string _XMLELEMENT_TOPOLOGYINFO     = "TopologyInfo";
        protected const string _XMLELEMENTATTRIB_ID         = "id";
        protected const string _XMLELEMENTATTRIB_DESC       = "descriptor";
        protected const string _XMLELEMENTATTRIB_VALUE      = "value";
        protected const string _XMLELEMENTATTRIB_BGCOLOR    = "bgcolor";
        protected const string _XMLELEMENTATTRIB_DRIVEIMG   = "driveImagePath";
        protected const string _XMLELEMENTATTRIB_BRANDIMG   = "brandImagePath";        
        
        private readonly RENLAVO.SysDev.Architecture.IDeviceBrick m_deviceBrick;        
        /// <summary>
        /// Set from arguments[0] on each call that has at least two arguments; a null configuration
        /// produces the empty table.
        /// </summary>
        protected ParametersManager.Valorizations.Configurations.IConfiguration m_topologyConfig = null;
        protected string m_title = string.Empty;

        public GetTopologyTableToPrint(RENLAVO.SysDev.Architecture.IDeviceBrick serviceOwner) :
            base(_SERVICE_ID, (IServiceOwner)serviceOwner)
        {
            m_deviceBrick = serviceOwner;
        }

        #region Methods

        /// <summary>
        /// Produces a self-closing TopologyTable root with no attributes or children; used whenever
        /// no configuration is given.
        /// </summary>
        private string GetXmlEmptyDataTable()
        {
            StringBuilder sb = new StringBuilder();
            using (StringWriter strWriter = new StringWriter(sb))
            {
                using (XmlTextWriter xmlWriter = new XmlTextWriter(strWriter))
                {
                    xmlWriter.WriteStartElement(_XMLELEMENT_TOPOLOGYTABLE);
                    xmlWriter.WriteEndElement();

                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Rows of the table in output order; the base returns null, which writes no TopologyInfo
        /// elements.
        /// </summary>
        protected virtual IList<TopologyDescriptor> TopologyDescriptors
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Null or empty leaves out the brandImagePath attribute.
        /// </summary>
        protected virtual string BrandImagePath
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Null or empty leaves out the driveImagePath attribute.
        /// </summary>
        protected virtual string DriveImagePath
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Image attributes are written right after the root start tag because XmlWriter rejects
        /// attributes once child elements have been written. Rows get ids 0, 1, 2 and so on in list
        /// order, formatted with the invariant culture. Example: two descriptors give a
        /// TopologyTable holding TopologyInfo id="0" and TopologyInfo id="1".
        /// </summary>
        protected virtual string GetXmlDataTable()
        {
            StringBuilder sb = new StringBuilder();
            using (StringWriter strWriter = new StringWriter(sb))
            {
                using (XmlTextWriter xmlWriter = new XmlTextWriter(strWriter))
                {
                    string brandImagePath = this.BrandImagePath;
                    string driveImagePath = this.DriveImagePath;
                    IList<TopologyDescriptor> tdI = this.TopologyDescriptors;
                    int nbTI = 0;
                    xmlWriter.WriteStartElement(_XMLELEMENT_TOPOLOGYTABLE);

                    // write the optional drive image path
                    if (!string.IsNullOrEmpty(driveImagePath))
                    {
                        // The kernel turns the relative bitmap path into an absolute one; Uri then
                        // requires that absolute form, or its constructor throws
                        // UriFormatException.
                        string fullDriveImagePath = kernel.GetFullAbsoluteBitmapsPath(driveImagePath);
                        // AbsoluteUri gives the URI text, such as a file: URI for a local path,
                        // with characters like spaces escaped.
                        fullDriveImagePath = new global::System.Uri(fullDriveImagePath).AbsoluteUri;
                        xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_DRIVEIMG, fullDriveImagePath);
                    }
                    // write the optional brand image path
                    if (!string.IsNullOrEmpty(brandImagePath))
                    {
                        string fullBrandImagePath = kernel.GetFullAbsoluteBitmapsPath(brandImagePath);
                        fullBrandImagePath = new global::System.Uri(fullBrandImagePath).AbsoluteUri;
                        xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_BRANDIMG, fullBrandImagePath);
                    }

                    if (tdI != null)
                    {
                        foreach (TopologyDescriptor td in tdI)
                        {
                            xmlWriter.WriteStartElement(_XMLELEMENT_TOPOLOGYINFO);

                            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, nbTI.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
                            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_DESC, td.Label);
                            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_VALUE, td.Value);
                            if (td.BackgroundColor != null)
                            {
                                // optional attribute
                                xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_BGCOLOR, td.BackgroundColor);
                            }
                            xmlWriter.WriteEndElement();

                            nbTI++;
                        }
                    }

                    xmlWriter.WriteEndElement();
                }
            }
            return sb.ToString();
        }
        #endregion

      
        #region Overriden Base Methods

        /// <summary>
        /// Starts from the empty table so callers always get one XML string; fewer than two
        /// arguments or a null configuration leave it unchanged. arguments[0] must be an
        /// IConfiguration and arguments[1] a string, or the casts throw.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            string xmlTopologyTable = GetXmlEmptyDataTable();

            // do we receive arguments ?
            if ((arguments != null) &&
                (arguments.Length > 1))
            {
                m_topologyConfig = (IConfiguration)arguments[0];
                m_title = (string)arguments[1];

                if (m_topologyConfig != null)
                {
                    // generate xml data table
                    xmlTopologyTable = GetXmlDataTable();
                }
            }

            // A string[] stored as object[] by array covariance; putting a non-string element into
            // it would throw ArrayTypeMismatchException.
            object[] result = new string[] { xmlTopologyTable };

            return result;
        }



        #endregion
    }

    /// <summary>
    /// Immutable row of the topology table: label and value become the descriptor and value
    /// attributes, and a null background color leaves out bgcolor.
    /// </summary>
    public class TopologyDescriptor
    {
        public TopologyDescriptor(string label, string value)
        {
            this.Label = label;
            this.Value = value;
            this.BackgroundColor = null;
        }

        public TopologyDescriptor(string label, string value, string bkgColor)
            : this(label, value)
        {
            this.BackgroundColor = bkgColor;
        }

        public string Label { get; private set; }
        public string Value { get; private set; }
        public string BackgroundColor { get; private set; }
    }

    /// <summary>
    /// Answers {true, messaging object} when the GUI manager exposes business UI messaging, or
    /// {false} when there is no GUI manager or it returns null.
    /// </summary>
    [DefaultServiceAttribute(true)]
    class GetUIMessengerService : ArchitectureLayer.Services.InputService
    {

        private SystemDeviceBrick systemDevice;
        public GetUIMessengerService(RENLAVO.SysDev.Architecture.DeviceBrick serviceOwner)
            : base("GetUIMessenger", serviceOwner)
        {
            this.systemDevice = (SystemDeviceBrick)serviceOwner;

        }
        protected override object[] DecodeParameters(object[] parameters)
        {
            return parameters;
        }

        protected override object[] ExecuteService(object[] parameters)
        {
            ArchitectureLayer.Services.IServicesManager m = this.kernel.ServicesManager;
            object[] result;

            // The null check on guiManager must stay first so the second condition is never
            // evaluated on a missing manager.
            if ((this.systemDevice.guiManager != null) &&
                (this.systemDevice.guiManager.GetBusinessUiMessaging() != null))
            {
                result = new object[] { true, this.systemDevice.guiManager.GetBusinessUiMessaging() };
            }
            else
            {
                result = new object[] { false };
            }
            return result;
        }

        protected override object[] EncodeResult(object[] parameters)
        {
            return parameters;
        }
    }

    /// <summary>
    /// Runs the physical topology update as an asynchronous service. BeforeRun prepares topology
    /// editing, OnRun executes UpdateTopologyFromPhysical and holds back UI notifications, and
    /// AfterRun turns them back on and returns the update's result kept in the result field.
    /// </summary>
    [DefaultServiceAttribute(true)]
    class IdentifyService : ArchitectureLayer.Services.AsynchronousService
    {
        public const string _ServiceId = "DeepIdentify";
        private const string UPDATE_TOPOLOGY_SERVICE_ID = "UpdateTopologyFromPhysical";

        /// <summary>
        /// Written by OnRun and returned by AfterRun, so both hooks share it.
        /// </summary>
        private object[] result;
        private SystemDeviceBrick systemDevice;

        public IdentifyService(SystemDeviceBrick myServiceOwner)
            : base(_ServiceId, (IServiceOwner)myServiceOwner)
        {
            systemDevice = myServiceOwner;
        }

        /// <summary>
        /// Passes true to PrepareForEditTopology when no topology has been created yet and false
        /// otherwise; the method always returns true.
        /// </summary>
        public override bool BeforeRun(params object[] arguments)
        {
            // Prepare to edit the topology physical and offline configuration to update them with current workspace data.
            if (systemDevice.TopologyCreated)
            {
                systemDevice.PrepareForEditTopology(false);
            }
            else
            {
                systemDevice.PrepareForEditTopology(true);
            }

            return true;
        }

        /// <summary>
        /// Ignores the interrupted flag: PS3 FDT devices get all functions disabled, and then the
        /// notifications held back in OnRun are enabled again.
        /// </summary>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            // For PS3, to save the configurations, it is necessary to disable all functions
            if (systemDevice.IsPS3FDT())
            {
                systemDevice.functionManager.DisableAllFunctions();
            }
            // Pending notifications
            systemDevice.functionManager.EnableNotifications(true);
            return result;
        }

        protected override void OnRun(params object[] arguments)
        {
            // Runs the topology update synchronously inside this run; its result array becomes the
            // value AfterRun returns.
            result = kernel.ServicesManager.ExecuteInternalService(UPDATE_TOPOLOGY_SERVICE_ID);

            // For PS3 DTMs, guiManager.EnablePanelsLoading() method is called in UpdateTopologyFromPhysicalService
            // and the guiManager is not refreshed unless all the functions are loaded
            // It seems that some functions keep the workspace locked
            // We need to disable this behaviour
            if (systemDevice.IsPS3FDT())
            {
                systemDevice.guiManager.DisablePanelsLoading();
            }
            // Pending notification => no sending to UI
            systemDevice.functionManager.EnableNotifications(false);
        }
    }

    /// <summary>
    /// Imports a DeviceConversion buffer. It decodes the stored source data and loads its saved
    /// parameter models into the conversion parameters manager. It then calls the conversion
    /// sub-services in the order SetTopology, BeforeSystemConvert, SystemConvert and
    /// AfterSystemConvert.
    /// </summary>
    [DefaultServiceAttribute(true)]
    public class ImportConversionData : ArchitectureLayer.Services.SynchronousService
    {
        public const string _SetTopologyServiceId = @"DeviceConversion.SetTopology";
        public const string _BeforeSystemConvertServiceId = @"DeviceConversion.BeforeSystemConvert";
        public const string _SystemConvertServiceId = @"DeviceConversion.SystemConvert";
        public const string _AfterSystemConvertServiceId = @"DeviceConversion.AfterSystemConvert";

        public const string _ServiceId = @"ImportConversionData";
        /*  Known buffer XML format is:
         * 
         * <DeviceConversion>
         *   <TargetDTMApplicationType id="one application type guid"/>
         *     <SourceDTMInformation id="one DTM id">
         *       <ModuleData modid="some module ids">
         *          <BrickData brickid="some brick ids">
         *              <ParametersManagerData>
         *                  <ModelData modelId="One modelId">Some save model in XML</ModelData>
         *              </ParametersManagerData>
         *          </BrickData>
         *       </ModuleData>
         *       <DeviceData deviceid="device1Id">
         *          <DeviceData>
         *              <ModuleData modid="some module ids">
         *                  <BrickData brickid="some brick ids">
         *                      <ParametersManagerData>
         *                          <ModelData modelId="One modelId">Some save model in XML</ModelData>
         *                      </ParametersManagerData>
         *                  </BrickData>
         *              </ModuleData>
         *           </DeviceData>
         *       </DeviceData>
         *     </SourceDTMInformation>
         *   </DeviceConversion>
         */

        private const string _DeviceConversion = "DeviceConversion";
        private const string _TargetDTMApplicationType = "TargetDTMApplicationType";
        private const string _IdAttribute = "id";
        private const string _SourceDTMInformation = "SourceDTMInformation";



        private readonly SystemDeviceBrick systemDevice;
        /// <summary>
        /// Set by DecodeArguments to the source data XML, or left null when the buffer lacks the
        /// expected shape; DoExecute treats null as an invalid buffer.
        /// </summary>
        private string storedData = null;

        /// <summary>
        /// Taken from the SavedData root's name attribute; when that root is absent it keeps
        /// whatever value it held before.
        /// </summary>
        private string sourceDTMId;
        private Version sourceDTMVersion;
        /// <summary>
        /// Empty unless the buffer carries a TargetDTMApplicationType id; passed to SetTopology and
        /// SystemConvert.
        /// </summary>
        private Guid guidTargetApplicationType = Guid.Empty;
        /// <summary>
        /// Holds top-level models whose modelId is exactly Topology; every other model, top-level
        /// or nested, goes to deviceModelList.
        /// </summary>
        private List<DeviceSavedPMStructure> topologyModelList = new List<DeviceSavedPMStructure>();
        private List<DeviceSavedPMStructure> deviceModelList = new List<DeviceSavedPMStructure>();



        public ImportConversionData(SystemDeviceBrick serviceOwner)
            : base(_ServiceId, (IServiceOwner)serviceOwner)
        {
            systemDevice = serviceOwner;
        }

        /// <summary>
        /// Removes every &amp;#x0; character reference from the saved model, runs the stylesheet on
        /// the node and loads the transformed text as a model into the conversion parameters
        /// manager port. The node is changed in place.
        /// </summary>
        private void LoadModelFromSavedXmlNode(XmlNode savedModelNode, global::System.Xml.Xsl.XslCompiledTransform xslTransform)
        {
            savedModelNode.InnerXml = global::System.Text.RegularExpressions.Regex.Replace(savedModelNode.InnerXml, "&#x0;", "");

            StringWriter sw = new StringWriter();
            xslTransform.Transform(savedModelNode, null, sw);

            systemDevice.deviceConversionPMPort.LoadModelFromResource(sw.ToString(), null);
        }

        /// <summary>
        /// Must run after DecodeArguments has set storedData. It rebuilds both model lists from
        /// scratch, so repeated imports do not pile up models from earlier calls.
        /// </summary>
        private void LoadParameterModels()
        {
            topologyModelList = new List<DeviceSavedPMStructure>();
            deviceModelList = new List<DeviceSavedPMStructure>();

            XmlDocument savedModelDocument = new XmlDocument();
            savedModelDocument.XmlResolver = null;

            savedModelDocument.LoadXml(storedData);
            // Zipped models are expanded into ordinary ModelData elements before the selects below
            // run, which is how they get loaded too.
            CheckAndUpdateForZippedModelData(savedModelDocument);

            XmlNode savedDataNode = savedModelDocument.SelectSingleNode("SavedData");
            if (savedDataNode != null)
            {
                sourceDTMId = savedDataNode.Attributes["name"].Value;
                sourceDTMVersion = new Version(savedDataNode.Attributes["version"].Value);
            }

            global::System.Xml.Xsl.XslCompiledTransform xsltTransform = new global::System.Xml.Xsl.XslCompiledTransform();
            string xsltFilePath = kernel.GetFullAbsoluteDataPath(null, @"data/DeviceConversionModule/DeviceConversionSavedDataToPM.xslt");
            if (kernel.FilesManager.DataFolderZipped)
            {
                // When the data folder is zipped, the stylesheet is first extracted and the first
                // returned path is loaded.
                xsltFilePath = kernel.FilesManager.ExtractFileToIsoLatedStorage(xsltFilePath)[0];
            }
            xsltTransform.Load(xsltFilePath);

            foreach (XmlNode savedModelNode in savedModelDocument.SelectNodes("SavedData/ModuleData/BrickData/ParametersManagerData/ModelData"))
            {
                XmlAttribute savedModelIdAttrbute = savedModelNode.Attributes["modelId"];
                if (savedModelIdAttrbute != null)
                {
                    // The device id joins the SavedData name, the ModuleData moduleId and the
                    // BrickData brickId found four, three and two levels above ModelData; for
                    // example "Src", "M1" and "B2" give "Src#M1#B2".
                    string deviceId = savedModelNode.ParentNode.ParentNode.ParentNode.ParentNode.Attributes["name"].Value + "#" + savedModelNode.ParentNode.ParentNode.ParentNode.Attributes["moduleId"].Value + "#" + savedModelNode.ParentNode.ParentNode.Attributes["brickId"].Value;
                    string modelId = savedModelIdAttrbute.Value;

                    string internalModelId = DeviceSavedPMStructure.InternalModelId(deviceId, modelId);
                    // The modelId attribute is rewritten before the transform, and
                    // DeviceSavedPMStructure later fetches the model by that same id; "Src#M1#B2"
                    // with "Topology" becomes "{Src#M1#B2}Topology".
                    savedModelIdAttrbute.Value = internalModelId;
                    LoadModelFromSavedXmlNode(savedModelNode, xsltTransform);

                    // Only top-level models named exactly Topology feed SetTopology; the rest feed
                    // SystemConvert.
                    if (modelId == "Topology")
                        topologyModelList.Add(new DeviceSavedPMStructure(deviceId, modelId, systemDevice.deviceConversionPMPort));
                    else
                        deviceModelList.Add(new DeviceSavedPMStructure(deviceId, modelId, systemDevice.deviceConversionPMPort));
                }
            }

            foreach (XmlNode savedModelNode in savedModelDocument.SelectNodes("SavedData/ModuleData/BrickData/DeviceData/DeviceData/ModuleData/BrickData/ParametersManagerData/ModelData"))
            {
                XmlAttribute savedModelIdAttrbute = savedModelNode.Attributes["modelId"];
                if (savedModelIdAttrbute != null)
                {
                    // For nested models the id is the deviceId attribute of the inner DeviceData
                    // element, four levels above ModelData.
                    string deviceId = savedModelNode.ParentNode.ParentNode.ParentNode.ParentNode.Attributes["deviceId"].Value;
                    string modelId = savedModelIdAttrbute.Value;

                    string internalModelId = DeviceSavedPMStructure.InternalModelId(deviceId, modelId);
                    savedModelIdAttrbute.Value = internalModelId;
                    LoadModelFromSavedXmlNode(savedModelNode, xsltTransform);

                    // Nested models always count as device models, even one whose modelId is
                    // Topology.
                    deviceModelList.Add(new DeviceSavedPMStructure(deviceId, modelId, systemDevice.deviceConversionPMPort));
                }
            }
        }

        /// <summary>
        /// Expands zipped model data at the same two depths that LoadParameterModels reads.
        /// </summary>
        private void CheckAndUpdateForZippedModelData(XmlDocument xmlDocument)
        {
            XmlNodeList DTMModelNodeList = xmlDocument.SelectNodes("SavedData/ModuleData/BrickData/ParametersManagerData");
            UnZippedModelData(xmlDocument, DTMModelNodeList);

            XmlNodeList deviceModelNodeList = xmlDocument.SelectNodes("SavedData/ModuleData/BrickData/DeviceData/DeviceData/ModuleData/BrickData/ParametersManagerData");
            UnZippedModelData(xmlDocument, deviceModelNodeList);
        }

        private void UnZippedModelData(XmlDocument xmlDocument, XmlNodeList xmlModelList)
        {
            foreach (XmlNode savedModelNode in xmlModelList)
            {
                XmlElement savedModelElement = savedModelNode as XmlElement;
                if (savedModelElement != null)
                {
                    foreach (XmlNode zippedData in savedModelElement.GetElementsByTagName("ZippedModelData"))
                    {
                        XmlElement zippedDataElement = zippedData as XmlElement;
                        if (zippedDataElement != null)
                        {
                            // Each ZippedModelData element is decompressed and its content
                            // appended as a new ModelData child carrying the same modelId; the
                            // zipped element itself stays in place.
                            string modelData = CommonTools.IO.FilesManager.Decompress(zippedData.InnerText);
                            XmlElement modelDataElement = xmlDocument.CreateElement("ModelData");
                            modelDataElement.SetAttribute("modelId", zippedDataElement.GetAttribute("modelId"));
                            // Setting InnerXml parses the decompressed text, so it must be
                            // well-formed XML content or an XmlException is thrown.
                            modelDataElement.InnerXml = modelData;
                            savedModelElement.AppendChild(modelDataElement);
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Sends the source id and version, the target application type and the topology models. A
        /// first result element that is missing or not a bool is reported and counts as failure.
        /// </summary>
        private bool SetTopology()
        {
            bool result = true;

            object[] returnValue = systemDevice.ExecuteSynchronousDeviceService(_SetTopologyServiceId, sourceDTMId, sourceDTMVersion, guidTargetApplicationType, topologyModelList);
            try
            {
                result = (bool)returnValue[0];
            }
            catch
            {
                kernel.ServicesManager.NotifyError(ErrorLevel.Error, "Unable to launch the service '" + _SetTopologyServiceId + "': " + returnValue.ToString());
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Same result handling as SetTopology; the sub-service gets no arguments.
        /// </summary>
        private bool BeforeSystemConvert()
        {
            bool result = true;

            object[] returnValue = systemDevice.ExecuteSynchronousDeviceService(_BeforeSystemConvertServiceId);
            try
            {
                result = (bool)returnValue[0];
            }
            catch
            {
                kernel.ServicesManager.NotifyError(ErrorLevel.Error, "Unable to launch the service '" + _BeforeSystemConvertServiceId + "': " + returnValue.ToString());
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Receives both model lists, device models first, plus the same source and target data as
        /// SetTopology.
        /// </summary>
        private bool SystemConvert()
        {
            bool result = true;

            object[] returnValue = systemDevice.ExecuteSynchronousDeviceService(_SystemConvertServiceId, sourceDTMId, sourceDTMVersion, guidTargetApplicationType, deviceModelList, topologyModelList);
            try
            {
                result = (bool)returnValue[0];
            }
            catch
            {
                kernel.ServicesManager.NotifyError(ErrorLevel.Error, "Unable to launch the service '" + _SystemConvertServiceId + "': " + returnValue.ToString());
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Same result handling as SetTopology; the sub-service gets no arguments.
        /// </summary>
        private bool AfterSystemConvert()
        {
            bool result = true;

            object[] returnValue = systemDevice.ExecuteSynchronousDeviceService(_AfterSystemConvertServiceId);
            try
            {
                result = (bool)returnValue[0];
            }
            catch
            {
                kernel.ServicesManager.NotifyError(ErrorLevel.Error, "Unable to launch the service '" + _AfterSystemConvertServiceId + "': " + returnValue.ToString());
                result = false;
            }

            return result;
        }

        /////////////////////// Overrides
        protected override object[] DoExecute(params object[] arguments)
        {
            // LoadConversionModule runs before any model is loaded and UnloadConversionModule
            // after the last step, whether the chain succeeded or stopped early on a false result.
            bool result = true;
            string buffer = (string)arguments[0];
            DecodeArguments(arguments);

            if (storedData != null)
            {
                systemDevice.LoadConversionModule();

                LoadParameterModels();

                systemDevice.PrepareForEditTopology(true);

                result = SetTopology();
                if (result == true)
                {
                    systemDevice.ApplyTopology(true);

                    result = BeforeSystemConvert();
                    if (result == true)
                    {
                        // The non-short-circuit & runs AfterSystemConvert even when SystemConvert
                        // returns false; the result is true only when both return true.
                        result = SystemConvert() & AfterSystemConvert();
                    }
                }

                systemDevice.UnloadConversionModule();
            }
            else
            {
                // No stored data means the buffer did not parse or lacked a DeviceConversion root
                // with SourceDTMInformation; nothing is loaded.
                kernel.ServicesManager.NotifyError(ErrorLevel.Error, "Invalid buffer format:\tBUFFER TO IMPORT: " + buffer);
                result = false;
            }
            return new object[] { result };
        }

        /// <summary>
        /// Expected layout: a DeviceConversion root, an optional TargetDTMApplicationType first
        /// child with an id GUID, then SourceDTMInformation. Its first child is either
        /// ZippedSavedData, which gets decompressed, or the saved data itself. Both outputs are
        /// reset first so a failed decode keeps nothing from a previous call.
        /// </summary>
        private void DecodeArguments(object[] arguments)
        {
            string buffer = (string)arguments[0];
            storedData = null;
            guidTargetApplicationType = Guid.Empty;

            try
            {
                XmlDocument newxmlDoc = new XmlDocument();
                newxmlDoc.XmlResolver = null;
                newxmlDoc.LoadXml(buffer);
                if (newxmlDoc.DocumentElement != null)
                {
                    XmlNode xmlNode = newxmlDoc.DocumentElement;
                    if (xmlNode.Name == _DeviceConversion)
                    {
                        // Only the first child and, after the optional target type, its next
                        // sibling are examined; elements in any other order are not found.
                        xmlNode = xmlNode.FirstChild;
                        if ((xmlNode != null) && (xmlNode.Name == _TargetDTMApplicationType))
                        {
                            XmlNode curNode = xmlNode.Attributes.GetNamedItem(_IdAttribute);
                            if (curNode != null)
                            {
                                guidTargetApplicationType = new Guid(curNode.Value);
                                global::System.Diagnostics.Trace.WriteLine("SD::ImportConversionData Service: TargetDTMApplicationType=" + guidTargetApplicationType.ToString());
                            }
                            xmlNode = xmlNode.NextSibling;
                        }
                        if ((xmlNode != null) && (xmlNode.Name == _SourceDTMInformation))
                        {
                            if (xmlNode.FirstChild.Name == "ZippedSavedData")
                            {
                                storedData = CommonTools.IO.FilesManager.Decompress(xmlNode.FirstChild.InnerText);
                            }
                            else
                            {
                                // InnerXml keeps the element's whole content as text, which
                                // LoadParameterModels parses again as its own document.
                                storedData = xmlNode.InnerXml;
                            }
                        }
                    }
                }
            }
            catch (XmlException e)
            {
                // Something goes wrong: failure.
                kernel.ServicesManager.NotifyError(ErrorLevel.Error, e.Message + "\tBUFFER TO IMPORT: " + buffer);
            }
        }
    }

    /// <summary>
    /// Pairs a saved model's device id and original modelId with the model that the conversion
    /// parameters manager loaded under the composed internal id.
    /// </summary>
    public class DeviceSavedPMStructure
    {
        public string DeviceId { get; private set; }
        public string ModelId { get; private set; }
        public ParametersManager.Valorizations.Model.IModel Model { get; private set; }

        public DeviceSavedPMStructure(string deviceId, string modelId, ParametersManager.Architecture.IParametersManagerPort internalPMPort)
        {
            DeviceId = deviceId;
            ModelId = modelId;
            Model = internalPMPort.GetModel(InternalModelId(deviceId, modelId));
        }

        /// <summary>
        /// Wraps the device id in braces ahead of the model id; device "D1" and model "Topology"
        /// give "{D1}Topology". The loader and the lookup both go through this method, so they
        /// agree on the id.
        /// </summary>
        public static string InternalModelId(string deviceId, string modelId)
        {
            return "{" + deviceId + "}" + modelId;
        }
    }

    /// <summary>
    /// Raises the protocols manager's timeout flag once; when it is already in timeout the call
    /// changes nothing. It always answers a single empty string.
    /// </summary>
    [DefaultServiceAttribute(true)]
    class NotifyCommunicationTimeoutService : ArchitectureLayer.Services.SynchronousService
    {
        private RENLAVO.SysDev.Architecture.IDeviceBrick m_deviceBrick;

        public NotifyCommunicationTimeoutService(RENLAVO.SysDev.Architecture.IDeviceBrick serviceOwner) :
            base("NotifyCommunicationTimeout", (IServiceOwner)serviceOwner)
        {
            m_deviceBrick = serviceOwner;
        }
        #region Overriden Base Methods

        protected override object[] DoExecute(params object[] arguments)
        {
            if (m_deviceBrick.ProtocolsManager.IsInTimeout() == false)
            {
                m_deviceBrick.ProtocolsManager.SetTimeoutFlag(true);
            }
            return new object[] { string.Empty }; 
        }

        #endregion
    }

    /// <summary>
    /// Runs a Disconnect after waiting for any Disconnect already running, and blocks the caller
    /// until the new one reports completion through NotifyAsynchronousServiceExecutionFinished.
    /// </summary>
    class OnConnectionAbortedService : InputService, ArchitectureLayer.Services.IAsynchronousServiceLauncher
    {
        string connectionId;
        /// <summary>
        /// Created unsignaled; set by the completion callback and reset after each wait so the next
        /// call blocks again.
        /// </summary>
        ManualResetEvent disconnectFinished;
        SystemDeviceBrick systemDevice;

        public OnConnectionAbortedService(SystemDeviceBrick serviceOwner) :
            base("OnConnectionAborted",serviceOwner)
        {
            systemDevice = serviceOwner;
            disconnectFinished = new ManualResetEvent(false);
        }

        protected override object[] DecodeParameters(object[] parameters)
        {
            // parameters[0] must be a string, or the cast throws; a null value is kept as it is.
            connectionId = (string)parameters[0];

            return new object[] { string.Empty };
        }

        protected override object[] ExecuteService(object[] parameters)
        {
            // Polls once a second. The local event is set by the loop itself, and only after
            // Disconnect has stopped, so the next WaitOne returns at once. Example: a Disconnect
            // ending 2.5 s in is seen at the third check, about 3 s in.
            if (kernel.ServicesManager.IsRunning("Disconnect"))
            {
                using(ManualResetEvent m=new ManualResetEvent(false))
                {
                    while(!m.WaitOne(1000))
                    {
                        if(!kernel.ServicesManager.IsRunning("Disconnect"))
                        {
                            m.Set();
                        }
                    }
                }
            }

            // Passes itself as the launcher so the completion callback below releases the wait;
            // when the launch is refused, no wait happens.
            if(systemDevice.ExecuteAsynchronousDeviceService("Disconnect", this, null))
            {
                this.disconnectFinished.WaitOne();
                disconnectFinished.Reset();
            }

            return new object[] {string.Empty};
        }

        protected override object[] EncodeResult(object[] parameters)
        {
            return new object[] { string.Empty };
        }

        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, ArchitectureLayer.Services.IServiceOwner owner, object[] result)
        {
            // Signals on any completion report, whatever the service id or result, which releases
            // the wait in ExecuteService.
            disconnectFinished.Set();
        }
    }
}
