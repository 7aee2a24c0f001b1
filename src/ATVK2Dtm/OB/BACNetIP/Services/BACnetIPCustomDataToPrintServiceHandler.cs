/*
 * Builds the XML print table of a BACnet/IP device's network and protocol settings.
 * CustomDataToPrint creates a new handler with a title for each request and then calls
 * GetBACnetIPCustomPrintData. That method streams XML into a StringBuilder in a fixed order:
 * document variables, table header, one group table, then one parameter row per setting read from
 * RamConfiguration. Which parameters supply the address, mask and gateway rows depends on the
 * assignment-mode value. Any exception while writing reaches the caller.
 */
using System;
using System.Text;

using System.Xml;
using System.IO;

using CommonParameterTemplates;
using ParametersManager.Valorizations.Attributes;

using RENLAVO.SysDev.Architecture;

using AtsOptimumEthernetServices.Print;
using ATVK2Dtm.OB.BACNetIP.Services.Properties;

namespace ATVK2Dtm.OB.BACNetIP.Services
{
    /// <summary>
    /// Keeps no state of its own. Owner, title, RamConfiguration and the write helpers all come
    /// from the base class, so a new instance per request needs no reset.
    /// </summary>
    public class BACnetIPCustomDataToPrintServiceHandler : BaseCustomDataToPrintHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BACnetIPCustomDataToPrintServiceHandler"/> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        /// <param name="title">The title.</param>
        public BACnetIPCustomDataToPrintServiceHandler(IDeviceBrick serviceOwner, string title)
            : base(serviceOwner, title)
        {
        }

        /// <summary>
        /// Gets the custom data contents to print for BACnetIP device.
        /// </summary>
        /// <returns>The custom data contents in BACnetIP format</returns>
        public string GetBACnetIPCustomPrintData()
        {
            // A failed write is handed on to the caller, which then keeps its empty table rather
            // than partial XML.
            string result = string.Empty;

            // The StringWriter writes into this builder. The builder is only read once both
            // writers are disposed, by which point the XmlTextWriter has flushed all buffered text
            // into it.
            StringBuilder xmlResult = new StringBuilder();
            try
            {
                using (StringWriter stringWriter = new StringWriter(xmlResult))
                {
                    using (XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter))
                    {
                        // Document variables and the table header go first, then the group rows.
                        // The parameter rows are written after the group, so in output order they
                        // fall under it.
                        MapDocumentVariables(xmlWriter);
                        WriteTableHeader(xmlWriter);

                        WriteGroupTable(xmlWriter, Resources.BACnetIp, 0);
                        WriteBACnetSettingParametersInformation(xmlWriter);

                        // Closes the innermost element still open on the writer. If no element is
                        // open, XmlTextWriter throws InvalidOperationException, and that exception
                        // goes out through the rethrow below.
                        xmlWriter.WriteEndElement();
                    }
                }

                // Read after the using blocks close, so the text is complete. On the normal path
                // this is the only assignment, so the method never returns the empty initial
                // value.
                result = xmlResult.ToString();
            }
            catch (Exception)
            {
                // A bare throw rethrows the same exception with its original stack trace, so this
                // catch leaves behaviour as if there were no try at all.
                throw;
            }

            return result;
        }

        /// <summary>
        /// Writes the information of Bacnet/IP parameters.
        /// </summary>
        private void WriteBACnetSettingParametersInformation(XmlTextWriter xmlWriter)
        {
            // With no RamConfiguration, no parameter rows are written, and the table holds only
            // the header and group rows.
            if (RamConfiguration != null)
            {
                // Bacnet/IP Assignement Mode
                string ipassignmentmodeDisplayedValue = RamConfiguration.GetParameter("IPM").GetAttribute("Value").AsDisplayedValue();
                // The raw value is read separately from the displayed text because the branch
                // below is chosen on the stored value, not on its localized display.
                object ipassignmentmodeValue = RamConfiguration.GetParameter("IPM").GetAttribute("Value").AsObject();
                // Each row pairs a fixed id string with a label from Resources and the displayed
                // value.
                this.WriteParameter(xmlWriter, "IPassignmentmode", Resources.IpAssignmentmode, ipassignmentmodeDisplayedValue);

                // Only a raw value whose text is exactly "0" takes the first branch; for example 1
                // or 2 both take the else branch. If AsObject returns null, ToString throws and
                // the whole build fails.
                if (ipassignmentmodeValue.ToString().Equals("0"))
                {
                    // IP address
                    string ip1Value = RamConfiguration.GetParameter("IPC1").GetAttribute("Value").AsString();
                    string ip2Value = RamConfiguration.GetParameter("IPC2").GetAttribute("Value").AsString();
                    string ip3Value = RamConfiguration.GetParameter("IPC3").GetAttribute("Value").AsString();
                    string ip4Value = RamConfiguration.GetParameter("IPC4").GetAttribute("Value").AsString();
                    this.WriteParameter(xmlWriter, "ipaddress", Resources.IPAddress, $"{ip1Value}.{ip2Value}.{ip3Value}.{ip4Value}");

                    // IP mask
                    ip1Value = RamConfiguration.GetParameter("IPM1").GetAttribute("Value").AsString();
                    ip2Value = RamConfiguration.GetParameter("IPM2").GetAttribute("Value").AsString();
                    ip3Value = RamConfiguration.GetParameter("IPM3").GetAttribute("Value").AsString();
                    ip4Value = RamConfiguration.GetParameter("IPM4").GetAttribute("Value").AsString();
                    // Same four-part join as the address, read from the IPM1 to IPM4 parameters.
                    this.WriteParameter(xmlWriter, "subnetmask", Resources.IPMask, $"{ip1Value}.{ip2Value}.{ip3Value}.{ip4Value}");

                    // IP gate
                    ip1Value = RamConfiguration.GetParameter("IPG1").GetAttribute("Value").AsString();
                    ip2Value = RamConfiguration.GetParameter("IPG2").GetAttribute("Value").AsString();
                    ip3Value = RamConfiguration.GetParameter("IPG3").GetAttribute("Value").AsString();
                    ip4Value = RamConfiguration.GetParameter("IPG4").GetAttribute("Value").AsString();
                    // Same join for the gateway, from IPG1 to IPG4.
                    this.WriteParameter(xmlWriter, "gatewayaddress", Resources.IPGate, $"{ip1Value}.{ip2Value}.{ip3Value}.{ip4Value}");
                }
                else
                {
                    // IP address
                    string ip1Value = RamConfiguration.GetParameter("IPA1").GetAttribute("Value").AsString();
                    string ip2Value = RamConfiguration.GetParameter("IPA2").GetAttribute("Value").AsString();
                    string ip3Value = RamConfiguration.GetParameter("IPA3").GetAttribute("Value").AsString();
                    string ip4Value = RamConfiguration.GetParameter("IPA4").GetAttribute("Value").AsString();
                    // This branch reads a different set of parameters (IPA, IPS, IPT) and uses the
                    // DHCP label variants. The row ids stay the same as in the first branch, so
                    // either way the output has one ipaddress, subnetmask and gatewayaddress row.
                    this.WriteParameter(xmlWriter, "ipaddress", Resources.IPAddressDHCP, $"{ip1Value}.{ip2Value}.{ip3Value}.{ip4Value}");

                    // IP mask
                    ip1Value = RamConfiguration.GetParameter("IPS1").GetAttribute("Value").AsString();
                    ip2Value = RamConfiguration.GetParameter("IPS2").GetAttribute("Value").AsString();
                    ip3Value = RamConfiguration.GetParameter("IPS3").GetAttribute("Value").AsString();
                    ip4Value = RamConfiguration.GetParameter("IPS4").GetAttribute("Value").AsString();
                    this.WriteParameter(xmlWriter, "subnetmask", Resources.IPMaskDHCP, $"{ip1Value}.{ip2Value}.{ip3Value}.{ip4Value}");

                    // IP gate
                    ip1Value = RamConfiguration.GetParameter("IPT1").GetAttribute("Value").AsString();
                    ip2Value = RamConfiguration.GetParameter("IPT2").GetAttribute("Value").AsString();
                    ip3Value = RamConfiguration.GetParameter("IPT3").GetAttribute("Value").AsString();
                    ip4Value = RamConfiguration.GetParameter("IPT4").GetAttribute("Value").AsString();
                    this.WriteParameter(xmlWriter, "gatewayaddress", Resources.IPGateDHCP, $"{ip1Value}.{ip2Value}.{ip3Value}.{ip4Value}");
                }

                // Bacnet master mode
                string BAIMDisplayedValue = RamConfiguration.GetParameter("BAIM").GetAttribute("Value").AsDisplayedValue();
                this.WriteParameter(xmlWriter, "BAIM", Resources.IPMasterMode, BAIMDisplayedValue);

                // instance number
                string BAXPDisplayedValue = RamConfiguration.GetParameter("BAXP").GetAttribute("Value").AsDisplayedValue();
                this.WriteParameter(xmlWriter, "BAXP", Resources.IpInstanceNumber, BAXPDisplayedValue);

                // udp port
                string BAIUDisplayedValue = RamConfiguration.GetParameter("BAIU").GetAttribute("Value").AsDisplayedValue();
                this.WriteParameter(xmlWriter, "BAIU", Resources.IPUDPPort, BAIUDisplayedValue);

                // timeout
                string BATTDisplayedValue = (RamConfiguration.GetParameter("BATT") as DeviceParameter)?.DisplayedValue;
                this.WriteParameter(xmlWriter, "BATT", Resources.IPTimeout, BATTDisplayedValue);

                // Timeout mode
                string BATMDisplayedValue = RamConfiguration.GetParameter("BATM").GetAttribute("Value").AsDisplayedValue();
                this.WriteParameter(xmlWriter, "BATM", Resources.IPTimeOutMode, BATMDisplayedValue);

                // Apdu retries
                string APRIDisplayedValue = RamConfiguration.GetParameter("APRI")?.GetAttribute("Value").AsDisplayedValue();
                this.WriteParameter(xmlWriter, "APRI", Resources.APDURetries, APRIDisplayedValue);

                // APDU timeout
                string APTIDisplayedValue = (RamConfiguration.GetParameter("APTI") as DeviceParameter).DisplayedValue;
                this.WriteParameter(xmlWriter, "APTI", Resources.APDUTimeout, APTIDisplayedValue);

                // Apdu segment timeout
                string APSIDisplayedValue = (RamConfiguration.GetParameter("APSI") as DeviceParameter).DisplayedValue;
                // The last row written. After it, control returns and the end element is written.
                this.WriteParameter(xmlWriter, "APSI", Resources.APDUSegmentTimeout, APSIDisplayedValue);
            }
        }
    }
}
