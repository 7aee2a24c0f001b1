/*
 * Builds an XML print fragment of a device's advanced Ethernet settings and returns it as a string
 * from GetOptionEthernetCustomPrintData. That method writes through one XmlTextWriter into a
 * StringBuilder and calls the section writers in a fixed order: generic IP settings, protocol and
 * EtherNet/IP I/O profile, FDR, DNS, SNTP, SNMP, RSTP and IP Master. Each section reads parameters
 * from configurations of the device parameter model or from RamConfiguration. It emits them
 * through the inherited WriteGroupTable, WriteParameter and WriteGroupTableEnd helpers, so every
 * table a section opens is matched by an end call. Between calls the handler keeps a lazily built
 * map of I/O scan parameters keyed by their mbAddress attribute, and the panel-support attribute
 * read by the last RSTP section. An exception that escapes a section stops the build, and the text
 * written so far is returned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using System.Xml;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using AtsOptimumEthernetServices.Properties;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Model;
using static AtsOptimumEthernetServices.Print.PrintCommonEnums;

namespace AtsOptimumEthernetServices.Print
{
    /// <summary>
    ///     This class help to print optional ethernet printing data custom data...
    /// </summary>
    public class AdvancedEthernetCustomDataDataToPrintHandler : BaseCustomDataToPrintHandler
    {
        #region Constants
        /// <summary>
        /// Values and parameter ids used only by WriteRstpInformation. RstpPanelNew is compared
        /// with the panel-support attribute to choose the detailed RSTP layout. The four ST1x
        /// strings are parameter ids in the RSTP configuration and also serve as row names.
        /// SynchronizedYes is the attribute text that lets live service and modification status be
        /// printed.
        /// </summary>
        private const string RstpPanelNew = "NEW";
        private const string RstpCurrentStateAdvanced = "ST1A";
        private const string RstpRequestStatusAdvanced = "ST1V";
        private const string RstpServiceStateAdvanced = "ST1S";
        private const string RstpRequestedStateAdvanced = "ST1C";
        private const string RstpStatus = "RSTPState";
        private const string SynchronizedYes = "YES";
        /// <summary>
        /// Pipe-separated attribute path handed to the parameter manager port of the environment
        /// element; the value found there decides which RSTP layout is printed.
        /// </summary>
        private const string SupportRstpFunction = @"MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#SupportRstpFunction|ATB#value";
        /// <summary>
        /// SystemExtraPath and EnvironmentModuleElementId hold the same text. Both are appended to
        /// Owner.Kernel.DomainId to address the element, and SynchronizedPath is appended after
        /// SystemExtraPath to reach the synchronization flag.
        /// </summary>
        private const string SystemExtraPath = @"#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private const string SynchronizedPath = @"|MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
        private const string EnvironmentModuleElementId = @"#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        /// <summary>
        /// Set at the start of each WriteRstpInformation call and read only there; it is
        /// overwritten every time and becomes null when the element lookup finds nothing.
        /// </summary>
        private IAttribute supportRstpNewPanel;
        #endregion
        #region Private Members
        /// <summary>
        ///     Generic Information Advanced Configuration
        /// </summary>
        private IConfiguration GenericInformationAdvancedConfiguration =>
            DevicePm.GetModel(DeviceParametersModel).GetConfiguration("GenericInformationAdvanced");
        /// <summary>
        /// Each configuration property repeats the model lookup on every access, so nothing is
        /// cached between sections. RSTP, FDR and SNTP use null-conditional access and yield null
        /// when DevicePm (or, for FDR and SNTP, the model) is missing, and their callers test for
        /// null before writing rows. The generic, DNS and SNMP properties dereference DevicePm and
        /// the model directly.
        /// </summary>
        private IConfiguration RstpConfiguration
        {
            get
            {
                return DevicePm?.GetModel(DeviceParametersModel).GetConfiguration("RSTP");
            }
        }
        private IConfiguration AdvanceFdrConfiguration
        {
            get
            {
                return DevicePm?.GetModel(DeviceParametersModel)?.GetConfiguration("AdvanceFDRConfiguration");
            }
        }
        private IConfiguration AdvanceDnsConfiguration
        {
            get
            {
                return DevicePm.GetModel(DeviceParametersModel).GetConfiguration("AdvanceDNS");
            }
        }
        private IConfiguration AdvanceSntpConfiguration
        {
            get
            {
                return DevicePm?.GetModel(DeviceParametersModel)?.GetConfiguration("SNTPAdvanced");
            }
        }
        private IConfiguration AdvanceSnmpConfiguration
        {
            get
            {
                return DevicePm.GetModel(DeviceParametersModel).GetConfiguration("SNMPAdvanced");
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Passes the owner brick and title straight to the base class; the I/O parameter map stays
        /// unset until the first EtherNet/IP profile is written.
        /// </summary>
        public AdvancedEthernetCustomDataDataToPrintHandler(IDeviceBrick serviceOwner, string title)
            : base(serviceOwner, title)
        {

        }
        #endregion

        #region Public Methods
        /// <summary>
        /// This method yield the print data for Ethernet custom printing data.
        /// </summary>
        /// <returns></returns>
        public string GetOptionEthernetCustomPrintData()
        {
            // The builder is declared outside the try block so that whatever text has reached it
            // before an exception can still be returned.
            var stringBuilder = new StringBuilder();

            // The order of the section calls below is the order of the sections in the printed
            // output; each section leaves the writer at the nesting depth it found it in.
            try
            {
                // The writers are disposed at the end of the using block, before ToString runs;
                // disposing them does not clear the StringBuilder, which stays readable
                // afterwards.
                using (var stringWriter = new StringWriter(stringBuilder))
                using (var xmlWriter = new XmlTextWriter(stringWriter))
                {
                    // document variables
                    MapDocumentVariables(xmlWriter);

                    // header
                    WriteTableHeader(xmlWriter);

                    // generic setting information
                    WriteAdvancedGenericSettingsInformation(xmlWriter);

                    // IO Profile Information
                    WriteProtocolAndProfileInformation(xmlWriter);

                    // write Advanced fdr information.
                    WriteAdvanceFdrInformation(xmlWriter);

                    // advanced dns information.
                    WriteAdvancedDnsInformation(xmlWriter);

                    // Write Advanced Sntp Information. 
                    WriteAdvanceSntpInformation(xmlWriter);

                    // write Advance Snmp information.
                    WriteAdvanceSnmpInformation(xmlWriter);

                    // write rstp information
                    WriteRstpInformation(xmlWriter);

                    // Write IP Master information.
                    WriteAdvancedIpMasterInformation(xmlWriter);

                    // Closes the innermost element still open. The sections balance their own
                    // table starts and ends, so this is the element left open by the calls made
                    // before them.
                    xmlWriter.WriteEndElement();
                }

            }
            catch (Exception)
            {
            }

            // On success this is the complete fragment. After a swallowed exception it is the
            // partial text written up to the failing section, and if nothing was written it is an
            // empty string.
            return stringBuilder.ToString();
        }

        #endregion

        #region Write Group Table Information

        /// <summary>
        /// This method write Advanced Generic Settings Information.
        /// </summary>
        /// <param name="xmlWriter"></param>
        private void WriteAdvancedGenericSettingsInformation(XmlTextWriter xmlWriter)
        {
            // The whole generic section, including its table start, is skipped when
            // RamConfiguration is null, so no empty table is printed here, unlike the FDR, DNS and
            // SNTP sections.
            if (RamConfiguration != null)
            {
                // Get group
                DeviceModel.GetGroup("EthernetParameterAdvancedGroup");
                var nameTranslated = Resources.GenericEthernetSettings;
                var groupName = nameTranslated;

                // Opens the top-level generic table and then a level-1 IP Address sub-table. Both
                // stay open across the rate and storm-protection rows and are closed by the two
                // end calls at the bottom of this block.
                WriteGroupTable(xmlWriter, groupName);

                // Ip Address
                var IPGroupName = Resources.IPAddress;
                WriteGroupTable(xmlWriter, IPGroupName, 1);

                // Device Name
                var deviceName = ReadDeviceName();
                WriteParameter(xmlWriter, "devicename", Resources.Devicename, deviceName);

                // IP assignment mode
                var parameter = RamConfiguration.GetParameter("IM10");
                // A missing IM10 parameter gives null through the null-conditional chain, and the
                // row is still written with that value.
                string iPassignmentmode = parameter?.GetAttribute("Value").AsDisplayedValue();

                WriteParameter(xmlWriter, "IPassignmentmode", Resources.IPassignmentmode, iPassignmentmode);
                var attribute1 = RamConfiguration.GetParameter("IC11")?.GetAttribute("Value").AsString();
                var attribute2 = RamConfiguration.GetParameter("IC12")?.GetAttribute("Value").AsString();
                var attribute3 = RamConfiguration.GetParameter("IC13")?.GetAttribute("Value").AsString();
                var attribute4 = RamConfiguration.GetParameter("IC14")?.GetAttribute("Value").AsString();
                // Each address joins four octet parameters with dots. A missing octet parameter
                // becomes an empty segment, so octets 192, missing, 0, 10 print as 192..0.10.
                WriteParameter(xmlWriter, "ipaddress", Resources.IPAddress, $@"{attribute1}.{attribute2}.{attribute3}.{attribute4}");
                // Subnet Mask
                attribute1 = RamConfiguration.GetParameter("IM11")?.GetAttribute("Value").AsString();
                attribute2 = RamConfiguration.GetParameter("IM12")?.GetAttribute("Value").AsString();
                attribute3 = RamConfiguration.GetParameter("IM13")?.GetAttribute("Value").AsString();
                attribute4 = RamConfiguration.GetParameter("IM14")?.GetAttribute("Value").AsString();
                WriteParameter(xmlWriter, "subnetmask", Resources.Subnetmask, $@"{attribute1}.{attribute2}.{attribute3}.{attribute4}");
                // Gateway Address
                attribute1 = RamConfiguration.GetParameter("IG11")?.GetAttribute("Value").AsString();
                attribute2 = RamConfiguration.GetParameter("IG12")?.GetAttribute("Value").AsString();
                attribute3 = RamConfiguration.GetParameter("IG13")?.GetAttribute("Value").AsString();
                attribute4 = RamConfiguration.GetParameter("IG14")?.GetAttribute("Value").AsString();

                WriteParameter(xmlWriter, "gatewayaddress", Resources.Gatewayaddress, $@"{attribute1}.{attribute2}.{attribute3}.{attribute4}");

                // Rate Setting
                WriteRateSettingData(xmlWriter);

                // Storm Protection
                WriteStormProtectionSwapWordData(xmlWriter);

                // End tag of Table
                WriteGroupTableEnd(xmlWriter);
                // This second end call closes the outer generic table; the first one closed the IP
                // Address sub-table.
                WriteGroupTableEnd(xmlWriter);
            }
        }
        /// <summary>
        /// This mehtod write protocol and profile information
        /// </summary>
        /// <param name="xmlWriter"></param>
        private void WriteProtocolAndProfileInformation(XmlTextWriter xmlWriter)
        {
            // This table is opened whatever the device model holds, so the section header prints
            // even when the I/O scanning configuration is missing.
            WriteGroupTable(xmlWriter, Resources.Print_Protocols_and_Drive_Profiles);

            var parameterName = "DriveProtocol";
            var ioScanningConfiguration = DeviceModel?.GetConfiguration("IOScanningConfiguration");
            var protocol = ioScanningConfiguration?.GetParameter(parameterName)?.GetAttribute("Value")?.AsString();
            // The displayed protocol defaults to Modbus TCP and changes only on an exact,
            // case-sensitive match with EthernetIP. A null or any other stored value prints as
            // Modbus TCP. Calling Equals on the constant keeps a null protocol from being used as
            // the receiver.
            var protocalValueTanslated = ModbusTcp;

            if (EthernetIp.Equals(protocol))
            {
                protocalValueTanslated = EthernetIp;
            }
            WriteParameter(xmlWriter, parameterName, Resources.Print_Ethernet_Protocol, protocalValueTanslated);

            // Write IO Profile Ether Net Ip information.
            WriteIoProfileEtherNetIp(xmlWriter, ioScanningConfiguration);

            WriteGroupTableEnd(xmlWriter);
        }

        /// <summary>
        /// Wtie IO Profile EtherNet IP
        /// </summary>
        /// <param name="xmlWriter"></param>
        /// <param name="ioScanningConfiguration"></param>
        private void WriteIoProfileEtherNetIp(XmlTextWriter xmlWriter, IConfiguration ioScanningConfiguration)
        {
            const string inputRpi = "Input_RPI";
            const string inputSize = "InputSize";
            const string inputPriority = "InputPriority";
            const string inputType = "InputType";
            const string inputMode = "InputMode";
            const string inputTrigger = "InputTrigger";
            const string outputRpi = "Output_RPI";
            const string outputSize = "OutputSize";
            const string outputPriority = "OutputPriority";
            const string outputType = "OutputType";
            const string outputMode = "OutputMode";
            const string outputTrigger = "OutputTrigger";

            // Both sources are needed. Profile, connection and scan rows come from the I/O
            // scanning configuration, while holdup time, fallback mode and the channel mappings
            // come from RamConfiguration. If either is missing, nothing of this sub-section is
            // written.
            if (ioScanningConfiguration != null && RamConfiguration != null)
            {
                // Nesting from here on: the EtherNet/IP table stays open; the Input and Output
                // tables each open and close in turn; the Drive I/O Profile table stays open
                // around the Inputs and Outputs tables; the two final end calls close Drive I/O
                // Profile and then EtherNet/IP.
                WriteGroupTable(xmlWriter, Resources.EtherNetIP, 1);

                // Ethrenet Ip Profile Parameters
                WriteProfileParameters(xmlWriter, ioScanningConfiguration);

                // Connection Type
                var connectionValue = ioScanningConfiguration?.GetParameter("ConnectionType").GetAttribute("Value").AsDisplayedValue();
                WriteParameter(xmlWriter, "ConnectionType", Resources.ConnectionType, connectionValue);

                // Input T>O
                WriteGroupTable(xmlWriter, "Input T>O", 1);
                // RPI and priority rows call GetValue with the parameter name followed by the
                // Value attribute. Size, type, mode and trigger rows pass IoScanParameter first
                // and the name last. The output rows below use the same split.
                WriteParameter(xmlWriter, inputRpi, "RPI (ms)", GetValue(ioScanningConfiguration, inputRpi, "Value"));
                WriteParameter(xmlWriter, inputSize, "Input Size (bytes)", GetValue(ioScanningConfiguration, IoScanParameter, inputSize));
                WriteParameter(xmlWriter, inputPriority, "Input Priority", GetValue(ioScanningConfiguration, inputPriority, "Value"));
                WriteParameter(xmlWriter, inputType, "Input Type", GetValue(ioScanningConfiguration, IoScanParameter, inputType));
                WriteParameter(xmlWriter, inputMode, "Input Mode", GetValue(ioScanningConfiguration, IoScanParameter, inputMode));
                WriteParameter(xmlWriter, inputTrigger, "Input Trigger", GetValue(ioScanningConfiguration, IoScanParameter, inputTrigger));
                WriteGroupTableEnd(xmlWriter);

                // Output O>T
                WriteGroupTable(xmlWriter, "Output O>T", 1);
                WriteParameter(xmlWriter, outputRpi, "RPI (ms)", GetValue(ioScanningConfiguration, outputRpi, "Value"));
                WriteParameter(xmlWriter, outputSize, "Output Size (bytes)", GetValue(ioScanningConfiguration, IoScanParameter, outputSize));
                WriteParameter(xmlWriter, outputPriority, "Output Priority", GetValue(ioScanningConfiguration, outputPriority, "Value"));
                WriteParameter(xmlWriter, outputType, "Output Type", GetValue(ioScanningConfiguration, IoScanParameter, outputType));
                WriteParameter(xmlWriter, outputMode, "Output Mode", GetValue(ioScanningConfiguration, IoScanParameter, outputMode));
                WriteParameter(xmlWriter, outputTrigger, "Output Trigger", GetValue(ioScanningConfiguration, IoScanParameter, outputTrigger));
                WriteGroupTableEnd(xmlWriter);

                WriteGroupTable(xmlWriter, Resources.Print_Drive_I_O_Profile, 1);

                // The I/O parameter map is built once per handler instance and reused by later
                // prints. The input and output writers below index it without a null check, so it
                // must be set before they run.
                if (_ioParameterList == null)
                {
                    _ioParameterList = GetIoParameterList();
                }

                WriteGroupTable(xmlWriter, Resources.Print_Inputs_Drive_to_Controller, 1);
                WriteInputParameters(xmlWriter);
                WriteGroupTableEnd(xmlWriter);

                WriteGroupTable(xmlWriter, Resources.Print_Outputs_Controller_to_Drive, 1);
                WriteOutputParameters(xmlWriter);
                WriteGroupTableEnd(xmlWriter);

                WriteGroupTableEnd(xmlWriter);
                WriteGroupTableEnd(xmlWriter);
            }

        }
        /// <summary>
        /// Write Input Parameters
        /// </summary>
        /// <param name="xmlWriter"></param>
        private void WriteInputParameters(XmlTextWriter xmlWriter)
        {
            // Input channels come from parameters P151 to P182: index 51 formatted with "00" gives
            // "51", which is appended to "P1". The channel counter runs from 1 to 32 alongside the
            // index, so P151 is Channel 1 and P182 is Channel 32.
            var channel = 1;
            const int initialParameterIndex = 51;
            const int lastParameterIndex = 82;

            for (var parameterIndex = initialParameterIndex; parameterIndex <= lastParameterIndex; parameterIndex++)
            {
                var parameterValue = string.Empty;
                var parameter = "P1" + parameterIndex.ToString("00");
                var key = RamConfiguration?.GetParameter(parameter)?.GetAttribute("Value")?.AsString();
                // The parameter's value is used as a logical address to look up the I/O scan
                // parameter map. A null value, or an address absent from the map, leaves the row
                // text empty.
                if ((key != null) && (_ioParameterList.ContainsKey(key)))
                {
                    parameterValue = $"{_ioParameterList[key].Code} : {_ioParameterList[key].Description} : {_ioParameterList[key].LogicalAddress}";
                }

                if (!string.IsNullOrEmpty(parameterValue))
                {
                    // Rows are written only for mapped channels, and the row name is the bare
                    // index, for example "51" for Channel 1.
                    WriteParameter(xmlWriter, parameterIndex.ToString(), $"Channel {channel}", parameterValue);
                }

                // The counter advances even for skipped channels, so channel numbers stay tied to
                // parameter position rather than to the number of rows printed. If P152 is
                // unmapped, the row after Channel 1 is still Channel 3 for P153.
                channel++;
            }
        }
        /// <summary>
        /// Write Output Parameters
        /// </summary>
        /// <param name="xmlWriter"></param>
        private void WriteOutputParameters(XmlTextWriter xmlWriter)
        {
            var channel = 1;
            const int initialParameterIndex = 1;
            const int lastParameterIndex = 32;
            for (var parameterIndex = initialParameterIndex; parameterIndex <= lastParameterIndex; parameterIndex++)
            {
                var parameterValue = string.Empty;
                // Output channels use P101 to P132 (index 1 formats as "01") with channel numbers
                // 1 to 32. The lookup, row text and skip rule are the same as in
                // WriteInputParameters.
                var parameter = "P1" + parameterIndex.ToString("00");
                var key = RamConfiguration?.GetParameter(parameter)?.GetAttribute("Value").AsString();
                if (key != null && _ioParameterList.ContainsKey(key))
                {
                    parameterValue = $"{_ioParameterList[key].Code} : {_ioParameterList[key].Description} : {_ioParameterList[key].LogicalAddress}";
                }

                if (!string.IsNullOrEmpty(parameterValue))
                {
                    WriteParameter(xmlWriter, parameterIndex.ToString(), $"Channel {channel}", parameterValue);
                }

                channel++;
            }
        }
        /// <summary>
        /// This method write EthernetIp Profile Parameters
        /// </summary>
        /// <param name="xmlWriter"></param>
        /// <param name="ioScanningConfiguration"></param>
        private void WriteProfileParameters(XmlTextWriter xmlWriter, IConfiguration ioScanningConfiguration)
        {
            // The I/O profile comes from the I/O scanning configuration, while holdup time and
            // fallback mode come from RamConfiguration. All three are displayed values, and each
            // may be null and is still written.
            var modbusIo = ioScanningConfiguration?.GetParameter("ModbusTCPIOAdvanceProfile").GetAttribute("Value").AsDisplayedValue();

            var HoldupTime = RamConfiguration?.GetParameter("TOUT")?.GetAttribute("Value")?.AsDisplayedValue();

            var fallbackString = RamConfiguration?.GetParameter("CLL")?.GetAttribute("Value")?.AsDisplayedValue();

            WriteParameter(xmlWriter, "IOProfile", Resources.IOConnectedProfile, modbusIo);
            WriteParameter(xmlWriter, "TOUT", Resources.Print_Holdup_Time, HoldupTime);
            WriteParameter(xmlWriter, "CLL", Resources.Print_Fallback_Mode, fallbackString);

        }

        const string ModbusTcp = "Modbus TCP";
        const string EthernetIp = "EthernetIP";
        public const string IoScanParameter = "IoScanParameter";
        private Dictionary<string, DeviceParam> _ioParameterList;

        /// <summary>
        /// This method gets the IO parameter list.
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, DeviceParam> GetIoParameterList()
        {
            // Builds the map both channel writers consult: every non-null parameter of
            // IOScanParametersGroup becomes a DeviceParam keyed by its mbAddress text. A missing
            // model or group yields an empty map, so every channel lookup fails and no channel
            // rows are printed.
            var ioParameterList = new Dictionary<string, DeviceParam>();
            var group = DevicePm?.GetModel(DeviceParametersModel)?.GetGroup("IOScanParametersGroup");
            var parameters = group?.GetParameters();

            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    if (parameter != null)
                    {
                        var deviceParam = new DeviceParam()
                        {
                            Code = parameter.GetAttribute("Mnemo")?.AsString(),
                            Description = parameter.GetAttribute("LongLabel")?.AsDisplayedValue(),
                            LogicalAddress = parameter.GetAttribute("mbAddress")?.AsString()
                        };
                        // Parameters without an mbAddress attribute are left out, since no channel
                        // value could ever match them.
                        if (deviceParam.LogicalAddress != null)
                        {
                            // Dictionary.Add throws on a repeated key. Two parameters sharing an
                            // mbAddress raise an ArgumentException, which ends the whole print at
                            // the catch in GetOptionEthernetCustomPrintData.
                            ioParameterList.Add(deviceParam.LogicalAddress, deviceParam);
                        }
                    }
                }
            }

            return ioParameterList;
        }

        /// <summary>
        /// This method write Rate setting data information.
        /// </summary>
        /// <param name="xmlWriter"></param>
        private void WriteRateSettingData(XmlTextWriter xmlWriter)
        {
            // The two rate rows, from RDS1 and RDS2, are written under the same name and label, so
            // only their order tells them apart.
            var parameterName = "ratesettings";
            var nameTranslated = Resources.Ratesetting;
            var attribute = GenericInformationAdvancedConfiguration?.GetParameter("RDS1")?.GetAttribute("Value").AsDisplayedValue();

            WriteParameter(xmlWriter, parameterName, nameTranslated, attribute);

            attribute = GenericInformationAdvancedConfiguration?.GetParameter("RDS2")?.GetAttribute("Value").AsDisplayedValue();

            WriteParameter(xmlWriter, parameterName, nameTranslated, attribute);
        }

        /// <summary>
        /// Write Storm protection Swap word data Information.
        /// </summary>
        /// <param name="xmlWriter"></param>
        private void WriteStormProtectionSwapWordData(XmlTextWriter xmlWriter)
        {
            // Storm Protection
            var stormProtection = GenericInformationAdvancedConfiguration?.GetParameter("StormProtection")?.GetAttribute("Value").AsDisplayedValue();
            WriteParameter(xmlWriter, "StormProtection", Resources.Print_Storm_Protection, stormProtection);

            // Swap Word
            stormProtection = RamConfiguration.GetParameter("TWOC").GetAttribute("Value").AsDisplayedValue();
            // The same local is reused for the swap word order. It comes from the TWOC parameter
            // of RamConfiguration rather than from the generic advanced configuration, and the
            // caller has already checked that RamConfiguration is not null.
            WriteParameter(xmlWriter, "Swapwordorder", Resources.Swapwordorder, stormProtection);
        }

        /// <summary>
        /// Write Advance Rstp Information.
        /// </summary>
        /// <param name="xmlWriter"></param>
        private void WriteRstpInformation(XmlTextWriter xmlWriter)
        {
            //Definition of variables
            var bridgePriorityPath = "BridgePriority";
            var helloTimeTag = "HelloTime";
            var maxAgeTimeTag = "MaxAgeTime";
            var port1PriorityTag = "Port1Priority";
            var port1PathCostTag = "Port1PathCost";
            var port1SelectTag = "Port1Select";
            var port2PriorityTag = "Port2Priority";
            var port2PathCostTag = "Port2PathCost";
            var port2SelectTag = "Port2Select";

            WriteGroupTable(xmlWriter, "RSTP");
            // Read on each call: the kernel's elements provider fetches the element for DomainId
            // plus the environment element id, and the panel-support attribute is taken from its
            // parameter manager port. If no element is found, the field becomes null and the
            // single-row RSTP layout is used.
            supportRstpNewPanel =
    Owner.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>
            (Owner.Kernel.DomainId + EnvironmentModuleElementId)?.parameterManagerPort.GetAttribute(SupportRstpFunction);
            // The synchronization flag is read separately through ElementPath; only the exact text
            // YES counts as synchronized.
            var isSynchronized = ElementPath.GetAttribute(Owner.Kernel.DomainId + SystemExtraPath + SynchronizedPath, Owner.Kernel);

            string parameterName;

            // When the RSTP configuration is missing, only the empty RSTP table is written; the
            // Bridge and Ports sub-tables appear only inside this block.
            if (RstpConfiguration != null)
            {
                // The NEW panel layout prints four status rows in place of the single Enable RSTP
                // row. Any other value, including a null attribute, selects the single row.
                if (supportRstpNewPanel?.AsString() == RstpPanelNew)
                {
                    parameterName = RstpConfiguration.GetParameter(RstpCurrentStateAdvanced)?.GetAttribute("Value").AsDisplayedValue();
                    WriteParameter(xmlWriter, RstpCurrentStateAdvanced, "Embedded RSTP actual configuration", parameterName);
                    // The requested-state row is filled from the RSTPState parameter but written
                    // under the ST1C name, so the source value that the other layout shows as
                    // Enable RSTP appears here as the requested state.
                    parameterName = RstpConfiguration.GetParameter(RstpStatus).GetAttribute("Value").AsDisplayedValue();
                    WriteParameter(xmlWriter, RstpRequestedStateAdvanced, "RSTP requested state", parameterName);
                    // Service and modification status are read from the configuration only when
                    // the device is synchronized. Otherwise both rows print the fixed text
                    // Offline, and the stored values are not shown.
                    if (isSynchronized != null && isSynchronized.AsString() == SynchronizedYes)
                    {
                        parameterName = RstpConfiguration.GetParameter(RstpServiceStateAdvanced)?.GetAttribute("Value").AsDisplayedValue();
                        WriteParameter(xmlWriter, RstpServiceStateAdvanced, "Embedded RSTP service status", parameterName);
                        parameterName = RstpConfiguration.GetParameter(RstpRequestStatusAdvanced)?.GetAttribute
                        ("Value").AsDisplayedValue();
                        WriteParameter(xmlWriter, RstpRequestStatusAdvanced, "Embedded RSTP modification status", parameterName);
                    }
                    else
                    {
                        WriteParameter(xmlWriter, RstpServiceStateAdvanced, "Embedded RSTP service status", "Offline");
                        WriteParameter(xmlWriter, RstpRequestStatusAdvanced, "Embedded RSTP modification status", "Offline");
                    }
                }
                else
                {
                    parameterName = RstpConfiguration.GetParameter(RstpStatus)?.GetAttribute("Value").AsDisplayedValue();
                    WriteParameter(xmlWriter, RstpStatus, "Enable RSTP", parameterName);
                }

                // Bridge and Ports are level-1 sub-tables, each opened and closed here, so only
                // the RSTP table is still open after this block.
                WriteGroupTable(xmlWriter, "Bridge", 1);
                parameterName = RstpConfiguration.GetParameter(bridgePriorityPath)?.GetAttribute("Value").AsDisplayedValue();
                WriteParameter(xmlWriter, bridgePriorityPath, "Bridge Priority", parameterName);

                parameterName = RstpConfiguration.GetParameter(helloTimeTag)?.GetAttribute("Value")
               .AsDisplayedValue();
                WriteParameter(xmlWriter, helloTimeTag, "Hello Time", parameterName);

                parameterName = RstpConfiguration.GetParameter(maxAgeTimeTag)?.GetAttribute("Value")
               .AsDisplayedValue();
                WriteParameter(xmlWriter, maxAgeTimeTag, "Max age time", parameterName);

                WriteGroupTableEnd(xmlWriter);
                WriteGroupTable(xmlWriter, "Ports", 1);
                parameterName = RstpConfiguration.GetParameter(port1PriorityTag)?.GetAttribute("Value").
                AsDisplayedValue();
                WriteParameter(xmlWriter, port1PriorityTag, "Port 1 priority", parameterName);

                parameterName = RstpConfiguration.GetParameter(port1PathCostTag)?.GetAttribute("Value").
                AsDisplayedValue();
                WriteParameter(xmlWriter, port1PathCostTag, "Port 1 path cost", parameterName);
                parameterName = RstpConfiguration.GetParameter(port1SelectTag)?.GetAttribute("Value").
                AsDisplayedValue();
                WriteParameter(xmlWriter, port1SelectTag, "Port 1 select", parameterName);

                parameterName = RstpConfiguration.GetParameter(port2PriorityTag)?.GetAttribute("Value")
               .AsDisplayedValue();
                WriteParameter(xmlWriter, port2PriorityTag, "Port 2 priority", parameterName);

                parameterName = RstpConfiguration.GetParameter(port2PathCostTag)?.GetAttribute("Value")
               .AsDisplayedValue();
                WriteParameter(xmlWriter, port2PathCostTag, "Port 2 path cost", parameterName);

                parameterName = RstpConfiguration.GetParameter(port2SelectTag)?.GetAttribute("Value")
               .AsDisplayedValue();
                WriteParameter(xmlWriter, port2SelectTag, "Port 2 select", parameterName);
                WriteGroupTableEnd(xmlWriter);
            }
            // The Ports table is closed inside the block above; this closes the RSTP table.
            WriteGroupTableEnd(xmlWriter);
        }
        private void WriteAdvanceFdrInformation(XmlTextWriter xmlWriter)
        {
            var deviceFdrFunctionTag = "EnableFDR";
            var deviceFdrconfigTag = "SynchroDirection";
            var deviceAutoSyncTag = "AutomaticSynchroCycle";

            // The FDR table is written even when the configuration is missing, and is then printed
            // empty.
            WriteGroupTable(xmlWriter, "FDR");
            if (AdvanceFdrConfiguration != null)
            {
                string parameterName = AdvanceFdrConfiguration.GetParameter(deviceFdrFunctionTag)?.GetAttribute("Value").AsDisplayedValue();
                WriteParameter(xmlWriter, deviceFdrFunctionTag, "Device FDR function", parameterName);

                parameterName = AdvanceFdrConfiguration.GetParameter(deviceFdrconfigTag)?.GetAttribute("Value").AsDisplayedValue();
                WriteParameter(xmlWriter, deviceFdrconfigTag, "Configuration transfer direction", parameterName);

                parameterName = AdvanceFdrConfiguration.GetParameter("SynchroMode")?.GetAttribute("Value").AsDisplayedValue();
                // The SynchroMode parameter is written under the row name syncmode rather than
                // under its own id.
                WriteParameter(xmlWriter, "syncmode", "Automatic Synchronization", parameterName);

                parameterName = AdvanceFdrConfiguration.GetParameter(deviceAutoSyncTag)?.GetAttribute
                ("Value").AsDisplayedValue();
                WriteParameter(xmlWriter, deviceAutoSyncTag, "Automatic synchro cycle (sec)", parameterName);
            }

            WriteGroupTableEnd(xmlWriter);
        }
        /// <summary>
        /// This method write Advanced DNS Information.
        /// </summary>
        /// <param name="xmlWriter"></param>
        private void WriteAdvancedDnsInformation(XmlTextWriter xmlWriter)
        {
            var dhcpTag = "DNSEnabled";

            // DNS rows read values with GetAttributeValue rather than AsDisplayedValue. The DNS
            // table is printed empty when the configuration is missing.
            WriteGroupTable(xmlWriter, "DNS");
            if (AdvanceDnsConfiguration != null)
            {
                string parameterName = AdvanceDnsConfiguration.GetParameter(dhcpTag)?.GetAttributeValue("Value");
                WriteParameter(xmlWriter, dhcpTag, "Obtain DNS server address automatically", parameterName);

                var primaryAddress1 = AdvanceDnsConfiguration.GetParameter("PreferredDNSServerIP1")?.GetAttributeValue("Value");
                var primaryAddress2 = AdvanceDnsConfiguration.GetParameter("PreferredDNSServerIP2")?.GetAttributeValue("Value");
                var primaryAddress3 = AdvanceDnsConfiguration.GetParameter
                ("PreferredDNSServerIP3")?.GetAttributeValue("Value");
                var primaryAddress4 = AdvanceDnsConfiguration.GetParameter
                ("PreferredDNSServerIP4")?.GetAttributeValue("Value");

                // The preferred and alternate addresses each join four octet parameters. String
                // concatenation turns a missing octet into an empty segment, so four missing
                // octets print as three dots.
                WriteParameter(xmlWriter, "PreferredDNSServerIP", "Preferred DNS Server", primaryAddress1 + "." + primaryAddress2 + "." + primaryAddress3 + "." + primaryAddress4);

                primaryAddress1 = AdvanceDnsConfiguration.GetParameter("AlternateDNSServerIP1")?.GetAttributeValue("Value");
                primaryAddress2 = AdvanceDnsConfiguration.GetParameter("AlternateDNSServerIP2")?.GetAttributeValue("Value");
                primaryAddress3 = AdvanceDnsConfiguration.GetParameter
                ("AlternateDNSServerIP3")?.GetAttributeValue("Value");
                primaryAddress4 = AdvanceDnsConfiguration.GetParameter
                ("AlternateDNSServerIP4")?.GetAttributeValue("Value");

                WriteParameter(xmlWriter, "AlternateDNSServerIP", "Alternate DNS Server", primaryAddress1 + "." + primaryAddress2 + "." + primaryAddress3 + "." + primaryAddress4);
            }
            WriteGroupTableEnd(xmlWriter);
        }
        private void WriteAdvanceSnmpInformation(XmlTextWriter xmlWriter)
        {
            // This try block keeps an SNMP failure local. The exception is swallowed, the table
            // end calls at the bottom are skipped, and the RSTP and IP Master sections still run.
            try
            {
                //Definition of variables
                var systemNameTag = "SystemName";
                var systemLocationTag = "SystemLocation";
                var systemContactTag = "SystemContact";
                var getCommunityNameTag = "GetCommunityName";
                var setCommunityNameTag = "SetCommunityName";
                var trapCommunityNameTag = "TrapCommunityName";
                var coldStartTrapTag = "ColdStartTrap";
                var linkDownTrapTag = "LinkDownTrap";
                var linkUpTrapTag = "LinkUpTrap";
                var trapEnable = "TrapEnable";
                var authenticationFailureTrapTag = "AuthenticationFailureTrap";

                // Table balance: SNMP and Manager's IP Address are opened here. With a
                // configuration, Manager's IP Address is closed inside the block and Enabled Traps
                // is left open, so the two end calls at the bottom close Enabled Traps and then
                // SNMP. Without a configuration, those calls close Manager's IP Address and then
                // SNMP.
                WriteGroupTable(xmlWriter, "SNMP");

                WriteGroupTable(xmlWriter, "Manager's IP Address", 1);

                if (AdvanceSnmpConfiguration != null)
                {
                    string parameterValue = AdvanceSnmpConfiguration.GetParameter("SnmpManager1")?.GetAttributeValue
                    ("Value");
                    WriteParameter(xmlWriter, "Manager1", "Manager 1", parameterValue);
                    parameterValue = AdvanceSnmpConfiguration.GetParameter("SnmpManager2")?.GetAttributeValue
                    ("Value");
                    WriteParameter(xmlWriter, "Manager2", "Manager 2", parameterValue);
                    WriteGroupTableEnd(xmlWriter);

                    WriteGroupTable(xmlWriter, "Agent", 1);
                    parameterValue = AdvanceSnmpConfiguration.GetParameter(systemNameTag)?.GetAttributeValue
                    ("Value");
                    // new char() is the NUL character, so Trim strips NUL padding from both ends
                    // of the text values, and a null value prints as an empty string.
                    WriteParameter(xmlWriter, systemNameTag, "System Name", parameterValue?.Trim(new char()) ?? string.Empty);
                    parameterValue = AdvanceSnmpConfiguration.GetParameter(systemLocationTag)?.GetAttributeValue
                    ("Value");
                    WriteParameter(xmlWriter, systemLocationTag, "System Location", parameterValue?.Trim(new char()) ?? string.Empty);
                    parameterValue = AdvanceSnmpConfiguration.GetParameter(systemContactTag)?.GetAttributeValue
                    ("Value");
                    WriteParameter(xmlWriter, systemContactTag, "System Contact", parameterValue?.Trim(new char()) ?? string.Empty);
                    WriteGroupTableEnd(xmlWriter);

                    WriteGroupTable(xmlWriter, "Comunity Names", 1);
                    parameterValue = AdvanceSnmpConfiguration.GetParameter(getCommunityNameTag)?.GetAttributeValue
                    ("Value");
                    WriteParameter(xmlWriter, getCommunityNameTag, "Get", parameterValue?.Trim(new char()) ?? string.Empty);
                    parameterValue = AdvanceSnmpConfiguration.GetParameter(setCommunityNameTag)?.GetAttributeValue
                    ("Value");
                    WriteParameter(xmlWriter, setCommunityNameTag, "Set", parameterValue?.Trim(new char()) ?? string.Empty);
                    parameterValue = AdvanceSnmpConfiguration.GetParameter(trapCommunityNameTag)?.GetAttributeValue
                    ("Value");
                    WriteParameter(xmlWriter, trapCommunityNameTag, "Trap", parameterValue?.Trim(new char()) ?? string.Empty);
                    WriteGroupTableEnd(xmlWriter);

                    // Trap rows read the TrapEnable attribute instead of Value, and they are
                    // neither trimmed nor replaced with an empty string when null.
                    WriteGroupTable(xmlWriter, "Enabled Traps", 1);
                    parameterValue = AdvanceSnmpConfiguration.GetParameter(coldStartTrapTag)?.GetAttribute(trapEnable).AsString();
                    WriteParameter(xmlWriter, coldStartTrapTag, "Cold Start Trap", parameterValue);
                    parameterValue = AdvanceSnmpConfiguration.GetParameter(linkDownTrapTag)?.GetAttribute(trapEnable).AsString();
                    WriteParameter(xmlWriter, linkDownTrapTag, "Link Down Trap", parameterValue);
                    parameterValue = AdvanceSnmpConfiguration.GetParameter(linkUpTrapTag)?.GetAttribute(trapEnable).AsString();
                    WriteParameter(xmlWriter, linkUpTrapTag, "Link Up Trap", parameterValue);
                    parameterValue = AdvanceSnmpConfiguration.GetParameter(authenticationFailureTrapTag)?.GetAttribute(trapEnable).AsString();
                    WriteParameter(xmlWriter, authenticationFailureTrapTag, "Authentication failure trap", parameterValue);
                }

                WriteGroupTableEnd(xmlWriter);
                WriteGroupTableEnd(xmlWriter);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// This method write Advance Sntp Information.
        /// </summary>
        /// <param name="xmlWriter"></param>
        private void WriteAdvanceSntpInformation(XmlTextWriter xmlWriter)
        {
            // The SNTP table and its SNTP Settings sub-table are opened whether or not the
            // configuration exists, and the two end calls close them in reverse order.
            var nameTranslated = "SNTP";
            var groupName = nameTranslated;

            WriteGroupTable(xmlWriter, groupName);

            WriteGroupTable(xmlWriter, "SNTP Settings", 1);
            if (AdvanceSntpConfiguration != null)
            {
                string parameterName = AdvanceSntpConfiguration.GetParameter("EnableSNTP")?.GetAttributeValue("Value");
                WriteParameter(xmlWriter, "EnableSNTP", "SNTP", parameterName);

                // The server row names PrimaryServerIP and SecondaryServerIP differ from the
                // parameter ids they are read from.
                parameterName = AdvanceSntpConfiguration.GetParameter("SntpPrimaryServer")?.GetAttributeValue("Value");
                WriteParameter(xmlWriter, "PrimaryServerIP", "Server 1 IP Address", parameterName);

                parameterName = AdvanceSntpConfiguration.GetParameter("SntpSecondaryServer")?.GetAttributeValue("Value");
                WriteParameter(xmlWriter, "SecondaryServerIP", "Server 2 IP Address", parameterName);

                parameterName = AdvanceSntpConfiguration.GetParameter("PollingInterval")?.GetAttributeValue("Value");
                WriteParameter(xmlWriter, "PollingInterval", "Polling Interval (minute)", parameterName);

            }

            WriteGroupTableEnd(xmlWriter);
            WriteGroupTableEnd(xmlWriter);

        }

        /// <summary>
        /// This method write Advanced IPMaster Information
        /// </summary>
        /// <param name="xmlWriter"></param>
        private void WriteAdvancedIpMasterInformation(XmlTextWriter xmlWriter)
        {
            const string enableIPMaster = "EnableIPMaster";
            const string ipMasteraddress1 = "IPMasteraddress1";
            const string ipMasteraddress2 = "IPMasteraddress2";
            const string ipMasteraddress3 = "IPMasteraddress3";
            string parameterValue;
            // IP Master is opened as a single level-1 table rather than its own top-level table,
            // and is closed by the one end call at the bottom.
            WriteGroupTable(xmlWriter, "IP Master", 1);
            if (GenericInformationAdvancedConfiguration != null)
            {
                parameterValue = GenericInformationAdvancedConfiguration.GetParameter(enableIPMaster)?.GetAttributeValue("Value");
                // Only the exact string True prints Enabled; False, any other text or a missing
                // parameter prints Disabled.
                WriteParameter(xmlWriter, enableIPMaster, "Enable IP Master", parameterValue == "True" ? "Enabled" : "Disabled");
                // ip Master Address 1.
                var ip1 = GenericInformationAdvancedConfiguration.GetParameter(Master1IpAddress1)?.GetAttributeValue("Value");
                var ip2 = GenericInformationAdvancedConfiguration.GetParameter(Master1IpAddress2)?.GetAttributeValue("Value");
                var ip3 = GenericInformationAdvancedConfiguration.GetParameter(Master1IpAddress3)?.GetAttributeValue("Value");
                var ip4 = GenericInformationAdvancedConfiguration.GetParameter(Master1IpAddress4)?.GetAttributeValue("Value");
                // The three master addresses use the Master1 to Master3 octet constants. Each
                // joins four values with dots, so missing octets leave empty segments, in the same
                // way as the generic IP rows.
                WriteParameter(xmlWriter, ipMasteraddress1, "IP Master address1", ip1 + "." + ip2 + "." + ip3 + "." + ip4);

                // ip Master Address2
                ip1 = GenericInformationAdvancedConfiguration.GetParameter(Master2IpAddress1)?.GetAttributeValue("Value");
                ip2 = GenericInformationAdvancedConfiguration.GetParameter(Master2IpAddress2)?.GetAttributeValue("Value");
                ip3 = GenericInformationAdvancedConfiguration.GetParameter(Master2IpAddress3)?.GetAttributeValue("Value");
                ip4 = GenericInformationAdvancedConfiguration.GetParameter(Master2IpAddress4)?.GetAttributeValue("Value");
                WriteParameter(xmlWriter, ipMasteraddress2, "IP Master address2", ip1 + "." + ip2 + "." + ip3 + "." + ip4);

                // ip Master Address3
                ip1 = GenericInformationAdvancedConfiguration.GetParameter(Master3IpAddress1)?.GetAttributeValue("Value");
                ip2 = GenericInformationAdvancedConfiguration.GetParameter(Master3IpAddress2)?.GetAttributeValue("Value");
                ip3 = GenericInformationAdvancedConfiguration.GetParameter(Master3IpAddress3)?.GetAttributeValue("Value");
                ip4 = GenericInformationAdvancedConfiguration.GetParameter(Master3IpAddress4)?.GetAttributeValue("Value");
                WriteParameter(xmlWriter, ipMasteraddress3, "IP Master address3", ip1 + "." + ip2 + "." + ip3 + "." + ip4);

            }

            WriteGroupTableEnd(xmlWriter);
        }
        #endregion

    }
}
