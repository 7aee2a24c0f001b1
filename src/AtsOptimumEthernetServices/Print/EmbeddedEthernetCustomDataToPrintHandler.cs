/*
 * Builds the embedded Ethernet part of a printed device report as an XML string of nested tables
 * and parameter rows. GetEmbeddedEthernetCustomPrintData opens a variable table, then calls one
 * writer per section in a fixed order. Each writer opens tables with WriteGroupTable, writes rows
 * with WriteParameter and closes them with WriteGroupTableEnd, so every section must leave the
 * table nesting as it found it. Values come from DeviceModel groups, from RamConfiguration and
 * from named configurations that the private properties fetch again on every read. The I/O channel
 * rows resolve RAM-held addresses through the ioParameterList lookup, which is built on first use
 * and then kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Net;
using System.Text;
using System.Xml.Schema;
using System.Xml.XPath;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using AtsOptimumServicesCommon;

namespace AtsOptimumEthernetServices.Print
{
    /// <summary>
    /// Builds the embedded Ethernet section of the printed report as XML, one group table per
    /// topic, written through the base class table helpers.
    /// </summary>
    public class EmbeddedEthernetCustomDataToPrintHandler : BaseCustomDataToPrintHandler
    {

        /// <summary>
        /// Each configuration property looks the model up again on every read, so a property is
        /// null whenever DevicePm or the model is missing.
        /// </summary>
        private ParametersManager.Valorizations.Configurations.IConfiguration IoScanningConfiguration
        {
            get
            {
                // This configuration is read only for the Modbus TCP I/O profile row; when it is
                // null that row gets a null value instead of throwing.
                return DevicePm?.GetModel(DeviceParametersModel)?.GetConfiguration("IOScanningConfiguration");
            }
        }

        /// <summary>
        /// Read only by WriteFdrInformation; when it is null the FDR section prints its heading
        /// with no rows.
        /// </summary>
        private ParametersManager.Valorizations.Configurations.IConfiguration FdrConfiguration
        {
            get
            {
                return DevicePm?.GetModel(DeviceParametersModel)?.GetConfiguration("BasicFDRConfiguration");
            }
        }

        /// <summary>
        /// WriteSnmpInformation reads this property once per row, so each row fetches the model and
        /// the configuration again.
        /// </summary>
        private ParametersManager.Valorizations.Configurations.IConfiguration SnmpConfiguration
        {
            get
            {
                return DevicePm?.GetModel(DeviceParametersModel)?.GetConfiguration("SNMP");
            }
        }

        /// <summary>
        /// Read by WriteSntpInformation; when it is null only the outer SNTP table is written.
        /// </summary>
        private ParametersManager.Valorizations.Configurations.IConfiguration SntpConfiguration
        {
            get
            {
                return DevicePm?.GetModel(DeviceParametersModel)?.GetConfiguration("SNTP");
            }
        }

        /// <summary>
        /// Read by WriteDnsInformation, which checks it for null once and then reads it again for
        /// each address octet.
        /// </summary>
        private ParametersManager.Valorizations.Configurations.IConfiguration DnsConfiguration
        {
            get
            {
                return DevicePm?.GetModel(DeviceParametersModel)?.GetConfiguration("BasicDNS");
            }
        }

        /// <summary>
        /// Despite its name, this configuration is read only by the IP Master section, for the
        /// enable flag and the three master addresses.
        /// </summary>
        private ParametersManager.Valorizations.Configurations.IConfiguration GenericInformationConfiguration
        {
            get
            {
                return DevicePm?.GetModel(DeviceParametersModel)?.GetConfiguration("GenericInformation");
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceOwner">Service owner.</param>
        /// <param name="title">Title for the sheet.</param>
        public EmbeddedEthernetCustomDataToPrintHandler(IDeviceBrick serviceOwner, string title) : base(serviceOwner, title)
        {
        }

        /// <summary>
        /// Get CustomData information in xml.
        /// </summary>
        /// <returns>Xml CustomDataToPrint of embedded ethernet information.</returns>
        
        public string GetEmbeddedEthernetCustomPrintData()
        {
            // The writer fills this builder directly, so whatever was written before a failure is
            // still returned.
            StringBuilder customData = new StringBuilder();
            // Any exception is swallowed, so a missing parameter cuts the report short instead of
            // failing the print; the returned XML may then be left with unclosed elements.
            try
            {
                // The writer chain is sw over customData, so text goes straight into the builder;
                // both usings end before customData is read below.
                using (StringWriter sw = new StringWriter(customData))
                {
                    // MapDocumentVariables must run first, and WriteTableHeader opens the element
                    // that the final WriteEndElement closes.
                    using (var xmlWriter = new XmlTextWriter(sw))
                    {
                        // The order of the calls below is the order of the sections in the report,
                        // and every table opened must be closed before the final end element.
                        MapDocumentVariables(xmlWriter);
                        //Variable table
                        WriteTableHeader(xmlWriter);
                        //Generic information
                        WriteGenericSettingsInformation(xmlWriter);
                        //ProtocolsAndProfiles
                        WriteProtocolAndProfileInformation(xmlWriter);
                        //Dns
                        WriteDnsInformation(xmlWriter);
                        //SNTP Information
                        WriteSntpInformation(xmlWriter);
                        //SNMP Information
                        WriteSnmpInformation(xmlWriter);
                        //FDR Information
                        WriteFdrInformation(xmlWriter);
                        //Ip Master
                        WriteEmbeddedIpMasterInformation(xmlWriter);
                        //End of variable table
                        xmlWriter.WriteEndElement();
                    }
                }
            }
            catch (Exception)
            {
            }
            // Returns an empty string if nothing was written before an exception.
            return customData.ToString();
        }

        /// <summary>
        /// Writes nothing at all, not even an empty table, when DeviceModel is null; otherwise a
        /// missing parameter in the group throws and ends the whole report.
        /// </summary>
        private void WriteGenericSettingsInformation(XmlTextWriter xmlWriter)
        {
            if (DeviceModel != null)
            {
                // The group is not checked; if GetGroup yields null, the first GetParameter call
                // below throws and the report stops at this section.
                IGroup generalGroup = DeviceModel.GetGroup("EthernetParameterBasicGroup");
                // Across this class, level 0 is passed for section tables and level 1 for tables
                // nested inside them.
                WriteGroupTable(xmlWriter, AtsOptimumEthernetServices.Properties.Resources.GenericEthernetSettings, 0);
                // Two tables are opened here and both are closed at the end of the generic
                // section.
                WriteGroupTable(xmlWriter, AtsOptimumEthernetServices.Properties.Resources.IPAddress, 1);

                //Device name
                string deviceName = ReadDeviceName();
                // ReadDeviceName is inherited, and it runs before any parameter of the group is
                // read.
                WriteParameter(xmlWriter, "devicename", AtsOptimumEthernetServices.Properties.Resources.Devicename, deviceName);

                //Ip auto config
                string value = generalGroup.GetParameter("IM00").GetAttribute("Value").AsDisplayedValue();
                // Enumerated settings use AsDisplayedValue, while the address octets below use
                // AsString.
                WriteParameter(xmlWriter, "IPassignmentmode", AtsOptimumEthernetServices.Properties.Resources.IPassignmentmode, value);

                //IP configuration
                string ipValue1 = generalGroup.GetParameter("IC01").GetAttribute("Value").AsString();
                string ipValue2 = generalGroup.GetParameter("IC02").GetAttribute("Value").AsString();
                string ipValue3 = generalGroup.GetParameter("IC03").GetAttribute("Value").AsString();
                string ipValue4 = generalGroup.GetParameter("IC04").GetAttribute("Value").AsString();
                // The four octets are joined as stored, with no check of their range.
                WriteParameter(xmlWriter, "ipaddress",
                    AtsOptimumEthernetServices.Properties.Resources.IPAddress, 
                    string.Format("{0}.{1}.{2}.{3}", ipValue1, ipValue2, ipValue3, ipValue4));

                //Subnet mask
                ipValue1 = generalGroup.GetParameter("IM01").GetAttribute("Value").AsString();
                // The subnet mask is built the same way from IM01 to IM04; IM00 above is a
                // separate setting.
                ipValue2 = generalGroup.GetParameter("IM02").GetAttribute("Value").AsString();
                ipValue3 = generalGroup.GetParameter("IM03").GetAttribute("Value").AsString();
                ipValue4 = generalGroup.GetParameter("IM04").GetAttribute("Value").AsString();
                WriteParameter(xmlWriter, "subnetmask",
                    AtsOptimumEthernetServices.Properties.Resources.Subnetmask,
                    string.Format("{0}.{1}.{2}.{3}", ipValue1, ipValue2, ipValue3, ipValue4));

                //Gateway
                ipValue1 = generalGroup.GetParameter("IG01").GetAttribute("Value").AsString();
                // The gateway is built from IG01 to IG04 in the same order.
                ipValue2 = generalGroup.GetParameter("IG02").GetAttribute("Value").AsString();
                ipValue3 = generalGroup.GetParameter("IG03").GetAttribute("Value").AsString();
                ipValue4 = generalGroup.GetParameter("IG04").GetAttribute("Value").AsString();
                WriteParameter(xmlWriter, "gatewayaddress",
                    AtsOptimumEthernetServices.Properties.Resources.Gatewayaddress,
                    string.Format("{0}.{1}.{2}.{3}", ipValue1, ipValue2, ipValue3, ipValue4));

                //Rate
                value = generalGroup.GetParameter("RDS1").GetAttribute("Value").AsDisplayedValue();
                // The XML name here ("ratesettings") differs from the parameter id RDS1.
                WriteParameter(xmlWriter, "ratesettings",
                    AtsOptimumEthernetServices.Properties.Resources.Ratesetting,
                    value);

                //Storm protection
                value = generalGroup.GetParameter("StormProtection").GetAttribute("Value").AsDisplayedValue();
                // Read from the Ethernet group; a missing StormProtection parameter throws like
                // the ones above.
                WriteParameter(xmlWriter, "StormProtection", AtsOptimumEthernetServices.Properties.Resources.Print_Storm_Protection, value);

                //Swap word order
                value = RamConfiguration.GetParameter("TWOE").GetAttribute("Value").AsDisplayedValue();
                // Unlike the rest of this section, this value comes from RamConfiguration, not
                // from generalGroup.
                WriteParameter(xmlWriter, "Swapwordorder", AtsOptimumEthernetServices.Properties.Resources.Swapwordorder, value);

                // The first end closes the IP address table and the second closes the generic
                // settings table.
                WriteGroupTableEnd(xmlWriter);
                WriteGroupTableEnd(xmlWriter);
            }
        }

        /// <summary>
        /// Writes one level 0 table holding a fixed protocol row followed by the nested Modbus
        /// profile tables.
        /// </summary>
        private void WriteProtocolAndProfileInformation(XmlTextWriter xmlWriter)
        {
            WriteGroupTable(xmlWriter, AtsOptimumEthernetServices.Properties.Resources.Print_Protocols_and_Drive_Profiles, 0);
            // The protocol value is a resource string, not a device parameter, so this row does
            // not depend on the device.
            WriteParameter(xmlWriter, "DriveProtocol", AtsOptimumEthernetServices.Properties.Resources.Print_Ethernet_Protocol, AtsOptimumEthernetServices.Properties.Resources.Print_Profile_Modbus_TCP);
            //Modbus profile
            WriteIoProfileModbus(xmlWriter);
            // WriteIoProfileModbus closes its own three tables, so this end matches the table
            // opened at the top of this method.
            WriteGroupTableEnd(xmlWriter);
        }

        /// <summary>
        /// Writes the Modbus TCP profile, then the channel mapping of the drive I/O profile in two
        /// tables: inputs and outputs.
        /// </summary>
        private void WriteIoProfileModbus(XmlTextWriter xmlWriter)
        {
            // This table stays open until the last of the three ends at the bottom of the method.
            WriteGroupTable(xmlWriter, AtsOptimumEthernetServices.Properties.Resources.Print_Profile_Modbus_TCP, 1);
            //IO profile
            string value = IoScanningConfiguration?.GetParameter("ModbusTCPIOProfile").GetAttribute("Value").AsDisplayedValue();
            // The null-conditional stops the whole chain, so a null configuration gives a null
            // value, but a missing parameter still throws.
            WriteParameter(xmlWriter, "IOProfile", AtsOptimumEthernetServices.Properties.Resources.Print_IO_Profile, value);
            //Holdup time
            value = RamConfiguration.GetParameter("TTOB").GetAttribute("Value").AsDisplayedValue();
            // Holdup time and fallback mode come from RAM parameters TTOB and ETHL, not from the
            // I/O scanning configuration.
            WriteParameter(xmlWriter, "TTOB", AtsOptimumEthernetServices.Properties.Resources.Print_Holdup_Time, value);
            //Fallback mode
            value = RamConfiguration.GetParameter("ETHL").GetAttribute("Value").AsDisplayedValue();
            // A missing ETHL parameter in RamConfiguration throws and ends the report here.
            WriteParameter(xmlWriter, "ETHL", AtsOptimumEthernetServices.Properties.Resources.Print_Fallback_Mode, value);

            //Drive I/O profile
            WriteGroupTable(xmlWriter, AtsOptimumEthernetServices.Properties.Resources.Print_Drive_I_O_Profile, 1);

            // The lookup is built once and kept on the instance; if GetIoParameterList returns
            // null, the ContainsKey calls below throw.
            if (ioParameterList == null)
            {
                // Once set, the lookup is reused on later calls and is not rebuilt if the device
                // parameters change.
                ioParameterList = GetIoParameterList();
            }

            //Inputs drive to communication board
            WriteGroupTable(xmlWriter, AtsOptimumEthernetServices.Properties.Resources.Print_Inputs_Drive_to_Controller, 1);
            // Inputs use RAM parameters P051 to P082, numbered as channels 1 to 32; for example
            // P051 is channel 1 and P082 is channel 32.
            int index = 1;
            int minIndex1 = 51;
            int maxIndex1 = 82;
            // Both bounds are inclusive, giving 32 iterations.
            for (int i = minIndex1; i <= maxIndex1; i++)
            {
                value = string.Empty;
                string ramName = "P" + i.ToString("000");
                // The RAM value is used as a key into the lookup; the match is an exact string
                // comparison against the mbAddress text.
                string logicalAddress = RamConfiguration.GetParameter(ramName).GetAttribute("Value").AsString();
                // Use valid logical address only
                if (ioParameterList.ContainsKey(logicalAddress))
                {
                    // The row reads "code : label : address"; a parameter with no LongLabel gives
                    // an empty middle part, such as "X :  : A".
                    value = ioParameterList[logicalAddress].Code + " : " + ioParameterList[logicalAddress].Description + " : " + ioParameterList[logicalAddress].LogicalAddress;
                }
                // value can only be non-empty after a lookup hit, so addresses missing from the
                // lookup write no row.
                if (!string.IsNullOrEmpty(value))
                {
                    // Print_Channel is used as a format string with the channel number as its only
                    // argument.
                    string channel = string.Format(AtsOptimumEthernetServices.Properties.Resources.Print_Channel, index);
                    // The row id is the RAM number, so the first input row is named "51" while its
                    // label shows channel 1.
                    WriteParameter(xmlWriter, i.ToString(), channel, value);
                }
                // Incremented for every slot, printed or not, so channel numbers stay tied to the
                // slot position.
                index++;
            }
            // Closes the inputs table before the outputs table opens at the same level.
            WriteGroupTableEnd(xmlWriter);

            //Outputs communication board to drive
            WriteGroupTable(xmlWriter, AtsOptimumEthernetServices.Properties.Resources.Print_Outputs_Controller_to_Drive, 1);
            // Outputs use RAM parameters P001 to P032 as channels 1 to 32.
            index = 1;
            int minIndex2 = 1;
            int maxIndex2 = 32;
            // Same inclusive loop as the inputs: P001 becomes channel 1 with row id "1", and P032
            // becomes channel 32.
            for (int i = minIndex2; i <= maxIndex2; i++)
            {
                value = string.Empty;
                string ramName = "P" + i.ToString("000");
                // An output slot whose RAM parameter is missing throws, just like an input slot.
                string logicalAddress = RamConfiguration.GetParameter(ramName).GetAttribute("Value").AsString();
                // Use valid logical address only
                if (ioParameterList.ContainsKey(logicalAddress))
                {
                    // Output rows use the same lookup and the same "code : label : address" format
                    // as the inputs.
                    value = ioParameterList[logicalAddress].Code + " : " + ioParameterList[logicalAddress].Description + " : " + ioParameterList[logicalAddress].LogicalAddress;
                }
                if (!string.IsNullOrEmpty(value))
                {
                    string channel = string.Format(AtsOptimumEthernetServices.Properties.Resources.Print_Channel, index);
                    // Here the row id and the channel number are equal, since i and index both
                    // start at 1.
                    WriteParameter(xmlWriter, i.ToString(), channel, value);
                }
                // As with the inputs, the channel number advances for skipped slots too.
                index++;
            }
            // These three ends close, in order, the outputs table, the drive I/O profile table and
            // the Modbus TCP table.
            WriteGroupTableEnd(xmlWriter);
            WriteGroupTableEnd(xmlWriter);
            WriteGroupTableEnd(xmlWriter);

        }

        /// <summary>
        /// Maps each Modbus address to the code, label and address of a parameter in the I/O
        /// scanning group, and stores it in the cached field too.
        /// </summary>
        private Dictionary<string, PrintCommonEnums.DeviceParam> GetIoParameterList()
        {
            // When DevicePm is null, no lookup is built and the caller's field stays null.
            if (DevicePm != null)
            {
                // The model returned by GetModel is not checked before GetGroup is called on it.
                IGroup ioScanningGroup =
                    DevicePm
                    .GetModel(DeviceParametersModel)
                    .GetGroup("IOScanParametersGroup");
                if (ioScanningGroup != null)
                {
                    // Assigns the field directly, so the cache is set even though the caller also
                    // assigns the return value.
                    ioParameterList = new Dictionary<string, PrintCommonEnums.DeviceParam>();
                    // Every parameter of the group is visited; only those with an mbAddress
                    // attribute end up in the lookup.
                    foreach (IParameter parameter in ioScanningGroup.GetParameters())
                    {
                        PrintCommonEnums.DeviceParam devicePrm = new PrintCommonEnums.DeviceParam();
                        // The Mnemo attribute supplies the code shown first in each channel row.
                        IExtendedAttribute mnemoAttribute = parameter.GetAttribute("Mnemo");
                        if (mnemoAttribute != null)
                        {
                            devicePrm.Code = mnemoAttribute.AsString();
                        }
                        else
                        {
                            // Falls back to the parameter id when there is no mnemonic.
                            devicePrm.Code = parameter.Id;
                        }
                        // When LongLabel is absent, Description keeps the default of DeviceParam.
                        IExtendedAttribute longLabelAttribute = parameter.GetAttribute("LongLabel");
                        if (longLabelAttribute != null)
                        {
                            devicePrm.Description = longLabelAttribute.AsDisplayedValue();
                        }
                        IExtendedAttribute logicalAddressAttribute = parameter.GetAttribute("mbAddress");
                        // Parameters without an address are left out; a duplicate address makes
                        // Add throw.
                        if (logicalAddressAttribute != null)
                        {
                            // The key is the AsString text of mbAddress, the same form as the RAM
                            // values it is compared with.
                            devicePrm.LogicalAddress = logicalAddressAttribute.AsString();
                            ioParameterList.Add(devicePrm.LogicalAddress, devicePrm);
                        };
                    }
                    // The same dictionary is both stored in the field and returned.
                    return ioParameterList;
                }
            }
            // Returns null when there is no device or no I/O scanning group.
            return null;
        }

        #region SNMP

        private void WriteSnmpInformation(XmlTextWriter xmlWriter)
        {
            // The outer table is always written, so the section heading appears even when SNMP is
            // not configured.
            WriteGroupTable(xmlWriter, "SNMP Configuration", 0);
            // The null check and every read below fetch the configuration again through the
            // property.
            if (SnmpConfiguration != null)
            {
                // The manager addresses are written as stored, with no NUL trimming, unlike the
                // agent strings.
                WriteGroupTable(xmlWriter, AtsOptimumEthernetServices.Properties.Resources.Print_Manager_IP_Address, 1);
                // GetAttributeValue returns the string directly, whereas other sections call
                // GetAttribute and then a conversion.
                string value = SnmpConfiguration.GetParameter("SnmpManager1").GetAttributeValue("Value");
                WriteParameter(xmlWriter, "Manager1", AtsOptimumEthernetServices.Properties.Resources.Print_Manager_1, value);
                value = SnmpConfiguration.GetParameter("SnmpManager2").GetAttributeValue("Value");
                WriteParameter(xmlWriter, "Manager2", AtsOptimumEthernetServices.Properties.Resources.Print_Manager_2, value);
                WriteGroupTableEnd(xmlWriter);

                // Table titles "Agent", "Comunity Names" and "Enabled Traps" are literal strings,
                // not resources.
                WriteGroupTable(xmlWriter, "Agent", 1);
                value = SnmpConfiguration.GetParameter("SystemName").GetAttributeValue("Value");
                // Trailing and leading NUL characters from fixed-length device strings are
                // trimmed; null becomes an empty string.
                WriteParameter(xmlWriter, "SystemName", AtsOptimumEthernetServices.Properties.Resources.Print_System_Name, value?.Trim('\0') ?? string.Empty);
                value = SnmpConfiguration.GetParameter("SystemLocation").GetAttributeValue("Value");
                // This label is a literal, while the neighbouring rows use resource labels.
                WriteParameter(xmlWriter, "SystemLocation", "System Location", value?.Trim('\0') ?? string.Empty);
                value = SnmpConfiguration.GetParameter("SystemContact").GetAttributeValue("Value");
                WriteParameter(xmlWriter, "SystemContact", AtsOptimumEthernetServices.Properties.Resources.Print_System_Contact, value?.Trim('\0') ?? string.Empty);
                WriteGroupTableEnd(xmlWriter);

                WriteGroupTable(xmlWriter, "Comunity Names", 1);
                value = SnmpConfiguration.GetParameter("GetCommunityName").GetAttributeValue("Value");
                // The three community names get the same NUL trimming and null-to-empty handling
                // as the agent strings.
                WriteParameter(xmlWriter, "GetCommunityName", AtsOptimumEthernetServices.Properties.Resources.Print_Get, value?.Trim('\0') ?? string.Empty);
                value = SnmpConfiguration.GetParameter("SetCommunityName").GetAttributeValue("Value");
                WriteParameter(xmlWriter, "SetCommunityName", AtsOptimumEthernetServices.Properties.Resources.Print_Set, value?.Trim('\0') ?? string.Empty);
                value = SnmpConfiguration.GetParameter("TrapCommunityName").GetAttributeValue("Value");
                WriteParameter(xmlWriter, "TrapCommunityName", AtsOptimumEthernetServices.Properties.Resources.Print_Trap, value?.Trim('\0') ?? string.Empty);
                WriteGroupTableEnd(xmlWriter);

                WriteGroupTable(xmlWriter, "Enabled Traps", 1);
                // Trap states are read from the TrapEnable attribute, not from Value.
                value = SnmpConfiguration.GetParameter("ColdStartTrap").GetAttribute("TrapEnable").AsString();
                // AsString returns the raw attribute text, not a displayed label.
                WriteParameter(xmlWriter, "ColdStartTrap", AtsOptimumEthernetServices.Properties.Resources.Print_Cold_Start_Trap, value);
                value = SnmpConfiguration.GetParameter("LinkDownTrap").GetAttribute("TrapEnable").AsString();
                WriteParameter(xmlWriter, "LinkDownTrap", AtsOptimumEthernetServices.Properties.Resources.Print_Link_Down_Trap, value);
                value = SnmpConfiguration.GetParameter("LinkUpTrap").GetAttribute("TrapEnable").AsString();
                WriteParameter(xmlWriter, "LinkUpTrap", AtsOptimumEthernetServices.Properties.Resources.Print_Link_Up_Trap, value);
                value = SnmpConfiguration.GetParameter("AuthenticationFailureTrap").GetAttribute("TrapEnable").AsString();
                WriteParameter(xmlWriter, "AuthenticationFailureTrap", AtsOptimumEthernetServices.Properties.Resources.Print_Authentication_Failure_Trap, value);
                // Closes the traps table; the outer SNMP table is closed below whether or not the
                // configuration exists.
                WriteGroupTableEnd(xmlWriter);
            }
            // Matches the outer table opened at the start of the method, which keeps the nesting
            // balanced in both branches.
            WriteGroupTableEnd(xmlWriter);
        }

        #endregion

        #region SNTP

        private void WriteSntpInformation(XmlTextWriter xmlWriter)
        {
            // The heading table is written even when SNTP is not configured.
            WriteGroupTable(xmlWriter, AtsOptimumEthernetServices.Properties.Resources.Print_SNTP_Configuration, 0);
            if (SntpConfiguration != null)
            {
                WriteGroupTable(xmlWriter, AtsOptimumEthernetServices.Properties.Resources.Print_SNTP_Settings, 1);
                // SNTP values are written as GetAttributeValue returns them, with no trimming or
                // formatting.
                string value = SntpConfiguration.GetParameter("EnableSNTP").GetAttributeValue("Value");
                WriteParameter(xmlWriter, "EnableSNTP", AtsOptimumEthernetServices.Properties.Resources.Print_SNTP, value);
                value = SntpConfiguration.GetParameter("SntpPrimaryServer").GetAttributeValue("Value");
                WriteParameter(xmlWriter, "PrimaryServerIP", AtsOptimumEthernetServices.Properties.Resources.Print_Server_1_IP_Address, value);
                value = SntpConfiguration.GetParameter("SntpSecondaryServer").GetAttributeValue("Value");
                WriteParameter(xmlWriter, "SecondaryServerIP", AtsOptimumEthernetServices.Properties.Resources.Print_Server_2_IP_Address, value);
                value = SntpConfiguration.GetParameter("PollingInterval").GetAttributeValue("Value");
                WriteParameter(xmlWriter, "PollingInterval", AtsOptimumEthernetServices.Properties.Resources.Print_Polling_Interval, value);
                // Closes the settings table opened inside the null check, so it is only reached
                // when that table was opened.
                WriteGroupTableEnd(xmlWriter);
            }

            // Closes the outer SNTP table in both branches.
            WriteGroupTableEnd(xmlWriter);
        }
        #endregion

        #region DNS

        private void WriteDnsInformation(XmlTextWriter xmlWriter)
        {
            // The parameter id is also used as the XML name of the row.
            string id = "DNSEnabled";
            // The title and the row labels in this section are literal English strings, not
            // resources.
            WriteGroupTable(xmlWriter, "DNS", 0);
            if (DnsConfiguration != null)
            {
                // The null-conditional makes a missing parameter yield null instead of throwing,
                // unlike the FDR section.
                string value = DnsConfiguration.GetParameter(id)?.GetAttributeValue("Value");
                WriteParameter(xmlWriter, id, "Obtain DNS server address automatically", value);

                // Missing octets print as empty, giving addresses such as "..." rather than
                // failing.
                string preferredIpAddressValue1 = DnsConfiguration.GetParameter("PreferredDNSServerIP1")?.GetAttributeValue("Value");
                string preferredIpAddressValue2 = DnsConfiguration.GetParameter("PreferredDNSServerIP2")?.GetAttributeValue("Value");
                string preferredIpAddressValue3 = DnsConfiguration.GetParameter("PreferredDNSServerIP3")?.GetAttributeValue("Value");
                string preferredIpAddressValue4 = DnsConfiguration.GetParameter("PreferredDNSServerIP4")?.GetAttributeValue("Value");
                WriteParameter(xmlWriter,
                    "PreferredDNSServerIP",
                    "Preferred DNS Server",
                    String.Format("{0}.{1}.{2}.{3}",
                    preferredIpAddressValue1,
                    preferredIpAddressValue2,
                    preferredIpAddressValue3,
                    preferredIpAddressValue4));

                // The alternate server is built from its own four octet parameters in the same way
                // as the preferred one.
                string alternateIpAddressValue1 = DnsConfiguration.GetParameter("AlternateDNSServerIP1")?.GetAttributeValue("Value");
                string alternateIpAddressValue2 = DnsConfiguration.GetParameter("AlternateDNSServerIP2")?.GetAttributeValue("Value");
                string alternateIpAddressValue3 = DnsConfiguration.GetParameter("AlternateDNSServerIP3")?.GetAttributeValue("Value");
                string alternateIpAddressValue4 = DnsConfiguration.GetParameter("AlternateDNSServerIP4")?.GetAttributeValue("Value");
                WriteParameter(xmlWriter,
                    "AlternateDNSServerIP",
                    "Alternate DNS Server",
                    String.Format("{0}.{1}.{2}.{3}",
                    alternateIpAddressValue1,
                    alternateIpAddressValue2,
                    alternateIpAddressValue3,
                    alternateIpAddressValue4));
            }
            // Closes the DNS table in both branches.
            WriteGroupTableEnd(xmlWriter);
        }
        private void WriteEmbeddedIpMasterInformation(XmlTextWriter xmlWriter)
        {
            // Unlike the other sections, this table is opened at level 1.
            WriteGroupTable(xmlWriter, "IP Master", 1);
            // When this configuration is null, only an empty IP Master table is written.
            if (GenericInformationConfiguration != null)
            {
                // A missing parameter gives null here, which the comparison below turns into
                // "Disabled".
                string enableIpMasterValue = GenericInformationConfiguration.GetParameter("EnableIPMaster")?.GetAttributeValue("Value");
                // Only the exact string "True" prints "Enabled"; "true", null or any other text
                // prints "Disabled".
                WriteParameter(xmlWriter,
                    "EnableIPMaster",
                    "Enable IP Master",
                    (enableIpMasterValue == "True") ? "Enabled" : "Disabled");

                // The parameter ids for the three master addresses come from members inherited
                // from the base class.
                string ipAddressValue1 = GenericInformationConfiguration.GetParameter(Master1IpAddress1)?.GetAttributeValue("Value");
                // Octets that are missing become empty, so an absent master prints as "...".
                string ipAddressValue2 = GenericInformationConfiguration.GetParameter(Master1IpAddress2)?.GetAttributeValue("Value");
                string ipAddressValue3 = GenericInformationConfiguration.GetParameter(Master1IpAddress3)?.GetAttributeValue("Value");
                string ipAddressValue4 = GenericInformationConfiguration.GetParameter(Master1IpAddress4)?.GetAttributeValue("Value");
                WriteParameter(xmlWriter,
                    "IPMasteraddress1",
                    "IP Master address1",
                    String.Format("{0}.{1}.{2}.{3}",
                    ipAddressValue1,
                    ipAddressValue2,
                    ipAddressValue3,
                    ipAddressValue4));

                // The second master address uses the Master2 ids in the same octet order.
                ipAddressValue1 = GenericInformationConfiguration.GetParameter(Master2IpAddress1)?.GetAttributeValue("Value");
                ipAddressValue2 = GenericInformationConfiguration.GetParameter(Master2IpAddress2)?.GetAttributeValue("Value");
                ipAddressValue3 = GenericInformationConfiguration.GetParameter(Master2IpAddress3)?.GetAttributeValue("Value");
                ipAddressValue4 = GenericInformationConfiguration.GetParameter(Master2IpAddress4)?.GetAttributeValue("Value");
                WriteParameter(xmlWriter,
                    "IPMasteraddress2",
                    "IP Master address2",
                    String.Format("{0}.{1}.{2}.{3}",
                    ipAddressValue1,
                    ipAddressValue2,
                    ipAddressValue3,
                    ipAddressValue4));

                // The third master address uses the Master3 ids in the same octet order.
                ipAddressValue1 = GenericInformationConfiguration.GetParameter(Master3IpAddress1)?.GetAttributeValue("Value");
                ipAddressValue2 = GenericInformationConfiguration.GetParameter(Master3IpAddress2)?.GetAttributeValue("Value");
                ipAddressValue3 = GenericInformationConfiguration.GetParameter(Master3IpAddress3)?.GetAttributeValue("Value");
                ipAddressValue4 = GenericInformationConfiguration.GetParameter(Master3IpAddress4)?.GetAttributeValue("Value");
                WriteParameter(xmlWriter,
                    "IPMasteraddress3",
                    "IP Master address3",
                    String.Format("{0}.{1}.{2}.{3}",
                    ipAddressValue1,
                    ipAddressValue2,
                    ipAddressValue3,
                    ipAddressValue4));

            }
            // Closes the level 1 IP Master table in both branches.
            WriteGroupTableEnd(xmlWriter);
        }
        #endregion

        #region Fdr
        /// <summary>
        /// Runs after SNMP and before IP Master; its heading table is written whether or not FDR is
        /// configured.
        /// </summary>
        private void WriteFdrInformation(XmlTextWriter xmlWriter)
        {
            WriteGroupTable(xmlWriter, AtsOptimumEthernetServices.Properties.Resources.FDRConfiguration, 0);
            if (FdrConfiguration != null)
            {
                // These parameters are not null-guarded, so one that is missing throws and ends
                // the report.
                string value = FdrConfiguration.GetParameter("EnableFDR")
                    .GetAttribute("Value").AsDisplayedValue();
                // Rows use AsDisplayedValue, so enumerated FDR settings print as displayed text
                // rather than raw values.
                WriteParameter(xmlWriter, "EnableFDR", AtsOptimumEthernetServices.Properties.Resources.Print_Fast_drive_replacement, value);
                value = FdrConfiguration.GetParameter("SynchroDirection")
                    .GetAttribute("Value").AsDisplayedValue();
                WriteParameter(xmlWriter, "SynchroDirection", AtsOptimumEthernetServices.Properties.Resources.Print_Control_configuration, value);
                value = FdrConfiguration.GetParameter("SynchroMode")
                    .GetAttribute("Value").AsDisplayedValue();
                // The XML name "syncmode" differs from the parameter id SynchroMode.
                WriteParameter(xmlWriter, "syncmode", AtsOptimumEthernetServices.Properties.Resources.Print_Synchronization_mode, value);
                value = FdrConfiguration.GetParameter("AutomaticSynchroCycle")
                    .GetAttribute("Value").AsDisplayedValue();
                WriteParameter(xmlWriter, "AutomaticSynchroCycle", AtsOptimumEthernetServices.Properties.Resources.Print_Automatic_synchro_cycle, value);
            }
            // Closes the FDR table in both branches.
            WriteGroupTableEnd(xmlWriter);
        }
        #endregion
    }
}
