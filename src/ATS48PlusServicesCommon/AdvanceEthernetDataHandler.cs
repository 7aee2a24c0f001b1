namespace ATS48PlusServicesCommon
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using ArchitectureLayer.Architecture;
    using ArchitectureLayer.Kernel;
    using CommonDtmShared.Common;
    using CommonDtmShared.Ethernet;
    using Ats48PlusSystemServices;
    using ParametersManager.Valorizations;
    using ParametersManager.Valorizations.Configurations;
    using ParametersManager.Architecture;
    using ParametersManager.Valorizations.Parameters;
    using ParametersManager.Valorizations.Attributes;
    using System.Xml;
    using RENLAVO.SysDev.Architecture;
    using ParametersManager.Valorizations.Groups;

    /// <summary>
    /// When there is no ethernet board connected with the drive, advance feature will be disabaled.
    /// This class will be used to check ethernet board existance.
    /// </summary>
    public class AdvanceEthernetDataHandler
    {
        #region Fields

        private const string DeviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        private const string SystemModuleElementId = "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel";
        private const string EnvironmentModuleElementId = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private const string ValueAttribute = "Value";
        private const string EditingAttribute = "editing";
        private readonly IDeviceBrick deviceBrick;
        private IConfiguration ramConfiguration;
        private readonly SystemDeviceBrick systemDeviceBrick;
        private readonly ActionRequestHandler actionRequestHandler;
        private IAttribute obCurrentFieldBus;
        private IAttribute obCurrentFieldBusAddress;
        private IAttribute obNewFieldBus;
        private IAttribute obNewFieldBusAddress;
        private ParametersManagerBrick pmBrick;
        private ParametersManagerBrick systemPmBrick;
        private ParametersManagerBrick environmentPmBrick;
        
        #endregion

        #region ctor

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="systemDeviceBrick">system dr device</param>
        public AdvanceEthernetDataHandler(DeviceBrick systemDeviceBrick)
        {
            this.deviceBrick = systemDeviceBrick; //the arguments of get Etherent is the system device
            // The root of the passed device brick must be a SystemDeviceBrick. If it is not, every
            // lazy property below throws when first read.
            this.systemDeviceBrick = deviceBrick.GetRootDevice() as SystemDeviceBrick;
            this.actionRequestHandler = new ActionRequestHandler(systemDeviceBrick);
        }

        #endregion

        #region Properties

        /// <summary>
        /// the PM brick used to get the parameter manager
        /// </summary>
        private ParametersManagerBrick PmBrick
        {
            get
            {
                if (pmBrick == null)
                {
                    // The brick is cached only once it has been found. While the element is
                    // absent, every access looks it up again.
                    pmBrick = systemDeviceBrick.Kernel.ElementsProvider.ContainsElement(systemDeviceBrick.Kernel.DomainId + DeviceModuleElementId) ? systemDeviceBrick.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(systemDeviceBrick.Kernel.DomainId + DeviceModuleElementId) : null;
                }
                return pmBrick;
            }
        }

        /// <summary>
        /// the PM brick used to get the parameter manager
        /// </summary>
        private ParametersManagerBrick SystemPmBrick
        {
            get
            {
                if (systemPmBrick == null)
                {
                    systemPmBrick = systemDeviceBrick.Kernel.ElementsProvider.ContainsElement(systemDeviceBrick.Kernel.DomainId + SystemModuleElementId) ? systemDeviceBrick.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(systemDeviceBrick.Kernel.DomainId + SystemModuleElementId) : null;
                }
                return systemPmBrick;
            }
        }


        /// <summary>
        /// the PM brick used to get the parameter manager
        /// </summary>
        public ParametersManagerBrick EnvironmentPmBrick
        {
            get
            {
                if (environmentPmBrick == null)
                {
                    environmentPmBrick = systemDeviceBrick.Kernel.ElementsProvider.ContainsElement(systemDeviceBrick.Kernel.DomainId + EnvironmentModuleElementId) ? systemDeviceBrick.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(systemDeviceBrick.Kernel.DomainId + EnvironmentModuleElementId) : null;
                }
                return environmentPmBrick;
            }
        }

        /// <summary>
        /// This function will get ram configuration from parameters model
        /// </summary>
        public IConfiguration RamConfiguration
        {
            get
            {
                if (ramConfiguration == null)
                {
                    // A null result is not cached, so the lookup is retried on each access until
                    // the RAM configuration exists.
                    ramConfiguration = PmBrick?.GetModel("DeviceParameters")?.GetConfiguration("RAM");
                }
                return ramConfiguration;
            }
        }
        

        #endregion

        /// <summary>
        /// This function will check whether an ethernet board is used in the drive.
        /// </summary>
        /// <returns>bool value</returns>
        public bool IsEthernetOptionCardPresent()
        {
            bool answer = false;
            try
            {
                // The board name must match the identifier the handler uses. Any exception is
                // reported as "no board present".
                answer = actionRequestHandler.IsBoardUsed("EtherNet/IP - ModbusTCP");
            }
            catch (Exception)
            {
            }
            return answer;
        }

        /// <summary>
        /// Writes the Ethernet settings to the board parameters only when the option board tab O1CT
        /// currently reads "ADV". It returns true unless an exception occurred, even when nothing
        /// was written.
        /// </summary>
        public bool UpdateParameterModel(Dictionary<string, string> ethernetParameters)
        {
            bool status = false;
            try
            {
                if (ethernetParameters != null && ethernetParameters.Count > 0)
                {
                    //If the advance tab is not available , hence there is no option board adv present
                    //skip the writting into the ethernet adv parameters
                    IAttribute loAvailableTab = this.RamConfiguration?.GetParameter("O1CT").GetAttribute(ValueAttribute);
                    if (loAvailableTab != null && loAvailableTab.AsString().Equals("ADV"))
                    {
                        UpdateEthAdvBoardParameters(ethernetParameters);
                    }
                }
                status = true;
            }
            catch (Exception)
            {
            }
            return status;
        }

        /// <summary>
        /// This util function will build the control params xml data which will be used to send to ATV
        /// </summary>
        /// <param name="ethernetParameters">Ethernet parameter model details</param>
        /// <returns>string xml data</returns>
        public string BuildControlParametersXml(EthernetInfo ethernetParameters)
        {
            string controlParametersData = string.Empty;
            try
            {
                if (ethernetParameters != null)
                {
                    // The values are concatenated without XML escaping. A value containing a quote
                    // or '<' would produce malformed XML.
                    controlParametersData = "<?xml version='1.0' encoding='UTF-8'?><CetControlParameters xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'  xsi:noNamespaceSchemaLocation='CetControlParameters.xsd'><ParameterGroup  id='EthernetParameters' lockedForChanges='true'>";
                    controlParametersData = controlParametersData + " <Parameter id='IPAddress' lockedForChanges='true' value='" + ethernetParameters.IPAddess + "'/>";
                    controlParametersData = controlParametersData + "<Parameter id='GatewayAddress' lockedForChanges='true' value='" + ethernetParameters.Gateway + "'/>";
                    controlParametersData = controlParametersData + "<Parameter id='Subnet' lockedForChanges='true' value='" + ethernetParameters.SubnetMask + "'/>";
                    // IPMode 2 is the value this handler treats as DHCP. UpdateDhcpEnabled writes
                    // the same 2 back to the model.
                    controlParametersData = controlParametersData + "<Parameter id='DHCPEnabled' lockedForChanges='true' value='" + (ethernetParameters?.IPMode == 2).ToString() + "'/>";
                    controlParametersData = controlParametersData + "<Parameter id='DeviceName' lockedForChanges='true' value='" + ethernetParameters.DeviceName + "'/>";
                    controlParametersData += "</ParameterGroup></CetControlParameters>";
                }
            }
            catch (Exception)
            {             
            }
            return controlParametersData;
        }

        /// <summary>
        /// This util function will read the ControlParameters xml data and extract the ethernet parameters by its id and value
        /// </summary>
        /// <param name="controlParameters">Xml ethernet data.</param>
        /// <returns>Dictionary of both id and corressponding parameters values.</returns>
        public Dictionary<string, string> ReadControlParameters(string controlParameters)
        {
            Dictionary<string, string> ethernetDataIdValues = new Dictionary<string, string>();
            try
            {
                if (!string.IsNullOrEmpty(controlParameters))
                {
                    XmlDocument xmlDataDocument = new XmlDocument();
                    // Setting the resolver to null stops external entities and DTDs from being
                    // fetched while the document loads.
                    xmlDataDocument.XmlResolver = null;
                    xmlDataDocument.LoadXml(controlParameters);
                    //if parameter group node exist then read the child tags which contains parameters id and there corressponding value
                    if (xmlDataDocument.GetElementsByTagName("ParameterGroup").Count > 0)
                    {
                        // Only the EthernetParameters group is read. Other parameter groups are
                        // ignored.
                        XmlNode parameterGroupNode = xmlDataDocument.SelectSingleNode("//ParameterGroup[@id='EthernetParameters']");
                        if (parameterGroupNode != null)
                        {
                            XmlNodeList nodes = parameterGroupNode.ChildNodes;
                            if (nodes.Count > 0)
                            {
                                for (int i = 0; i < nodes.Count; i++)
                                {
                                    string paramID = null;
                                    string paramValue = null;
                                    XmlNode node = nodes[i];
                                    //read id and its corresponding value.
                                    if (node.Attributes != null)
                                    {
                                        foreach (XmlAttribute attribute in node.Attributes)
                                        {
                                            if (attribute.Name == "id")
                                            {
                                                paramID = attribute.Value;
                                            }
                                            else if (attribute.Name == "value")
                                            {
                                                paramValue = attribute.Value;
                                            }
                                        }
                                        // If an id occurs more than once, the first occurrence
                                        // wins. Nodes that lack either an id or a value are
                                        // skipped.
                                        if (paramID != null && !ethernetDataIdValues.ContainsKey(paramID) && paramValue != null)
                                        {
                                            ethernetDataIdValues.Add(paramID, paramValue);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return ethernetDataIdValues;
        }

        /// <summary>
        /// To get IO scannig parameters from model
        /// </summary>
        /// <param name="ioParameters">Parameters list</param>
        /// <returns>Dictionary holding the required paramters</returns>
        public Dictionary<string, IParameter> GetIOScanParametersGroupParameter(IList<IParameter> ioParameters)
        {
            Dictionary<string, IParameter> paramCollection = new Dictionary<string, IParameter>();
            try
            {
                if (ioParameters != null)
                {
                    foreach (IParameter parameter in ioParameters)
                    {
                        IExtendedAttribute extAttribute = parameter.GetAttribute("mbAddress");
                        // Parameters that share an mbAddress keep only the first one. Parameters
                        // with no mbAddress are left out.
                        if (extAttribute != null && !paramCollection.ContainsKey(extAttribute.AsString()))
                        {
                            paramCollection.Add(extAttribute.AsString(), parameter);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return paramCollection;
        }


        /// <summary>
        /// this function will update ethernet ip address,mask and gateway 
        /// </summary>
        /// <param name="ethernetParameters">Values from UI</param>
        private void UpdateEthAdvBoardParameters(Dictionary<string, string> ethernetParameters)
        {
            List<string> ipcodeList = null;
            List<string> gatewayCodeList = null;
            List<string> subnetCodeList = null;
            string dhcpEnabledCodeList = null;

            // The indexer throws KeyNotFoundException for a missing key. All five keys are
            // therefore required, and UpdateParameterModel catches the exception and returns
            // false.
            string ipAddress = ethernetParameters["IPAddress"];
            string gateway = ethernetParameters["GatewayAddress"];
            string subnetMask = ethernetParameters["Subnet"];
            string dhcpEnabled = ethernetParameters["DHCPEnabled"];
            string devName = ethernetParameters["DeviceName"];

            ipcodeList = new List<string>() { "IC11", "IC12", "IC13", "IC14" };
            gatewayCodeList = new List<string>() { "IG11", "IG12", "IG13", "IG14" };
            subnetCodeList = new List<string>() { "IM11", "IM12", "IM13", "IM14" };
            dhcpEnabledCodeList = "IM10";

            // The topology attributes are updated first. A later failure in an octet write still
            // leaves them changed, because the earlier writes are not rolled back.
            UpdateMyDeviceTabInformation(ipAddress);
 
            WriteIpAddressParameters(ipcodeList, ipAddress);
            
            WriteIpAddressParameters(gatewayCodeList, gateway);

            WriteIpAddressParameters(subnetCodeList, subnetMask);

            UpdateDeviceName(devName);

            UpdateDhcpEnabled(dhcpEnabledCodeList, dhcpEnabled);
        }

        /// <summary>
        /// This function will update ip address in my device tab 
        /// </summary>
        /// <param name="ipAddress">Ip address</param>
        private void UpdateMyDeviceTabInformation(string ipAddress)
        {
            //update my devcie tab
            this.obCurrentFieldBus = this.SystemPmBrick?.parameterManagerPort?.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Option Board 1 Fieldbus");
            this.obCurrentFieldBus?.ChangeFrom(this, Properties.Resource.EtherNetIP + "/" + Properties.Resource.Modbus_TCP, true);

            this.obCurrentFieldBusAddress = this.SystemPmBrick?.parameterManagerPort?.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Option Board 1 Fieldbus Address");
            this.obCurrentFieldBusAddress?.ChangeFrom(this, ipAddress, true);

            this.obNewFieldBus = this.SystemPmBrick?.parameterManagerPort?.GetAttribute("MDL#Topology|CFG#System_New|CFG#Drive_New|PRM#Drive_Identification|ATB#Drive_Option Board 1 Fieldbus");
            this.obNewFieldBus?.ChangeFrom(this, Properties.Resource.EtherNetIP + "/"  + Properties.Resource.Modbus_TCP, true);

            this.obNewFieldBusAddress = this.SystemPmBrick?.parameterManagerPort?.GetAttribute("MDL#Topology|CFG#System_New|CFG#Drive_New|PRM#Drive_Identification|ATB#Drive_Option Board 1 Fieldbus Address");
            this.obNewFieldBusAddress?.ChangeFrom(this, ipAddress, true);

        }
        private void WriteIpAddressParameters(List<string> codes, string ipAddress)
        {
            // Octets are assigned by position to the four codes. Codes that are skipped for
            // lacking an editing attribute do not use up an octet. A dotted string with fewer
            // parts than writable codes throws IndexOutOfRangeException.
            string[] ipConstituents = ipAddress.Split('.');
            int index = 0;
            if (this.RamConfiguration != null)
            {
                foreach (string code in codes)
                {
                    IParameter param = this.RamConfiguration?.GetParameter(code);
                    if (param?.GetAttribute(ValueAttribute) != null && param.GetAttribute(EditingAttribute) != null)
                    {
                        param.GetAttribute(ValueAttribute).ChangeFrom(this, ipConstituents[index++], true);
                    }
                }
            }
        }

        /// <summary>
        /// This fn will build the up to 8 pan id's from device name entered in UI
        /// </summary>
        /// <param name="devName">entered device name in UI</param>
        private void UpdateDeviceName(string devName)
        {
            ushort[] devNames = new ushort[8];
            const int maxAllowedPanIdCount = 8; //max allowed pan id count
            // The name is packed into 16 ASCII bytes, zero-padded. A name longer than 16 bytes
            // throws inside CopyTo.
            var asciiForDevName = new byte[16]; // pan ids length
            Encoding.ASCII.GetBytes(devName).CopyTo(asciiForDevName, 0);
            var count = 0;
            for (var index = 0; index < maxAllowedPanIdCount; index++)
            {
                var data = new byte[2];
                // The bytes are stored in reverse order, so on a little-endian machine the first
                // character lands in the high byte. Example: "AB" gives 0x4142.
                for (var idx = 1; idx >= 0; idx--)
                {
                    data[idx] = asciiForDevName[count];
                    count++;
                }
                var intData = BitConverter.ToUInt16(data, 0);
                devNames[index] = intData;
                this.UpdatePanIdToModel("PAN" + index, intData);
            }
            // The same eight words written to PAN0..PAN7 are also passed on to the environment
            // model.
            actionRequestHandler.UpdateDeviceNameToEnvModel(devNames);
        }


        /// <summary>
        /// This function will update a ethernet parameter for given parameter id and value to parameter value attribute
        /// </summary>
        /// <param name="paramId">ethernet parameter id</param>
        /// <param name="paramValue">ethernet parameter value</param>
        private bool UpdatePanIdToModel(string paramId, ushort paramValue)
        {
            bool status = false;
            IParameter param = this.RamConfiguration?.GetParameter(paramId);
            if (param != null && param.GetAttribute(ValueAttribute) != null) 
            {
                status = param.GetAttribute(ValueAttribute).ChangeFrom(this, paramValue, true);
            }

            return status;
        }

        /// <summary>
        /// This function will set the dhcp enable parameter in parameter model
        /// </summary>
        /// <param name="paramId">dhcp enable parameter id</param>
        /// <param name="dhcpEnabled">dhcp enable/disable</param>
        private bool UpdateDhcpEnabled(string paramId, string dhcpEnabled)
        {
            bool status = false;
            if (!string.IsNullOrEmpty(dhcpEnabled))
            {
                // Any text other than "true" (ignoring case) writes 0. An empty string writes
                // nothing and returns false.
                if(dhcpEnabled.Equals("true", StringComparison.OrdinalIgnoreCase)) 
                {
                    status = this.UpdateEnumeratorParamValueToModel(paramId, 2);
                }
                else
                {
                    status = this.UpdateEnumeratorParamValueToModel(paramId, 0);
                }
            }
            return status;
        }

        /// <summary>
        /// To save the enumerator type parameters to parameter model
        /// </summary>
        /// <param name="enumerableParameterId">parameter id</param>
        /// <param name="paramValueToUpdate">value to be updated</param>
        private bool UpdateEnumeratorParamValueToModel(string enumerableParameterId, short paramValueToUpdate)
        {
            bool status = false;
            IParameter currentParam = this.RamConfiguration?.GetParameter(enumerableParameterId);
            // The write happens only when the parameter has an editing attribute, the same guard
            // used for the address octets.
            if (currentParam?.GetAttribute(ValueAttribute) != null && currentParam.GetAttribute(EditingAttribute) != null)
            {
                status = currentParam.GetAttribute(ValueAttribute).ChangeFrom(this, paramValueToUpdate, true);

            }

            return status;
        }
    }
}
