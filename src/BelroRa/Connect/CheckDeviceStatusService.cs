/*
 * Reads two drive parameters through the protocols manager and, when the first one is a defined
 * APMFamily value, uploads a registration text file from the drive to work out the device's
 * approval status. Parsing that file also writes into attributes of the extra-data parameter
 * model: the status, a combined registration text and two unique-code attributes. DoExecute runs
 * ReadPwtAndPrtFromDrive first, then GetDeviceStatusFromRegistrationFile, and folds its
 * two-element result into a four-element answer. Drive calls are skipped while the protocols
 * manager is missing or reports a timeout, which leaves the defaults in place.
 */
using System;
using System.Linq;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using CommonDtmShared;
using CommonDtmShared.CommonEnums;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using KernelInterfaces.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using System.Text;
using FMP.FileTransfert;
using CommonDtmShared.PanelBuilder;
using DriveTransportServices.DriveTransportTypes;

namespace BelroRa.Connect
{
    public class CheckDeviceStatusService : SynchronousService
    {
        private const string SERVICE_ID = "CheckDeviceStatusService";

        private readonly IDeviceBrick _deviceBrick;

        /// <summary>
        /// Resolved once in the constructor. If the kernel or its elements provider is missing, it
        /// stays null, every attribute lookup yields null and the registration file is never read.
        /// </summary>
        private ParametersManagerBrick environmentPM;

        private readonly IProtocolsManagerPort? protocolsManager;
        private const string EXTRADATAPM = "FORTIS#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private const string RegistrationFilePath = "Service:/Registration.txt";
        private const UInt16 prtMbAddress = 3009;
        private const UInt16 pwtMbAddress = 2031;
        private const UInt16 APMPartnerWithBULength = 7;
        private const UInt16 APMSEWithoutBULength = 9;
        private const UInt16 APMSEWithBULength = 11;
        private const string uniqueCode = "uniqueCode";
        /// <summary>
        /// These attribute fields are looked up again on each GetDeviceStatusFromRegistrationFile
        /// call, so they reflect the parameter model as of the last execution.
        /// </summary>
        private IAttribute? DeviceStatusAttrib;
        private IAttribute? RegistrationTextData;
        private IAttribute? Unique4digitAttrib;
        private IAttribute? RegisteredUnique4digitAttrib;
        /// <summary>
        /// Zero-based position of the code inside the '§'-separated third line of the registration
        /// file, so that line needs at least 16 fields for the code to be read.
        /// </summary>
        private const int uniqueCodeRegistrationIndex = 15;
        private const string DeviceStatusPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DeviceStatusPanelBuilder";
        private const string DeviceRegistrationStatus = "DeviceStatus";
        private const string RegistrationTextDataPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#RegistrationTxtData";
        private const string Unique4DigitPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#Unique4Dig";
        private const string RegisteredUnique4DigitPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#RegisteredUnique4Dig";
        private const string BUOData = "BUOData";
        private const string PanelInformation = "Panel Information";

        public CheckDeviceStatusService(IServiceOwner serviceOwner) : base(SERVICE_ID, serviceOwner)
        {
            // An owner that is not an IDeviceBrick leaves _deviceBrick, protocolsManager and
            // kernel null, and DoExecute then returns only its defaults.
            _deviceBrick = serviceOwner as IDeviceBrick;
            protocolsManager = _deviceBrick?.ProtocolsManager;
            kernel = _deviceBrick?.Kernel;
            if (kernel != null && kernel.ElementsProvider != null)
            {
                environmentPM = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(EXTRADATAPM);
            }
        }

        /// <summary>
        /// Follows ParentDevice links upward and stops at a device with no parent or one that is
        /// its own parent. The self-parent check keeps a self-referencing device from looping
        /// forever.
        /// </summary>
        protected IDeviceBrick GetRootDevice(IDeviceBrick deviceBrick)
        {
            IDeviceBrick currentDevice = deviceBrick;
            while (currentDevice.ParentDevice != null && currentDevice.ParentDevice != currentDevice)
            {
                currentDevice = currentDevice.ParentDevice;
            }

            return currentDevice;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // Defaults returned when the drive cannot be read are Deactivated, -1 for the family
            // and 2048 for the unique value.
            var approvalValue = DeviceStatusDrive.Deactivated;
            int _unique4digitValue = 2048;
            int apmFamilyNumber = -1;
            string? approvalValueText = string.Empty;
            ReadParamResult[]? pwtAndPrt = ReadPwtAndPrtFromDrive();
            if (pwtAndPrt != null && pwtAndPrt.Length > 1)
            {
                // Element 0 of the reply becomes apmFamilyNumber and element 1 the unique value. A
                // value whose text is not an integer becomes 0, because int.TryParse zeroes its
                // output on failure.
                int.TryParse(pwtAndPrt[0].value.ToString(), out apmFamilyNumber);
                int.TryParse(pwtAndPrt[1].value.ToString(), out _unique4digitValue);
                // Enum.IsDefined with an int checks the number against the APMFamily members. For
                // an undefined family the file is not read and the status stays Deactivated.
                var valueExist = Enum.IsDefined(typeof(APMFamily), apmFamilyNumber);
                if (valueExist)
                {
                    var registrationStatus = GetDeviceStatusFromRegistrationFile();
                    if (registrationStatus != null && registrationStatus.Length > 1)
                    {
                        // registrationStatus[0] is the parsed status and [1] is the code string
                        // taken from the file, which can be empty.
                        approvalValue = (DeviceStatusDrive)registrationStatus[0];
                        approvalValueText = registrationStatus[1]?.ToString();
                    }
                }
            }

            // Result layout is [family number, unique value, DeviceStatusDrive status, code text].
            return new object[] { apmFamilyNumber, _unique4digitValue, approvalValue, approvalValueText };
        }

        public ReadParamResult[]? ReadPwtAndPrtFromDrive()
        {
            // Addresses are requested as pwt then prt. The reply must be a two-element array whose
            // first item is boolean true and whose second item is a ReadParamResult array;
            // otherwise null comes back.
            if (protocolsManager != null && !protocolsManager.IsInTimeout())
            {
                object[]? result = _deviceBrick?.ProtocolsManager.ExecuteCommunicationService("ReadParamsNonCons", new object[] { pwtMbAddress, prtMbAddress });
                if (result != null && result.Length == 2 && result[0] is bool && (bool)result[0])
                {
                    return result[1] as ReadParamResult[];
                }
            }

            return null;
        }


        private object[]? GetDeviceStatusFromRegistrationFile()
        {
            var Status = DeviceStatusDrive.Deactivated;
            string Unique4DigitValue = string.Empty;
            FileTransferArgs deviceStatusfile = new FileTransferArgs()
            {
                FileOpenMode = "r",
                FilePath = RegistrationFilePath,
                OperationAborted = false
            };
            object[]? result = null;
            DeviceStatusAttrib = environmentPM?.parameterManagerPort?.GetAttribute(DeviceStatusPath);
            RegistrationTextData = environmentPM?.parameterManagerPort?.GetAttribute(RegistrationTextDataPath);
            Unique4digitAttrib = environmentPM?.parameterManagerPort?.GetAttribute(Unique4DigitPath);
            RegisteredUnique4digitAttrib = environmentPM?.parameterManagerPort?.GetAttribute(RegisteredUnique4DigitPath);
            bool isParsed = false;
            // Without the status attribute nothing is uploaded and no attribute is touched, so the
            // defaults are returned.
            if (DeviceStatusAttrib != null)
            {
                if (protocolsManager != null && !protocolsManager.IsInTimeout())
                {
                    result = protocolsManager.ExecuteCommunicationService("UploadFile", new object[] { deviceStatusfile });
                }

                // The UploadFile reply is read as [success flag, file bytes, ...], so at least
                // three elements are required.
                if (result != null && result.Length > 2)
                {
                    var success = false;
                    bool.TryParse(result[0].ToString(), out success);
                    if (success)
                    {
                        var transferredBytes = result[1] as byte[];
                        string stringFileContent = Encoding.UTF8.GetString(transferredBytes);
                        if (!string.IsNullOrEmpty(stringFileContent) && stringFileContent != null)
                        {
                            string[] stringSeparators = new[] { "\r\n" };
                            // StringSplitOptions.None keeps empty lines, so the fixed line
                            // positions used below stay aligned.
                            var lines = stringFileContent.Split(stringSeparators, StringSplitOptions.None);
                            if (lines.Length > 0)
                            {
                                string? deviceApprovalValue = lines[0];
                                if (lines.Length > 2)
                                {
                                    string? uniqueCodeValue = lines[2];
                                    if (!string.IsNullOrEmpty(uniqueCodeValue) && lines[1].Contains(uniqueCode))
                                    {
                                        var uniqueValue = uniqueCodeValue.Split('§');
                                        string? unique4digit = uniqueValue.Length > uniqueCodeRegistrationIndex ? uniqueValue[uniqueCodeRegistrationIndex] : null;
                                        if (uniqueValue.Length > uniqueCodeRegistrationIndex && !string.IsNullOrEmpty(unique4digit))
                                        {
                                            Unique4digitAttrib?.ChangeFrom(this, unique4digit, true);
                                            RegisteredUnique4digitAttrib?.ChangeFrom(this, unique4digit, true);
                                            Unique4DigitValue = unique4digit;
                                        }
                                    }
                                }

                                if (deviceApprovalValue != null)
                                {
                                    var values = deviceApprovalValue.Split('§');
                                    // The first field must equal "DeviceStatus", and the second
                                    // must exactly match a DeviceStatusDrive member name, compared
                                    // case-sensitively. Only then is the attribute set from that
                                    // text and parsed.
                                    if (values.Length > 1 && !string.IsNullOrEmpty(values[0]) && values[0].Equals(DeviceRegistrationStatus, StringComparison.InvariantCulture) && (!string.IsNullOrEmpty(values[1]) && Enum.IsDefined(typeof(DeviceStatusDrive), values[1])))
                                    {
                                        // Here the attribute receives the status as its name
                                        // string, whereas the fallback path below gives it the
                                        // enum value.
                                        DeviceStatusAttrib.ChangeFrom(this, values[1], true);
                                        try
                                        {
                                            Status = (DeviceStatusDrive)Enum.Parse(typeof(DeviceStatusDrive), values[1]);
                                            isParsed = true;
                                        }
                                        catch
                                        {
                                            isParsed = false;
                                        }

                                        if (lines.Length > 4)
                                        {
                                            var registrationText = new StringBuilder(lines[2] + Environment.NewLine + lines[4]);
                                            if (lines.Length == 7 && lines[5].Equals(BUOData, StringComparison.InvariantCulture))
                                            {
                                                registrationText.Append(Environment.NewLine + lines[6]);

                                            }
                                            else if (lines.Length == 9 && lines[5].Equals(PanelInformation, StringComparison.InvariantCulture))
                                            {
                                                registrationText.Append(Environment.NewLine + lines[6]);
                                                registrationText.Append(Environment.NewLine + lines[8]);
                                            }
                                            else if (lines.Length == 11 && lines[5].Equals(BUOData, StringComparison.InvariantCulture))
                                            {
                                                registrationText.Append(Environment.NewLine + lines[6]);
                                                registrationText.Append(Environment.NewLine + lines[8]);
                                                registrationText.Append(Environment.NewLine + lines[10]);
                                            }
                                            RegistrationTextData?.ChangeFrom(this, !string.IsNullOrEmpty(registrationText.ToString()) ? registrationText.ToString() : string.Empty, true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Any failure along the way (timeout, failed upload, malformed status line) writes
                // Deactivated to the status attribute, so it does not keep a value from an earlier
                // run.
                if (!isParsed)
                {
                    DeviceStatusAttrib.ChangeFrom(this, Status, true);
                }
            }

            return new object[] { Status, Unique4DigitValue };
        }
    }
}
