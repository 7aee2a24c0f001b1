/*
 * Keeps a drive's communication table in step with its parameter model. Rows 0 to 2 describe the
 * embedded BACnet, Modbus fieldbus and Modbus HMI links, and row 3 is an option-board row added or
 * removed as the linked OB1 name changes. InitializePresenter resolves the BADR and embedded
 * fieldbus address attributes, registers the OB1 name link and subscribes to BADR changes, and
 * ReleasePresenter undoes the link and the subscription. For a supported card,
 * UpdateCommunicationData fills row 3 with the card name and an IP address read from the drive, or
 * built from configured octets when that read yields nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ArchitectureLayer.Architecture;
using CommonDtmPresenter.MyDevice.InformationTopology;
using CommonDtmShared.MyDevice;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using ATVK2DtmKernelPresenters.Properties;

namespace ATVK2DtmKernelPresenters.MyDevice
{
    public class K2MyDeviceCommunicationBusinessPresenter : MyDeviceEmbeddedBoardCommunicationBusinessPresenter
    {
        private const string Ob1NamePath = "OB1_NAME_PATH";
        private const string BadrParameterAttributePath = "MDL#DeviceParameters|CFG#RAM|PRM#BADR|ATB#Value";
        private const string DeviceBrickPath = "#DEV#Drive#DeviceModule.DD.Device";
        private IAttribute _embeddedBACnetAddressValueAttribute;
        private IParameter _driveIdentification;
        private IAttribute _embeddedCardFieldbusAddress;

        /// <summary>
        /// These are row positions in deviceCommunicationData. Indices 0 to 2 follow the order in
        /// which PopulateCommunicationData adds rows, and index 3 exists only after
        /// AddOptionBoardEntry has run.
        /// </summary>
        protected override int IndexEmb
        {
            get { return 0; }
        }

        protected override int IndexModbusFieldbus
        {
            get { return 1; }
        }

        protected override int IndexModbusHMI
        {
            get { return 2; }
        }

        protected override int IndexOb1
        {
            get { return 3; }
        }

        protected override string CurrentDriveIdentificationPath
        {
            get
            {
                return "{0}#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel|MDL#Topology|CFG#Drive_Current|PRM#Drive_Identification|";
            }
        }

        /// <summary>
        /// Formatted with kernel.DomainId when the OB1 name link is registered.
        /// </summary>
        private string Ob1NameAttributePath
        {
            get
            {
                return "{0}#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel|MDL#Topology|CFG#OB1_Temp|PRM#OB1_Identification|ATB#OB1_Name";
            }
        }

        /// <summary>
        /// The returned value is the base result alone. A failure in the later steps is swallowed
        /// and leaves the attributes or the BADR subscription unset without changing the result.
        /// </summary>
        public override bool InitializePresenter(string id)
        {
            var moduleInitializeResult = false;
            try
            {
                moduleInitializeResult = base.InitializePresenter(id);
                // If kernel is null, the whole chain is skipped, including the string.Format
                // argument, so the brick stays null and the BADR attribute below is null too.
                var parametersManagerBrick = kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(string.Format("{0}#DEV#Drive#DeviceModule.CD.ParameterModel", kernel.DomainId));
                _embeddedBACnetAddressValueAttribute = parametersManagerBrick?.GetElement(BadrParameterAttributePath) as IAttribute;
                _driveIdentification = _systemDevice.ParametersManager?.GetElement("MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification") as IParameter;
                _embeddedCardFieldbusAddress = _driveIdentification?.GetAttribute("Drive_Embedded Card Fieldbus Address");
                LinkDeviceCommunicationInformation(true);

                // Subscribing only when the attribute exists keeps row 0's address following BADR
                // edits, and ReleasePresenter removes the same handler.
                if (_embeddedBACnetAddressValueAttribute != null)
                {
                    _embeddedBACnetAddressValueAttribute.ValueChanged += BadrAddressAttributeChanged;
                }
            }
            catch (Exception)
            {
            }

            return moduleInitializeResult;
        }

        /// <summary>
        /// Mirrors InitializePresenter, and as there the return value reflects only the base
        /// release.
        /// </summary>
        public override bool ReleasePresenter()
        {
            var moduleReleaseResult = false;
            try
            {
                moduleReleaseResult = base.ReleasePresenter();
                LinkDeviceCommunicationInformation(false);

                if (_embeddedBACnetAddressValueAttribute != null)
                {
                    _embeddedBACnetAddressValueAttribute.ValueChanged -= BadrAddressAttributeChanged;
                }
            }
            catch (Exception)
            {
            }

            return moduleReleaseResult;
        }

        protected override void LinkDeviceCommunicationInformation(bool linkState)
        {
            try
            {
                base.LinkDeviceCommunicationInformation(linkState);

                if (linkState)
                {
                    // Ob1NamePath is the key that UpdateCommunicationData and
                    // NotificationLinkedDataHasChanged compare against to recognise OB1 name
                    // changes.
                    Linker.RegisterLink(Ob1NamePath, string.Format(Ob1NameAttributePath, kernel.DomainId));
                }
                else
                {
                    Linker.UnRegisterLink(Ob1NamePath);
                }
            }
            catch (Exception)
            {
            }
        }

        protected override void RegisterEmbeddedBoardCommunication()
        {
            try
            {
                base.RegisterEmbeddedBoardCommunication();
                // Runs after the base registration so that row 0 shows the embedded fieldbus
                // address, with a blank value displayed as OFF. If row 0 is missing, the call
                // throws and the exception is swallowed here.
                SetEmbeddedSerialCommunicationAddress(IndexEmb, _embeddedCardFieldbusAddress);
            }
            catch (Exception)
            {
            }
        }

        protected override void PopulateCommunicationData()
        {
            try
            {
                // Order matters: these three adds create rows 0, 1 and 2, matching IndexEmb,
                // IndexModbusFieldbus and IndexModbusHMI.
                AddDeviceCommunicationInformation(new DeviceInformationCommunicationModel() { Fieldbus = Resources.EmbeddedBaCnet, Material = Resources.VariableSpeedDrive });
                AddDeviceCommunicationInformation(new DeviceInformationCommunicationModel() { Fieldbus = Resources.ModbusFieldbus, Material = Resources.VariableSpeedDrive });
                AddDeviceCommunicationInformation(new DeviceInformationCommunicationModel() { Fieldbus = Resources.ModbusHMI, Material = Resources.VariableSpeedDrive });
            }
            catch (Exception)
            {
            }
        }

        protected override void UpdateCommunicationData(string controlId, string value)
        {
            try
            {
                base.UpdateCommunicationData(controlId, value);
                string deviceBrickPath = _systemDevice.Kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel";
                var model = _systemDevice.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(deviceBrickPath)?.GetModel("DeviceParameters");
                var configuration = model?.GetConfiguration("RAM");
                // The O1CT value names the installed option card. If it cannot be read it is null,
                // TryGetValue then throws, and the catch leaves the table unchanged.
                var optionCardSelection = configuration?.GetParameter("O1CT")?.GetAttribute("Value")?.AsString();
                string currentIpAddress = string.Empty;
                IList<IParameter> parameterValueGetCommunicationInfo = null;
                string getIpAddress = string.Empty;
                // Card codes match case-insensitively. An unknown card gives no group name, and
                // two of the codes share the BACnet group.
                if (_getGroupBasedonOptionCard.TryGetValue(optionCardSelection, out var configGroup))
                {
                    getIpAddress = configGroup;
                }

                if (model != null)
                {
                    var groupValuesToUpdate = model.GetGroup(getIpAddress);
                    if (groupValuesToUpdate != null)
                    {
                        parameterValueGetCommunicationInfo = groupValuesToUpdate.GetParameters();
                        currentIpAddress = ReadAndGetDeviceIpAddressFromParameters(parameterValueGetCommunicationInfo);
                    }
                }

                if (currentIpAddress.Equals(string.Empty))
                {
                    if (value == "EtherNet/IP - ModbusTCP")
                    {
                        currentIpAddress = configuration.GetParameter("IC11").GetAttribute("Value").AsObject() + "." + configuration.GetParameter("IC12").GetAttribute("Value").AsObject() + "." + configuration.GetParameter("IC13").GetAttribute("Value").AsObject() + "." + configuration.GetParameter("IC14").GetAttribute("Value").AsObject();
                    }
                    else if (value == "PROFINET" || value == "BACnet/IP")
                    {
                        currentIpAddress = configuration.GetParameter("IPC1").GetAttribute("Value").AsObject() + "." + configuration.GetParameter("IPC2").GetAttribute("Value").AsObject() + "." + configuration.GetParameter("IPC3").GetAttribute("Value").AsObject() + "." + configuration.GetParameter("IPC4").GetAttribute("Value").AsObject();
                    }
                }

                // Row 3 is written only for the OB1 name key, only for one of the three supported
                // card names (an exact, case-sensitive match), and only when the table already has
                // at least four rows.
                if (controlId == Ob1NamePath && _communicationOptionCard.Contains(value) && deviceCommunicationData.Count - 1 >= IndexOb1)
                {
                    deviceCommunicationData[IndexOb1].Fieldbus = value;
                    deviceCommunicationData[IndexOb1].Address = currentIpAddress;
                }
            }
            catch (Exception)
            {
            }
        }

        public override void NotificationLinkedDataHasChanged(object objectId, object newValue)
        {
            // The base handler runs outside the try, so its exceptions reach the caller; only this
            // class's row handling is guarded.
            base.NotificationLinkedDataHasChanged(objectId, newValue);

            try
            {
                if (objectId is string id)
                {
                    if (newValue is string value)
                    {
                        // For a non-communication card, row 3 is removed only when it is the last
                        // row, that is, when Count equals 4.
                        if (id.Equals(Ob1NamePath) && !_communicationOptionCard.Contains(value))
                        {
                            if (deviceCommunicationData.Count - 1 == IndexOb1)
                            {
                                deviceCommunicationData.RemoveAt(IndexOb1);
                            }
                        }
                        else if (deviceCommunicationData.Count - 1 < IndexOb1 && id.Equals(Ob1NamePath))
                        {
                            // Reached for an OB1 name change only when the value is a supported
                            // card. With three rows and the value PROFINET, a fourth row is added,
                            // and a later non-card value removes it again.
                            AddOptionBoardEntry();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The row gets only its material; Fieldbus and Address are filled later by
        /// UpdateCommunicationData.
        /// </summary>
        private void AddOptionBoardEntry()
        {
            AddDeviceCommunicationInformation(new DeviceInformationCommunicationModel() { Material = Resources.OptionBoard });
        }

        /// <summary>
        /// Turns "off" in any casing into OFF, writes the result to row 0, and pushes it to the
        /// embedded card fieldbus address attribute with this presenter passed as the source of the
        /// change.
        /// </summary>
        private void BadrAddressAttributeChanged(object sender, IAttribute attribute)
        {
            var badrAddress = attribute?.AsString();
            if (badrAddress != null)
            {
                var newBadrAddress = badrAddress.Equals("OFF", StringComparison.OrdinalIgnoreCase) ? "OFF" : badrAddress;
                deviceCommunicationData[IndexEmb].Address = newBadrAddress;
                _embeddedCardFieldbusAddress?.ChangeFrom(this, newBadrAddress);
            }
        }

        /// <summary>
        /// Leaves the row untouched when the attribute or its string value is null. A blank address
        /// becomes OFF, matching how BadrAddressAttributeChanged shows that state.
        /// </summary>
        private void SetEmbeddedSerialCommunicationAddress(int index, IAttribute embeddedCardFieldbusAddress)
        {
            if (embeddedCardFieldbusAddress != null)
            {
                var embeddedBoardAddress = embeddedCardFieldbusAddress.AsString();
                if (embeddedBoardAddress != null)
                {
                    deviceCommunicationData[index].Address = embeddedBoardAddress.Equals(string.Empty, StringComparison.OrdinalIgnoreCase) ? "OFF" : embeddedBoardAddress;
                }
            }
        }

        /// <summary>
        /// Checked with List.Contains, so card names must match exactly, including case.
        /// </summary>
        private readonly List<string> _communicationOptionCard = new List<string>()
        {
            "BACnet/IP",
            "EtherNet/IP - ModbusTCP",
            "PROFINET"
        };

        /// <summary>
        /// Maps an O1CT card code to the name of the parameter group that UpdateCommunicationData
        /// reads.
        /// </summary>
        private readonly Dictionary<string, string> _getGroupBasedonOptionCard = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
        {
            { "ADV", "ParameterValuesToUpdateFromDriveForEthernet" },
            { "BACIP", "ParameterValuesToUpdateFromDriveForBacnet" },
            { "PNT2", "ParameterValuesToUpdateFromDriveForBacnet" }
        };

        private string ReadAndGetDeviceIpAddressFromParameters(IList<IParameter> parameterValuesToUpdateFromDrive)
        {
            var deviceBrickPath = this.kernel.DomainId + DeviceBrickPath;
            IDeviceBrick deviceElement = this.kernel.ElementsProvider.GetElement<DeviceBrick>(deviceBrickPath);
            var address = string.Empty;
            if (parameterValuesToUpdateFromDrive != null)
            {
                // There is one slot per parameter, in list order. A null parameter, or one without
                // a UInt16 mbAddress, leaves its slot null so that positions stay aligned.
                var addressesToRead = new object[parameterValuesToUpdateFromDrive.Count];
                var index = 0;
                foreach (var parameter in parameterValuesToUpdateFromDrive)
                {
                    if (parameter != null)
                    {
                        if (parameter.GetAttribute("mbAddress") is UInt16Attribute modbusAddress)
                        {
                            addressesToRead[index] = modbusAddress.Value;
                        }
                    }

                    index++;
                }

                object[] resultReponseFromReadParamsNonCons = null;

                // No read is attempted without a protocols manager or while it reports a timeout.
                // The method then returns an empty string, which makes the caller use its
                // fallback.
                if (deviceElement.ProtocolsManager != null && !deviceElement.ProtocolsManager.IsInTimeout())
                {
                    resultReponseFromReadParamsNonCons = deviceElement.ProtocolsManager.ExecuteCommunicationService("ReadParamsNonCons", addressesToRead);
                }

                // Element 1 of the service response is expected to hold the ReadParamResult array.
                if (resultReponseFromReadParamsNonCons != null && resultReponseFromReadParamsNonCons.Length >= 2)
                {
                    if (resultReponseFromReadParamsNonCons[1] is ReadParamResult[] readParamsValue && readParamsValue != null)
                    {
                        var ipAddressOrGatewayAddress = readParamsValue.Take(4).Select(p => p.value.ToString()).ToArray();
                        address = string.Join(".", ipAddressOrGatewayAddress);
                    }
                }
            }

            return address;
        }
    }
}
