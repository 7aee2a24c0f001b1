/*
 * Extends the base communication-table handler so that, after a change to the address attribute,
 * the Modbus HMI row's address and the fieldbus address follow the new value, with "OFF" mapped to
 * "248".
 */
using CommonDtmPresenter.MyDevice.InformationTopology;
using ParametersManager.Valorizations.Attributes;
using System;

namespace AtsBasicDtmKernelPresenters.MyDevice
{
    public class AtsBasicMyDeviceCommunicationTableBusinessPresenter : MyDeviceCommunicationTableBusinessPresenter
    {
        protected override void AddAddressAttributeChanged(object sender, IAttribute attribute)
        {
            try
            {
                base.AddAddressAttributeChanged(sender, attribute);
                var attributeValue = attribute?.AsString();
                // With fewer than two communication rows only the base handling applies and
                // nothing here is updated.
                if (deviceCommunicationData != null && deviceCommunicationData.Count >= 2)
                {
                    // The comparison ignores case, so "off" or "Off" also become "248"; any other
                    // text, such as "12", passes through unchanged.
                    var updatedUriValue = attributeValue.Equals("OFF", StringComparison.OrdinalIgnoreCase) ? "248" : attributeValue;
                    deviceCommunicationData[IndexModbusHMI].Address = updatedUriValue;
                    _fieldBusOpenStyleAddress.ChangeFrom(this, updatedUriValue);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
