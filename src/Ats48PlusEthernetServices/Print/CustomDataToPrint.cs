/*
 * Builds the XML print report for a device's Ethernet settings. DoExecute resolves the device
 * parameter manager, its DeviceParameters model and the RAM configuration into fields. It then
 * returns either a minimal empty ParameterTable or, when the data source argument is
 * "EtherNetIPModbusTCPCustom", a full report. GetEtherNetIPModbusTCPCustom sends one XmlTextWriter
 * through a fixed series of section writers; each reads values from a named configuration through
 * GetValue or GetDisplayValue and passes label and value rows to a CustomDataToPrintHandler. A
 * missing configuration, parameter or attribute skips a section or prints as empty text, and any
 * exception is swallowed so the caller gets whatever XML had been assigned by then.
 */
using System.Collections.Generic;
using System;
using System.Text;
using System.IO;
using System.Xml;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Groups;


namespace Ats48PlusEthernetServices.Print
{
    /// <summary>
    /// CustomDataToPrint
    /// </summary>
    class CustomDataToPrint : SynchronousService
    {
        #region Private attributes
        /// <summary>
        /// The system model for group
        /// </summary>
        private const string SystemModuleElementId = "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel";

        /// <summary>
        /// Foundation parameter manager element
        /// </summary>
        private const string DeviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        /// <summary>
        /// Device parameter model name
        /// </summary>
        private const string DeviceParametersModel = "DeviceParameters";

        /// <summary>
        /// XML Element ParameterTable
        /// </summary>
        private const string _XMLELEMENT_PARAMTABLE = "ParameterTable";

        /// <summary>
        /// XML Element FdtDocumentVariables
        /// </summary>
        private const string _XMLELEMENT_FDTDOCVAR = "FdtDocumentVariables";

        /// <summary>
        /// XML Element TableHeader
        /// </summary>
        private const string _XMLELEMENT_TABLEHEADER = "TableHeader";

        /// <summary>
        /// XML Element attribute Id
        /// </summary>
        private const string _XMLELEMENTATTRIB_ID = "id";

        /// <summary>
        /// XML Element attribute Label
        /// </summary>
        private const string _XMLELEMENTATTRIB_LABEL = "label";

        /// <summary>
        /// System extra data parameter model element
        /// </summary>
        private const string SystemExtraPath = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        private const string EnvironmentModuleElementId = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        /// <summary>
        /// XML path to 'Synchronized' state
        /// </summary>
        private const string SynchronizedPath = "|MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";

        /// <summary>
        /// XML value for 'Synchronized' state
        /// </summary>
        private const string SynchronizedNo = "NO";

        /// <summary>
        /// ID of the service
        /// </summary>
        private const string serviceId = "CustomDataToPrint";

        /// <summary>
        /// Parameter's attribute Value
        /// </summary>
        public const string Value = "Value";

        /// <summary>
        /// Parameter's attribute IoScanParameter
        /// </summary>
        public const string IoScanParameter = "IoScanParameter";

        /// <summary>
        /// Parameter's attribute EthernetProfilePath
        /// </summary>
        public const string EthernetProfilePath = "EthernetProfilePath";

        /// <summary>
        /// Parameter's attribute LongLabel
        /// </summary>
        public const string LongLabel = "LongLabel";

        /// <summary>
        /// Parameter's attribute CurrentValue
        /// </summary>
        public const string CurrentValue = "CurrentValue";

        /// <summary>
        /// TableName IPAddress
        /// </summary>
        public const string IPAddress = "Generic Settings";

        /// <summary>
        /// TableName ModbusTCP
        /// </summary>
        public const string ModbusTCP = "Modbus TCP";

        /// <summary>
        /// Holds the title of the report
        /// </summary>
        private string title;

        /// <summary>
        /// Holds the name of the table to print
        /// </summary>
        private string dataSourceId;
        #endregion

        /// <summary>
        /// Current Device Parameter Manager
        /// </summary>
        private ParametersManagerBrick devicePm;

        /// <summary>
        /// Current Device Parameter Model
        /// </summary>
        private IModel deviceModel;

        /// <summary>
        /// Current RAM configuration
        /// </summary>
        private IConfiguration ramConfiguration;

        private IAttribute _optionBoard1NameAttr;

        /// <summary>
        /// Kept so DoExecute can reach the kernel's element provider and domain id on every call;
        /// DoExecute dereferences it without a null test, so with a null owner each call ends in
        /// the catch and returns string.Empty.
        /// </summary>
        private IDeviceBrick serviceOwner;

        /// <summary>
        /// Cache of I/O scan parameters keyed by their mbAddress text. It is filled by whichever
        /// I/O profile writer runs first and then shared by both for the life of this instance;
        /// later DoExecute calls reuse it without reading the parameter group again.
        /// </summary>
        private Dictionary<string, DeviceParam> ioParameterList;

        /// <summary>
        /// Assigned only when the requested data source matches, just before the report is built;
        /// the section writers test it before writing any row.
        /// </summary>
        private CustomDataToPrintHandler printDataHandler;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomDataToPrint"/> class.
        /// </summary>
        /// <param name="serviceOwner">The system device brick</param>
        public CustomDataToPrint(IDeviceBrick serviceOwner) : base(serviceId, serviceOwner)
        {

            // Stored for the lookups in DoExecute; the constructor itself tolerates a null owner
            // because the null-conditional chain below stops before any dereference.
            this.serviceOwner = serviceOwner;
            // The element id is the kernel's domain id followed by the system module suffix, so
            // each domain resolves its own parameter manager.
            var systemDeviceModule = serviceOwner?.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(serviceOwner.Kernel.DomainId + SystemModuleElementId);
            // Null when the module is missing, when nothing exists at that path, or when the
            // element found is not an IAttribute.
            _optionBoard1NameAttr = systemDeviceModule?.GetElement("MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB1_Current|PRM#OB1_Identification|ATB#OB1_Name") as IAttribute;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Execute this instance
        /// </summary>
        /// <param name="arguments">0-reserved, 1-title, 2-dataSourceId</param>
        /// <returns>
        /// The xml CustomDataToPrint
        /// </returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Will hold the xml result
            string xmlData = string.Empty;

            // Everything below runs inside one catch-all: if the lookups at the top throw, xmlData
            // is still string.Empty; if report building throws, xmlData still holds the empty
            // table assigned just before.
            try
            {

                // Resolved again on every call, so the writers always use the element currently
                // registered for this domain.
                devicePm = serviceOwner.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(serviceOwner.Kernel.DomainId + DeviceModuleElementId);
                // Each step is null-tolerant: a missing manager gives a null model, and a null
                // model gives a null ramConfiguration.
                deviceModel = devicePm?.GetModel(DeviceParametersModel);
                // A null RAM configuration makes the generic settings, both I/O profile writers
                // and the device name read produce nothing or zeros, while the webserver row then
                // prints Disabled.
                ramConfiguration = deviceModel?.GetConfiguration("RAM");

                // Invalid XML or nothing to print
                xmlData = GetXmlEmptyDataTable();

                // Index 0 is never read; at least three arguments are required before title and
                // data source are taken. The casts throw for non-string values, which the catch
                // turns into the empty table result, while null values pass through.
                if (arguments != null && arguments.Length >= 3)
                {
                    // Report title
                    title = (string)arguments[1];

                    // Data source to print
                    dataSourceId = (string)arguments[2];

                    // Only this exact, case-sensitive id produces a report; any other id,
                    // including null, returns the empty table.
                    if (dataSourceId == "EtherNetIPModbusTCPCustom")
                    {
                        // A new handler instance is created for each report request.
                        printDataHandler = new CustomDataToPrintHandler();
                        // Replaces the empty table only if generation completes; an exception
                        // inside leaves the empty table in xmlData.
                        xmlData = GetEtherNetIPModbusTCPCustom();

                    }
                }

            }
            catch (Exception)
            {
                // Nothing to do!
            }

            // Returns the loaded data
            return new object[] { xmlData };
        }

        #region XML Initial values
        /// <summary>
        /// Returns xml for empty parameter table
        /// </summary>
        /// <returns>xml representing an empty data table</returns>
        private string GetXmlEmptyDataTable()
        {
            // Will hold the xml result
            StringBuilder builder = new StringBuilder();

            // Creating the XML file.
            using (StringWriter writer = new StringWriter(builder))
            {
                // Creating XML text writer
                using (XmlTextWriter xmlWriter = new XmlTextWriter(writer))
                {
                    // Produces a bare ParameterTable element with id and label "Empty" and two
                    // empty children; no XML declaration is written because WriteStartDocument is
                    // never called.
                    xmlWriter.WriteStartElement(_XMLELEMENT_PARAMTABLE);
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, "Empty");
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, "Empty");

                    // FdtDocumentVariables and TableHeader are written as empty elements so the
                    // table still carries both children.
                    xmlWriter.WriteStartElement(_XMLELEMENT_FDTDOCVAR);
                    xmlWriter.WriteEndElement();

                    xmlWriter.WriteStartElement(_XMLELEMENT_TABLEHEADER);
                    xmlWriter.WriteEndElement();


                    // Writing the end
                    xmlWriter.WriteEndElement();
                }
            }

            // Returning loaded data
            return builder.ToString();
        }
        #endregion
        #region XML Parameters List Values
        /// <summary>
        /// Returns EtherNetIPModbusTCPCustom
        /// </summary>
        /// <returns>MessageServices data</returns>
        private string GetEtherNetIPModbusTCPCustom()
        {
            // Will hold the xml result
            StringBuilder builder = new StringBuilder();

            // Creating the XML file.
            using (StringWriter writer = new StringWriter(builder))
            {
                // Creating XML text writer
                using (XmlTextWriter xmlWriter = new XmlTextWriter(writer))
                {

                    // Document variables with the report title and the table header are written
                    // first, ahead of every section row.
                    if (printDataHandler != null)
                    {
                        // The title comes from argument index 1 of the current DoExecute call.
                        printDataHandler.GetFdtDocumentVariable(xmlWriter, title);
                        printDataHandler.WriteTableHeader(xmlWriter);
                    }

                    //1
                    WriteGenericSettingsInformation(xmlWriter);

                    //2
                    WriteProtocolAndProfileInformation(xmlWriter);


                    // FDR, RSTP, DNS, SNTP, SNMP and IP Master each skip themselves entirely when
                    // their named configuration cannot be found.
                    WriteFDRInformation(xmlWriter);
                    WriteRstpInformation(xmlWriter);
                    WriteDnsInformation(xmlWriter);
                    WriteSNTPInformation(xmlWriter);
                    WriteSNMPInformation(xmlWriter);
                    // IP Master is the only section here opened with level 1 rather than 0.
                    WriteIpMasterInformation(xmlWriter);


                    // Written even when ramConfiguration is null; then the row reads Disabled.
                    WriteWebserverInformation(xmlWriter);


                    // Closes the element still open once every section has run. Within the section
                    // writers each WriteGroupTable call is matched by one WriteGroupTableEnd call,
                    // so this end matches an element opened before the sections started.
                    xmlWriter.WriteEndElement();
                }
            }

            // Returning loaded data
            return builder.ToString();
        }

        /// <summary>
        /// Looks up a named configuration of the DeviceParameters model; returns null when the
        /// model or the configuration is absent, and callers treat null as skip-the-section or as
        /// empty values.
        /// </summary>
        private IConfiguration GetConfiguration(string configurationName)
        {
            return deviceModel?.GetConfiguration(configurationName);
        }

        /// <summary>
        /// Returns the attribute's displayed form; a missing configuration, parameter or attribute
        /// anywhere along the chain yields an empty string, so callers never receive null.
        /// </summary>
        private string GetDisplayValue(IConfiguration configuration, string parameterId, string attributeId = Value)
        {
            return configuration?.GetParameter(parameterId)?.GetAttribute(attributeId)?.AsDisplayedValue() ?? string.Empty;
        }
        /// <summary>
        /// Same chain and empty-string fallback as GetDisplayValue, but returns the AsString text
        /// instead of the displayed form.
        /// </summary>
        private string GetValue(IConfiguration configuration, string parameterId, string attributeId = Value)
        {
            return configuration?.GetParameter(parameterId)?.GetAttribute(attributeId)?.AsString() ?? string.Empty;
        }
        /// <summary>
        /// Writes the top-level generic settings section with one nested group holding the device
        /// name and the three addresses; skipped entirely when the handler or the RAM configuration
        /// is missing.
        /// </summary>
        private void WriteGenericSettingsInformation(XmlTextWriter xmlWriter)
        {
            if (printDataHandler != null && ramConfiguration != null)
            {
                printDataHandler.WriteGroupTable(xmlWriter, "Generic Ethernet Settings", 0);

                // The IPAddress constant holds the group title "Generic Settings", not an address.
                printDataHandler.WriteGroupTable(xmlWriter, IPAddress, 1);
                // The device name is assembled from eight 16-bit parameters rather than read as
                // one string.
                printDataHandler.WriteParameter(xmlWriter, "deviceName", "Device name", ReadDeviceName());
                printDataHandler.WriteParameter(xmlWriter, "IPAssignmentMode", "IP assignment mode", GetValue(ramConfiguration, "IM10", Value));

                printDataHandler.WriteParameter(xmlWriter, "ipAddress", "IP Address",
                    string.Format("{0}.{1}.{2}.{3}",
                    GetValue(ramConfiguration, "IC11", Value),
                    GetValue(ramConfiguration, "IC12", Value),
                    GetValue(ramConfiguration, "IC13", Value),
                    GetValue(ramConfiguration, "IC14", Value)
                    ));

                printDataHandler.WriteParameter(xmlWriter, "subnetMask", "Subnet mask",
                    string.Format("{0}.{1}.{2}.{3}",
                    GetValue(ramConfiguration, "IM11", Value),
                    GetValue(ramConfiguration, "IM12", Value),
                    GetValue(ramConfiguration, "IM13", Value),
                    GetValue(ramConfiguration, "IM14", Value)
                    ));

                printDataHandler.WriteParameter(xmlWriter, "gatewayAddress", "Gateway address",
                    string.Format("{0}.{1}.{2}.{3}",
                    GetValue(ramConfiguration, "IG11", Value),
                    GetValue(ramConfiguration, "IG12", Value),
                    GetValue(ramConfiguration, "IG13", Value),
                    GetValue(ramConfiguration, "IG14", Value)
                    ));

                // The two ends close the Generic Settings group and then the outer section group,
                // in reverse order of opening.
                printDataHandler.WriteGroupTableEnd(xmlWriter);
                printDataHandler.WriteGroupTableEnd(xmlWriter);
            }
        }

        /// <summary>
        /// Builds the device name from the eight parameters PAN0 to PAN7, at most two characters
        /// each and so at most 16 in all; parameters that cannot be read count as 0 and add
        /// nothing.
        /// </summary>
        private string ReadDeviceName()
        {
            ushort[] nameArray = new ushort[8];
            for (int index = 0; index < 8; index++)
            {
                // "PAN" plus the unpadded index gives the ids PAN0 through PAN7.
                nameArray[index] = ReadUintValue("PAN" + index.ToString());
            }

            return GetUintToString(nameArray);
        }

        /// <summary>
        /// Returns 0 when the model or RAM configuration is missing, the parameter is absent, or
        /// its Value attribute is not a UInt16Attribute, so a wrong attribute type reads the same
        /// as an absent one.
        /// </summary>
        private ushort ReadUintValue(string parameterId)
        {
            ushort returnValue = 0;
            if (deviceModel != null)
            {
                var parameter = ramConfiguration?.GetParameter(parameterId);
                // The type pattern both tests and casts; any other attribute type, or null, leaves
                // the default 0.
                if (parameter?.GetAttribute(Value) is UInt16Attribute attribute)
                {
                    returnValue = attribute.Value;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Receives an array of type Uint, breaks into bytes and interprets the result as a string.
        /// Skips '\0' bytes.
        /// </summary>
        /// <param name="nameArray"></param>
        /// <returns></returns>
        private string GetUintToString(ushort[] nameArray)
        {
            // Bytes are collected first and decoded once at the end, so dropped zero bytes leave
            // no gaps in the text.
            List<byte> bytes = new List<byte>();

            for (int index = 0; index < nameArray.Length; index++)
            {
                // The cast to Int16 keeps the same 16 bits under the default unchecked conversion;
                // BitConverter then returns them in machine byte order, low byte first on
                // little-endian hosts.
                byte[] rawData = BitConverter.GetBytes(((Int16)nameArray[index]));
                // Reversing puts the high byte first on little-endian hosts, so a register holding
                // 0x4142 yields bytes 0x41 then 0x42 and reads "AB": the high byte is the earlier
                // character.
                Array.Reverse(rawData);
                if (rawData != null)
                {
                    // Zero bytes are dropped wherever they appear, not only at the end: a register
                    // holding 0x0041 contributes just "A", and an all-zero register contributes
                    // nothing.
                    if (rawData[0] != '\0')
                    {
                        bytes.Add(rawData[0]);
                    }

                    if (rawData[1] != '\0')
                    {
                        bytes.Add(rawData[1]);
                    }
                }
            }

            // ASCII decoding turns any byte above 0x7F into '?'.
            return Encoding.ASCII.GetString(bytes.ToArray());
        }

        /// <summary>
        /// Writes the protocol section and picks exactly one I/O profile writer from the
        /// DriveProtocol value in IOScanningConfiguration.
        /// </summary>
        private void WriteProtocolAndProfileInformation(XmlTextWriter xmlWriter)
        {
            if (printDataHandler != null)
            {
                // Read the EtherNetIP
                string EtherNetIP = "EthernetIP";
                // Opened even when IOScanningConfiguration is missing, so this section always
                // appears with at least its protocol row.
                printDataHandler.WriteGroupTable(xmlWriter, "Protocols & Device Profiles", 0);
                // Read the Protocol selected
                string driveProtocol = "DriveProtocol";
                var ioScanningConfiguration = GetConfiguration("IOScanningConfiguration");
                // Empty when the configuration or the parameter is missing, which falls through to
                // Modbus TCP below.
                var driveProtocolValue = GetValue(ioScanningConfiguration, driveProtocol, Value);

                bool isModbusTCP = true;
                // Check if is EtherNetIP
                string value = ModbusTCP;
                // Exact, case-sensitive match on "EthernetIP"; every other value, including empty,
                // is treated as Modbus TCP.
                if (EtherNetIP.Equals(driveProtocolValue))
                {
                    isModbusTCP = false;
                    value = EtherNetIP;
                }
                // The row shows either "EthernetIP" or "Modbus TCP", never the raw stored value.
                printDataHandler.WriteParameter(xmlWriter, driveProtocol, "Ethernet Protocol", value);
                if (isModbusTCP)
                {
                    // The Modbus writer runs even if ioScanningConfiguration is null, because it
                    // only requires the RAM configuration; its profile row then prints empty.
                    WriteIoProfileModbus(xmlWriter, ioScanningConfiguration);
                }
                else
                {
                    // This writer needs both configurations and writes nothing if either is null,
                    // leaving only the protocol row in this section.
                    WriteIoProfileEtherNetIp(xmlWriter, ioScanningConfiguration);
                }

                // Closes the Protocols section; both profile writers close every group they open,
                // so the nesting stays balanced.
                printDataHandler.WriteGroupTableEnd(xmlWriter);
            }
        }

        /// <summary>
        /// Writes the EtherNet/IP connection settings and the channel mapping. Groups nest up to
        /// three deep here: EtherNet/IP contains Device I/O Profile, which contains Inputs and
        /// Outputs.
        /// </summary>
        private void WriteIoProfileEtherNetIp(XmlTextWriter xmlWriter, IConfiguration ioScanningConfiguration)
        {
            //EtherNet/IP
            //IO Connected Profile
            //Holdup Time   TOUT
            //Fallback Mode CLL
            //Connection Type   ConnectionType
            //Input T>O
            //RPI (ms)  Input_RPI
            //Input Size (bytes)    InputSize
            //Input Priority    InputPriority
            //Input Type    InputType
            //Input Mode    InputMode
            //Input Trigger InputTrigger
            //Output O > T
            //RPI (ms)  Output_RPI
            //Output Size (bytes)   OutputSize
            //Output Priority   OutputPriority
            //Output Type   OutputType
            //Output Mode   OutputMode
            //Output Trigger    OutputTrigger
            //Device I/O Profile
            //Inputs(Device to Controller)
            //Outputs(Controller to Device)


            #region Vars Name
            string inputRpi = "Input_RPI";
            string inputSize = "InputSize";
            string inputPriority = "InputPriority";
            string inputType = "InputType";
            string inputMode = "InputMode";
            string inputTrigger = "InputTrigger";
            string ouptutRpi = "Output_RPI";
            string outputSize = "OutputSize";
            string outputPriority = "OutputPriority";
            string outputType = "OutputType";
            string outputMode = "OutputMode";
            string outputTrigger = "OutputTrigger";
            #endregion

            // Both configurations are required; with either missing the whole EtherNet/IP block is
            // left out.
            if (ioScanningConfiguration != null && ramConfiguration != null)
            {
                printDataHandler.WriteGroupTable(xmlWriter, "EtherNet/IP", 1);
                // IOProfile prints the raw EthernetProfilePath value here, whereas the Modbus
                // writer prints its displayed form.
                printDataHandler.WriteParameter(xmlWriter, "IOProfile", "IO Connected Profile", GetValue(ioScanningConfiguration, EthernetProfilePath, Value));
                // Holdup time and fallback mode come from the RAM configuration, not from
                // IOScanningConfiguration.
                printDataHandler.WriteParameter(xmlWriter, "TOUT", "Holdup Time", GetValue(ramConfiguration, "TOUT", Value));
                printDataHandler.WriteParameter(xmlWriter, "CLL", "Fallback Mode", GetValue(ramConfiguration, "CLL", Value));
                printDataHandler.WriteParameter(xmlWriter, "ConnectionType", "Connection Type", GetValue(ioScanningConfiguration, "ConnectionType", Value));

                // Input and Output groups are opened and closed inside the EtherNet/IP group, each
                // before the next begins.
                printDataHandler.WriteGroupTable(xmlWriter, "Input T>O", 1);
                printDataHandler.WriteParameter(xmlWriter, inputRpi, "RPI (ms)", GetValue(ioScanningConfiguration, inputRpi, Value));
                // Size, Type, Mode and Trigger are attribute ids on the single IoScanParameter
                // parameter, while the RPI and Priority names are parameter ids read through their
                // Value attribute.
                printDataHandler.WriteParameter(xmlWriter, inputSize, "Input Size (bytes)", GetValue(ioScanningConfiguration, IoScanParameter, inputSize));
                printDataHandler.WriteParameter(xmlWriter, inputPriority, "Input Priority", GetValue(ioScanningConfiguration, inputPriority, Value));
                printDataHandler.WriteParameter(xmlWriter, inputType, "Input Type", GetValue(ioScanningConfiguration, IoScanParameter, inputType));
                printDataHandler.WriteParameter(xmlWriter, inputMode, "Input Mode", GetValue(ioScanningConfiguration, IoScanParameter, inputMode));
                printDataHandler.WriteParameter(xmlWriter, inputTrigger, "Input Trigger", GetValue(ioScanningConfiguration, IoScanParameter, inputTrigger));
                printDataHandler.WriteGroupTableEnd(xmlWriter);

                // Mirrors the input group, with each name read from the same place as its input
                // counterpart.
                printDataHandler.WriteGroupTable(xmlWriter, "Output O>T", 1);
                printDataHandler.WriteParameter(xmlWriter, ouptutRpi, "RPI (ms)", GetValue(ioScanningConfiguration, ouptutRpi, Value));
                printDataHandler.WriteParameter(xmlWriter, outputSize, "Output Size (bytes)", GetValue(ioScanningConfiguration, IoScanParameter, outputSize));
                printDataHandler.WriteParameter(xmlWriter, outputPriority, "Output Priority", GetValue(ioScanningConfiguration, outputPriority, Value));
                printDataHandler.WriteParameter(xmlWriter, outputType, "Output Type", GetValue(ioScanningConfiguration, IoScanParameter, outputType));
                printDataHandler.WriteParameter(xmlWriter, outputMode, "Output Mode", GetValue(ioScanningConfiguration, IoScanParameter, outputMode));
                printDataHandler.WriteParameter(xmlWriter, outputTrigger, "Output Trigger", GetValue(ioScanningConfiguration, IoScanParameter, outputTrigger));
                printDataHandler.WriteGroupTableEnd(xmlWriter);


                // Stays open around both channel tables and is closed by the first of the two
                // final ends.
                printDataHandler.WriteGroupTable(xmlWriter, "Device I/O Profile", 1);


                // Built on first use and shared with the Modbus writer; once built, every later
                // report reuses it.
                if (ioParameterList == null)
                {
                    ioParameterList = GetIoParameterList();
                }
                #region Inputs
                printDataHandler.WriteGroupTable(xmlWriter, "Inputs (Device to Controller)", 1);

                string value;
                string parameterId;
                string deviceParamKey;

                int channelNumber = 1;

                // Input channels come from P151 to P182: the id is formatted with two digits and
                // prefixed with "P1", so id 51 gives "P151", and the 32 ids map to channels 1 to
                // 32.
                for (int id = 51; id <= 82; id++)
                {
                    value = string.Empty;

                    parameterId = "P1" + id.ToString("00");
                    // The parameter's value is used as the key into the map of scan parameters
                    // indexed by mbAddress.
                    deviceParamKey = GetValue(ramConfiguration, parameterId, Value);

                    if (ioParameterList.ContainsKey(deviceParamKey))
                    {
                        // Row text is "Code : Description : LogicalAddress"; a null code or
                        // description prints as empty text, so a match always yields at least the
                        // separators.
                        value = string.Format("{0} : {1} : {2}", ioParameterList[deviceParamKey].Code, ioParameterList[deviceParamKey].Description, ioParameterList[deviceParamKey].LogicalAddress);
                    }

                    // Since any match gives non-empty text, only channels with no matching scan
                    // parameter are skipped.
                    if (!string.IsNullOrEmpty(value))
                    {
                        // The row id is the unpadded loop id, such as "51", while the label uses
                        // the channel number.
                        printDataHandler.WriteParameter(xmlWriter, id.ToString(), string.Format("Channel {0}", channelNumber), value);
                    }

                    // Incremented for skipped channels too, so numbering follows position: if P151
                    // has no match and P152 does, the first row printed is "Channel 2".
                    channelNumber++;
                }

                printDataHandler.WriteGroupTableEnd(xmlWriter);
                #endregion

                #region Outputs
                printDataHandler.WriteGroupTable(xmlWriter, "Outputs (Controller to Device)", 1);
                // Output numbering restarts at 1 independently of the inputs.
                channelNumber = 1;

                // Outputs use P101 to P132: id 1 is padded to "01" and gives "P101", numbered as
                // channels 1 to 32, and row ids run "1" to "32", distinct from the input ids 51 to
                // 82.
                for (int id = 1; id <= 32; id++)
                {
                    string returnvalue = string.Empty;
                    parameterId = "P1" + id.ToString("00");
                    // As in the input loop, a missing parameter or attribute reads as an empty
                    // string, which matches no entry, so that channel prints no row.
                    deviceParamKey = GetValue(ramConfiguration, parameterId, Value);

                    if (ioParameterList.ContainsKey(deviceParamKey))
                    {
                        returnvalue = string.Format("{0} : {1} : {2}", ioParameterList[deviceParamKey].Code, ioParameterList[deviceParamKey].Description, ioParameterList[deviceParamKey].LogicalAddress);
                    }

                    if (!string.IsNullOrEmpty(returnvalue))
                    {
                        printDataHandler.WriteParameter(xmlWriter, id.ToString(), string.Format("Channel {0}", channelNumber), returnvalue);
                    }

                    channelNumber++;

                }
                printDataHandler.WriteGroupTableEnd(xmlWriter);
                #endregion
                // Closes Device I/O Profile, then the EtherNet/IP group.
                printDataHandler.WriteGroupTableEnd(xmlWriter);
                printDataHandler.WriteGroupTableEnd(xmlWriter);


            }


        }

        /// <summary>
        /// Writes the Modbus TCP I/O profile
        /// </summary>
        /// <param name="xmlWriter"></param>
        /// <param name="ioScanningConfiguration"></param>
        private void WriteIoProfileModbus(XmlTextWriter xmlWriter, IConfiguration ioScanningConfiguration)
        {
            //Modbus TCP
            //IO Connected Profile
            //Holdup Time   TOUT
            //Fallback Mode CLL
            //Device I/O Profile
            //Inputs(Device to Controller)
            //Outputs(Controller to Device)
            if (ramConfiguration != null)
            {
                // Writes the Modbus TCP block with the same channel tables as the EtherNet/IP
                // writer but without connection type or input and output timing groups; only the
                // RAM configuration is required.
                printDataHandler.WriteGroupTable(xmlWriter, ModbusTCP, 1);
                // Uses the displayed form of EthernetProfilePath; GetDisplayValue returns empty
                // when ioScanningConfiguration is null.
                printDataHandler.WriteParameter(xmlWriter, "IOProfile", "IO Connected Profile", GetDisplayValue(ioScanningConfiguration, EthernetProfilePath));
                printDataHandler.WriteParameter(xmlWriter, "TOUT", "Holdup Time", GetValue(ramConfiguration, "TOUT", Value));
                printDataHandler.WriteParameter(xmlWriter, "CLL", "Fallback Mode", GetValue(ramConfiguration, "CLL", Value));

                printDataHandler.WriteGroupTable(xmlWriter, "Device I/O Profile", 1);


                // Shares the cache with the EtherNet/IP writer; whichever runs first builds it.
                if (ioParameterList == null)
                {
                    ioParameterList = GetIoParameterList();
                }

                string value;
                string parameterId;
                string deviceParamKey;

                #region Inputs
                printDataHandler.WriteGroupTable(xmlWriter, "Inputs (Device to Controller)", 1);

                int channelNumber = 1;


                // Same input mapping as the EtherNet/IP writer: P151 to P182 as channels 1 to 32,
                // skipping unmatched channels but still counting them.
                for (int id = 51; id <= 82; id++)
                {
                    value = string.Empty;

                    parameterId = "P1" + id.ToString("00");
                    deviceParamKey = GetValue(ramConfiguration, parameterId, Value);
                    if (ioParameterList.ContainsKey(deviceParamKey))
                    {
                        value = string.Format("{0} : {1} : {2}", ioParameterList[deviceParamKey].Code, ioParameterList[deviceParamKey].Description, ioParameterList[deviceParamKey].LogicalAddress);
                    }

                    if (!string.IsNullOrEmpty(value))
                    {
                        printDataHandler.WriteParameter(xmlWriter, id.ToString(), string.Format("Channel {0}", channelNumber), value);
                    }

                    channelNumber++;
                }

                printDataHandler.WriteGroupTableEnd(xmlWriter);
                #endregion

                #region Outputs
                printDataHandler.WriteGroupTable(xmlWriter, "Outputs (Controller to Device)", 1);
                channelNumber = 1;

                // Same output mapping: P101 to P132 as channels 1 to 32.
                for (int id = 1; id <= 32; id++)
                {
                    string returnvalue = string.Empty;
                    parameterId = "P1" + id.ToString("00");
                    // A missing parameter or attribute reads as an empty string, which matches no
                    // entry, so that channel prints no row.
                    deviceParamKey = GetValue(ramConfiguration, parameterId, Value);

                    if (ioParameterList.ContainsKey(deviceParamKey))
                    {
                        returnvalue = string.Format("{0} : {1} : {2}", ioParameterList[deviceParamKey].Code, ioParameterList[deviceParamKey].Description, ioParameterList[deviceParamKey].LogicalAddress);
                    }

                    if (!string.IsNullOrEmpty(returnvalue))
                    {
                        printDataHandler.WriteParameter(xmlWriter, id.ToString(), string.Format("Channel {0}", channelNumber), returnvalue);
                    }

                    channelNumber++;

                }
                printDataHandler.WriteGroupTableEnd(xmlWriter);

                // Closes Device I/O Profile, then the Modbus TCP group.
                printDataHandler.WriteGroupTableEnd(xmlWriter);
                printDataHandler.WriteGroupTableEnd(xmlWriter);
                #endregion
            }
        }


        /// <summary>
        /// Builds the I/O scanning parameters indexed by logical address
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, DeviceParam> GetIoParameterList()
        {
            // A new map is built on each call; the field with the same name is assigned only by
            // the callers.
            Dictionary<string, DeviceParam> ioParameterList = new Dictionary<string, DeviceParam>();

            // Reads through devicePm, fetching the DeviceParameters model again; a missing
            // manager, model or group yields an empty map, so no channel row prints.
            var ioScanParametersGroup = devicePm?.GetModel(DeviceParametersModel)?.GetGroup("IOScanParametersGroup");
            var parameters = ioScanParametersGroup?.GetParameters();

            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    if (parameter != null)
                    {
                        var deviceParam = new DeviceParam
                        {
                            Code = parameter.GetAttribute("Mnemo")?.AsString(),
                            Description = parameter.GetAttribute(LongLabel)?.AsDisplayedValue(),
                            LogicalAddress = parameter.GetAttribute("mbAddress")?.AsString()
                        };

                        // Entries without an mbAddress attribute are left out; their code and
                        // description never appear in the report.
                        if (deviceParam.LogicalAddress != null)
                        {
                            // Add throws on a repeated address; the exception reaches DoExecute's
                            // catch, the empty table is returned, and the cache field stays null,
                            // so the next report builds the map again.
                            ioParameterList.Add(deviceParam.LogicalAddress, deviceParam);
                        }
                    }
                }
            }
            return ioParameterList;
        }

        /// <summary>
        /// Writes the SNMP settings
        /// </summary>
        /// <param name="xmlWriter"></param>
        private void WriteSNMPInformation(XmlTextWriter xmlWriter)
        {
            #region Vars
            string snmpManager1 = "SnmpManager1";
            string snmpManager2 = "SnmpManager2";
            string systemName = "SystemName";
            string systemLocation = "SystemLocation";
            string systemContact = "SystemContact";
            string getCommunityName = "GetCommunityName";
            string setCommunityName = "SetCommunityName";
            string trapCommunityName = "TrapCommunityName";
            string coldStartTrap = "ColdStartTrap";
            string linkDownTrap = "LinkDownTrap";
            string linkUpTrap = "LinkUpTrap";
            string authenticationFailureTrap = "AuthenticationFailureTrap";
            #endregion


            //SNMP
            /*
            Manager's IP Address
                Manager 1   SnmpManager1
                Manager 2   SnmpManager2
            Agent
                System Name SystemName
                System Location SystemLocation
                System Contact  SystemContact
            Community Names
                Get GetCommunityName
                Set SetCommunityName
                Trap    TrapCommunityName
            Enabled Traps
                Cold Start Trap     ColdStartTrap
                Link Down Trap  LinkDownTrap
                Link Up Trap    LinkUpTrap
                Authentication failure trap AuthenticationFailureTrap
            */
            var _snmpAdvancedConfiguration = GetConfiguration("SNMPAdvanced");

            // The whole SNMP section is skipped when the SNMPAdvanced configuration is missing.
            if (printDataHandler != null && _snmpAdvancedConfiguration != null)
            {
                printDataHandler.WriteGroupTable(xmlWriter, "SNMP", 0);

                // Each of the four subgroups is opened and closed in turn inside the SNMP section.
                printDataHandler.WriteGroupTable(xmlWriter, "Manager's IP Address", 1);
                printDataHandler.WriteParameter(xmlWriter, "Manager1", "Manager 1", GetValue(_snmpAdvancedConfiguration, snmpManager1, Value));
                printDataHandler.WriteParameter(xmlWriter, "Manager2", "Manager 2", GetValue(_snmpAdvancedConfiguration, snmpManager2, Value));
                printDataHandler.WriteGroupTableEnd(xmlWriter);

                printDataHandler.WriteGroupTable(xmlWriter, "Agent", 1);
                // Trim removes NUL characters from both ends only; a value "name" followed by two
                // NULs prints as "name", while NULs inside a string remain.
                var charsToTrim = new char[] { '\0' };
                var paramValue = GetValue(_snmpAdvancedConfiguration, systemName, Value);
                paramValue = paramValue?.Trim(charsToTrim);
                printDataHandler.WriteParameter(xmlWriter, systemName, "System Name", paramValue);
                paramValue = GetValue(_snmpAdvancedConfiguration, systemLocation, Value);
                paramValue = paramValue?.Trim(charsToTrim);
                printDataHandler.WriteParameter(xmlWriter, systemLocation, "System Location", paramValue);
                paramValue = GetValue(_snmpAdvancedConfiguration, systemContact, Value);
                paramValue = paramValue?.Trim(charsToTrim);
                printDataHandler.WriteParameter(xmlWriter, systemContact, "System Contact", paramValue);
                printDataHandler.WriteGroupTableEnd(xmlWriter);

                printDataHandler.WriteGroupTable(xmlWriter, "Community Names", 1);
                paramValue = GetValue(_snmpAdvancedConfiguration, getCommunityName, Value);
                paramValue = paramValue?.Trim(charsToTrim);
                printDataHandler.WriteParameter(xmlWriter, getCommunityName, "Get", paramValue);
                paramValue = GetValue(_snmpAdvancedConfiguration, setCommunityName, Value);
                paramValue = paramValue?.Trim(charsToTrim);
                printDataHandler.WriteParameter(xmlWriter, setCommunityName, "Set", paramValue);
                // The trap community name is read through GetAttributeValue rather than GetValue,
                // so the ?? below supplies the empty-string fallback.
                paramValue = _snmpAdvancedConfiguration.GetParameter(trapCommunityName)?.GetAttributeValue(Value);
                paramValue = paramValue?.Trim(charsToTrim) ?? string.Empty;
                printDataHandler.WriteParameter(xmlWriter, trapCommunityName, "Trap", paramValue);
                printDataHandler.WriteGroupTableEnd(xmlWriter);

                printDataHandler.WriteGroupTable(xmlWriter, "Enabled Traps", 1);
                // These rows print the TrapEnable attribute as stored; a missing parameter passes
                // null to WriteParameter rather than an empty string.
                var value = _snmpAdvancedConfiguration.GetParameter(coldStartTrap)?.GetAttributeValue("TrapEnable");
                printDataHandler.WriteParameter(xmlWriter, coldStartTrap, "Cold Start Trap", value);
                value = _snmpAdvancedConfiguration.GetParameter(linkDownTrap)?.GetAttributeValue("TrapEnable");
                printDataHandler.WriteParameter(xmlWriter, linkDownTrap, "Link Down Trap", value);
                value = _snmpAdvancedConfiguration.GetParameter(linkUpTrap)?.GetAttributeValue("TrapEnable");
                printDataHandler.WriteParameter(xmlWriter, linkUpTrap, "Link Up Trap", value);
                value = _snmpAdvancedConfiguration.GetParameter(authenticationFailureTrap)?.GetAttributeValue("TrapEnable");
                printDataHandler.WriteParameter(xmlWriter, authenticationFailureTrap, "Authentication failure trap", value);
                printDataHandler.WriteGroupTableEnd(xmlWriter);

                // Closes the SNMP section after its four subgroups.
                printDataHandler.WriteGroupTableEnd(xmlWriter);
            }
        }

        /// <summary>
        /// Writes the SNTP settings
        /// </summary>
        /// <param name="xmlWriter"></param>
        private void WriteSNTPInformation(XmlTextWriter xmlWriter)
        {
            //SNTP
            //SNTP Settings
            //SNTP  EnableSNTP
            //Server 1 IP Address   SntpPrimaryServer
            //Server 2 IP Address   SntpSecondaryServer
            //Polling Interval (minute) PollingInterval

            #region Vars
            string enableSntp = "EnableSNTP";
            string pollingInterval = "PollingInterval";

            #endregion


            // The SNTP section is skipped when SNTPAdvanced is missing.
            var _sntpAdvancedConfiguration = GetConfiguration("SNTPAdvanced");

            if (printDataHandler != null && _sntpAdvancedConfiguration != null)
            {
                // Two groups are opened here, and two end calls follow.
                printDataHandler.WriteGroupTable(xmlWriter, "SNTP", 0);
                printDataHandler.WriteGroupTable(xmlWriter, "SNTP Settings", 1);

                printDataHandler.WriteParameter(xmlWriter, enableSntp, "SNTP", GetValue(_sntpAdvancedConfiguration, enableSntp, Value));
                // The row ids PrimaryServerIP and SecondaryServerIP differ from the
                // SntpPrimaryServer and SntpSecondaryServer parameters they read.
                printDataHandler.WriteParameter(xmlWriter, "PrimaryServerIP", "Server 1 IP Address", GetValue(_sntpAdvancedConfiguration, "SntpPrimaryServer", Value));
                printDataHandler.WriteParameter(xmlWriter, "SecondaryServerIP", "Server 2 IP Address", GetValue(_sntpAdvancedConfiguration, "SntpSecondaryServer", Value));
                printDataHandler.WriteParameter(xmlWriter, pollingInterval, "Polling Interval (minute)", GetValue(_sntpAdvancedConfiguration, pollingInterval, Value));

                printDataHandler.WriteGroupTableEnd(xmlWriter);
                printDataHandler.WriteGroupTableEnd(xmlWriter);
            }
        }

        /// <summary>
        /// Writes the IP Master settings
        /// </summary>
        /// <param name="xmlWriter"></param>
        private void WriteIpMasterInformation(XmlTextWriter xmlWriter)
        {
            #region Vars
            string enableIpMaster = "EnableIPMaster";
            string ipMasterAddress1 = "IPMasterAddress1";
            string ipMasterAddress2 = "IPMasterAddress2";
            string ipMasterAddress3 = "IPMasterAddress3";
            #endregion

            //IP Master
            //Enable IP Master  EnableIPMaster
            //IP Master address1    IPMasterAddress1
            //IP Master address2    IPMasterAddress2
            //IP Master address3    IPMasterAddress3

            var _genericInformationAdvancedConfiguration = GetConfiguration("GenericInformationAdvanced");

            // Skipped when GenericInformationAdvanced is missing.
            if (printDataHandler != null && _genericInformationAdvancedConfiguration != null)
            {
                printDataHandler.WriteGroupTable(xmlWriter, "IP Master", 1);
                var value = _genericInformationAdvancedConfiguration.GetParameter(enableIpMaster)?.GetAttributeValue(Value);
                // Only the exact lowercase string "true" prints Enabled; "True", "1" or a missing
                // parameter print Disabled.
                printDataHandler.WriteParameter(xmlWriter, enableIpMaster, "Enable IP Master", value == "true" ? "Enabled" : "Disabled");

                // Master n's address is built from Master{n}IPAddress1 to Master{n}IPAddress4, in
                // that order, as dotted text.
                printDataHandler.WriteParameter(xmlWriter, ipMasterAddress1, "IP Master address1",
                    string.Format("{0}.{1}.{2}.{3}",
                    GetValue(_genericInformationAdvancedConfiguration, "Master1IPAddress1", Value),
                    GetValue(_genericInformationAdvancedConfiguration, "Master1IPAddress2", Value),
                    GetValue(_genericInformationAdvancedConfiguration, "Master1IPAddress3", Value),
                    GetValue(_genericInformationAdvancedConfiguration, "Master1IPAddress4", Value)
                    ));

                printDataHandler.WriteParameter(xmlWriter, ipMasterAddress2, "IP Master address2",
                    string.Format("{0}.{1}.{2}.{3}",
                    GetValue(_genericInformationAdvancedConfiguration, "Master2IPAddress1", Value),
                    GetValue(_genericInformationAdvancedConfiguration, "Master2IPAddress2", Value),
                    GetValue(_genericInformationAdvancedConfiguration, "Master2IPAddress3", Value),
                    GetValue(_genericInformationAdvancedConfiguration, "Master2IPAddress4", Value)
                    ));

                printDataHandler.WriteParameter(xmlWriter, ipMasterAddress3, "IP Master address3",
                    string.Format("{0}.{1}.{2}.{3}",
                    GetValue(_genericInformationAdvancedConfiguration, "Master3IPAddress1", Value),
                    GetValue(_genericInformationAdvancedConfiguration, "Master3IPAddress2", Value),
                    GetValue(_genericInformationAdvancedConfiguration, "Master3IPAddress3", Value),
                    GetValue(_genericInformationAdvancedConfiguration, "Master3IPAddress4", Value)
                    ));

                printDataHandler.WriteGroupTableEnd(xmlWriter);
            }
        }

        /// <summary>
        /// Writes the web server settings
        /// </summary>
        /// <param name="xmlWriter"></param>
        private void WriteWebserverInformation(XmlTextWriter xmlWriter)
        {
            //WebServer
            //Enable HTTP (web server)  EWE
            if (printDataHandler != null)
            {
                // Unlike most sections, this one needs only the handler, not a configuration.
                printDataHandler.WriteGroupTable(xmlWriter, "WebServer", 0);
                string T10Configuration = ramConfiguration?.GetParameter("EWE")?.GetAttribute(Value)?.AsString();
                // Only the exact string "1" prints Enabled; any other value, or a missing RAM
                // configuration or EWE parameter, prints Disabled.
                printDataHandler.WriteParameter(xmlWriter, "EWE", "Enable HTTP (web server)", T10Configuration == "1" ? "Enabled" : "Disabled");
                printDataHandler.WriteGroupTableEnd(xmlWriter);
            }
        }


        /// <summary>
        /// Writes the FDR settings
        /// </summary>
        /// <param name="xmlWriter"></param>
        private void WriteFDRInformation(XmlTextWriter xmlWriter)
        {
            #region vars
            string enableFdr = "EnableFDR";
            string synchroDirection = "SynchroDirection";
            string automaticSynchroCycle = "AutomaticSynchroCycle";
            string synchroMode = "SynchroMode";
            #endregion


            //FDR
            //Device FDR function   EnableFDR
            //Configuration transfer direction  SynchroDirection
            //
            //Automatic Synchronization SynchroMode
            //Automatic synchro cycle (sec) AutomaticSynchroCycle


            var _advanceFDRConfiguration = GetConfiguration("AdvanceFDRConfiguration");

            // Skipped when AdvanceFDRConfiguration is missing; all four rows sit directly in the
            // FDR group.
            if (printDataHandler != null && _advanceFDRConfiguration != null)
            {
                printDataHandler.WriteGroupTable(xmlWriter, "FDR", 0);
                printDataHandler.WriteParameter(xmlWriter, enableFdr, "Device FDR function", GetValue(_advanceFDRConfiguration, enableFdr, Value));
                // Transfer direction is the only FDR row printed in displayed form; the other rows
                // print raw values.
                printDataHandler.WriteParameter(xmlWriter, synchroDirection, "Configuration transfer direction", GetDisplayValue(_advanceFDRConfiguration, synchroDirection, Value));
                printDataHandler.WriteParameter(xmlWriter, synchroMode, "Automatic Synchronization", GetValue(_advanceFDRConfiguration, synchroMode, Value));
                printDataHandler.WriteParameter(xmlWriter, automaticSynchroCycle, "Automatic synchro cycle (sec)", GetValue(_advanceFDRConfiguration, automaticSynchroCycle, Value));

                printDataHandler.WriteGroupTableEnd(xmlWriter);
            }
        }


        /// <summary>
        /// Writes the RSTP settings
        /// </summary>
        /// <param name="xmlWriter"></param>
        private void WriteRstpInformation(XmlTextWriter xmlWriter)
        {
            //RSTP
            //Enable RSTP   RSTPState
            //
            //Bridge
            //Bridge Priority   BridgePriority
            //Hello Time    HelloTime
            //Max age time  MaxAgeTime
            //
            //Ports
            //Port 1 priority   Port1Priority
            //Port 1 path cost  Port1PathCost
            //Port 1 select   Port1Select
            //Port 2 priority   Port2Priority
            //Port 2 path cost  Port2PathCost
            //Port 2 select   Port2Select


            #region Vars Name
            string rstp = "RSTP";
            string bridgePriority = "BridgePriority";
            string helloTime = "HelloTime";
            string maxAgeTime = "MaxAgeTime";
            string port1Priority = "Port1Priority";
            string port1PathCost = "Port1PathCost";
            string port1Select = "Port1Select";
            string port2Priority = "Port2Priority";
            string port2PathCost = "Port2PathCost";
            string port2Select = "Port2Select";
            string rSTPState = "RSTPState";
            #endregion

            // The string "RSTP" serves as both the configuration name and the section title.
            var _RSTPConfiguration = GetConfiguration(rstp);

            if (printDataHandler != null && _RSTPConfiguration != null)
            {
                printDataHandler.WriteGroupTable(xmlWriter, rstp, 0);
                // The enable row sits directly in the RSTP section, ahead of the Bridge and Ports
                // subgroups.
                printDataHandler.WriteParameter(xmlWriter, rSTPState, "Enable RSTP", GetValue(_RSTPConfiguration, rSTPState, Value));

                printDataHandler.WriteGroupTable(xmlWriter, "Bridge", 1);
                printDataHandler.WriteParameter(xmlWriter, bridgePriority, "Bridge Priority", GetValue(_RSTPConfiguration, bridgePriority, Value));
                printDataHandler.WriteParameter(xmlWriter, helloTime, "Hello Time", GetValue(_RSTPConfiguration, helloTime, Value));
                printDataHandler.WriteParameter(xmlWriter, maxAgeTime, "Max age time", GetValue(_RSTPConfiguration, maxAgeTime, Value));
                printDataHandler.WriteGroupTableEnd(xmlWriter);

                // Both ports' settings are listed in one group, port 1 before port 2.
                printDataHandler.WriteGroupTable(xmlWriter, "Ports", 1);
                printDataHandler.WriteParameter(xmlWriter, port1Priority, "Port 1 priority", GetValue(_RSTPConfiguration, port1Priority, Value));
                printDataHandler.WriteParameter(xmlWriter, port1PathCost, "Port 1 path cost", GetValue(_RSTPConfiguration, port1PathCost, Value));
                printDataHandler.WriteParameter(xmlWriter, port1Select, "Port 1 select", GetValue(_RSTPConfiguration, port1Select, Value));
                printDataHandler.WriteParameter(xmlWriter, port2Priority, "Port 2 priority", GetValue(_RSTPConfiguration, port2Priority, Value));
                printDataHandler.WriteParameter(xmlWriter, port2PathCost, "Port 2 path cost", GetValue(_RSTPConfiguration, port2PathCost, Value));
                printDataHandler.WriteParameter(xmlWriter, port2Select, "Port 2 select", GetValue(_RSTPConfiguration, port2Select, Value));
                printDataHandler.WriteGroupTableEnd(xmlWriter);

                printDataHandler.WriteGroupTableEnd(xmlWriter);
            }
        }

        /// <summary>
        /// Writes the DNS settings
        /// </summary>
        /// <param name="xmlWriter"></param>
        private void WriteDnsInformation(XmlTextWriter xmlWriter)
        {
            #region vars
            string dnsEnabled = "DNSEnabled";
            #endregion

            //DNS
            //Obtain DNS server address automatically  DNSEnabled
            //Preferred DNS Server  PreferredDNSServerIP
            //Alternate DNS Server  AlternateDNSServerIP

            var _DNSConfiguration = GetConfiguration("AdvanceDNS");

            // Skipped when the AdvanceDNS configuration is missing.
            if (printDataHandler != null && _DNSConfiguration != null)
            {
                printDataHandler.WriteGroupTable(xmlWriter, "DNS", 0);
                printDataHandler.WriteParameter(xmlWriter, dnsEnabled, "Obtain DNS server address automatically", GetValue(_DNSConfiguration, dnsEnabled, Value));

                // Each server address is assembled from four octet parameters suffixed 1 to 4;
                // missing octets leave empty places between the dots.
                printDataHandler.WriteParameter(xmlWriter, "PreferredDNSServerIP", "Preferred DNS Server",
                    string.Format("{0}.{1}.{2}.{3}",
                    GetValue(_DNSConfiguration, "PreferredDNSServerIP1", Value),
                    GetValue(_DNSConfiguration, "PreferredDNSServerIP2", Value),
                    GetValue(_DNSConfiguration, "PreferredDNSServerIP3", Value),
                    GetValue(_DNSConfiguration, "PreferredDNSServerIP4", Value)
                    ));

                printDataHandler.WriteParameter(xmlWriter, "AlternateDNSServerIP", "Alternate DNS Server",
                    string.Format("{0}.{1}.{2}.{3}",
                    GetValue(_DNSConfiguration, "AlternateDNSServerIP1", Value),
                    GetValue(_DNSConfiguration, "AlternateDNSServerIP2", Value),
                    GetValue(_DNSConfiguration, "AlternateDNSServerIP3", Value),
                    GetValue(_DNSConfiguration, "AlternateDNSServerIP4", Value)
                    ));

                printDataHandler.WriteGroupTableEnd(xmlWriter);
            }
        }

        #endregion
        /// <summary>
        /// Defines the FDT document variables
        /// </summary>
        private enum eFdtDocVariable
        {
            /// <summary>
            /// Id 0
            /// </summary>
            FdtDocVar_Name,

            /// <summary>
            /// Id 1
            /// </summary>
            FdtDocVar_Descriptor,

            /// <summary>
            /// Id 2
            /// </summary>
            FdtDocVar_Display,

            /// <summary>
            /// Id 3
            /// </summary>
            FdtDocVar_Unit,

            /// <summary>
            /// Id 4
            /// </summary>
            FdtDocVar_LowerRange,

            /// <summary>
            /// Id 5
            /// </summary>
            FdtDocVar_UpperRange,

            /// <summary>
            /// Id 6
            /// </summary>
            FdtDocVar_StatusFlag
        }
        #endregion
    }
}
