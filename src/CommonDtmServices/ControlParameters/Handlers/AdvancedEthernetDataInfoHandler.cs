/*
 * Handles the Ethernet settings kept in the IC11–IC14, IG11–IG14 and IM11–IM14 RAM parameters,
 * with IM10 as the IP mode, and reuses the base class's lazy lookups and write helpers. Initialize
 * adds to the base setup by fetching the OB1 fieldbus and fieldbus-address attributes from the
 * system topology. GetEthernetInfoFromProject reads the codes into an EthernetInfo.
 * UpdateEthernetParameters, reached through UpdateParameterModel, writes a control-parameter
 * dictionary back, marks OB1 as the Ethernet fieldbus and clears the embedded entries.
 * IsEthernetOptionCardPresent tests the OB1 name in the device topology.
 */
using System;
using System.Collections.Generic;
using CommonDtmServices.Properties;
using CommonDtmShared.Ethernet;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmServices.ControlParameters.Handlers
{
    /// <summary>
    /// Advanced ethernet data info handler class
    /// </summary>
    public class AdvancedEthernetDataInfoHandler : BaseEthernetDataInfoHandler
    {
        /// <summary>
        /// CurrentOB1Fieldbus
        /// </summary>
        private const string Ob1Fieldbus = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#OB1_Identification|ATB#OB1_Fieldbus";

        /// <summary>
        /// CurrentOB1FieldbusAddress
        /// </summary>
        private const string Ob1FieldbusAddress = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#OB1_Identification|ATB#OB1_FieldbusAddress";

        /// <summary>
        /// Initializes a new instance of the <see cref="AdvancedEthernetDataInfoHandler" /> class.
        /// </summary>
        /// <param name="systemBrick">System Brick</param>
        public AdvancedEthernetDataInfoHandler(SystemDeviceBrick systemBrick) : base(systemBrick)
        {
            // List order is field order: WriteIpAddressParameters writes the first dotted field to
            // IC11, the second to IC12, and so on.
            this.IpCodes = new List<string> { "IC11", "IC12", "IC13", "IC14" };
            this.GatewayIpCodes = new List<string> { "IG11", "IG12", "IG13", "IG14" };
            this.SubnetCodes = new List<string> { "IM11", "IM12", "IM13", "IM14" };
            // IM10 holds the IP mode that UpdateDhcpEnabled writes and GetEthernetInfoFromProject
            // reads back.
            this.IpModeCode = "IM10";
        }

        /// <summary>
        /// Initialize the base ethernet data info handler
        /// </summary>
        /// <returns>True or False</returns>
        public override bool Initialize()
        {
            bool isInitialized = true;

            try
            {
                // The base call fetches the embedded fieldbus attributes that
                // UpdateMyDeviceTabInformation later empties, and it catches its own exceptions.
                base.Initialize();
                // Without the system brick or its port, the OB1 attributes stay null and true is
                // still returned. The later null-conditional writes skip null attributes.
                if (this.SystemPmBrick != null && this.SystemPmBrick.parameterManagerPort != null)
                {
                    this.ObCurrentFieldBus = this.SystemPmBrick?.parameterManagerPort?.GetAttribute(Ob1Fieldbus);
                    this.ObCurrentFieldBusAddress = this.SystemPmBrick?.parameterManagerPort?.GetAttribute(Ob1FieldbusAddress);
                    this.ObNewFieldBus = this.SystemPmBrick?.parameterManagerPort?.GetAttribute(Ob1Fieldbus);
                    this.ObNewFieldBusAddress = this.SystemPmBrick?.parameterManagerPort?.GetAttribute(Ob1FieldbusAddress);
                }
            }
            catch
            {
                // Only an exception while fetching yields false.
                isInitialized = false;
            }

            return isInitialized;
        }

        /// <summary>
        /// Gets the parameters from project
        /// </summary>
        /// <returns>Ethermet info</returns>
        public override EthernetInfo GetEthernetInfoFromProject()
        {
            var ethernetInfo = new EthernetInfo();

            try
            {
                // A missing parameter or attribute anywhere below throws, and the catch returns
                // the info filled up to that point, for example a name but no addresses.
                ethernetInfo.DeviceName = this.DeviceNameDataHandler.GetDeviceNameFromModel();

                var ipModeAttribute = this.RamConfiguration.GetParameter(this.IpModeCode).GetAttribute("Value");
                // The cast unboxes, so the attribute must hold a boxed short. Any other type
                // throws, which leaves the mode label and all address fields unset.
                ethernetInfo.IPMode = (short)ipModeAttribute.AsObject();
                ethernetInfo.IPModeLabel = ipModeAttribute.AsDisplayedValue();

                var ic11 = this.RamConfiguration.GetParameter("IC11").GetAttribute("Value").AsString();
                var ic12 = this.RamConfiguration.GetParameter("IC12").GetAttribute("Value").AsString();
                var ic13 = this.RamConfiguration.GetParameter("IC13").GetAttribute("Value").AsString();
                var ic14 = this.RamConfiguration.GetParameter("IC14").GetAttribute("Value").AsString();
                ethernetInfo.IPAddess = ic11 + "." + ic12 + "." + ic13 + "." + ic14;

                var im11 = this.RamConfiguration.GetParameter("IM11").GetAttribute("Value").AsString();
                var im12 = this.RamConfiguration.GetParameter("IM12").GetAttribute("Value").AsString();
                var im13 = this.RamConfiguration.GetParameter("IM13").GetAttribute("Value").AsString();
                var im14 = this.RamConfiguration.GetParameter("IM14").GetAttribute("Value").AsString();
                ethernetInfo.SubnetMask = im11 + "." + im12 + "." + im13 + "." + im14;

                var ig11 = this.RamConfiguration.GetParameter("IG11").GetAttribute("Value").AsString();
                var ig12 = this.RamConfiguration.GetParameter("IG12").GetAttribute("Value").AsString();
                var ig13 = this.RamConfiguration.GetParameter("IG13").GetAttribute("Value").AsString();
                var ig14 = this.RamConfiguration.GetParameter("IG14").GetAttribute("Value").AsString();
                ethernetInfo.Gateway = ig11 + "." + ig12 + "." + ig13 + "." + ig14;
            }
            catch
            {
            }

            return ethernetInfo;
        }

        /// <summary>
        /// Updates the ethernet parameters
        /// </summary>
        /// <param name="ethernetParameters">Ethernet Parameters</param>
        protected override void UpdateEthernetParameters(Dictionary<string, string> ethernetParameters)
        { 
            try
            {
                // All five keys are read before any write, so a missing key throws
                // KeyNotFoundException and leaves the model unchanged. The catch here means
                // UpdateParameterModel still reports true.
                var ip = ethernetParameters["IPAddress"];
                var gateway = ethernetParameters["GatewayAddress"];
                var subnet = ethernetParameters["Subnet"];
                var dhcpEnabled = ethernetParameters["DHCPEnabled"];
                var deviceName = ethernetParameters["DeviceName"];

                // The OB1 topology entries are set before the RAM writes. Each write helper
                // catches its own errors, so the later steps still run if one of them fails.
                this.UpdateMyDeviceTabInformation(ip);
                this.WriteIpAddressParameters(this.IpCodes, ip);
                this.WriteIpAddressParameters(this.GatewayIpCodes, gateway);
                this.WriteIpAddressParameters(this.SubnetCodes, subnet);
                this.UpdateDeviceName(deviceName);
                // Any DHCPEnabled text other than "true", ignoring case, selects the non-DHCP
                // mode.
                this.UpdateDhcpEnabled(this.IpModeCode, dhcpEnabled);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Checks ethernet option card installed or not
        /// </summary>
        /// <returns>True or false</returns>
        public bool IsEthernetOptionCardPresent()
        {
            var isOptionCardPresent = false;
            try
            {
                // This is a prefix match on the OB1 name. Any exception, including a failed cast
                // of the brick in IsBoardUsed, leaves the result false.
                isOptionCardPresent = this.IsBoardUsed("EtherNet/IP - ModbusTCP");
            }
            catch
            {
            }

            return isOptionCardPresent;
        }

        /// <summary>
        /// For My Device Tab
        /// </summary>
        /// <param name="ipAddress">IpAddress in string</param>
        private void UpdateMyDeviceTabInformation(string ipAddress)
        {
            // Current and new OB1 entries both get the EtherNetIP and Modbus_TCP labels joined by
            // a slash, plus the IP. The embedded entries are emptied, the reverse of what the
            // embedded handler does.
            this.ObCurrentFieldBus?.ChangeFrom(this, Resources.EtherNetIP + "/" + Resources.Modbus_TCP);
            this.ObCurrentFieldBusAddress?.ChangeFrom(this, ipAddress);
            this.ObNewFieldBus?.ChangeFrom(this, Resources.EtherNetIP + "/" + Resources.Modbus_TCP);
            this.ObNewFieldBusAddress?.ChangeFrom(this, ipAddress);

            // Embedded attributes are null when Initialize was not run or found no system port;
            // those writes are then skipped.
            if (this.EmbeddedFieldBus != null)
            {
                this.EmbeddedFieldBus.ChangeFrom(this, string.Empty);
            }

            if (this.EmbeddedFieldBusAddress != null)
            {
                this.EmbeddedFieldBusAddress.ChangeFrom(this, string.Empty);
            }

            if (this.EmbeddedNewFieldBus != null)
            {
                this.EmbeddedNewFieldBus.ChangeFrom(this, string.Empty);
            }

            if (this.EmbeddedNewFieldBusAddress != null)
            {
                this.EmbeddedNewFieldBusAddress.ChangeFrom(this, string.Empty);
            }
        }

        /// <summary>
        /// Check the board used status
        /// </summary>
        /// <param name="boardType">type of option card ('EtherNetIP' or 'Modbus'</param>
        /// <returns>True or False</returns>
        private bool IsBoardUsed(string boardType)
        {
            var isOPCardUsed = false;
            // The cast to DeviceBrick throws when the system brick is of another type. The
            // null-conditional chain only guards against null values.
            var param = ((DeviceBrick)this.SystemDeviceBrick)?.ParametersManager?.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB1_Current|PRM#OB1_Identification|ATB#OB1_Name");
            var data = param?.AsString();

            // StartsWith here is case-sensitive. A missing attribute or a null name gives false.
            if (data != null && data.StartsWith(boardType))
            {
                isOPCardUsed = true;
            }

            return isOPCardUsed;
        }
    }
}
