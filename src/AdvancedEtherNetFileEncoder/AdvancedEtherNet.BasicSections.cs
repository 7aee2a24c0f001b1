/*
 * Converts an EtherNet configuration between a fixed-size binary image and a file content
 * attribute that stores the image as Base64 text. The work is handed to an ordered list of section
 * objects built once from the device parameter model. EncodeContent starts from the stored image
 * and lets each section write into it, then computes a CRC32 over everything after the file header
 * and has the header section write that CRC last. WriteInFile goes the other way, letting sections
 * decode from incoming bytes before the bytes are stored, and ValidateFileContent merges the
 * change flags each section reports. CanWriteData and EncodeContent call Initialize first, which
 * builds the list that the other two methods also rely on.
 */
using ArchitectureLayer;
using EtherNet;
using EtherNet.AdvancedEtherNet;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Files;
using ParametersManager.Valorizations.Model;
using System;
using System.Collections.Generic;
using AdvancedFileHeader = EtherNet.AdvanceEtherNet.AdvancedFileHeader;
using AdvancedSwitchControl = EtherNet.AdvanceEtherNet.AdvancedSwitchControl;
using AdvancedMasterIP = EtherNet.AdvanceEtherNet.AdvancedMasterIP;
using AdvancedStormProtection = EtherNet.AdvanceEtherNet.AdvancedStormProtection;
using AdvancedDNS = EtherNet.AdvanceEtherNet.AdvancedDNS;
using AdvancedInternetProtocol = EtherNet.AdvanceEtherNet.AdvancedInternetProtocol;
using AdvancedDeviceName = EtherNet.AdvanceEtherNet.AdvancedDeviceName;
using AdvancedIPAM = EtherNet.AdvanceEtherNet.AdvancedIPAM;
using AdvancedFDR = EtherNet.AdvanceEtherNet.AdvancedFDR;
using Assem100101 = EtherNet.AdvanceEtherNet.Assem100101;
using AdvanceIoScanning = EtherNet.AdvanceEtherNet.AdvanceIoScanning;
using LLDP = EtherNet.AdvanceEtherNet.LLDP;
using DeviceControl = EtherNet.BasicEtherNet.DeviceControl;
using TCPUDP = EtherNet.BasicEtherNet.TCPUDP;
using HoldupTime = EtherNet.BasicEtherNet.HoldupTime;

namespace AdvancedEtherNetFileEncoder
{
    public partial class AdvancedEtherNet : FileEncoder
    {
        private const string _DRIVE_LESS_MODE = "DRIVE_LESS";
        private const string _DRIVE_SUP_MODE = "DRIVE_SUP";
        /// <summary>
        /// Appended to kernel.DomainId to locate the parameters manager that owns the
        /// "DeviceParameters" model used to build every section.
        /// </summary>
        private const string DeviceParametersModelPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        /// <summary>
        /// Appended to kernel.DomainId to locate the parameters manager holding the "Environment"
        /// model, read both for the downgraded communication settings and for the reconcile flag.
        /// </summary>
        private const string ExtraDataParametersModelPath = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        /// <summary>
        /// Paths within the extra-data parameters manager. They are read by DowngradedCom and
        /// DowngradedMode, and only when an image does not have the exact expected size.
        /// </summary>
        private const string DOWNGRADEDCOMPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";
        private const string DOWNGRADEDMODEPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value";
        /// <summary>
        /// Set by Initialize when the environment attribute IsFrameSupportsReconcile reads true.
        /// </summary>
        private bool IsUnity = false;
        private bool initialized = false;
        /// <summary>
        /// Expected byte length of a complete image. Every size check and the blank image returned
        /// by EncodeContent use it, so a derived class overriding it changes all of them together.
        /// </summary>
        protected virtual int SizeOfConfig => 3046;

        /// <summary>
        /// Order of this list is the order in which sections encode and decode. It stays null until
        /// Initialize finds both parameter models and the DeviceParameters model.
        /// </summary>
        private List<EtherNetSection> listOfEtherNetSection;
        private EtherNetConfConstants etherNetConfConstants;



        /// <summary>
        /// Accepts an image of exactly SizeOfConfig bytes regardless of mode. Any other length is
        /// accepted only under downgraded communication: DRIVE_SUP allows longer images and
        /// DRIVE_LESS allows shorter ones. With 3046 as the size, a 3100-byte image passes only in
        /// DRIVE_SUP. Any other mode, including the empty string returned when the attribute is
        /// missing, rejects it.
        /// </summary>
        public override bool CanWriteData(IFileContent fileToWriteOn, byte[] fileData)
        {
            
            Initialize();
            bool canWrite = false;
            if (fileData.Length == SizeOfConfig)
            {
                canWrite = true;
            }
            else
            {
                // The extra-data manager is looked up again here rather than cached by Initialize.
                ParametersManagerBrick extraDataPm =
                    kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId +
                        ExtraDataParametersModelPath);
                if (DowngradedCom(extraDataPm))
                {
                    switch (DowngradedMode(extraDataPm))
                    {
                        case _DRIVE_SUP_MODE:
                            if (fileData.Length >= SizeOfConfig)
                            {
                                canWrite = true;
                            }

                            break;
                        case _DRIVE_LESS_MODE:
                            if (fileData.Length <= SizeOfConfig)
                            {
                                canWrite = true;
                            }

                            break;
                    }
                }
            }

            return canWrite;
        }

        /// <summary>
        /// Returns a zero-filled array of SizeOfConfig bytes when there is no content, no
        /// attribute, no text, or a stored image of the wrong length. Otherwise the stored image
        /// becomes the base that sections overwrite. Invalid Base64 text makes
        /// Convert.FromBase64String throw a FormatException.
        /// </summary>
        public override byte[] EncodeContent(IFileContent fileToEncode, string confName)
        {
            Initialize();
            byte[] image = new byte[SizeOfConfig];
            IList<FileContentElement> content = fileToEncode.GetContent();
            if (content != null && content.Count > 0)
            {
                string base64Image = content[0].GetAttribute()?.AsString();
                if (base64Image != null)
                {
                    byte[] storedImage = Convert.FromBase64String(base64Image);
                    if (storedImage.Length == SizeOfConfig)
                    {
                        image = storedImage;
                        AdvancedFileHeader advancedFileHeader = null;
                        // The header section is held back because its CRC covers the bytes written
                        // by all other sections, so it can only be encoded once they are done.
                        foreach (EtherNetSection etherNetSection in listOfEtherNetSection)
                        {
                            if (etherNetSection is AdvancedFileHeader)
                            {
                                advancedFileHeader = (etherNetSection as AdvancedFileHeader);
                            }
                            else
                            {
                                etherNetSection.EncodeData(ref image);
                            }
                        }

                        // The payload is the image minus its leading FileHeader_DataSize bytes.
                        // This keeps the CRC from covering the header field it is stored in.
                        byte[] payload = new byte[image.Length - etherNetConfConstants.FileHeader_DataSize];
                        Array.Copy(image, etherNetConfConstants.FileHeader_DataSize, payload, 0, payload.Length);
                        uint crc = CRC32.CalculateCRC(payload);
                        // If the list holds no header section, the computed CRC is discarded and
                        // the header bytes stay as they were in the stored image.
                        if (advancedFileHeader != null)
                        {
                            advancedFileHeader.SetCRC(crc);
                            advancedFileHeader.EncodeData(ref image);
                        }
                    }
                }
            }

            return image;
        }

        /// <summary>
        /// Does not call Initialize, so it depends on CanWriteData or EncodeContent having built
        /// the section list and the constants first. The Base64 text is taken from fileData before
        /// any section decodes from it.
        /// </summary>
        public override void WriteInFile(IFileContent fileToEncode, byte[] fileData, string confName, string currentUsecase)
        {
            IList<FileContentElement> content = fileToEncode.GetContent();
            if (content != null && content.Count > 0)
            {
                IAttribute attribute = content[0].GetAttribute();
                if (attribute != null)
                {
                    string value = Convert.ToBase64String(fileData);
                    int payloadLength = fileData.Length - etherNetConfConstants.FileHeader_DataSize;
                    byte[] payload = new byte[payloadLength];
                    Array.Copy(fileData, etherNetConfConstants.FileHeader_DataSize, payload, 0, payloadLength);
                    uint payloadCrc = CRC32.CalculateCRC(payload);
                    foreach (EtherNetSection etherNetSection in listOfEtherNetSection)
                    {
                        if (etherNetSection is AdvancedFileHeader)
                        {
                            AdvancedFileHeader advancedFileHeader =
                                etherNetSection as AdvancedFileHeader;
                            advancedFileHeader.DecodeData(ref fileData, currentUsecase);
                        }

                        // On a Control Interface Plus kernel, the device name, IPAM and internet
                        // protocol sections do not decode from the incoming image, so those
                        // parameters keep their current values.
                        if (kernel.IsControlInterfacePlus && (etherNetSection is AdvancedDeviceName ||
                                                              etherNetSection is AdvancedIPAM ||
                                                              etherNetSection is AdvancedInternetProtocol))
                        {
                            continue;
                        }

                        etherNetSection.DecodeData(ref fileData, currentUsecase);
                    }

                    // In the OnlineCompare use case the sections still decode the image, but the
                    // stored attribute text is left unchanged.
                    if (!"OnlineCompare".Equals(currentUsecase))
                    {
                        attribute.ChangeFrom(this, value, true);
                    }
                }
            }
        }

        /// <summary>
        /// Each section's result is merged with a bitwise OR, so the value can carry several kinds
        /// of change at once. It stays NoChange when the content list is null or empty.
        /// </summary>
        public override TypeOfDatasetChange ValidateFileContent(IFileContent fileToEncode, byte[] fileData, string configName)
        {
            TypeOfDatasetChange typeOfDatasetChanges = TypeOfDatasetChange.NoChange;
            IList<FileContentElement> content = fileToEncode.GetContent();
            if (content != null && content.Count > 0)
            {
                foreach (EtherNetSection etherNetSection in listOfEtherNetSection)
                {
                    typeOfDatasetChanges |= etherNetSection.ValidateDecodeData(ref fileData);
                }
            }

            return typeOfDatasetChanges;
        }

        /// <summary>
        /// Runs its body once. The initialized flag is set even when a parameters manager or the
        /// DeviceParameters model is missing, so a failed lookup is not retried and the list stays
        /// null.
        /// </summary>
        private void Initialize()
        {
            if (!initialized)
            {
                ParametersManagerBrick deviceParametersPm = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + DeviceParametersModelPath);
                ParametersManagerBrick extraDataPm = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + ExtraDataParametersModelPath);
                if (deviceParametersPm != null && extraDataPm != null)
                {
                    IModel deviceParameterModel = deviceParametersPm.GetModel("DeviceParameters");
                    if (deviceParameterModel != null)
                    {
                        // All sections share one EtherNetConfConstants instance, which also
                        // supplies FileHeader_DataSize for the CRC payload split.
                        etherNetConfConstants = new EtherNetConfConstants();
                        listOfEtherNetSection = new List<EtherNetSection>();
                        listOfEtherNetSection.Add(new AdvancedFileHeader(deviceParameterModel, etherNetConfConstants));
                        listOfEtherNetSection.Add(new AdvancedSwitchControl(deviceParameterModel, etherNetConfConstants));
                        listOfEtherNetSection.Add(new AdvancedMasterIP(deviceParameterModel, etherNetConfConstants));
                        listOfEtherNetSection.Add(new RSTP(deviceParameterModel, etherNetConfConstants));
                        listOfEtherNetSection.Add(new AdvancedStormProtection(deviceParameterModel, etherNetConfConstants));
                        listOfEtherNetSection.Add(new AdvancedDNS(deviceParameterModel, etherNetConfConstants));
                        listOfEtherNetSection.Add(new AdvancedSNTP(deviceParameterModel, etherNetConfConstants));
                        listOfEtherNetSection.Add(new AdvancedInternetProtocol(deviceParameterModel, etherNetConfConstants));
                        listOfEtherNetSection.Add(new DeviceControl(deviceParameterModel, etherNetConfConstants));
                        listOfEtherNetSection.Add(new AdvancedDeviceName(deviceParameterModel, etherNetConfConstants));
                        listOfEtherNetSection.Add(new AdvancedIPAM(deviceParameterModel, etherNetConfConstants));
                        listOfEtherNetSection.Add(new TCPUDP(deviceParameterModel, etherNetConfConstants));
                        listOfEtherNetSection.Add(new AdvancedFDR(deviceParameterModel, etherNetConfConstants));
                        listOfEtherNetSection.Add(new AdvancedSNMP(deviceParameterModel, etherNetConfConstants));
                        listOfEtherNetSection.Add(new HoldupTime(deviceParameterModel, etherNetConfConstants));
                        listOfEtherNetSection.Add(new Assem100101(deviceParameterModel, etherNetConfConstants));
                        listOfEtherNetSection.Add(new AdvanceIoScanning(deviceParameterModel, etherNetConfConstants));
                        listOfEtherNetSection.Add(new LLDP(deviceParameterModel, etherNetConfConstants));
                    }

                    IModel environmentModel = extraDataPm.GetModel("Environment");
                    // IsUnity becomes true only when the attribute exists and reads true. A
                    // missing model or attribute leaves it false.
                    if (environmentModel != null && (environmentModel.GetChild("CFG#States|CFG#ApplicativeStates|ATB#IsFrameSupportsReconcile") as IAttribute)?.AsBoolean() == true)
                    {
                        IsUnity = true;
                    }
                }

                initialized = true;
            }
        }

        /// <summary>
        /// Returns false when the attribute at DOWNGRADEDCOMPATH is missing or is not an
        /// IAttribute.
        /// </summary>
        private bool DowngradedCom(ParametersManagerBrick envPm)
        {
            bool result = false;
            IAttribute attribute = envPm.GetElement(DOWNGRADEDCOMPATH) as IAttribute;
            if (attribute != null)
            {
                result = attribute.AsBoolean();
            }

            return result;
        }

        /// <summary>
        /// Returns an empty string when the attribute is missing, which matches neither mode
        /// constant in CanWriteData and so rejects any image whose size is not exact.
        /// </summary>
        private string DowngradedMode(ParametersManagerBrick envPm)
        {
            IAttribute attribute = envPm.GetElement(DOWNGRADEDMODEPATH) as IAttribute;
            if (attribute != null)
            {
                return attribute.AsString();
            }

            return string.Empty;
        }
    }
}
