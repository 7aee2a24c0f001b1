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
            deviceCommunicationData.Add(new DeviceInformationCommunicationModel { Fieldbus = "Modbus" });
            deviceCommunicationData.Add(new DeviceInformationCommunicationModel { Fieldbus = "Modbus HMI" });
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
            return true;
        }

        public override bool ReleasePresenter()
        {
            if (addressAttribute != null)
            {
                addressAttribute.ValueChanged -= OnAddressAttributeChanged;
            }
            return base.ReleasePresenter();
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
