/*
 * Builds the XML print document for the PROFINET option board. Base-class helpers write the
 * document variables, table header and PROFINET group table; this class then adds rows for the IP
 * settings, PNU, PPO profile and MAC address, read from RamConfiguration.
 * GetProfinetCustomPrintData drives the sequence into one XmlTextWriter over a StringBuilder and
 * returns the text. Both private row writers do nothing when RamConfiguration is null. The MAC row
 * is assembled from three two-byte parameters into a hyphenated hexadecimal string.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using ATVK2Dtm.OB.Profinet.Services.Properties;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes;
using AtsOptimumEthernetServices.Print;

namespace ATVK2Dtm.OB.Profinet.Services.src.Print
{
    public class ProfinetCustomDataToPrintServiceHandler : BaseCustomDataToPrintHandler
    {
        #region constructor
        /// <summary>
        /// initialization constructor
        /// </summary>
        /// <param name="serviceOwner">device brick</param>
        /// <param name="title">service title</param>
        public ProfinetCustomDataToPrintServiceHandler(
            IDeviceBrick serviceOwner,
            string title)
            : base(serviceOwner, title)
        { }
        #endregion

        #region public method
        /// <summary>
        /// GetProfinetCustomPrintData - Gets the xml formated string that will be used to print the device DTM in FDT
        /// </summary>
        /// <returns>XML string contening the value to print for profinet P5 Option board</returns>
        public string GetProfinetCustomPrintData()
        {
            // A failed write is handed on to the caller, which then keeps its empty table rather
            // than a partial document.
            string strXmlResult = string.Empty;

            //Creates a string Builder and create a XML string with string Builder
            StringBuilder sb = new StringBuilder();

            try
            {
                using (StringWriter sw = new StringWriter(sb))
                using (XmlTextWriter xmlWriter = new XmlTextWriter(sw))
                {
                    // The order of these calls is the row order in the printed table: the specific
                    // rows follow the PROFINET group table, and the closing WriteEndElement must
                    // stay after the last row.
                    MapDocumentVariables(xmlWriter);
                    WriteTableHeader(xmlWriter);
                    WriteGroupTable(xmlWriter, Resources.Profinet, 0);
                    //specific table info
                    WriteProfinetSettingParametersInformation(xmlWriter);
                    WriteProfinetMonitoringParameters(xmlWriter);
                    //close root element
                    xmlWriter.WriteEndElement();
                }
                
                // Read only after both writers are disposed, which flushes everything the
                // XmlTextWriter buffered into sb.
                strXmlResult = sb.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            return strXmlResult;
        }
        #endregion
        #region provate methods
        /// <summary>
        /// Write Profinet info summary
        /// </summary>
        /// <param name="xmlWriter">the xmlWriter</param>
        void WriteProfinetSettingParametersInformation(XmlTextWriter xmlWriter)
        {
            #region attributes of parameters for summary
            // RamConfiguration comes from the base handler; when it is null this section adds no
            // rows and the document holds only the base-class parts.
            if (RamConfiguration != null)
            {
                //ipAssignmentMode (0 : fixed ip address, 1 : dhcp)
                var ipAssignmentMode = RamConfiguration.GetParameter("IPM").GetAttribute("Value").AsDisplayedValue();
                // The displayed value is what gets printed, while the raw value decides the branch
                // below. A raw value whose text is exactly "0" selects the IPC/IPM/IPG parameters;
                // any other value selects IPA/IPS/IPT with the DHCP labels.
                var ipAssignmentModeAttribute = RamConfiguration.GetParameter("IPM").GetAttribute("Value").AsObject();
                WriteParameter(xmlWriter, "IPassignmentmode", Resources.IpAssignmentmode, ipAssignmentMode);

                string ipAddress;

                // it is fix address
                if (ipAssignmentModeAttribute.ToString().Equals("0"))
                {
                    var IPCAddress1 = RamConfiguration.GetParameter("IPC1").GetAttribute("Value").AsString();
                    var IPCAddress2 = RamConfiguration.GetParameter("IPC2").GetAttribute("Value").AsString();
                    var IPCAddress3 = RamConfiguration.GetParameter("IPC3").GetAttribute("Value").AsString();
                    var IPCAddress4 = RamConfiguration.GetParameter("IPC4").GetAttribute("Value").AsString();
                    // IP Address
                    ipAddress = string.Format("{0}.{1}.{2}.{3}", IPCAddress1, IPCAddress2, IPCAddress3, IPCAddress4);
                    WriteParameter(xmlWriter, "ipaddress", Resources.IPAddress, ipAddress);

                    // The four octet locals are reused for the mask and then the gateway, so each
                    // group is reread in full before its Format call.
                    IPCAddress1 = RamConfiguration.GetParameter("IPM1").GetAttribute("Value").AsString();
                    IPCAddress2 = RamConfiguration.GetParameter("IPM2").GetAttribute("Value").AsString();
                    IPCAddress3 = RamConfiguration.GetParameter("IPM3").GetAttribute("Value").AsString();
                    IPCAddress4 = RamConfiguration.GetParameter("IPM4").GetAttribute("Value").AsString();
                    // IP Mask Address
                    var ipMaskAddress = string.Format("{0}.{1}.{2}.{3}", IPCAddress1, IPCAddress2, IPCAddress3, IPCAddress4);
                    WriteParameter(xmlWriter, "subnetmask", Resources.IPMask, ipMaskAddress);

                    IPCAddress1 = RamConfiguration.GetParameter("IPG1").GetAttribute("Value").AsString();
                    IPCAddress2 = RamConfiguration.GetParameter("IPG2").GetAttribute("Value").AsString();
                    IPCAddress3 = RamConfiguration.GetParameter("IPG3").GetAttribute("Value").AsString();
                    IPCAddress4 = RamConfiguration.GetParameter("IPG4").GetAttribute("Value").AsString();
                    // IP Gateway Address
                    var ipGateAddress = string.Format("{0}.{1}.{2}.{3}", IPCAddress1, IPCAddress2, IPCAddress3, IPCAddress4);
                    WriteParameter(xmlWriter, "gatewayaddress", Resources.IPGate, ipGateAddress);
                }
                // it is DHCP address
                else
                {
                    var IPCAddress1 = RamConfiguration.GetParameter("IPA1").GetAttribute("Value").AsString();
                    var IPCAddress2 = RamConfiguration.GetParameter("IPA2").GetAttribute("Value").AsString();
                    var IPCAddress3 = RamConfiguration.GetParameter("IPA3").GetAttribute("Value").AsString();
                    var IPCAddress4 = RamConfiguration.GetParameter("IPA4").GetAttribute("Value").AsString();
                    // IP Address
                    ipAddress = string.Format("{0}.{1}.{2}.{3}", IPCAddress1, IPCAddress2, IPCAddress3, IPCAddress4);
                    // Both branches write the same row ids (ipaddress, subnetmask, gatewayaddress)
                    // and differ only in source parameters and labels, so the table has the same
                    // shape in either mode.
                    WriteParameter(xmlWriter, "ipaddress", Resources.IPAddressDHCP, ipAddress);

                    IPCAddress1 = RamConfiguration.GetParameter("IPS1").GetAttribute("Value").AsString();
                    IPCAddress2 = RamConfiguration.GetParameter("IPS2").GetAttribute("Value").AsString();
                    IPCAddress3 = RamConfiguration.GetParameter("IPS3").GetAttribute("Value").AsString();
                    IPCAddress4 = RamConfiguration.GetParameter("IPS4").GetAttribute("Value").AsString();
                    // IP Mask Address
                    var ipMaskAddress = string.Format("{0}.{1}.{2}.{3}", IPCAddress1, IPCAddress2, IPCAddress3, IPCAddress4);
                    WriteParameter(xmlWriter, "subnetmask", Resources.IPMaskDHCP, ipMaskAddress);

                    IPCAddress1 = RamConfiguration.GetParameter("IPT1").GetAttribute("Value").AsString();
                    IPCAddress2 = RamConfiguration.GetParameter("IPT2").GetAttribute("Value").AsString();
                    IPCAddress3 = RamConfiguration.GetParameter("IPT3").GetAttribute("Value").AsString();
                    IPCAddress4 = RamConfiguration.GetParameter("IPT4").GetAttribute("Value").AsString();
                    // IP Gateway Address
                    var ipGateAddress = string.Format("{0}.{1}.{2}.{3}", IPCAddress1, IPCAddress2, IPCAddress3, IPCAddress4);
                    WriteParameter(xmlWriter, "gatewayaddress", Resources.IPGateDHCP, ipGateAddress);
                }

                //PNU : profinet Node Utility
                var pnu = RamConfiguration.GetParameter("PNU").GetAttribute("Value").AsDisplayedValue();
                // Written after the address rows in both modes, using the displayed value.
                WriteParameter(xmlWriter, "pnu", Resources.PNU, pnu);
            }
            #endregion
        }

        /// <summary>
        /// Adds the PPO profile and MAC address rows after the settings rows and, like the settings
        /// writer, emits nothing when RamConfiguration is null.
        /// </summary>
        void WriteProfinetMonitoringParameters(XmlTextWriter xmlWriter)
        {
            #region attributes of parameters for summary
            if (RamConfiguration != null)
            {
                // PPO profile
                var profile = RamConfiguration.GetParameter("PRFL").GetAttribute("Value").AsDisplayedValue();
                WriteParameter(xmlWriter, "ppoprofile", Resources.PPOProfile, profile);

                // MAC address
                WriteParameter(xmlWriter, "macAddress", Resources.MacAddress, GetMacAddressValueFromModel());
            }
            #endregion
        }

         /// <summary>
        /// Returns value of mac address paramater.
        /// </summary>
        /// <returns>The mac address</returns>
        private string GetMacAddressValueFromModel()
        {
            // Six bytes, all zero at first, with each MAC parameter filling two of them. A missing
            // parameter or Value attribute leaves its pair as 00.
            byte[] mac = new byte[6];

            // Get the parameters or the groups of parameters
            IParameter macAddress1Param = RamConfiguration.GetParameter("MAC1");
            IParameter macAddress2Param = RamConfiguration.GetParameter("MAC2");
            IParameter macAddress3Param = RamConfiguration.GetParameter("MAC3");

            // parameters access
            if (macAddress1Param != null)
            {
                // Only the first two bytes returned by AsBytes are copied: to offset 0 here, 2 for
                // MAC2 and 4 for MAC3. A value shorter than two bytes makes Array.Copy throw.
                IExtendedAttribute tiBusTimeoutPresetAttribute = macAddress1Param.GetAttribute("Value");
                if (tiBusTimeoutPresetAttribute != null)
                {
                    // cast the value in the format of the wanted parameters
                    Array.Copy(tiBusTimeoutPresetAttribute.AsBytes(), 0, mac, 0, 2);
                }
            }

            if (macAddress2Param != null)
            {
                // Same two-byte copy, landing at offset 2.
                IExtendedAttribute twoWireModeAttribute = macAddress2Param.GetAttribute("Value");
                if (twoWireModeAttribute != null)
                {
                    // cast the value in the format of the wanted parameters
                    Array.Copy(twoWireModeAttribute.AsBytes(), 0, mac, 2, 2);
                }
            }

            if (macAddress3Param != null)
            {
                IExtendedAttribute busTimeoutBehaviorAttribute = macAddress3Param.GetAttribute("Value");
                if (busTimeoutBehaviorAttribute != null)
                {
                    // cast the value in the format of the wanted parameters
                    Array.Copy(busTimeoutBehaviorAttribute.AsBytes(), 0, mac, 4, 2);
                }
            }

            // BitConverter.ToString renders each byte as two uppercase hex digits joined by
            // hyphens. Bytes 01 02 0A 0B 0C 0D give "01-02-0A-0B-0C-0D", and a configuration with
            // none of the MAC parameters gives "00-00-00-00-00-00".
            return BitConverter.ToString(mac);
        }
        #endregion
    }
}
