/*
 * Keeps the device communication table in step with the drive. The table has Modbus rows and one
 * option-board row at a fixed index. PopulateCommunicationData builds the rows.
 * LinkDeviceCommunicationInformation registers linked parameter paths and copies the Modbus
 * addresses in. Change notifications then add or remove the option-board row when the option-board
 * fieldbus value changes. Value updates write the fieldbus name and address into that row. Each
 * override swallows exceptions, so a failure leaves the table as it was.
 */
using System;
using CommonDtmPresenter.MyDevice.InformationTopology;
using CommonDtmShared.MyDevice;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ATS48PlusDtmKernelPresenters.Properties;
using ParametersManager.Valorizations.Parameters;

namespace ATS48PlusDtmKernelPresenters.InformationTopologyPanel
{
    public class Ats48PlusMyDeviceCommunicationTableBusinessPresenter : MyDeviceCommunicationTableBusinessPresenter
    {
        #region Fields

        /// <summary>
        /// These are the link identifiers registered with Linker. The same strings come back as
        /// objectId in notifications and as controlId in updates, so the switch and equality checks
        /// depend on them matching.
        /// </summary>
        private const string ModbusFieldbusAddressPathName = "FIELDBUS_ADDRESS_PATH";
        private const string ModbusHMIFieldbusAddressPathName = "HMI_FIELDBUS_ADDRESS_PATH";
        private const string OBFieldbusPathName = "OB_FIELDBUS_PATH";
        private const string OBFieldbusAddressPathName = "OB_FIELDBUS_ADDRESS_PATH";

        #endregion

        #region Properties

        /// <summary>
        /// This is built fresh on each read from CurrentDriveIdentificationPath, so it follows any
        /// change to that base path.
        /// </summary>
        private string OBFieldbusAddressPath
        {
            get { return CurrentDriveIdentificationPath + "ATB#Drive_Option Board 1 Fieldbus Address"; }
        }

        private string OBFieldbusPath
        {
            get { return CurrentDriveIdentificationPath + "ATB#Drive_Option Board 1 Fieldbus"; }
        }

        #endregion

        #region Override methods

        /// <summary>
        /// Only the option-board fieldbus link changes the row count here. Every notification,
        /// including that one, is then passed to the base class.
        /// </summary>
        public override void NotificationLinkedDataHasChanged(object objectId, object newValue)
        {
            try
            {
                var valueParam = objectId as string;
                if (valueParam != null && valueParam.Equals(OBFieldbusPathName))
                {
                    var communicationCardValue = newValue as string;
                    if (communicationCardValue != null)
                    {
                        // A null new value does nothing. An empty value or the "none" option-board
                        // text counts as no board fitted.
                        if (string.IsNullOrEmpty(communicationCardValue) ||
                            communicationCardValue.Equals(Resources.OPTION_BOARD_NONE, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The row is removed only when the option-board row is the last row.
                            // With _indexOb1 = 2, that means Count is exactly 3.
                            if (deviceCommunicationData.Count - 1 == _indexOb1)
                            {
                                deviceCommunicationData.RemoveAt(_indexOb1);
                            }
                        }
                        else if (deviceCommunicationData.Count - 1 < _indexOb1)
                        {
                            AddOptionBoardEntry();
                        }
                    }
                }

                base.NotificationLinkedDataHasChanged(objectId, newValue);
            }
            catch (Exception)
            {
            }
        }

        protected override void PopulateCommunicationData()
        {
            try
            {
                base.PopulateCommunicationData();
                // This runs after the base rows are filled, so the option-board row is appended
                // after them.
                AddOptionBoardEntry();
            }
            catch (Exception)
            {
            }
        }

        protected override void UpdateCommunicationData(string controlId, string value)
        {
            base.UpdateCommunicationData(controlId, value);

            try
            {
                // The write is skipped while no option-board row exists, for example after it was
                // removed because no board is fitted.
                if (deviceCommunicationData.Count - 1 >= _indexOb1)
                {
                    switch (controlId)
                    {
                        case OBFieldbusPathName:
                            deviceCommunicationData[_indexOb1].Fieldbus = value;
                            break;
                        case OBFieldbusAddressPathName:
                            deviceCommunicationData[_indexOb1].Address = value;
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Links are registered and unregistered under the same four identifiers, so the true and
        /// false calls must stay paired.
        /// </summary>
        protected override void LinkDeviceCommunicationInformation(bool linkState)
        {
            try
            {
                if (linkState)
                {
                    Linker.RegisterLink(ModbusFieldbusAddressPathName, string.Format(ModbusFieldbusAddressPath, kernel.DomainId));
                    Linker.RegisterLink(ModbusHMIFieldbusAddressPathName, string.Format(ModbusHMIAddressPath, kernel.DomainId));
                    Linker.RegisterLink(OBFieldbusPathName, string.Format(OBFieldbusPath, kernel.DomainId));
                    Linker.RegisterLink(OBFieldbusAddressPathName, string.Format(OBFieldbusAddressPath, kernel.DomainId));

                    // get modbus address
                    SetModbusAddress();
                }
                else
                {
                    Linker.UnRegisterLink(ModbusFieldbusAddressPathName);
                    Linker.UnRegisterLink(ModbusHMIFieldbusAddressPathName);
                    Linker.UnRegisterLink(OBFieldbusPathName);
                    Linker.UnRegisterLink(OBFieldbusAddressPathName);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Methods

        private void SetModbusAddress()
        {
            var systemDeviceModule = kernel.ElementsProvider.GetElement<DeviceBrick>(kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice");
            var systemDeviceBrick = systemDeviceModule as SystemDeviceBrick;

            // If the parameters manager is null, or the element is not an IParameter, both
            // attributes below come out null and no address is changed.
            var parameterIdentification = systemDeviceBrick.ParametersManager
                    ?.GetElement("MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification") as IParameter;

            //Drive Info
            var fieldBusAddress = parameterIdentification?.GetAttribute("Drive_FieldbusAddress");
            var hmiFieldBusAddress = parameterIdentification?.GetAttribute("Drive_Internal Card 7 Info.Address");

            SetModbusSerialCommunicationAddress(IndexModbusFieldbus, fieldBusAddress);
            SetModbusSerialCommunicationAddress(IndexModbusHMI, hmiFieldBusAddress);
        }

        /// <summary>
        /// A null attribute, or one whose AsString returns null, leaves the row's address
        /// untouched.
        /// </summary>
        private void SetModbusSerialCommunicationAddress(int index, IAttribute _fieldBusAddress)
        {
            if (_fieldBusAddress != null)
            {
                string value = _fieldBusAddress.AsString();

                if (value != null)
                {
                    // An empty address falls back to "248". For example, "" gives "248" and "5"
                    // stays "5".
                    deviceCommunicationData[index].Address = value.Equals(string.Empty, StringComparison.OrdinalIgnoreCase) ? "248" : value;
                }
            }
        }

        private void AddOptionBoardEntry()
        {
            AddDeviceCommunicationInformation(new DeviceInformationCommunicationModel { Material = Resources.OptionCard });
        }
        #endregion
        /// <summary>
        /// This is the row index of the option-board entry. The add, remove and update logic above
        /// compares Count - 1 against it.
        /// </summary>
        private readonly int _indexOb1 = 2;
    }
}
