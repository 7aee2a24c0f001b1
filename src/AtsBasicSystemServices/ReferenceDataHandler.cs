/*
 * Reads the drive's reference string through the ReadObjects service and uses it in three ways. It
 * is checked against the firmware/reference configuration and compared with the reference stored
 * in the topology. It is also written, together with the matching maximum current, into the
 * identification parameters. ReadDeviceReference is the shared read and returns an empty string on
 * any failure. The topology reference comes from the parent device's parameters, while
 * communication goes through the device brick itself.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AtsBasicDtmModel.TopologyDataModel;
using AtsBasicSystemServices.Properties;
using RENLAVO.FM;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace AtsBasicSystemServices
{
    /// <summary>
    /// Reference data handler class
    /// </summary>
    public class ReferenceDataHandler
    {
        private const ushort ReferenceObjectId = 1;
        private readonly IDeviceBrick _deviceBrickInstance;
        /// <summary>
        /// Parent device of the given brick; GetDtmReference reads the topology reference from its
        /// parameters.
        /// </summary>
        private readonly IDeviceBrick _systemBrickInstance;
        private ReadFirmwareReferenceConfiguration _readFirmwareReferenceConfiguration;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceDataHandler"/> class.
        /// </summary>
        /// <param name="deviceBrick">device brick instance</param>
        public ReferenceDataHandler(IDeviceBrick deviceBrick)
        {
            this._deviceBrickInstance = deviceBrick;
            this._systemBrickInstance = deviceBrick?.ParentDevice;
        }

        /// <summary>
        /// Validates the device reference.
        /// </summary>
        /// <returns>whether the device reference exists or not</returns>
        public bool ValidateDeviceReference()
        {
            var deviceReference = this.ReadDeviceReference();
            // A new configuration reader is built on each call; an empty reference from a failed
            // read is passed to ValidateReference unchanged.
            bool isReferenceValid = new ReadFirmwareReferenceConfiguration(this._deviceBrickInstance.Kernel)
                .ValidateReference(deviceReference);
            if (!isReferenceValid)
            {
                // The error dialog needs the device brick to be a SystemDeviceBrick with a
                // function manager; otherwise false is returned without a message.
                SystemDeviceBrick systemDeviceInstance = this._deviceBrickInstance as SystemDeviceBrick;
                if (systemDeviceInstance?.functionManager != null)
                {
                    MsgConf confirmError = new MsgConf(MsgIco.Error, MsgStyle.ApplicationModal, MsgBt.Ok, Resource.MessageDriveReference);
                    var errorCondition = new List<string>() { Resource.MessageUnknownRefConf };
                    systemDeviceInstance.functionManager.DisplayMessageDialogBox(confirmError, errorCondition);
                }
            }

            return isReferenceValid;
        }

        /// <summary>
        /// Validates the drive DTM reference.
        /// </summary>
        /// <returns>whether the device reference matches the reference in the topology or not</returns>
        public bool ValidateDriveDtmReference()
        {
            bool isReferenceValid = false;
            try
            {
                string dtmReference = this.GetDtmReference();
                // The comparison is exact and case-sensitive, so e.g. "ABC" and "abc" do not
                // match; an exception while reading yields false.
                isReferenceValid = this.ReadDeviceReference()?.Equals(dtmReference) ?? false;
            }
            catch (Exception)
            {
            }

            return isReferenceValid;
        }

        /// <summary>
        /// Updates device reference and nominal characteristics.
        /// </summary>
        /// <param name="identificationParamHandler">identification parameter handler</param>
        /// <returns>whether reference and nominal characteristics updated or not</returns>
        public bool UpdateReferenceAndCharacteristics(IdentificationParamHandler identificationParamHandler)
        {
            bool updated = false;
            try
            {
                var deviceReference = this.ReadDeviceReference();
                // An empty reference returns false before anything is written, so the stored
                // parameters keep their previous values.
                if (string.IsNullOrEmpty(deviceReference))
                {
                    return updated;
                }

                this._readFirmwareReferenceConfiguration = new ReadFirmwareReferenceConfiguration(this._deviceBrickInstance.Kernel);
                // The maximum current the configuration gives for this reference is written below
                // as Drive_Nominal Current.
                var maxCurrent = this._readFirmwareReferenceConfiguration?.GetMaxCurrentForReference(deviceReference);
                var referenceDtmParam = "Drive_Reference";
                var referenceDrive = "Drive_Displayed Reference";
                var currentDtmParam = "Drive_Nominal Current";
                identificationParamHandler?.UpdateParameter(referenceDtmParam, deviceReference);
                // The same device reference fills both the reference and the displayed reference.
                identificationParamHandler?.UpdateParameter(referenceDrive, deviceReference);
                identificationParamHandler?.UpdateParameter(currentDtmParam, maxCurrent);
                updated = true;
            }
            catch (Exception)
            {
            }

            return updated;
        }

        internal string GetDtmReference()
        {
            string reference = string.Empty;
            // The Drive_Temp identification is read, so the comparison is made against the
            // temporary topology; a missing attribute gives an empty string.
            IAttribute driveReferenceDtmAttribute = this._systemBrickInstance?.ParametersManager?.GetAttribute("MDL#Topology|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Reference");
            if (driveReferenceDtmAttribute != null)
            {
                reference = driveReferenceDtmAttribute.AsString();
            }

            return reference;
        }

        internal string ReadDeviceReference()
        {
            string deviceReference = string.Empty;
            try
            {
                object[] objectsIds = new object[] { ReferenceObjectId };
                object[] result = this._deviceBrickInstance?.ProtocolsManager?.ExecuteCommunicationService(
                "ReadObjects", objectsIds);
                if (result != null && result.Length == 2 && result[0] is bool)
                {
                    var transportResults = result[1] as ReadObjectResult[];
                    // More than one transport result is accepted, but only the first is decoded,
                    // and only when its value bytes are non-empty.
                    if (transportResults != null && transportResults.Length >= 1 && transportResults[0].value != null
                    && transportResults[0].value.Length != 0)
                    {
                        deviceReference = Encoding.ASCII.GetString(transportResults[0].value);
                    }
                }
            }
            catch (Exception)
            {
            }

            return deviceReference;
        }
    }
}
