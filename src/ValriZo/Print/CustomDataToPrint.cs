/*
 * Builds, as XML text, a parameter table for printing a drive's Modbus TCP communication settings,
 * filled from the device's parameter models. DoExecute stores the caller's title and data source.
 * Only the data source "ModbusTCPCustom" gets the full table; any other call gets a small
 * placeholder table. GetModbusTCPCustom writes the root ParameterTable, its FDT mappings and two
 * column headers, then one NestedTable section per topic through WriteGroupTable, WriteParameter
 * and WriteGroupTableEnd. WriteGroupTable leaves its element open, so opens and closes must pair
 * exactly, and every section reads the parameter managers and configurations resolved in the
 * constructor.
 */
namespace ValriZo.Print
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Xml;

    using ArchitectureLayer.Services;


    using ValriZo.Properties;
    using DeviceParam = AtsOptimumEthernetServices.Print.PrintCommonEnums.DeviceParam;

    using RENLAVO.SysDev.Architecture;

    using ParametersManager.Architecture;
    using ParametersManager.Valorizations;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Configurations;
    using ParametersManager.Valorizations.Groups;
    using ParametersManager.Valorizations.Model;
    using ParametersManager.Valorizations.Parameters;

    /// <summary>
    /// Synchronous service that passes serviceId and the owning device brick to its base. Instances
    /// keep the last call's arguments and the cached I/O address map in fields, so a second table
    /// written by the same instance reuses the map built for the first.
    /// </summary>
    internal class CustomDataToPrint : SynchronousService
    {
        /// <summary>
        /// Suffix added to the kernel's DomainId to find the system device parameter manager, which
        /// supplies the option board name attributes in the constructor.
        /// </summary>
        private const string SystemModuleElementId = "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel";

        /// <summary>
        /// Suffix added to DomainId to find the device parameter manager; nearly every printed
        /// value comes from its DeviceParameters model.
        /// </summary>
        private const string DeviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        /// <summary>
        /// Name of the model inside the device parameter manager; the constructor and every
        /// configuration property fetch the model by this name.
        /// </summary>
        private const string DeviceParametersModel = "DeviceParameters";

        /// <summary>
        /// Element path, inside the environment parameter manager, of the attribute whose string
        /// value decides which RSTP layout WriteRstpInformation prints.
        /// </summary>
        private const string SupportRstpFunction = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#SupportRstpFunction|ATB#value";

        private const string environmentPM = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        private const string SystemExtraPath = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        private const string SynchronizedPath = "|MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";

        /// <summary>
        /// Text the synchronized-state attribute must equal for WriteRstpInformation to print live
        /// RSTP service and request states instead of the offline label.
        /// </summary>
        private const string SynchronizedYes = "YES";

        // <ParameterTable>
        private const string _XMLELEMENT_PARAMTABLE = "ParameterTable";

        // <FdtDocumentVariables>
        private const string _XMLELEMENT_FDTDOCVAR = "FdtDocumentVariables";

        // <FdtMapping>
        private const string _XMLELEMENT_FDTMAPPING = "FdtMapping";

        // <TableHeader>
        private const string _XMLELEMENT_TABLEHEADER = "TableHeader";

        // <ColumnHeader>
        private const string _XMLELEMENT_COLUMNHEADER = "ColumnHeader";

        // <NestedTable>
        private const string _XMLELEMENT_NESTEDTABLE = "NestedTable";

        // <Parameter>
        private const string _XMLELEMENT_PARAMETER = "Parameter";

        // <Attribute>
        private const string _XMLELEMENT_ATTRIBUTE = "Attribute";

        // id
        private const string _XMLELEMENTATTRIB_ID = "id";

        // label
        private const string _XMLELEMENTATTRIB_LABEL = "label";

        // fdtId
        private const string _XMLELEMENTATTRIB_FDTID = "fdtId";

        // colId
        private const string _XMLELEMENTATTRIB_COLID = "colId";

        // value
        private const string _XMLELEMENTATTRIB_VALUE = "value";

        // align
        private const string _XMLELEMENTATTRIB_ALIGN = "align";

        // prefix
        private const string _XMLELEMENTATTRIB_PREFIX = "prefix";

        // colspan
        private const string _XMLELEMENTATTRIB_COLSPAN = "colspan";

        // bgcolor
        private const string _XMLELEMENTATTRIB_BGCOLOR = "bgcolor";

        // descriptor
        private const string _XMLELEMENTATTRIB_FDTDESC = "descriptor";

        // display
        private const string _XMLELEMENTATTRIB_FDTDISP = "display";

        /// <summary>
        /// Identifier handed to the base service constructor.
        /// </summary>
        private const string serviceId = "CustomDataToPrint";

        /// <summary>
        /// Value of supportRstpPanel that selects the four-row RSTP state layout; any other value,
        /// or a missing attribute, prints a single enable row.
        /// </summary>
        private const string RstpPanelNew = "NEW";

        private bool online;

        /// <summary>
        /// Set from the second argument of DoExecute and written as both the id and the label of
        /// the root ParameterTable.
        /// </summary>
        private string title;

        private string representationId;

        /// <summary>
        /// Third argument of DoExecute; only the exact, case-sensitive value "ModbusTCPCustom"
        /// produces the full table.
        /// </summary>
        private string dataSourceId;

        /// <summary>
        /// Device parameter manager found in the constructor; when it is null the device model
        /// stays null and no sections are written.
        /// </summary>
        private ParametersManagerBrick devicePm;

        /// <summary>
        /// DeviceParameters model; GetModbusTCPCustom writes the section tables only when this is
        /// not null.
        /// </summary>
        private IModel deviceModel;

        /// <summary>
        /// RAM configuration of the device model. It supplies channel addresses, TWOE, EWEE, PAN0
        /// to PAN7 and other live values, mostly read through null-conditional chains. It stays
        /// null when the model or the configuration is missing.
        /// </summary>
        private IConfiguration m_RamConfiguration;

        private IAttribute _optionBoard1NameAttr;

        private IAttribute _optionBoard2NameAttr;

        /// <summary>
        /// Attribute from the environment parameter manager whose string value is compared with
        /// RstpPanelNew; null when that manager or element is absent.
        /// </summary>
        private IAttribute supportRstpPanel;

        protected IAttribute supportRstpNewPanel;

        /// <summary>
        /// Map from a Modbus address string to the I/O scan parameter at that address.
        /// GetIoPrameterList builds it on first use, and later calls reuse it.
        /// </summary>
        private Dictionary<string, DeviceParam> ioParameterList;

        /// <summary>
        /// Resolves three parameter managers through the kernel's element provider, each addressed
        /// as DomainId plus a fixed suffix. Each lookup result is checked before use, so a missing
        /// manager leaves only its dependent fields null and construction still completes.
        /// </summary>
        public CustomDataToPrint(IDeviceBrick serviceOwner)
            : base(serviceId, serviceOwner)
        {
            var systemDevicePm =
                serviceOwner.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(
                    serviceOwner.Kernel.DomainId + SystemModuleElementId);
            this.devicePm =
                serviceOwner.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(
                    serviceOwner.Kernel.DomainId + DeviceModuleElementId);
            // This manager is fetched untyped and then cast with as, so an element of another type
            // is handled the same way as a missing one.
            var environmentPM = serviceOwner.Kernel.ElementsProvider.GetElement(serviceOwner.Kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
            var environmentParamPM = environmentPM as ParametersManagerBrick;
            if (environmentParamPM != null)
            {
                this.supportRstpPanel = environmentParamPM.GetElement(SupportRstpFunction) as IAttribute;
            }

            if (this.devicePm != null)
            {
                // The RAM configuration is looked up only when the model exists; the
                // null-conditional call keeps it null otherwise.
                this.deviceModel = this.devicePm.GetModel(DeviceParametersModel);
                this.m_RamConfiguration = this.deviceModel?.GetConfiguration("RAM");
            }

            if (systemDevicePm != null)
            {
                // Option board names are read only when the system manager was found; a path that
                // does not resolve to an IAttribute leaves the field null.
                this._optionBoard1NameAttr =
                    systemDevicePm.GetElement(
                        "MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB1_Current|PRM#OB1_Identification|ATB#OB1_Name") as
                        IAttribute;
                this._optionBoard2NameAttr =
                    systemDevicePm.GetElement(
                        "MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB2_Current|PRM#OB2_Identification|ATB#OB2_Name") as
                        IAttribute;
            }
        }

        /// <summary>
        /// Looks the configuration up again through the device model on every access and caches
        /// nothing, so each section reads the model as it is at that moment.
        /// </summary>
        private IConfiguration GenericInfomationConfiguration
        {
            get
            {
                var configName = "GenericInformationAdvanced";
                return this.devicePm.GetModel(DeviceParametersModel).GetConfiguration(configName);
            }
        }

        /// <summary>
        /// Configuration read by the protocol section for the drive protocol and for the
        /// EtherNet/IP and Modbus profile rows; it is resolved again on every access.
        /// </summary>
        private IConfiguration IoScanningConfiguration
        {
            get
            {
                var configName = "IOScanningConfiguration";
                return this.devicePm.GetModel(DeviceParametersModel).GetConfiguration(configName);
            }
        }

        /// <summary>
        /// Source of the DNS section's flag and server octets, resolved again on every access.
        /// </summary>
        private IConfiguration DnsConfiguration
        {
            get
            {
                var configName = "AdvanceDNS";
                return this.devicePm.GetModel(DeviceParametersModel).GetConfiguration(configName);
            }
        }

        /// <summary>
        /// Source of the four FDR rows, resolved again on every access.
        /// </summary>
        private IConfiguration FdrConfiguration
        {
            get
            {
                var configName = "AdvanceFDRConfiguration";
                return this.devicePm.GetModel(DeviceParametersModel).GetConfiguration(configName);
            }
        }

        /// <summary>
        /// Source of every RSTP state, bridge and port row, resolved again on every access.
        /// </summary>
        private IConfiguration RstpConfiguration
        {
            get
            {
                var configName = "RSTP";
                return this.devicePm.GetModel(DeviceParametersModel).GetConfiguration(configName);
            }
        }

        /// <summary>
        /// Source of every row in the SNMP section, resolved again on every access.
        /// </summary>
        private IConfiguration SnmpConfiguration
        {
            get
            {
                var configName = "SNMPAdvanced";
                return this.devicePm.GetModel(DeviceParametersModel).GetConfiguration(configName);
            }
        }

        /// <summary>
        /// Source of the SNTP flag, server octets and polling interval, resolved again on every
        /// access.
        /// </summary>
        private IConfiguration SntpConfiguration
        {
            get
            {
                var configName = "SNTPAdvanced";
                return this.devicePm.GetModel(DeviceParametersModel).GetConfiguration(configName);
            }
        }

        /// <summary>
        /// Returns a one-element array holding the XML text. The placeholder table is built first,
        /// so it is the result when arguments are null, not exactly five long, or name another data
        /// source. Arguments 0 to 3 are cast directly, so a wrong type throws InvalidCastException.
        /// The fields they set persist until the next call.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            var xmlStr = this.GetXmlEmptyDataTable();
            if (arguments != null && arguments.Length == 5)
            {
                this.online = (bool)arguments[0];
                this.title = (string)arguments[1];
                this.dataSourceId = (string)arguments[2];
                this.representationId = (string)arguments[3];
                if (this.dataSourceId == "ModbusTCPCustom")
                {
                    xmlStr = this.GetModbusTCPCustom();
                }
            }

            var returnValue = new object[1] { xmlStr };
            return returnValue;
        }

        /// <summary>
        /// Writes the whole table into a StringBuilder through an XmlTextWriter. The text is read
        /// only after both writers are disposed, so all buffered output is included. No XML
        /// declaration is written because WriteStartDocument is never called. Sections follow in a
        /// fixed order: Ethernet settings, protocols and profiles, FDR, RSTP, DNS, SNTP, SNMP and
        /// security.
        /// </summary>
        private string GetModbusTCPCustom()
        {
            var sb = new StringBuilder();
            using (var strWriter = new StringWriter(sb))
            {
                using (var writer = new XmlTextWriter(strWriter))
                {
                    // Pairs each document variable with the fdtId text written for it; these two
                    // are the only variables emitted as FdtMapping entries.
                    var table = new Dictionary<eFdtDocVariable, string>
                    {
                        { eFdtDocVariable.FdtDocVar_Descriptor, _XMLELEMENTATTRIB_FDTDESC },
                        { eFdtDocVariable.FdtDocVar_Display, _XMLELEMENTATTRIB_FDTDISP }
                    };

                    writer.WriteStartElement(_XMLELEMENT_PARAMTABLE);
                    writer.WriteAttributeString(_XMLELEMENTATTRIB_ID, this.title);
                    writer.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, this.title);

                    // FdtDocumentVariables holds one FdtMapping per mapped variable, linking an
                    // fdtId such as descriptor to the id of the column it reads.
                    writer.WriteStartElement(_XMLELEMENT_FDTDOCVAR);
                    foreach (var fdtDocVar in table.Keys)
                    {
                        // The mapping gives LongLabel for the descriptor and CurrentValue for the
                        // display; a variable with no mapping gets no FdtMapping element.
                        var fdtMapping = this.GetFdtDocumentVariableMapping(fdtDocVar);
                        if (!string.IsNullOrEmpty(fdtMapping))
                        {
                            writer.WriteStartElement(_XMLELEMENT_FDTMAPPING);
                            writer.WriteAttributeString(_XMLELEMENTATTRIB_FDTID, table[fdtDocVar]);
                            writer.WriteAttributeString(_XMLELEMENTATTRIB_ID, fdtMapping);
                            writer.WriteEndElement();
                        }
                    }

                    writer.WriteEndElement();

                    // The two ColumnHeader ids must match the colId values WriteParameter writes,
                    // because each row's cells are placed into columns by these ids.
                    writer.WriteStartElement(_XMLELEMENT_TABLEHEADER);

                    writer.WriteStartElement(_XMLELEMENT_COLUMNHEADER);
                    writer.WriteAttributeString(_XMLELEMENTATTRIB_ID, "LongLabel");
                    writer.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, Resources.LongLabel);
                    writer.WriteEndElement();

                    writer.WriteStartElement(_XMLELEMENT_COLUMNHEADER);
                    writer.WriteAttributeString(_XMLELEMENTATTRIB_ID, "CurrentValue");
                    writer.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, Resources.CurrentValue);
                    writer.WriteEndElement();

                    writer.WriteEndElement();

                    // Without the device model, only the root, the mappings and the header are
                    // written.
                    if (this.deviceModel != null)
                    {
                        var groupEthernetParamter = this.deviceModel.GetGroup("EthernetParameterAdvancedGroup");
                        // Opens the level-0 Ethernet section and the level-1 IP address section
                        // inside it. Both stay open until the two WriteGroupTableEnd calls after
                        // the word-order row.
                        this.WriteGroupTable(writer, Resources.GenericEthernetSettings, 0);

                        this.WriteGroupTable(writer, Resources.IPAddress, 1);

                        // The device name is assembled from eight 16-bit RAM parameters instead of
                        // being read as text.
                        var devicename = this.ReadDeviceName();
                        this.WriteParameter(writer, "devicename", Resources.Devicename, devicename);

                        // Each parameter read from this group is dereferenced directly, so the
                        // group and every id used below (IM00, IC01 to IC04, IM01 to IM04, IG01 to
                        // IG04, RDS1, RDS2, StormProtection) must exist.
                        var ipMode = (groupEthernetParamter.GetParameter("IM00").GetAttribute("Value") as IAttribute)
                            .AsDisplayedValue();
                        this.WriteParameter(writer, "IPassignmentmode", Resources.IPassignemntmode, ipMode);

                        var ip1 =
                            (groupEthernetParamter.GetParameter("IC01").GetAttribute("Value") as IAttribute).AsString();
                        var ip2 =
                            (groupEthernetParamter.GetParameter("IC02").GetAttribute("Value") as IAttribute).AsString();
                        var ip3 =
                            (groupEthernetParamter.GetParameter("IC03").GetAttribute("Value") as IAttribute).AsString();
                        var ip4 =
                            (groupEthernetParamter.GetParameter("IC04").GetAttribute("Value") as IAttribute).AsString();
                        this.WriteParameter(
                            writer,
                            "ipaddress",
                            Resources.IPAddress,
                            string.Format("{0}.{1}.{2}.{3}", ip1, ip2, ip3, ip4));

                        // The same four variables are reused for the subnet mask from IM01 to
                        // IM04, then for the gateway from IG01 to IG04.
                        ip1 = (groupEthernetParamter.GetParameter("IM01").GetAttribute("Value") as IAttribute)
                            .AsString();
                        ip2 = (groupEthernetParamter.GetParameter("IM02").GetAttribute("Value") as IAttribute).AsString();
                        ip3 = (groupEthernetParamter.GetParameter("IM03").GetAttribute("Value") as IAttribute).AsString();
                        ip4 = (groupEthernetParamter.GetParameter("IM04").GetAttribute("Value") as IAttribute).AsString();

                        this.WriteParameter(
                            writer,
                            "subnetmask",
                            Resources.Subnetmask,
                            string.Format("{0}.{1}.{2}.{3}", ip1, ip2, ip3, ip4));

                        ip1 = (groupEthernetParamter.GetParameter("IG01").GetAttribute("Value") as IAttribute).AsString();
                        ip2 = (groupEthernetParamter.GetParameter("IG02").GetAttribute("Value") as IAttribute).AsString();
                        ip3 = (groupEthernetParamter.GetParameter("IG03").GetAttribute("Value") as IAttribute).AsString();
                        ip4 = (groupEthernetParamter.GetParameter("IG04").GetAttribute("Value") as IAttribute).AsString();
                        this.WriteParameter(
                            writer,
                            "gatewayaddress",
                            Resources.Gatewayaddress,
                            string.Format("{0}.{1}.{2}.{3}", ip1, ip2, ip3, ip4));

                        // Rate settings and storm protection use the displayed value, so
                        // enumerated settings print as their display text rather than raw numbers.
                        var rate1 = (groupEthernetParamter.GetParameter("RDS1").GetAttribute("Value") as IAttribute)
                            .AsDisplayedValue();
                        this.WriteParameter(writer, "ratesettings", Resources.Ratesetting1, rate1);
                        rate1 = (groupEthernetParamter.GetParameter("RDS2").GetAttribute("Value") as IAttribute)
                            .AsDisplayedValue();
                        this.WriteParameter(writer, "ratesettings", Resources.Ratesetting2, rate1);

                        rate1 = (groupEthernetParamter.GetParameter("StormProtection").GetAttribute("Value") as IAttribute)
                            .AsDisplayedValue();
                        this.WriteParameter(writer, "StormProtection", Resources.Print_Storm_Protection, rate1);

                        // TWOE is read through null-conditional calls, so a missing parameter
                        // prints as a null value instead of throwing.
                        rate1 = this.m_RamConfiguration?.GetParameter("TWOE")?.GetAttribute("Value")?.AsDisplayedValue();
                        this.WriteParameter(writer, "Swapwordorder", Resources.Swapwordorder, rate1);

                        // The first call closes the IP address section and the second closes the
                        // Ethernet section. Each later Write...Information call opens and closes
                        // its own level-0 section.
                        this.WriteGroupTableEnd(writer);

                        this.WriteGroupTableEnd(writer);

                        this.WriteProtocolAndProfileInformation(writer);

                        this.WriteFDRInformation(writer);

                        this.WriteRstpInformation(writer);

                        this.WriteDNSInformation(writer);

                        this.WriteSNTPInformation(writer);

                        this.WriteSNMPInformation(writer);

                        this.WriteSecurityInformation(writer);
                    }

                    // Closes ParameterTable; every NestedTable the section writers opened must
                    // already be closed for this call to end the root.
                    writer.WriteEndElement();

                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Writes the protocol section and then exactly one profile subsection. Only the exact
        /// string "EthernetIP" selects EtherNet/IP. Any other value, null included, prints Modbus
        /// TCP as the protocol and writes the Modbus profile.
        /// </summary>
        private void WriteProtocolAndProfileInformation(XmlTextWriter xmlWriter)
        {
            this.WriteGroupTable(xmlWriter, Resources.Print_Protocols_and_Drive_Profiles, 0);
            var ethernetProtocol = (IoScanningConfiguration.GetParameter("DriveProtocol").GetAttribute("Value") as IAttribute)
                .AsString();
            var profile = true;
            var ethernetProtocolTxt = Resources.Print_Profile_Modbus_TCP;
            if ("EthernetIP".Equals(ethernetProtocol))
            {
                profile = false;
                ethernetProtocolTxt = Resources.Print_Profile_EtherNet_IP;
            }

            this.WriteParameter(xmlWriter, "DriveProtocol", Resources.Print_Ethernet_Protocol, ethernetProtocolTxt);
            if (profile)
            {
                this.WriteIoProfileModbus(xmlWriter);
            }
            else
            {
                this.WriteIoProfileEtherNetIp(xmlWriter);
            }

            // Closes the protocols section after the profile writer has closed everything it
            // opened.
            this.WriteGroupTableEnd(xmlWriter);
        }

        /// <summary>
        /// Writes the EtherNet/IP subsection: connection settings, input and output assembly
        /// settings, then the drive I/O channel lists. The input and output subsections close right
        /// after their rows. The profile subsection and the Drive I/O Profile subsection stay open
        /// until the three closing calls at the end.
        /// </summary>
        private void WriteIoProfileEtherNetIp(XmlTextWriter xmlWriter)
        {
            this.WriteGroupTable(xmlWriter, Resources.Print_Profile_EtherNet_IP, 1);
            // CIO2 and ETHL come from the RAM configuration and print as null when missing. The
            // remaining rows come from the IO scanning configuration and are dereferenced
            // directly.
            var cio2 = this.m_RamConfiguration?.GetParameter("CIO2")?.GetAttribute("Value")?.AsDisplayedValue();
            this.WriteParameter(xmlWriter, "IOProfile", Resources.Print_IO_Connected_Profile, cio2);
            var ethl = this.m_RamConfiguration?.GetParameter("ETHL")?.GetAttribute("Value")?.AsDisplayedValue();
            this.WriteParameter(xmlWriter, "ETHL", Resources.Print_Fallback_Mode, ethl);
            var connectionType = (IoScanningConfiguration.GetParameter("ConnectionType").GetAttribute("Value") as IAttribute)
                .AsDisplayedValue();
            this.WriteParameter(xmlWriter, "ConnectionType", Resources.Print_Connection_Type, connectionType);
            string groupName;
            this.WriteGroupTable(xmlWriter, Resources.Print_Input_T_O, 1);
            var rpi = (IoScanningConfiguration.GetParameter("Input_RPI").GetAttribute("Value") as IAttribute)
                .AsDisplayedValue();
            this.WriteParameter(xmlWriter, "Input_RPI", Resources.Print_RPI, rpi);
            // Size, type, mode and trigger are all attributes of the single IoScanParameter
            // parameter, while RPI and priority are separate parameters.
            var size = (IoScanningConfiguration.GetParameter("IoScanParameter").GetAttribute("InputSize") as IAttribute)
                .AsDisplayedValue();
            this.WriteParameter(xmlWriter, "InputSize", Resources.Print_Input_Size, size);
            var prio = (IoScanningConfiguration.GetParameter("InputPriority").GetAttribute("Value") as IAttribute)
                .AsDisplayedValue();
            this.WriteParameter(xmlWriter, "InputPriority", Resources.Print_Input_Priority, prio);
            var type = (IoScanningConfiguration.GetParameter("IoScanParameter").GetAttribute("InputType") as IAttribute)
                .AsDisplayedValue();
            this.WriteParameter(xmlWriter, "InputType", Resources.Print_Input_Type, type);
            var mode = (IoScanningConfiguration.GetParameter("IoScanParameter").GetAttribute("InputMode") as IAttribute)
                .AsDisplayedValue();
            this.WriteParameter(xmlWriter, "InputMode", Resources.Print_Input_Mode, mode);
            var trigger = (IoScanningConfiguration.GetParameter("IoScanParameter").GetAttribute("InputTrigger") as IAttribute)
                .AsDisplayedValue();
            this.WriteParameter(xmlWriter, "InputTrigger", Resources.Print_Input_Trigger, trigger);
            this.WriteGroupTableEnd(xmlWriter);

            this.WriteGroupTable(xmlWriter, Resources.Print_Output_O_T, 1);
            rpi = (IoScanningConfiguration.GetParameter("Output_RPI").GetAttribute("Value") as IAttribute)
                .AsDisplayedValue();
            this.WriteParameter(xmlWriter, "Output_RPI", Resources.Print_RPI, rpi);
            size = (IoScanningConfiguration.GetParameter("IoScanParameter").GetAttribute("OutputSize") as IAttribute)
                .AsDisplayedValue();
            this.WriteParameter(xmlWriter, "OutputSize", Resources.Print_Output_Size, size);
            prio = (IoScanningConfiguration.GetParameter("OutputPriority").GetAttribute("Value") as IAttribute)
                .AsDisplayedValue();
            this.WriteParameter(xmlWriter, "OutputPriority", Resources.Print_Output_Priority, prio);
            type = (IoScanningConfiguration.GetParameter("IoScanParameter").GetAttribute("OutputType") as IAttribute)
                .AsDisplayedValue();
            this.WriteParameter(xmlWriter, "InputType", Resources.Print_Output_Type, type);
            mode = (IoScanningConfiguration.GetParameter("IoScanParameter").GetAttribute("OutputMode") as IAttribute)
                .AsDisplayedValue();
            this.WriteParameter(xmlWriter, "InputMode", Resources.Print_Output_Mode, mode);
            trigger = (IoScanningConfiguration.GetParameter("IoScanParameter").GetAttribute("OutputTrigger") as IAttribute)
                .AsDisplayedValue();
            this.WriteParameter(xmlWriter, "OutputTrigger", Resources.Print_Output_Trigger, trigger);
            this.WriteGroupTableEnd(xmlWriter);

            this.WriteGroupTable(xmlWriter, Resources.Print_Drive_I_O_Profile, 1);
            // The list is built once and then cached in a field. If the IO scan group is missing,
            // this returns null, and the channel lookups below do not use it.
            if (this.ioParameterList == null)
            {
                this.ioParameterList = this.GetIoPrameterList();
            }

            // Input channels are the 32 parameters P051 to P082, printed as channels 1 to 32.
            this.WriteGroupTable(xmlWriter, Resources.Print_Inputs_Drive_to_Controller, 1);
            // index counts every slot, not only the rows written, so a channel keeps its position:
            // if P052 is empty, P053 still prints as channel 3.
            var index = 1;
            for (var paramIndex = 51; paramIndex <= 82; paramIndex++)
            {
                groupName = string.Empty;
                // ToString("000") pads to three digits, so 51 gives P051.
                var paramId = "P" + paramIndex.ToString("000");
                // The value stored in each channel parameter is a Modbus address. If it is null,
                // the channel is left out.
                var logicalAddress = this.m_RamConfiguration?.GetParameter(paramId)?.GetAttribute("Value")?.AsString();
                ushort uintValue = 0;
                // TryParse fails for null, for non-numeric text and for values outside 0 to 65535,
                // leaving uintValue at 0.
                var isValidUint = ushort.TryParse(logicalAddress, out uintValue);

                // The cached map is tried first; a hit prints the code, description and address of
                // the mapped parameter, separated by " : ".
                if (logicalAddress != null && this.ioParameterList != null && this.ioParameterList.ContainsKey(logicalAddress))
                {
                    groupName = string.Format(
                        "{0} : {1} : {2}",
                        this.ioParameterList[logicalAddress].Code,
                        this.ioParameterList[logicalAddress].Description,
                        this.ioParameterList[logicalAddress].LogicalAddress);
                }
                else if (isValidUint && uintValue != 0)
                {
                    groupName = this.GetParamFromMbaddress(logicalAddress);
                }

                // A row is written only when one of the two lookups produced text. Its id is the
                // bare number, such as "51", without the P prefix.
                if (!string.IsNullOrEmpty(groupName))
                {
                    this.WriteParameter(
                        xmlWriter,
                        paramIndex.ToString(),
                        string.Format(Resources.Print_Channel, index),
                        groupName);
                }

                index++;
            }

            this.WriteGroupTableEnd(xmlWriter);

            // Output channels are P001 to P032, numbered 1 to 32 under the same lookup and
            // numbering rules as the inputs.
            this.WriteGroupTable(xmlWriter, Resources.Print_Outputs_Controller_to_Drive, 1);
            index = 1;
            for (var paramIndex = 1; paramIndex <= 32; paramIndex++)
            {
                groupName = string.Empty;
                var paramId = "P" + paramIndex.ToString("000");

                var logicalAddress = this.m_RamConfiguration?.GetParameter(paramId)?.GetAttribute("Value")?.AsString();
                ushort uintValue = 0;
                var isValidUint = ushort.TryParse(logicalAddress, out uintValue);

                if (logicalAddress != null && this.ioParameterList != null && this.ioParameterList.ContainsKey(logicalAddress))
                {
                    groupName = string.Format(
                        "{0} : {1} : {2}",
                        this.ioParameterList[logicalAddress].Code,
                        this.ioParameterList[logicalAddress].Description,
                        this.ioParameterList[logicalAddress].LogicalAddress);
                }
                else if (isValidUint && uintValue != 0)
                {
                    groupName = this.GetParamFromMbaddress(logicalAddress);
                }

                if (!string.IsNullOrEmpty(groupName))
                {
                    this.WriteParameter(
                        xmlWriter,
                        paramIndex.ToString(),
                        string.Format(Resources.Print_Channel, index),
                        groupName);
                }

                index++;
            }

            // Closes, in order, the outputs list, the Drive I/O Profile subsection and the
            // EtherNet/IP subsection opened at the start of this method.
            this.WriteGroupTableEnd(xmlWriter);
            this.WriteGroupTableEnd(xmlWriter);
            this.WriteGroupTableEnd(xmlWriter);
        }

        /// <summary>
        /// Writes the Modbus TCP profile subsection: the I/O profile from the IO scanning
        /// configuration, TTOB and CLL from RAM, then the same two 32-channel lists as the
        /// EtherNet/IP writer, with identical lookup and numbering rules.
        /// </summary>
        private void WriteIoProfileModbus(XmlTextWriter xmlWriter)
        {
            this.WriteGroupTable(xmlWriter, Resources.Print_Profile_Modbus_TCP, 1);
            var ioprofile = (IoScanningConfiguration.GetParameter("ModbusTCPIOAdvanceProfile").GetAttribute("Value") as
                IAttribute).AsDisplayedValue();
            this.WriteParameter(xmlWriter, "IOProfile", Resources.Print_IO_Profile, ioprofile);
            var ttob = this.m_RamConfiguration?.GetParameter("TTOB")?.GetAttribute("Value")?.AsDisplayedValue();
            this.WriteParameter(xmlWriter, "TTOB", Resources.Print_Holdup_Time, ttob);
            var cll = this.m_RamConfiguration?.GetParameter("CLL")?.GetAttribute("Value")?.AsDisplayedValue();
            this.WriteParameter(xmlWriter, "CLL", Resources.Print_Fallback_Mode, cll);

            this.WriteGroupTable(xmlWriter, Resources.Print_Drive_I_O_Profile, 1);
            // Shares the cached address map with the EtherNet/IP writer; whichever profile is
            // printed first builds it.
            if (this.ioParameterList == null)
            {
                this.ioParameterList = this.GetIoPrameterList();
            }

            this.WriteGroupTable(xmlWriter, Resources.Print_Inputs_Drive_to_Controller, 1);
            string groupName;
            var index = 1;
            for (var paramIndex = 51; paramIndex <= 82; paramIndex++)
            {
                groupName = string.Empty;
                var paramId = "P" + paramIndex.ToString("000");
                var logicalAddress = this.m_RamConfiguration?.GetParameter(paramId)?.GetAttribute("Value")?.AsString();

                ushort uintValue = 0;
                var isValidUint = ushort.TryParse(logicalAddress, out uintValue);

                if (logicalAddress != null && this.ioParameterList != null && this.ioParameterList.ContainsKey(logicalAddress))
                {
                    groupName = string.Format(
                        "{0} : {1} : {2}",
                        this.ioParameterList[logicalAddress].Code,
                        this.ioParameterList[logicalAddress].Description,
                        this.ioParameterList[logicalAddress].LogicalAddress);
                }
                else if (isValidUint && uintValue != 0)
                {
                    groupName = this.GetParamFromMbaddress(logicalAddress);
                }

                if (!string.IsNullOrEmpty(groupName))
                {
                    this.WriteParameter(
                        xmlWriter,
                        paramIndex.ToString(),
                        string.Format(Resources.Print_Channel, index),
                        groupName);
                }

                index++;
            }

            this.WriteGroupTableEnd(xmlWriter);

            this.WriteGroupTable(xmlWriter, Resources.Print_Outputs_Controller_to_Drive, 1);
            index = 1;
            for (var paramIndex = 1; paramIndex <= 32; paramIndex++)
            {
                groupName = string.Empty;
                var paramId = "P" + paramIndex.ToString("000");

                var logicalAddress = this.m_RamConfiguration?.GetParameter(paramId)?.GetAttribute("Value")?.AsString();

                ushort uintValue = 0;
                var isValidUint = ushort.TryParse(logicalAddress, out uintValue);

                if (logicalAddress != null && this.ioParameterList != null && this.ioParameterList.ContainsKey(logicalAddress))
                {
                    groupName = string.Format(
                        "{0} : {1} : {2}",
                        this.ioParameterList[logicalAddress].Code,
                        this.ioParameterList[logicalAddress].Description,
                        this.ioParameterList[logicalAddress].LogicalAddress);
                }
                else if (isValidUint && uintValue != 0)
                {
                    groupName = this.GetParamFromMbaddress(logicalAddress);
                }

                if (!string.IsNullOrEmpty(groupName))
                {
                    this.WriteParameter(
                        xmlWriter,
                        paramIndex.ToString(),
                        string.Format(Resources.Print_Channel, index),
                        groupName);
                }

                index++;
            }

            // Closes the outputs list, the Drive I/O Profile subsection and the Modbus TCP
            // subsection.
            this.WriteGroupTableEnd(xmlWriter);
            this.WriteGroupTableEnd(xmlWriter);
            this.WriteGroupTableEnd(xmlWriter);
        }

        /// <summary>
        /// Builds the address map from IOScanParametersGroup, stores it in the field and returns
        /// it. Each key is a parameter's mbAddress as a string; the entry holds the parameter id as
        /// code and the displayed long label, or an empty string, as description. Parameters
        /// without mbAddress are left out. Entries are added with Dictionary.Add, so mbAddress
        /// values in the group must be distinct. Returns null when the device manager or the group
        /// is missing.
        /// </summary>
        private Dictionary<string, DeviceParam> GetIoPrameterList()
        {
            if (this.devicePm != null)
            {
                var ioScanningGroup = this.devicePm.GetModel(DeviceParametersModel).GetGroup("IOScanParametersGroup");
                if (ioScanningGroup != null)
                {
                    // A new dictionary replaces any earlier field value before filling starts.
                    this.ioParameterList = new Dictionary<string, DeviceParam>();
                    foreach (var parameter in ioScanningGroup.GetParameters())
                    {
                        if (parameter != null)
                        {
                            var obj = new DeviceParam();
                            obj.Code = parameter.Id;
                            var longLabel = parameter.GetAttribute("LongLabel");
                            if (longLabel != null)
                            {
                                obj.Description = longLabel.AsDisplayedValue();
                            }
                            else
                            {
                                obj.Description = string.Empty;
                            }

                            var logicalAddress = parameter.GetAttribute("mbAddress");
                            if (logicalAddress != null)
                            {
                                obj.LogicalAddress = logicalAddress.AsString();
                                this.ioParameterList.Add(obj.LogicalAddress, obj);
                            }
                        }
                    }

                    return this.ioParameterList;
                }
            }

            return null;
        }

        /// <summary>
        /// Scans the RAM configuration's parameters for the first one whose persisted mbAddress
        /// text equals the given address, and formats it as "id : label : address". Matching
        /// compares strings, so a differently padded number does not match. Returns an empty string
        /// when the address is not numeric or nothing matches. A match without LongLabel gives an
        /// empty middle part.
        /// </summary>
        private string GetParamFromMbaddress(string mbAddress)
        {
            var resultTxt = string.Empty;
            var isFound = false;
            var foundParamId = string.Empty;
            var foundParamLonglabel = string.Empty;
            ushort uintValue;
            // The parse only decides whether the scan runs; matching uses the original text.
            if (ushort.TryParse(mbAddress, out uintValue))
            {
                foreach (var parameter in this.m_RamConfiguration.GetParameters())
                {
                    var mbAddressAttr = parameter.GetAttribute("mbAddress");
                    if (mbAddressAttr != null
                        && mbAddressAttr.PersistedValueAsString() == mbAddress)
                    {
                        isFound = true;
                        foundParamId = parameter.Id;
                        var longLabel = parameter.GetAttribute("LongLabel");
                        if (longLabel == null)
                        {
                            break;
                        }

                        foundParamLonglabel = longLabel.AsString();
                        break;
                    }
                }
            }

            if (isFound)
            {
                resultTxt = string.Format("{0} : {1} : {2}", foundParamId, foundParamLonglabel, mbAddress);
            }

            return resultTxt;
        }

        /// <summary>
        /// Writes the SNMP section: manager addresses, agent identity, community names and trap
        /// flags, each as a level-1 group under one level-0 section. Any exception raised while
        /// these are read is caught here, so it does not propagate to GetModbusTCPCustom.
        /// </summary>
        private void WriteSNMPInformation(XmlTextWriter xmlWriter)
        {
            try
            {
                this.WriteGroupTable(xmlWriter, "SNMP Configuration", 0);

                this.WriteGroupTable(xmlWriter, Resources.Print_Manager_IP_Address, 1);
                #region Manager-1

                // GetAttributeValue yields text directly, so the octets are joined without the
                // IAttribute cast used in other sections.
                var ip1 = this.SnmpConfiguration.GetParameter("Manager1IPAddress1").GetAttributeValue("Value");
                var ip2 = this.SnmpConfiguration.GetParameter("Manager1IPAddress2").GetAttributeValue("Value");
                var ip3 = this.SnmpConfiguration.GetParameter("Manager1IPAddress3").GetAttributeValue("Value");
                var ip4 = this.SnmpConfiguration.GetParameter("Manager1IPAddress4").GetAttributeValue("Value");
                this.WriteParameter(
                    xmlWriter,
                    "Manager1",
                    Resources.Print_Manager_1,
                    string.Format("{0}.{1}.{2}.{3}", ip1, ip2, ip3, ip4));
                #endregion

                #region Manager-2

                ip1 = this.SnmpConfiguration.GetParameter("Manager2IPAddress1").GetAttributeValue("Value");
                ip2 = this.SnmpConfiguration.GetParameter("Manager2IPAddress2").GetAttributeValue("Value");
                ip3 = this.SnmpConfiguration.GetParameter("Manager2IPAddress3").GetAttributeValue("Value");
                ip4 = this.SnmpConfiguration.GetParameter("Manager2IPAddress4").GetAttributeValue("Value");
                this.WriteParameter(
                    xmlWriter,
                    "Manager2",
                    Resources.Print_Manager_2,
                    string.Format("{0}.{1}.{2}.{3}", ip1, ip2, ip3, ip4));
                #endregion
                this.WriteGroupTableEnd(xmlWriter);

                this.WriteGroupTable(xmlWriter, "Agent", 1);

                // Trim removes NUL padding only at the two ends, and ?? turns a missing value into
                // an empty string; a NUL inside the text is handled later by WriteParameter.
                var systemname = this.SnmpConfiguration.GetParameter("SystemName").GetAttributeValue("Value");
                this.WriteParameter(
                    xmlWriter,
                    "SystemName",
                    Resources.Print_System_Name,
                    systemname?.Trim('\0') ?? "");

                systemname = this.SnmpConfiguration.GetParameter("SystemLocation").GetAttributeValue("Value");
                this.WriteParameter(
                    xmlWriter,
                    "SystemLocation",
                    "System Location",
                    systemname?.Trim('\0') ?? "");

                systemname = this.SnmpConfiguration.GetParameter("SystemContact").GetAttributeValue("Value");
                this.WriteParameter(
                    xmlWriter,
                    "SystemContact",
                    Resources.Print_System_Contact,
                    systemname?.Trim('\0') ?? "");

                this.WriteGroupTableEnd(xmlWriter);

                this.WriteGroupTable(xmlWriter, "Comunity Names", 1);
                systemname = this.SnmpConfiguration.GetParameter("GetCommunityName").GetAttributeValue("Value");
                this.WriteParameter(
                    xmlWriter,
                    "GetCommunityName",
                    Resources.Print_Get,
                    systemname?.Trim('\0') ?? "");

                systemname = this.SnmpConfiguration.GetParameter("SetCommunityName").GetAttributeValue("Value");
                this.WriteParameter(
                    xmlWriter,
                    "SetCommunityName",
                    Resources.Print_Set,
                    systemname?.Trim('\0') ?? "");

                systemname = this.SnmpConfiguration.GetParameter("TrapCommunityName").GetAttributeValue("Value");
                this.WriteParameter(
                    xmlWriter,
                    "TrapCommunityName",
                    Resources.Print_Trap,
                    systemname?.Trim('\0') ?? "");

                this.WriteGroupTableEnd(xmlWriter);

                this.WriteGroupTable(xmlWriter, "Enabled Traps", 1);
                // Trap rows print the raw string of each parameter's TrapEnable attribute, not a
                // displayed value.
                var trap =
                    (this.SnmpConfiguration.GetParameter("ColdStartTrap").GetAttribute("TrapEnable") as IAttribute).AsString();
                this.WriteParameter(xmlWriter, "ColdStartTrap", Resources.Print_Cold_Start_Trap, trap);

                trap = (this.SnmpConfiguration.GetParameter("LinkDownTrap").GetAttribute("TrapEnable") as IAttribute).AsString();
                this.WriteParameter(xmlWriter, "LinkDownTrap", Resources.Print_Link_Down_Trap, trap);

                trap = (this.SnmpConfiguration.GetParameter("LinkUpTrap").GetAttribute("TrapEnable") as IAttribute).AsString();
                this.WriteParameter(xmlWriter, "LinkUpTrap", Resources.Print_Link_Up_Trap, trap);

                trap = (this.SnmpConfiguration.GetParameter("AuthenticationFailureTrap").GetAttribute("TrapEnable") as IAttribute).AsString();
                this.WriteParameter(xmlWriter, "AuthenticationFailureTrap", Resources.Print_Authentication_Failure_Trap, trap);

                this.WriteGroupTableEnd(xmlWriter);

                this.WriteGroupTableEnd(xmlWriter);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the SNTP section with one nested settings group: the enable flag, two server
        /// addresses built from four octets each, and the polling interval, all as raw attribute
        /// text.
        /// </summary>
        private void WriteSNTPInformation(XmlTextWriter xmlWriter)
        {
            this.WriteGroupTable(xmlWriter, Resources.Print_SNTP_Configuration, 0);

            this.WriteGroupTable(xmlWriter, Resources.Print_SNTP_Settings, 1);
            var sntp = this.SntpConfiguration.GetParameter("EnableSNTP").GetAttributeValue("Value");
            this.WriteParameter(xmlWriter, "EnableSNTP", Resources.Print_SNTP, sntp);

            var ip1 = this.SntpConfiguration.GetParameter("PrimaryServerIP1").GetAttributeValue("Value");
            var ip2 = this.SntpConfiguration.GetParameter("PrimaryServerIP2").GetAttributeValue("Value");
            var ip3 = this.SntpConfiguration.GetParameter("PrimaryServerIP3").GetAttributeValue("Value");
            var ip4 = this.SntpConfiguration.GetParameter("PrimaryServerIP4").GetAttributeValue("Value");
            this.WriteParameter(
                xmlWriter,
                "PrimaryServerIP",
                Resources.Print_Server_1_IP_Address,
                string.Format("{0}.{1}.{2}.{3}", ip1, ip2, ip3, ip4));

            ip1 = this.SntpConfiguration.GetParameter("SecondaryServerIP1").GetAttributeValue("Value");
            ip2 = this.SntpConfiguration.GetParameter("SecondaryServerIP2").GetAttributeValue("Value");
            ip3 = this.SntpConfiguration.GetParameter("SecondaryServerIP3").GetAttributeValue("Value");
            ip4 = this.SntpConfiguration.GetParameter("SecondaryServerIP4").GetAttributeValue("Value");
            this.WriteParameter(
                xmlWriter,
                "SecondaryServerIP",
                Resources.Print_Server_2_IP_Address,
                string.Format("{0}.{1}.{2}.{3}", ip1, ip2, ip3, ip4));

            sntp = this.SntpConfiguration.GetParameter("PollingInterval").GetAttributeValue("Value");
            this.WriteParameter(xmlWriter, "PollingInterval", Resources.Print_Polling_Interval, sntp);

            // Closes the settings group, then the SNTP section.
            this.WriteGroupTableEnd(xmlWriter);
            this.WriteGroupTableEnd(xmlWriter);
        }

        /// <summary>
        /// Writes the security section: the HTTP flag from RAM, then a nested group with the IP
        /// master flag and three master addresses from the generic information configuration.
        /// </summary>
        private void WriteSecurityInformation(XmlTextWriter xmlWriter)
        {
            this.WriteGroupTable(xmlWriter, Resources.Print_Security, 0);

            var ewee = this.m_RamConfiguration?.GetParameter("EWEE")?.GetAttribute("Value")?.AsString();
            // Only the exact string "1" prints Enabled; "0", any other text, or a missing EWEE
            // parameter prints Disabled.
            this.WriteParameter(xmlWriter, "EWEE", Resources.Print_Enable_HTTP, (ewee == "1") ? Resources.Enabled : Resources.Disabled);

            this.WriteGroupTable(xmlWriter, Resources.IPMaster, 1);
            var eipm = this.GenericInfomationConfiguration.GetParameter("EnableIPMaster").GetAttributeValue("Value");
            // The comparison is case-sensitive, so "True" or "TRUE" prints Disabled.
            this.WriteParameter(xmlWriter, "EnableIPMaster", Resources.EnableIPMaster, (eipm == "true") ? Resources.Enabled : Resources.Disabled);

            var ip1 = this.GenericInfomationConfiguration.GetParameter("Master1IPAddress1").GetAttributeValue("Value");
            var ip2 = this.GenericInfomationConfiguration.GetParameter("Master1IPAddress2").GetAttributeValue("Value");
            var ip3 = this.GenericInfomationConfiguration.GetParameter("Master1IPAddress3").GetAttributeValue("Value");
            var ip4 = this.GenericInfomationConfiguration.GetParameter("Master1IPAddress4").GetAttributeValue("Value");
            this.WriteParameter(
                xmlWriter,
                "IPMasteraddress1",
                Resources.IPMasteraddress1,
                string.Format("{0}.{1}.{2}.{3}", ip1, ip2, ip3, ip4));

            ip1 = this.GenericInfomationConfiguration.GetParameter("Master2IPAddress1").GetAttributeValue("Value");
            ip2 = this.GenericInfomationConfiguration.GetParameter("Master2IPAddress2").GetAttributeValue("Value");
            ip3 = this.GenericInfomationConfiguration.GetParameter("Master2IPAddress3").GetAttributeValue("Value");
            ip4 = this.GenericInfomationConfiguration.GetParameter("Master2IPAddress4").GetAttributeValue("Value");
            this.WriteParameter(
                xmlWriter,
                "IPMasteraddress2",
                Resources.IPMasteraddress2,
                string.Format("{0}.{1}.{2}.{3}", ip1, ip2, ip3, ip4));

            ip1 = this.GenericInfomationConfiguration.GetParameter("Master3IPAddress1").GetAttributeValue("Value");
            ip2 = this.GenericInfomationConfiguration.GetParameter("Master3IPAddress2").GetAttributeValue("Value");
            ip3 = this.GenericInfomationConfiguration.GetParameter("Master3IPAddress3").GetAttributeValue("Value");
            ip4 = this.GenericInfomationConfiguration.GetParameter("Master3IPAddress4").GetAttributeValue("Value");
            this.WriteParameter(
                xmlWriter,
                "IPMasteraddress3",
                Resources.IPMasteraddress3,
                string.Format("{0}.{1}.{2}.{3}", ip1, ip2, ip3, ip4));

            this.WriteGroupTableEnd(xmlWriter);

            this.WriteGroupTableEnd(xmlWriter);
        }

        /// <summary>
        /// Writes one level-0 section of four displayed values from the FDR configuration; each
        /// parameter is dereferenced directly, so all four must exist.
        /// </summary>
        private void WriteFDRInformation(XmlTextWriter xmlWriter)
        {
            this.WriteGroupTable(xmlWriter, Resources.FDRConfiguration, 0);

            var enableFDR = (this.FdrConfiguration.GetParameter("EnableFDR").GetAttribute("Value") as IAttribute)
                .AsDisplayedValue();
            this.WriteParameter(xmlWriter, "EnableFDR", Resources.Print_Fast_drive_replacement, enableFDR);
            var syncDir = (this.FdrConfiguration.GetParameter("SynchroDirection").GetAttribute("Value") as IAttribute)
                .AsDisplayedValue();
            this.WriteParameter(xmlWriter, "SynchroDirection", Resources.Print_Control_configuration, syncDir);
            var syncMode = (this.FdrConfiguration.GetParameter("SynchroMode").GetAttribute("Value") as IAttribute)
                .AsDisplayedValue();
            this.WriteParameter(xmlWriter, "syncmode", Resources.Print_Synchronization_mode, syncMode);
            var syncCycle = (this.FdrConfiguration.GetParameter("AutomaticSynchroCycle").GetAttribute("Value") as IAttribute)
                .AsDisplayedValue();
            this.WriteParameter(xmlWriter, "AutomaticSynchroCycle", Resources.Print_Automatic_synchro_cycle, syncCycle);

            this.WriteGroupTableEnd(xmlWriter);
        }

        /// <summary>
        /// Writes the RSTP section. When supportRstpPanel reads "NEW", it prints the current and
        /// requested states. The live service and request states are added only when the device
        /// reports synchronized as "YES"; otherwise those two rows show the offline label. Any
        /// other panel value prints a single enable row. The Bridge and Ports groups follow in
        /// every case.
        /// </summary>
        private void WriteRstpInformation(XmlTextWriter xmlWriter)
        {
            this.WriteGroupTable(xmlWriter, Resources.Print_RSTP, 0);
            string currVal;

            // The synchronized attribute is resolved on each call by its full element path under
            // this kernel's domain; a null result counts as not synchronized.
            var synchronized = ElementPath.GetAttribute(this.kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel|MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value", this.kernel);

            // The null-conditional call makes a missing panel attribute compare as null, which
            // selects the single-row layout.
            if (this.supportRstpPanel?.AsString() == RstpPanelNew)
            {
                currVal = this.RstpConfiguration?.GetParameter("ST0A")?.GetAttribute("Value")?.AsDisplayedValue();
                this.WriteParameter(xmlWriter, "ST0A", Resources.Print_Rstp_current_State, currVal);

                currVal = this.RstpConfiguration?.GetParameter("RSTPState")?.GetAttribute("Value")?.AsDisplayedValue();
                // In this layout the RSTPState value is written under the id ST0C.
                this.WriteParameter(xmlWriter, "ST0C", Resources.Print_Rstp_Requested_State, currVal);

                if (synchronized != null && synchronized.AsString() == SynchronizedYes)
                {
                    currVal = this.RstpConfiguration?.GetParameter("ST0S")?.GetAttribute("Value")?.AsDisplayedValue();
                    this.WriteParameter(xmlWriter, "ST0S", Resources.Print_Rstp_Service_State, currVal);
                    currVal = this.RstpConfiguration?.GetParameter("ST0V")?.GetAttribute("Value")?.AsDisplayedValue();
                    this.WriteParameter(xmlWriter, "ST0V", Resources.Print_Rstp_Request_State, currVal);
                }
                else
                {
                    this.WriteParameter(xmlWriter, "ST0S", Resources.Print_Rstp_Service_State, Resources.Offline);
                    this.WriteParameter(xmlWriter, "ST0V", Resources.Print_Rstp_Request_State, Resources.Offline);
                }
            }
            else
            {
                currVal = this.RstpConfiguration?.GetParameter("RSTPState")?.GetAttribute("Value")?.AsDisplayedValue();
                this.WriteParameter(xmlWriter, "RSTPState", Resources.Print_Enable_RSTP, currVal);
            }
            
            // Bridge
            this.WriteGroupTable(xmlWriter, "Bridge", 1);

            // Bridge and port values are read without null-conditional calls, unlike the state
            // rows above, so the RSTP configuration and these parameters must exist.
            var bridgeAdminPriority = (this.RstpConfiguration.GetParameter("BridgePriority").GetAttribute("Value") as IAttribute)
                .AsDisplayedValue();
            this.WriteParameter(xmlWriter, "BridgePriority", Resources.Print_Bridge_Priority, bridgeAdminPriority);

            var helloTime = (this.RstpConfiguration.GetParameter("HelloTime").GetAttribute("Value") as IAttribute)
                .AsDisplayedValue();
            this.WriteParameter(xmlWriter, "HelloTime", Resources.Print_Hello_Time, helloTime);

            var maxAgeTime = (this.RstpConfiguration.GetParameter("MaxAgeTime").GetAttribute("Value") as IAttribute)
                .AsDisplayedValue();
            this.WriteParameter(xmlWriter, "MaxAgeTime", Resources.Print_Max_age_time, maxAgeTime);

            this.WriteGroupTableEnd(xmlWriter);

            // Ports
            this.WriteGroupTable(xmlWriter, Resources.Prints_Ports, 1);

            var port1Priority = (this.RstpConfiguration.GetParameter("Port1Priority").GetAttribute("Value") as IAttribute)
                .AsDisplayedValue();
            this.WriteParameter(xmlWriter, "Port1Priority", Resources.Print_Port_1_priority, port1Priority);

            var port1PathCost = (this.RstpConfiguration.GetParameter("Port1PathCost").GetAttribute("Value") as IAttribute)
                .AsDisplayedValue();
            this.WriteParameter(xmlWriter, "Port1PathCost", Resources.Print_Port_1_path_cost, port1PathCost);

            var Port1Select = (this.RstpConfiguration.GetParameter("Port1Select").GetAttribute("Value") as IAttribute)
                .AsDisplayedValue();
            this.WriteParameter(xmlWriter, "Port1Select", Resources.Print_Port_1_select, Port1Select);

            var port2Priority = (this.RstpConfiguration.GetParameter("Port2Priority").GetAttribute("Value") as IAttribute)
                .AsDisplayedValue();
            this.WriteParameter(xmlWriter, "Port2Priority", Resources.Print_Port_2_priority, port2Priority);

            var port2PathCost = (this.RstpConfiguration.GetParameter("Port2PathCost").GetAttribute("Value") as IAttribute)
                .AsDisplayedValue();
            this.WriteParameter(xmlWriter, "Port2PathCost", Resources.Print_Port_2_path_cost, port2PathCost);

            var Port2Select = (this.RstpConfiguration.GetParameter("Port2Select").GetAttribute("Value") as IAttribute)
                .AsDisplayedValue();
            this.WriteParameter(xmlWriter, "Port2Select", Resources.Print_Port_2_select, Port2Select);

            // Closes the Ports group, then the RSTP section.
            this.WriteGroupTableEnd(xmlWriter);

            this.WriteGroupTableEnd(xmlWriter);

        }

        /// <summary>
        /// Writes the DNS section: the automatic-address flag as raw text, then the preferred and
        /// alternate servers, each built from four octet parameters.
        /// </summary>
        private void WriteDNSInformation(XmlTextWriter xmlWriter)
        {
            this.WriteGroupTable(xmlWriter, Resources.DNSConfiguration, 0);

            var enableDNS = this.DnsConfiguration.GetParameter("DNSEnabled").GetAttributeValue("Value");
            this.WriteParameter(
                xmlWriter,
                "DNSEnabled",
                Resources.ObtainDNSserveraddressautomatically,
                enableDNS);
            var ip1 = this.DnsConfiguration.GetParameter("PreferredDNSServerIP1").GetAttributeValue("Value");
            var ip2 = this.DnsConfiguration.GetParameter("PreferredDNSServerIP2").GetAttributeValue("Value");
            var ip3 = this.DnsConfiguration.GetParameter("PreferredDNSServerIP3").GetAttributeValue("Value");
            var ip4 = this.DnsConfiguration.GetParameter("PreferredDNSServerIP4").GetAttributeValue("Value");
            this.WriteParameter(
                xmlWriter,
                "PreferredDNSServerIP",
                Resources.PreferredDNSServer,
                string.Format("{0}.{1}.{2}.{3}", ip1, ip2, ip3, ip4));

            ip1 = this.DnsConfiguration.GetParameter("AlternateDNSServerIP1").GetAttributeValue("Value");
            ip2 = this.DnsConfiguration.GetParameter("AlternateDNSServerIP2").GetAttributeValue("Value");
            ip3 = this.DnsConfiguration.GetParameter("AlternateDNSServerIP3").GetAttributeValue("Value");
            ip4 = this.DnsConfiguration.GetParameter("AlternateDNSServerIP4").GetAttributeValue("Value");
            this.WriteParameter(
                xmlWriter,
                "AlternateDNSServerIP",
                Resources.AlternateDNSServer,
                string.Format("{0}.{1}.{2}.{3}", ip1, ip2, ip3, ip4));

            this.WriteGroupTableEnd(xmlWriter);
        }

        /// <summary>
        /// Writes one row as a Parameter element with two Attribute children, one per column. Their
        /// colId values, LongLabel and CurrentValue, match the column headers, and both cells are
        /// left-aligned. The row is fully closed on return, so no end call is needed.
        /// </summary>
        private void WriteParameter(XmlTextWriter xmlWriter, string parameterId, string longLabel, string value)
        {
            xmlWriter.WriteStartElement(_XMLELEMENT_PARAMETER);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, parameterId);
            xmlWriter.WriteStartElement(_XMLELEMENT_ATTRIBUTE);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_COLID, "LongLabel");
            // The label fills the first column; the value cell follows after NUL handling.
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_VALUE, longLabel);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ALIGN, "left");
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement(_XMLELEMENT_ATTRIBUTE);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_COLID, "CurrentValue");

            // Device issue: no value is displayed after the first occurrence of "\0".
            if (value != null && value.Contains("\0"))
            {
                // Keeps only the text before the first NUL: "ABC\0\0" becomes "ABC", and "\0X"
                // becomes an empty string.
                var splittedStr = value.Split('\0');
                if (splittedStr.Length > 0)
                {
                    value = splittedStr[0];
                }
            }

            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_VALUE, value);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ALIGN, "left");
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Closes the most recently opened element. Callers make one call per WriteGroupTable; a
        /// missing or extra call shifts every later row into the wrong section.
        /// </summary>
        private void WriteGroupTableEnd(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Opens a NestedTable element and leaves it open for the rows that follow. The prefix
        /// indents six non-breaking spaces per level, then "&gt;" and two more, so level 0 gives
        /// "&gt;" plus two spaces and level 1 adds six spaces in front. Id and label are both the
        /// given text, colspan is 3, and the background is light gray as a hex colour.
        /// </summary>
        private void WriteGroupTable(XmlWriter xmlWriter, string label, int level)
        {
            var padding = new string('\u00A0', level * 6);
            var prefix = padding + ">" + new string('\u00A0', 2);
            // ToArgb gives 0xFFD3D3D3; "X8" formats it as FFD3D3D3, and Substring(2) drops the
            // alpha byte, giving #D3D3D3.
            var backColor = "#" + Color.LightGray.ToArgb().ToString("X8").Substring(2);

            xmlWriter.WriteStartElement(_XMLELEMENT_NESTEDTABLE);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, label);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_PREFIX, prefix);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, label);
            xmlWriter.WriteAttributeString(
                _XMLELEMENTATTRIB_COLSPAN,
                3.ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_BGCOLOR, backColor);
        }

        /// <summary>
        /// Builds the placeholder for unsupported calls: a ParameterTable with id and label "Empty"
        /// and empty FdtDocumentVariables and TableHeader children, so the consumer still gets the
        /// same root structure.
        /// </summary>
        private string GetXmlEmptyDataTable()
        {
            var sb = new StringBuilder();
            using (var strWriter = new StringWriter(sb))
            {
                using (var writer = new XmlTextWriter(strWriter))
                {
                    writer.WriteStartElement(_XMLELEMENT_PARAMTABLE);
                    writer.WriteAttributeString(_XMLELEMENTATTRIB_ID, "Empty");
                    writer.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, "Empty");

                    writer.WriteStartElement(_XMLELEMENT_FDTDOCVAR);
                    writer.WriteEndElement();

                    writer.WriteStartElement(_XMLELEMENT_TABLEHEADER);
                    writer.WriteEndElement();

                    writer.WriteEndElement();
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Maps a document variable to the id of the column or attribute it reads. FdtDocVar_Unit
        /// has no case and, like any unlisted value, yields null, which GetModbusTCPCustom skips.
        /// </summary>
        private string GetFdtDocumentVariableMapping(eFdtDocVariable fdtDocVariable)
        {
            string attribId = null;

            switch (fdtDocVariable)
            {
                case eFdtDocVariable.FdtDocVar_Name:
                    {
                        attribId = "Code";
                        break;
                    }

                case eFdtDocVariable.FdtDocVar_Descriptor:
                    {
                        attribId = "LongLabel";
                        break;
                    }

                case eFdtDocVariable.FdtDocVar_Display:
                    {
                        attribId = "CurrentValue";
                        break;
                    }

                case eFdtDocVariable.FdtDocVar_LowerRange:
                    {
                        attribId = "MinValue";
                        break;
                    }

                case eFdtDocVariable.FdtDocVar_UpperRange:
                    {
                        attribId = "MaxValue";
                        break;
                    }

                case eFdtDocVariable.FdtDocVar_StatusFlag:
                    {
                        attribId = "Modified";
                        break;
                    }
            }

            return attribId;
        }

        /// <summary>
        /// Reads PAN0 to PAN7, each a 16-bit word holding two ASCII characters, and decodes them
        /// into one string of up to 16 characters. A missing or non-UInt16 parameter reads as 0 and
        /// adds no characters.
        /// </summary>
        private string ReadDeviceName()
        {
            var deviceNameArray = new ushort[8];
            for (var i = 0; i < 8; i++)
            {
                var paramId = "PAN" + i.ToString();
                bool paramModifiedFs;
                deviceNameArray[i] = this.ReadUintValue(paramId, out paramModifiedFs);
            }

            return this.GetUintToString(deviceNameArray);
        }

        /// <summary>
        /// Returns the UInt16 Value attribute of the RAM parameter, or 0 when the device model is
        /// null, the parameter is missing or the attribute is another type. paramModifiedFs is
        /// always set to false.
        /// </summary>
        private ushort ReadUintValue(string paramId, out bool paramModifiedFs)
        {
            paramModifiedFs = false;
            if (this.deviceModel != null)
            {
                var parametres = this.m_RamConfiguration.GetParameter(paramId);
                if (parametres != null)
                {
                    // The as cast yields null for any other attribute type, which falls through to
                    // 0.
                    var uint16Attribute = parametres.GetAttribute("Value") as UInt16Attribute;
                    if (uint16Attribute != null)
                    {
                        return uint16Attribute.Value;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Splits each word into its high byte, then its low byte, keeps only non-zero bytes and
        /// decodes them as ASCII. On a little-endian machine BitConverter puts the low byte first,
        /// so the reverse puts the high byte first: 0x4142 gives bytes 41 and 42, "AB", and 0x4100
        /// gives "A". Zero bytes are dropped wherever they occur, not only at the end.
        /// </summary>
        private string GetUintToString(ushort[] nameArray)
        {
            var data = new List<byte>();
            for (var i = 0; i < nameArray.Length; i++)
            {
                // The cast to short keeps the same 16 bits, so words above 32767 still yield their
                // two bytes unchanged.
                var arr = BitConverter.GetBytes((short)nameArray[i]);
                Array.Reverse(arr);
                if (arr != null)
                {
                    if (arr[0] != 0)
                    {
                        data.Add(arr[0]);
                    }

                    if (arr[1] != 0)
                    {
                        data.Add(arr[1]);
                    }
                }
            }

            // ASCII decoding turns any byte above 127 into '?'.
            return Encoding.ASCII.GetString(data.ToArray());
        }
        /// <summary>
        /// Document variables a table can map to columns. GetModbusTCPCustom emits mappings only
        /// for Descriptor and Display, and Unit has no mapping in GetFdtDocumentVariableMapping.
        /// </summary>
        protected enum eFdtDocVariable
        {
            FdtDocVar_Name,
            FdtDocVar_Descriptor,
            FdtDocVar_Display,
            FdtDocVar_Unit,
            FdtDocVar_LowerRange,
            FdtDocVar_UpperRange,
            FdtDocVar_StatusFlag
        }
    }
}
