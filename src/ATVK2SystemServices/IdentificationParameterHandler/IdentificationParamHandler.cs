using System.Linq;
using System.Text;
using AtvK2DtmConstants;
using ATVK2SystemServices.ServiceHelper;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;

namespace ATVK2SystemServices.IdentificationParameterHandler
{
    /// <summary>
    /// This class provides the Read Communication protocol mechanism for Drive Identification Parameters.
    /// </summary>
    public class IdentificationParamHandler : BaseIdentificationParameterHandler
    {
        private const int expectedResultLength = 1;
        protected override string TempIdentificationParameterPath => "MDL#Topology|CFG#Drive_Temp|PRM#Drive_Identification";
        protected override string CurrentIdentificationParameterPath => "MDL#Topology|CFG#Drive_Current|PRM#Drive_Identification";

        public IdentificationParamHandler(IDeviceBrick deviceBrick)
             : base(deviceBrick)
        {

        }
        /// <summary>
        /// This function read the Vendor name information from the Drive (via the communication protocol) and updates the Identification Parameter.
        /// </summary>
        /// <returns></returns>
        public bool UpdateVendorName()
        {
            var result = false;
            string vendorNameIdParamName = "Drive_VendorName";
            try
            {
                // Object 0 holds the vendor name, decoded as ASCII bytes.
                object[] objectIds = { (ushort)0 };
                ReadObjectResult[] readResult = ExecuteCommunicationService("ReadObjects", objectIds);
                if (readResult != null && readResult.Length >= expectedResultLength)
                {
                    ReadObjectResult objResult = readResult[0];
                    string propValue = Encoding.ASCII.GetString(objResult.value);
                    UpdateParameter(vendorNameIdParamName, propValue);
                    result = true;
                }
            }
            catch (System.Exception)
            {
                //no-exception
            }
            return result;
        }

        /// <summary>
        /// This function read the product serial number information from the Drive (via the communication protocol) and updates the Identification Parameter (within the topology).
        /// </summary>
        /// <returns></returns>
        public bool UpdateProductSerialNumber()
        {
            var result = false;
            string productSerialNumberIdParamName = "Drive_Product serial number";
            try
            {
                object[] objectIds = { (ushort)0x0080 };
                ReadObjectResult[] readResult = ExecuteCommunicationService("ReadObjects", objectIds);
                // This check requires exactly one reply, unlike the >= check in the vendor name
                // read.
                if (readResult != null && readResult.Length == expectedResultLength)
                {
                    var productSrNumber = CommonUtilities.GetSerialNumber(readResult[0], 14);
                    UpdateParameter(productSerialNumberIdParamName, productSrNumber);
                    result = true;
                }
            }
            catch (System.Exception)
            {
                //no-exception
            }
            return result;
        }

        /// <summary>
        /// This function reads the VGP value information from the Drive (via the communication protocol) and updates the Identification Parameter (within the topology).
        /// If Downgradedcom is true, this function is skipped.
        /// </summary>
        /// <param name="downgradedCom"></param>
        /// <returns></returns>
        public bool UpdateVgpValue(bool downgradedCom)
        {
            var result = false;
            string vgpIdParamName = "Drive_VGP";
            try
            {
                //Check for Downgraded Comm.. Skip for Downgraded Comm.
                if (!downgradedCom)
                {
                    object[] objectIds = { (ushort)0x0081 };
                    var readResult = ExecuteCommunicationService("ReadObjects", objectIds);
                    if (readResult != null && readResult.Length >= expectedResultLength)
                    {
                        var data = readResult[0].value;
                        // The first two bytes are converted and then narrowed to a signed 16-bit
                        // value; fewer than two bytes throw and the method returns false.
                        var vgpValue =  (short)CommonUtilities.ConvertToInt(new byte[] { data[0], data[1] });

                        //Update VGP..
                        UpdateParameter(vgpIdParamName, vgpValue);
                        result = true;
                    }
                }
            }
            catch (System.Exception)
            {
                //no-exception
            }
            return result;
        }

        /// <summary>
        ///  This function read the control board data(version, serial number and checksum) information from the Drive (via the communication protocol) and updates the Identification Parameter (within the topology).      
        /// </summary>
        /// <param name="firmwareVersionHandler"></param>
        /// <returns></returns>
        public bool UpdateControlBoardData(FirmwareVersionDataHandler firmwareVersionHandler)
        {
            var result = false;
            //Control Board Version
            string internalBoard1Version = "Drive_Internal Card 1 Info.Version";
            //SerialNumber
            string internalBoard1SerialNumber = "Drive_Internal Card 1 Info.SerialNumber";
            //checksum value..
            string internalBoard1Checksum = "Drive_Internal Card 1 Info.Checksum";
            try
            {
                object[] objectIds = { (ushort)0x82 };
                var readResult = ExecuteCommunicationService("ReadObjects", objectIds);
                if (readResult != null && readResult.Length == expectedResultLength)
                {
                    var controlBoardVersion = CommonUtilities.FormatVersionToString(readResult[0], 4);
                    // A null version is normalized to empty so the substring check below is
                    // skipped.
                    if (string.IsNullOrEmpty(controlBoardVersion))
                    {
                        controlBoardVersion = "";
                    }
                    var minorMajorVersions = firmwareVersionHandler.GetSupportedFirmwareVersions();
                    // If characters 1 to 3 of the version match no supported firmware version, the
                    // last supported entry is used instead; versions shorter than 4 characters are
                    // kept unchanged.
                    if (minorMajorVersions != null && !string.IsNullOrEmpty(controlBoardVersion) && controlBoardVersion.Length >= 4 && !minorMajorVersions.Any(x => x.Contains(controlBoardVersion.Substring(1, 3))))
                    {
                        controlBoardVersion = minorMajorVersions[minorMajorVersions.Count - 1];
                    }
                    var controlBoardSerialNumber = CommonUtilities.GetSerialNumber(readResult[0], 30);
                    var controlBoardChecsum = CommonUtilities.FormatGetCheckSumValueToString(readResult[0], 2);
                    UpdateParameter(internalBoard1Version, controlBoardVersion);
                    UpdateParameter(internalBoard1SerialNumber, controlBoardSerialNumber);
                    UpdateParameter(internalBoard1Checksum, controlBoardChecsum);

                    result = true;
                }
            }
            catch (System.Exception)
            {
                //no-exception
            }
            return result;
        }
        /// <summary>
        /// This function read the power board votage information from the Drive (via the communication protocol) and updates the Identification Parameter (within the topology).
        /// </summary>
        /// <returns></returns>
        public bool UpdatePowerBoardInformation()
        {
            var result = false;
            //Power Board Version
            string internalBoard2Version = "Drive_Internal Card 2 Info.Version";
            //SerialNumber
            string internalBoard2SerialNumber = "Drive_Internal Card 2 Info.SerialNumber";
            string internalBoard2Checksum = "Drive_Internal Card 2 Info.Checksum";
            try
            {
                object[] objectIds = { (ushort)0x83 };
                ReadObjectResult[] readResult = ExecuteCommunicationService("ReadObjects", objectIds);
                // The power board accepts one or more replies, while the control board requires
                // exactly one.
                if (readResult != null && readResult.Length >= expectedResultLength)
                {
                    var powerBoardVersion = CommonUtilities.FormatVersionToString(readResult[0], 4);
                    if (string.IsNullOrEmpty(powerBoardVersion))
                    {
                        powerBoardVersion = "";
                    }
                    var powerBoardSerialNumber = CommonUtilities.GetSerialNumber(readResult[0], 10);
                    if (string.IsNullOrEmpty(powerBoardSerialNumber))
                    {
                        powerBoardSerialNumber = "";
                    }
                    var powerBoardChecksum = CommonUtilities.FormatGetCheckSumValueToString(readResult[0], 2);
                    UpdateParameter(internalBoard2Version, powerBoardVersion);
                    UpdateParameter(internalBoard2SerialNumber, powerBoardSerialNumber);
                    UpdateParameter(internalBoard2Checksum, powerBoardChecksum);
                    result = true;
                }
            }
            catch (System.Exception)
            {
                //no-exception
            }
            return result;
        }
    }
}
