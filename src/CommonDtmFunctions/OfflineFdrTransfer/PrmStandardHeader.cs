/*
 * Builds the 80-byte header of a parameter file from fixed-size byte fields. The constructor sizes
 * every field, and each new array starts as zeros. GetData fills a few fields from topology
 * parameters or constants through its virtual Get steps, then copies the fields in a fixed order
 * into PrmFileHeader. Derived classes can override GetData or any Get step to fill more fields.
 * Fields set by no caller and no Get step keep their zeros.
 */
using System;
using System.Text;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Architecture;
using ArchitectureLayer.Architecture;
namespace CommonDtmFunctions.OfflineFdrTransfer
{
    public class PrmStandardHeader
    {

        protected const string TOPOLOGY_PROVIDER_PATH = "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel";

        /// <summary>
        /// Read by GetProductIdentifier. GetSectionCount reads the System_Current path below
        /// instead.
        /// </summary>
        protected const string PATH_TEMP_DRIVE_IDENTIFICATION = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification";

        protected const string PATH_CURRENT_DRIVE_IDENTIFICATION = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification";

        protected const string REFERENCE_SELECTED_ITEM_PATH_MODEL = "Drive_Reference";

        protected const string VGPAttribName = "Drive_VGP";

        /// <summary>
        /// Set by both GetProductIdentifier and GetSectionCount, which each look up the same brick
        /// again, so it holds the result of the last lookup.
        /// </summary>
        protected ParametersManagerBrick topologyPM;
        
        public byte[] CheckSum { get; set; }
        
        public byte[] ProductIdentifier { get; set; }

        public byte[] ProductCode { get; set; }
        
        public byte[] HardwareId { get; set; }

        public byte[] FirmwareVersion { get; set; }
        
        public byte[] FileIdentifier { get; set; }
       
        public byte[] ConfigDate { get; set; }
        public byte[] ConfigTime { get; set; }
        public byte[] ConfigCreatorInfo { get; set; }
        public byte[] ConfigCreatorVersion { get; set; }
        public byte[] PrmFormatVersion { get; set; }
        public byte[] ConfigFileSize { get; set; }
        public byte[] ConfigurationSignature { get; set; }
        public byte[] SectionCount { get; set; }

        public byte[] ExtensionHeaderSize { get; set; }
        public byte[] ReadyHeaderVersion { get; set; }
        public byte[] ReadyHeaderSize { get; set; }
        public byte[] DeviceClassification { get; set; }
        public byte[] Reserved { get; set; }

        /// <summary>
        /// Output buffer of GetData. The same array is returned on every call, so all callers share
        /// it and see later writes.
        /// </summary>
        public byte[] PrmFileHeader { get; set; }

        public PrmStandardHeader() 
        {
            CheckSum = new byte[4];
            ProductIdentifier = new byte[16];
            ProductCode = new byte[2];
            
            HardwareId = new byte[4];
            FirmwareVersion = new byte[2];
            FileIdentifier = new byte[4];

            ConfigDate = new byte[4];
            ConfigTime = new byte[4];
            ConfigCreatorInfo = new byte[16];
            ConfigCreatorVersion = new byte[2];

            PrmFormatVersion = new byte[2];
            ConfigFileSize = new byte[4];
            ConfigurationSignature = new byte[4];
            SectionCount = new byte[2];

            ExtensionHeaderSize = new byte[2];
            ReadyHeaderVersion = new byte[2];
            ReadyHeaderSize = new byte[2];
            DeviceClassification = new byte[2];
            Reserved = new byte[2];
            // GetData fills bytes 0 to 69. ExtensionHeaderSize, ReadyHeaderVersion,
            // ReadyHeaderSize, DeviceClassification and Reserved (2 bytes each) are not copied by
            // GetData, so bytes 70 to 79 keep whatever the buffer held.
            PrmFileHeader = new byte[80];
        }

        public virtual byte[] GetData(ArchitectureLayer.Architecture.IKernel kernel)
        {
            // The Get steps run before the copies so the copied fields hold current values. Only
            // the product identifier and section count steps need the kernel, to reach the
            // topology brick.
            GetProductIdentifier(kernel);
            GetPrmFormatVersion();
            GetConfigSignature();
            GetSectionCount(kernel);
            // Start offsets: CheckSum 0, ProductIdentifier 4, ProductCode 20, HardwareId 22,
            // FirmwareVersion 26, FileIdentifier 28, ConfigDate 32, ConfigTime 36,
            // ConfigCreatorInfo 40, ConfigCreatorVersion 56, PrmFormatVersion 58, ConfigFileSize
            // 60, ConfigurationSignature 64, SectionCount 68.
            int offset = 0;
            Array.Copy(CheckSum, 0, PrmFileHeader, offset, CheckSum.Length);
            offset += CheckSum.Length;
            Array.Copy(ProductIdentifier, 0, PrmFileHeader, offset, ProductIdentifier.Length);
            offset += ProductIdentifier.Length;
            Array.Copy(ProductCode, 0, PrmFileHeader, offset, ProductCode.Length);
            offset += ProductCode.Length;
            Array.Copy(HardwareId, 0, PrmFileHeader, offset, HardwareId.Length);
            offset += HardwareId.Length;
            Array.Copy(FirmwareVersion, 0, PrmFileHeader, offset, FirmwareVersion.Length);
            offset += FirmwareVersion.Length;
            Array.Copy(FileIdentifier, 0, PrmFileHeader, offset, FileIdentifier.Length);
            offset += FileIdentifier.Length;
            Array.Copy(ConfigDate, 0, PrmFileHeader, offset, ConfigDate.Length);
            offset += ConfigDate.Length;
            Array.Copy(ConfigTime, 0, PrmFileHeader, offset, ConfigTime.Length);
            offset += ConfigTime.Length;
            Array.Copy(ConfigCreatorInfo, 0, PrmFileHeader, offset, ConfigCreatorInfo.Length);
            offset += ConfigCreatorInfo.Length;
            Array.Copy(ConfigCreatorVersion, 0, PrmFileHeader, offset, ConfigCreatorVersion.Length);
            offset += ConfigCreatorVersion.Length;
            Array.Copy(PrmFormatVersion, 0, PrmFileHeader, offset, PrmFormatVersion.Length);
            offset += PrmFormatVersion.Length;
            Array.Copy(ConfigFileSize, 0, PrmFileHeader, offset, ConfigFileSize.Length);
            offset += ConfigFileSize.Length;
            Array.Copy(ConfigurationSignature, 0, PrmFileHeader, offset, ConfigurationSignature.Length);
            offset += ConfigurationSignature.Length;
            // SectionCount is the last field copied; it ends at byte 69, so offset is not advanced
            // again.
            Array.Copy(SectionCount, 0, PrmFileHeader, offset, SectionCount.Length);
            return PrmFileHeader;
        }

        /// <summary>
        /// Writes only the first byte of SectionCount: 0x17 when the current drive's Drive_VGP
        /// attribute reads "0", and 0x18 for any other value. A missing brick, parameter or
        /// attribute leaves the byte as it was.
        /// </summary>
        protected virtual void GetSectionCount(ArchitectureLayer.Architecture.IKernel kernel)
        {
            topologyPM = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + TOPOLOGY_PROVIDER_PATH);
            if (topologyPM != null)
            {
                var driveIdentification = topologyPM.GetElement(PATH_CURRENT_DRIVE_IDENTIFICATION) as IParameter;
                if (driveIdentification != null)
                {
                    var vgpExtAttribute = driveIdentification.GetAttribute(VGPAttribName);
                    if (vgpExtAttribute != null)
                    {
                        if (((IAttribute)vgpExtAttribute).AsString().Equals("0"))
                        {
                            SectionCount[0] = 0x17;
                        }
                        else
                        {
                            SectionCount[0] = 0x18;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets all four signature bytes to zero, overwriting anything assigned before GetData ran.
        /// </summary>
        protected virtual void GetConfigSignature()
        {
            ConfigurationSignature[0] = 0x0;
            ConfigurationSignature[1] = 0x0;
            ConfigurationSignature[2] = 0x0;
            ConfigurationSignature[3] = 0x0;
        }

        /// <summary>
        /// The version bytes are 0x1 then 0x0; GetData copies them to bytes 58 and 59.
        /// </summary>
        protected virtual void GetPrmFormatVersion()
        {
            PrmFormatVersion[0] = 0x1;
            PrmFormatVersion[1] = 0x0;
        }

        /// <summary>
        /// Copies the ASCII bytes of the temp drive's Drive_Reference value to the start of the
        /// 16-byte ProductIdentifier, with non-ASCII characters becoming '?'. A shorter reference
        /// leaves the remaining bytes unchanged, and one longer than 16 bytes makes Array.Copy
        /// throw. Example: an 8-character reference fills bytes 0 to 7 and keeps bytes 8 to 15.
        /// </summary>
        protected virtual void GetProductIdentifier(ArchitectureLayer.Architecture.IKernel kernel)
        {
            topologyPM = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + TOPOLOGY_PROVIDER_PATH);
            if (topologyPM != null)
            {
                var driveIdentification = topologyPM.GetElement(PATH_TEMP_DRIVE_IDENTIFICATION) as IParameter;
                if (driveIdentification != null)
                {
                    var referenceExtAttribute = driveIdentification.GetAttribute(REFERENCE_SELECTED_ITEM_PATH_MODEL);
                    if(referenceExtAttribute != null)
                    {
                        byte[] productIdBytes = Encoding.ASCII.GetBytes(((IAttribute)referenceExtAttribute).PersistedValueAsString());
                        Array.Copy(productIdBytes, 0, ProductIdentifier, 0, productIdBytes.Length);
                    }
                }
            }
        }
    }
}
