/*
 * Reads identification data from the drive through the protocols manager's ReadObjects service and
 * writes it into the drive identification parameter of the topology model.
 * InitializeIdentificationParameters must run first: it selects the import or current
 * identification parameter. Until that parameter is found, GetAttribute returns null and
 * UpdateParameter writes nothing. Each Update method reads at most one object, formats its bytes
 * with CommonUtilities helpers and writes named attributes. The Update methods swallow exceptions
 * and return false for any failure or unexpected response shape. GetAttribute falls back to the
 * device parameter model's RAM configuration when the identification parameter lacks an attribute.
 */
using System;
using System.Text;
using AtsBasicSystemServices.Properties;
using AtsBasicSystemServices.ServiceHelper;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using static AtsBasicSystemServices.ServiceHelper.CommonUtilities;

namespace AtsBasicSystemServices
{
    /// <summary>
    /// Identification parameter handler class
    /// </summary>
    public class IdentificationParamHandler
    {
        /// <summary>
        /// The protocols manager
        /// </summary>
        protected readonly IProtocolsManagerPort protocolsManager;
        /// <summary>
        /// StatusIndex (0) is used below as the index of the first ReadObjectResult, and
        /// ResultIndex (1) as a result count, not as positions in the raw service response.
        /// </summary>
        private const ushort StatusIndex = 0;
        private const ushort ResultIndex = 1;
        private const ushort VendorNameObjectId = 0;
        private const ushort ProductSerialNumberObjectId = 128;
        private const ushort VgpObjectId = 129;
        private const ushort ControlBoardObjectId = 130;
        private const ushort PowerBoardObjectId = 131;
        private const ushort EmbeddedKeypadObjectId = 132;
        private const ushort McuSafetyBoardObjectId = 137;
        private readonly IDeviceBrick deviceBrickInstance;
        /// <summary>
        /// Set by InitializeIdentificationParameters; while it is null, attribute lookups and
        /// writes through it are skipped.
        /// </summary>
        private IParameter identificationParamter;
        /// <summary>
        /// Exact result count required by the vendor-name and serial-number reads; the board reads
        /// accept one or more results.
        /// </summary>
        private const int ExpectedResultLength = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="IdentificationParamHandler"/> class.
        /// </summary>
        /// <param name="deviceBrick">device brick instance</param>
        public IdentificationParamHandler(IDeviceBrick deviceBrick)
        {
            this.deviceBrickInstance = deviceBrick;
            this.protocolsManager = this.deviceBrickInstance?.ProtocolsManager;
        }

        /// <summary>
        /// Initialize the identification parameter instance
        /// </summary>
        /// <param name="parameterManager">parameter manager instance</param>
        /// <param name="topologyEnum">topology enum to check if import or current</param>
        public void InitializeIdentificationParameters(IParametersManagerPort parameterManager, TopologyModelEnum topologyEnum)
        {
            try
            {
                // Any enum value other than IMPORT or CURRENT leaves the previously selected
                // parameter unchanged.
                if (topologyEnum == TopologyModelEnum.IMPORT)
                {
                    this.identificationParamter = parameterManager?.GetElement("MDL#Topology|CFG#Drive_Temp|PRM#Drive_Identification") as IParameter;
                }
                else if (topologyEnum == TopologyModelEnum.CURRENT)
                {
                    this.identificationParamter = parameterManager?.GetElement("MDL#Topology|CFG#Drive_Current|PRM#Drive_Identification") as IParameter;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets the attribute.
        /// </summary>
        /// <param name="attributeName">name of the attribute.</param>
        /// <returns>attribute matching attribute name in topology model</returns>
        public IAttribute GetAttribute(string attributeName)
        {
            IAttribute attribute = null;
            try
            {
                if (this.identificationParamter != null)
                {
                    // The identification parameter is tried first; only a missing attribute falls
                    // back to the Value attribute of a same-named parameter in the device
                    // parameter model.
                    IAttribute identificationAttribute = this.identificationParamter.GetAttribute(attributeName);
                    if (identificationAttribute == null)
                    {
                        identificationAttribute = this.GetValueAttributeFromParameterModel(attributeName);
                    }

                    if (identificationAttribute != null)
                    {
                        attribute = identificationAttribute;
                    }
                }
            }
            catch (Exception)
            {
            }

            return attribute;
        }

        /// <summary>
        /// Updates vendor name.
        /// </summary>
        /// <returns>vendor name updated or not.</returns>
        public bool UpdateVendorName()
        {
            bool updated = false;
            try
            {
                var objectIds = new object[] { VendorNameObjectId };
                ReadObjectResult[] results = this.ExecuteCommunicationService(
                    "ReadObjects", objectIds);
                if (results != null && results.Length == ExpectedResultLength)
                {
                    ReadObjectResult vendorResult = results[0];
                    // The bytes are decoded as ASCII without trimming; a null value makes
                    // GetString throw, and the method returns false.
                    string driveVendorName = Encoding.ASCII.GetString(vendorResult.value);
                    var vendorName = "Drive_VendorName";
                    this.UpdateParameter(vendorName, driveVendorName);
                    updated = true;
                }
            }
            catch (Exception)
            {
            }

            return updated;
        }

        /// <summary>
        /// Updates product serial number.
        /// </summary>
        /// <returns>product serial number updated or not.</returns>
        public bool UpdateProductSerialNumber()
        {
            bool updated = false;
            try
            {
                var objectIds = new object[] { ProductSerialNumberObjectId };
                ReadObjectResult[] results = this.ExecuteCommunicationService("ReadObjects", objectIds);
                if (results != null && results.Length == ExpectedResultLength)
                {
                    string serialNumber = CommonUtilities.GetSerialNumber(results[StatusIndex], 14);
                    var productSerial = "Drive_Product serial number";
                    this.UpdateParameter(productSerial, serialNumber);
                    updated = true;
                }
            }
            catch (Exception)
            {
            }

            return updated;
        }

        /// <summary>
        /// Updates VGP value.
        /// </summary>
        /// <param name="downgradedCom">Value indicating whether com downgraded.</param>
        /// <returns>VGP value updated or not</returns>
        public bool UpdateVgpValue(bool downgradedCom)
        {
            bool updated = false;
            try
            {
                // With a downgraded connection nothing is read, the stored VGP is left as it was
                // and false is returned.
                if (!downgradedCom)
                {
                    var objectIds = new object[] { VgpObjectId };
                    ReadObjectResult[] results = this.ExecuteCommunicationService("ReadObjects", objectIds);
                    // Requires exactly one result, since ResultIndex is 1.
                    if (results != null && results.Length == ResultIndex)
                    {
                        byte[] bytes = results[StatusIndex].value;
                        // Only the first two bytes are converted, so a value shorter than two
                        // bytes throws and returns false; the VGP is stored as a short, not a
                        // string.
                        short vgpValue = (short)CommonUtilities.ConvertToInt(new byte[] { bytes[0], bytes[1] });
                        string driveVgp = "Drive_VGP";
                        this.UpdateParameter(driveVgp, vgpValue);
                        updated = true;
                    }
                }
            }
            catch (Exception)
            {
            }

            return updated;
        }

        /// <summary>
        /// Updates control board data.
        /// </summary>
        /// <param name="firmwareVersionHandler">firmware version handler instance</param>
        /// <returns>Whether control board data updated or not</returns>
        public bool UpdateControlBoardData(FirmwareVersionDataHandler firmwareVersionHandler)
        {
            bool updatedBoardData = false;
            try
            {
                var objectIds = new object[] { ControlBoardObjectId };
                ReadObjectResult[] results = this.ExecuteCommunicationService("ReadObjects", objectIds);
                // One or more results are accepted, and only the first is used.
                if (results != null && results.Length >= ResultIndex)
                {
                    string version = CommonUtilities.FormatVersionToString(results[StatusIndex], 4);
                    if (string.IsNullOrEmpty(version))
                    {
                        // An empty version falls back to the resource default message; here the
                        // serial number and checksum are written as formatted, without that
                        // fallback.
                        version = Resource.GetDefaultMessage;
                    }

                    string serialNumber = CommonUtilities.GetSerialNumber(
                        results[StatusIndex], 10);
                    string checkSum = CommonUtilities.FormatGetCheckSumValueToString(
                        results[StatusIndex], 2);
                    // These names must match attributes in the identification parameter, or
                    // UpdateParameter skips the write and the method still returns true.
                    var controlBoardVersion = "Drive_Internal Card 1 Info.Version";
                    var ControlBoardSerialNumber = "Drive_Internal Card 1 Info.SerialNumber";
                    var controlBoardCheckSum = "Drive_Internal Card 1 Info.Checksum";
                    this.UpdateParameter(attributeName: controlBoardVersion, value: version);
                    this.UpdateParameter(attributeName: ControlBoardSerialNumber, value: serialNumber);
                    this.UpdateParameter(attributeName: controlBoardCheckSum, value: checkSum);
                    updatedBoardData = true;
                }
            }
            catch (Exception)
            {
            }

            return updatedBoardData;
        }

        /// <summary>
        /// Updates power board information.
        /// </summary>
        /// <returns>Whether power board information updated or not</returns>
        public bool UpdatePowerBoardInformation()
        {
            bool updatedPowerBoardInformation = false;
            try
            {
                var objectIds = new object[] { PowerBoardObjectId };
                ReadObjectResult[] results = this.ExecuteCommunicationService("ReadObjects", objectIds);
                if (results != null && results.Length >= ResultIndex)
                {
                    string version = CommonUtilities.FormatVersionToString(results[StatusIndex], 4);
                    if (string.IsNullOrEmpty(version))
                    {
                        version = Resource.GetDefaultMessage;
                    }

                    string serialNumber = CommonUtilities.GetSerialNumber(
                        results[StatusIndex], 10);
                    // For the power board, both the version and the serial number fall back to the
                    // resource default when empty.
                    if (string.IsNullOrEmpty(serialNumber))
                    {
                        serialNumber = Resource.GetDefaultMessage;
                    }

                    string checkSum = CommonUtilities.FormatGetCheckSumValueToString(
                        results[StatusIndex], 2);
                    var powerBoardVersion = "Drive_Internal Card 2 Info.Version";
                    var powerBoardSerialNumber = "Drive_Internal Card 2 Info.SerialNumber";
                    var powerBoardCheckSum = "Drive_Internal Card 2 Info.Checksum";

                    // Update in Topology Identification
                    this.UpdateParameter(attributeName: powerBoardVersion, value: version);
                    this.UpdateParameter(attributeName: powerBoardSerialNumber, value: serialNumber);
                    this.UpdateParameter(attributeName: powerBoardCheckSum, value: checkSum);
                    updatedPowerBoardInformation = true;
                }
            }
            catch (Exception)
            {
            }

            return updatedPowerBoardInformation;
        }

        /// <summary>
        /// Updates mcu safety board data.
        /// </summary>
        /// <returns>Whether mcu safety board data updated or not</returns>
        public bool UpdateMCUSafetyBoardData()
        {
            bool updated = false;
            try
            {
                var objectIds = new object[] { McuSafetyBoardObjectId };
                ReadObjectResult[] results = this.ExecuteCommunicationService("ReadObjects", objectIds);
                if (results != null && results.Length >= ResultIndex)
                {
                    string version = CommonUtilities.FormatVersionToString(results[StatusIndex], 4);
                    if (string.IsNullOrEmpty(version))
                    {
                        // For the MCU safety board, an empty version or serial number is written
                        // as an empty string instead of the resource default.
                        version = string.Empty;
                    }

                    string serialNumber = CommonUtilities.GetSerialNumber(
                        results[StatusIndex], 10);
                    if (string.IsNullOrEmpty(serialNumber))
                    {
                        serialNumber = string.Empty;
                    }

                    string checkSum = CommonUtilities.FormatGetCheckSumValueToString(
                        results[StatusIndex], 2);
                    // A result with no value bytes is written as version "V0.0IE00" and checksum
                    // "0x0000", overriding whatever the formatters returned.
                    if (results[StatusIndex].value == null)
                    {
                        version = "V0.0IE00";
                        checkSum = "0x0000";
                    }

                    var mcuSafetyVersion = "Drive_Internal Card 8 Info.Version";
                    var mcuSafetySerialNumber = "Drive_Internal Card 8 Info.SerialNumber";
                    var mcuSafetyCheckSum = "Drive_Internal Card 8 Info.Checksum";
                    this.UpdateParameter(attributeName: mcuSafetyVersion, value: version);
                    this.UpdateParameter(attributeName: mcuSafetySerialNumber, value: serialNumber);
                    this.UpdateParameter(attributeName: mcuSafetyCheckSum, value: checkSum);
                    updated = true;
                }
            }
            catch (Exception)
            {
            }

            return updated;
        }

        /// <summary>
        /// Updates embedded keypad information.
        /// </summary>
        /// <returns>embedded keypad information updated or not</returns>
        public bool UpdateEmbeddedKeypadInformation()
        {
            bool updated = false;
            try
            {
                var objectIds = new object[] { EmbeddedKeypadObjectId };
                ReadObjectResult[] results = this.ExecuteCommunicationService("ReadObjects", objectIds);
                if (results != null && results.Length >= ResultIndex)
                {
                    // The embedded keypad passes 3, 9 and 5 to the version, serial-number and
                    // checksum formatters, where the boards pass 4, 10 and 2.
                    string version = CommonUtilities.FormatVersionToString(results[StatusIndex], 3);
                    if (string.IsNullOrEmpty(version))
                    {
                        version = Resource.GetDefaultMessage;
                    }

                    string serialNumber = CommonUtilities.GetSerialNumber(results[StatusIndex], 9);
                    if (string.IsNullOrEmpty(serialNumber))
                    {
                        serialNumber = Resource.GetDefaultMessage;
                    }

                    string checkSum = CommonUtilities.FormatGetCheckSumValueToString(
                        results[StatusIndex], 5);
                    var embeddedKeyboardVersion =
                        "Drive_Internal Card 3 Info.Version";
                    var embeddedKeyboardSerialNumber =
                        "Drive_Internal Card 3 Info.SerialNumber";
                    var embeddedKeyboardCheckSum = "Drive_Internal Card 3 Info.Checksum";
                    this.UpdateParameter(attributeName: embeddedKeyboardVersion, value: version);
                    this.UpdateParameter(attributeName: embeddedKeyboardSerialNumber, value: serialNumber);
                    this.UpdateParameter(attributeName: embeddedKeyboardCheckSum, value: checkSum);
                    updated = true;
                }
            }
            catch (Exception)
            {
            }

            return updated;
        }

        /// <summary>
        /// Looks up the drive device module's parameter model under the kernel's domain id, then
        /// its DeviceParameters model, the RAM configuration and the named parameter, and returns
        /// that parameter's Value attribute. Any missing step yields null, and the as cast also
        /// yields null if the attribute is not an IExtendedAttribute.
        /// </summary>
        internal IAttribute GetValueAttributeFromParameterModel(string parameterName)
        {
            IAttribute attribute = null;
            try
            {
                if (this.deviceBrickInstance?.Kernel?.ElementsProvider != null)
                {
                    string domainPrmPath = $"{this.deviceBrickInstance.Kernel.DomainId}#DEV#Drive#DeviceModule.CD.ParameterModel";
                    // If the domain's drive parameter model is not registered with the elements
                    // provider, null is returned.
                    if (this.deviceBrickInstance.Kernel.ElementsProvider.ContainsElement(domainPrmPath))
                    {
                        IModel deviceParameterModel = this.deviceBrickInstance.Kernel.ElementsProvider
                            .GetElement<ParametersManagerBrick>(domainPrmPath)?.GetModel("DeviceParameters");
                        IParameter deviceParameter = deviceParameterModel?.GetConfiguration("RAM")?.GetParameter(parameterName);
                        attribute = deviceParameter?.GetAttribute("Value") as IExtendedAttribute;
                    }
                }
            }
            catch (Exception)
            {
            }

            return attribute;
        }

        /// <summary>
        /// Writes through the identification parameter with this handler as the change source. A
        /// null identification parameter, a missing attribute or an exception is ignored, so the
        /// Update methods report true even when a named attribute is absent.
        /// </summary>
        internal void UpdateParameter(string attributeName, object value)
        {
            try
            {
                if (this.identificationParamter != null)
                {
                    var parameter = this.identificationParamter.GetAttribute(attributeName);
                    parameter?.ChangeFrom(this, value, true);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Unwraps the service response, which must be a two-item array of a bool and a
        /// ReadObjectResult array; the array is returned, and any other shape or a missing
        /// protocols manager gives null. The bool's value itself is not inspected.
        /// </summary>
        private ReadObjectResult[] ExecuteCommunicationService(string serviceId, object[] objectIds)
        {
            ReadObjectResult[] results = null;

            object[] result = this.protocolsManager?.ExecuteCommunicationService(serviceId, objectIds);

            if (result != null && result.Length == 2 && result[0] is bool && result[1] is ReadObjectResult[])
            {
                results = (ReadObjectResult[])result[1];
            }

            return results;
        }
    }
}
