/*
 * Builds an XML parameter table, as a string, that summarizes a drive's Ethernet option settings
 * for printing. DoExecute looks up the device parameters manager, its model and RAM configuration,
 * and copies the call arguments into fields. It then returns either a bare "Empty" table or, for
 * the EtherNetIPModbusTCPCustom data source, the full table from GetEtherNetIPModbusTCPCustom.
 * That builder writes a root ParameterTable, an FDT mapping block and a two-column header,
 * followed by a fixed sequence of sections built from WriteGroupTable, WriteParameter and
 * WriteGroupTableEnd calls. WriteGroupTable opens a NestedTable that only WriteGroupTableEnd
 * closes, so each section must pair its opens and closes for later sections to nest correctly. I/O
 * assignment rows are resolved through a lazily built map keyed by each IO scan parameter's
 * mbAddress attribute.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ArchitectureLayer.Services;
using System.Xml;
using ArchitectureLayer;
using ParametersManager.Valorizations;
using System.IO;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Parameters;
using RENLAVO.SysDev.Architecture;
using System.Drawing;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ZenbeLio.OB.Profinet.CAL.V2.ServicesV1.Print;

namespace ZenbeLio.OB.dPAC.ServicesV1
{
    /// <summary>
    /// Service to retrieve custom data table to print.
    /// This service retrieve custom data table for a specific data source which can be
    /// online or offlinem ('dataSourceId' argument).
    /// </summary>
    /// <example>
    /// This sample shows how to get table to print for EtherNet/IP Modbus TCP Custom.
    /// <code>
    /// // get services provider
    /// IServicesProvider provider = (IServicesProvider)kernel.Object;
    /// // get element provider
    /// IElementsProvider elementsProvider = kernel.ElementsProvider;
    /// // define service name & get service
    /// String serviceName = "dPAC/Services/CustomDataToPrint";
    /// IService service = (IService)provider.GetService(serviceName);
    /// // execute service
    /// Object[] parameters = service.Execute(true, "EtherNet/IP Modbus TCP Custom",
    /// "EtherNetIPModbusTCPCustom", "#Fieldbus#DeviceDataDictionaryRepresentation.CD.ParameterModel");
    /// String errorDescription = parameters[0].ToString();
    /// </code>
    /// </example>
    /// <seealso cref="dPAC.ServicesV1.SetValue">dPAC/ServicesV1/SetValue</seealso>
    internal class CustomDataToPrint : SynchronousService
    {
        #region Constant Fields

        /// <summary>
        /// System device module element ID
        /// </summary>
        private const string SystemModuleElementId = "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel";

        /// <summary>
        /// Device module element ID
        /// </summary>
        private const string DeviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        /// <summary>
        /// Device Parameter Model name
        /// </summary>
        private const string DeviceParametersModel = "DeviceParameters";

        // DecodingToTable specific XML element node names
        private const string _XMLELEMENT_PARAMTABLE = "ParameterTable";
        /// <summary>
        /// Element names of the printed table. ParameterTable is the root, NestedTable is a
        /// labelled section, Parameter is one row, and Attribute is one cell of that row.
        /// </summary>
        private const string _XMLELEMENT_FDTDOCVAR = "FdtDocumentVariables";
        private const string _XMLELEMENT_FDTMAPPING = "FdtMapping";
        private const string _XMLELEMENT_TABLEHEADER = "TableHeader";
        private const string _XMLELEMENT_COLUMNHEADER = "ColumnHeader";
        private const string _XMLELEMENT_NESTEDTABLE = "NestedTable";
        private const string _XMLELEMENT_PARAMETER = "Parameter";
        private const string _XMLELEMENT_ATTRIBUTE = "Attribute";

        // DecodingToTable specific XML element node attribute names
        private const string _XMLELEMENTATTRIB_ID = "id";
        /// <summary>
        /// colId ties an Attribute cell to the ColumnHeader with the same id ("LongLabel" or
        /// "CurrentValue"). prefix, colspan and bgcolor are written only on NestedTable elements,
        /// by WriteGroupTable.
        /// </summary>
        private const string _XMLELEMENTATTRIB_LABEL = "label";
        private const string _XMLELEMENTATTRIB_FDTID = "fdtId";
        private const string _XMLELEMENTATTRIB_COLID = "colId";
        private const string _XMLELEMENTATTRIB_VALUE = "value";
        private const string _XMLELEMENTATTRIB_ALIGN = "align";
        private const string _XMLELEMENTATTRIB_PREFIX = "prefix";
        private const string _XMLELEMENTATTRIB_COLSPAN = "colspan";
        private const string _XMLELEMENTATTRIB_BGCOLOR = "bgcolor";

        // FDT document variable attribute names
        private const string _XMLELEMENTATTRIB_FDTDESC = "descriptor";
        /// <summary>
        /// fdtId values written on FdtMapping elements; they match the two keys of the mapping
        /// dictionary built in GetEtherNetIPModbusTCPCustom.
        /// </summary>
        private const string _XMLELEMENTATTRIB_FDTDISP = "display";

        /// <summary>
        /// Keys for GetFdtDocumentVariableMapping. Its switch returns a column id for every member
        /// except FdtDocVar_Unit, which yields null and would therefore be skipped by the caller.
        /// </summary>
        private enum eFdtDocVariable
        {
            FdtDocVar_Name,
            FdtDocVar_Descriptor,
            FdtDocVar_Display,
            FdtDocVar_Unit,
            FdtDocVar_LowerRange,
            FdtDocVar_UpperRange,
            FdtDocVar_StatusFlag
        }

        #endregion


        #region Static Fields
        /// <summary>
        /// Passed to the SynchronousService base constructor as this service's id.
        /// </summary>
        private const string serviceId = "CustomDataToPrint";
        /// <summary>
        /// Set from the first argument on each decoded DoExecute call.
        /// </summary>
        private bool online;
        /// <summary>
        /// Set from the second argument; written as both the id and the label of the root
        /// ParameterTable.
        /// </summary>
        private string title = null;
        /// <summary>
        /// Set from the fourth argument on each decoded call.
        /// </summary>
        private string representationId = null;
        /// <summary>
        /// Set from the third argument; its value decides whether a full table or the empty one is
        /// returned.
        /// </summary>
        private string dataSourceId = null;
        /// <summary>
        /// Looked up again at the start of every DoExecute call. The configuration properties below
        /// read through it on each access, so they need DoExecute to have run first.
        /// </summary>
        private ParametersManagerBrick devicePm = null;
        /// <summary>
        /// The "DeviceParameters" model of devicePm. When it is null, GetEtherNetIPModbusTCPCustom
        /// writes no sections, and ReadUintValue returns 0.
        /// </summary>
        private IModel deviceModel = null;
        /// <summary>
        /// The "RAM" configuration of deviceModel. It supplies the drive parameters TWOE, CLL,
        /// TTOB, CIO2, EWEE, the P1xx I/O slots and the PAN name words. It is set to null when a
        /// manager is found but the model or its RAM configuration is missing.
        /// </summary>
        private IConfiguration ramConfiguration = null;
        #endregion
        #region Fields
        private IAttribute _optionBoard1NameAttr = null;
        private IAttribute _optionBoard2NameAttr = null;
        private IDeviceBrick serviceOwner;
        /// <summary>
        /// Maps an mbAddress string to the description of an IO scan parameter. GetIoPrameterList
        /// builds it the first time it is needed, and it is then kept for later executions of this
        /// instance, because both profile writers rebuild it only while it is null.
        /// </summary>
        Dictionary<string, DeviceParam> ioParameterList;
        #endregion
        #region Constructor
        /// <summary>
        /// Keeps the owner, because DoExecute reaches the kernel's elements provider and domain id
        /// through it.
        /// </summary>
        public CustomDataToPrint(IDeviceBrick serviceOwner)
            : base(serviceId, serviceOwner)
        {
            this.serviceOwner = serviceOwner;
        }
        #endregion

        /// <summary>
        /// Gets Generic Information Config object
        /// </summary>
        private IConfiguration GenericInfomationConfiguration
        {
            // This getter, like the other option-configuration properties below, looks up the
            // DeviceParameters model and then the named configuration on every access. A section
            // that reads many values therefore repeats the lookup each time, and nothing is
            // cached.
            get
            {
                String config = "GenericInformationOption";
                return devicePm.GetModel(DeviceParametersModel).GetConfiguration(config);
            }
        }


        /// <summary>
        /// Gets IO Scaning Config object;
        /// </summary>
        private IConfiguration IoScanningConfiguration
        {
            // Read by the protocol and profile writers for the drive protocol, connection type,
            // RPIs, priorities and the sub-attributes of IoScanParameter.
            get
            {
                String config = "IOScanningConfigurationOption";
               return devicePm.GetModel(DeviceParametersModel).GetConfiguration(config);
            }
        }

        /// <summary>
        /// Gets Dns Configuration Object
        /// </summary>
        private IConfiguration DnsConfiguration
        {
            // Read only by WriteDNSInformation, for the DNS flag and the eight octet parameters.
            get
            {
                String config = "OptionDNS";
                return devicePm.GetModel(DeviceParametersModel).GetConfiguration(config);
            }
        }

        /// <summary>
        /// Gets FDR configuration
        /// </summary>
        private IConfiguration FdrConfiguration
        {
            // Read only by WriteFDRInformation; every value is printed as its displayed value.
            get
            {
                String config = "FDROption";
                return devicePm.GetModel(DeviceParametersModel).GetConfiguration(config);
            }
        }

        /// <summary>
        /// Gets SNMP Config
        /// </summary>
        private IConfiguration SnmpConfiguration
        {
            // Read only inside the try block of WriteSNMPInformation, so a failing lookup there is
            // caught.
            get
            {
                String config = "SNMPOption";
                return devicePm.GetModel(DeviceParametersModel).GetConfiguration(config);
            }
        }
        /// <summary>
        /// Gets RSTP Config
        /// </summary>
        private IConfiguration RstpConfiguration
        {
            // Read only by WriteRstpInformation, for the bridge and per-port values.
            get
            {
                String config = "RSTPOption";
                return devicePm.GetModel(DeviceParametersModel).GetConfiguration(config);
            }
        }

        /// <summary>
        /// Gets SNTP Config
        /// </summary>
        private IConfiguration SntpConfiguration
        {
            // Read only by WriteSNTPInformation; its values are printed as the raw Value strings.
            get
            {
                String config = "SNTPOption";
                return devicePm.GetModel(DeviceParametersModel).GetConfiguration(config);
            }
        }

        /// <summary>
        /// Represents the do execute operation.
        /// </summary>
        /// <param name="arguments">The execute method arguments.</param>
        /// <returns>Return error description (null if error description is not found)</returns>
        protected override object[] DoExecute(params object[] arguments)
        {

            //get parameter managers
            this.devicePm = this.serviceOwner.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(serviceOwner.Kernel.DomainId + DeviceModuleElementId);
            // The element id is the kernel's domain id followed by the fixed device-module suffix.
            // When no manager is found, deviceModel and ramConfiguration keep whatever they held
            // from an earlier call.
            if (devicePm != null)
            {
                deviceModel = devicePm.GetModel(DeviceParametersModel);
                ramConfiguration = deviceModel?.GetConfiguration("RAM");
            }

            // default return value
            string tableToPrint = this.GetXmlEmptyDataTable();
            // Only a call with exactly five arguments is decoded; a null array or any other count
            // returns the "Empty" table built just above. The casts throw if the first argument is
            // not a bool or the next three are not strings.
            if (arguments != null && arguments.Length == 5)
            {
                // retrieve arguments
                this.online = (bool)arguments[0];
                this.title = (string)arguments[1];
                this.dataSourceId = (string)arguments[2];
                this.representationId = (string)arguments[3];

                // eip custom file
                if (this.dataSourceId == "EtherNetIPModbusTCPCustom")
                {
                    // Only this exact, case-sensitive data source id produces the full table. For
                    // example, "EtherNetIPModbusTCPCustom" gives the full table, while
                    // "ethernetipmodbustcpcustom" leaves the "Empty" table as the result.
                    tableToPrint = this.GetEtherNetIPModbusTCPCustom();
                }
            }

            // return value
            return new object[] { tableToPrint };
        }

        /// <summary>
        /// Writes the whole table into a StringBuilder through an XmlTextWriter and returns it as a
        /// string. The root element stays open across all sections and is closed at the end, so
        /// each section method must close everything it opens before the next one starts. When
        /// deviceModel is null, the result holds only the root, the FDT mappings and the column
        /// header.
        /// </summary>
        private string GetEtherNetIPModbusTCPCustom()
        {
            // define string writer
            StringBuilder stringBuilder = new StringBuilder();
            using (StringWriter stringWriter = new StringWriter(stringBuilder))
            {
                // define xml writer
                using (XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter))
                {
                    // Only Descriptor and Display are mapped, so at most two FdtMapping elements
                    // appear. fdtId carries the FDT name from this dictionary, and id carries the
                    // column id from GetFdtDocumentVariableMapping, e.g. descriptor → LongLabel
                    // and display → CurrentValue.
                    Dictionary<eFdtDocVariable, string> fdtAttributeMapping =
                    new Dictionary<eFdtDocVariable, string>() {
                        {eFdtDocVariable.FdtDocVar_Descriptor, _XMLELEMENTATTRIB_FDTDESC},
                        {eFdtDocVariable.FdtDocVar_Display, _XMLELEMENTATTRIB_FDTDISP}                        
                    };

                    // 
                    // ParameterTable node
                    //
                    xmlWriter.WriteStartElement(_XMLELEMENT_PARAMTABLE);
                    // The caller-supplied title serves as both the id and the label of the root
                    // table.
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, title);
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, title);

                    // 
                    // FdtDocumentVariables node
                    //
                    xmlWriter.WriteStartElement(_XMLELEMENT_FDTDOCVAR);
                    //write fdt mapping data here
                    foreach (eFdtDocVariable attr in fdtAttributeMapping.Keys)
                    {
                        // An entry is written only when the mapping returns a non-empty column id.
                        // Both members in this dictionary return one, so with this dictionary both
                        // mappings are written.
                        String mappingValue = this.GetFdtDocumentVariableMapping(attr);
                        if (!String.IsNullOrEmpty(mappingValue))
                        {
                            xmlWriter.WriteStartElement(_XMLELEMENT_FDTMAPPING);
                            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_FDTID, fdtAttributeMapping[attr]);
                            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, mappingValue);
                            xmlWriter.WriteEndElement();
                        }
                    }

                    // Closes FdtDocumentVariables before the header starts, so the FdtMapping
                    // elements stay inside it.
                    xmlWriter.WriteEndElement();

                    // 
                    // TableHeader node
                    //
                    xmlWriter.WriteStartElement(_XMLELEMENT_TABLEHEADER);

                    // add column node
                    xmlWriter.WriteStartElement(_XMLELEMENT_COLUMNHEADER);
                    // The two ColumnHeader ids must equal the colId values that WriteParameter
                    // puts on each row's cells ("LongLabel" and "CurrentValue"), because that
                    // match binds each cell to its column.
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, "LongLabel");
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, Properties.Resources.LongLabel);
                    xmlWriter.WriteEndElement();

                    // add column node
                    xmlWriter.WriteStartElement(_XMLELEMENT_COLUMNHEADER);
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, "CurrentValue");
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, Properties.Resources.CurrentValue);
                    xmlWriter.WriteEndElement();

                    // terminate table node
                    xmlWriter.WriteEndElement();

                    // Without a device model no section is written, and the table has a header but
                    // no rows.
                    if (deviceModel != null)
                    {
                        // optionGroup supplies the host addressing values IM10, IC1x, IM1x, IG1x,
                        // RDS1, RDS2 and StormProtection. Each GetParameter result is dereferenced
                        // directly, so a missing group or parameter ends the build with an
                        // exception.
                        IGroup optionGroup = deviceModel.GetGroup("EthernetParameterOptionGroup");

                        // Write Host ethernet based information
                        //

                        // write INIT group
                        this.WriteGroupTable(xmlWriter, Properties.Resources.GenericEthernetSettings, 0);
                        // Opens two nested sections, at level 0 and level 1. Both stay open across
                        // the rows below and are closed together by the two WriteGroupTableEnd
                        // calls after the swap-word-order row.
                        this.WriteGroupTable(xmlWriter, Properties.Resources.IPAddress, 1);

                        // The device name is assembled from eight 16-bit RAM words by
                        // ReadDeviceName and printed inside the IP address section.
                        string deviceName = ReadDeviceName();
                        this.WriteParameter(xmlWriter, "devicename", Properties.Resources.Devicename, deviceName);

                        // read IP assignment mode
                        String ipAssignmentMode = ((IAttribute)optionGroup.GetParameter("IM10").GetAttribute("Value")).AsDisplayedValue();
                        // The assignment mode is printed as its displayed value, while the address
                        // octets below use AsString, the raw value.
                        this.WriteParameter(xmlWriter, "IPassignmentmode", Properties.Resources.IPassignmentmode, ipAssignmentMode);

                        // read IP address
                        String ipOctet1 = ((IAttribute)optionGroup.GetParameter("IC11").GetAttribute("Value")).AsString();
                        String ipOctet2 = ((IAttribute)optionGroup.GetParameter("IC12").GetAttribute("Value")).AsString();
                        String ipOctet3 = ((IAttribute)optionGroup.GetParameter("IC13").GetAttribute("Value")).AsString();
                        String ipOctet4 = ((IAttribute)optionGroup.GetParameter("IC14").GetAttribute("Value")).AsString();
                        this.WriteParameter(xmlWriter, "ipaddress", Properties.Resources.IPAddress, String.Format("{0}.{1}.{2}.{3}", ipOctet1, ipOctet2, ipOctet3, ipOctet4));

                        // read subnet mask
                        ipOctet1 = ((IAttribute)optionGroup.GetParameter("IM11").GetAttribute("Value")).AsString();
                        ipOctet2 = ((IAttribute)optionGroup.GetParameter("IM12").GetAttribute("Value")).AsString();
                        ipOctet3 = ((IAttribute)optionGroup.GetParameter("IM13").GetAttribute("Value")).AsString();
                        ipOctet4 = ((IAttribute)optionGroup.GetParameter("IM14").GetAttribute("Value")).AsString();
                        this.WriteParameter(xmlWriter, "subnetmask", Properties.Resources.Subnetmask, String.Format("{0}.{1}.{2}.{3}", ipOctet1, ipOctet2, ipOctet3, ipOctet4));

                        // read gateway address
                        ipOctet1 = ((IAttribute)optionGroup.GetParameter("IG11").GetAttribute("Value")).AsString();
                        ipOctet2 = ((IAttribute)optionGroup.GetParameter("IG12").GetAttribute("Value")).AsString();
                        ipOctet3 = ((IAttribute)optionGroup.GetParameter("IG13").GetAttribute("Value")).AsString();
                        ipOctet4 = ((IAttribute)optionGroup.GetParameter("IG14").GetAttribute("Value")).AsString();
                        this.WriteParameter(xmlWriter, "gatewayaddress", Properties.Resources.Gatewayaddress, String.Format("{0}.{1}.{2}.{3}", ipOctet1, ipOctet2, ipOctet3, ipOctet4));

                        // read ethernet1 rate settings
                        String rdSetting1 = ((IAttribute)optionGroup.GetParameter("RDS1").GetAttribute("Value")).AsDisplayedValue();
                        // Both rate-setting rows use the row id "ratesettings"; only their labels
                        // tell port 1 and port 2 apart.
                        this.WriteParameter(xmlWriter, "ratesettings", Properties.Resources.Ratesetting1, rdSetting1);

                        // read ethernet2 rate settings
                        String rdSetting2 = ((IAttribute)optionGroup.GetParameter("RDS2").GetAttribute("Value")).AsDisplayedValue();
                        this.WriteParameter(xmlWriter, "ratesettings", Properties.Resources.Ratesetting2, rdSetting2);

                        // read ethernet Storm Protection
                        String StormProtection = ((IAttribute)optionGroup.GetParameter("StormProtection").GetAttribute("Value")).AsDisplayedValue();
                        this.WriteParameter(xmlWriter, "StormProtection", Properties.Resources.Print_Storm_Protection, StormProtection);

                        // read swap word order
                        String swapwordorder = ((IAttribute)ramConfiguration.GetParameter("TWOE").GetAttribute("Value")).AsDisplayedValue();
                        // TWOE comes from the RAM configuration rather than optionGroup;
                        // ramConfiguration is dereferenced directly here.
                        this.WriteParameter(xmlWriter, "Swapwordorder", Properties.Resources.Swapwordorder, swapwordorder);


                        // close the INIT and option card groups
                        this.WriteGroupTableEnd(xmlWriter);
                        // Closes the level-1 IP section and then the level-0 generic section.
                        // Dropping either call would leave every later section nested inside them.
                        this.WriteGroupTableEnd(xmlWriter);

                        // The remaining sections are written in this fixed order, and each opens
                        // and closes its own level-0 section. Reordering these calls reorders the
                        // printout.
                        WriteProtocolAndProfileInformation(xmlWriter);
                        WriteFDRInformation(xmlWriter);
                        WriteRstpInformation(xmlWriter);
                        WriteDNSInformation(xmlWriter);
                        WriteSNTPInformation(xmlWriter);
                        WriteSNMPInformation(xmlWriter);
                        WriteSecurityInformation(xmlWriter);
                    }

                    // terminate ParameterTable node
                    xmlWriter.WriteEndElement();
                }
            }

            // Both writers have been disposed by this point, which flushes the XmlTextWriter
            // output into stringBuilder before it is read.
            return stringBuilder.ToString();
        }

        #region ProtocolAndProfile
        /// <summary>
        /// Writes one level-0 section that names the Ethernet protocol and then the profile
        /// subsection for that protocol. Both branch methods return with their own sections closed,
        /// so the single WriteGroupTableEnd at the end closes only this method's section.
        /// </summary>
        private void WriteProtocolAndProfileInformation(XmlTextWriter xmlWriter)
        {
            this.WriteGroupTable(xmlWriter, Properties.Resources.Print_Protocols_and_Drive_Profiles, 0);
            {
                // The drive protocol is compared as a raw string, not as a displayed value, so the
                // comparison below sees the stored identifier.
                string driveProtocol = ((IAttribute)IoScanningConfiguration.GetParameter("DriveProtocol").GetAttribute("Value")).AsString();
                bool modbusEtherent = true;
                String driveProtocolText = Properties.Resources.Print_Profile_Modbus_TCP;

                // Only the exact string "EthernetIP" selects EtherNet/IP. Any other value,
                // including null or a different casing, prints Modbus TCP and takes the Modbus
                // branch.
                if ("EthernetIP".Equals(driveProtocol))
                {
                    modbusEtherent = false;
                    driveProtocolText = Properties.Resources.Print_Profile_EtherNet_IP;
                }
                // The printed protocol text follows the same flag that picks the branch, so the
                // label always agrees with the profile section written next.
                this.WriteParameter(xmlWriter, "DriveProtocol", Properties.Resources.Print_Ethernet_Protocol, driveProtocolText);

                // get number of I/O combo
                if (modbusEtherent)
                {
                    WriteIoProfileModbus(xmlWriter);
                }
                else
                {
                    // EtherNet IP protocol
                    this.WriteIoProfileEtherNetIp(xmlWriter);
                }
            }
            this.WriteGroupTableEnd(xmlWriter);

        }


        /// <summary>
        /// The EtherNet/IP branch writes a level-1 profile section holding the connection settings,
        /// an input subsection, an output subsection, and the drive I/O assignment with its inputs
        /// and outputs. It opens six NestedTable elements and closes six, so it leaves the writer
        /// at the depth where it found it.
        /// </summary>
        private void WriteIoProfileEtherNetIp(XmlTextWriter xmlWriter)
        {
            // write EtherNet/IP table            
            this.WriteGroupTable(xmlWriter, Properties.Resources.Print_Profile_EtherNet_IP, 1);
            #region InputOutputScanning
            // CIO2 and CLL are RAM parameters, while the connection type, RPIs and priorities come
            // from the IO scanning configuration.
            String ioProfile = ((IAttribute)ramConfiguration.GetParameter("CIO2").GetAttribute("Value")).AsDisplayedValue();
            this.WriteParameter(xmlWriter, "IOProfile", Properties.Resources.Print_IO_Connected_Profile, ioProfile);

            String fallbackMode = ((IAttribute)ramConfiguration.GetParameter("CLL").GetAttribute("Value")).AsDisplayedValue();
            this.WriteParameter(xmlWriter, "CLL", Properties.Resources.Print_Fallback_Mode, fallbackMode);

            String connectionType = ((IAttribute)IoScanningConfiguration.GetParameter("ConnectionType").GetAttribute("Value")).AsDisplayedValue();
            this.WriteParameter(xmlWriter, "ConnectionType", Properties.Resources.Print_Connection_Type, connectionType);

            // The input subsection opens inside the profile section and is closed before the
            // output subsection opens, so the two are siblings.
            this.WriteGroupTable(xmlWriter, Properties.Resources.Print_Input_T_O, 1);
            String inputRpi = ((IAttribute)IoScanningConfiguration.GetParameter("Input_RPI").GetAttribute("Value")).AsDisplayedValue();
            this.WriteParameter(xmlWriter, "Input_RPI", Properties.Resources.Print_RPI, inputRpi);

            // Size, type, mode and trigger are attributes of the single IoScanParameter parameter,
            // not separate parameters, so they are read by attribute name; the RPI and the
            // priority are separate parameters.
            String ioScanInputSize = ((IAttribute)IoScanningConfiguration.GetParameter("IoScanParameter").GetAttribute("InputSize")).AsDisplayedValue();
            this.WriteParameter(xmlWriter, "InputSize", Properties.Resources.Print_Input_Size, ioScanInputSize);

            String ioScanInputPriority = ((IAttribute)IoScanningConfiguration.GetParameter("InputPriority").GetAttribute("Value")).AsDisplayedValue();
            this.WriteParameter(xmlWriter, "InputPriority", Properties.Resources.Print_Input_Priority, ioScanInputPriority);

            string ioScanInputType = ((IAttribute)IoScanningConfiguration.GetParameter("IoScanParameter").GetAttribute("InputType")).AsDisplayedValue();
            this.WriteParameter(xmlWriter, "InputType", Properties.Resources.Print_Input_Type, ioScanInputType);

            string ioScanInputMode = ((IAttribute)IoScanningConfiguration.GetParameter("IoScanParameter").GetAttribute("InputMode")).AsDisplayedValue();
            this.WriteParameter(xmlWriter, "InputMode", Properties.Resources.Print_Input_Mode, ioScanInputMode);


            string ioScanInputTrigger = ((IAttribute)IoScanningConfiguration.GetParameter("IoScanParameter").GetAttribute("InputTrigger")).AsDisplayedValue();
            this.WriteParameter(xmlWriter, "InputTrigger", Properties.Resources.Print_Input_Trigger, ioScanInputTrigger);
            
            this.WriteGroupTableEnd(xmlWriter);

            this.WriteGroupTable(xmlWriter, Properties.Resources.Print_Output_O_T, 1);
            String outputRpi = ((IAttribute)IoScanningConfiguration.GetParameter("Output_RPI").GetAttribute("Value")).AsDisplayedValue();
            this.WriteParameter(xmlWriter, "Output_RPI", Properties.Resources.Print_RPI, outputRpi);

            String ioScanOutputSize = ((IAttribute)IoScanningConfiguration.GetParameter("IoScanParameter").GetAttribute("OutputSize")).AsDisplayedValue();
            this.WriteParameter(xmlWriter, "OutputSize", Properties.Resources.Print_Output_Size, ioScanOutputSize);

            String ioScanOutputPriority = ((IAttribute)IoScanningConfiguration.GetParameter("OutputPriority").GetAttribute("Value")).AsDisplayedValue();
            this.WriteParameter(xmlWriter, "OutputPriority", Properties.Resources.Print_Output_Priority, ioScanOutputPriority);

            string ioScanOutputType = ((IAttribute)IoScanningConfiguration.GetParameter("IoScanParameter").GetAttribute("OutputType")).AsDisplayedValue();
            this.WriteParameter(xmlWriter, "InputType", Properties.Resources.Print_Output_Type, ioScanOutputType);

            string ioScanOutputMode = ((IAttribute)IoScanningConfiguration.GetParameter("IoScanParameter").GetAttribute("OutputMode")).AsDisplayedValue();
            this.WriteParameter(xmlWriter, "InputMode", Properties.Resources.Print_Output_Mode, ioScanOutputMode);


            string ioScanOutputTrigger = ((IAttribute)IoScanningConfiguration.GetParameter("IoScanParameter").GetAttribute("OutputTrigger")).AsDisplayedValue();
            this.WriteParameter(xmlWriter, "OutputTrigger", Properties.Resources.Print_Output_Trigger, ioScanOutputTrigger);
            this.WriteGroupTableEnd(xmlWriter);
            #endregion
            #region I/O Assignemnt
            this.WriteGroupTable(xmlWriter, Properties.Resources.Print_Drive_I_O_Profile, 1);
            // The map is built once per instance and then reused, by this branch and by the Modbus
            // branch alike.
            if (ioParameterList == null) { ioParameterList = this.GetIoPrameterList(); }
            //Inputs (Drive to Controller)
            this.WriteGroupTable(xmlWriter, Properties.Resources.Print_Inputs_Drive_to_Controller, 1);
            //write from 51 to 82
            int channelCounter = 1;
            // The input slots are the 32 RAM parameters P151 through P182; for example,
            // paramCounter 51 gives "P1" + "51" = "P151".
            for (int paramCounter = 51; paramCounter <= 82; paramCounter++)
            {
                string parameterValue = string.Empty;
                // ToString("00") pads to two digits, so the id is always "P1" followed by exactly
                // two digits.
                string parameterId = ("P1" + paramCounter.ToString("00"));
                // The slot's Value string is used as an mbAddress key into ioParameterList; it
                // picks the parameter assigned to this channel.
                string Value = ((IAttribute)ramConfiguration.GetParameter(parameterId).GetAttribute("Value")).AsString();
                // A slot whose value matches no mbAddress, for example an unassigned slot, leaves
                // parameterValue empty.
                if (ioParameterList.ContainsKey(Value))
                {
                    // Formats the row as "Code : Description : LogicalAddress", so a matched entry
                    // always gives a non-empty string because the separators are always present.
                    parameterValue = string.Format("{0} : {1} : {2}", ioParameterList[Value].Code, ioParameterList[Value].Description, ioParameterList[Value].LogicalAddress);
                }
                if (!string.IsNullOrEmpty(parameterValue))
                {
                    // The row id is the bare counter (e.g. "51"), and the label is the
                    // Print_Channel resource formatted with the channel number.
                    this.WriteParameter(xmlWriter, paramCounter.ToString(), string.Format(Properties.Resources.Print_Channel, channelCounter), parameterValue);
                }
                // Incremented on every pass, including slots that print nothing, so a channel
                // number always matches the slot position. P151 is channel 1 and P182 is channel
                // 32, even when channels 2 to 31 are skipped.
                channelCounter++;
            }
            // Closes the inputs subsection so that the outputs subsection becomes its sibling
            // inside the drive I/O section.
            this.WriteGroupTableEnd(xmlWriter);
            //
            //
            //Outputs (Controller to Drive)
            this.WriteGroupTable(xmlWriter, Properties.Resources.Print_Outputs_Controller_to_Drive, 1);
                //Write from 1 to 32
            channelCounter = 1;
            // The output slots are P101 through P132; paramCounter 1 is padded to "01", giving
            // "P101", while the row id stays "1" without padding.
            for (int paramCounter = 1; paramCounter <= 32; paramCounter++)
            {
                string parameterValue = string.Empty;
                string parameterId = ("P1" + paramCounter.ToString("00"));
                String Value = ((IAttribute)ramConfiguration.GetParameter(parameterId).GetAttribute("Value")).AsString();
                if (ioParameterList.ContainsKey(Value))
                {
                    parameterValue = string.Format("{0} : {1} : {2}", ioParameterList[Value].Code, ioParameterList[Value].Description, ioParameterList[Value].LogicalAddress);
                }
                if (!string.IsNullOrEmpty(parameterValue))
                {
                    this.WriteParameter(xmlWriter, paramCounter.ToString(), string.Format(Properties.Resources.Print_Channel, channelCounter), parameterValue);
                }
                // Counts every slot, as in the input loop, so P132 is always reported as channel
                // 32.
                channelCounter++;
            }
            this.WriteGroupTableEnd(xmlWriter);
            // Closes the drive I/O assignment section; the next call closes the EtherNet/IP
            // profile section opened at the top of this method.
            this.WriteGroupTableEnd(xmlWriter);
            this.WriteGroupTableEnd(xmlWriter);
            #endregion

        }



        /// <summary>
        /// The Modbus TCP branch writes a level-1 profile section with the advanced I/O profile,
        /// the holdup time and the fallback mode. It then writes the same drive I/O assignment
        /// subsection as the EtherNet/IP branch, reading the same P151–P182 and P101–P132 slots. It
        /// opens four sections and closes four.
        /// </summary>
        private void WriteIoProfileModbus(XmlTextWriter xmlWriter)
        {
            // write Modbus TCP table
            this.WriteGroupTable(xmlWriter, Properties.Resources.Print_Profile_Modbus_TCP, 1);
            #region I/O Scanning

            // Unlike the EtherNet/IP branch, the I/O profile here comes from the IO scanning
            // configuration rather than RAM parameter CIO2.
            String ioProfile = ((IAttribute)IoScanningConfiguration.GetParameter("ModbusTCPIOAdvanceProfile").GetAttribute("Value")).AsDisplayedValue();
            this.WriteParameter(xmlWriter, "IOProfile", Properties.Resources.Print_IO_Profile, ioProfile);

            // TTOB and CLL are RAM parameters; CLL is printed under the same label in both
            // branches.
            String holdupTime = ((IAttribute)ramConfiguration.GetParameter("TTOB").GetAttribute("Value")).AsDisplayedValue();
            this.WriteParameter(xmlWriter, "TTOB", Properties.Resources.Print_Holdup_Time, holdupTime);

            String fallbackMode = ((IAttribute)ramConfiguration.GetParameter("CLL").GetAttribute("Value")).AsDisplayedValue();
            this.WriteParameter(xmlWriter, "CLL", Properties.Resources.Print_Fallback_Mode, fallbackMode);
            #endregion
            #region I/O assignment
            // Print I/O assignment
            this.WriteGroupTable(xmlWriter, Properties.Resources.Print_Drive_I_O_Profile, 1);
            
                // The cached map is shared with the EtherNet/IP branch; whichever branch runs
                // first for this instance builds it.
                if (ioParameterList == null)
                {
                    ioParameterList = this.GetIoPrameterList();
                }
                #region Inputs (Drive to Controller)
                // Channel numbering restarts at 1 for the inputs and again for the outputs, so
                // both lists count 1 to 32.
                int channelCounter = 1;
                // Inputs (Drive to Controller)
                this.WriteGroupTable(xmlWriter, Properties.Resources.Print_Inputs_Drive_to_Controller, 1);
                    //write from 51 to 82
                    for (int paramCounter = 51; paramCounter <= 82; paramCounter++)
                    {
                        string parameterValue = string.Empty;
                        // Same slot-id scheme as the EtherNet/IP branch: "P151" to "P182" for the
                        // inputs.
                        string parameterId = ("P1" + paramCounter.ToString("00"));
                        string Value = ((IAttribute)ramConfiguration.GetParameter(parameterId).GetAttribute("Value")).AsString();
                        if (ioParameterList.ContainsKey(Value))
                        {
                            parameterValue = string.Format("{0} : {1} : {2}", ioParameterList[Value].Code, ioParameterList[Value].Description, ioParameterList[Value].LogicalAddress);
                        }
                        if (!string.IsNullOrEmpty(parameterValue))
                        {
                            this.WriteParameter(xmlWriter, paramCounter.ToString(), string.Format(Properties.Resources.Print_Channel, channelCounter), parameterValue);
                        }

                        // Incremented even for skipped slots, so channel numbers stay tied to slot
                        // positions.
                        channelCounter++;
                    }
                this.WriteGroupTableEnd(xmlWriter);
                #endregion
                #region Outputs (Controller to Drive)
                // Outputs (Controller to Drive)
                this.WriteGroupTable(xmlWriter, Properties.Resources.Print_Outputs_Controller_to_Drive, 1);

                    //Write from 1 to 32
                    channelCounter = 1;
                    for (int paramCounter = 1; paramCounter <= 32; paramCounter++)
                    {
                        string parameterValue = string.Empty;
                        // "P101" to "P132" for the outputs; the row id is the unpadded counter.
                        string parameterId = ("P1" + paramCounter.ToString("00"));
                        String Value = ((IAttribute)ramConfiguration.GetParameter(parameterId).GetAttribute("Value")).AsString();
                        if (ioParameterList.ContainsKey(Value))
                        {
                            parameterValue = string.Format("{0} : {1} : {2}", ioParameterList[Value].Code, ioParameterList[Value].Description, ioParameterList[Value].LogicalAddress);
                        }
                        if (!string.IsNullOrEmpty(parameterValue))
                        {
                            this.WriteParameter(xmlWriter, paramCounter.ToString(), string.Format(Properties.Resources.Print_Channel, channelCounter), parameterValue);
                        }
                        channelCounter++;
                    }

                // terminate I/O table table
                this.WriteGroupTableEnd(xmlWriter);
                #endregion

            // Closes the drive I/O assignment section; the call after it closes the Modbus profile
            // section.
            this.WriteGroupTableEnd(xmlWriter);
            #endregion
            // terminate the I/O and option card groups
            this.WriteGroupTableEnd(xmlWriter);
        }

        /// <summary>
        /// Builds a map of the parameters in IOScanParametersGroup, keyed by their mbAddress
        /// attribute string, stores it in the ioParameterList field and returns it. Parameters
        /// without an mbAddress attribute are left out. It returns null, and leaves the field
        /// unchanged, when there is no manager or the group is missing.
        /// </summary>
        private Dictionary<string, DeviceParam> GetIoPrameterList()
        {
            if (devicePm != null)
            {
                // The model is looked up again here rather than taken from deviceModel.
                IGroup optionGroup = devicePm.GetModel(DeviceParametersModel).GetGroup("IOScanParametersGroup");
                if (optionGroup != null)
                {
                    // A fresh map replaces any earlier one on each call that finds the group.
                    ioParameterList = new Dictionary<string, DeviceParam>();
                    foreach (IParameter i in optionGroup.GetParameters())
                    {
                        DeviceParam temp = new DeviceParam();
                        // Code and Description are filled only when the parameter has an id and a
                        // LongLabel attribute. Otherwise the entry is still added if it has an
                        // mbAddress, with those two fields left unset.
                        if (i.Id != null && i.GetAttribute("LongLabel") != null)
                        {
                            temp.Code = i.Id;
                            temp.Description = ((IAttribute)i.GetAttribute("LongLabel")).AsDisplayedValue();
                        }
                        // The mbAddress attribute decides both whether the entry is kept and what
                        // key it gets; the RAM slot values are matched against this key.
                        IAttribute attrib = i.GetAttribute("mbAddress");
                        if (attrib != null)
                        {
                            temp.LogicalAddress = attrib.AsString();
                            // Dictionary.Add throws ArgumentException when two parameters share
                            // the same mbAddress string, and that exception ends the whole table
                            // build.
                            ioParameterList.Add(temp.LogicalAddress, temp);
                        }
                    }
                    return ioParameterList;
                }
            }
            // Reached when devicePm is null or IOScanParametersGroup is absent.
            return null;
        }
        #endregion

        #region SNMP
        /// <summary>
        /// Write SNMP Config
        /// </summary>
        /// <param name="xmlWriter"></param>
        private void WriteSNMPInformation(XmlTextWriter xmlWriter)
        {
            // Any exception thrown while this section is read or written is caught and dropped, so
            // the caller goes on to the Security section afterwards.
            try
            {
                // Opens the level-0 SNMP section and a level-1 manager-address subsection. Some
                // section labels in this method are fixed strings instead of resources.
                this.WriteGroupTable(xmlWriter, "SNMP Configuration", 0);
                this.WriteGroupTable(xmlWriter, Properties.Resources.Print_Manager_IP_Address, 1);
                // Output Manager-1 IP address
                String managerIP1 = this.SnmpConfiguration.GetParameter("SnmpManager1").GetAttributeValue("Value");
                // The manager addresses are printed as their stored Value strings without
                // trimming; WriteParameter still cuts them at the first NUL.
                this.WriteParameter(xmlWriter, "Manager1", Properties.Resources.Print_Manager_1, managerIP1);

                // Output Manager-2 IP name
                String managerIP2 = this.SnmpConfiguration.GetParameter("SnmpManager2").GetAttributeValue("Value");
                this.WriteParameter(xmlWriter, "Manager2", Properties.Resources.Print_Manager_2, managerIP2);

                this.WriteGroupTableEnd(xmlWriter);

                this.WriteGroupTable(xmlWriter, "Agent", 1);
                // Output system name
                String systemName = this.SnmpConfiguration.GetParameter("SystemName").GetAttributeValue("Value");
                // Trim('\0') strips NUL characters only at both ends, and a null value prints as
                // an empty string; WriteParameter would also cut at an inner NUL.
                this.WriteParameter(xmlWriter, "SystemName", Properties.Resources.Print_System_Name, systemName != null ? systemName.Trim('\0') : "");

                // Output system location
                String systemLocation = this.SnmpConfiguration.GetParameter("SystemLocation").GetAttributeValue("Value");
                this.WriteParameter(xmlWriter, "SystemLocation", "System Location", systemLocation != null ? systemLocation.Trim('\0') : "");

                // Output system contact
                String systemContact = this.SnmpConfiguration.GetParameter("SystemContact").GetAttributeValue("Value");
                this.WriteParameter(xmlWriter, "SystemContact", Properties.Resources.Print_System_Contact, systemContact != null ? systemContact.Trim('\0') : "");

                // Closes the Agent subsection so that the community names subsection opens as its
                // sibling.
                this.WriteGroupTableEnd(xmlWriter);

                this.WriteGroupTable(xmlWriter, "Comunity Names", 1);
                // Output Get community name
                String getComminityName = this.SnmpConfiguration.GetParameter("GetCommunityName").GetAttributeValue("Value");
                this.WriteParameter(xmlWriter, "GetCommunityName", Properties.Resources.Print_Get, getComminityName != null ? getComminityName.Trim('\0') : "");

                // Output Set community name
                String setComminityName = this.SnmpConfiguration.GetParameter("SetCommunityName").GetAttributeValue("Value");
                this.WriteParameter(xmlWriter, "SetCommunityName", Properties.Resources.Print_Set, setComminityName != null ? setComminityName.Trim('\0') : "");

                // Output Trap community name
                String trapComminityName = this.SnmpConfiguration.GetParameter("TrapCommunityName").GetAttributeValue("Value");
                this.WriteParameter(xmlWriter, "TrapCommunityName", Properties.Resources.Print_Trap, trapComminityName != null ? trapComminityName.Trim('\0') : "");

                this.WriteGroupTableEnd(xmlWriter);

                //Write trap 
                this.WriteGroupTable(xmlWriter, "Enabled Traps", 1);
                // Output cold start trap enable
                String coldStartTrapEnable = ((IAttribute)this.SnmpConfiguration.GetParameter("ColdStartTrap").GetAttribute("TrapEnable")).AsString();
                // The trap rows print the raw string of the TrapEnable attribute, not a displayed
                // or translated value.
                this.WriteParameter(xmlWriter, "ColdStartTrap", Properties.Resources.Print_Cold_Start_Trap, coldStartTrapEnable);

                // Output link down trap enable
                String linkDownTrapEnable = ((IAttribute)this.SnmpConfiguration.GetParameter("LinkDownTrap").GetAttribute("TrapEnable")).AsString();
                this.WriteParameter(xmlWriter, "LinkDownTrap", Properties.Resources.Print_Link_Down_Trap, linkDownTrapEnable);

                // Output link up trap enable
                String linkUpTrapEnable = ((IAttribute)this.SnmpConfiguration.GetParameter("LinkUpTrap").GetAttribute("TrapEnable")).AsString();
                this.WriteParameter(xmlWriter, "LinkUpTrap", Properties.Resources.Print_Link_Up_Trap, linkUpTrapEnable);

                // Output authentication failure trap enable
                String authenticationFailureTrapEnable = ((IAttribute)this.SnmpConfiguration.GetParameter("AuthenticationFailureTrap").GetAttribute("TrapEnable")).AsString();
                this.WriteParameter(xmlWriter, "AuthenticationFailureTrap", Properties.Resources.Print_Authentication_Failure_Trap, authenticationFailureTrapEnable);

                // terminate Traps table node
                this.WriteGroupTableEnd(xmlWriter);

                // terminate configuration node                
                this.WriteGroupTableEnd(xmlWriter);
            }
            catch (Exception)
            {
                // do nothing
            }
        }

        #endregion

        #region SNTP

        /// <summary>
        /// The SNTP section is a level-0 section with one level-1 settings subsection, which holds
        /// the enable flag, two server addresses and the polling interval, each printed as its
        /// stored Value string. Unlike the SNMP section, a failure here is not caught.
        /// </summary>
        private void WriteSNTPInformation(XmlTextWriter xmlWriter)
        {
            this.WriteGroupTable(xmlWriter, Properties.Resources.Print_SNTP_Configuration, 0);

            this.WriteGroupTable(xmlWriter, Properties.Resources.Print_SNTP_Settings, 1);

            // The enable flag is printed as stored, without the Enabled/Disabled translation that
            // the Security section applies.
            String sntpEnabled = this.SntpConfiguration.GetParameter("EnableSNTP").GetAttributeValue("Value");
            this.WriteParameter(xmlWriter, "EnableSNTP", Properties.Resources.Print_SNTP, sntpEnabled);

            String primaryServerIP = this.SntpConfiguration.GetParameter("SntpPrimaryServer").GetAttributeValue("Value");
            this.WriteParameter(xmlWriter, "PrimaryServerIP", Properties.Resources.Print_Server_1_IP_Address, primaryServerIP);


            String secondaryServerIp = this.SntpConfiguration.GetParameter("SntpSecondaryServer").GetAttributeValue("Value");
            this.WriteParameter(xmlWriter, "SecondaryServerIP", Properties.Resources.Print_Server_2_IP_Address, secondaryServerIp);

            String pollingInterval = this.SntpConfiguration.GetParameter("PollingInterval").GetAttributeValue("Value");
            this.WriteParameter(xmlWriter, "PollingInterval", Properties.Resources.Print_Polling_Interval, pollingInterval);

            this.WriteGroupTableEnd(xmlWriter);

            // Closes the SNTP section; the call before it closed the settings subsection.
            this.WriteGroupTableEnd(xmlWriter);
        }

        #endregion

        #region Security
        /// <summary>
        /// Write Security Info
        /// </summary>
        /// <param name="xmlWriter"></param>
        private void WriteSecurityInformation(XmlTextWriter xmlWriter)
        {
            // The Security section puts the HTTP enable row directly under the level-0 section,
            // followed by a level-1 IP master subsection that holds its enable flag and three
            // four-octet addresses.
            this.WriteGroupTable(xmlWriter, Properties.Resources.Print_Security, 0);

            string eweEnable = ((IAttribute)ramConfiguration.GetParameter("EWEE").GetAttribute("Value")).AsString();
            // EWEE is compared as a string: only "1" prints Enabled, and "0", an empty string or
            // any other value prints Disabled.
            WriteParameter(xmlWriter, "EWEE", Properties.Resources.Print_Enable_HTTP, eweEnable == "1" ? Properties.Resources.Enabled : Properties.Resources.Disabled);

            this.WriteGroupTable(xmlWriter, Properties.Resources.IPMaster, 1);

            // The IP master values come from the generic information configuration, not from RAM.
            string enableIPMaster = GenericInfomationConfiguration.GetParameter("EnableIPMaster").GetAttributeValue("Value");
            // This test is the exact, case-sensitive string "true", so "True" or "1" print
            // Disabled.
            this.WriteParameter(xmlWriter, "EnableIPMaster", Properties.Resources.EnableIPMaster, enableIPMaster == "true" ? Properties.Resources.Enabled : Properties.Resources.Disabled);

            String ipMasterAddress1_1 = GenericInfomationConfiguration.GetParameter("Master1IPAddress1").GetAttributeValue("Value");
            String ipMasterAddress1_2 = GenericInfomationConfiguration.GetParameter("Master1IPAddress2").GetAttributeValue("Value");
            String ipMasterAddress1_3 = GenericInfomationConfiguration.GetParameter("Master1IPAddress3").GetAttributeValue("Value");
            String ipMasterAddress1_4 = GenericInfomationConfiguration.GetParameter("Master1IPAddress4").GetAttributeValue("Value");
            this.WriteParameter(xmlWriter, "IPMasteraddress1", Properties.Resources.IPMasteraddress1, String.Format("{0}.{1}.{2}.{3}", ipMasterAddress1_1, ipMasterAddress1_2, ipMasterAddress1_3, ipMasterAddress1_4));

            String ipMasterAddress2_1 = GenericInfomationConfiguration.GetParameter("Master2IPAddress1").GetAttributeValue("Value");
            String ipMasterAddress2_2 = GenericInfomationConfiguration.GetParameter("Master2IPAddress2").GetAttributeValue("Value");
            String ipMasterAddress2_3 = GenericInfomationConfiguration.GetParameter("Master2IPAddress3").GetAttributeValue("Value");
            String ipMasterAddress2_4 = GenericInfomationConfiguration.GetParameter("Master2IPAddress4").GetAttributeValue("Value");
            this.WriteParameter(xmlWriter, "IPMasteraddress2", Properties.Resources.IPMasteraddress2, String.Format("{0}.{1}.{2}.{3}", ipMasterAddress2_1, ipMasterAddress2_2, ipMasterAddress2_3, ipMasterAddress2_4));

            String ipMasterAddress3_1 = GenericInfomationConfiguration.GetParameter("Master3IPAddress1").GetAttributeValue("Value");
            String ipMasterAddress3_2 = GenericInfomationConfiguration.GetParameter("Master3IPAddress2").GetAttributeValue("Value");
            String ipMasterAddress3_3 = GenericInfomationConfiguration.GetParameter("Master3IPAddress3").GetAttributeValue("Value");
            String ipMasterAddress3_4 = GenericInfomationConfiguration.GetParameter("Master3IPAddress4").GetAttributeValue("Value");
            this.WriteParameter(xmlWriter, "IPMasteraddress3", Properties.Resources.IPMasteraddress3, String.Format("{0}.{1}.{2}.{3}", ipMasterAddress3_1, ipMasterAddress3_2, ipMasterAddress3_3, ipMasterAddress3_4));

            this.WriteGroupTableEnd(xmlWriter);

            // Closes the Security section; the call before it closed the IP master subsection.
            this.WriteGroupTableEnd(xmlWriter);
        }

        #endregion

        #region FDR
        //Write FDR Configuration
        private void WriteFDRInformation(XmlTextWriter xmlWriter)
        {
            // The FDR section is a single level-0 section with four rows and no subsections, so
            // one closing call balances it.
            this.WriteGroupTable(xmlWriter, Properties.Resources.FDRConfiguration, 0);

            // All FDR values are printed as displayed values.
            String enableFDR = ((IAttribute)this.FdrConfiguration.GetParameter("EnableFDR").GetAttribute("Value")).AsDisplayedValue();
            WriteParameter(xmlWriter, "EnableFDR", Properties.Resources.Print_Fast_drive_replacement, enableFDR);

            String synchDirection = ((IAttribute)this.FdrConfiguration.GetParameter("SynchroDirection").GetAttribute("Value")).AsDisplayedValue();
            WriteParameter(xmlWriter, "SynchroDirection", Properties.Resources.Print_Control_configuration, synchDirection);

            String syncMode = ((IAttribute)this.FdrConfiguration.GetParameter("SynchroMode").GetAttribute("Value")).AsDisplayedValue();
            WriteParameter(xmlWriter, "syncmode", Properties.Resources.Print_Synchronization_mode, syncMode);

            String automaticSyncCycle = ((IAttribute)this.FdrConfiguration.GetParameter("AutomaticSynchroCycle").GetAttribute("Value")).AsDisplayedValue();
            WriteParameter(xmlWriter, "AutomaticSynchroCycle", Properties.Resources.Print_Automatic_synchro_cycle, automaticSyncCycle);

            this.WriteGroupTableEnd(xmlWriter);
        }
        #endregion

        #region RSTP

        //Write RSTP Configuration
        private void WriteRstpInformation(XmlTextWriter xmlWriter)
        {
            // The RSTP section writes the enable row at level 0, then the Bridge and Ports
            // subsections at level 1, each closed before the next opens; the final call closes the
            // RSTP section.
            this.WriteGroupTable(xmlWriter, Properties.Resources.Print_RSTP, 0);

            String enableRstp = ((IAttribute)this.RstpConfiguration.GetParameter("RSTPState").GetAttribute("Value")).AsDisplayedValue();
            WriteParameter(xmlWriter, "RSTPState", Properties.Resources.Print_Enable_RSTP, enableRstp);

            // The "Bridge" label is a fixed string, while the Ports label comes from resources.
            this.WriteGroupTable(xmlWriter, "Bridge", 1);
            String bridgePriority = ((IAttribute)this.RstpConfiguration.GetParameter("BridgePriority").GetAttribute("Value")).AsDisplayedValue();
            WriteParameter(xmlWriter, "BridgePriority", Properties.Resources.Print_Bridge_Priority, bridgePriority);

            String helloTime = ((IAttribute)this.RstpConfiguration.GetParameter("HelloTime").GetAttribute("Value")).AsDisplayedValue();
            WriteParameter(xmlWriter, "HelloTime", Properties.Resources.Print_Hello_Time, helloTime);

            String MaxAgeTime = ((IAttribute)this.RstpConfiguration.GetParameter("MaxAgeTime").GetAttribute("Value")).AsDisplayedValue();
            WriteParameter(xmlWriter, "MaxAgeTime", Properties.Resources.Print_Max_age_time, MaxAgeTime);

            this.WriteGroupTableEnd(xmlWriter);

            // Port 1 and port 2 rows share one Ports subsection and are told apart by their ids
            // and labels.
            this.WriteGroupTable(xmlWriter, Properties.Resources.Prints_Ports, 1);
            String port1Priority = ((IAttribute)this.RstpConfiguration.GetParameter("Port1Priority").GetAttribute("Value")).AsDisplayedValue();
            WriteParameter(xmlWriter, "Port1Priority", Properties.Resources.Print_Port_1_priority, port1Priority);

            String port1PathCost = ((IAttribute)this.RstpConfiguration.GetParameter("Port1PathCost").GetAttribute("Value")).AsDisplayedValue();
            WriteParameter(xmlWriter, "Port1PathCost", Properties.Resources.Print_Port_1_path_cost, port1PathCost);

            String port1Select = ((IAttribute)this.RstpConfiguration.GetParameter("Port1Select").GetAttribute("Value")).AsDisplayedValue();
            WriteParameter(xmlWriter, "Port1Select", Properties.Resources.Print_Port_1_select, port1Select);

            String port2Priority = ((IAttribute)this.RstpConfiguration.GetParameter("Port2Priority").GetAttribute("Value")).AsDisplayedValue();
            WriteParameter(xmlWriter, "Port2Priority", Properties.Resources.Print_Port_2_priority, port2Priority);

            String port2PathCost = ((IAttribute)this.RstpConfiguration.GetParameter("Port2PathCost").GetAttribute("Value")).AsDisplayedValue();
            WriteParameter(xmlWriter, "Port2PathCost", Properties.Resources.Print_Port_2_path_cost, port2PathCost);

            String port2Select = ((IAttribute)this.RstpConfiguration.GetParameter("Port2Select").GetAttribute("Value")).AsDisplayedValue();
            WriteParameter(xmlWriter, "Port2Select", Properties.Resources.Print_Port_2_select, port2Select);

            this.WriteGroupTableEnd(xmlWriter);

            this.WriteGroupTableEnd(xmlWriter);
        }
        #endregion
        //Write DNS Configuration
        #region DNS
        private void WriteDNSInformation(XmlTextWriter xmlWriter)
        {
            // The DNS section is one level-0 section with the automatic-DNS flag and two dotted
            // four-octet server addresses.
            this.WriteGroupTable(xmlWriter, Properties.Resources.DNSConfiguration, 0);

            String dnsEnabled = DnsConfiguration.GetParameter("DNSEnabled").GetAttributeValue("Value");
            // DNSEnabled prints the raw Value string, not an Enabled/Disabled text.
            WriteParameter(xmlWriter, "DNSEnabled", Properties.Resources.ObtainDNSserveraddressautomatically, dnsEnabled);

            String preferedDNSServerIp1 = this.DnsConfiguration.GetParameter("PreferredDNSServerIP1").GetAttributeValue("Value");
            String preferedDNSServerIp2 = this.DnsConfiguration.GetParameter("PreferredDNSServerIP2").GetAttributeValue("Value");
            String preferedDNSServerIp3 = this.DnsConfiguration.GetParameter("PreferredDNSServerIP3").GetAttributeValue("Value");
            String preferedDNSServerIp4 = this.DnsConfiguration.GetParameter("PreferredDNSServerIP4").GetAttributeValue("Value");
            // Joins the four octet parameters with dots, the same pattern used for the host
            // address.
            WriteParameter(xmlWriter, "PreferredDNSServerIP", Properties.Resources.PreferredDNSServer, String.Format("{0}.{1}.{2}.{3}", preferedDNSServerIp1, preferedDNSServerIp2, preferedDNSServerIp3, preferedDNSServerIp4));

            String alternateDNSServerIp1 = this.DnsConfiguration.GetParameter("AlternateDNSServerIP1").GetAttributeValue("Value");
            String alternateDNSServerIp2 = this.DnsConfiguration.GetParameter("AlternateDNSServerIP2").GetAttributeValue("Value");
            String alternateDNSServerIp3 = this.DnsConfiguration.GetParameter("AlternateDNSServerIP3").GetAttributeValue("Value");
            String alternateDNSServerIp4 = this.DnsConfiguration.GetParameter("AlternateDNSServerIP4").GetAttributeValue("Value");
            WriteParameter(xmlWriter, "AlternateDNSServerIP", Properties.Resources.AlternateDNSServer, String.Format("{0}.{1}.{2}.{3}", alternateDNSServerIp1, alternateDNSServerIp2, alternateDNSServerIp3, alternateDNSServerIp4));

            this.WriteGroupTableEnd(xmlWriter);
        }
        #endregion
        #region Write Methods
        /// <summary>
        /// Write parameter table
        /// </summary>
        /// <param name="xmlWriter">The xml writer.</param>
        /// <param name="parameterId">The parameter identifier.</param>
        /// <param name="longLabel">Label of the long.</param>
        /// <param name="value">The value.</param>
        private void WriteParameter(XmlTextWriter xmlWriter, String parameterId, String longLabel, String value)
        {
            // Emits one Parameter row with two Attribute cells whose colId values tie them to the
            // LongLabel and CurrentValue headers. Unlike WriteGroupTable, it closes everything it
            // opens, so it never changes the nesting depth.
            xmlWriter.WriteStartElement(_XMLELEMENT_PARAMETER);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, parameterId);
            xmlWriter.WriteStartElement(_XMLELEMENT_ATTRIBUTE);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_COLID, "LongLabel");
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_VALUE, longLabel);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ALIGN, "left");
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement(_XMLELEMENT_ATTRIBUTE);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_COLID, "CurrentValue");
            // A value containing NUL is cut at its first NUL, because Split on such a string
            // always yields at least two parts. For example, "ABC\0\0XY" becomes "ABC", and
            // "\0ABC" becomes empty.
            if (value != null && value.Contains("\0"))
            {
                String[] _array = value.Split('\0');
                if (_array.Length > 1)
                {
                    value = _array[0];
                }
            }

            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_VALUE, value);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ALIGN, "left");
            xmlWriter.WriteEndElement();
            // Closes the Parameter row; the call before it closed the CurrentValue cell.
            xmlWriter.WriteEndElement();
        }


        /// <summary>
        /// Write end of parameter table
        /// </summary>
        /// <param name="xmlWriter">The xml writer.</param>
        private void WriteGroupTableEnd(XmlTextWriter xmlWriter)
        {
            // Closes whatever element is innermost, normally the NestedTable opened by the
            // matching WriteGroupTable. An extra call would close a parent instead, such as the
            // root ParameterTable.
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Write parameter headers
        /// </summary>
        /// <param name="xmlWriter">The xml writer.</param>
        /// <param name="label">The label.</param>
        /// <param name="level">The level.</param>
        private void WriteGroupTable(XmlWriter xmlWriter, String label, int level)
        {
            // The label prefix is level × 6 non-breaking spaces, then ">", then two more. Level 0
            // gives ">" plus 2 (3 characters), and level 1 gives 6 + ">" + 2 (9 characters).
            string indent = new string('\u00A0', level * 6) + ">" + new string('\u00A0', 2);
            // LightGray's ARGB value is 0xFFD3D3D3, "X8" formats it as "FFD3D3D3", and
            // Substring(2) drops the alpha byte, so every section gets "#D3D3D3".
            string bgColor = "#" + Color.LightGray.ToArgb().ToString("X8").Substring(2);

            // The NestedTable is left open, so the rows and subsections written next become its
            // children; the caller must end it with WriteGroupTableEnd.
            xmlWriter.WriteStartElement(_XMLELEMENT_NESTEDTABLE);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, label);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_PREFIX, indent);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, label);
            // Every section spans three columns, written with the invariant culture as "3".
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_COLSPAN, 3.ToString(System.Globalization.CultureInfo.InvariantCulture));
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_BGCOLOR, bgColor);
        }

        /// <summary>
        /// Gets the XML empty constant table.
        /// </summary>   
        /// <returns>Cdt as string</returns>
        private String GetXmlEmptyDataTable()
        {
            // define string writer
            StringBuilder stringBuilder = new StringBuilder();
            // Builds the fallback result: a root named "Empty" holding an empty
            // FdtDocumentVariables and an empty TableHeader. It has the same outline as the full
            // table, but no mappings, columns or sections.
            using (StringWriter stringWriter = new StringWriter(stringBuilder))
            {
                // define xml writer
                using (XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter))
                {
                    // 
                    // ParameterTable node
                    //
                    xmlWriter.WriteStartElement(_XMLELEMENT_PARAMTABLE);
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, "Empty");
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, "Empty");

                    // 
                    // FdtDocumentVariables node
                    //
                    xmlWriter.WriteStartElement(_XMLELEMENT_FDTDOCVAR);

                    // terminate FdtDocumentVariables node
                    xmlWriter.WriteEndElement();

                    // 
                    // TableHeader node
                    //
                    xmlWriter.WriteStartElement(_XMLELEMENT_TABLEHEADER);

                    // terminate TableHeader node
                    xmlWriter.WriteEndElement();

                    // terminate ParameterTable node
                    xmlWriter.WriteEndElement();
                }
            }

            // The writers are disposed before this point, so their output has been flushed into
            // stringBuilder.
            return stringBuilder.ToString();
        }
        #endregion
        #region Other Methods

        /// <summary>
        /// GetFdtDocumentVariableMapping
        /// </summary>
        /// <param name="fdtDocVariable"></param>
        /// <returns>defaultValue</returns>
        private string GetFdtDocumentVariableMapping(eFdtDocVariable fdtDocVariable)
        {
            //
            // get default value
            //
            string _value = null;

            // Maps each FDT document variable to the id of a column; a member without a case, here
            // FdtDocVar_Unit, leaves _value null.
            switch (fdtDocVariable)
            {
                // name
                case eFdtDocVariable.FdtDocVar_Name:
                    _value = "Code";
                    break;

                // descriptor
                case eFdtDocVariable.FdtDocVar_Descriptor:
                    _value = "LongLabel";
                    break;

                // display
                case eFdtDocVariable.FdtDocVar_Display:
                    _value = "CurrentValue";
                    break;

                // lowerRange
                case eFdtDocVariable.FdtDocVar_LowerRange:
                    _value = "MinValue";
                    break;

                // upperRange
                case eFdtDocVariable.FdtDocVar_UpperRange:
                    _value = "MaxValue";
                    break;

                // StatusFlag
                case eFdtDocVariable.FdtDocVar_StatusFlag:
                    _value = "Modified";
                    break;
            }

            // Returns null for unmapped members, which the caller treats like an empty string and
            // skips.
            return _value;
        }

        /// <summary>
        /// The name is stored as eight UInt16 RAM parameters, PAN0 to PAN7, each holding two bytes,
        /// so it has at most 16 ASCII characters.
        /// </summary>
        private String ReadDeviceName()
        {
            UInt16[] nameArray = new UInt16[8];
            // Concatenating the byte loop index gives "PAN0" to "PAN7".
            for (byte i = 0; i < 8; i++)
            {               
                bool paramModifiedFs;
                // A missing parameter reads as 0, and GetUintToString drops zero bytes, so that
                // word adds nothing to the name.
                nameArray[i] = ReadUintValue("PAN" + i, out paramModifiedFs);
            }
            // The words are converted in PAN0 to PAN7 order, so PAN0 supplies the first
            // characters.
            return GetUintToString(nameArray);
        }


        #endregion

        #region Read Methods

        /// <summary>
        /// Reads the UNIT value.
        /// </summary>
        /// <param name="paramId">The parameter identifier.</param>
        /// <param name="paramModifiedFs">if set to <c>true</c> [parameter modified fs].</param>        
        /// <returns>UINT16 value</returns>        
        private UInt16 ReadUintValue(String paramId, out bool paramModifiedFs)
        {
            // Returns 0 when there is no device model, no such RAM parameter, or a Value attribute
            // that is not a UInt16Attribute. paramModifiedFs is set to false and never changed.
            UInt16 value = 0;
            // default return value
            paramModifiedFs = false;

            if (deviceModel != null)
            {
                // search parameter element
                IParameter parameter = ramConfiguration.GetParameter(paramId);
                if (parameter != null)
                {
                    // The as-cast yields null for any other attribute type, so such a parameter
                    // reads as 0 instead of throwing.
                    UInt16Attribute valueAttr = parameter.GetAttribute("Value") as UInt16Attribute;
                    if (valueAttr != null)
                    {
                        value = valueAttr.Value;
                    }
                }
            }

                return value;
          
        }
        /// <summary>
        /// Turns the words into ASCII text, high byte first, and drops every zero byte wherever it
        /// occurs.
        /// </summary>
        private String GetUintToString(UInt16[] nameArray)
        {
            List<byte> bytes = new List<byte>();
            for (int i = 0; i < nameArray.Length; i++)
            {
                 // In the default unchecked context, the cast to Int16 keeps the same 16 bits, so
                 // GetBytes returns the word's two bytes; e.g. 0x4142 gives { 0x42, 0x41 } on a
                 // little-endian machine.
                 byte[] bArray = BitConverter.GetBytes((Int16)nameArray[i]);
                // Reversing puts the high byte first on little-endian hardware, so 0x4142 becomes
                // { 0x41, 0x42 } and reads "AB".
                Array.Reverse(bArray);
                if (bArray != null)
                {
                    // Zero bytes are skipped, not treated as terminators. 0x4100 adds only 0x41,
                    // and a zero word adds nothing, so the words 0x4142, 0x0000 and 0x4344 give
                    // "ABCD".
                    if (bArray[0] != 0)
                        bytes.Add(bArray[0]);//MSB
                    if (bArray[1] != 0)
                        bytes.Add(bArray[1]);//LSB
                }
            }
            // Encoding.ASCII turns any byte above 0x7F into '?'.
            return Encoding.ASCII.GetString(bytes.ToArray());
        }
      
        #endregion
    }
}
