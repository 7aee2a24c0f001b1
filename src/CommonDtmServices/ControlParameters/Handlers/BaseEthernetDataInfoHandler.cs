/*
 * Shared logic for reading and writing a drive's Ethernet settings in the parameter model;
 * subclasses choose which RAM parameter codes hold the address, gateway, subnet and IP mode.
 * Parameter manager bricks and the RAM configuration are looked up lazily from the kernel's
 * element provider by domain-prefixed ids. Control parameters travel as XML:
 * BuildControlParametersXml writes the five values an EthernetInfo carries, and
 * ReadControlParameters turns such XML back into an id-to-value dictionary. UpdateParameterModel
 * hands that dictionary to the subclass, which writes it through the protected helpers here.
 * Initialize should run before updates so the embedded fieldbus attributes exist, and most public
 * methods swallow exceptions and report failure through their return value or a partly filled
 * result.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using ArchitectureLayer.Architecture;
using CommonDtmShared.Ethernet;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using CommonDtmShared;
using CommonDtmServices.Properties;

namespace CommonDtmServices.ControlParameters.Handlers
{
    /// <summary>
    /// Base ethernet data int handler class
    /// </summary>
    public abstract class BaseEthernetDataInfoHandler
    {
        /// <summary>
        /// DeviceModuleElementId
        /// </summary>
        private const string DeviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        /// <summary>
        /// SystemModuleElementId
        /// </summary>
        private const string SystemModuleElementId = "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel";

        /// <summary>
        /// EnvironmentModuleElementId
        /// </summary>
        private const string EnvironmentModuleElementId = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        /// <summary>
        /// valueAttribute
        /// </summary>
        private const string ValueAttribute = "Value";

        /// <summary>
        /// editingAttribute
        /// </summary>
        private const string EditingAttribute = "editing";

        /// <summary>
        /// Device Name Handler
        /// </summary>
        protected readonly CommonDtmServices.BaseTransferService.ServicesHandlers.DeviceNameDataHandler DeviceNameDataHandler;

        /// <summary>
        /// System Device Brick
        /// </summary>
        protected readonly SystemDeviceBrick SystemDeviceBrick;                                    

        /// <summary>
        /// New Field bus attribute
        /// </summary>
        protected IAttribute ObNewFieldBus;

        /// <summary>
        /// New Field bus Address Attribute
        /// </summary>
        protected IAttribute ObNewFieldBusAddress;

        /// <summary>
        /// Current Field bus
        /// </summary>
        protected IAttribute ObCurrentFieldBus;

        /// <summary>
        /// Current Field bus Address
        /// </summary>
        protected IAttribute ObCurrentFieldBusAddress;

        /// <summary>
        /// EmbeddedFieldBus
        /// </summary>
        protected IAttribute EmbeddedFieldBus;

        /// <summary>
        /// EmbeddedFieldBusAddress
        /// </summary>
        protected IAttribute EmbeddedFieldBusAddress;

        /// <summary>
        /// Embedded New field bus
        /// </summary>
        protected IAttribute EmbeddedNewFieldBus;

        /// <summary>
        /// _EmbeddedNewFieldBusAddress
        /// </summary>
        protected IAttribute EmbeddedNewFieldBusAddress;

        /// <summary>
        /// IP code
        /// </summary>
        protected List<string> IpCodes;

        /// <summary>
        /// Gateway ip code
        /// </summary>
        protected List<string> GatewayIpCodes;

        /// <summary>
        /// Subnet codes
        /// </summary>
        protected List<string> SubnetCodes;

        /// <summary>
        /// IpModeCode
        /// </summary>       
        protected string IpModeCode;

        /// <summary>
        /// _ramConfiguration
        /// </summary>
        private IConfiguration ramConfiguration;

        /// <summary>
        /// _PmBrick
        /// </summary>
        private ParametersManagerBrick pmBrick;

        /// <summary>
        /// _SystemPmBrick
        /// </summary>
        private ParametersManagerBrick systemPmBrick;

        /// <summary>
        /// _EnvironmentPmBrick
        /// </summary>
        private ParametersManagerBrick environmentPmBrick;

        /// <summary>
        /// Gets the ethernet parameters from project
        /// </summary>
        /// <returns>The ethernet info</returns>
        public abstract EthernetInfo GetEthernetInfoFromProject();

        /// <summary>
        /// Updates the ethernet parameters
        /// </summary>
        /// <param name="ethernetParameters">Ethernet Parameteres</param>
        protected abstract void UpdateEthernetParameters(Dictionary<string, string> ethernetParameters);

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseEthernetDataInfoHandler" /> class.
        /// </summary>
        /// <param name="systemBrick">System Brick</param>
        protected BaseEthernetDataInfoHandler(SystemDeviceBrick systemBrick)
        {
            // Every lazy brick lookup below reaches the kernel through this brick, so it must not
            // be null.
            this.SystemDeviceBrick = systemBrick;
            // The device-name handler shares the same system brick. It supplies the name that
            // subclasses read back and receives the encoded name from UpdateDeviceNameToEnvModel.
            this.DeviceNameDataHandler = new CommonDtmServices.BaseTransferService.ServicesHandlers.DeviceNameDataHandler(this.SystemDeviceBrick);
        }

        /// <summary>
        /// Gets PmBrick
        /// </summary>
        private ParametersManagerBrick PmBrick
        {
            get
            {
                // Looks up the device parameter manager by domain id plus DeviceModuleElementId,
                // and caches a found brick. When the element is missing, null is stored, so the
                // next read sees null again and repeats the lookup.
                return this.pmBrick ?? (this.pmBrick = SystemDeviceBrick.Kernel.ElementsProvider.ContainsElement(SystemDeviceBrick.Kernel.DomainId + BaseEthernetDataInfoHandler.DeviceModuleElementId) ? SystemDeviceBrick.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(SystemDeviceBrick.Kernel.DomainId + BaseEthernetDataInfoHandler.DeviceModuleElementId) : null);
            }
        }

        /// <summary>
        /// Gets SystemPmBrick
        /// </summary>
        protected ParametersManagerBrick SystemPmBrick
        {
            get
            {
                // Same lazy lookup for the system-level parameter manager. Initialize and the
                // advanced handler read topology attributes through its port.
                return this.systemPmBrick ?? (this.systemPmBrick = SystemDeviceBrick.Kernel.ElementsProvider.ContainsElement(SystemDeviceBrick.Kernel.DomainId + BaseEthernetDataInfoHandler.SystemModuleElementId) ? SystemDeviceBrick.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(SystemDeviceBrick.Kernel.DomainId + BaseEthernetDataInfoHandler.SystemModuleElementId) : null);
            }
        }

        /// <summary>
        /// Gets EnvironmentPmBrick
        /// </summary>
        public ParametersManagerBrick EnvironmentPmBrick
        {
            get
            {
                // Same lazy lookup for the extra-data parameter manager; the embedded handler
                // reads the current communication protocol from it.
                return this.environmentPmBrick ?? (this.environmentPmBrick = SystemDeviceBrick.Kernel.ElementsProvider.ContainsElement(SystemDeviceBrick.Kernel.DomainId + BaseEthernetDataInfoHandler.EnvironmentModuleElementId) ? SystemDeviceBrick.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(SystemDeviceBrick.Kernel.DomainId + BaseEthernetDataInfoHandler.EnvironmentModuleElementId) : null);
            }
        }

        /// <summary>
        /// Gets RamConfiguration
        /// </summary>
        protected IConfiguration RamConfiguration
        {
            get
            {
                // Gets the RAM configuration of the DeviceParameters model. It is null when the
                // brick, model or configuration is missing, and the lookup is retried on each read
                // then. Every IP, mask, gateway, mode and PAN write goes through it.
                return this.ramConfiguration ?? (this.ramConfiguration = this.PmBrick?.GetModel("DeviceParameters")?.GetConfiguration("RAM"));
            }
        }

        /// <summary>
        /// Initializes the base ethernet info
        /// </summary>
        /// <returns>True if initialized else false</returns>
        public virtual bool Initialize()
        {
            var isInitialized = true;

            try
            {
                // Without the system brick or its port, the four embedded attributes stay null and
                // the method still returns true.
                if (this.SystemPmBrick != null)
                {
                    var systemPmPort = this.SystemPmBrick.parameterManagerPort;
                    if (systemPmPort != null)
                    {
                        // These are the current and new topology entries for the drive's embedded
                        // card fieldbus and its address. Subclasses either set them to a protocol
                        // label and IP or empty them.
                        this.EmbeddedFieldBus = systemPmPort.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Embedded Card Fieldbus");
                        this.EmbeddedFieldBusAddress = systemPmPort.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Embedded Card Fieldbus Address");
                        this.EmbeddedNewFieldBus = systemPmPort.GetAttribute("MDL#Topology|CFG#System_New|CFG#Drive_New|PRM#Drive_Identification|ATB#Drive_Embedded Card Fieldbus");
                        this.EmbeddedNewFieldBusAddress = systemPmPort.GetAttribute("MDL#Topology|CFG#System_New|CFG#Drive_New|PRM#Drive_Identification|ATB#Drive_Embedded Card Fieldbus Address");
                    }
                }
            }
            catch
            {
                // Only an exception during the lookups yields false.
                isInitialized = false;
            }

            return isInitialized;
        }

        /// <summary>
        /// Update the Ethernet Parameters to Parameter Model
        /// </summary>
        /// <param name="ethernetParameters">Ethernet Parameters</param>
        /// <returns>True or False</returns>
        public bool UpdateParameterModel(Dictionary<string, string> ethernetParameters)
        {
            var success = false;
            try
            {
                // A null or empty dictionary writes nothing but still counts as success.
                if (ethernetParameters != null && ethernetParameters.Count > 0)
                {
                    this.UpdateEthernetParameters(ethernetParameters);
                }

                // Success means only that the subclass did not throw. The advanced handler catches
                // its own errors; the embedded handler lets a missing key reach the catch below
                // and return false.
                success = true;
            }
            catch
            {
            }

            return success;
        }

        /// <summary>
        /// Set the ip address to default value
        /// </summary>
        public void SetIpParametersToDefault()
        {
            this.WriteIpAddressParameters(this.IpCodes, "0.0.0.0");
            this.WriteIpAddressParameters(this.GatewayIpCodes, "0.0.0.0");
            this.WriteIpAddressParameters(this.SubnetCodes, "0.0.0.0");
            this.UpdateDhcpEnabled(this.IpModeCode, "true");
        }

        /// <summary>
        /// Builds the control xml to be sent as keyvalue pair for ethernet operation
        /// </summary>
        /// <param name="ethernetParameters">Ethernet Parameters</param>
        /// <returns>Control Parameters Xml</returns>
        public string BuildControlParametersXml(EthernetInfo ethernetParameters)
        {
            // An empty string is returned when the input is null or building the text throws.
            var controlParameters = string.Empty;

            try
            {
                if (ethernetParameters != null)
                {
                    // The header opens a single EthernetParameters group, the same id that
                    // ReadControlParameters selects.
                    controlParameters = "<?xml version='1.0' encoding='UTF-8'?><CetControlParameters xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'  xsi:noNamespaceSchemaLocation='CetControlParameters.xsd'><ParameterGroup  id='EthernetParameters' lockedForChanges='true'>";
                    // Values are placed into single-quoted attributes as they are. The five ids
                    // match the keys that the subclasses' UpdateEthernetParameters reads.
                    controlParameters = controlParameters + " <Parameter id='IPAddress' lockedForChanges='true' value='" + ethernetParameters.IPAddess + "'/>";
                    controlParameters = controlParameters + "<Parameter id='GatewayAddress' lockedForChanges='true' value='" + ethernetParameters.Gateway + "'/>";
                    controlParameters = controlParameters + "<Parameter id='Subnet' lockedForChanges='true' value='" + ethernetParameters.SubnetMask + "'/>";
                    // DHCPEnabled comes from bool.ToString, so it reads "True" or "False".
                    // UpdateDhcpEnabled compares with "true" ignoring case, so the value
                    // round-trips. Example: an IPMode equal to IPModeEnum.DHCP gives value='True'.
                    controlParameters = controlParameters + "<Parameter id='DHCPEnabled' lockedForChanges='true' value='" + (ethernetParameters?.IPMode == (int)IPModeEnum.DHCP).ToString() + "'/>";
                    controlParameters = controlParameters + "<Parameter id='DeviceName' lockedForChanges='true' value='" + ethernetParameters.DeviceName + "'/>";    
                    controlParameters += "</ParameterGroup></CetControlParameters>";
                }
            }
            catch
            {
            }

            return controlParameters;
        }

        /// <summary>
        /// Properly parses the control parameters
        /// </summary>
        /// <param name="controlParameters">Control parameters</param>
        /// <returns>Parsed Key Value pair</returns>
        public Dictionary<string, string> ReadControlParameters(string controlParameters)
        {
            // The dictionary is returned empty for null, empty or unparsable input, and partly
            // filled if an error occurs midway.
            var ethernetParameters = new Dictionary<string, string>();

            try
            {
                if (!string.IsNullOrEmpty(controlParameters))
                {
                    var xmlDoc = new XmlDocument();
                    // Malformed XML throws here, before anything is added, so the catch returns an
                    // empty dictionary.
                    xmlDoc.LoadXml(controlParameters);
                    if (xmlDoc.GetElementsByTagName("ParameterGroup").Count > 0)
                    {
                        // Only the first group with id EthernetParameters is read, and only its
                        // direct children.
                        var parameterNodes = xmlDoc.SelectSingleNode("//ParameterGroup[@id='EthernetParameters']");
                        if (parameterNodes != null)
                        {
                            var childNodes = parameterNodes.ChildNodes;
                            if (childNodes.Count > 0)
                            {
                                for (var i = 0; i < childNodes.Count; i++)
                                {
                                    string pmId = null;
                                    string pmValue = null;
                                    
                                    var xmlNode = childNodes[i];
                                    // Text and comment children have null Attributes and are
                                    // skipped.
                                    if (xmlNode.Attributes != null)
                                    {
                                        foreach (XmlAttribute attribute in xmlNode.Attributes)
                                        {
                                            // Other attributes, such as lockedForChanges, are
                                            // ignored.
                                            if (attribute.Name == "id")
                                            {
                                                pmId = attribute.Value;
                                            }
                                            else if (attribute.Name == "value")
                                            {
                                                pmValue = attribute.Value;
                                            }
                                        }

                                        if (pmId != null && !ethernetParameters.ContainsKey(pmId) && pmValue != null)
                                        {
                                            ethernetParameters.Add(pmId, pmValue);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return ethernetParameters;
        }

        /// <summary>
        /// Gets the I/O Scan Parameters from the Parameters
        /// </summary>
        /// <param name="ioParameters">I/O Parameters</param>
        /// <returns>I/O Parameters in Dictionary</returns>
        public Dictionary<string, IParameter> GetIOScanParametersGroupParameter(IList<IParameter> ioParameters)
        {
            // The dictionary is keyed by the text of each parameter's mbAddress attribute.
            // Parameters without that attribute are skipped, and for a repeated address the first
            // parameter in the list is kept. A null entry throws, and the dictionary built so far
            // is returned.
            var ioScanSlavesParameterDictionary = new Dictionary<string, IParameter>();
            try
            {
                if (ioParameters != null)
                {
                    foreach (var ioParameter in ioParameters)
                    {
                        IExtendedAttribute ioRemoteAddressAttribute = ioParameter.GetAttribute("mbAddress");
                        if (ioRemoteAddressAttribute != null)
                        {
                            if (!ioScanSlavesParameterDictionary.ContainsKey(ioRemoteAddressAttribute.AsString()))
                            {
                                ioScanSlavesParameterDictionary.Add(ioRemoteAddressAttribute.AsString(), ioParameter);
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return ioScanSlavesParameterDictionary;
        }

        /// <summary>
        /// Writes Ip address to the controls
        /// </summary>
        /// <param name="codes">Ip Code Enums</param>
        /// <param name="ipAddress">IpAddress in string</param>
        protected void WriteIpAddressParameters(List<string> codes, string ipAddress)
        {
            try
            {
                string[] ipFields = ipAddress.Split('.');
                var count = 0;

                // Without a RAM configuration nothing is written.
                if (this.RamConfiguration != null)
                {
                    foreach (var eachCode in codes)
                    {
                        var parameter = this.RamConfiguration?.GetParameter(eachCode);
                        // A code is written only if its parameter has both a Value and an editing
                        // attribute. The field index advances only when a write happens.
                        if (parameter?.GetAttribute(ValueAttribute) != null && parameter.GetAttribute(EditingAttribute) != null)
                        {
                            // An address with fewer fields than writable codes throws at the first
                            // missing index. The catch keeps the fields already written.
                            parameter.GetAttribute(ValueAttribute).ChangeFrom(this, ipFields[count++]);
                        }
                    }
                }             
            }
            catch
            {
            }
        }

        /// <summary>
        /// Updates the device name to parameter model
        /// </summary>
        /// <param name="devName">Device Name </param>
        protected void UpdateDeviceName(string devName)
        {
            try
            {
                // The name is packed into eight 16-bit words of two ASCII bytes each, so 16 bytes
                // fit. Bytes left over in a shorter name stay zero and produce zero words. A name
                // over 16 bytes makes CopyTo throw before any PAN write, and the catch drops the
                // whole update.
                var decOut = new ushort[8];
                var decName = new byte[16];
                Encoding.ASCII.GetBytes(devName).CopyTo(decName, 0);

                var inc = 0;
                for (var i = 0; i < 8; i++)
                {
                    var byteArray = new byte[2];
                    // The first byte of each pair goes to index 1 and the second to index 0.
                    // BitConverter on a little-endian machine then makes the first character the
                    // high byte. Example: "AB" gives the array 0x42, 0x41 and the word 0x4142.
                    for (var k = 1; k >= 0; k--)
                    {
                        byteArray[k] = decName[inc];
                        inc++;
                    }

                    var ans = BitConverter.ToUInt16(byteArray, 0);
                    decOut[i] = ans;

                    // Each word is written to PAN0 through PAN7 in turn.
                    this.UpdatePanIdToModel("PAN" + i, ans);
                }

                // The same words are passed on as a non-null array, so UpdateDeviceNameToEnvModel
                // converts them without reading PAN values back.
                this.UpdateDeviceNameToEnvModel(decOut);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Updates the dhcp enabled value
        /// </summary>
        /// <param name="paramId">Parameter Id</param>
        /// <param name="dhcpEnabled">Dhcp enabled in string (true or false) </param>
        /// <returns>True or False</returns>
        protected bool UpdateDhcpEnabled(string paramId, string dhcpEnabled)
        {
            var result = false;
            
            try
            {
                // Null or empty text writes nothing and returns false.
                if (!string.IsNullOrEmpty(dhcpEnabled))
                {
                    // Only "true", in any case, selects IMXIPMode.TRUE. Any other text, such as
                    // "yes" or "1", selects IMXIPMode.FALSE.
                    if (dhcpEnabled.Equals("true", StringComparison.OrdinalIgnoreCase))
                    {
                        result = this.UpdateEnumeratorParamValueToModel(paramId, (short)IMXIPMode.TRUE);
                    }
                    else
                    {
                        result = this.UpdateEnumeratorParamValueToModel(paramId, (short)IMXIPMode.FALSE);
                    }
                }
            }
            catch
            {       
            }

            return result;
        }

        /// <summary>
        /// Updates the device name to environment model
        /// </summary>
        /// <param name="nameArray">Name in ushort array</param>
        private void UpdateDeviceNameToEnvModel(ushort[] nameArray = null)
        {
            // When no array is given, the words are read back from PAN0..PAN7 through the pmBrick
            // field. That field is set only after the PmBrick property has been read, and missing
            // entries stay 0.
            if (nameArray == null)
            {
                nameArray = new ushort[8];
                if (this.pmBrick != null)
                {
                    for (var i = 0; i < 8; i++)
                    {
                        var pan = pmBrick.GetElement("MDL#DeviceParameters|CFG#RAM|PRM#PAN" + i + "|ATB#Value") as IAttribute;
                        if (pan != null)
                        {
                            // Unboxing needs a boxed ushort. Any other stored type throws to the
                            // caller, since this method has no catch.
                            nameArray[i] = (ushort)pan.AsObject();
                        }
                    }
                }
            }
            
            // CommonHelperClass.GetUintToString converts the eight words, and the device-name
            // handler stores the result in the environment model.
            var value = CommonHelperClass.GetUintToString(nameArray);
            this.DeviceNameDataHandler?.UpdateDeviceNameToEnvModel(value);
        }

        /// <summary>
        /// Updates the PanId to the Model
        /// </summary>
        /// <param name="paramId">Parameter Id</param>
        /// <param name="paramValue">Parameter Value</param>
        /// <returns>True if attribute changed else false</returns>
        private bool UpdatePanIdToModel(string paramId, ushort paramValue)
        {
            var isSuccess = false;
            var parameter = this.RamConfiguration?.GetParameter(paramId);
            // PAN parameters need only a Value attribute; the IP and mode writes also require an
            // editing attribute. The method returns whatever ChangeFrom reports.
            if (parameter != null && parameter.GetAttribute(ValueAttribute) != null)
            {
                isSuccess = parameter.GetAttribute(ValueAttribute).ChangeFrom(this, paramValue);
            }

            return isSuccess;
        }

        /// <summary>
        /// Updates the enumerator param value to model
        /// </summary>
        /// <param name="enumerableParameterId">Parameter Id</param>
        /// <param name="paramValueToUpdate">Parameter value</param>
        /// <returns>True if attribbute changed else false</returns>
        private bool UpdateEnumeratorParamValueToModel(string enumerableParameterId, short paramValueToUpdate)
        {
            var isSuccess = false;
            var paramToUpdate = this.RamConfiguration?.GetParameter(enumerableParameterId);
            // Both the Value and editing attributes must exist, or the method returns false
            // without writing.
            if (paramToUpdate?.GetAttribute(ValueAttribute) != null && paramToUpdate.GetAttribute(EditingAttribute) != null)
            {
                isSuccess = paramToUpdate.GetAttribute(ValueAttribute).ChangeFrom(this, paramValueToUpdate);
            }

            return isSuccess;
        }
    }
}
