using System.Collections.Generic;
using System.Linq;
using CommonDtmShared.MyDevice;
using GUILibraryInterfaces.UIPresenter;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary.UISpecificMessages;

namespace CommonDtmPresenter.MyDevice.InformationTopology
{
    /// <summary>
    /// The business side of the device communication table: the Modbus fieldbus row and the Modbus
    /// HMI (open style port) row. The drive's Modbus address parameter gives the fieldbus row its
    /// address, which is written back into the drive identification; each change sends the rows to
    /// the panel as "DeviceCommunication".
    /// </summary>
    public class MyDeviceCommunicationTableBusinessPresenter : FunctionalBusinessPresenter
    {
        private const string DriveParameterModelPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        private const string AddressParameterPath = "MDL#DeviceParameters|CFG#RAM|PRM#ADD|ATB#Value";
        private const string SystemParameterModelPath = "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel";
        private const string DriveIdentificationPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification";

        protected readonly List<DeviceInformationCommunicationModel> deviceCommunicationData = new List<DeviceInformationCommunicationModel>();

        /// <summary>The drive identification's address of the fieldbus row.</summary>
        protected IAttribute _fieldBusAddress;

        /// <summary>The drive identification's address of the HMI (open style) row.</summary>
        protected IAttribute _fieldBusOpenStyleAddress;

        private IAttribute addressAttribute;

        private const string FieldbusAddressLinkId = "FIELDBUS_ADDRESS_PATH";
        private const string HMIAddressLinkId = "HMI_FIELDBUS_ADDRESS_PATH";

        protected virtual int IndexModbusFieldbus
        {
            get { return 0; }
        }

        protected virtual int IndexModbusHMI
        {
            get { return 1; }
        }

        public override bool InitializePresenter(string id)
        {
            base.InitializePresenter(id);
            deviceCommunicationData.Clear();
            PopulateCommunicationData();
            IParameter driveIdentification = kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + SystemParameterModelPath)?.GetElement(DriveIdentificationPath) as IParameter;
            _fieldBusAddress = driveIdentification?.GetAttribute("Drive_FieldbusAddress");
            _fieldBusOpenStyleAddress = driveIdentification?.GetAttribute("Drive_Internal Card 7 Info.Address");
            deviceCommunicationData[IndexModbusFieldbus].Address = _fieldBusAddress?.AsString();
            deviceCommunicationData[IndexModbusHMI].Address = _fieldBusOpenStyleAddress?.AsString();
            addressAttribute = kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + DriveParameterModelPath)?.GetElement(AddressParameterPath) as IAttribute;
            if (addressAttribute != null)
            {
                addressAttribute.ValueChanged += OnAddressAttributeChanged;
            }
            LinkDeviceCommunicationInformation(true);
            return true;
        }

        public override bool ReleasePresenter()
        {
            if (addressAttribute != null)
            {
                addressAttribute.ValueChanged -= OnAddressAttributeChanged;
            }
            LinkDeviceCommunicationInformation(false);
            return base.ReleasePresenter();
        }

        /// <summary>The drive identification parameter's global path, "{0}" standing for the domain id; an attribute path follows it.</summary>
        protected virtual string CurrentDriveIdentificationPath
        {
            get { return "{0}" + SystemParameterModelPath + "|" + DriveIdentificationPath + "|"; }
        }

        protected string ModbusFieldbusAddressPath
        {
            get { return CurrentDriveIdentificationPath + "ATB#Drive_FieldbusAddress"; }
        }

        protected string ModbusHMIAddressPath
        {
            get { return CurrentDriveIdentificationPath + "ATB#Drive_Internal Card 7 Info.Address"; }
        }

        /// <summary>The rows the table starts with: the Modbus fieldbus and the Modbus HMI.</summary>
        protected virtual void PopulateCommunicationData()
        {
            AddDeviceCommunicationInformation(new DeviceInformationCommunicationModel { Fieldbus = "Modbus" });
            AddDeviceCommunicationInformation(new DeviceInformationCommunicationModel { Fieldbus = "Modbus HMI" });
        }

        protected void AddDeviceCommunicationInformation(DeviceInformationCommunicationModel information)
        {
            deviceCommunicationData.Add(information);
        }

        /// <summary>Links (or unlinks) the drive identification's addresses of the two Modbus rows.</summary>
        protected virtual void LinkDeviceCommunicationInformation(bool linkState)
        {
            if (linkState)
            {
                Linker.RegisterLink(FieldbusAddressLinkId, string.Format(ModbusFieldbusAddressPath, kernel?.DomainId));
                Linker.RegisterLink(HMIAddressLinkId, string.Format(ModbusHMIAddressPath, kernel?.DomainId));
            }
            else
            {
                Linker.UnRegisterLink(FieldbusAddressLinkId);
                Linker.UnRegisterLink(HMIAddressLinkId);
            }
        }

        /// <summary>A linked value changed: the row it belongs to takes it.</summary>
        protected virtual void UpdateCommunicationData(string controlId, string value)
        {
            if (controlId == FieldbusAddressLinkId)
            {
                deviceCommunicationData[IndexModbusFieldbus].Address = value;
            }
            else if (controlId == HMIAddressLinkId)
            {
                deviceCommunicationData[IndexModbusHMI].Address = value;
            }
        }

        /// <summary>Each linked change updates the rows and sends them to the panel.</summary>
        public override void NotificationLinkedDataHasChanged(object objectId, object newValue)
        {
            UpdateCommunicationData(objectId as string, newValue?.ToString());
            NotifyHMIEventOccured(new EventInfo(panelId) { InfoId = "DeviceCommunication", Value = deviceCommunicationData.ToList() });
        }

        /// <summary>The drive's Modbus address changed: the fieldbus row and the drive identification take it.</summary>
        protected virtual void AddAddressAttributeChanged(object sender, IAttribute attribute)
        {
            string address = attribute.AsString();
            deviceCommunicationData[IndexModbusFieldbus].Address = address;
            _fieldBusAddress?.ChangeFrom(this, address);
        }

        private void OnAddressAttributeChanged(object sender, IAttribute attribute)
        {
            AddAddressAttributeChanged(sender, attribute);
            NotifyHMIEventOccured(new EventInfo(panelId) { InfoId = "DeviceCommunication", Value = deviceCommunicationData.ToList() });
        }
    }
}
