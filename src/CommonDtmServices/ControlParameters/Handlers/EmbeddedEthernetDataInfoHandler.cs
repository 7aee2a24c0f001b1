/*
 * Handles the Ethernet settings of the drive's embedded port, held in the IC01–IC04, IG01–IG04 and
 * IM01–IM04 RAM parameters with IM00 as the IP mode. The work is done by the base class's lazy
 * lookups and write helpers. GetEthernetInfoFromProject reads those codes into an EthernetInfo.
 * UpdateEthernetParameters, reached through UpdateParameterModel, writes a control-parameter
 * dictionary back: it marks the embedded fieldbus with the protocol label and IP and empties the
 * OB1 entries. The protocol label comes from the environment model's current communication
 * protocol.
 */
using System;
using System.Collections.Generic;
using CommonDtmServices.Properties;
using CommonDtmShared.Ethernet;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace CommonDtmServices.ControlParameters.Handlers
{
    /// <summary>
    /// Embedded ethernet data info handler class
    /// </summary>
    public class EmbeddedEthernetDataInfoHandler : BaseEthernetDataInfoHandler
    {
        /// <summary>
        /// CurrentCommProtocol
        /// </summary>
        private const string CurrentCommProtocol = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentCommProtocol";

        /// <summary>
        /// EthernetIp
        /// </summary>
        private const string EthernetIpId = "6cd80f51-019d-4e60-aeac-b10144943b4b";

        /// <summary>
        /// ModbusTcp
        /// </summary>
        private const string ModbusTcpId = "59629a41-285f-11db-a98b-0800200c9a66";

        /// <summary>
        /// Initializes a new instance of the <see cref="EmbeddedEthernetDataInfoHandler" /> class.
        /// </summary>
        /// <param name="systemBrick">System Brick</param>
        public EmbeddedEthernetDataInfoHandler(SystemDeviceBrick systemBrick) : base(systemBrick)
        {
            // List order is field order: WriteIpAddressParameters writes the first dotted field to
            // IC01, the second to IC02, and so on.
            this.IpCodes = new List<string>
            {
                "IC01",
                "IC02",
                "IC03",
                "IC04"
            };
            this.GatewayIpCodes = new List<string>
            {
                "IG01",
                "IG02",
                "IG03",
                "IG04"
            };
            this.SubnetCodes = new List<string>
            {
                "IM01",
                "IM02",
                "IM03",
                "IM04"
            };
            // IM00 holds the IP mode that UpdateDhcpEnabled writes and GetEthernetInfoFromProject
            // reads back.
            this.IpModeCode = "IM00";
        }

        /// <summary>
        /// Gets the ethernet parameters from project
        /// </summary>
        /// <returns>Ethernet Info</returns>
        public override EthernetInfo GetEthernetInfoFromProject()
        {
            var ethernetInfo = new EthernetInfo();

            try
            {
                // A missing parameter or attribute anywhere below throws, and the catch returns
                // the info filled up to that point, for example a name and mode but no addresses.
                ethernetInfo.DeviceName = this.DeviceNameDataHandler.GetDeviceNameFromModel();

                var ipModeAttribute = this.RamConfiguration.GetParameter(this.IpModeCode).GetAttribute("Value");
                // The cast unboxes, so the attribute must hold a boxed short. Any other type
                // throws and leaves the label and all address fields unset.
                ethernetInfo.IPMode = (short)ipModeAttribute.AsObject();
                ethernetInfo.IPModeLabel = ipModeAttribute.AsDisplayedValue();

                var ic01 = this.RamConfiguration.GetParameter("IC01").GetAttribute("Value").AsString();
                var ic02 = this.RamConfiguration.GetParameter("IC02").GetAttribute("Value").AsString();
                var ic03 = this.RamConfiguration.GetParameter("IC03").GetAttribute("Value").AsString();
                var ic04 = this.RamConfiguration.GetParameter("IC04").GetAttribute("Value").AsString();
                ethernetInfo.IPAddess = ic01 + "." + ic02 + "." + ic03 + "." + ic04;

                var im01 = this.RamConfiguration.GetParameter("IM01").GetAttribute("Value").AsString();
                var im02 = this.RamConfiguration.GetParameter("IM02").GetAttribute("Value").AsString();
                var im03 = this.RamConfiguration.GetParameter("IM03").GetAttribute("Value").AsString();
                var im04 = this.RamConfiguration.GetParameter("IM04").GetAttribute("Value").AsString();
                ethernetInfo.SubnetMask = im01 + "." + im02 + "." + im03 + "." + im04;

                var ig01 = this.RamConfiguration.GetParameter("IG01").GetAttribute("Value").AsString();
                var ig02 = this.RamConfiguration.GetParameter("IG02").GetAttribute("Value").AsString();
                var ig03 = this.RamConfiguration.GetParameter("IG03").GetAttribute("Value").AsString();
                var ig04 = this.RamConfiguration.GetParameter("IG04").GetAttribute("Value").AsString();
                ethernetInfo.Gateway = ig01 + "." + ig02 + "." + ig03 + "." + ig04;
            }
            catch
            {
            }

            return ethernetInfo;
        }

        /// <summary>
        /// Updates ethernet parameters
        /// </summary>
        /// <param name="ethernetParameters">Ethernet paarameters</param>
        protected override void UpdateEthernetParameters(Dictionary<string, string> ethernetParameters)
        {
            // All five keys are read before any write, so a missing key throws
            // KeyNotFoundException and nothing changes. With no catch here, UpdateParameterModel
            // catches it and returns false.
            var ip = ethernetParameters["IPAddress"];
            var gateway = ethernetParameters["GatewayAddress"];
            var subnet = ethernetParameters["Subnet"];
            var dhcpEnabled = ethernetParameters["DHCPEnabled"];
            var deviceName = ethernetParameters["DeviceName"];

            // Any exception raised while reading the protocol also reaches UpdateParameterModel
            // before any write.
            var selectedProtocol = this.GetSelectedProtocol();

            // Current and new embedded entries get the protocol label and the IP, while the OB1
            // entries are emptied, the reverse of the advanced handler. Null attributes are
            // skipped.
            this.EmbeddedFieldBus?.ChangeFrom(this, selectedProtocol);
            this.EmbeddedFieldBusAddress?.ChangeFrom(this, ip);
            this.EmbeddedNewFieldBus?.ChangeFrom(this, selectedProtocol);
            this.EmbeddedNewFieldBusAddress?.ChangeFrom(this, ip);

            this.ObCurrentFieldBus?.ChangeFrom(this, string.Empty);
            this.ObCurrentFieldBusAddress?.ChangeFrom(this, string.Empty);
            this.ObNewFieldBus?.ChangeFrom(this, string.Empty);
            this.ObNewFieldBusAddress?.ChangeFrom(this, string.Empty);

            // The RAM writes run in the order IP, gateway, subnet, name and mode. Each helper
            // catches its own errors, so a failure in one step does not stop the next.
            this.WriteIpAddressParameters(this.IpCodes, ip);
            this.WriteIpAddressParameters(this.GatewayIpCodes, gateway);
            this.WriteIpAddressParameters(this.SubnetCodes, subnet);
            this.UpdateDeviceName(deviceName);
            this.UpdateDhcpEnabled(this.IpModeCode, dhcpEnabled);
        }

        /// <summary>
        /// Gets the selected protocol
        /// </summary>
        /// <returns>Selected Protocol</returns>
        private string GetSelectedProtocol()
        {
            // This default, both resource labels joined by a slash, is kept when the environment
            // value is missing or empty, or matches neither id.
            var selectedProtocol = Resources.EtherNetIP + "/" + Resources.Modbus_TCP;

            // A null EnvironmentPmBrick gives a null attribute, which keeps the default.
            IAttribute attribute = this.EnvironmentPmBrick?.parameterManagerPort.GetAttribute(CurrentCommProtocol);
            if (attribute != null)
            {
                var currentCommProtocol = attribute.AsString();
                if (!string.IsNullOrEmpty(currentCommProtocol))
                {
                    // The comparison ignores case. A match on ModbusTcpId or EthernetIpId selects
                    // the label of that single protocol.
                    if (currentCommProtocol.Equals(ModbusTcpId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        selectedProtocol = Resources.Modbus_TCP;
                    }
                    else if (currentCommProtocol.Equals(EthernetIpId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        selectedProtocol = Resources.EtherNetIP;
                    }
                }
            }

            return selectedProtocol;
        }
    }
}
