/*
 * Checks whether a connected drive is one the tool supports, in three stages run in order over one
 * open protocol connection: device type, product reference, then firmware. Each stage reads raw
 * objects from the drive through the "ReadObjects" communication service, and the first stage to
 * return false stops the chain. Unknown references become a warning plus a spare-part-management
 * flag. Firmware missing from the supported list asks the user, and accepting turns on forward
 * compatibility. The recovery-mode flag read in DoExecute and
 * m_IsUserChoiceIsNotForwardCompatibility, set in TestFirmware and read when the firmware is
 * written to the topology, are shared across these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using BriraTix.Properties;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;

using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using ArchitectureLayer.Architecture.Attributes;

using DriveTransportServices;
using DriveTransportServices.DriveTransportTypes;

using FortisDtmKernelPanels.TopologyPanel;
using ReferenceInfo = K2Dtm.Common.TopologyDataModel.ReferenceInfo;

using ParametersManager.Architecture;
using GUILibraryInterfaces.DialogBox;

namespace BriraTix.Identification
{
    [DefaultService(true)]
    class CheckPhysicalReference : SynchronousService
    {
        /// <summary>
        /// Reads drive data and supplies the supported-firmware list and shadow-suffixed version
        /// strings.
        /// </summary>
        private IdentificationTools identificationTools = null;
        /// <summary>
        /// IsMatch is not anchored, so any decoded type containing "ATV9" passes, e.g. "ATV9"
        /// itself.
        /// </summary>
        private readonly Regex regularExpForDeviceType;
        /// <summary>
        /// Relative path, either extracted from the zipped data folder or resolved against the data
        /// path in CheckForReferenceCompatibility.
        /// </summary>
        private const string _ReferenceFilterConfigurationFilePath = @"data\TopologyFiles\ReferenceFilterConfiguration";
        /// <summary>
        /// Null when the owner is not a SystemDeviceBrick; DoExecute and TestFirmware use it
        /// without a null check, so the owner is expected to be one.
        /// </summary>
        private readonly SystemDeviceBrick systemDevice;
        private const string ServiceId = "CheckPhysicalReference";
        private const string ReadObjectsActionID = "ReadObjects";
        private readonly IDeviceBrick _deviceBrick;
        private IParametersManagerPort _parametersManager;
        private const string EXTRADATAPM = "FORTIS#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private const string SUPPORTED_FIRMWARE = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Firmware Version|PPT#SupportedValues";
        private const string ForwardCompatibility = "MDL#Environment|CFG#DeviceStates|PRM#ForwardCompatibility|ATB#value";
        private const string ServiceSparepartManagementPath = "MDL#Environment|CFG#DeviceStates|PRM#IsServiceSparepartManagement|ATB#value";
        private const string ShadowSuffix = "_Shadow";
        /// <summary>
        /// Refreshed at the start of every DoExecute; when true, type and reference failures are
        /// turned into passes that set the spare-part flag.
        /// </summary>
        private bool _isDtrModeEnabled = false;
        /// <summary>
        /// Starts true and is only set false when the user accepts the forward-compatibility
        /// dialog; nothing in this class sets it back, so later runs on the same instance also skip
        /// the firmware write.
        /// </summary>
        bool m_IsUserChoiceIsNotForwardCompatibility = true;

        public CheckPhysicalReference(IDeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
            regularExpForDeviceType = new Regex("ATV9.*");
            this.identificationTools = new IdentificationTools(_deviceBrick);
            systemDevice = serviceOwner as SystemDeviceBrick;
            _parametersManager = systemDevice?.ParametersManager;
        }

        /// <summary>
        /// Returns a one-element array holding the overall bool; with no protocol manager or no
        /// active protocol nothing is read and the result stays true.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
           // Read before any test because TestType and TestReference branch on it.
           _isDtrModeEnabled = systemDevice.ExtraDataParametersManager.GetAttribute(@"MDL#Environment|CFG#ApplicativeStates|ATB#DeviceRecoveryMode").AsBoolean();
            bool result = true;
            if (_deviceBrick.ProtocolsManager != null && _deviceBrick.ProtocolsManager.GetActiveProtocol() != null)
            {
                // The connection stays open across all three tests and is closed in the finally
                // block, even if a test throws.
                _deviceBrick.ProtocolsManager.Connect();
                try
                {
                    // Each later test runs only if the previous one passed, so a type failure
                    // skips the reference and firmware reads.
                    result = TestType();
                    if (result)
                    {
                        result = TestReference();
                    }
                    if (result)
                    {
                        result = TestFirmware();
                    } 
                }
                finally
                {
                    _deviceBrick.ProtocolsManager.Disconnect();
                }
            }
            return new object[] { result };

        }

        /// <summary>
        /// Reads two objects: the first is the product firmware as ASCII digits such as "0103"; the
        /// fifth byte of the second holds the embedded-board firmware in BCD. Both feed
        /// CheckForFirmwareCompatibility.
        /// </summary>
        private bool TestFirmware()
        {
            string strEMFW = string.Empty;
            string strBRFW = string.Empty;
            string fw = string.Empty;
            object[] commandArguments = new object[] { (ushort)2, (ushort)0x87 };
            object[] result = _deviceBrick.ProtocolsManager.ExecuteCommunicationService(ReadObjectsActionID, commandArguments);
            // A reply of any other shape leaves both strings empty; CheckForFirmwareCompatibility
            // then passes them, because "" is not one of the constrained codes.
            if (result != null && result.Length == 2 && result[0] is bool && result[1] is ReadObjectResult[])
            {
                ReadObjectResult[] returnedValues = (ReadObjectResult[])result[1];
                if (returnedValues != null && returnedValues.Length == 2)
                {

                    if (returnedValues[0].value != null && returnedValues[0].value.Length != 0)
                    {
                        strEMFW = Encoding.ASCII.GetString(returnedValues[0].value);
                    }
                    // Gets supported firmware 
                    var supportedFirmwareList = identificationTools.GetSupportedFirmwareList();
                    IAttribute supportedFirmware = _deviceBrick.ParametersManager.GetAttribute(SUPPORTED_FIRMWARE);

                    // Gets drive firmware version; an empty reply skips the supported-list check
                    fw = this.BuildFirmwareVersion(strEMFW);

                    // The supported-list check is skipped when the attribute or list is missing or
                    // the drive sent no firmware.
                    if (supportedFirmware != null && supportedFirmwareList != null && fw.Length != 0)
                    {
                        // Sorting puts the highest version last, which is what is offered to the
                        // user below.
                        supportedFirmwareList.Sort(IdentificationTools.CompareFirmwareVersions);
                        // Checks for shadow as well
                        if (!supportedFirmwareList.Contains(fw) && !supportedFirmwareList.Contains(fw + ShadowSuffix))
                        {
                            // Without a function manager, unsupported firmware is let through
                            // without asking.
                            if (systemDevice.functionManager != null)
                            {
                                var latestFwSupported = supportedFirmwareList[supportedFirmwareList.Count - 1];
                                object[] functionReturn = null;
                                functionReturn = (_deviceBrick as SystemDeviceBrick)?.functionManager.DisplayComplexDialogBoxNoBorder("UpwardCompatibility", new object[] { Resources.MessageDriveFirmware, fw, latestFwSupported });
                                // Only a Yes in a reply of more than one element is accepted; any
                                // other answer ends the check with false and no warning is raised.
                                if (functionReturn != null && functionReturn.Length > 1
                                    && (DialogBoxResult)functionReturn[0] == DialogBoxResult.Yes)
                                {
                                    // Clearing this keeps UpdateInformationToProject, reached
                                    // through CheckForFirmwareCompatibility below, from writing
                                    // the drive's own version.
                                    m_IsUserChoiceIsNotForwardCompatibility = false;
                                    IAttribute forwardComp = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(EXTRADATAPM).GetElement(ForwardCompatibility) as IAttribute;
                                    if (forwardComp != null && forwardComp is IAttribute)
                                    {
                                        // Flags the project as forward compatible in the
                                        // extra-data model; skipped when the attribute is not
                                        // found.
                                        forwardComp.ChangeFrom(this, true, true);
                                    }
                                    fw = supportedFirmwareList[supportedFirmwareList.Count - 1];
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    
                    // byte 5 will contain the Product firmware information in BCD format
                    if (returnedValues[1].value != null)
                    {
                        // Indexing the fifth byte requires at least five bytes in the second
                        // reply.
                        byte bCurValue = returnedValues[1].value[4];
                        byte most = (byte)((bCurValue >> 4) & 0x0F);   // most significant 4 bits
                        byte least = (byte)(bCurValue & 0x0F);        // least significant 4 bits
                        // Each nibble gets a leading zero, e.g. 0x16 gives most 1 and least 6, so
                        // "0106".
                        strBRFW = string.Format("0{0}0{1}", most, least);
                    }
                }
            }
            // The raw ASCII code such as "0103" is passed, not the "V1.3IEXX" form built above.
            bool status = CheckForFirmwareCompatibility(strEMFW, strBRFW);
            if (!status)
            {
                // Only a board mismatch raises this warning; the dialog refusal above returns
                // before it.
                kernel.ServicesManager.NotifyError(ErrorLevel.WARNING, Resources.REF_DISMATCH);
            }
            
            return status;
        }

        /// <summary>
        /// Reads a single object holding the product reference as ASCII. This method only ever
        /// returns true: an unknown reference raises a warning (suppressed in recovery mode) and
        /// sets the spare-part flag instead.
        /// </summary>
        private bool TestReference()
        {
            string commandString = string.Empty;
            object[] commandArguments = new object[] { (ushort)1 };
            object[] result = _deviceBrick.ProtocolsManager.ExecuteCommunicationService(ReadObjectsActionID, commandArguments);
            if (result != null && result.Length == 2 && result[0] is bool && result[1] is ReadObjectResult[])
            {
                ReadObjectResult[] returnedValues = (ReadObjectResult[])result[1];
                if (returnedValues != null && returnedValues.Length == 1)
                {
                    if (returnedValues[0].value != null && returnedValues[0].value.Length != 0)
                    {
                        commandString = Encoding.ASCII.GetString(returnedValues[0].value);
                    }
                }
            }
            // An unreadable reply leaves the reference empty, which is then looked up like any
            // other value.
            bool productReferenceStatus = CheckForReferenceCompatibility(commandString);

            if (!productReferenceStatus)
            {
                if (_isDtrModeEnabled == false)
                {
                    kernel.ServicesManager.NotifyError(ErrorLevel.WARNING, string.Format(Resources.REF_UNKNOWN, commandString));
                }
                UpdateSparePartManagement();
                productReferenceStatus = true;
            }
            return productReferenceStatus;
        }

        /// <summary>
        /// Strips known suffixes from the reference, then searches the reference list deserialized
        /// from the configuration file. For example "ABC123X3" becomes "ABC123"; a trailing single
        /// "X" or "Z" is removed only for references starting ATV960, ATV980 or ATV993.
        /// </summary>
        private bool CheckForReferenceCompatibility(string produtReference)
        {
            // Chopping off X1, X2, X3, X4, X5 and "Z " at the end of references
            if (produtReference.EndsWith("X1") || produtReference.EndsWith("X2") || produtReference.EndsWith("X3") || produtReference.EndsWith("X4") || produtReference.EndsWith("X5") || produtReference.EndsWith("Z "))
            {
                // The two-character suffixes include "Z " with its trailing space.
                produtReference = produtReference.Remove(produtReference.Length - 2);
            }
            else if (produtReference.EndsWith("X") || produtReference.EndsWith("Z"))
            {
                // Chopping off X ONLY when for ATV960C/C WW, ATV980C/CT WW and ATV993C WW  as per the Rule defined in the Section 6.3.4 of SRD
                if (produtReference.StartsWith("ATV960") || produtReference.StartsWith("ATV980") || produtReference.StartsWith("ATV993"))
                {
                    produtReference = produtReference.Remove(produtReference.Length - 1);
                }
            }

            // With no kernel the file cannot be located and the reference counts as unknown.
            if (kernel != null)
			{
            string refFilterConfigurationFilePath = null;
                
				if (kernel != null && kernel.FilesManager.DataFolderZipped)
				{
					// Extraction can return several paths; only the first is opened.
					refFilterConfigurationFilePath = kernel.FilesManager.ExtractFileToIsoLatedStorage(_ReferenceFilterConfigurationFilePath)[0];
				}
				else
				{
					refFilterConfigurationFilePath = kernel.GetFullAbsoluteDataPath(null, _ReferenceFilterConfigurationFilePath);
				}
				
				// Opened read-only with shared read so other readers of the file are not blocked.
				using (Stream stream = File.Open(refFilterConfigurationFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					BinaryFormatter bin = new BinaryFormatter();
					// The as cast yields null for any other deserialized type, which falls through
					// to the final return false.
					FamilyFirmwareReferenceInfoCollection refInfoCollection = (bin.Deserialize(stream)) as FamilyFirmwareReferenceInfoCollection;
					
					if (refInfoCollection != null)
					{
						foreach (var item in refInfoCollection.FamilyFirmWareReferenceInfoCollObj)
						{         
							if (item != null)
							{
								//"*" in the reference file means "alls references *” applied to all references, "ATV320*xxx" mean all ATV320 drive references starting with xxx.  => Wildcard method
								foreach (ReferenceInfo refInfo in item.ReferenceInfoCollection)
								{
									//No need to check firmware while Product reference is determined - Actual issue : IECEDITTOOL-3503
									if ((refInfo != null) &&  refInfo.Reference == produtReference)
									{
										// Matching is exact, case-sensitive string equality; no
										// wildcard expansion happens in this loop.
										return true;
									}
									//Workaround provided for the internal use as per the Issue - TCATIEC-3464
									if ((refInfo != null) && refInfo.Reference.EndsWith("C") && (refInfo.Reference.Remove(refInfo.Reference.Length - 1) == produtReference))
									{
										// A stored reference ending in "C" also matches the
										// product reference equal to it without that C, e.g.
										// stored "XYZC" matches "XYZ".
										return true;
									}
								}
							}
						}
						// Reached only after every reference in every family has been compared
						// without a match.
						return false;
					}
				}
			}
			return false;
            
        }

        /// <summary>
        /// Writes the product firmware to the topology, then checks it against the board firmware.
        /// Shadow drives always pass. For other drives only codes 0101, 0102 and 0103 restrict the
        /// board values; any other code, including an empty one, passes.
        /// </summary>
        private bool CheckForFirmwareCompatibility(string produtFirmware, string embedBoardFw)
        {
            // Runs before the check, so the topology is updated even when the firmware pair is
            // rejected.
            UpdateFirmwareToTopolgy(produtFirmware);
            bool firmwareStatus = false;
            if (IsShadowDrive() == false)
            {
                if (produtFirmware == "0101")
                {
                    // E.g. product "0101" with board byte 0x16 ("0106") passes, while board "0107"
                    // fails.
                    if (embedBoardFw == "0104" || embedBoardFw == "0105" || embedBoardFw == "0106")
                    {
                        firmwareStatus = true;
                    }
                }
                else if (produtFirmware == "0102")
                {
                    if (embedBoardFw == "0106" || embedBoardFw == "0107")
                    {
                        firmwareStatus = true;
                    }
                }
                else if (produtFirmware == "0103")
                {
                    if (embedBoardFw == "0108" || embedBoardFw == "0109")
                    {
                        firmwareStatus = true;
                    }
                }
                else
                {
                    firmwareStatus = true;
                }
            }
            else
            {
                firmwareStatus = true;
            }
            return firmwareStatus;
        }

        /// <summary>
        /// E.g. "0103" becomes "V1.3IEXX" and is then given the shadow suffix by the tools helper
        /// where that applies. An empty input writes an empty string, and a null tools helper
        /// writes nothing.
        /// </summary>
        private void UpdateFirmwareToTopolgy(string produtFirmware)
        {
            var firmwareValue = BuildFirmwareVersion(produtFirmware);
            firmwareValue = string.IsNullOrEmpty(firmwareValue) ? "" : identificationTools?.GetDriveVersionWithSuffixShadow(firmwareValue);
            if (firmwareValue != null)
                UpdateInformationToProject(firmwareValue);
        }

        /// <summary>
        /// Writes to the Drive_Firmware Version attribute of the current drive's identification
        /// parameter, but only while the user has not accepted forward compatibility.
        /// </summary>
        private void UpdateInformationToProject(object value)
        {
            IParameter refCurrentPrm = _parametersManager.GetElement("MDL#Topology|CFG#Drive_Current|PRM#Drive_Identification") as IParameter;
            if (refCurrentPrm != null)
            {
                IAttribute refAtb = refCurrentPrm.GetAttribute("Drive_Firmware Version");
                if (refAtb != null && m_IsUserChoiceIsNotForwardCompatibility)
                {
                    refAtb.ChangeFrom(this, value, true);
                }
            }
        }

        private string BuildFirmwareVersion(string version)
        {
            // An empty reply gives an empty version.
            if (string.IsNullOrEmpty(version))
            {
                return string.Empty;
            }
            StringBuilder firmware = new StringBuilder("V");
            // Expects at least four characters laid out as major/minor digit pairs, e.g. "0103"
            // becomes "V1.3IEXX" and "1203" becomes "V12.3IEXX". A leading zero in each pair is
            // dropped. A shorter non-empty string throws IndexOutOfRangeException.
            if ('0' != version[0])
            {
                firmware.Append(version[0]);
            }
            firmware.Append(version[1]).Append(".");

            if ('0' != version[2])
            {
                firmware.Append(version[2]);
            }
            firmware.Append(version[3]).Append("IEXX");
            return firmware.ToString();
        }

        /// <summary>
        /// Reads compatibility words and decodes the first two as pairs of ASCII characters. E.g.
        /// 0x4154 and 0x5639 give "AT" + "V9" = "ATV9", which matches the type pattern.
        /// </summary>
        private bool TestType()
        {
            string deviceType = string.Empty;
            ushort[] productInformations = null;
            try
            {
                // Reads drive type data
                productInformations = identificationTools.GetDriveCompatibilityData();
                // Fewer than four words leaves the type empty, so the method returns false without
                // a warning, even in recovery mode.
                if (productInformations != null && productInformations.Length > 3)
                {
                    for (ushort i = 0; i < 2; i++)
                    {
                        // ToString("X") drops leading zeros, so a word such as 0x0123 gives three
                        // hex digits; the Substring call then throws and the catch below handles
                        // it.
                        deviceType += this.ConvertHexStringToString(productInformations[i].ToString("X"));
                    }

                    // For Drive in DTR mode, we cannot check the non-recognized drive versus firmware. The service manager will be forced.
                    if ((_isDtrModeEnabled == true) && !(regularExpForDeviceType.IsMatch(deviceType)))
                    {
                        UpdateSparePartManagement();
                        return true;
                    }
                }
            }
            catch
            {
                // Any failure while reading or decoding passes in recovery mode and otherwise
                // raises the "unreadable" warning.
                if (_isDtrModeEnabled == true)
                {
                    UpdateSparePartManagement();
                    return true;
                }
                kernel.ServicesManager.NotifyError(ErrorLevel.WARNING, Resources.REF_UNREADABLE);
                return false;
            }

            return (regularExpForDeviceType.IsMatch(deviceType));
        }

        /// <summary>
        /// Sets the spare-part-management attribute in the extra-data model to true; if the model
        /// or attribute is missing nothing happens.
        /// </summary>
        private void UpdateSparePartManagement()
        {
            var extraDataParamModel = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(EXTRADATAPM);
            if (extraDataParamModel != null)
            {
                var serviceMode = extraDataParamModel.GetElement(ServiceSparepartManagementPath) as IAttribute;
                if (serviceMode != null)
                {
                    serviceMode.ChangeFrom(this, true, true);
                }
            }
        }

        /// <summary>
        /// Consumes the string two hex digits at a time, turning each pair into one character, e.g.
        /// "4154" gives "AT".
        /// </summary>
        private string ConvertHexStringToString(string hexStr)
        {
            StringBuilder stringData = new StringBuilder();
            stringData.Append(string.Empty);

            for (; hexStr.Length > 0; hexStr = hexStr.Substring(2, hexStr.Length - 2))
            {
                stringData.Append(Convert.ToChar(Convert.ToUInt32(hexStr.Substring(0, 2), 16)).ToString());
            }

            return stringData.ToString();
        }

        /// <summary>
        /// Reads drive parameter 3401; the drive counts as shadow when the first word equals either
        /// value tested below. A null or empty reply counts as not shadow.
        /// </summary>
        private bool IsShadowDrive()
        {
            object[] objIDBuffer = new object[] { (ushort)3401 };
            ushort[] GetDriveData = identificationTools.GetNonConscParametersFromDrive(objIDBuffer);

            if (null != GetDriveData && GetDriveData.Length > 0)
            {
                if (GetDriveData[0] == (ushort)'L' || GetDriveData[0] == 0x694C)
                {
                    return true;
                }
            }
            return false;
        }
        
    }
}
