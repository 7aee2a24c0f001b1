/*
 * Reads the connected drive's product reference through the "ReadObjects" communication service.
 * It checks that reference against the firmware reference configuration and against the reference
 * stored in the parent device's topology. ReadDeviceReference is the single source of the drive
 * value for the validation and update methods, and GetDtmReference supplies the topology value to
 * compare with. UpdateReferenceAndCharacteristics looks up current, supply voltage and power for
 * the trimmed reference and writes them, with the reference, through an
 * IdentificationParamHandler. Every method catches exceptions and falls back to false or an empty
 * string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ATVK2SystemServices.IdentificationParameterHandler;
using ATVK2SystemServices.Properties;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;
using K2Dtm.Common.TopologyDataModel;

namespace ATVK2SystemServices.ServiceHelper
{
    /// <summary>
    /// Class to handle Reference data. It contains method to check Validity of the reference.
    /// </summary>
    public class ReferenceDataHandler
    {
        private readonly IDeviceBrick _deviceBrickInstance;
        /// <summary>
        /// Parent of the drive brick, taken once at construction; GetDtmReference reads from its
        /// parameters manager, so a brick without a parent yields an empty topology reference.
        /// </summary>
        private readonly IDeviceBrick _systemBrickInstance;
        private const ushort statusIndex = 0;
        private const ushort resultIndex = 1;
        /// <summary>
        /// Object identifier requested through ReadObjects for the product code.
        /// </summary>
        private const ushort productCodeId = 1;
        private const ushort productCodeIndex = 0;
        private const int expectedResultLength = 1;
        /// <summary>
        /// Set only by UpdateReferenceAndCharacteristics, each call replacing it;
        /// ValidateDeviceReference builds its own local configuration instead.
        /// </summary>
        private ReadFirmwareReferenceConfiguration _readFirmwareReferenceConfiguration;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceDataHandler"/> class.
        /// </summary>
        /// <param name="deviceBrick">The device brick.</param>
        public ReferenceDataHandler(IDeviceBrick deviceBrick)
        {
            _deviceBrickInstance = deviceBrick;
            _systemBrickInstance = deviceBrick?.ParentDevice;
        }

        /// <summary>
        /// Validates the device reference.
        /// </summary>
        public bool ValidateDeviceReference()
        {
            bool success = false;
            try
            {
                string deviceReference = ReadDeviceReference();

                // The kernel is dereferenced directly, so a null brick throws and the catch
                // returns false.
                ReadFirmwareReferenceConfiguration referenceConfiguration = new ReadFirmwareReferenceConfiguration(_deviceBrickInstance.Kernel);
                success = referenceConfiguration.ValidateReference(deviceReference);
                // On rejection an informational OK-only message appears, but only when the drive
                // brick is itself a SystemDeviceBrick with a functionManager; the result stays
                // false either way.
                if (!success)
                {
                    SystemDeviceBrick device = _deviceBrickInstance as SystemDeviceBrick;

                    if (device?.functionManager!= null)
                    {
                        device.functionManager.DisplayMessageDialogBox(
                            new MsgConf(MsgIco.Inf_S_2, MsgStyle.OkOnly, MsgBt.Btn1,
                                Resources.MessageDriveReference),
                            new List<string> { Resources.MessageUnknownRefConf });
                    }
                }
            }
            catch (Exception)
            {
                //Do Nothing
            }

            return success;
        }

        /// <summary>
        /// Validates the drive drive reference.
        /// </summary>
        public bool ValidateDriveDtmReference()
        {
            bool success = false;

            try
            {
                String dtmReference = GetDtmReference();

                // Validate Reference
                bool? status = ReadDeviceReference()?.TrimEnd().Equals(dtmReference);

                // A failed read yields an empty string, not null, so this compares with the
                // topology reference; trailing padding is removed from the read before the exact comparison.
                success = status.Value;
            }
            catch (Exception)
            {
                //Do Nothing
            }

            return success;
        }

        /// <summary>
        /// Updates the reference and characteristics.
        /// </summary>
        /// <param name="identificationParamHandler">The identification parameter handler.</param>
        public bool UpdateReferenceAndCharacteristics(IdentificationParamHandler identificationParamHandler)
        {
            bool success = false;

            try
            {
                String deviceReference = ReadDeviceReference();
                // Trailing padding is removed first, so an all-blank read counts as empty and the
                // method returns false without writing anything.
                deviceReference = deviceReference.TrimEnd();
                if (String.IsNullOrEmpty(deviceReference))
                    return success;
                _readFirmwareReferenceConfiguration = new ReadFirmwareReferenceConfiguration(_deviceBrickInstance.Kernel);
                // Each characteristic is looked up by the trimmed reference and passed on to the
                // handler as returned.
                String current = _readFirmwareReferenceConfiguration?.GetMaxCurrentForReference(deviceReference);
                String voltage = _readFirmwareReferenceConfiguration?.GetSupplyVoltageForReference(deviceReference);
                String power = _readFirmwareReferenceConfiguration?.GetMaxPowerForReference(deviceReference);

                // Attribute Updataion
                String attributeReference = "Drive_Reference";
                String attributeDisplayRef = "Drive_Displayed Reference";
                String attributeNomCurrent = "Drive_Nominal Current";
                String attributeSupplyVoltage = "Drive_Supply Voltage";
                String attributeNomPower = "Drive_Nominal Power";

                // Update drive reference attribute
                identificationParamHandler?.UpdateParameter(attributeReference, deviceReference);

                //Update Displayed reference attribute
                identificationParamHandler?.UpdateParameter(attributeDisplayRef, deviceReference);

                // Update drive nominal current attribute
                identificationParamHandler?.UpdateParameter(attributeNomCurrent, current);

                // Update Voltage attribute
                identificationParamHandler?.UpdateParameter(attributeSupplyVoltage, voltage);

                //Update Nominal Power attribute
                identificationParamHandler?.UpdateParameter(attributeNomPower, power);

                // Still reached when identificationParamHandler is null, because the ?. calls then
                // skip every write.
                success = true;
            }
            catch (Exception)
            {
                //Do Nothing
            }

            return success;
        }

        /// <summary>
        /// Reads the Drive topology reference
        /// </summary>
        internal String GetDtmReference()
        {
            String dtmReference = string.Empty;
            // This topology path is read from the parent device, not from the drive brick; a
            // missing attribute leaves the empty default.
            string referenceAttribute = "MDL#Topology|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Reference";

            try
            {
                var attribute = _systemBrickInstance?.ParametersManager?.GetAttribute(referenceAttribute);
                if (attribute != null)
                    dtmReference = attribute.AsString();
            }
            catch (Exception)
            {
                //Do Nothing
            }

            return dtmReference;
        }

        /// <summary>
        /// Reads the product code
        /// </summary>
        internal String ReadDeviceReference()
        {
            String deviceReference = String.Empty;
            try
            {
                object[] parameters = { productCodeId };

                object[] result = _deviceBrickInstance?.ProtocolsManager?.ExecuteCommunicationService("ReadObjects", parameters);

                // The reply must be a Boolean status at index 0 and a ReadObjectResult array at
                // index 1.
                if (result != null && result.Length >= 2 && result[statusIndex] is Boolean)
                {
                    var productCode = result[resultIndex] as ReadObjectResult[];

                    if (productCode != null)
                    {
                        ReadObjectResult[] res = productCode;

                        // One or more results are accepted and only the first is used; its bytes
                        // are decoded as ASCII and may carry trailing padding, which
                        // ValidateDriveDtmReference and UpdateReferenceAndCharacteristics remove
                        // with TrimEnd.
                        if (res.Length >= expectedResultLength &&
                            res[productCodeIndex].value != null &&
                            res[productCodeIndex].value.Length > 0)
                        {
                            deviceReference = Encoding.ASCII.GetString(res[productCodeIndex].value);
                        }
                    }
                }
            }
            catch (Exception)
            {
                //Do Nothing
            }

            return deviceReference;
        }
    }
}
