using System;
using System.Linq;
using System.Security.Cryptography;
using CommonParameterTemplates;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmShared.DeviceConfigurationCountersImpl
{
    /// <summary>
    /// Reads the drive's configuration state (three counters and the configuration signature) and
    /// compares it with the project's DeviceConfigStateParameters.
    /// </summary>
    public static class DeviceConfigStateCounterUtility
    {
        private const ushort ConfigStatusObject = 0x09A1;
        private const ushort ConfigSignatureObject = 0x09A2;
        private const string DataSetConfigStatePath = "MDL#Environment|CFG#DeviceStates|PRM#DeviceDataSetConfigurationState|ATB#value";

        /// <summary>
        /// The drive's configuration signature as text ("1A-2B-..."), or null when the read fails.
        /// </summary>
        public static string GetSignatureFromDrive(IDeviceBrick device)
        {
            ReadObjectResult[] objects = ReadObjects(device, ConfigSignatureObject);
            return objects != null && objects.Length > 0 && objects[0]?.value != null && objects[0].value.Length > 0
                ? BitConverter.ToString(objects[0].value)
                : null;
        }

        /// <summary>
        /// Reads the reset, loaded and saved counters and the signature from the drive, and marks
        /// the data set as changed when they differ from the project's stored state.
        /// </summary>
        public static bool CheckForDeviceConfigurationState(IDeviceBrick device, ushort resetCounter, ushort loadedCounter, ushort savedCounter)
        {
            return CheckForDeviceConfigurationState(device, ref resetCounter, ref loadedCounter, ref savedCounter);
        }

        /// <summary>The same check, giving the drive's counters back to the caller.</summary>
        public static bool CheckForDeviceConfigurationState(IDeviceBrick device, ref ushort resetCounter, ref ushort loadedCounter, ref ushort savedCounter)
        {
            ReadObjectResult[] objects = ReadObjects(device, ConfigStatusObject, ConfigSignatureObject);
            byte[] status = objects != null && objects.Length > 1 ? objects[0]?.value : null;
            if (status == null || status.Length < 6)
            {
                return false;
            }
            // The counters are big-endian 16-bit words.
            resetCounter = (ushort)((status[0] << 8) | status[1]);
            loadedCounter = (ushort)((status[2] << 8) | status[3]);
            savedCounter = (ushort)((status[4] << 8) | status[5]);
            string signature = objects[1]?.value != null ? BitConverter.ToString(objects[1].value) : null;

            var stateParameter = device.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration("DeviceConfigStateManagement")
                ?.GetParameter("DeviceConfigStatePrm") as DeviceConfigStateParameters;
            if (stateParameter == null)
            {
                return false;
            }
            bool changed = stateParameter.ConfigResetCounter != resetCounter
                || stateParameter.ConfigLoadedCounter != loadedCounter
                || stateParameter.ConfigSavedCounter != savedCounter
                || !string.Equals(stateParameter.ConfigSignature, signature, StringComparison.OrdinalIgnoreCase);
            var dataSetState = device.GetRootDevice()?.ExtraDataParametersManager?.GetElement(DataSetConfigStatePath) as IAttribute;
            dataSetState?.ChangeFrom(device, changed);
            return changed;
        }

        /// <summary>The transfer step after which a signature is stored.</summary>
        public enum StateOperation
        {
            Download,
            Add,
            DeviceFlash,
            ADD = Add,
            AddWriteSuccess = DeviceFlash + 1,
            BeforeExit,
            CompleteWrite,
            Device,
            DeviceWrite,
            Ethernet,
            Increment,
            INCREMENT = Increment,
            IncrementStateCounter = Increment + 1,
            MODIFY_XFR,
            Modified,
            PARAMETER_WRITE,
            Refresh,
            RefreshConfig,
            Reset,
            Save,
            UpdateFromDriveAndDtm,
            Upload
        }

        /// <summary>
        /// After a transfer that changed the drive's configuration: reads the reset, loaded and saved
        /// counters and the signature from the drive into the project's DeviceConfigStateParameters,
        /// so that the project and the drive agree again. False when the drive or the parameter
        /// can't be read.
        /// </summary>
        public static bool UpdateDeviceConfigCounters(this IDeviceBrick device, StateOperation operation)
        {
            ReadObjectResult[] objects = ReadObjects(device, ConfigStatusObject, ConfigSignatureObject);
            byte[] status = objects != null && objects.Length > 1 ? objects[0]?.value : null;
            var stateParameter = device?.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration("DeviceConfigStateManagement")
                ?.GetParameter("DeviceConfigStatePrm") as DeviceConfigStateParameters;
            if (status == null || status.Length < 6 || stateParameter == null)
            {
                return false;
            }
            stateParameter.ConfigResetCounter = (ushort)((status[0] << 8) | status[1]);
            stateParameter.ConfigLoadedCounter = (ushort)((status[2] << 8) | status[3]);
            stateParameter.ConfigSavedCounter = (ushort)((status[4] << 8) | status[5]);
            stateParameter.ConfigSignature = objects[1]?.value != null ? BitConverter.ToString(objects[1].value) : null;
            return true;
        }

        /// <summary>
        /// Whether an Ethernet file is the one its signature file describes: the signature file
        /// holds the MD5 of the file's content. False when either is missing.
        /// </summary>
        public static bool CompareEthSignature(byte[] fileContent, byte[] signatureFileContent)
        {
            if (fileContent == null || signatureFileContent == null)
            {
                return false;
            }
            using (MD5 md5 = MD5.Create())
            {
                return md5.ComputeHash(fileContent).SequenceEqual(signatureFileContent);
            }
        }

        /// <summary>Stores the embedded Ethernet port's signature ("1A-2B-..."); false without a state parameter.</summary>
        public static bool UpdateEthernetSignature(DeviceConfigStateParameters configStateParameters, string signature, StateOperation operation)
        {
            if (configStateParameters == null)
            {
                return false;
            }
            configStateParameters.EmbeddedEthSignature = signature;
            return true;
        }

        /// <summary>Stores the Ethernet option card's signature ("1A-2B-..."); false without a state parameter.</summary>
        public static bool UpdateOptionEthernetSignature(DeviceConfigStateParameters configStateParameters, string signature, StateOperation operation)
        {
            if (configStateParameters == null)
            {
                return false;
            }
            configStateParameters.OptionEthSignature = signature;
            return true;
        }

        private static ReadObjectResult[] ReadObjects(IDeviceBrick device, params ushort[] objectIds)
        {
            var arguments = new object[objectIds.Length];
            Array.Copy(objectIds, arguments, objectIds.Length);
            object[] result = device?.ProtocolsManager?.ExecuteCommunicationService("ReadObjects", arguments);
            return result != null && result.Length > 1 && result[0] is bool ok && ok ? result[1] as ReadObjectResult[] : null;
        }
    }
}
