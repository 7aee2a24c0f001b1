/*
 * Builds the XML parameter table that a print service returns for a Profinet device. DoExecute
 * looks up the device parameter manager, its DeviceParameters model and that model's RAM
 * configuration, and stores them in fields. It then returns either an empty table skeleton or, for
 * the ProfinetPrintData data source, the result of GetProfinetPrintData. That method streams one
 * ParameterTable document through an XmlTextWriter into a string. It uses WriteGroupTable,
 * WriteParameter and WriteGroupTableEnd to emit a nested group of label/value rows read from the
 * RAM configuration. GetMacAddressValueFromModel reads the same ramConfiguration field, so it
 * depends on that field having been set first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Drawing;

using ArchitectureLayer.Services;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;
using ZenbeLio.OB.Profinet.CAL.V2.ServicesV1.Properties;

namespace ZenbeLio.OB.Profinet.CAL.V2.ServicesV1.Print
{
    /// <summary>
    /// Runs synchronously: each DoExecute call refreshes the shared model fields and returns a
    /// one-element array holding the XML string.
    /// </summary>
    internal class CustomDataToPrint : SynchronousService
    {
        #region @@@@@@@@@@@@@ Manifest declaration  @@@@@@@@@

        /// <summary>
        /// System Parameter Manager guid
        /// Used to retrieve System param Manager brick
        /// </summary>
        private const string SystemModuleElementId = "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel";

        /// <summary>
        /// Device Parameter Manager guid
        /// Used to retrieve Device param Manager brick
        /// </summary>
        private const string DeviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        private const string DeviceParametersModel = "DeviceParameters"; // taken from ExportedModels attribute set in Configuration File.

        /// <summary>
        /// Identifies FDT document variables; only Descriptor and Display are placed in the map
        /// that GetProfinetPrintData writes, and Unit has no case in GetFdtDocumentVariableMapping.
        /// </summary>
        private enum eFdtDocVariable
        {
            FdtDocVar_Name = 0,
            FdtDocVar_Descriptor,
            FdtDocVar_Display,
            FdtDocVar_Unit,
            FdtDocVar_LowerRange,
            FdtDocVar_UpperRange,
            FdtDocVar_StatusFlag
        }

        /// <summary>
        /// XML element names
        /// </summary>
        private const string _XMLELEMENT_PARAMTABLE = "ParameterTable";
        private const string _XMLELEMENT_FDTDOCVAR = "FdtDocumentVariables";
        private const string _XMLELEMENT_FDTMAPPING = "FdtMapping";
        private const string _XMLELEMENT_TABLEHEADER = "TableHeader";
        private const string _XMLELEMENT_COLUMNHEADER = "ColumnHeader";
        private const string _XMLELEMENT_NESTEDTABLE = "NestedTable";
        private const string _XMLELEMENT_PARAMETER = "Parameter";
        private const string _XMLELEMENT_ATTRIBUTE = "Attribute";

        /// <summary>
        /// XML element attribute names
        /// </summary>
        private const string _XMLELEMENTATTRIB_ID = "id";
        private const string _XMLELEMENTATTRIB_LABEL = "label";
        private const string _XMLELEMENTATTRIB_FDTID = "fdtId";
        private const string _XMLELEMENTATTRIB_COLID = "colId";
        private const string _XMLELEMENTATTRIB_VALUE = "value";
        private const string _XMLELEMENTATTRIB_ALIGN = "align";
        private const string _XMLELEMENTATTRIB_PREFIX = "prefix";
        private const string _XMLELEMENTATTRIB_COLSPAN = "colspan";
        private const string _XMLELEMENTATTRIB_BGCOLOR = "bgcolor";

        /// <summary>
        /// Name of the attribute read from every RAM parameter, including the MAC parameters in
        /// GetMacAddressValueFromModel.
        /// </summary>
        private const string Value = "Value";

        /// <summary>
        /// XML element attribute values
        /// </summary>
        private const string _XMLELEMENTATTRIB_FDTDESC = "descriptor";
        /// <summary>
        /// These two strings become the fdtId values of FdtMapping elements, keyed by the
        /// Descriptor and Display enum values.
        /// </summary>
        private const string _XMLELEMENTATTRIB_FDTDISP = "display";

        #endregion @@@@@@@@@@@@@ Manifest declaration  @@@@@@@@@

        /// <summary>
        /// Passed to the base SynchronousService constructor as this service's identifier.
        /// </summary>
        private const string serviceId = "CustomDataToPrint";

        /// <summary>
        /// Filled from the first four execution arguments on each five-argument DoExecute call;
        /// title becomes both the id and the label of the printed table.
        /// </summary>
        private bool online;
        private string title;
        private string representationId;
        private string dataSourceId;

        /// <summary>
        /// Refreshed at the start of every DoExecute; when devicePm is null, deviceModel and
        /// ramConfiguration keep whatever an earlier call stored.
        /// </summary>
        private ParametersManagerBrick devicePm;
        private IModel deviceModel;
        private IConfiguration ramConfiguration;
        private IDeviceBrick serviceOwner;

        // IO Parameters for Mapping Configuration
        private Dictionary<string, DeviceParam> ioParameterList;

        #region @@@@@@@@@@@@@ Private methods  @@@@@@@@@

        /// <summary>
        /// Constructor
        /// </summary>
        public CustomDataToPrint(IDeviceBrick serviceOwner)
            : base(serviceId, serviceOwner)
        {
            // Kept so DoExecute can reach the kernel's elements provider and domain id on each
            // call.
            this.serviceOwner = serviceOwner;
            serviceOwner.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(serviceOwner.Kernel.DomainId + SystemModuleElementId);
        }

        /// <summary>
        /// Executes the service implementation.
        /// Classes that inherit from Synchronous or Asynchronous service need to override this method to implement their specific service implementation
        /// </summary>
        /// <returns>A single string: the xml parameter table to print</returns>
        protected override object[] DoExecute(params object[] arguments)
        {

            // The element id is the kernel domain id followed by the device module suffix, e.g.
            // domain "D1" gives "D1#DEV#Drive#DeviceModule.CD.ParameterModel".
            devicePm = serviceOwner.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(serviceOwner.Kernel.DomainId + DeviceModuleElementId);

            if (devicePm != null)
            {
                deviceModel = devicePm.GetModel(DeviceParametersModel);

                // The same lookup is repeated inside GetProfinetPrintData; both run only when a
                // deviceModel is found.
                ramConfiguration = deviceModel != null ? deviceModel.GetConfiguration("RAM") : null;

            }
            // Default result: unless the arguments match below, the caller receives the empty
            // table skeleton.
            string xmlContent = GetXmlEmptyDataTable();
            // Exactly five arguments are required; a null array or any other count leaves the
            // empty table. The casts below throw InvalidCastException if an argument has the wrong
            // type.
            if (arguments != null && arguments.Length == 5)
            {
                online = (bool)arguments[0];
                title = (string)arguments[1];
                dataSourceId = (string)arguments[2];
                representationId = (string)arguments[3];

                // Only this exact, case-sensitive data source id produces Profinet content; other
                // ids still store the arguments but return the empty table.
                if (dataSourceId == "ProfinetPrintData")
                {
                    xmlContent = GetProfinetPrintData();
                }

            }
            // The result is always a one-element array holding the XML string.
            return new object[] { xmlContent };
        }

        /// <summary>
        /// Writes the full table: the root ParameterTable, the FdtDocumentVariables mappings, a
        /// two-column TableHeader and then, if deviceModel is set, one NestedTable of Profinet
        /// rows. Elements are opened and closed in strict pairs, so every new row must be written
        /// between WriteGroupTable and WriteGroupTableEnd.
        /// </summary>
        private string GetProfinetPrintData()
        {
            StringBuilder sb = new StringBuilder();
            using (TextWriter sw = new StringWriter(sb))
            {
                using (XmlTextWriter xmlWriter = new XmlTextWriter(sw))
                {
                    // Only these two variables get FdtMapping elements; e.g. Descriptor yields
                    // fdtId "descriptor" with id "LongLabel".
                    Dictionary<eFdtDocVariable, string> variablesMap = new Dictionary<eFdtDocVariable, string>()
                {
                    { eFdtDocVariable.FdtDocVar_Descriptor, _XMLELEMENTATTRIB_FDTDESC},
                    { eFdtDocVariable.FdtDocVar_Display, _XMLELEMENTATTRIB_FDTDISP}
                };
                    xmlWriter.WriteStartElement(_XMLELEMENT_PARAMTABLE);
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, title);
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, title);

                    // Write FdtDocumentVariable start element
                    xmlWriter.WriteStartElement(_XMLELEMENT_FDTDOCVAR);

                    // Write FdtDocumentVariable mapping
                    foreach (eFdtDocVariable var in variablesMap.Keys)
                    {
                        string fdtMapping = GetFdtDocumentVariableMapping(var);
                        // Skips variables that have no mapping, since
                        // GetFdtDocumentVariableMapping returns null for those.
                        if (!string.IsNullOrEmpty(fdtMapping))
                        {
                            xmlWriter.WriteStartElement(_XMLELEMENT_FDTMAPPING);
                            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_FDTID, variablesMap[var]);
                            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, fdtMapping);
                            xmlWriter.WriteEndElement();
                        }
                    }

                    // Write FdtDocumentVariable end
                    xmlWriter.WriteEndElement();

                    // Write TableHeader start
                    xmlWriter.WriteStartElement(_XMLELEMENT_TABLEHEADER);

                    // Write ColumnHeader for Descriptor
                    xmlWriter.WriteStartElement(_XMLELEMENT_COLUMNHEADER);
                    // Column ids here must match the colId values WriteParameter writes,
                    // "LongLabel" and "CurrentValue".
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, "LongLabel");
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, Resources.LongLabel);
                    xmlWriter.WriteEndElement();

                    // Write ColumnHeader for Display
                    xmlWriter.WriteStartElement(_XMLELEMENT_COLUMNHEADER);
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, "CurrentValue");
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, Resources.CurrentValue);
                    xmlWriter.WriteEndElement();

                    // Write TableHeader end
                    xmlWriter.WriteEndElement();

                    // Without a model the table ends after the header, with no group and no rows.
                    if (deviceModel != null)
                    {
                        #region Write Profinet Custom Parameter
                        // Re-reads the RAM configuration. The reads below assume that it exists
                        // and that every named parameter except ERR exists, because only ERR is
                        // checked for null.
                        ramConfiguration = deviceModel.GetConfiguration("RAM");
                        // Opens the group element at level 0; it stays open until
                        // WriteGroupTableEnd below.
                        WriteGroupTable(xmlWriter, Resources.Profinet, 0);


                        // The displayed text is what gets printed, while the raw object read next
                        // decides which address set follows.
                        string uiIPAM = ramConfiguration.GetParameter("IPM").GetAttribute(Value).AsDisplayedValue();
                        object ipam = ramConfiguration.GetParameter("IPM").GetAttribute(Value).AsObject();

                        WriteParameter(xmlWriter, "IPassignmentmode", Resources.IPassignemntmode, uiIPAM);

                        // The raw value "0" selects the IPC, IPM and IPG parameter sets; any other
                        // value selects IPA, IPS and IPT with the DHCP labels.
                        if (ipam.ToString().Equals("0"))
                        {
                            var ipByte1 = ramConfiguration.GetParameter("IPC1").GetAttribute(Value).AsString();
                            var ipByte2 = ramConfiguration.GetParameter("IPC2").GetAttribute(Value).AsString();
                            var ipByte3 = ramConfiguration.GetParameter("IPC3").GetAttribute(Value).AsString();
                            var ipByte4 = ramConfiguration.GetParameter("IPC4").GetAttribute(Value).AsString();
                            WriteParameter(xmlWriter, "ipaddress", Resources.IPAddress, string.Format("{0}.{1}.{2}.{3}", ipByte1, ipByte2, ipByte3, ipByte4));

                            ipByte1 = ramConfiguration.GetParameter("IPM1").GetAttribute(Value).AsString();
                            ipByte2 = ramConfiguration.GetParameter("IPM2").GetAttribute(Value).AsString();
                            ipByte3 = ramConfiguration.GetParameter("IPM3").GetAttribute(Value).AsString();
                            ipByte4 = ramConfiguration.GetParameter("IPM4").GetAttribute(Value).AsString();
                            WriteParameter(xmlWriter, "subnetmask", Resources.IPMaster, string.Format("{0}.{1}.{2}.{3}", ipByte1, ipByte2, ipByte3, ipByte4));


                            ipByte1 = ramConfiguration.GetParameter("IPG1").GetAttribute(Value).AsString();
                            ipByte2 = ramConfiguration.GetParameter("IPG2").GetAttribute(Value).AsString();
                            ipByte3 = ramConfiguration.GetParameter("IPG3").GetAttribute(Value).AsString();
                            ipByte4 = ramConfiguration.GetParameter("IPG4").GetAttribute(Value).AsString();
                            WriteParameter(xmlWriter, "gatewayaddress", Resources.IPGate, string.Format("{0}.{1}.{2}.{3}", ipByte1, ipByte2, ipByte3, ipByte4));
                        }
                        else
                        {
                            var ipByte1 = ramConfiguration.GetParameter("IPA1").GetAttribute(Value).AsString();
                            var ipByte2 = ramConfiguration.GetParameter("IPA2").GetAttribute(Value).AsString();
                            var ipByte3 = ramConfiguration.GetParameter("IPA3").GetAttribute(Value).AsString();
                            var ipByte4 = ramConfiguration.GetParameter("IPA4").GetAttribute(Value).AsString();
                            WriteParameter(xmlWriter, "ipaddress", Resources.IPAddressDHCP, string.Format("{0}.{1}.{2}.{3}", ipByte1, ipByte2, ipByte3, ipByte4));

                            ipByte1 = ramConfiguration.GetParameter("IPS1").GetAttribute(Value).AsString();
                            ipByte2 = ramConfiguration.GetParameter("IPS2").GetAttribute(Value).AsString();
                            ipByte3 = ramConfiguration.GetParameter("IPS3").GetAttribute(Value).AsString();
                            ipByte4 = ramConfiguration.GetParameter("IPS4").GetAttribute(Value).AsString();
                            WriteParameter(xmlWriter, "subnetmask", Resources.IPMaskDHCP, string.Format("{0}.{1}.{2}.{3}", ipByte1, ipByte2, ipByte3, ipByte4));


                            ipByte1 = ramConfiguration.GetParameter("IPT1").GetAttribute(Value).AsString();
                            ipByte2 = ramConfiguration.GetParameter("IPT2").GetAttribute(Value).AsString();
                            ipByte3 = ramConfiguration.GetParameter("IPT3").GetAttribute(Value).AsString();
                            ipByte4 = ramConfiguration.GetParameter("IPT4").GetAttribute(Value).AsString();
                            WriteParameter(xmlWriter, "gatewayaddress", Resources.IPGateDHCP, string.Format("{0}.{1}.{2}.{3}", ipByte1, ipByte2, ipByte3, ipByte4));
                        }

                        var IPAT = ramConfiguration.GetParameter("IPAT").GetAttribute(Value).AsDisplayedValue();
                        WriteParameter(xmlWriter, "ratesettings", Resources.IPARTime, IPAT);
                        var IPAV = ramConfiguration.GetParameter("IPAV").GetAttribute(Value).AsDisplayedValue();
                        // Any displayed value other than exactly "No" is printed as "True",
                        // including an empty or differently worded one.
                        WriteParameter(xmlWriter, "iparservice", Resources.IPARService, IPAV == "No" ? "False" : "True");

                        var IPAS = ramConfiguration.GetParameter("IPAS").GetAttribute(Value).AsDisplayedValue();
                        WriteParameter(xmlWriter, "autoservice", Resources.AutoSaveService, IPAS == "No" ? "False" : "True");

                        var ICFG = ramConfiguration.GetParameter("ICFG").GetAttribute(Value).AsDisplayedValue();
                        WriteParameter(xmlWriter, "autoconfig", Resources.ServerConfig, ICFG == "No" ? "False" : "True");

                        var IPAF = ramConfiguration.GetParameter("IPAF").GetAttribute(Value).AsDisplayedValue();
                        WriteParameter(xmlWriter, "faultmgmt", Resources.IPARFaultMmgmt, IPAF == "No" ? "False" : "True");

                        var IPAE = ramConfiguration.GetParameter("IPAE").GetAttribute(Value).AsDisplayedValue();
                        WriteParameter(xmlWriter, "iparstatus", Resources.IPARStatus, IPAE);

                        // Modbus

                        var TWOP = ramConfiguration.GetParameter("TWOP").GetAttribute(Value).AsDisplayedValue();
                        WriteParameter(xmlWriter, "modbusWordorder", Resources.ModbusWordOrder, TWOP);

                        var IPAM = ramConfiguration.GetParameter("IPAM").GetAttribute(Value).AsDisplayedValue();
                        WriteParameter(xmlWriter, "ipamConfiguration", Resources.IpamConfiguration, IPAM);

                        var IPAD = ramConfiguration.GetParameter("IPAD").GetAttribute(Value).AsDisplayedValue();
                        WriteParameter(xmlWriter, "iparerrorcode", Resources.IPARErrorCode, IPAD);

                        var PRFL = ramConfiguration.GetParameter("PRFL").GetAttribute(Value).AsDisplayedValue();
                        WriteParameter(xmlWriter, "ppoprofile", Resources.PPOProfile, PRFL);

                        // ERR is the only parameter checked for presence; if it is missing, the
                        // row is still written with an empty value.
                        var ERR = ramConfiguration.GetParameter("ERR") != null ? ramConfiguration.GetParameter("ERR").GetAttribute(Value).AsDisplayedValue() : string.Empty;
                        WriteParameter(xmlWriter, "etherneterrorcode", Resources.EthernetError, ERR);

                        // Reads MAC1 to MAC3 through the ramConfiguration field set above.
                        WriteParameter(xmlWriter, "macAddress", Resources.MacAddress, GetMacAddressValueFromModel());

                        // Closes the NestedTable opened by WriteGroupTable; the following
                        // WriteEndElement closes the root ParameterTable.
                        WriteGroupTableEnd(xmlWriter);


                        #endregion
                    }
                    xmlWriter.WriteEndElement();
                }
            }
            // The writers are disposed by this point, so sb holds the finished document.
            return sb.ToString();
        }

        /// <summary>
        /// Assembles six MAC bytes from three parameters, taking the first two bytes of each: MAC1
        /// fills bytes 0-1, MAC2 bytes 2-3 and MAC3 bytes 4-5. A missing parameter or attribute
        /// leaves its two bytes at zero. If AsBytes returns fewer than two bytes, Array.Copy throws
        /// ArgumentException.
        /// </summary>
        private string GetMacAddressValueFromModel()
        {
            Byte[] macAddress1 = new Byte[6];

            IParameter macParameter = ramConfiguration.GetParameter("MAC1");
            if (macParameter != null)
            {
                IExtendedAttribute attribute = macParameter.GetAttribute(Value);
                if (attribute != null)
                {
                    Array.Copy(attribute.AsBytes(), 0, macAddress1, 0, 2);
                }
            }

            macParameter = ramConfiguration.GetParameter("MAC2");
            if (macParameter != null)
            {
                IExtendedAttribute attribute = macParameter.GetAttribute(Value);
                if (attribute != null)
                {
                    Array.Copy(attribute.AsBytes(), 0, macAddress1, 2, 2);
                }
            }
            macParameter = ramConfiguration.GetParameter("MAC3");
            if (macParameter != null)
            {
                IExtendedAttribute attribute = macParameter.GetAttribute(Value);
                if (attribute != null)
                {
                    Array.Copy(attribute.AsBytes(), 0, macAddress1, 4, 2);
                }
            }
            // Formats the bytes as uppercase hex pairs joined by hyphens, e.g. 0x00, 0x1A, 0x2B,
            // 0x3C, 0x4D, 0x5E give "00-1A-2B-3C-4D-5E".
            return BitConverter.ToString(macAddress1);
        }

        /// <summary>
        /// Writes one Parameter row with two left-aligned Attribute children whose colId values
        /// match the TableHeader column ids.
        /// </summary>
        private void WriteParameter(XmlTextWriter xmlWriter, string parameterId, string longLabel, string value)
        {
            xmlWriter.WriteStartElement(_XMLELEMENT_PARAMETER);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, parameterId);
            xmlWriter.WriteStartElement(_XMLELEMENT_ATTRIBUTE);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_COLID, "LongLabel");
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_VALUE, longLabel);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ALIGN, "left");
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement(_XMLELEMENT_ATTRIBUTE);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_COLID, "CurrentValue");
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_VALUE, value);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ALIGN, "left");
            xmlWriter.WriteEndElement();

            xmlWriter.WriteEndElement();
        }
        /// <summary>
        /// Must be paired with an earlier WriteGroupTable, since it only closes whatever element is
        /// currently open.
        /// </summary>
        private void WriteGroupTableEnd(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteEndElement();
        }
        private void WriteGroupTable(XmlWriter xmlWriter, string label, int level)
        {
            // Indents by six non-breaking spaces per level before the marker; level 0 gives ">"
            // followed by two non-breaking spaces, and level 1 adds six spaces in front.
            string prefix = new string('\u00A0', level * 6) + ">" + new string('\u00A0', 2);
            // ToArgb is formatted as eight hex digits and the leading alpha pair is dropped, so
            // LightGray gives "#D3D3D3".
            string bgcolor = "#" + Color.LightGray.ToArgb().ToString("X8").Substring(2);

            xmlWriter.WriteStartElement(_XMLELEMENT_NESTEDTABLE);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, label);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_PREFIX, prefix);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, label);
            // Spans three columns; the count is written with the invariant culture.
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_COLSPAN, 3.ToString(CultureInfo.InvariantCulture));
            // Leaves the NestedTable open, so rows written afterwards become its children.
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_BGCOLOR, bgcolor);
        }

        /// <summary>
        /// Builds the same root structure as GetProfinetPrintData, but with id and label "Empty",
        /// no FDT mappings and no column headers.
        /// </summary>
        private string GetXmlEmptyDataTable()
        {
            StringBuilder sb = new StringBuilder();

            using (TextWriter sw = new StringWriter(sb))
            {
                using (XmlTextWriter xmlWriter = new XmlTextWriter(sw))
                {
                    xmlWriter.WriteStartElement(_XMLELEMENT_PARAMTABLE);
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, "Empty");
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, "Empty");

                    // Write FdtDocumentVariable start element
                    xmlWriter.WriteStartElement(_XMLELEMENT_FDTDOCVAR);

                    // Write FdtDocumentVariable end
                    xmlWriter.WriteEndElement();

                    // Write TableHeader start
                    xmlWriter.WriteStartElement(_XMLELEMENT_TABLEHEADER);

                    // Write TableHeader end
                    xmlWriter.WriteEndElement();

                    xmlWriter.WriteEndElement();
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Maps an enum value to a column id; Unit and any undefined value return null, which
        /// GetProfinetPrintData treats as having no mapping.
        /// </summary>
        private string GetFdtDocumentVariableMapping(eFdtDocVariable fdtDocVariable)
        {
            string fdtVarMapping = null;

            switch (fdtDocVariable)
            {
                case eFdtDocVariable.FdtDocVar_Name:
                    fdtVarMapping = "Code";
                    break;
                case eFdtDocVariable.FdtDocVar_Descriptor:
                    fdtVarMapping = "LongLabel";
                    break;
                case eFdtDocVariable.FdtDocVar_Display:
                    fdtVarMapping = "CurrentValue";
                    break;
                case eFdtDocVariable.FdtDocVar_LowerRange:
                    fdtVarMapping = "MinValue";
                    break;
                case eFdtDocVariable.FdtDocVar_UpperRange:
                    fdtVarMapping = "MaxValue";
                    break;
                case eFdtDocVariable.FdtDocVar_StatusFlag:
                    fdtVarMapping = "Modified";
                    break;
                default:
                    break;
            }

            return fdtVarMapping;
        }
        #endregion @@@@@@@@@@@@@ Private methods  @@@@@@@@@
    }
}
